/*
 * Describes a low-pass, high-pass, band-pass or band-stop filter as four frequency/gain points
 * plus order, implementation, approximation and window, and can load such a description from a
 * binary filter file. InitializePoints lays out the four points from one or two edge frequencies.
 * The Pass1/Stop1/Pass2/Stop2 properties map those fixed array slots to pass and stop edges
 * according to the current selectivity, so one slot can be a pass edge for one selectivity and a
 * stop edge for another. Setting Selectivity rewrites gains and some frequencies in place, while
 * the constructors and LoadFromFile write the selectivity field directly. Clone and Simplify copy
 * or rebuild the points through these same mappings.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using qualelia.Expressions;
using qualelia.Expressions.Data;
using qualelia.Extensions;
using qualelia.Logging;
using qualelia.Utility;

namespace cytaRio.Shared.Preprocessing
{
    /// <summary>
    /// Filter point used for configuration
    /// </summary>
    [Serializable]
    public struct FilterPoint
    {
        /// <summary>
        /// Frequency.
        /// </summary>
        public double Freq;
        /// <summary>
        /// Gain at Freq. InitializePoints only ever uses -3.0 and -20.0.
        /// </summary>
        public double Gain;

        /// <summary>
        /// Gain is set to -3.0 when only a frequency is given.
        /// </summary>
        public FilterPoint(double f)
        {
            Freq = f;
            Gain = -3.0;
        }

        public FilterPoint(double f, double g)
        {
            Freq = f;
            Gain = g;
        }
    }

    /// <summary>
    /// Filter configuration with public properties. Calculations can be done by a filter worker (see Filter).
    /// </summary>
    [Serializable]
    public class FilterConfiguration : PreprocessConfiguration
    {
        /// <summary>
        /// The Order setter keeps this between 0 and 200, but the main constructor writes the field
        /// directly.
        /// </summary>
        protected int order; // 0-200
        protected FilterSelectivity selectivity;

        /// <summary>
        /// Every constructor leaves four entries here, or throws. Whether an entry is a pass edge
        /// or a stop edge depends on selectivity; see Pass1, Stop1, Pass2 and Stop2.
        /// </summary>
        protected FilterPoint[] points;

        /// <summary>
        /// This is mutable, so changing it affects configurations built afterwards by the
        /// constructors that fall back to it. Their second edge defaults to twice this value.
        /// </summary>
        public static double DefaultCutoffFrequency = 100.0;
        public static readonly FilterSelectivity DefaultSelectivity = FilterSelectivity.LowPass;
        public static readonly FilterImplementation DefaultImplementation = FilterImplementation.IIR;
        public static readonly FilterApproximation DefaultApproximation = FilterApproximation.Butterworth;
        public static readonly FilterWindow DefaultFilterWindow = FilterWindow.Rectangular;
        /// <summary>
        /// This is mutable and is read by the constructors and by Simplify, so they use whatever it
        /// holds at that moment.
        /// </summary>
        public static int DefaultOrder;

        /// <summary>
        /// Smallest gap kept above the first edge when the Selectivity setter turns a one-edge
        /// filter into a two-edge one.
        /// </summary>
        private const double MinFreqDelta = .005;

        /// <summary>
        /// The three-argument constructor adds twice DefaultCutoffFrequency as the second edge,
        /// which only band filters use.
        /// </summary>
        public FilterConfiguration()
            : this(DefaultSelectivity, DefaultOrder, DefaultCutoffFrequency)
        {
            
        }
        /// <summary>
        /// The type is mapped through GetSelectivity, so any type other than the four filter types
        /// yields a low-pass configuration.
        /// </summary>
        public FilterConfiguration(SpecificPreprocessType specificPreprocessType)
            : this(GetSelectivity(specificPreprocessType), DefaultOrder, DefaultCutoffFrequency,
                2.0 * DefaultCutoffFrequency)
        {
        }

        public FilterConfiguration(FilterSelectivity selectivity)
            : this(selectivity, DefaultOrder, DefaultCutoffFrequency, 2.0 * DefaultCutoffFrequency)
        {    }

        /// <summary>
        /// The second edge is fixed at twice DefaultCutoffFrequency and is not derived from freq1.
        /// </summary>
        public FilterConfiguration(FilterSelectivity sel, int order, double freq1)
            : this(sel, order, freq1, 2 * DefaultCutoffFrequency)
        {}

        /// <summary>
        /// The selectivity field must be stored before InitializePoints, which switches on it. It
        /// is written to the field because the Selectivity setter reads points, which do not exist
        /// yet.
        /// </summary>
        public FilterConfiguration(FilterSelectivity sel, int order, double freq1, double freq2)
        {
            Implementation = DefaultImplementation;
            Approximation = DefaultApproximation;
            Window = DefaultFilterWindow;
            // Written to the field directly, so the 0-200 clamp of the Order setter is not applied
            // here.
            this.order = order;
            selectivity = sel;
            InitializePoints(freq1, freq2);
            // Name is derived from the preprocess type that matches the selectivity.
            Name = EnumUtilityShared.GetStringByEnum(SpecificPreprocessType);
            Comment = string.Empty;
        }

        /// <summary>
        /// Rebuilds the four points in the default layout from the current edges, and resets order,
        /// implementation, window and approximation to their defaults; selectivity, name and
        /// comment are kept. freq1 comes from the slot Pass1 uses, and freq2 from the slot Pass2
        /// uses for band filters. For example, a band pass with points 70, 100, 200, 260 keeps 100
        /// and 200 and becomes 75, 100, 200, 250.
        /// </summary>
        public void Simplify()
        {
            double freq1;
            if (Selectivity == FilterSelectivity.LowPass || Selectivity == FilterSelectivity.BandStop)
                freq1 = points[0].Freq;
            else
                freq1 = points[1].Freq;
            // Stays 0 for low and high pass, where InitializePoints ignores freq2.
            double freq2 = 0.0;
            if (Selectivity == FilterSelectivity.BandPass)
                freq2 = points[2].Freq;
            else if (Selectivity == FilterSelectivity.BandStop)
                freq2 = points[3].Freq;

            InitializePoints(freq1, freq2);

            // Set through the property, so DefaultOrder is clamped to 0-200.
            Order = DefaultOrder;
            Implementation = DefaultImplementation;
            Window = DefaultFilterWindow;
            Approximation = DefaultApproximation;
        }

        /// <summary>
        /// Compares slot by slot with exact double equality. It checks the first two slots for low
        /// and high pass and all four otherwise, using the selectivity passed in rather than this
        /// instance's. The count is capped by this instance's array length.
        /// </summary>
        public bool EqualFilterPoints(FilterConfiguration other, FilterSelectivity filterSelectivity)
        {
            int poolingPoints = filterSelectivity == FilterSelectivity.HighPass ||
                                filterSelectivity == FilterSelectivity.LowPass
                ? 2
                : 4;
            for (int i = 0; i < Math.Min(poolingPoints, points.Length); i++)
            {
                if (points[i].Freq != other.points[i].Freq ||
                    points[i].Gain != other.points[i].Gain)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Builds four points from the edges with fixed ratios per selectivity. For example, low
        /// pass with freq1 = 100 gives 100@-3, 125@-20, 175@-20, 200@-3. Band pass with 100 and 200
        /// gives 75@-20, 100@-3, 200@-3, 250@-20. Any other selectivity throws
        /// NotImplementedException.
        /// </summary>
        private void InitializePoints(double freq1, double freq2)
        {
            switch (Selectivity)
            {
                case FilterSelectivity.LowPass:
                    points = new FilterPoint[] {
                    new FilterPoint( freq1,       -3.0),
                    new FilterPoint( freq1*1.25, -20.0),
                    new FilterPoint( freq1*1.75, -20.0),
                    new FilterPoint( freq1*2,     -3.0) };
                    break;
                case FilterSelectivity.HighPass:
                    points = new FilterPoint[] {
                    new FilterPoint( freq1*.75, -20.0),
                    new FilterPoint( freq1,      -3.0),
                    new FilterPoint( freq1*1.75, -20.0),
                    new FilterPoint( freq1*2,     -3.0) };
                    break;
                case FilterSelectivity.BandPass:
                    points = new FilterPoint[] {
                    new FilterPoint( freq1*.75,  -20.0),
                    new FilterPoint( freq1,       -3.0),
                    new FilterPoint( freq2,       -3.0),
                    new FilterPoint( freq2*1.25, -20.0) };
                    break;
                case FilterSelectivity.BandStop:
                    double freq2_1;
                    double freq2_2;

                    // Each stop point sits a quarter inside its pass edge: freq1 = 100 and freq2 =
                    // 200 give 125 and 150.
                    freq2_1 = freq1 * 1.25;
                    freq2_2 = freq2 * 0.75;

                    // ensure minimum distance
                    if (freq2_1 >= freq2_2)
                    {
                        // When the quarter offsets cross, each stop point is put halfway between
                        // its pass edge and the centre. For example, 100 and 120 give centre 110
                        // and stop points 105 and 115.
                        double freqMiddle;
                        freqMiddle = (freq1 + freq2) / 2.0;
                        freq2_1 = (freq1 + freqMiddle) / 2.0;
                        freq2_2 = (freq2 + freqMiddle) / 2.0;
                    }

                    points = new FilterPoint[] {
                    new FilterPoint( freq1,  -3.0),
                    new FilterPoint( freq2_1, -20.0),
                    new FilterPoint( freq2_2, -20.0),
                    new FilterPoint( freq2,  -3.0) };
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        public override SpecificPreprocessType SpecificPreprocessType
        {
            get
            {
                switch (Selectivity)
                {
                    case FilterSelectivity.LowPass:
                        return SpecificPreprocessType.LowPass;
                    case FilterSelectivity.HighPass:
                        return SpecificPreprocessType.HighPass;
                    case FilterSelectivity.BandPass:
                        return SpecificPreprocessType.BandPass;
                    case FilterSelectivity.BandStop:
                        return SpecificPreprocessType.BandStop;
                    default:
                        return SpecificPreprocessType.None;
                }
            }
        }

        /// <summary>
        /// Inverse of GetSpecificPreprocessType for the four filter types. Any other type,
        /// including None, falls back to DefaultSelectivity instead of failing.
        /// </summary>
        public static FilterSelectivity GetSelectivity(SpecificPreprocessType specificPreprocessType)
        {
            switch (specificPreprocessType)
            {
                case SpecificPreprocessType.LowPass:
                    return FilterSelectivity.LowPass;
                case SpecificPreprocessType.HighPass:
                    return FilterSelectivity.HighPass;
                case SpecificPreprocessType.BandPass:
                    return FilterSelectivity.BandPass;
                case SpecificPreprocessType.BandStop:
                    return FilterSelectivity.BandStop;
                default:
                    return DefaultSelectivity;
            }
        }

        public static SpecificPreprocessType GetSpecificPreprocessType(FilterSelectivity filterSelectivity)
        {
            switch (filterSelectivity)
            {
                case FilterSelectivity.LowPass:
                    return SpecificPreprocessType.LowPass;
                case FilterSelectivity.HighPass:
                    return SpecificPreprocessType.HighPass;
                case FilterSelectivity.BandPass:
                    return SpecificPreprocessType.BandPass;
                case FilterSelectivity.BandStop:
                    return SpecificPreprocessType.BandStop;
                default:
                    return SpecificPreprocessType.None;
            }
        }

        public int Order
        {
            get { return order; }
            // Clamps into 0-200, so 250 becomes 200 and -5 becomes 0.
            set { order = Math.Max(0, Math.Min(value, 200)); }
        }

        /// <summary>
        /// Changing the selectivity relabels the existing points instead of rebuilding them, and
        /// the setter reads points, so the array must already exist.
        /// </summary>
        public FilterSelectivity Selectivity
        {
            get { return selectivity; }
            set
            {
                // The lower of the first two gains becomes the stop gain and the higher becomes
                // the pass gain. For high and band pass the outer slots 0 and 3 get the stop gain;
                // for low pass and band stop they get the pass gain. For example, low-pass gains
                // -3, -20 switched to high pass give -20, -3, -3, -20.
                double gainOut = Math.Min(points[0].Gain, points[1].Gain);
                double gainIn = Math.Max(points[0].Gain, points[1].Gain);
                if (value == FilterSelectivity.HighPass || value == FilterSelectivity.BandPass)
                {
                    points[0].Gain = points[3].Gain = gainOut;
                    points[1].Gain = points[2].Gain = gainIn;
                }
                else
                {
                    points[0].Gain = points[3].Gain = gainIn;
                    points[1].Gain = points[2].Gain = gainOut;
                }

                // fix for old bad configurations
                points[1].Freq = Math.Max(points[0].Freq, points[1].Freq);

                // fix 2nd point for Bandpass- and Bandstop-Filter
                if ((value == FilterSelectivity.BandStop || value == FilterSelectivity.BandPass) &&
                    (selectivity == FilterSelectivity.LowPass || selectivity == FilterSelectivity.HighPass))
                {
                    // Going from one edge to two, the second edge stays at least MinFreqDelta
                    // above the first, and the last point mirrors the first edge's width. For
                    // example, low-pass points 100, 125, 175, 200 set to band pass keep 125 and
                    // 175, and the last point becomes 175 + 125 - 100 = 200.
                    points[2].Freq = Math.Max(points[1].Freq+MinFreqDelta, points[2].Freq);
                    points[3].Freq = points[2].Freq + points[1].Freq - points[0].Freq;
                }

                // Stored last because the checks above compare the old value with the new one.
                selectivity = value;
            }
        }

        public FilterImplementation Implementation { get; set; }

        public FilterApproximation Approximation { get; set; }

        public FilterWindow Window { get; set; }

        /// <summary>
        /// Slot 0 for low pass and band stop, slot 1 otherwise. Stop1 takes the other of these two
        /// slots, so together they cover slots 0 and 1.
        /// </summary>
        public FilterPoint Pass1
        {
            get
            {
                if (Selectivity == FilterSelectivity.LowPass || Selectivity == FilterSelectivity.BandStop)
                    return points[0];
                return points[1];
            }
            set
            {
                if (Selectivity == FilterSelectivity.LowPass || Selectivity == FilterSelectivity.BandStop)
                    points[0] = value;
                else
                    points[1] = value;
            }
        }

        public double Pass1Freq
        {
            get { return Pass1.Freq; }
            set
            {
                // FilterPoint is a struct, so the setter edits a copy and writes it back through
                // Pass1. The other Freq and Gain properties follow the same pattern.
                FilterPoint fp = Pass1;
                fp.Freq = value;
                Pass1 = fp;
            }
        }

        public double Pass1Gain
        {
            get { return Pass1.Gain; }
            set
            {
                FilterPoint fp = Pass1;
                fp.Gain = value;
                Pass1 = fp;
            }
        }

        public FilterPoint Stop1
        {
            get
            {
                if (Selectivity == FilterSelectivity.LowPass || Selectivity == FilterSelectivity.BandStop)
                    return points[1];
                return points[0];
            }
            set
            {
                if (Selectivity == FilterSelectivity.LowPass || Selectivity == FilterSelectivity.BandStop)
                    points[1] = value;
                else
                    points[0] = value;
            }
        }

        public double Stop1Freq
        {
            get { return Stop1.Freq; }
            set
            {
                FilterPoint fp = Stop1;
                fp.Freq = value;
                Stop1 = fp;
            }
        }

        public double Stop1Gain
        {
            get { return Stop1.Gain; }
            set
            {
                FilterPoint fp = Stop1;
                fp.Gain = value;
                Stop1 = fp;
            }
        }

        /// <summary>
        /// Slot 3 for band stop, slot 2 otherwise. Stop2 takes the other, so Pass2 and Stop2
        /// together cover slots 2 and 3.
        /// </summary>
        public FilterPoint Pass2
        {
            get
            {
                if (Selectivity == FilterSelectivity.BandStop)
                    return points[3];
                return points[2];
            }
            set
            {
                if (Selectivity == FilterSelectivity.BandStop)
                    points[3] = value;
                else
                    points[2] = value;
            }
        }
        public double Pass2Freq
        {
            get { return Pass2.Freq; }
            set
            {
                FilterPoint fp = Pass2;
                fp.Freq = value;
                Pass2 = fp;
            }
        }

        public double Pass2Gain
        {
            get { return Pass2.Gain; }
            set
            {
                FilterPoint fp = Pass2;
                fp.Gain = value;
                Pass2 = fp;
            }
        }

        public FilterPoint Stop2
        {
            get
            {
                if (Selectivity == FilterSelectivity.BandStop)
                    return points[2];
                return points[3];
            }
            set
            {
                if (Selectivity == FilterSelectivity.BandStop)
                    points[2] = value;
                else
                    points[3] = value;
            }
        }
        public double Stop2Freq
        {
            get { return Stop2.Freq; }
            set
            {
                FilterPoint fp = Stop2;
                fp.Freq = value;
                Stop2 = fp;
            }
        }

        public double Stop2Gain
        {
            get { return Stop2.Gain; }
            set
            {
                FilterPoint fp = Stop2;
                fp.Gain = value;
                Stop2 = fp;
            }
        }

        /// <summary>
        /// Builds a default configuration and overwrites it. Selectivity must be assigned before
        /// the Pass/Stop properties, because their slot mapping depends on it. The four point
        /// assignments then copy all four slots, replacing whatever the Selectivity setter did to
        /// the default points.
        /// </summary>
        public override PreprocessConfiguration Clone()
        {
            var r = new FilterConfiguration()
                        {
                            Name = name,
                            Comment = comment,
                            Selectivity = selectivity,
                            Order = this.Order,
                            Approximation = this.Approximation,
                            Implementation = this.Implementation,
                            Window = this.Window,
                            Pass1 = this.Pass1,
                            Pass2 = this.Pass2,
                            Stop1 = this.Stop1,
                            Stop2 = this.Stop2
                        };

            return r;
        }

        /// <summary>
        /// Reads, in order: header text, an Int32 version of at least 1, name, comment, four Int32
        /// enum values, one more Int32 that is skipped, then four frequency/gain double pairs. Any
        /// failure, including a wrong header or version, goes to garroVik.DebugFormat and is
        /// rethrown as FileFormatException carrying the file path and the inner exception.
        /// </summary>
        public void LoadFromFile(string file)
        {
            try
            {
                using (BinaryReader r =
                    new BinaryReader(File.Open(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                {
                    string head = ReadString(r);
                    if (head != "QUALELIA_Filter")
                        throw new Exception("InvalidFilterFile");

                    int version = r.ReadInt32();
                    if (version < 1)
                        throw new Exception("InvalidFilterFile");

                    Name = ReadString(r);
                    Comment = ReadString(r);
                    // Written to the field rather than the setter, so the existing points are not
                    // relabelled; they are overwritten below anyway.
                    selectivity = (FilterSelectivity)r.ReadInt32();
                    Implementation = (FilterImplementation)r.ReadInt32();
                    Approximation = (FilterApproximation)r.ReadInt32();
                    Window = (FilterWindow) r.ReadInt32();
                    // Skipped value; loading leaves Order unchanged.
                    r.ReadInt32();

                    for (int i = 0; i < 4; i++)
                    {
                        double freq = r.ReadDouble();
                        double gain = r.ReadDouble();
                        // Writes into the existing array, which a constructor must have allocated.
                        points[i] = new FilterPoint(freq, gain);
                    }
                }
            }
            catch (Exception ex)
            {
                garroVik.DebugFormat("Error on parsing filter file: " + file, ex);
                throw new FileFormatException(new Uri(file), ex);
            }
        }

        /// <summary>
        /// The prefix counts characters, not bytes, so a two-byte string of 10 characters takes 20
        /// bytes. Single-byte text is decoded with Encoding.Default, two-byte text as UTF-16 little
        /// endian.
        /// </summary>
        private static string ReadString(BinaryReader reader)
        {
            int charSize;
            uint length = ReadStringLength(reader, out charSize);
            byte[] bytes = reader.ReadBytes((int)(length * charSize));
            if (charSize == 1)
                return Encoding.Default.GetString(bytes);
            else
                return Encoding.Unicode.GetString(bytes);
        }

        /// <summary>
        /// A byte below 255 is the length. 255 is followed by a UInt16: the value 0xFFFE marks
        /// two-byte characters and restarts the prefix with a byte, and a UInt16 below 0xFFFF is
        /// the length; otherwise a UInt32 follows. For example, bytes 05 give 5 one-byte chars, and
        /// FF FE FF 0A give 10 two-byte chars.
        /// </summary>
        private static uint ReadStringLength(BinaryReader reader, out int charSize)
        {
            charSize = 1;
            byte b = reader.ReadByte();
            if (b < 255) return b;
            
            ushort u = reader.ReadUInt16();
            if (u == 0xfffe)
            {
                charSize = 2;
                b = reader.ReadByte();
                if (b < 255) return b;
                
                u = reader.ReadUInt16();
            }
            if (u < 0xffff)
                return u;
            
            return reader.ReadUInt32();
        }
    }

   
}
