/*
 * Supplies channel data in two forms: constant sources that give one value at every x, and sampled
 * buffers that are sized for a time range, filled through their Add methods and read back through
 * iterators. Each constant source (placeholder, analog, digital, text) builds one iterator in its
 * constructor and hands that same object to every CreateIterator call, so all readers share its
 * position, and its IsEob never reports an end. For analog and digital buffers, sample i sits at
 * xOffset + i * xBase, and nextIndex counts the samples added since Initialize; inserters and
 * iterators both work positions out from that formula. Text buffers keep only a linked list of
 * value changes, each stamped with its x. FloatToTextDataIterator wraps a numeric iterator so it
 * can be read as text, and looks ahead to find the x where the formatted value next changes.
 */
using System;
using System.Collections.Generic;
using qualelia.Utility;
using System.Windows.Forms;

namespace qualelia.Expressions.Data
{
    /// <summary>
    /// Stands in for a named channel: its iterator reads 0 and false at every x, and its Id always
    /// returns the constructor name.
    /// </summary>
    public class PlaceholderChannelData : IChannelData, IChannelDiagnose
    {
        private readonly string nameToVisualize;
        private int timebase;
        private readonly PlaceholderDummyIterator iterator;
        private readonly bool bIsDigital;
        private readonly bool bIsText;

        public PlaceholderChannelData(string nameToVisualize)
            : this(nameToVisualize, false, false)
        {
        }

        public PlaceholderChannelData(string nameToVisualize, bool bIsDigital, bool bIsText)
        {
            // Default xBase, which sets the step of the shared iterator's Next until a caller
            // changes xBase.
            timebase = 1000000000;
            this.nameToVisualize = nameToVisualize;
            // Built once, so every CreateIterator caller gets this same instance and moves the
            // same CurrentX.
            this.iterator = new PlaceholderDummyIterator(this);
            this.bIsDigital = bIsDigital;
            this.bIsText = bIsText;
        }

        #region IChannelData Members

        /// <summary>
        /// The setter discards the value, so Id stays the constructor name.
        /// </summary>
        public string Id { get { return nameToVisualize; } set { } }

        public int xBase { get { return timebase; } set { timebase = value; } }

        public  bool Digital { get { return bIsDigital; } }

        public bool IsText { get { return bIsText; } }

        /// <summary>
        /// Covers every non-negative long x, because a placeholder has a value anywhere.
        /// </summary>
        public TimeRange AvailableTime { get { return new TimeRange(0, Int64.MaxValue); } }


        /// <summary>
        /// The range is ignored and the shared iterator is returned as is, without resetting its
        /// position.
        /// </summary>
        public IChannelDataIterator CreateIterator(TimeRange range) { return iterator; }


        /// <summary>
        /// No inserter exists for a placeholder, so callers get null and cannot write to it.
        /// </summary>
        public IChannelDataInserter CreateInserter() { return null; }

        #endregion

        #region IChannelDiagnose Members

        /// <summary>
        /// Adds no nodes and always reports the channel as fine.
        /// </summary>
        public bool Diagnose(TreeNodeCollection Nodes, ref List<string> idHistory)
        {
            return true;
        }

        #endregion
    }

    /// <summary>
    /// Position-only iterator for placeholders: it tracks CurrentX and returns fixed values.
    /// </summary>
    class PlaceholderDummyIterator : IChannelDataIterator, IConstantChannelDataIterator
    {
        private readonly PlaceholderChannelData buffer;

        public PlaceholderDummyIterator(PlaceholderChannelData buffer)
        {
            this.buffer = buffer;
            CurrentX = 0;
        }

        #region IChannelDataIterator implementation

        /// <summary>
        /// Read from the owner on each call, so changing the owner's xBase also changes the step of
        /// Next.
        /// </summary>
        public int xBase { get { return buffer.xBase; } }

        public long CurrentX { get; private set; }

        public double CurrentDouble { get { return 0;  } }

        public bool CurrentBool { get { return false; } }


        public void GotoX(long x) { CurrentX = x; }

        public void NextX(long x) { CurrentX = x;  }

        /// <summary>
        /// Moves one xBase ahead; for example, from 0 with the default xBase CurrentX becomes
        /// 1000000000.
        /// </summary>
        public void Next() { CurrentX += xBase; }

        /// <summary>
        /// A constant source never ends, so loops over it must stop on x rather than on IsEob.
        /// </summary>
        public bool IsEob() { return false; }

        public DataType NativeDataType { get { return DataType.Float; }  }

        #endregion

        #region IConstantChannelDataIterator Members

        public bool IsConstant { get { return true; } }

        #endregion
    }

    public class ConstantAnalogDataBuffer : IChannelData
    {
        internal class ConstantAnalogIterator : IChannelDataIterator, IConstantChannelDataIterator
        {
            private readonly ConstantAnalogDataBuffer buffer;

            public ConstantAnalogIterator(ConstantAnalogDataBuffer buffer)
            {
                this.buffer = buffer;
                CurrentX = 0;
            }

            #region IChannelDataIterator implementation

            public int xBase { get { return buffer.xBase; } }

            public long CurrentX { get; private set; }

            /// <summary>
            /// Reads the owner's constant, so the value is the same at every position.
            /// </summary>
            public double CurrentDouble { get { return buffer.constant; } }

            /// <summary>
            /// Values of 0.5 or more count as true; for example 0.5 gives true and 0.49 gives
            /// false.
            /// </summary>
            public bool CurrentBool { get { return buffer.constant >= 0.5; } }


            public void GotoX(long x) { CurrentX = x; }

            public void NextX(long x) { CurrentX = x; }

            public void Next() { CurrentX += xBase; }

            public bool IsEob() { return false; }

            public DataType NativeDataType { get { return DataType.Float; } }

            #endregion

            #region IConstantChannelDataIterator Members

            public bool IsConstant { get { return true; } }

            #endregion
        }

        int timebase;

        readonly double constant;
        private readonly ConstantAnalogIterator iterator;

        public ConstantAnalogDataBuffer(double cte)
        {
            timebase = 1000000000;
            constant = cte;
            this.iterator = new ConstantAnalogIterator(this);
        }

        #region IChannelData Members

        /// <summary>
        /// The number's current-culture text becomes the Id, and assignments to Id are ignored.
        /// </summary>
        public string Id { get { return constant.ToString(); } set { } }

        public int xBase { get { return timebase; } set { timebase = value; } }

        public bool Digital { get { return false; } }

        public bool IsText { get { return false; } }

        public TimeRange AvailableTime { get { return new TimeRange(0, Int64.MaxValue); } }


        public IChannelDataIterator CreateIterator(TimeRange range) { return iterator; }

        public IChannelDataInserter CreateInserter() { return null; }

        #endregion
    }

    public class ConstantDigitalDataBuffer : IChannelData
    {
        internal class ConstantDigitalIterator : IChannelDataIterator, IConstantChannelDataIterator
        {
            private readonly ConstantDigitalDataBuffer buffer;

            public ConstantDigitalIterator(ConstantDigitalDataBuffer buffer)
            {
                this.buffer = buffer;
                CurrentX = 0;
            }

            #region IChannelDataIterator implementation

            public int xBase { get { return buffer.xBase; } }

            public long CurrentX { get; private set; }

            /// <summary>
            /// Reports true as 1 and false as 0, the same encoding the sampled buffers use.
            /// </summary>
            public double CurrentDouble { get { return buffer.constant ? 1 : 0; } }

            public bool CurrentBool { get { return buffer.constant; } }


            public void GotoX(long x) { CurrentX = x; }

            public void NextX(long x) { CurrentX = x; }

            public void Next() { CurrentX += xBase; }

            public bool IsEob() { return false; }

            public DataType NativeDataType { get { return DataType.Bool; } }

            #endregion

            #region IConstantChannelDataIterator Members

            public bool IsConstant { get { return true; } }

            #endregion
        }

        int timebase;

        readonly bool constant;
        private readonly ConstantDigitalIterator iterator;

        public ConstantDigitalDataBuffer(bool cte)
        {
            timebase = 1000000000;
            constant = cte;
            this.iterator = new ConstantDigitalIterator(this);
        }

        #region IChannelData Members

        public string Id { get { return constant.ToString(); } set { } }

        public int xBase { get { return timebase; } set { timebase = value; } }

        public bool Digital { get { return true; } }

        public bool IsText { get { return false; } }

        public TimeRange AvailableTime { get { return new TimeRange(0, Int64.MaxValue); } }


        public IChannelDataIterator CreateIterator(TimeRange range) { return iterator; }

        public IChannelDataInserter CreateInserter() { return null; }

        #endregion
    }

    public class ConstantTextDataBuffer : IChannelData
    {
        internal class ConstantTextIterator : ITextChannelDataIterator, IConstantChannelDataIterator
        {
            private readonly ConstantTextDataBuffer buffer;
            /// <summary>
            /// Holds the x reported as the start of the constant string.
            /// </summary>
            private long currentStringX;

            public ConstantTextIterator(ConstantTextDataBuffer buffer)
            {
                this.buffer = buffer;
                CurrentX = 0;
                currentStringX = 0;
            }

            #region IChannelDataIterator implementation

            public int xBase { get { return buffer.xBase; } }

            public long CurrentX { get; private set; }

            public double CurrentDouble { get { return double.NaN; } }

            public bool CurrentBool { get { return false; } }


            public void GotoX(long x)
            {
                CurrentX = x;
                // Set only while still 0, so the first GotoX to a non-zero x fixes it; for example
                // GotoX(500) then GotoX(900) leaves CurrentStringX at 500.
                if (currentStringX == 0)
                    currentStringX = x;
            }

            public void NextX(long x) { CurrentX = x; }

            public void Next() { CurrentX += xBase; }

            public bool IsEob() { return false; }

            public DataType NativeDataType { get { return DataType.Text; } }

            #endregion

            #region IConstantChannelDataIterator Members

            public bool IsConstant { get { return true; } }

            #endregion

            #region ITextChannelDataIterator Members

            /// <summary>
            /// Always the constructor text; numeric reads give NaN and false.
            /// </summary>
            public string CurrentString { get { return buffer.text; } }

            public long CurrentStringX { get { return currentStringX; } }

            /// <summary>
            /// The text never changes, so no next change exists.
            /// </summary>
            public long NextStringX { get { return long.MaxValue; } }

            #endregion
        }

        int timebase;

        readonly string text;
        private readonly ConstantTextIterator iterator;

        public ConstantTextDataBuffer(string cte)
        {
            timebase = 1000000000;
            text = cte;
            this.iterator = new ConstantTextIterator(this);
        }

        #region IChannelData Members

        /// <summary>
        /// The text itself is the Id, and the setter discards the value.
        /// </summary>
        public string Id { get { return text; } set { } }

        public int xBase { get { return timebase; } set { timebase = value; } }

        public bool Digital { get { return false; } }

        public bool IsText { get { return true; } }

        public TimeRange AvailableTime { get { return new TimeRange(0, Int64.MaxValue); } }


        public IChannelDataIterator CreateIterator(TimeRange range) { return iterator; }

        public IChannelDataInserter CreateInserter() { return null; }

        #endregion
    }

    #region DataBuffers

    /// <summary>
    /// Shared base of the sampled buffers: it holds the id, the step and the write position, and
    /// subclasses size their storage in Initialize before calling this base.
    /// </summary>
    public abstract class DataBuffer : IChannelData
    {
        protected string id;
        protected int _xBase;
        /// <summary>
        /// The x of sample 0, taken from range.Begin in Initialize.
        /// </summary>
        protected long xOffset;
        /// <summary>
        /// Count of samples added since Initialize, which is also the index of the next write.
        /// </summary>
        protected int nextIndex;

        /// <summary>
        /// Settable through ExprItem; the buffer itself never reads it.
        /// </summary>
        protected IExpressionItem exprItem;

        public abstract bool Digital { get; }

        public abstract bool IsText { get; }

        public abstract IChannelDataIterator CreateIterator(TimeRange range);

        public abstract IChannelDataInserter CreateInserter();



        protected DataBuffer(string id, int xBase)
        {
            this.id = id;
            this._xBase = xBase;
            xOffset = 0;
            nextIndex = 0;
            exprItem = null;
        }

        public virtual void Initialize(TimeRange range)
        {
            // Rewinds writing so the next Add fills sample 0 at range.Begin.
            xOffset = range.Begin;
            nextIndex = 0;
        }

        public virtual long LastX
        {
            get
            {
                // The x just past the last added sample; for example xOffset 100, nextIndex 3 and
                // xBase 10 give 130. The long casts keep the product from overflowing int.
                return xOffset + (long)nextIndex * (long)_xBase;
            }
        }

        public IExpressionItem ExprItem { get { return exprItem; } set { exprItem = value; } }

        #region IChannelData Members

        public string Id { get { return id; } set { id = value; } }

        public int xBase { get { return _xBase; } set { _xBase = value; } }

        /// <summary>
        /// Starts at xOffset and spans nextIndex * xBase ticks, so it covers only the samples added
        /// so far.
        /// </summary>
        public virtual TimeRange AvailableTime { get { return new TimeRange(xOffset, TimeSpan.FromTicks((long)nextIndex * (long)_xBase)); } }

        /// <summary>
        /// NaN by default; subclasses override it to expose a sample.
        /// </summary>
        public virtual double DiagValue { get { return double.NaN; } }

        #endregion
    }

    public class AnalogDataBuffer : DataBuffer, IChannelDataInserter
    {
        /// <summary>
        /// May be longer than actLength, because Initialize keeps 20% slack and reuses the array.
        /// </summary>
        protected double[] buffer;

        /// <summary>
        /// Number of samples the current range needs; Add and IsEob use it as the end, not
        /// buffer.Length.
        /// </summary>
        protected int actLength;

        public AnalogDataBuffer(string id, int xBase) : base(id, xBase)
        {
            buffer = new double[0];
            actLength = 0;
        }

        public override void Initialize(TimeRange range)
        {
            // Ceiling of range ticks / xBase; for example 25 ticks with xBase 10 gives 2 remainder
            // 5, so size 3.
            int size = (int)(range.Range.Ticks / _xBase);
            if (range.Range.Ticks % _xBase != 0)
                size += 1;

            // Reallocates only when too small or less than half used. For example, size 100 from
            // empty gives 120 slots, a later 110 reuses them, and a later 50 (below 60)
            // reallocates to 60. Reused slots are not cleared.
            if (size > buffer.Length || size < buffer.Length / 2)
                buffer = new double[(int)(size * 1.2)];
            actLength = size;

            // Called last, so xOffset and nextIndex are reset only after the storage is ready.
            base.Initialize(range);
        }

        #region DataBuffer members

        public override bool Digital { get { return false; } }

        public override bool IsText { get { return false; } }


        public override IChannelDataIterator CreateIterator(TimeRange range)
        {
            // Each call makes a new iterator with its own index over this live buffer.
            return new AnalogIterator(this);
        }

        public override IChannelDataInserter CreateInserter() { return this; }

        #endregion

        #region IChannelDataInserter Members

        /// <summary>
        /// Equals LastX: the x that the next Add will take.
        /// </summary>
        public long NextX { get { return xOffset + (long)nextIndex * (long)_xBase; } }

        public virtual void Add(double val)
        {
            // Throws once actLength samples have been written, even if the array has slack slots.
            if (nextIndex >= actLength) throw new ArgumentOutOfRangeException("nextIndex", "Buffer overrun!");

            buffer[nextIndex++] = val;
        }

        public void Add(double val, int nbTimes)
        {
            // Checks the last index of the run; for example nextIndex 8, nbTimes 3 and actLength
            // 10 give 10 >= 10, so it throws before writing anything. With nbTimes 0 nothing is
            // written.
            if (nextIndex + nbTimes - 1 >= actLength)
                throw new ArgumentOutOfRangeException("nextIndex", "Buffer overrun while adding multiple values!");

            int limit = nextIndex + nbTimes;
            while (nextIndex < limit)
                buffer[nextIndex++] = val;
        }

        public void Add(bool val)
        {
            if (nextIndex >= actLength) throw new ArgumentOutOfRangeException("nextIndex", "Buffer overrun!");

            // Stores booleans as 1 and 0, which CurrentBool turns back to booleans at the 0.5
            // threshold.
            buffer[nextIndex++] = val ? 1 : 0;
        }

        public void Add(bool val, int nbTimes)
        {
            if (nextIndex + nbTimes - 1 >= actLength)
                throw new ArgumentOutOfRangeException("nextIndex", "Buffer overrun while adding multiple values!");

            int limit = nextIndex + nbTimes;
            double doubleValue = val ? 1 : 0;
            while (nextIndex < limit)
                buffer[nextIndex++] = doubleValue;
        }

        /// <summary>
        /// Leaves both the data and nextIndex unchanged.
        /// </summary>
        public void Add(string value, long x = -1)
        {
            //This function can never be called for an analog channel
        }
        #endregion

        public virtual double LastValue
        {
            get
            {
                // Needs at least one Add since Initialize; with nextIndex 0 the index is -1 and
                // the array access throws.
                return buffer[nextIndex - 1];
            }
        }

        public override double DiagValue
        {
            get
            {
                // NaN only before any storage exists. Afterwards slot 0 may still hold a value
                // from an earlier fill, because reused arrays are not cleared.
                if (buffer.Length == 0)
                    return double.NaN;

                return this.buffer[0];
            }
        }

        /// <summary>
        /// Index-based reader; CurrentX comes from the same xOffset + index * xBase formula the
        /// inserter uses.
        /// </summary>
        internal class AnalogIterator : IChannelDataIterator
        {
            private readonly AnalogDataBuffer buffer;
            private int currentIndex;

            public AnalogIterator(AnalogDataBuffer buffer)
            {
                this.buffer = buffer;
                currentIndex = 0;
            }

            #region IChannelDataIterator implementation

            public int xBase { get { return buffer.xBase; } }

            public long CurrentX { get { return buffer.xOffset + (long)currentIndex * (long)buffer.xBase; } }

            public double CurrentDouble { get { return buffer.buffer[currentIndex]; } }

            public bool CurrentBool { get { return buffer.buffer[currentIndex] >= 0.5; } }


            public void GotoX(long x)
            {
                // Integer division rounds toward zero; for example xOffset 100, xBase 10 and x 137
                // give index 3 (x 130). An x before xOffset is clamped to index 0.
                currentIndex = (int)((x - buffer.xOffset) / xBase);
                if (currentIndex < 0) currentIndex = 0;
            }

            public void NextX(long x)
            {
                // Fast path when x is exactly one step ahead; any other x is recomputed through
                // GotoX.
                if (CurrentX + xBase == x) currentIndex++;
                else GotoX(x);
            }

            public void Next() { currentIndex++; }

            /// <summary>
            /// The end is the sized length of the range, not the number of samples added so far.
            /// </summary>
            public bool IsEob() { return currentIndex >= buffer.actLength; }

            public DataType NativeDataType { get { return DataType.Float; } }

            #endregion
        }
    }

    public class DigitalDataBuffer : DataBuffer, IChannelDataInserter
    {
        /// <summary>
        /// Same layout as the analog buffer, but with booleans; actLength is the usable count
        /// within a possibly larger array.
        /// </summary>
        protected bool[] buffer;
        protected int actLength;

        public DigitalDataBuffer(string id, int xBase) : base(id, xBase)
        {
            buffer = new bool[0];
            actLength = 0;
        }

        public override void Initialize(TimeRange range)
        {
            // Same ceiling sizing as the analog buffer: range ticks / xBase, rounded up.
            int size = (int)(range.Range.Ticks / _xBase);
            if (range.Range.Ticks % _xBase != 0)
                size += 1;

            // Same reuse rule: reallocate with 20% slack when too small or less than half used;
            // reused slots keep old values.
            if (size > buffer.Length || size < buffer.Length / 2)
                buffer = new bool[(int)(size * 1.2)];
            actLength = size;

            base.Initialize(range);
        }

        #region DataBuffer members
        public override bool Digital { get { return true; } }

        public override bool IsText { get { return false; } }

        public override IChannelDataIterator CreateIterator(TimeRange range) { return new DigitalIterator(this); }

        public override IChannelDataInserter CreateInserter() { return this; }
        #endregion

        #region IChannelDataInserter Members

        public override double DiagValue
        {
            get
            {
                if (buffer.Length == 0)
                    return double.NaN;

                // Slot 0 as 1 or 0, which may be left over from an earlier fill.
                return buffer[0] ? 1 : 0;
            }
        }

        public long NextX
        {
            get
            {
                return xOffset + (long)nextIndex * (long)_xBase;
            }
        }

        public void Add(double val)
        {
            if (nextIndex >= actLength) throw new ArgumentOutOfRangeException("nextIndex", "Buffer overrun!");

            // Numbers become booleans at the 0.5 threshold, the reverse of the analog buffer's 1/0
            // encoding.
            buffer[nextIndex++] = val >= 0.5;
        }

        public void Add(double val, int nbTimes)
        {
            // Checks the last index of the run before writing any of it, as the analog version
            // does.
            if (nextIndex + nbTimes - 1 >= actLength)
                throw new ArgumentOutOfRangeException("nextIndex", "Buffer overrun with multiple values!");

            bool boolValue = val >= 0.5;
            int limit = nextIndex + nbTimes;
            while (nextIndex < limit)
                buffer[nextIndex++] = boolValue;
        }

        public void Add(bool val)
        {
            if (nextIndex >= actLength) throw new ArgumentOutOfRangeException("nextIndex", "Buffer overrun!");

            buffer[nextIndex++] = val;
        }

        public void Add(bool val, int nbTimes)
        {
            if (nextIndex + nbTimes - 1 >= actLength)
                throw new ArgumentOutOfRangeException("nextIndex", "Buffer overrun!");

            int limit = nextIndex + nbTimes;
            while (nextIndex < limit)
                buffer[nextIndex++] = val;
        }

        /// <summary>
        /// Leaves both the data and nextIndex unchanged.
        /// </summary>
        public void Add(string value, long x = -1)
        {
            //This function can never be called for an digital channel
        }

        #endregion


        internal class DigitalIterator : IChannelDataIterator
        {
            private readonly DigitalDataBuffer buffer;
            private int currentIndex;

            public DigitalIterator(DigitalDataBuffer buffer)
            {
                this.buffer = buffer;
                currentIndex = 0;
            }

            #region IChannelDataIterator implementation

            public int xBase { get { return buffer.xBase; } }

            public long CurrentX { get { return buffer.xOffset + (long)currentIndex * (long)buffer.xBase; } }

            public double CurrentDouble { get { return buffer.buffer[currentIndex] ? 1 : 0; } }

            public bool CurrentBool { get { return buffer.buffer[currentIndex]; } }


            public void GotoX(long x)
            {
                // Floors to a sample index relative to xOffset, with a negative result clamped to
                // 0.
                currentIndex = (int)((x - buffer.xOffset) / xBase);
                if (currentIndex < 0) currentIndex = 0;
            }

            public void NextX(long x)
            {
                // Steps by one index when x is exactly the next sample, and otherwise seeks.
                if (CurrentX + xBase == x) currentIndex++;
                else GotoX(x);
            }

            public void Next() { currentIndex++; }

            /// <summary>
            /// Ends at actLength, the sized sample count for the range.
            /// </summary>
            public bool IsEob() { return currentIndex >= buffer.actLength; }

            public DataType NativeDataType { get { return DataType.Bool; } }

            #endregion
        }
    }

    /// <summary>
    /// Stores text as a linked list of changes, each stamped with its x, starting from a head node;
    /// per-sample Adds still advance nextIndex so NextX keeps counting samples.
    /// </summary>
    public class TextDataBuffer : DataBuffer, IChannelDataInserter
    {
        public class TextValue
        {
            public long X;
            public string Value;
            public TextValue Next;

            public TextValue(string value, long x)
            {
                Value = value;
                X = x;
            }

            public override string ToString()
            {
                // Prints X as a date when it lies within DateTime's tick range, and as a raw
                // number otherwise, as for the initial node at -1.
                if (X > DateTime.MinValue.Ticks && X < DateTime.MaxValue.Ticks)
                    return string.Format("Time: {0}\r\nValue: {1}", new DateTime(X), Value ?? "NULL");

                return string.Format("Time: {0}\r\nValue: {1}", X, Value ?? "NULL");
            }
        }

        /// <summary>
        /// Walks the change list: CurrentX can be any x, while currentNode is the last change at or
        /// before it.
        /// </summary>
        public class TextIterator : ITextChannelDataIterator
        {
            private readonly TextDataBuffer buffer;
            private TextValue currentNode;

            public TextIterator(TextDataBuffer buffer)
            {
                this.buffer = buffer;
                // Starts at the head node and the buffer's xOffset, whatever the range passed to
                // CreateIterator.
                CurrentX = buffer.xOffset;
                this.currentNode = buffer.first;
            }

            #region IChannelDataIterator implementation

            public int xBase { get { return buffer.xBase; } }

            public long CurrentX { get; private set; }

            public double CurrentDouble { get { return double.NaN; } }

            public bool CurrentBool { get { return false; } }


            /// <summary>
            /// The null checks let a missing node read as null text and x 0.
            /// </summary>
            public string CurrentString { get { return currentNode?.Value; } }

            public long CurrentStringX { get { return currentNode != null ? currentNode.X : 0; } }

            public long NextStringX
            {
                get
                {
                    // The x where the following change starts, or long.MaxValue when the current
                    // node is the last.
                    return currentNode?.Next?.X ?? long.MaxValue;
                }
            }

            public void GotoX(long x)
            {
                // Restarts from the head and walks forward to the last node with X <= x, so the
                // cost grows with the number of changes. An x before every change stays on the
                // head.
                currentNode = buffer.first;
                while (currentNode.Next != null && currentNode.Next.X <= x)
                    currentNode = currentNode.Next;
                CurrentX = x;
            }

            public void NextX(long x)
            {
                // Only moves forward from the current node; a smaller x keeps the node but still
                // sets CurrentX back.
                while (currentNode.Next != null && currentNode.Next.X <= x)
                    currentNode = currentNode.Next;
                CurrentX = x;
            }

            public void Next()
            {
                // Jumps to the next change's x instead of one xBase. From the last node it moves
                // to LastX, which makes IsEob true.
                if (currentNode.Next != null)
                {
                    currentNode = currentNode.Next;
                    CurrentX = currentNode.X;
                }
                else
                    CurrentX = buffer.LastX;
            }

            public bool IsEob()
            {
                // Compares with the range end set in Initialize, not with the number of samples
                // added.
                return CurrentX >= buffer.lastX;
            }

            public DataType NativeDataType { get { return DataType.Text; } }

            #endregion

            public TextValue CurrentTextValue { get { return currentNode; } }
        }

        /// <summary>
        /// The head of the list; the constructor and Initialize make sure it is never null.
        /// </summary>
        protected TextValue first;
        protected TextValue last;

        /// <summary>
        /// End of the current range, returned as LastX and used by IsEob.
        /// </summary>
        protected long lastX;

        public TextDataBuffer(string id, int xBase) : base(id, xBase)
        {
            // An empty starting node at x -1, so the list is never empty and the iterators can
            // follow currentNode.Next without a null check on currentNode.
            first = new TextValue("", -1);
            last = first;
        }


        public override void Initialize(TimeRange range)
        {
            // Drops earlier nodes and keeps the previous tail as the new head, so the text in
            // force before the range carries over. For example, after A@5 and B@9 the head becomes
            // B@9, and a later Add("B") adds no duplicate.
            first = last;
            lastX = range.End;
            base.Initialize(range);
        }

        /// <summary>
        /// Reports the range end instead of the per-sample position the base class computes.
        /// </summary>
        public override long LastX { get { return lastX; } }

        public override TimeRange AvailableTime { get { return new TimeRange(xOffset, lastX); } }

        public override bool Digital { get { return false; } }

        public override bool IsText { get { return true; } }


        public override IChannelDataIterator CreateIterator(TimeRange range) { return new TextIterator(this); }

        public override IChannelDataInserter CreateInserter() { return this; }

        #region IChannelDataInserter Members

        public long NextX
        {
            get
            {
                return xOffset + (long)nextIndex * (long)_xBase;
            }
        }

        public void Add(double val)
        {
            // Formats with the current culture, then appends through the string path with x -1.
            Add(val.ToString(), -1);
        }

        public void Add(bool val)
        {
            // Booleans become "1" or "0", so repeating the same value adds no new change.
            Add(val? "1" : "0", -1);
        }

        /// <summary>
        /// With x &lt; 0 a node is stamped at NextX only when the value differs from the tail. With
        /// an explicit x a node is added only when x is after the tail's X. A null value adds
        /// nothing, and every call advances nextIndex by one. For example, with xOffset 0 and xBase
        /// 10, Add("A"), Add("A"), Add("B") give A@0 and B@20 with nextIndex 3.
        /// </summary>
        public void Add(string value, long x = -1)
        {
            if (value != null)
            {
                TextValue next = null;
                if (x < 0)
                {
                    if (last.Value != value)
                        next = new TextValue(value, NextX);
                }
                else
                {
                    if (x > last.X)
                        next = new TextValue(value, x);
                }
                if (next != null)
                {
                    last.Next = next;
                    last = next;
                }
            }
            nextIndex++;
        }

        /// <summary>
        /// Records at most one change, then skips the rest of the count; for example count 5
        /// advances nextIndex by 5. A count of 1 behaves like Add(value).
        /// </summary>
        public void Add(string value, int count)
        {
            Add(value);
            nextIndex += (count - 1);
        }

        #endregion

        public override double DiagValue { get { return double.NaN; } }

        public string DiagValueText
        {
            get
            {
                // Text of the tail; right after construction this is the empty starting node.
                return last == null ? null : last.Value;
            }
        }

    }

    /// <summary>
    /// Presents a numeric iterator as text by formatting values with "g10" and the NFI_Point
    /// format. It tracks where the current text started and where the value next changes.
    /// </summary>
    class FloatToTextDataIterator : ITextChannelDataIterator
    {
        /// <summary>
        /// Hands back text-native iterators unwrapped, and wraps every other iterator.
        /// </summary>
        public static ITextChannelDataIterator CreateIterator(IChannelDataIterator iter)
        {
            var tciter = iter as ITextChannelDataIterator;

            if (tciter != null && iter.NativeDataType.IsText())
                return tciter;

            return new FloatToTextDataIterator(iter);
        }

        private readonly IChannelDataIterator iter;
        /// <summary>
        /// The x where the current text started, reported as CurrentStringX.
        /// </summary>
        long prevX;
        /// <summary>
        /// The x of the next differing value found by the look-ahead, or Int64.MaxValue when none
        /// was found.
        /// </summary>
        long nextX;
        /// <summary>
        /// The value behind the current text; starting as NaN makes the first real value count as a
        /// change.
        /// </summary>
        double prevVal;
        string text;

        private readonly bool bConstant;

        protected FloatToTextDataIterator(IChannelDataIterator iter)
        {
            this.iter = iter;
            prevX = 0;
            nextX = Int64.MaxValue;
            prevVal = Double.NaN;
            text = null;

            var constantiter = iter as IConstantChannelDataIterator;
            // For a constant source the text is formatted once here, and UpdateCurrentString
            // returns at once, so CurrentStringX stays 0 and NextStringX stays Int64.MaxValue.
            bConstant = constantiter != null && constantiter.IsConstant;

            if (bConstant)
            {
                prevVal = iter.CurrentDouble;
                text = prevVal.ToString("g10", IoConfiguration.CustomTechnoFormat.NFI_Point);
            }
        }

        #region ITextChannelDataIterator Members

        public string CurrentString { get { return text; } }

        public long CurrentStringX { get { return prevX; } }

        public long NextStringX
        {
            get { return nextX; }
        }

        /// <summary>
        /// Reformats the value at the current position, scans ahead with the wrapped iterator to
        /// find the next differing value, then moves the wrapped iterator back with GotoX.
        /// </summary>
        protected void UpdateCurrentString()
        {
            if (bConstant)
                return;

            // At the end, text and nextX keep their previous values.
            if (iter.IsEob())
                return;

            double dVal = iter.CurrentDouble;

            // When two values format to the same text, prevVal and prevX keep the earlier ones, so
            // a run is reported from its first x. A NaN always passes this test, but the text
            // compare then blocks a reset.
            if (dVal != prevVal)
            {
                string text = dVal.ToString("g10", IoConfiguration.CustomTechnoFormat.NFI_Point);
                if (this.text != text)
                {
                    this.text = text;
                    prevVal = dVal;
                    prevX = CurrentX;
                }
            }

            // The look-ahead costs one step for each sample in the current run and stops at the
            // first value that differs from prevVal.
            nextX = Int64.MaxValue;
            long x = this.CurrentX;
            iter.Next();
            while (!iter.IsEob())
            {
                double dNext = iter.CurrentDouble;
                if (dNext != prevVal)
                {
                    nextX = iter.CurrentX;
                    break;
                }
                iter.Next();
            }
            // Restores the wrapped iterator's position; for index-based iterators GotoX floors
            // back to the same sample.
            iter.GotoX(x);
        }

        #endregion

        #region IChannelDataIterator Members

        public int xBase { get { return iter.xBase; } }

        public long CurrentX { get { return iter.CurrentX; } }

        public double CurrentDouble { get { return iter.CurrentDouble; } }

        public bool CurrentBool { get { return iter.CurrentBool; } }

        public DataType NativeDataType
        {
            get { return DataType.Text; }
        }

        public void GotoX(long x)
        {
            iter.GotoX(x);
            UpdateCurrentString();
        }

        public bool IsEob()
        {
            return iter.IsEob();
        }

        public void Next()
        {
            iter.Next();
            // Recomputes only once the wrapped iterator reaches the change found earlier, which
            // keeps the look-ahead from running on every step.
            if (iter.CurrentX >= nextX)
                UpdateCurrentString();
        }

        public void NextX(long x)
        {
            // Moving to the current x is a no-op, so the text is not recomputed.
            if (x == CurrentX)
                return;

            iter.NextX(x);
            if (iter.CurrentX >= nextX)
                UpdateCurrentString();
        }

        #endregion

    }

    #endregion
}
