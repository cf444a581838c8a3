// Stand-in for the HD reader library's time iterator and channel value (IHdTimeIterator,
// IHdChannelValue): walks the samples one HD server stand-in answer holds, oldest first.
using System;
using qualelia.HD.Client.Interfaces;
using qualelia.HD.Common;

namespace qualelia.HdServer.Stub
{
    public class HdTimeIterator : IHdTimeIterator, IHdChannelDetails
    {
        private readonly long[] x;
        private readonly double[] y;
        private readonly bool digital;
        private readonly HdSegmentText text;
        private int index;

        public HdTimeIterator(string channelId, HdSegmentText text, long[] x, double[] y, bool digital)
        {
            ChannelId = channelId;
            this.text = text;
            this.x = x;
            this.y = y;
            this.digital = digital;
        }

        public string ChannelId { get; }
        public IHdChannelDetails Details => this;
        string IHdChannelDetails.Name => text.Name;
        string IHdChannelDetails.Unit => text.Unit;
        string IHdChannelDetails.Comment1 => text.Comment1;
        string IHdChannelDetails.Comment2 => text.Comment2;

        public int SampleCount => x.Length;
        public long XStart => x.Length > 0 ? x[0] : 0;
        // The stop of the last probe: its stamp plus one time base (the views read the last value one time base before).
        public long XStop => x.Length > 0 ? x[x.Length - 1] + Timebase : 0;
        public long X => index < x.Length ? x[index] : x.Length > 0 ? x[x.Length - 1] : 0;
        public IHdChannelValue Y => new HdChannelValue(index < y.Length, index < y.Length ? y[index] : 0, digital);

        public void Next()
        {
            if (index < x.Length)
                index++;
        }

        /// <summary>
        /// To the sample at or before the stamp, clamped to the first and last sample.
        /// </summary>
        public void GotoX(long stamp)
        {
            int i = Array.BinarySearch(x, stamp);
            index = i >= 0 ? i : Math.Max(0, ~i - 1);
            if (x.Length > 0 && index >= x.Length)
                index = x.Length - 1;
        }

        public void AdvanceX(long stamp) => GotoX(X + stamp);

        public bool IsEob() => index >= x.Length;

        public bool TimebaseFixed => !IsNonEquidistant;

        public long Timebase => x.Length > 1 ? (x[x.Length - 1] - x[0]) / (x.Length - 1) : TimeSpan.TicksPerSecond;

        public long GetTimebaseMin(long start, long stop)
        {
            long min = long.MaxValue;
            for (int i = 1; i < x.Length; i++)
                if (x[i] >= start && x[i - 1] <= stop)
                    min = Math.Min(min, x[i] - x[i - 1]);
            return min == long.MaxValue ? Timebase : min;
        }

        public byte Level => 0;

        public long NextY()
        {
            long from = X;
            Next();
            return X - from;
        }

        public long PrevY()
        {
            long from = X;
            if (index > 0)
                index--;
            return from - X;
        }

        public long Prev() => PrevY();

        public void GetValueRange(long start, long stop, out float min, out float max)
        {
            GetValueRange(start, stop, out double dmin, out double dmax);
            min = (float)dmin;
            max = (float)dmax;
        }

        public void GetValueRange(long start, long stop, out double min, out double max)
        {
            min = double.MaxValue;
            max = double.MinValue;
            for (int i = 0; i < x.Length; i++)
            {
                if (x[i] < start || x[i] > stop)
                    continue;
                min = Math.Min(min, y[i]);
                max = Math.Max(max, y[i]);
            }
            if (min > max)
                min = max = 0;
        }

        public bool IsNonEquidistant
        {
            get
            {
                for (int i = 2; i < x.Length; i++)
                    if (x[i] - x[i - 1] != x[1] - x[0])
                        return true;
                return false;
            }
        }
    }

    public class HdChannelValue : IHdChannelValue
    {
        private readonly double value;
        private readonly bool digital;

        public HdChannelValue(bool valid, double value, bool digital)
        {
            Valid = valid;
            this.value = value;
            this.digital = digital;
        }

        public bool Valid { get; }
        public Type RawType => digital ? typeof(bool) : typeof(double);
        public bool Scaled => false;
        public double ScaleGain => 1;
        public double ScaleOffset => 0;
        public bool BoolValue => value != 0;
        public long LongValue => (long)value;
        public float FloatValue => (float)value;
        public double DoubleValue => value;
        public string StringValue => digital ? BoolValue.ToString() : value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        public IHdChannelValue Clone() => new HdChannelValue(Valid, value, digital);
    }
}
