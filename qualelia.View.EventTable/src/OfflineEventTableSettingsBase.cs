/*
 * Holds the offline drag-and-drop choices for new events and carries them through XML, the profile
 * store, copying and comparison. Subclasses supply Clone and can extend the virtual load, save,
 * copy and compare members.
 */
using System.Xml;
using qualelia.HD.Common;
using qualelia.HD.Common.Loading;
using qualelia.View.EventTable.Properties;
using qualelia.View.Utility;
using qualelia.Utility;
using qualelia.View.Utility.Enums;
using qualelia.Utilities;
using System.Collections.Concurrent;
using qualelia.ExceptionBase;
using qualelia.QualeliaNet;
using qualelia.Logging;
using qualelia.Utilities.Interfaces;

namespace qualelia.View.EventTable
{
    public abstract class OfflineEventTableSettingsBase
    {
        /// <summary>The offline drag-and-drop method for new events.</summary>
        public OfflineDragAndDropMethod OfflineDragAndDropMethod { get; set; }
        /// <summary>The default offline drag-and-drop method for new events.</summary>
        public const OfflineDragAndDropMethod OfflineDragAndDropMethodDefault = OfflineDragAndDropMethod.EventLabel;
        
        /// <summary>The event field used for offline drag-and-drop event labels.</summary>
        public string OfflineDragAndDropEventField { get; set; }
        /// <summary>The default event field used for offline drag-and-drop event labels.</summary>
        public const string OfflineDragAndDropEventFieldDefault = "Comment";

        /// <summary>
        /// These starting values are the same ones the load methods pass as fallbacks, so a new
        /// object matches one loaded without these entries.
        /// </summary>
        protected OfflineEventTableSettingsBase()
        {
            OfflineDragAndDropMethod = OfflineDragAndDropMethod.EventLabel;
            OfflineDragAndDropEventField = OfflineDragAndDropEventFieldDefault;
        }

        public abstract OfflineEventTableSettingsBase Clone();

        #region Xml

        public virtual void SaveToXml(XmlWriter xmlOut)
        {
            XmlHelper.AddElementEnum(xmlOut, "OfflineDragAndDropMethod", OfflineDragAndDropMethod);
            XmlHelper.AddElement(xmlOut, "OfflineDragAndDropEventField", OfflineDragAndDropEventField);
        }

        /// <summary>
        /// The third argument of each call is the fallback value, and it repeats the constructor
        /// defaults so both ways of getting a fresh object agree.
        /// </summary>
        public virtual void LoadFromXml(XmlNode xmlIn)
        {
            OfflineDragAndDropMethod = XmlHelper.LoadElementEnum<OfflineDragAndDropMethod>(xmlIn, "OfflineDragAndDropMethod", OfflineDragAndDropMethod.EventLabel);
            OfflineDragAndDropEventField = XmlHelper.LoadElementString(xmlIn, "OfflineDragAndDropEventField", OfflineDragAndDropEventFieldDefault);
        }
        #endregion

        #region Registry

        /// <summary>
        /// The profile keeps only the method, stored as an int and cast back on load;
        /// OfflineDragAndDropEventField is neither read here nor written by SaveToRegistry.
        /// </summary>
        public virtual void LoadFromRegistry(IProfiler profiler, string section)
        {
            OfflineDragAndDropMethod = (OfflineDragAndDropMethod)profiler.ReadProfileInt(section, "OfflineDragAndDropMethod", (int)OfflineDragAndDropMethod.EventLabel);
        }

        public virtual void SaveToRegistry(IProfiler profiler, string section)
        {
            profiler.WriteProfileInt(section, "OfflineDragAndDropMethod", (int)OfflineDragAndDropMethod);
        }
        #endregion

        #region CopyTo / IsSame
        
        /// <summary>
        /// Copies both values onto other, so a Clone can create the subclass instance and call this
        /// to fill in the base part.
        /// </summary>
        protected virtual void CopyTo(OfflineEventTableSettingsBase other)
        {
            other.OfflineDragAndDropMethod = OfflineDragAndDropMethod;
            other.OfflineDragAndDropEventField = OfflineDragAndDropEventField;
        }
        
        /// <summary>
        /// Returns false for null and true only when both the method and the event field match; the
        /// field uses ordinal string equality, so "comment" and "Comment" differ.
        /// </summary>
        public virtual bool IsSame(OfflineEventTableSettingsBase other)
        {
            if (other == null) return false;

            if (OfflineDragAndDropMethod != other.OfflineDragAndDropMethod) return false;
            if (OfflineDragAndDropEventField != other.OfflineDragAndDropEventField) return false;

            return true;
        }
        #endregion
    }
}
