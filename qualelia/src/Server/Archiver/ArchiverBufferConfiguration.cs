/*
 * Writes the archiver's buffer settings as a "BufferConfiguration" XML element and reads them
 * back. Saving works either by streaming through an XmlWriter or by appending to an existing DOM
 * element. Both save paths write the same nine child elements. Loading reads those same names and
 * passes each current value as the fallback, so an absent element leaves its setting unchanged.
 */
using System.Xml;
using qualelia.Utilities.FileBuffer;
using qualelia.Utility;

namespace qualelia.Server.Archiver
{
    /// <summary>
    /// Archiver-specific file configuration
    /// </summary>
    public class ArchiverBufferConfiguration : FileBufferConfiguration
    {
        public ArchiverBufferConfiguration()
        {
        }

        /// <summary>
        /// Writes only the child elements. The caller must have opened the enclosing element first,
        /// as SaveToXml(XmlWriter) does.
        /// </summary>
        protected virtual void SaveToXmlBufferedSection(System.Xml.XmlWriter xmlOut)
        {
            XmlHelper.AddElement(xmlOut, "MaxBufferSizeInMB", MaxBufferSizeInMB);
            XmlHelper.AddElement(xmlOut, "MaxFileBufferSizeInGB", MaxFileBufferSizeInGB);
            XmlHelper.AddElement(xmlOut, "MaxFileBufferHours", MaxFileBufferHours);
            XmlHelper.AddElement(xmlOut, "FileBufferPath", FileBufferPath);
            XmlHelper.AddElement(xmlOut, "UseFileBuffer", UseFileBuffer);
            // The element name is spelled differently from the property.
            // LoadFromXmlBufferedSection reads the same name, so both must change together or
            // saved values stop loading.
            XmlHelper.AddElement(xmlOut, "PersistantFileBuffer", PersistentFileBuffer);
            XmlHelper.AddElement(xmlOut, "MinimumNumberOfSegments", MinimumNumberOfSegments);
            XmlHelper.AddElement(xmlOut, "PeriodicFlushEnabled", PeriodicFlushEnabled);
            XmlHelper.AddElement(xmlOut, "PeriodicFlushTimeoutMs", PeriodicFlushTimeoutMs);
        }

        public void SaveToXml(XmlWriter xmlOut)
        {
            // Wraps the streamed children so the output has the same shape that LoadFromXml looks
            // for under the parent node.
            xmlOut.WriteStartElement("BufferConfiguration");
            SaveToXmlBufferedSection(xmlOut);
            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Returns null without writing anything when xmlOut is null or has no owner document. An
        /// XmlDocument passed directly also takes this path, because its OwnerDocument is null.
        /// </summary>
        public virtual XmlElement SaveToXml(XmlElement xmlOut)
        {
            var doc = xmlOut?.OwnerDocument;
            if (doc == null) return null;

            var bufferConfig = doc.CreateElement("BufferConfiguration");
            xmlOut.AppendChild(bufferConfig);

            // This list repeats SaveToXmlBufferedSection rather than calling it, so an override of
            // that method changes only the XmlWriter output, not this one.
            XmlHelper.AddElement(bufferConfig, "MaxBufferSizeInMB", MaxBufferSizeInMB);
            XmlHelper.AddElement(bufferConfig, "MaxFileBufferSizeInGB", MaxFileBufferSizeInGB);
            XmlHelper.AddElement(bufferConfig, "MaxFileBufferHours", MaxFileBufferHours);
            XmlHelper.AddElement(bufferConfig, "FileBufferPath", FileBufferPath);
            XmlHelper.AddElement(bufferConfig, "UseFileBuffer", UseFileBuffer);
            XmlHelper.AddElement(bufferConfig, "PersistantFileBuffer", PersistentFileBuffer);
            XmlHelper.AddElement(bufferConfig, "MinimumNumberOfSegments", MinimumNumberOfSegments);
            XmlHelper.AddElement(bufferConfig, "PeriodicFlushEnabled", PeriodicFlushEnabled);
            XmlHelper.AddElement(bufferConfig, "PeriodicFlushTimeoutMs", PeriodicFlushTimeoutMs);
            return bufferConfig;
        }

        protected virtual void LoadFromXmlBufferedSection(XmlNode bufferNode)
        {
            // Each current property value is passed as the default, so for example a missing
            // MaxFileBufferHours keeps whatever value the object already held.
            MaxBufferSizeInMB = XmlHelper.LoadElementDouble(bufferNode, "MaxBufferSizeInMB", MaxBufferSizeInMB);
            MaxFileBufferSizeInGB = XmlHelper.LoadElementDouble(bufferNode, "MaxFileBufferSizeInGB", MaxFileBufferSizeInGB);
            MaxFileBufferHours = XmlHelper.LoadElementInt(bufferNode, "MaxFileBufferHours", MaxFileBufferHours);
            FileBufferPath = XmlHelper.LoadElementString(bufferNode, "FileBufferPath", FileBufferPath);
            UseFileBuffer = XmlHelper.LoadElementBool(bufferNode, "UseFileBuffer", UseFileBuffer);
            PersistentFileBuffer = XmlHelper.LoadElementBool(bufferNode, "PersistantFileBuffer", PersistentFileBuffer);
            MinimumNumberOfSegments = XmlHelper.LoadElementInt(bufferNode, "MinimumNumberOfSegments", MinimumNumberOfSegments);
            PeriodicFlushEnabled = XmlHelper.LoadElementBool(bufferNode, "PeriodicFlushEnabled", PeriodicFlushEnabled);
            PeriodicFlushTimeoutMs = XmlHelper.LoadElementInt(bufferNode, "PeriodicFlushTimeoutMs", PeriodicFlushTimeoutMs);
        }

        /// <summary>
        /// Load a file configuration from XML data.
        /// </summary>
        /// <param name="parentNode">source XML node containing the data</param>
        public virtual XmlNode LoadFromXml(XmlNode parentNode, int version)
        {
            // The indexer returns the first child element with this name. If there is none,
            // nothing is loaded and null is returned to the caller.
            XmlNode bufferNode = parentNode["BufferConfiguration"];
            if (bufferNode != null)
                LoadFromXmlBufferedSection(bufferNode);

            return bufferNode;
        }

        public override bool IsSame(FileBufferConfiguration buffer)
        {
            return base.IsSame(buffer);
        }

    }
}
