/*
 * Holds a data rate as one float of bytes per second and converts it on demand to bit and byte
 * units in both decimal (1000-based) and binary (1024-based) scales. Each unit property reads by
 * dividing the stored value by a fixed factor and writes by multiplying by it, so every setter
 * replaces the whole rate. Arithmetic, equality, ordering and hashing all work on the stored byte
 * value alone. The text forms either pick a decimal byte unit from the size of the value or format
 * in a unit the caller names, and because the struct is a DataContract the byte value is what gets
 * serialized.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.Serialization;

namespace qualelia.HD.Common
{
    /// <summary>
    /// A unit of bitrate.
    /// </summary>
    [DataContract]
    public struct Bitrate : IEquatable<Bitrate>, IComparable<Bitrate>
    {
        /// <summary>
        /// The only state is bytes per second. Every unit property is derived from it, so it is the
        /// one member serialized.
        /// </summary>
        [DataMember]
        private float bytes;

        /// <summary>
        /// Takes bytes per second, not bits, so new Bitrate(125f) reads as 1 Kbps and 1000 bps.
        /// </summary>
        public Bitrate(float Bps)
        {
            this.bytes = Bps;
        }

        public float bps
        {
            get { return this.bytes * 8f; }
            set { this.bytes = value / 8f; }
        }
        public float Kbps
        {
            // 1 kilobit is 1000 bits, or 125 bytes, so dividing bytes per second by 125 gives
            // kilobits per second.
            get { return this.bytes / 125f; }
            set { this.bytes = value * 125f; }
        }
        public float Kibps
        {
            // 1 kibibit is 1024 bits, or 128 bytes. The Mi and Gi factors below follow the same
            // rule: 1048576 / 8 = 131072 and 1073741824 / 8 = 134217728.
            get { return this.bytes / 128f; }
            set { this.bytes = value * 128f; }
        }
        public float Mbps
        {
            get { return this.bytes / 125000f; }
            set { this.bytes = value * 125000f; }
        }
        public float Mibps
        {
            get { return this.bytes / 131072f; }
            set { this.bytes = value * 131072f; }
        }
        public float Gbps
        {
            get { return this.bytes / 125000000f; }
            set { this.bytes = value * 125000000f; }
        }
        public float Gibps
        {
            get { return this.bytes / 134217728f; }
            set { this.bytes = value * 134217728f; }
        }

        public float Bps
        {
            get { return this.bytes; }
            set { this.bytes = value; }
        }
        public float KBps
        {
            // Byte units divide by plain powers of 1000 or 1024, with no factor of 8.
            get { return this.bytes / 1000f; }
            set { this.bytes = value * 1000f; }
        }
        public float KiBps
        {
            get { return this.bytes / 1024f; }
            set { this.bytes = value * 1024f; }
        }
        public float MBps
        {
            get { return this.bytes / 1000000f; }
            set { this.bytes = value * 1000000f; }
        }
        public float MiBps
        {
            get { return this.bytes / 1048576f; }
            set { this.bytes = value * 1048576f; }
        }
        public float GBps
        {
            get { return this.bytes / 1000000000f; }
            set { this.bytes = value * 1000000000f; }
        }
        public float GiBps
        {
            get { return this.bytes / 1073741824f; }
            set { this.bytes = value * 1073741824f; }
        }

        public static readonly Bitrate Zero = new Bitrate(0f);

        public static Bitrate operator +(Bitrate a, Bitrate b)
        {
            return new Bitrate(a.bytes + b.bytes);
        }
        public static Bitrate operator -(Bitrate a, Bitrate b)
        {
            return new Bitrate(a.bytes - b.bytes);
        }
        public static Bitrate operator *(Bitrate a, Bitrate b)
        {
            return new Bitrate(a.bytes * b.bytes);
        }
        public static Bitrate operator /(Bitrate a, Bitrate b)
        {
            return new Bitrate(a.bytes / b.bytes);
        }

        public static bool operator ==(Bitrate a, Bitrate b)
        {
            // Compares the floats with ==, so a NaN rate is unequal to every rate, itself
            // included.
            return a.bytes == b.bytes;
        }
        public static bool operator !=(Bitrate a, Bitrate b)
        {
            return a.bytes != b.bytes;
        }
        public int CompareTo(Bitrate other)
        {
            return this.bytes.CompareTo(other.bytes);
        }
        public bool Equals(Bitrate other)
        {
            // float.Equals, unlike ==, treats two NaN values as equal, which keeps Equals
            // consistent with GetHashCode for NaN.
            return this.bytes.Equals(other.bytes);
        }
        public override bool Equals([AllowNull] object obj)
        {
            return obj is Bitrate other && this.Equals(other);
        }
        public override int GetHashCode()
        {
            return this.bytes.GetHashCode();
        }
        public override string ToString()
        {
            return this.ToString(CultureInfo.CurrentCulture);
        }
        public string ToString(IFormatProvider formatProvider)
        {
            string result;
            // Chooses a decimal byte unit by magnitude. For example, 2,500,000 B/s fails the first
            // two tests and prints as "2.5 MB/s". Negative rates fall into the B/s branch, and NaN
            // fails every test and reaches the GB/s branch, where the overload below returns "?".
            if (this.bytes < 1000)
            {
                result = this.ToString(formatProvider, 2, "B");
            }
            else if (this.bytes < 1000000)
            {
                result = this.ToString(formatProvider, 2, "KB");
            }
            else if (this.bytes < 1000000000)
            {
                result = this.ToString(formatProvider, 2, "MB");
            }
            else
            {
                result = this.ToString(formatProvider, 2, "GB");
            }
            return result;
        }
        public string ToString(IFormatProvider formatProvider, int decimals, string unit, bool forceMetricUnit = false)
        {
            // NaN prints as "?" whatever unit is asked for.
            if (float.IsNaN(this.bytes))
            {
                return "?";
            }
            // Builds a format of "0" plus up to 12 optional digits. With decimals 2 the format is
            // "0.##", so 1.5 prints "1.5" and 2 prints "2". Zero or negative decimals give "0",
            // which rounds to a whole number.
            string format = "0";
            if (decimals > 0)
            {
                format += ".";
            }
            decimals = Math.Min(decimals, 12);
            for (int i = 0; i < decimals; i++)
            {
                format += "#";
            }
            // Upper-cases all but the last character, so the prefix is case-insensitive while the
            // last character keeps its case and picks bits (b) or bytes (B). For example, "kib"
            // becomes "KIb", "mb" becomes "Mb", and a one-character unit is left as given.
            if (unit.Length > 1)
            {
                unit = unit.Substring(0, unit.Length - 1).ToUpper() + unit[unit.Length - 1];
            }
            switch (unit)
            {
                case "b":
                    return this.bps.ToString(format, formatProvider) + " bps";
                case "Kb":
                    return this.Kbps.ToString(format, formatProvider) + " Kbps";
                case "KIb":
                    // With forceMetricUnit the number is still computed in kibibits but labelled
                    // Kbps. The other binary cases below do the same.
                    if (forceMetricUnit)
                    {
                        return Kibps.ToString(format, formatProvider) + " Kbps";
                    }
                    else
                    {
                        return this.Kibps.ToString(format, formatProvider) + " Kibps";
                    }
                case "Mb":
                    return this.Mbps.ToString(format, formatProvider) + " Mbps";
                case "MIb":
                    if (forceMetricUnit)
                    {
                        return Mibps.ToString(format, formatProvider) + " Mbps";
                    }
                    else
                    {
                        return this.Mibps.ToString(format, formatProvider) + " Mibps";
                    }
                case "Gb":
                    return this.Gbps.ToString(format, formatProvider) + " Gbps";
                case "GIb":
                    if (forceMetricUnit)
                    {
                        return Gibps.ToString(format, formatProvider) + " Gbps";
                    }
                    else
                    {
                        return this.Gibps.ToString(format, formatProvider) + " Gibps";
                    }

                case "B":
                    return this.Bps.ToString(format, formatProvider) + " B/s";
                case "KB":
                    return this.KBps.ToString(format, formatProvider) + " KB/s";
                case "KIB":
                    if (forceMetricUnit)
                    {
                        return KiBps.ToString(format, formatProvider) + " KB/s";
                    }
                    else
                    {
                        return this.KiBps.ToString(format, formatProvider) + " KiB/s";
                    }
                case "MB":
                    return this.MBps.ToString(format, formatProvider) + " MB/s";
                case "MIB":
                    if (forceMetricUnit)
                    {
                        return MiBps.ToString(format, formatProvider) + " MB/s";
                    }
                    else
                    {
                        return this.MiBps.ToString(format, formatProvider) + " MiB/s";
                    }
                case "GB":
                    return this.GBps.ToString(format, formatProvider) + " GB/s";
                case "GIB":
                    if (forceMetricUnit)
                    {
                        return GiBps.ToString(format, formatProvider) + " GB/s";
                    }
                    else
                    {
                        return this.GiBps.ToString(format, formatProvider) + " GiB/s";
                    }
                default:
                    // An unrecognised unit falls back to the automatic choice with the current
                    // culture, ignoring formatProvider and decimals. That path only asks for B,
                    // KB, MB or GB, so the second pass returns instead of looping.
                    return this.ToString();
            }
        }
    }
}
