/*
 * Defines the concrete reader signal kinds built on HdReaderSignal, plus a notification message.
 * Event, dynamic event, length and time-period signals each fix their LogicalType and Text. Event
 * and length signals read folder, position and location data from info fields keyed "MOD",
 * "MODPOS" and "ML". DynEventReaderSignal overrides those lookups, so a key it lacks is looked up
 * on its ParentFolder instead. HdNotification pairs a notification type with user targeting and
 * optional typed payload lists.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace qualelia.HD.Common
{
    #region Signal types

    [DataContract]
    public class EventReaderSignal : HdReaderSignal, IEventReaderSignal, IComparableEventSignal
    {
        public EventReaderSignal(string id, HdSegmentText text, string priority, string format, string[] textFields, string[] floatFields, string[] floatFormats, string[] blobFields, bool active,
                                 bool lastConfigured, bool attached)
            : base(id, active, lastConfigured, attached)
        {
            this.text = text;
            this.priority = priority;
            this.format = format;
            this.textFields = textFields;
            this.floatFields = floatFields;
            this.floatFormats = floatFormats;
            // Null and empty names are dropped from the blob field list, so BlobFields can be
            // shorter than the array passed in. Array.FindAll requires blobFields itself to be
            // non-null.
            this.blobFields = Array.FindAll(blobFields, s => !String.IsNullOrEmpty(s));
        }

        public override LogicalType Type
        {
            get { return LogicalType.Event; }
        }

        [DataMember]
        private string[] blobFields;

        public string[] BlobFields 
        {
            get { return blobFields; }
        }

        [DataMember]
        private HdSegmentText text;

        public override HdSegmentText Text
        {
            get { return text; }
        }

        [DataMember]
        private string priority;

        public string Priority
        {
            get { return priority; }
        }

        [DataMember]
        private string format;

        public string Format
        {
            get { return format; }
        }

        [DataMember]
        private string[] textFields;

        public string[] TextFields
        {
            get { return textFields; }
        }

        [DataMember]
        private string[] floatFields;

        public string[] FloatFields
        {
            get { return floatFields; }
        }

        [DataMember]
        private string[] floatFormats;

        public string[] FloatFormats
        {
            get { return floatFormats; }
        }

        /// <summary>
        /// Cached on first access of Folders. A missing "MOD" entry is stored as an empty list, so
        /// Folder and Path can use Count without a null check.
        /// </summary>
        private List<string> folders;

        public List<string> Folders
        {
            get
            {
                if (null == folders)
                {
                    List<string> fol = GetInfoStrings("MOD");
                    folders = (null != fol) ? fol : new List<string>();
                }
                return folders;
            }
        }

        /// <summary>
        /// Strips everything up to the '.' plus the character after it. For "3. Pumps", idx is 1
        /// and Remove(0, 3) leaves "Pumps". A name without '.', or with '.' as its last or
        /// next-to-last character, is returned unchanged.
        /// </summary>
        protected static string RemoveClassIndex(string name)
        {
            int idx = name.IndexOf('.');
            if (idx >= 0 && idx + 2 < name.Length)
                return name.Remove(0, idx + 2); // +2 to remove also the space
            return name;
        }

        /// <summary>
        /// A note with no folders reports the annotations resource name. Otherwise the last folder
        /// wins, with its index stripped. A non-note with no folders gives "".
        /// </summary>
        public string Folder
        {
            get
            {
                if (IsNote() && Folders.Count == 0)
                    return HD.Common.Properties.Resources.FolderAnnotations;

                if (Folders.Count > 0)
                    return RemoveClassIndex(Folders.Last());
                return "";
            }
        }

        /// <summary>
        /// Joins the stripped folder names with backslashes: ["1. Line", "2. Pumps"] gives
        /// "Line\Pumps". A note gets the annotations resource and a backslash in front, so a note
        /// with no folders ends with a trailing backslash.
        /// </summary>
        public string Path
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                if (IsNote())
                {
                    sb.Append(HD.Common.Properties.Resources.FolderAnnotations);
                    sb.Append('\\');
                }
                if (Folders.Count > 0)
                {
                    for (int i = 0; i <= Folders.Count - 2; i++)
                    {
                        sb.Append(RemoveClassIndex(Folders[i]));
                        sb.Append('\\');
                    }
                    sb.Append(RemoveClassIndex(Folders[Folders.Count - 1]));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// First "MODPOS" integer, or -1 when that info key is missing or empty.
        /// </summary>
        public int FolderPos
        {
            get
            {
                List<int> list = GetInfoInts("MODPOS");
                if (null != list && list.Count > 0)
                    return list[0];

                return -1;
            }
        }

        //is this a manual event (annotation)
        public bool IsNote()
        {
            return Id.StartsWith("[0:");
        }
    }

    /// <summary>
    /// Unlike EventReaderSignal, the folder and path come from the assigned ParentFolder, not from
    /// "MOD" info strings. Info lookups fall back to that folder.
    /// </summary>
    [DataContract]
    public class DynEventReaderSignal : HdReaderSignal, IEventReaderSignal
    {
        [DataMember] private HdSegmentText text;
        [DataMember] private DynEventType type;
        [DataMember] private string priority;
        [DataMember] private string format;
        [DataMember] private string[] textFields;
        [DataMember] private string[] floatFields;
        [DataMember] private string[] floatFormats;

        public DynEventReaderSignal(string id, HdSegmentText text, DynEventType type, string priority, string format, 
            string[] textFields, string[] floatFields, string[] floatFormats,
            bool active, bool lastConfigured, bool attached)
            : base(id, active, lastConfigured, attached)
        {
            this.text = text;
            this.type = type;
            this.priority = priority;
            this.format = format;
            this.textFields = textFields;
            this.floatFields = floatFields;
            this.floatFormats = floatFormats;
        }

        public override HdSegmentText Text
        {
            get { return text; }
        }

        public DynEventType EventType
        {
            get { return type; }
        }

        public string Priority
        {
            get { return priority; }
        }

        public string Format
        {
            get { return format; }
        }

        public string[] TextFields
        {
            get { return textFields; }
        }

        public string[] FloatFields
        {
            get { return floatFields; }
        }

        public string[] FloatFormats
        {
            get { return floatFormats; }
        }

        public override LogicalType Type
        {
            get { return LogicalType.DynEvent; }
        }

        /// <summary>
        /// Path reads this folder unconditionally. GetInfoFloats and GetInfoStrings use it for any
        /// key the signal lacks. Folder, GetInfoInts and GetInfoLongs return null when it is unset.
        /// </summary>
        public DynEventFolder ParentFolder { get; set; }

        public string Folder
        {
            get { return ParentFolder?.FolderName; }
        }

        public int FolderPos
        {
            get
            {
                List<int> list = GetInfoInts("MODPOS");
                if (null != list && list.Count > 0)
                    return list[0];

                return -1;
            }
        }

        public string Path
        {
            get { return ParentFolder.Path; }
        }

        /// <summary>
        /// Looks in this signal's own infoFields first; a null key skips the lookup. A key found
        /// here is parsed with the invariant culture, so "42" gives 42 whatever the thread culture.
        /// A non-numeric entry throws FormatException. A key not found here is answered by the
        /// parent folder.
        /// </summary>
        public override List<int> GetInfoInts(string key)
        {
            List<string> val = null;
            if (key != null)
                infoFields.TryGetValue(key, out val);

            if (val == null)
            {
                return ParentFolder?.GetInfoInts(key);
            }
            else
            {
                List<int> ret = new List<int>();
                for (int i = 0; i < val.Count; i++)
                    ret.Add(int.Parse(val[i], CultureInfo.InvariantCulture));
                return ret;
            }
        }

        /// <summary>
        /// Same lookup and fallback as GetInfoInts, with the result returned as a long array.
        /// </summary>
        public override long[] GetInfoLongs(string key)
        {
            List<string> val = null;
            if (key != null)
                infoFields.TryGetValue(key, out val);

            if (val == null)
            {
                return ParentFolder?.GetInfoLongs(key);
            }
            else
            {
                long[] ret = new long[val.Count];
                for (int i = 0; i < val.Count; i++)
                    ret[i] = long.Parse(val[i], CultureInfo.InvariantCulture);
                return ret;
            }
        }

        /// <summary>
        /// Same lookup as GetInfoInts, except that the fallback calls ParentFolder directly.
        /// </summary>
        public override float[] GetInfoFloats(string key)
        {
            List<string> val = null;
            if (key != null)
                infoFields.TryGetValue(key, out val);

            if (val == null)
            {
                return ParentFolder.GetInfoFloats(key);
            }
            else
            {
                float[] ret = new float[val.Count];
                for (int i = 0; i < val.Count; i++)
                    ret[i] = float.Parse(val[i], CultureInfo.InvariantCulture);
                return ret;
            }
        }

        /// <summary>
        /// A key found here returns the stored list itself, so changing the returned list changes
        /// this signal's info fields.
        /// </summary>
        public override List<string> GetInfoStrings(string key)
        {
            List<string> val = null;
            if (key != null)
                infoFields.TryGetValue(key, out val);

            if (val == null)
            {
                return ParentFolder.GetInfoStrings(key);
            }
            else
            {
                return val;
            }
        }
    }

    [DataContract]
    public class LengthReaderSignal : HdReaderSignal
    {
        [DataMember] private LogicalType type;
        [DataMember] private HdSegmentText text;

        public LengthReaderSignal(string id, LogicalType type, HdSegmentText text, bool active, bool lastConfigured, bool attached)
            : base(id, active, lastConfigured, attached)
        {
            this.type = type;
            this.text = text;
        }

        /// <summary>
        /// Sets the three id numbers to -1 once deserialization completes, replacing whatever
        /// values they held.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            IdModuleNr = IdSignalNr = IdSubSignalNr = -1; 
        }

        public override LogicalType Type
        {
            get { return type; }
        }

        public override HdSegmentText Text
        {
            get { return text; }
        }

        /// <summary>
        /// Indexes the first "ML" info string; only a null entry in that position is replaced by
        /// "".
        /// </summary>
        public string Location
        {
            get { return GetInfoStrings("ML")[0] ?? ""; }
        }

        public int ModPos
        {
            get
            {
                List<int> list = GetInfoInts("MODPOS");
                if (null != list && list.Count > 0)
                    return list[0];

                return -1;
            }
        }

        /// <summary>
        /// Uses the same "number. name" parsing as LengthRequest.LocationId: "7. Dryer" gives 7. A
        /// missing '.', a non-numeric prefix or a null Location gives -1.
        /// </summary>
        public int LocationId
        {
            get
            {
                int number;
                string s = Location;
                try
                {
                    int i = s.IndexOf('.');
                    number = int.Parse(s.Substring(0, i));
                }
                catch
                {
                    number = -1;
                }
                return number;
            }
        }

        /// <summary>
        /// Text after the first '.', trimmed. Without a '.', the whole Location comes back trimmed;
        /// a null Location gives null.
        /// </summary>
        public string LocationName
        {
            get
            {
                string s;
                string l = Location;
                try
                {
                    int i = l.IndexOf('.');
                    s = l.Substring(++i).Trim();
                }
                catch
                {
                    s = null;
                }
                return s;
            }
        }

        /// <summary>
        /// "ML" is the key Location reads.
        /// </summary>
        public static readonly string[] KnownInfoKeys = { "ML" };
    }

    /// <summary>
    /// Has no DataContract attribute. Its Text is built from the name alone, with the other three
    /// parts empty.
    /// </summary>
    public class TimePeriodSignal : HdReaderSignal
    {
        public TimePeriodSignal(string id, string name, bool active, bool lastConfigured, bool attached)
            : base(id, active, lastConfigured, attached)
        {
            text = new HdSegmentText(name, "", "", "");
        }

        public override LogicalType Type
        {
            get { return LogicalType.TimePeriod; }
        }

        private readonly HdSegmentText text;

        public override HdSegmentText Text
        {
            get { return text; }
        }
    }

    #endregion

    #region Notification

    /// <summary>
    /// Instances made by the explicit cast are new objects, so matching them against LayoutChanged
    /// or IntermediateOverflow relies on Enumeration's equality.
    /// </summary>
    [DataContract]
    public class HdNotificationType : Enumeration
    {
        //WARNING: these values get send via TCP, dont change order or remove stuff!!
        //if new ids go to the end!
        private HdNotificationType(int index){ this.index = index; }

        public static explicit operator HdNotificationType(int index)
        { return new HdNotificationType(index); }

        public static HdNotificationType LayoutChanged = new HdNotificationType(0);
        public static HdNotificationType IntermediateOverflow = new HdNotificationType(2);
    }

    /// <summary>
    /// The constructors set only the source, the user targeting and the type. The Ints, Longs,
    /// Floats, Doubles and Strings payload lists stay null until a caller assigns them.
    /// </summary>
    [DataContract]
    public class HdNotification
    {
        [DataMember]
        public string Source;

        [DataMember]
        public HdUserType UserType;

        [DataMember]
        public List<string> UserNames;

        [DataMember]
        public HdNotificationType NotificationType;

        [DataMember]
        public List<int> Ints;

        [DataMember]
        public List<long> Longs;

        [DataMember]
        public List<float> Floats;

        [DataMember]
        public List<double> Doubles;

        [DataMember]
        public List<string> Strings;

        /// <summary>
        /// Chains to the three-argument constructor with a null user type and a null name list.
        /// </summary>
        public HdNotification(HdNotificationType notificationType)
            : this(null, null, notificationType)
        { }

        public HdNotification(HdUserType userType, HdNotificationType notificationType)
            : this(userType, null, notificationType)
        { }

        public HdNotification(HdUserType userType, List<string> userNames, HdNotificationType notificationType)
        {
            Source = null;
            UserType = userType;
            UserNames = userNames;
            NotificationType = notificationType;
        }
    }

    #endregion
}
