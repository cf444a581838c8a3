using System;
using System.Collections.Generic;
using System.Globalization;

namespace qualelia.qualeliaFilesLiteDotNet
{
    /// <summary>
    /// A channel of an open file, over the native channel reader. The channel's type is its info
    /// field "type" (a ChannelTypeEnum name); Name, Unit, Comment1/2 are the fields "name", "unit",
    /// "comment1", "comment2"; each x base and offset are the fields timebase/timeoffset (s),
    /// lengthbase/lengthoffset, freqbase/freqoffset and invlengthbase/invlengthoffset.
    /// Non-equidistant and text channels carry a time (s from the file start) per sample.
    /// </summary>
    public unsafe class QualeliaFileChannelReader : QualeliaChannelReader
    {
        private static readonly string[] s_bases = { "time", "length", "freq", "invlength" };
        private readonly QualeliaFileReader m_reader;
        private readonly CQualeliaFile* m_file;
        private readonly CChannelReader* m_chn;
        private readonly FileClosedSignaller m_bFileClosed;
        // position of the incremental read, -1 while none runs
        private int m_readPos = -1;
        // position of the blob read, -1 while none runs
        private int m_blobPos = -1;

        internal QualeliaFileChannelReader(QualeliaFileReader reader, CChannelReader* chn)
        {
            m_reader = reader;
            m_file = reader.m_file;
            m_chn = chn;
            m_bFileClosed = reader.m_bFileClosed;
        }

        private CChannelReader* Native
        {
            get
            {
                if (m_bFileClosed.fileClosed)
                    throw new InvalidOperationException("File not opened");
                return m_chn;
            }
        }

        private string Field(string key)
        {
            string v;
            return InfoFields.TryGetValue(key, out v) ? v : string.Empty;
        }

        public virtual ChannelID GetID()
        {
            CChannelReader* c = Native;
            return new ChannelID(c->m_module, c->m_number, c->m_digital != 0);
        }

        public virtual ChannelTypeEnum ChannelType
        {
            get
            {
                string t = Field("type");
                ChannelTypeEnum ct;
                if (t.Length == 0)
                    return Native->m_digital != 0 ? ChannelTypeEnum.Digital : ChannelTypeEnum.Real;
                return Enum.TryParse(t, true, out ct) && Enum.IsDefined(typeof(ChannelTypeEnum), ct) ? ct : ChannelTypeEnum.Unknown;
            }
        }

        public virtual bool Analog
        {
            get
            {
                ChannelTypeEnum t = ChannelType;
                return t != ChannelTypeEnum.Digital && t != ChannelTypeEnum.NE_Digital && t != ChannelTypeEnum.Text
                    && t <= ChannelTypeEnum.NE_Double;
            }
        }

        public virtual bool Digital => ChannelType == ChannelTypeEnum.Digital || ChannelType == ChannelTypeEnum.NE_Digital;

        public virtual bool Text => ChannelType == ChannelTypeEnum.Text;

        public virtual bool NonEquidistant => ChannelType >= ChannelTypeEnum.NE_Digital && ChannelType <= ChannelTypeEnum.NE_Double;

        public virtual string Name => Field("name");

        public virtual string Unit => Field("unit");

        public virtual string Comment1 => Field("comment1");

        public virtual string Comment2 => Field("comment2");

        public virtual IDictionary<string, string> InfoFields => new InfoFieldDictionary(m_file, &Native->m_header);

        public virtual QualeliaReader Parent => m_reader;

        /// <summary>
        /// Looks up an x base; EquiIndex (the sample index: base 1, offset 0) is always there, a time
        /// base also where the samples have their own times.
        /// </summary>
        private bool TryBase(XBaseType b, out float xBase, out float xOffset)
        {
            if (b == XBaseType.DEFAULT)
                b = DefaultXBaseType;
            xBase = 1;
            xOffset = 0;
            if (b == XBaseType.EquiIndex)
                return true;
            if (b < XBaseType.TIME || b > XBaseType.INVLENGTH)
                return false;
            string v = Field(s_bases[(int)b] + "base");
            if (v.Length == 0 && !(b == XBaseType.TIME && Native->has_times()))
                return false;
            xBase = v.Length == 0 ? 0 : float.Parse(v, NumberStyles.Float, CultureInfo.InvariantCulture);
            float.TryParse(Field(s_bases[(int)b] + "offset"), NumberStyles.Float, CultureInfo.InvariantCulture, out xOffset);
            return true;
        }

        private void CheckBase(XBaseType b, out float xBase, out float xOffset)
        {
            if (!TryBase(b, out xBase, out xOffset))
                throw new ArgumentException("The channel " + Name + " has no x base " + b + ".");
        }

        public virtual bool HasXBaseType(XBaseType xBaseType)
        {
            float b, o;
            return TryBase(xBaseType, out b, out o);
        }

        public virtual XBaseType DefaultXBaseType
        {
            get
            {
                for (XBaseType b = XBaseType.TIME; b <= XBaseType.INVLENGTH; b++)
                    if (HasXBaseType(b))
                        return b;
                return XBaseType.TIME;
            }
        }

        public virtual float GetXBase(XBaseType baseType)
        {
            float b, o;
            CheckBase(baseType, out b, out o);
            return b;
        }

        private Type ElementType
        {
            get
            {
                switch (ChannelType)
                {
                    case ChannelTypeEnum.Digital:
                    case ChannelTypeEnum.NE_Digital: return typeof(bool);
                    case ChannelTypeEnum.Int16:
                    case ChannelTypeEnum.NE_Int16: return typeof(short);
                    case ChannelTypeEnum.Int32:
                    case ChannelTypeEnum.NE_Int32: return typeof(int);
                    case ChannelTypeEnum.Int64: return typeof(long);
                    case ChannelTypeEnum.Double:
                    case ChannelTypeEnum.NE_Double: return typeof(double);
                    case ChannelTypeEnum.Text: return typeof(string);
                    default: return typeof(float);
                }
            }
        }

        /// <summary>Samples start..start+count-1 as an array of t (null: the channel's own type).</summary>
        private Array Read(Type t, int start, int count)
        {
            CChannelReader* c = Native;
            t = t ?? ElementType;
            Array a = Array.CreateInstance(t, count);
            for (int i = 0; i < count; i++)
                a.SetValue(t == typeof(string) ? (object)c->text(start + i)
                    : Convert.ChangeType(c->value(start + i), t, CultureInfo.InvariantCulture), i);
            return a;
        }

        private Array Query(XBaseType b, out float xBase, out float xOffset, Type t)
        {
            CheckBase(b, out xBase, out xOffset);
            return Read(t, 0, Native->count());
        }

        public virtual void QueryData(out float xBase, out float xOffset, out object data) { data = Query(XBaseType.DEFAULT, out xBase, out xOffset, null); }
        public virtual void QueryData(out float xBase, out float xOffset, out long[] data) { data = (long[])Query(XBaseType.DEFAULT, out xBase, out xOffset, typeof(long)); }
        public virtual void QueryData(out float xBase, out float xOffset, out int[] data) { data = (int[])Query(XBaseType.DEFAULT, out xBase, out xOffset, typeof(int)); }
        public virtual void QueryData(out float xBase, out float xOffset, out short[] data) { data = (short[])Query(XBaseType.DEFAULT, out xBase, out xOffset, typeof(short)); }
        public virtual void QueryData(out float xBase, out float xOffset, out bool[] data) { data = (bool[])Query(XBaseType.DEFAULT, out xBase, out xOffset, typeof(bool)); }
        public virtual void QueryData(out float xBase, out float xOffset, out double[] data) { data = (double[])Query(XBaseType.DEFAULT, out xBase, out xOffset, typeof(double)); }
        public virtual void QueryData(out float xBase, out float xOffset, out float[] data) { data = (float[])Query(XBaseType.DEFAULT, out xBase, out xOffset, typeof(float)); }
        public virtual void QueryData(XBaseType baseType, out float xBase, out float xOffset, out object data) { data = Query(baseType, out xBase, out xOffset, null); }
        public virtual void QueryData(XBaseType baseType, out float xBase, out float xOffset, out long[] data) { data = (long[])Query(baseType, out xBase, out xOffset, typeof(long)); }
        public virtual void QueryData(XBaseType baseType, out float xBase, out float xOffset, out int[] data) { data = (int[])Query(baseType, out xBase, out xOffset, typeof(int)); }
        public virtual void QueryData(XBaseType baseType, out float xBase, out float xOffset, out short[] data) { data = (short[])Query(baseType, out xBase, out xOffset, typeof(short)); }
        public virtual void QueryData(XBaseType baseType, out float xBase, out float xOffset, out bool[] data) { data = (bool[])Query(baseType, out xBase, out xOffset, typeof(bool)); }
        public virtual void QueryData(XBaseType baseType, out float xBase, out float xOffset, out double[] data) { data = (double[])Query(baseType, out xBase, out xOffset, typeof(double)); }
        public virtual void QueryData(XBaseType baseType, out float xBase, out float xOffset, out float[] data) { data = (float[])Query(baseType, out xBase, out xOffset, typeof(float)); }

        public virtual void InitIncrementalRead(out float xBase, out float xOffset)
        {
            InitIncrementalRead(XBaseType.DEFAULT, out xBase, out xOffset);
        }

        public virtual void InitIncrementalRead(XBaseType baseType, out float xBase, out float xOffset)
        {
            CheckBase(baseType, out xBase, out xOffset);
            m_readPos = 0;
        }

        /// <summary>The next samples of the incremental read (fewer near the end).</summary>
        private Array Next(int numberOfSamples, Type t)
        {
            if (m_readPos < 0)
                throw new InvalidOperationException("No incremental read was started.");
            int n = Math.Max(0, Math.Min(numberOfSamples, Native->count() - m_readPos));
            Array a = Read(t, m_readPos, n);
            m_readPos += n;
            return a;
        }

        public virtual int IncrementalRead(int numberOfSamples, out object data) { Array a = Next(numberOfSamples, null); data = a; return a.Length; }
        public virtual int IncrementalRead(int numberOfSamples, out bool[] data) { data = (bool[])Next(numberOfSamples, typeof(bool)); return data.Length; }
        public virtual int IncrementalRead(int numberOfSamples, out long[] data) { data = (long[])Next(numberOfSamples, typeof(long)); return data.Length; }
        public virtual int IncrementalRead(int numberOfSamples, out int[] data) { data = (int[])Next(numberOfSamples, typeof(int)); return data.Length; }
        public virtual int IncrementalRead(int numberOfSamples, out short[] data) { data = (short[])Next(numberOfSamples, typeof(short)); return data.Length; }
        public virtual int IncrementalRead(int numberOfSamples, out double[] data) { data = (double[])Next(numberOfSamples, typeof(double)); return data.Length; }
        public virtual int IncrementalRead(int numberOfSamples, out float[] data) { data = (float[])Next(numberOfSamples, typeof(float)); return data.Length; }

        public virtual int SkipIncrementalRead(int numberOfSamples)
        {
            return Next(numberOfSamples, typeof(string)).Length;
        }

        public virtual void StopIncrementalRead()
        {
            m_readPos = -1;
        }

        /// <summary>All samples with their times: own times where the channel has them, else offset + i * base.</summary>
        private Array QueryNE(XBaseType b, out double[] timestamps, Type t)
        {
            float xBase, xOffset;
            CheckBase(b, out xBase, out xOffset);
            CChannelReader* c = Native;
            timestamps = new double[c->count()];
            for (int i = 0; i < timestamps.Length; i++)
                timestamps[i] = c->has_times() ? c->time(i) : xOffset + (double)xBase * i;
            return Read(t, 0, timestamps.Length);
        }

        /// <summary>
        /// Starts a blob read (qualelia.HD.Client.Files's DatIncrementalBlobReader calls it by reflection). rangeStart and
        /// rangeEnd are the x of the first sample and the x after the last one; returns the sample
        /// count (0: nothing to read).
        /// </summary>
        internal ulong InitIncrementalBlobRead(XBaseType baseType, bool nonEqui, out float rangeStart, out float rangeEnd)
        {
            float xBase, xOffset;
            CheckBase(baseType, out xBase, out xOffset);
            CChannelReader* c = Native;
            int n = c->count();
            rangeStart = c->has_times() && n > 0 ? (float)c->time(0) : xOffset;
            rangeEnd = c->has_times() && n > 0 ? (float)c->time(n - 1) : xOffset + xBase * n;
            m_blobPos = 0;
            return (ulong)n;
        }

        /// <summary>
        /// Reads the next samples into pData (length bytes): equidistant channels as values of the
        /// channel's type (bool: one byte 0/1); non-equidistant ones as records of a uint32 time
        /// stamp (bit 31 set, then the time in units of the channel's timebase, else ms) and the
        /// value, each at the value's alignment (at least 4); text channels one sample per call as
        /// UTF-8 bytes and a 0.
        /// </summary>
        internal ulong IncrementalBlobRead(void* pData, int length, out int nrValsRead, out long firstIndex)
        {
            if (m_blobPos < 0)
                throw new InvalidOperationException("No blob read was started.");
            CChannelReader* c = Native;
            Type t = ElementType;
            int size = t == typeof(bool) ? 1 : t == typeof(string) ? 0 : System.Runtime.InteropServices.Marshal.SizeOf(t);
            int align = Math.Max(4, size), rec = NonEquidistant ? 2 * align : size;
            firstIndex = m_blobPos;
            nrValsRead = Math.Max(0, Math.Min(t == typeof(string) ? 1 : length / rec, c->count() - m_blobPos));
            float unit;
            if (!float.TryParse(Field("timebase"), NumberStyles.Float, CultureInfo.InvariantCulture, out unit) || unit <= 0)
                unit = 0.001f;
            for (int i = 0; i < nrValsRead; i++, m_blobPos++)
            {
                byte* p = (byte*)pData + i * rec;
                if (t == typeof(string))
                {
                    byte[] b = System.Text.Encoding.UTF8.GetBytes(c->text(m_blobPos) + "\0");
                    System.Runtime.InteropServices.Marshal.Copy(b, 0, (IntPtr)p, Math.Min(b.Length, length));
                    continue;
                }
                if (NonEquidistant)
                {
                    *(uint*)p = 0x80000000u | (uint)Math.Round(c->time(m_blobPos) / unit);
                    p += align;
                }
                double v = c->value(m_blobPos);
                if (t == typeof(bool)) *p = (byte)(v != 0 ? 1 : 0);
                else if (t == typeof(short)) *(short*)p = (short)v;
                else if (t == typeof(int)) *(int*)p = (int)v;
                else if (t == typeof(long)) *(long*)p = (long)v;
                else if (t == typeof(double)) *(double*)p = v;
                else *(float*)p = (float)v;
            }
            return (ulong)IfReaderError.NoError;
        }

        internal void StopIncrementalBlobRead()
        {
            m_blobPos = -1;
        }

        public virtual void QueryNEData(out double[] timestamps, out object data) { data = QueryNE(XBaseType.DEFAULT, out timestamps, null); }
        public virtual void QueryNEData(out double[] timestamps, out string[] data) { data = (string[])QueryNE(XBaseType.DEFAULT, out timestamps, typeof(string)); }
        public virtual void QueryNEData(out double[] timestamps, out bool[] data) { data = (bool[])QueryNE(XBaseType.DEFAULT, out timestamps, typeof(bool)); }
        public virtual void QueryNEData(out double[] timestamps, out int[] data) { data = (int[])QueryNE(XBaseType.DEFAULT, out timestamps, typeof(int)); }
        public virtual void QueryNEData(out double[] timestamps, out short[] data) { data = (short[])QueryNE(XBaseType.DEFAULT, out timestamps, typeof(short)); }
        public virtual void QueryNEData(out double[] timestamps, out double[] data) { data = (double[])QueryNE(XBaseType.DEFAULT, out timestamps, typeof(double)); }
        public virtual void QueryNEData(out double[] timestamps, out float[] data) { data = (float[])QueryNE(XBaseType.DEFAULT, out timestamps, typeof(float)); }
        public virtual void QueryNEData(XBaseType baseType, out double[] timestamps, out object data) { data = QueryNE(baseType, out timestamps, null); }
        public virtual void QueryNEData(XBaseType baseType, out double[] timestamps, out string[] data) { data = (string[])QueryNE(baseType, out timestamps, typeof(string)); }
        public virtual void QueryNEData(XBaseType baseType, out double[] timestamps, out bool[] data) { data = (bool[])QueryNE(baseType, out timestamps, typeof(bool)); }
        public virtual void QueryNEData(XBaseType baseType, out double[] timestamps, out int[] data) { data = (int[])QueryNE(baseType, out timestamps, typeof(int)); }
        public virtual void QueryNEData(XBaseType baseType, out double[] timestamps, out short[] data) { data = (short[])QueryNE(baseType, out timestamps, typeof(short)); }
        public virtual void QueryNEData(XBaseType baseType, out double[] timestamps, out double[] data) { data = (double[])QueryNE(baseType, out timestamps, typeof(double)); }
        public virtual void QueryNEData(XBaseType baseType, out double[] timestamps, out float[] data) { data = (float[])QueryNE(baseType, out timestamps, typeof(float)); }
    }
}
