/*
 * Writes an Inspectra calculation-properties object to an XML file and reads one back. SaveToXml
 * builds a RootElement/NormalElements/Elements/Element tree through SaveElementsToXmlInternal and
 * AddElement, where Element holds a Type code, a Content child with the properties' own XML and an
 * Identifier GUID, then writes the tree indented to disk. LoadFromXml walks the same path, takes
 * only the first Element, checks its type and identifier, and rebuilds the properties either
 * directly or, for a measurement, from the Content's Profile2 child. Saving reports failure by
 * logging it and returning false; loading reports failure by throwing.
 */
using System;
using System.IO;
using System.Xml;

using qualelia.Utility;
using qualelia.Logging;

namespace cytaRio.Shared.Inspectra
{
    public static class ImportExportSpectrums
    {
        /// <summary>
        /// Saves the given spectrum to an Inspectra file.
        /// </summary>
        /// <param name="fileName">The name of the target file.</param>
        /// <param name="properties">The settings of the Inspectra function.</param>
        /// <param name="identifier">A unique identifier. If empty it is created</param>
        /// <returns>True if successful, otherwise false.</returns>
        public static bool SaveToXml(string fileName, InspectraSpectrumCalculationPropertiesBase properties, Guid identifier)
        {
            if (properties == null)
            {
                return false;
            }
            // An empty GUID is treated as none given, so a fresh one is created and written to the
            // file.
            if (identifier == Guid.Empty)
            {
                identifier = Guid.NewGuid();
            }

            try
            {
                var doc = new XmlDocument();
                var root = doc.CreateElement("RootElement");
                doc.AppendChild(root);

                // The whole tree is built before the file is opened, so an exception while
                // building leaves any existing file untouched.
                if (!SaveElementsToXmlInternal(root, doc, properties, identifier, fileName))
                {
                    return false;
                }

                // FileMode.Create truncates an existing file of the same name; FileShare.ReadWrite
                // lets other handles read or write the file while it is open.
                using (var fs = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                {
                    XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
                    // With CloseOutput false the writer leaves the FileStream open, and the using
                    // block is what closes it.
                    xmlWriterSettings.CloseOutput = false;
                    xmlWriterSettings.Indent = true;
                    XmlWriter xmlWriter = XmlWriter.Create(fs, xmlWriterSettings);

                    doc.Save(xmlWriter);
                }
            }
            catch (Exception e)
            {
                // Any failure ends here, including the wrapped exception thrown by
                // SaveElementsToXmlInternal: it is logged through garroVik.Log and becomes a false
                // result instead of propagating to the caller.
                garroVik.Log(e);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Saves a saved spectrum (in case of Inspectra) or measurement (Dyno) to a XmlDocument.
        /// </summary>
        /// <param name="pRoot">The root element to which the data should be stored.</param>
        /// <param name="pDoc">The document to be saved.</param>
        /// <param name="properties">The settings of the Inspectra function.</param>
        /// <param name="identifier">The unique identifier to set.</param>
        /// <param name="fileName">The target file name.</param>
        /// <returns>True if succeeded, false otherwise.</returns>
        private static bool SaveElementsToXmlInternal(XmlElement pRoot, XmlDocument pDoc, InspectraSpectrumCalculationPropertiesBase properties, Guid identifier, string fileName)
        {
            try
            {
                var normalElementsElement = pDoc.CreateElement("NormalElements");
                var elementsElement = pDoc.CreateElement("Elements");

                normalElementsElement.AppendChild(elementsElement);

                AddElement(pDoc, elementsElement, properties, identifier);

                pRoot.AppendChild(normalElementsElement);
            }
            catch (Exception ex)
            {
                // Exceptions from building the elements are rethrown with the ErrorSaving resource
                // text, formatted with the file name and the inner message, and SaveToXml catches
                // them.
                throw new Exception(string.Format(Properties.Resources.ErrorSaving, fileName, ex.Message));
            }

            return true;
        }

        private static void AddElement(XmlDocument pDoc, XmlElement elementsElement, InspectraSpectrumCalculationPropertiesBase properties, Guid identifier)
        {
            var element = pDoc.CreateElement("Element");
            elementsElement.AppendChild(element);

            // LoadFromXml compares this type code against Spectrum and Measurement; this method
            // only writes Spectrum.
            XmlHelper.AddElement(element, "Type", (int)InspectraElementType.Spectrum);

            XmlElement contentElement = pDoc.CreateElement("Content");
            element.AppendChild(contentElement);
            // Properties
            XmlElement childElem = properties.SaveToXml(pDoc);
            contentElement.AppendChild(childElem);

            // The GUID is stored in its default string form, which Guid.TryParse accepts again on
            // load.
            XmlHelper.AddElement(element, "Identifier", identifier.ToString());
        }

        /// <summary>
        /// Loads the spectrum settings from an file with spectrum.
        /// This can for the moment be 2 different types of previously saved spectra:
        /// - Inspectra (normal spectrum or spectrum profile)
        /// - Dyno (measurement)
        /// </summary>
        /// <param name="fileName">File from which to import.</param>
        /// <returns>Spectrum settings form the imported file.</returns>
        public static InspectraSpectrumCalculationPropertiesBase LoadFromXml(string fileName)
        {
            FileStream infile = null;
            try
            {
                infile = System.IO.File.OpenRead(fileName);
                byte[] buffer = new byte[8];
                int l = infile.Read(buffer, 0, 8);
                // If the sixth byte read equals 80, the file is rejected with the EncryptedError
                // message before any XML parsing; this check runs before the length check.
                if (buffer[5] == (byte)80)
                {
                    throw new Exception(string.Format(cytaRio.Shared.Properties.Resources.ErrorLoading, fileName, cytaRio.Shared.Properties.Resources.EncryptedError));
                }
                // Files shorter than 8 bytes are rejected as InvalidFormat.
                if (l != 8)
                {
                    throw new Exception(string.Format(cytaRio.Shared.Properties.Resources.ErrorLoading, fileName, cytaRio.Shared.Properties.Resources.InvalidFormat));
                }
                // The stream is rewound so the XML parser sees the file from its first byte,
                // including the 8 bytes already read.
                infile.Seek(0L, SeekOrigin.Begin);
                var doc = new XmlDocument();
                // A null XmlResolver keeps the document from fetching external DTDs or entities
                // that the file refers to.
                doc.XmlResolver = null;
                doc.Load(infile);//load the xml data
                infile.Close();
                // Nulling the variable after closing tells the finally block that nothing is left
                // to close.
                infile = null;
                XmlElement rootElement = doc["RootElement"];
                if (rootElement != null)
                {
                    XmlElement normalElementsElement = rootElement["NormalElements"];
                    if (normalElementsElement != null)
                    {
                        XmlElement elementsElement = normalElementsElement["Elements"];
                        if (elementsElement == null)
                        {
                            throw new Exception(string.Format(cytaRio.Shared.Properties.Resources.ErrorLoading, fileName, cytaRio.Shared.Properties.Resources.InvalidFormat));
                        }
                        var nodes = elementsElement.SelectNodes("child::Element");

                        if (nodes != null && nodes.Count > 0)
                        {
                            //only open first spectrum
                            XmlNode elementNode = nodes[0];

                            // -1 is the value used when Type is missing; any element whose type is
                            // neither Spectrum nor Measurement falls through to the final
                            // InvalidFormat exception.
                            int type = XmlHelper.LoadElementInt(elementNode, "Type", -1);
                            // spectrum with or without profiles
                            bool isSpectrum = type == (int)InspectraElementType.Spectrum;
                            bool isMeasurement = type == (int)InspectraElementType.Measurement;

                            if (isSpectrum || isMeasurement)
                            {
                                // read Identifier
                                Guid identifier;
                                // A missing identifier, or one that is not a valid GUID, makes the
                                // whole load fail.
                                if (!Guid.TryParse(XmlHelper.LoadElementString(elementNode, "Identifier", string.Empty), out identifier))
                                {
                                    throw new Exception(string.Format(cytaRio.Shared.Properties.Resources.ErrorLoading, fileName, cytaRio.Shared.Properties.Resources.InvalidFormat));
                                }


                                XmlNode spectrumContentNode = elementNode["Content"];
                                if (spectrumContentNode == null)
                                {
                                    throw new Exception(string.Format(cytaRio.Shared.Properties.Resources.ErrorLoading, fileName, cytaRio.Shared.Properties.Resources.InvalidFormat));
                                }
                                // Only load properties from xml and return
                                if (isSpectrum)
                                {
                                    var prop = new InspectraSpectrumCalculationPropertiesBase();
                                    prop.LoadFromXml(spectrumContentNode);
                                    return prop;
                                }
                                // Measurement
                                else
                                {
                                    var profile = new InspectraSpectrumProfile();
                                    // A measurement's properties are not read from Content itself
                                    // but from its Profile2 child through an
                                    // InspectraSpectrumProfile.
                                    profile.LoadFromXml(spectrumContentNode["Profile2"]);
                                    return profile.CalculationProperties;
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                // The stream is closed here only when an exception left it open; on the normal
                // path it was already closed and nulled.
                if (infile != null)
                {
                    infile.Close();
                }
            }
            // This is reached when RootElement or NormalElements is absent, when there is no
            // Element, or when the first Element's type is not accepted.
            throw new Exception(string.Format(cytaRio.Shared.Properties.Resources.ErrorLoading, fileName, cytaRio.Shared.Properties.Resources.InvalidFormat));
        }
    }
}
