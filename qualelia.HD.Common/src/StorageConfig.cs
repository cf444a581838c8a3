/*
 * Storage limits for a history store: an enabled flag, a size cap in GB, a retention time kept in
 * days with a display unit, and a target path with credentials. TimeInUnits converts between the
 * stored days and the chosen unit, and SizeKB derives a kilobyte cap with a lower floor. Equality
 * and hashing cover every field, including the path. LoadFromXml and SaveToXml use the same
 * element names, so the two must change together.
 */
using System;
using System.Xml;
using System.Runtime.Serialization;
using qualelia.HD.Core;

namespace qualelia.HD.Common
{
    [DataContract]
    public class StorageConfig : IEquatable<StorageConfig>
    {
        [DataMember]
        public bool Enabled;
        [DataMember]
        public int SizeGB;
        [DataMember]
        public int TimeInDays;
        [DataMember]
        public TimeSpanUnit TimeUnit;
        [DataMember]
        public UncPath UncPath;

        //Default for all Time Histories except Intermediate Time History
        public static int DefaultSizeGB => 1000;

        //Default for  Intermediate Time Histories
        public static int DefaultSizeGBIntermediate => 100;
        public static int DefaultTimeInDays => 3650;
        public static TimeSpanUnit DefaultTimeUnit => TimeSpanUnit.Years;

        /// <summary>
        /// intermediateStorage only selects the smaller 100 GB default. The path starts with an
        /// empty dir, user and password, so it is not null after construction.
        /// </summary>
        public StorageConfig(bool enable = true, bool intermediateStorage = false)
        {
            Enabled = enable;
            SizeGB = intermediateStorage ? DefaultSizeGBIntermediate : DefaultSizeGB;
            TimeInDays = DefaultTimeInDays;
            TimeUnit = DefaultTimeUnit;
            UncPath = new UncPath(string.Empty, string.Empty, string.Empty);
        }

        /// <summary>
        /// Starts from the enabled defaults, then overwrites them from copy when one is given. The
        /// path is copied into a new UncPath, so later edits to one config's path do not reach the
        /// other. A null copy yields an enabled config of 1000 GB and 3650 days.
        /// </summary>
        public StorageConfig(StorageConfig copy) : this(true, false)
        {
            if (copy != null)
            {
                Enabled = copy.Enabled;
                SizeGB = copy.SizeGB;
                TimeInDays = copy.TimeInDays;
                TimeUnit = copy.TimeUnit;
                UncPath  = new UncPath(copy.UncPath);
            }
        }

        public long SizeKB
        {
            // Multiplies as long so large GB values do not overflow int, and never returns less
            // than 524288 KB. SizeGB 0 or any negative value gives 524288; SizeGB 1000 gives
            // 1048576000.
            get { return Math.Max(524288, SizeGB * 1048576L); }
        }

        public int TimeInUnits
        {
            // Days are the stored value; the unit only changes how it is shown. With the default
            // 3650 days: Weeks gives 521 by integer division, Months gives 120 (119.67 rounded),
            // Years gives 10 (9.993 rounded), and Days returns 3650 unchanged.
            get
            {
                int time = TimeInDays;
                if (TimeUnit == TimeSpanUnit.Weeks)
                    time /= 7;
                else if (TimeUnit == TimeSpanUnit.Months)
                    time = Convert.ToInt32(time / 30.5);
                else if (TimeUnit == TimeSpanUnit.Years)
                    time = Convert.ToInt32(time / 365.25);
                return time;
            }
            set
            {
                // The round trip is not exact. Setting 10 in Years stores Convert.ToInt32(3652.5),
                // which rounds half to even and gives 3652, not 3650. A unit matching none of the
                // four leaves TimeInDays unchanged.
                if (TimeUnit == TimeSpanUnit.Days)
                    TimeInDays = value;
                else if (TimeUnit == TimeSpanUnit.Weeks)
                    TimeInDays = value * 7;
                else if (TimeUnit == TimeSpanUnit.Months)
                    TimeInDays = Convert.ToInt32(value * 30.5);
                else if (TimeUnit == TimeSpanUnit.Years)
                    TimeInDays = Convert.ToInt32(value * 365.25);
            }
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as StorageConfig);
        }

        public bool Equals(StorageConfig other)
        {
            return other != null
                && Enabled == other.Enabled
                && SizeGB == other.SizeGB
                && TimeInDays == other.TimeInDays
                && TimeUnit == other.TimeUnit
                && UncPath == other.UncPath;
        }

        public static bool operator ==(StorageConfig a, StorageConfig b)
        {
            if ((object)a == null)
                return ((object)b == null);
            return a.Equals(b);
        }

        public static bool operator !=(StorageConfig a, StorageConfig b)
        {
            return !(a == b);
        }

        public override int GetHashCode()
        {
            int hash = unchecked((int)0x811C9DC5);
            unchecked
            {
                // Folds each compared field in with a multiply and XOR in unchecked arithmetic, so
                // overflow wraps. A null path contributes 0. UncPath hashes only Dir and User,
                // which still agrees with Equals, because equal paths have equal Dir and User.
                hash = ((((hash * 0x1000193 ^ Enabled.GetHashCode()) * 0x1000193
                    ^ SizeGB.GetHashCode()) * 0x1000193
                    ^ TimeInDays.GetHashCode()) * 0x1000193
                    ^ TimeUnit.GetHashCode()) * 0x1000193
                    ^ (UncPath?.GetHashCode() ?? 0);
            }
            return hash;
        }

        /// <summary>
        /// Returns a disabled config with default size and time when the node, or its Storage child
        /// under outerTag, is missing. Otherwise each element is loaded with the config's current
        /// value passed as the fallback. User goes through the legacy encrypted-string loader,
        /// while Pass is taken as stored.
        /// </summary>
        public static StorageConfig LoadFromXml(XmlNode xmlIn, bool outerTag)
        {
            StorageConfig copy = new StorageConfig(false);
            if (xmlIn == null)
                return copy;

            if (outerTag)
                xmlIn = xmlIn["Storage"];

            if (xmlIn == null)
                return copy;

            copy.UncPath.Dir = XmlHelper.LoadElementString(xmlIn, "Dir", string.Empty);
            copy.UncPath.User = XmlHelper.LoadElementStringCryptedLegacy(xmlIn, "User", string.Empty);
            copy.UncPath.Pass = XmlHelper.LoadElementString(xmlIn, "Pass", string.Empty); 
            copy.Enabled = XmlHelper.LoadElementBool(xmlIn, "Enabled", copy.Enabled);
            copy.SizeGB = XmlHelper.LoadElementInt(xmlIn, "Size", copy.SizeGB);
            copy.TimeInDays = XmlHelper.LoadElementInt(xmlIn, "Time", copy.TimeInDays);
            // The stored integer goes through TimeSpanUnit's explicit cast, which wraps any
            // number, including values outside 0 to 3.
            copy.TimeUnit = (TimeSpanUnit)XmlHelper.LoadElementInt(xmlIn, "TimeUnit", (int)copy.TimeUnit);
            return copy;
        }

        public void SaveToXml(XmlWriter xmlOut, bool outerTag)
        {
            if (outerTag)
                xmlOut.WriteStartElement("Storage");

            XmlHelper.AddElement(xmlOut, "Dir", UncPath.Dir);
            XmlHelper.AddElementCryptedLegacy(xmlOut, "User", UncPath.User);

            // Passwords beginning with 0x are decoded and re-encoded through the helper before
            // writing. Other values are written unchanged.
            string saveObfuscated = UncPath.Pass;
            if (saveObfuscated.StartsWith("0x"))
                saveObfuscated = ObfuscateHelper.Obfuscate(ObfuscateHelper.Deobfuscate(saveObfuscated));
            XmlHelper.AddElement(xmlOut, "Pass", saveObfuscated);

            XmlHelper.AddElement(xmlOut, "Enabled", Enabled);
            XmlHelper.AddElement(xmlOut, "Size", SizeGB);
            XmlHelper.AddElement(xmlOut, "Time", TimeInDays);
            XmlHelper.AddElement(xmlOut, "TimeUnit", (int)TimeUnit);

            if (outerTag)
                xmlOut.WriteEndElement();
        }
    }
}
