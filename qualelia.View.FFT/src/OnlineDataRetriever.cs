/*
 * Keeps a multi-resolution history of one channel's samples and answers averaged-value queries for
 * time ranges. Advance reads new samples from the channel up to a given time and feeds them to
 * Add. Add appends each sample to the finest of NumberOfBuffers ring buffers (five by default, 100
 * entries each); every fifth entry in a level triggers an average of the last five values and
 * timestamps, which goes into the next coarser level. Level k therefore holds one entry per 5^k
 * samples and reaches 5^k times further back. GetAverage uses the finest level whose history
 * covers the start of the request, and RingBufferExtended supplies the timestamp searches.
 * DynValueRetriever wraps a retriever obtained from the view behind channel settings that may
 * instead be a fixed default.
 */
using System.Collections.Generic;
using System;
using qualelia.Client.Data;

namespace qualelia.View.FFT
{
    public class OnlineDataRetriever : IDataBuffer, IDataRetriever
    {
        /// <summary>
        /// Time reached by the last Advance; -1 after construction or Reset.
        /// </summary>
        public long LastTimeRef { get; set; }
        public IChannelInfo info { get; set; }

        /// <summary>
        /// Number of resolution levels, read when an instance is constructed and on each Reset.
        /// </summary>
        static public int NumberOfBuffers = 5;

        /// <summary>
        /// Per-level value and timestamp buffers: index i in both belongs to the same entry, and
        /// level 0 holds the raw samples.
        /// </summary>
        private List<cytaRio.Shared.Inspectra.RingBuffer<double>> speedBuffers;
        private List<RingBufferExtended> timeStampBuffers;
        /// <summary>
        /// Number of entries averaged into one entry of the next level, and so the factor between
        /// the spacings of neighbouring levels.
        /// </summary>
        private readonly int numberToAverage = 5;
        /// <summary>
        /// Entries added to each level since its last average; when a counter reaches
        /// numberToAverage, that level emits an average and the counter restarts from 0.
        /// </summary>
        private List<int> bufferCounters;
        private readonly int bufferSize = 100;

        /// <summary>
        /// Spacing between the last two raw samples; -1 until two samples have been seen since a
        /// reset.
        /// </summary>
        private long previousTimebase = -1;

        /// <summary>
        /// Counts samples since the last time-base reset; it appears only in the log message.
        /// </summary>
        private int i = 0;
        private static long firstTimeStamp;

        /// <summary>
        /// Builds NumberOfBuffers empty levels of bufferSize entries each, with LastTimeRef at -1.
        /// </summary>
        public OnlineDataRetriever(IChannelInfo info)
        {
            this.info = info;
            LastTimeRef = -1;
            speedBuffers = new List<cytaRio.Shared.Inspectra.RingBuffer<double>>();
            timeStampBuffers = new List<RingBufferExtended>();
            bufferCounters = new List<int>();
            for (int i = 0; i < NumberOfBuffers; i++)
            {
                speedBuffers.Add(new cytaRio.Shared.Inspectra.RingBuffer<double>(bufferSize));
                timeStampBuffers.Add(new RingBufferExtended(bufferSize));
                bufferCounters.Add(0);
            }
        }

        /// <summary>
        /// Pulls samples from the channel between LastTimeRef and x, clipped to what the channel
        /// has available, and adds them in order. Nothing happens if the channel is missing or
        /// invalid, if either range is empty, or if Read returns no iterator; in each of these
        /// cases LastTimeRef stays where it was.
        /// </summary>
        public void Advance(long x)
        {
            qualelia.Client.Data.TimeRange advanceRange = new qualelia.Client.Data.TimeRange(LastTimeRef, x);
            if (advanceRange.IsEmpty)
                return;

            var timeRange = advanceRange;
            if (info?.Data != null && info.Valid)
            {
                timeRange.Intersect(info.Data.AvailableTimeRange);

                if (timeRange.IsEmpty)
                    return;

                var iterator = info.Data.Read(ref timeRange);
                if (iterator != null)
                {
                    lock (this)
                    {
                        while (!iterator.IsEob())
                        {
                            Add(iterator.CurrentX, iterator.CurrentFloat);

                            iterator.Next();
                        }
                        // The next Advance starts from the iterator's final position, not from x.
                        LastTimeRef = iterator.CurrentX;
                    }
                }
            }
        }

        /// <summary>
        /// Clears every level and the time-base tracking, so the Adds that follow build a fresh
        /// history.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < NumberOfBuffers; i++)
            {
                this.speedBuffers[i].Reset();
                this.timeStampBuffers[i].Reset();
                this.bufferCounters[i] = 0;
            }
            previousTimebase = -1;
            LastTimeRef = -1;
        }

        /// <summary>
        /// Appends one raw sample and cascades averages upward. Example: with raw samples 10 apart,
        /// level 0 has spacing 10. After the fifth sample, the mean of those five values and
        /// timestamps (0..40 gives 20) enters level 1; the next five (50..90) give 70, so level 1
        /// has spacing 50 and level 2 has spacing 250.
        /// </summary>
        public void Add(long timeStamp, double value)
        {
            long currentTimebase = -1;
            if (firstTimeStamp == 0)
                firstTimeStamp = timeStamp;

            //calculate timeStamp difference
            if (timeStampBuffers[0].GetMostRecentIndex() >= 0)
                currentTimebase = timeStamp - timeStampBuffers[0].GetMostRecent();
            // A change in spacing between consecutive raw samples clears all levels, and the
            // current sample is still added below as the first entry of the new history. Example:
            // samples at 0, 10, 20, 25 give spacing 5 against 10, so the history is reset. A
            // repeated timestamp gives spacing 0 and resets it too.
            if (currentTimebase >= 0 && currentTimebase != previousTimebase && previousTimebase >= 0)
            {
                qualelia.Logging.garroVik.DebugFormat("Compact history buffer, time base change of " + previousTimebase + " -> " + currentTimebase + " -> buffers are reset + (" + i + ")");
                Reset();
                i = 0;
            }
            else
            {
                i++;
                previousTimebase = currentTimebase;
            }
            double temporaryValue = value;
            long temporaryTimestamp = timeStamp;
            for (int i = 0; i < speedBuffers.Count; i++)
            {
                cytaRio.Shared.Inspectra.RingBuffer<double> speedBuffer = speedBuffers[i];
                RingBufferExtended timeStampBuffer = timeStampBuffers[i];

                // The counter is checked after the add, so a level averages exactly the
                // numberToAverage entries it received since its previous average.
                bufferCounters[i]++;
                timeStampBuffer.Add(temporaryTimestamp);
                speedBuffer.Add(temporaryValue);
                if (bufferCounters[i] == numberToAverage)
                {
                    bufferCounters[i] = 0;
                    temporaryValue = 0;
                    temporaryTimestamp = 0;
                    int idx = speedBuffer.GetMostRecentIndex();
                    for (int j = idx; j > idx - numberToAverage; j--)
                    {
                        temporaryValue += speedBuffer.Get(j);
                        temporaryTimestamp += timeStampBuffer.Get(j);
                    }
                    temporaryValue = temporaryValue / numberToAverage;
                    // Integer division truncates the mean timestamp, e.g. 0, 10, 20, 30, 41 sum to
                    // 101 and give 20.
                    temporaryTimestamp = temporaryTimestamp / numberToAverage;
                }
                else
                {
                    // Levels above this one receive nothing from this sample.
                    break;
                }
            }

        }

        /// <summary>
        /// Returns the mean of the stored values whose timestamps fall within low..high and sets ok
        /// when a level supplied them. double.MinValue with ok false signals no answer: an inverted
        /// range, fewer than two raw samples, a non-positive spacing, or an exception.
        /// </summary>
        public double GetAverage(long low, long high, out bool ok)
        {
            try
            {
                ok = false;
                if (low > high)
                    return double.MinValue;

                // At least two level-0 entries are needed because the base spacing comes from the
                // first two.
                if (speedBuffers[0].GetMostRecentIndex() <= 0)
                    return double.MinValue;
                // Spacing of level 0, measured at its two oldest entries. Each level the loop
                // passes over multiplies it by numberToAverage, so it matches the spacing of the
                // level finally used.
                int timebase = (int)(timeStampBuffers[0].Get(1) - timeStampBuffers[0].Get(0));
                if (timebase <= 0)
                    return double.MinValue;
                int lowOutputIndex = -1; //output is in index values; to find the correct value
                int highOutputIndex = -1;

                int chosenBufferIndex = 0;
                // Finest level first: the first level whose oldest timestamp is at or before low
                // is used, because finer levels hold more detail but reach less far back.
                for (int i = 0; i < speedBuffers.Count; i++)
                {
                    if (timeStampBuffers[i].ContainsSpeedBetween(low))
                    {
                        timeStampBuffers[i].GetAverageIndices(timebase, low, high, out lowOutputIndex, out highOutputIndex);
                        ok = true;
                        chosenBufferIndex = i;
                        break;
                    }
                    else
                    {
                        timebase = timebase * numberToAverage;
                    }
                }
                // No level reaches back to low. The loop counts down and overwrites the choice
                // with each level whose first entry is as old or older, so the choice ends on the
                // finest of the levels reaching furthest back, and the range is taken from that
                // level's first entry up to high.
                if (!ok)
                {
                    for (int i = speedBuffers.Count - 1; i >= 0; i--)
                    {
                        if (timeStampBuffers[i].GetMostRecentIndex() >= 0 && (!ok || timeStampBuffers[i].Get(0) <= timeStampBuffers[chosenBufferIndex].Get(0)))
                        {
                            long firstInBuffer = timeStampBuffers[i].Get(0);
                            timeStampBuffers[i].GetAverageIndices(0, firstInBuffer, high, out lowOutputIndex, out highOutputIndex);
                            ok = true;
                            chosenBufferIndex = i;
                        }
                    }
                }

                double result = 0;
                if (ok) //results found
                {
                    for (int i = lowOutputIndex; i <= highOutputIndex; i++)
                    {
                        result += speedBuffers[chosenBufferIndex].Get(i);
                    }
                    // Indices are inclusive at both ends, and GetAverageIndices keeps
                    // highOutputIndex at or above lowOutputIndex, so the divisor is at least 1.
                    result /= (highOutputIndex - lowOutputIndex + 1);
                }
                else
                {
                    // low/high values are outside ranges of buffers --> so use closest speed if values available
                    bool lowValueFound = false;
                    bool highValueFound = false;
                    int indexOfLowTimeStampValue = -1, indexOfLowValue = -1;
                    int indexOfHighTimeStampValue = -1, indexOfHighValue = -1;
                    long realTimeStampValue;

                    for (int i = 0; i < speedBuffers.Count; i++)
                    {
                        RingBufferExtended buffer = timeStampBuffers[i];
                        int mostRecentIndex = buffer.GetMostRecentIndex();
                        if (mostRecentIndex >= 0 && low >= buffer.Get(0) && high <= buffer.Get(mostRecentIndex))
                        {
                            timeStampBuffers[i].GetClosestTimeStampInaccurate(low, out realTimeStampValue, out indexOfLowTimeStampValue, out lowValueFound);

                            if (lowValueFound)
                            {
                                ok = true;
                                indexOfLowValue = i;
                                break;
                            }
                        }
                    }
                    for (int i = 0; i < speedBuffers.Count; i++)
                    {
                        RingBufferExtended buffer = timeStampBuffers[i];
                        int mostRecentIndex = buffer.GetMostRecentIndex();
                        if (mostRecentIndex >= 0 && low >= buffer.Get(0) && high <= buffer.Get(mostRecentIndex))
                        {
                            timeStampBuffers[i].GetClosestTimeStampInaccurate(high, out realTimeStampValue, out indexOfHighTimeStampValue, out highValueFound);
                            if (highValueFound)
                            {
                                ok = true;
                                indexOfHighValue = i;
                                break;
                            }
                        }
                    }
                    int numberOfBounds = 0;
                    if (lowValueFound)
                    {
                        result += speedBuffers[indexOfLowValue].Get(indexOfLowTimeStampValue);
                        numberOfBounds++;
                    }
                    if (highValueFound)
                    {
                        result += speedBuffers[indexOfHighValue].Get(indexOfHighTimeStampValue);
                        numberOfBounds++;
                    }


                    if (numberOfBounds > 0)
                        result /= numberOfBounds;
                    else
                        result = double.MinValue;
                }

                return result;
            }
            catch (Exception ex)
            {
                // Failures are logged and reported the same way as an absent value.
                qualelia.Logging.garroVik.Log(ex);
                ok = false;
                return double.MinValue;
            }
        }
    }

    /// <summary>
    /// Timestamp searches over a ring buffer, treating index 0 as the oldest entry and
    /// GetMostRecentIndex as the newest, with timestamps ascending in between.
    /// </summary>
    public class RingBufferExtended : cytaRio.Shared.Inspectra.RingBuffer<long>
    {
        public RingBufferExtended(int size) : base(size) { }

        /// <summary>
        /// Finds the stored timestamp nearest to timeStamp and its index; ok is false only when the
        /// buffer is empty.
        /// </summary>
        public void GetClosestTimeStampInaccurate(long timeStamp, out long realTimeStamp, out int realIndex, out bool ok)
        {
            ok = false;
            realIndex = -1;
            realTimeStamp = -1;

            if (GetMostRecentIndex() < 0)
                return;

            ok = true;

            int lowIndexCopy = 0;
            int highIndexCopy = GetMostRecentIndex();
            this.BinarySearch(ref lowIndexCopy, ref highIndexCopy, timeStamp);

            // The binary search can stop one slot away from the nearest entry, so the landing
            // index and both neighbours are compared. On equal distance the candidate checked
            // earlier is kept.
            int smallestDifference = (int)Math.Abs(this.Get(lowIndexCopy) - timeStamp);
            realTimeStamp = this.Get(lowIndexCopy);
            realIndex = lowIndexCopy;
            if (lowIndexCopy + 1 <= GetMostRecentIndex() && (int)Math.Abs(this.Get(lowIndexCopy + 1) - timeStamp) < smallestDifference)
            {
                smallestDifference = (int)Math.Abs(this.Get(lowIndexCopy + 1) - timeStamp);
                realTimeStamp = this.Get(lowIndexCopy + 1);
                realIndex = lowIndexCopy + 1;
            }
            if (lowIndexCopy - 1 >= 0 && (int)Math.Abs(this.Get(lowIndexCopy - 1) - timeStamp) < smallestDifference)
            {
                realTimeStamp = this.Get(lowIndexCopy - 1);
                realIndex = lowIndexCopy - 1;
            }
        }

        /// <summary>
        /// True only when the level has at least two entries and its oldest one is at or before
        /// low; high is not checked.
        /// </summary>
        public bool ContainsSpeedBetween(long low)
        {
            int maxIndex = GetMostRecentIndex();
            if (maxIndex < 0)
            {
                return false;
            }
            if (maxIndex == 0)
            {
                return false;
            }
            long firstInBuffer = this.Get(0);
            return low >= firstInBuffer;
        }

        /// <summary>
        /// Finds the inclusive index range of entries whose timestamps lie between low plus half a
        /// step and high minus half a step, where half a step is bufferTimebase / 2. Example:
        /// entries at 1000, 1010, …, 1990 with step 10, low 1500 and high 1540 give the window
        /// 1505..1535, so indices 51..53 (timestamps 1510, 1520, 1530) are returned. With step 0
        /// the bounds are low and high themselves.
        /// </summary>
        public void GetAverageIndices(int bufferTimebase, long low, long high, out int lowOutputIndex, out int highOutputIndex)
        {
            int delta = bufferTimebase / 2;

            int lowIndexCopy = 0;
            int highIndexCopy = GetMostRecentIndex();
            this.BinarySearch(ref lowIndexCopy, ref highIndexCopy, low + delta);

            // The search can end past the newest entry when the target lies beyond it; these steps
            // pull the index back inside the buffer.
            if (lowIndexCopy < 0)
                lowIndexCopy = 0;
            while (lowIndexCopy > GetMostRecentIndex())
                --lowIndexCopy;
            lowOutputIndex = lowIndexCopy;
            // Moves to the next entry when the landing one is still before the lower bound, so the
            // first index is at or after the bound where the buffer allows.
            if (lowOutputIndex < GetMostRecentIndex() && this.Get(lowIndexCopy) < low + delta)
                lowOutputIndex++;

            lowIndexCopy = 0;
            highIndexCopy = GetMostRecentIndex();
            this.BinarySearch(ref lowIndexCopy, ref highIndexCopy, high - delta);

            if (lowIndexCopy < 0)
                lowIndexCopy = 0;
            while (lowIndexCopy > GetMostRecentIndex())
                --lowIndexCopy;
            highOutputIndex = lowIndexCopy;
            // Walks down to the last entry not after the upper bound, stopping at index 0.
            while (highOutputIndex > 0)
            {
                if (this.Get(highOutputIndex) > high - delta)
                    highOutputIndex--;
                else
                    break;
            }
            // A range narrower than one step can leave the ends crossed, and then only the entry
            // at the lower index is used. Example: low 1500 and high 1505 give a lower index of 51
            // and an upper index of 50, so only 1510 is averaged.
            if (lowOutputIndex > highOutputIndex)
                highOutputIndex = lowOutputIndex;
        }

        /// <summary>
        /// Narrows lowIndex..highIndex toward value over ascending timestamps. On an exact match it
        /// returns at once with both set to that index. Otherwise lowIndex ends next to where value
        /// would fit, on either side of it, and callers correct for that.
        /// </summary>
        private void BinarySearch(ref int lowIndex, ref int highIndex, long value)
        {
            while (lowIndex < highIndex)
            {
                int index = (lowIndex + highIndex) / 2;

                long timeStamp = this.Get(index);
                if (timeStamp < value)
                {
                    lowIndex = index + 1;
                }
                else if (timeStamp == value)
                {
                    lowIndex = index;
                    highIndex = index;
                    return;
                }
                else
                {
                    highIndex = index - 1;
                }
            }
        }
    }

    public class DynValueRetriever
    {
        #region members
        //member variables
        private IDataRetriever dataRetriever;
        /// <summary>
        /// Resolved channel reference, null when the settings are static or the channel could not
        /// be resolved; its ProviderId selects the entry in the advance info array.
        /// </summary>
        private IChannelInfo2 iSignalChannelInfo;

        private qualelia.View.Utility.DynValueSettings dynValueSettings;
        private readonly Manager manager;
        #endregion

        #region properties
        /// <summary>
        /// Empty for static settings, even if the settings carry a channel id.
        /// </summary>
        public string ChannelId
        {
            get
            {
                if (dynValueSettings.IsStatic())
                    return string.Empty;
                return dynValueSettings.ChannelId;
            }
        }
        public double DefaultValue { get { return dynValueSettings.DefaultValue; } }
        public bool IsStatic { get { return dynValueSettings.IsStatic(); } }
        #endregion

        #region methods
        #region constructor
        /// <summary>
        /// constructor of DynValueRetriever
        /// handles the dynamic Value coming from an analog channel from a Manager
        /// </summary>
        /// <param name="dynValueSettings"></param>
        /// <param name="delayProvider"></param>
        public DynValueRetriever(qualelia.View.Utility.DynValueSettings dynValueSettings, qualelia.View.Utility.DelayProvider delayProvider, Manager manager)
        {
            this.manager = manager;
            this.dynValueSettings = dynValueSettings;
            // Static settings need no channel, so nothing is registered with the provider.
            if (!dynValueSettings.IsStatic())
                InitDynamicFields(dynValueSettings, delayProvider);
        }

        /// <summary>
        /// Registers the channel id with the delay provider and, when a reference comes back,
        /// creates a data retriever for it through the view. Otherwise both fields are cleared, and
        /// later averages return -1 with ok false.
        /// </summary>
        private void InitDynamicFields(qualelia.View.Utility.DynValueSettings dynValueSettings, qualelia.View.Utility.DelayProvider provider)
        {
            IChannelInfo2[] channelRefs;
            provider.AddReferencesEx(new[] { dynValueSettings.ChannelId }, out channelRefs);
            if (channelRefs.Length > 0 && channelRefs[0] != null)
            {
                this.iSignalChannelInfo = channelRefs[0];
                this.dataRetriever = this.manager.View.CreateDataRetriever(channelRefs[0]);
            }
            else
            {
                this.iSignalChannelInfo = null;
                this.dataRetriever = null;
            }
        }
        #endregion

        #region time update
        /// <summary>
        /// Does nothing for static settings or when the retriever is not an IDataBuffer. Otherwise
        /// it advances the buffer and adopts the time the buffer actually reached, which the next
        /// call uses as the start of its range.
        /// </summary>
        public void AdvanceTime(long timeRef)
        {
            if (dynValueSettings.IsStatic())
                return;

            var range = new TimeRange(lastTimeRef, timeRef);
            if (range.IsEmpty)
                return;

            //advance the databuffer
            var db = this.dataRetriever as IDataBuffer;
            if (db != null)
            {
                db.Advance(timeRef);
                this.lastTimeRef = db.LastTimeRef;
            }
        }

        public void AdvanceTime(qualelia.Client.View.AdvanceInfo[] advanceInfos)
        {
            if (this.iSignalChannelInfo != null)
            {
                // advanceInfos is indexed by the channel's provider id, and the call is skipped
                // when no channel was resolved.
                this.AdvanceTime(advanceInfos[this.iSignalChannelInfo.ProviderId].AdvanceTime);
            }
        }
        #endregion
        #region retrieval
        /// <summary>
        /// Time reached by the last buffer advance, shared by both AdvanceTime overloads; it starts
        /// at -1 and Reset sets it back to -1.
        /// </summary>
        private long lastTimeRef = -1;



        public double GetAveragedValue(TimeRange timeRange, out bool ok)
        {
            // ok will be set to false if no value is available, in this case the defaultValue will be returned
            long timeRefLow = timeRange.Begin;
            long timeRefhigh = timeRange.End;
            ok = true;
            if (dynValueSettings.IsStatic())
                return dynValueSettings.DefaultValue;
            else
            {
                if (!String.IsNullOrEmpty(dynValueSettings.ChannelId) && this.dataRetriever != null)
                {
                    // The average is rounded to 7 decimals. A negative result, which includes
                    // double.MinValue from an empty or failed lookup, clears ok.
                    double value = Math.Round(this.dataRetriever.GetAverage(timeRefLow, timeRefhigh, out ok), 7);
                    if (value < 0)
                        ok = false;

                    return value;
                }
                else
                {
                    // Without a channel id or retriever the result is -1 with ok false.
                    ok = false;
                    return -1;
                }
            }
        }

        /// <summary>
        /// Apply a new configuration structure to it.
        /// </summary>
        /// <param name="dynValueSettings"></param>
        /// <returns>True if something is changed</returns>
        public bool ApplyConfiguration(qualelia.View.Utility.DynValueSettings dynValueSettings, qualelia.View.Utility.DelayProvider provider)
        {
            // Settings that compare equal leave the channel references untouched and return false.
            if (this.dynValueSettings.EqualsNotOverride(dynValueSettings)) return false;
            //we need to change something in delayprovider
            if (!this.dynValueSettings.IsStatic())
            {
                // The old channel reference is released before a new one is added, using the old
                // settings still held in the field.
                provider.RemoveReferences(new string[] { this.dynValueSettings.ChannelId });
            }
            if (!dynValueSettings.IsStatic())
                InitDynamicFields(dynValueSettings, provider);
            else
            {
                if (!this.dynValueSettings.IsStatic())
                {
                    // transition from dynamic to static
                    this.iSignalChannelInfo = null;
                    this.dataRetriever = null;
                }
            }
            // Stored last, because the branches above need the previous settings to recognise a
            // change from dynamic to static.
            this.dynValueSettings = dynValueSettings;
            return true;
        }

        #endregion
        #region dispose and reset
        /// <summary>
        /// Execute when deleting the DynValueRetriever
        /// </summary>
        public void Dispose(qualelia.View.Utility.DelayProvider provider)
        {
            //dispose dynamic fields:
            if (iSignalChannelInfo != null)
                provider.RemoveReferences(new string[] { dynValueSettings.ChannelId });
            //clear pointers
            var db = this.dataRetriever as IDataBuffer;
            // Clears the buffer's history; unlike Reset, this leaves lastTimeRef unchanged.
            if (db != null) db.Reset();

            this.dataRetriever = null;
            this.iSignalChannelInfo = null;
        }
        /// <summary>
        /// Clears the buffered history and restarts time tracking at -1, keeping the channel
        /// reference and settings so advancing can carry on.
        /// </summary>
        public void Reset()
        {
            //clear pointers
            var db = this.dataRetriever as IDataBuffer;
            if (db != null) db.Reset();

            this.lastTimeRef = -1;
        }
        #endregion
        #endregion
    }
}
