/*
 * Turns two channels into a trail of (x, y) points and paints it. AdvanceTime walks the newly
 * elapsed time span on a fixed step and reads X and Y at each step. An enable channel can gate
 * each step, and a reset channel can empty the trail. Each pair is appended to a list capped at
 * TrackedPairs. While the manager is paused, pairs go to a second list, and UnPause replays them
 * into the live list. Paint maps the live pairs through the base and value axis scales and draws
 * connecting segments plus one dot at the newest pair.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.Utility;
using qualelia.View.Orbit.Dialogs;
using System.Drawing.Drawing2D;
using cytaRio.Shared;
using Orientation = System.Windows.Forms.Orientation;
using qualelia.View.Orbit.Properties;

namespace qualelia.View.Orbit
{
    using TimeRange = qualelia.Client.Data.TimeRange;
    #region ItemXYPair
    /// <summary>
    /// One sampled point; X and Y hold raw channel values and are converted to pixels only in
    /// Paint.
    /// </summary>
    internal struct Pair
    {
        public Pair(float x, float y, bool bConnectToNextPoint)
        {
            X = x;
            Y = y;
            ConnectToNextPoint = bConnectToNextPoint;
        }
        public float X;
        public float Y;
        /// <summary>
        /// Paint reads this as whether to draw the segment from the preceding pair to this one; in
        /// trajectory mode AdvanceTime clears it for the first pair after a disabled step.
        /// </summary>
        public bool ConnectToNextPoint;
    }

    /// <summary>
    /// Keeps the settings it was constructed with or last applied, and takes axes, scales, brushes
    /// and the pause state from the manager.
    /// </summary>
    class ItemXYPair : IItem
    {
        #region Constructors

        public ItemXYPair(Manager manager, ItemXYPairSettings settings)
        {
            this.manager = manager;
            this.settings = settings;
            pairValues = new LinkedList<Pair>();
            pausedPairValues = new LinkedList<Pair>();
            // Channel references are taken immediately so AdvanceTime can read data on its first
            // sampling call.
            SetChannels();
        }

        public ItemXYPairSettings CreateSettings()
        {
            // Returns a copy, so edits to it do not reach this item until passed back through
            // ApplySettings.
            return (ItemXYPairSettings) settings.Clone();
        }

        #endregion

        #region Data Initialization
        /// <summary>
        /// Runs at construction and after each ApplySettings; a channel whose ID is unchanged keeps
        /// its existing reference.
        /// </summary>
        void SetChannels()
        {
            AddChannel(settings.XSignalID, ref xSignalInfo);
            AddChannel(settings.YSignalID, ref ySignalInfo);
            AddChannel(settings.EnableID, ref triggerChannelInfo);
            AddChannel(settings.ResetId, ref resetChannelInfo);
        }

        /// <summary>
        /// If the ID matches, returns at once; a different ID first releases the old reference. If
        /// the provider returns nothing, channel ends up null and the signal is treated as absent.
        /// </summary>
        void AddChannel(string id, ref IChannelInfo channel)
        {
            if (channel != null && channel.Id == id)
                return;
            if (channel != null)
                RemoveChannelReference(ref channel);
            var chans = manager.View.Provider.AddReferences(new []{id});
            if (chans != null && chans.Length > 0)
                channel = chans[0];
        }

        /// <summary>
        /// Nulls the field after releasing, so a second call does nothing.
        /// </summary>
        void RemoveChannelReference(ref IChannelInfo channel)
        {
            if (channel == null)
                return;
            manager.View.Provider.RemoveReferences(new []{channel.Id});
            channel = null;
        }
        #endregion Data Initialization

        public Manager Manager { get { return manager; } }

        public int ColorIndex
        {
            get { return settings.ColorIndex; }
            set { settings.ColorIndex = value; }
        }

        #region  IItem Members
        public int DrawPosition { get { return settings.DrawPosition; } }
        public string Name { get { return settings.Name; } }

        public int XAxis
        {
            get { return settings.XAxis; }
            set { settings.XAxis = value; }
        }

        public int YAxis
        {
            get { return settings.YAxis; }
            set { settings.YAxis = value; }
        }

        public bool LicenseRequired { get { return false; } }

        public Bitmap Bitmap
        {
            get { return (Bitmap) Icons.Gui.All.Images.PairXY(16); }
        }

        public ProfileBaseType ProfileType { get { return ProfileBaseType.Pda; } }

        public bool IsActive() { return true; }

        /// <summary>
        /// Trims both lists from the oldest end down to the new TrackedPairs; a change of sampling
        /// method or period sets the limit to 0 and empties both, so no pair from the old step
        /// remains.
        /// </summary>
        public void ApplySettings(ItemXYPairSettings newSettings, SettingsActions actions)
        {
            int iNewMax = newSettings.TrackedPairs;
            if (settings.SamplingMethod != newSettings.SamplingMethod ||
                settings.SamplingPeriod != newSettings.SamplingPeriod)
            {
                iNewMax = 0;
            }
            settings = (ItemXYPairSettings) newSettings.Clone();

            while (pairValues.Count > iNewMax)
                pairValues.RemoveFirst();

            while (pausedPairValues.Count > iNewMax)
                pausedPairValues.RemoveFirst();

            SetChannels();
        }

        /// <summary>
        /// Replays paused pairs oldest first with bPaused false, so they land in the live list and
        /// the cap drops the oldest; e.g. cap 3, live [a,b,c], paused [d,e] gives [c,d,e].
        /// </summary>
        public void UnPause()
        {
            var iter = pausedPairValues.GetEnumerator();
            for (int i = 0, iCount = pausedPairValues.Count; i < iCount; ++i)
            {
                iter.MoveNext();
                var p = iter.Current;
                AddPair(p, false);
            }
            pausedPairValues.Clear();
        }

        /// <summary>
        /// Draws only on the last plane. Pairs are walked oldest to newest, X through the base axis
        /// scale and Y through the value axis scale.
        /// </summary>
        public void Paint(System.Drawing.Graphics gfx, int zIndex)
        {
            if (zIndex != manager.LayoutManager.PlaneCount - 1)
                return;
            int dotSize = settings.DotSize;
            int trackWidth = settings.TrackWidth;
            Brush brush = manager.ResManager.ManagedBrush(manager.Res.colorPool[settings.ColorIndex], false);
            Pen pen = manager.ResManager.ManagedPen(manager.Res.colorPool[settings.ColorIndex], trackWidth);

            #region Prepare dimensions
            AxisValue valueCurrentAxis = manager.AcManager.GetValueAxis(this);
            AxisBase baseCurrentAxis = manager.AbManager.GetBaseAxis(this);
            var valueScale = valueCurrentAxis.CurrentScale;

            var baseScale = baseCurrentAxis.CurrentScale;

            #endregion

            // Save and Restore keep the anti-aliasing mode from carrying over to whatever is
            // painted next.
            var state = gfx.Save();
            gfx.SmoothingMode = SmoothingMode.AntiAlias;

            Point pPrev = new Point();
            bool bHorizontalAlign = manager.LayoutManager.BaseAlign == Orientation.Horizontal;
            int iCount = Math.Min(pairValues.Count, pairValues.Count);
            var e = pairValues.GetEnumerator();
            for (int i = 0; i < iCount; ++i)
            {
                e.MoveNext();
                var p = e.Current;
                int xPos = baseScale.TransformToPixel(p.X);
                int yPos = valueScale.TransformToPixel(p.Y);
                Point pNext;
                // With a vertical base axis the coordinates swap, so X runs vertically on screen.
                if (bHorizontalAlign)
                    pNext = new Point(xPos, yPos);
                else
                    pNext = new Point(yPos, xPos);

                // A segment needs a previous point, distinct pixel positions, a nonzero track
                // width and the current pair's connect flag.
                if (i > 0 && pPrev != pNext && trackWidth > 0 && p.ConnectToNextPoint)
                    gfx.DrawLine(pen, pPrev, pNext);

                // Only the newest pair gets a dot, centred on its pixel; dotSize 8 puts the
                // bounding box corner 4 pixels left of and above it.
                if (i == iCount - 1 && dotSize > 0)
                    gfx.FillEllipse(brush, pNext.X - dotSize/2, pNext.Y - dotSize/2, dotSize, dotSize);
                pPrev = pNext;
                
            }
            gfx.Restore(state);
        }

        public void Paint(System.IntPtr hdc, int zIndex) { }

        /// <summary>
        /// Wraps the settings in an XYPair element; the settings write the children.
        /// </summary>
        public void SaveToXml(IViewHost3 viewHost, XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement("XYPair");
            settings.SaveToXml(xmlOut);
            xmlOut.WriteEndElement();
        }
        #endregion  IItem Members

        #region IDisposable Members

        /// <summary>
        /// Releases all four channel references and nulls them, so GetChannels reports none
        /// afterwards.
        /// </summary>
        public void Dispose()
        {
            RemoveChannelReference(ref triggerChannelInfo);
            RemoveChannelReference(ref resetChannelInfo);
            RemoveChannelReference(ref xSignalInfo);
            RemoveChannelReference(ref ySignalInfo);
        }

        #endregion

        #region Data Advance

        /// <summary>
        /// Samples the span from previousTime to timeRef. The first call, a call after
        /// ResetAdvanceParameters, or a timeRef earlier than the last only records timeRef and
        /// returns.
        /// </summary>
        public void AdvanceTime(long timeRef)
        {
            if (previousTime < 0 || timeRef < previousTime || lastUsedX < 0)
            {
                previousTime = timeRef;
                lastUsedX = timeRef;
                return;
            }

            // Each range is passed to Read by ref and its bounds are used afterwards, so every
            // channel gets its own copy.
            var enableRange = new TimeRange(previousTime, timeRef);
            var xSignalRange = new TimeRange(previousTime, timeRef);
            var ySignalRange = new TimeRange(previousTime, timeRef);
            var resetSignalRange = new TimeRange(previousTime, timeRef);

            IChannelDataIterator triggerIterator = null;
            if (triggerChannelInfo != null && triggerChannelInfo.Data != null)
                triggerIterator = triggerChannelInfo.Data.Read(ref enableRange);

            IChannelDataIterator resetIterator = null;
            if (resetChannelInfo != null && resetChannelInfo.Data != null)
                resetIterator = resetChannelInfo.Data.Read(ref resetSignalRange);

            if (xSignalInfo != null && ySignalInfo != null)
            {
                IChannelData xData = xSignalInfo.Data;
                IChannelData yData = ySignalInfo.Data;
                // An empty EnableID lets every step through; with an ID set but no enable channel
                // resolved, no step adds a pair.
                bool bNoTrigger = String.IsNullOrEmpty(settings.EnableID);

                if (xData != null && yData != null)
                {
                    long advPeriod = GetAdvancePeriod();
                    IChannelDataIterator dataIteratorX = xData.Read(ref xSignalRange);
                    IChannelDataIterator dataIteratorY = yData.Read(ref ySignalRange);
                    // Steps are taken only where the ranges overlap; an enable range that was
                    // never read keeps the full span.
                    long nEnd = Math.Min(ySignalRange.End, Math.Min(enableRange.End, xSignalRange.End));
                    long nStart = Math.Max(ySignalRange.Begin, Math.Max(enableRange.Begin, xSignalRange.Begin));
                    // The first step lies on the grid lastUsedX + k*advPeriod at or after nStart,
                    // keeping sampling in phase across calls; -1 means no step this call.
                    long nNext = GetNext(lastUsedX, nStart, advPeriod);
                    if (nNext >= 0 && nNext < nEnd)
                    {
                        bool go = true;
                        while (go)
                        {
                            go = false;

                            bool bClear = false;
                            if (resetIterator != null)
                            {
                                // A nonzero reset value at the step clears the live trail, and no
                                // pair is taken at that step.
                                resetIterator.GotoX(nNext);
                                if (resetIterator.CurrentFloat != 0)
                                    bClear = true;
                            }

                            if (bClear)
                                ClearPaintData();
                            else
                            {
                                bool bAdd = bNoTrigger;
                                if (!bAdd && triggerIterator != null)
                                {
                                    triggerIterator.GotoX(nNext);
                                    if (triggerIterator.CurrentFloat != 0)
                                        bAdd = true;
                                }
                                if (bAdd)
                                {
                                    dataIteratorX.GotoX(nNext);
                                    dataIteratorY.GotoX(nNext);
                                    float valueX = dataIteratorX.CurrentFloat;
                                    float valueY = dataIteratorY.CurrentFloat;
                                    // In trajectory mode the first pair after a disabled step
                                    // starts an unconnected segment; otherwise pairs always
                                    // connect.
                                    bool bConnectToPrev = !settings.TrajectoryMode || !bPreviousEnableFalse;
                                    Pair p = new Pair(valueX, valueY, bConnectToPrev);
                                    AddPair(p);
                                    // Only steps that store a pair move lastUsedX, so the grid
                                    // phase follows the last stored pair.
                                    lastUsedX = nNext;
                                }
                                bPreviousEnableFalse = !bAdd;

                            }


                            nNext += advPeriod;
                            if (nNext >= nEnd)
                                break;
                            // Stops early once either data iterator reports end of buffer.
                            go = !dataIteratorX.IsEob() && !dataIteratorY.IsEob();
                        }
                    }
                }
            }

            // previousTime moves on even when no step fell inside the span.
            previousTime = timeRef;
        }

        /// <summary>
        /// Routes the pair to the paused list while the manager is paused.
        /// </summary>
        void AddPair(Pair p)
        {
            AddPair(p, manager.Paused);
        }

        void AddPair(Pair p, bool bPaused)
        {
            if (bPaused)
            {
                AddPair(p, pausedPairValues);
                return;
            }
            AddPair(p, pairValues);
        }

        /// <summary>
        /// Removes at most one pair from the front, so the cap holds only when the list was within
        /// it before; ApplySettings trims after a cap change. A cap of 0 leaves the list empty.
        /// </summary>
        void AddPair(Pair p, LinkedList<Pair> list)
        {
            list.AddLast(p);
            if (list.Count > settings.TrackedPairs)
                list.RemoveFirst();
        }

        /// <summary>
        /// Returns the step between samples: the X channel's Timebase for EverySample, otherwise
        /// SamplingPeriod (at least 1) times 10000, e.g. the default 50 gives 500000. It returns 1
        /// when either signal is missing.
        /// </summary>
        long GetAdvancePeriod()
        {
            if (xSignalInfo == null || ySignalInfo == null)
                return 1;

            if (settings.SamplingMethod == XYSamplingMethod.EverySample)
                return xSignalInfo.Channel.Timebase;

            return Math.Max(1, settings.SamplingPeriod)*10000;
        }

        /// <summary>
        /// Returns the smallest reference + k*period with k at least 1 that is at or after bound,
        /// or -1 when bound is not past reference; e.g. reference 100, bound 150, period 20: n =
        /// 49/20 = 2, result 160.
        /// </summary>
        static long GetNext(long reference, long bound, long period)
        {
            if (bound <= reference)
                return -1;
            long n = (bound - reference - 1)/period;
            return reference + period*(n + 1);
        }

        /// <summary>
        /// The next AdvanceTime then only records its time, restarting sampling from there.
        /// </summary>
        public void ResetAdvanceParameters()
        {
            previousTime = -1;
            lastUsedX = -1;
        }

        /// <summary>
        /// Clears only the live list, not the paused one, and lets the next pair connect again.
        /// </summary>
        public void ClearPaintData()
        {
            pairValues.Clear();
            bPreviousEnableFalse = false;
        }

        /// <summary>
        /// Appends IDs in X, Y, enable, reset order, skipping unresolved channels.
        /// </summary>
        public void GetChannels(List<string> channels)
        {
            if (xSignalInfo != null)
                channels.Add(xSignalInfo.Id);
            if (ySignalInfo != null)
                channels.Add(ySignalInfo.Id);
            if (triggerChannelInfo != null)
                channels.Add(triggerChannelInfo.Id);
            if (resetChannelInfo != null)
                channels.Add(resetChannelInfo.Id);
        }

        public void ThrowAwayUnnecessaryData(int nrPlanes) { }

        #endregion

        #region Private Axis Data Members

        private readonly Manager manager;
        ItemXYPairSettings settings;

        IChannelInfo triggerChannelInfo;
        IChannelInfo resetChannelInfo;

        IChannelInfo xSignalInfo;
        IChannelInfo ySignalInfo;

        #endregion

        #region HelperVariables
        static public string InitialName = Orbit.Properties.Resources.XYPairString;
        readonly LinkedList<Pair> pairValues;
        readonly LinkedList<Pair> pausedPairValues;

        /// <summary>
        /// -1 marks sampling as not started; AdvanceTime only records the time while either is -1.
        /// </summary>
        long previousTime = -1;
        long lastUsedX = -1;
        /// <summary>
        /// Whether the last step was disabled, used by trajectory mode to break the track.
        /// </summary>
        bool bPreviousEnableFalse = false;
        #endregion

        /// <summary>
        /// Covers Y of the live pairs only; with no pairs vMin stays +infinity and vMax -infinity.
        /// </summary>
        public void GetVisibleExtremes(out double vMin, out double vMax)
        {
            vMax = double.NegativeInfinity;
            vMin = double.PositiveInfinity;
            
            foreach (var p in pairValues)
            {
                vMin = Math.Min(vMin, p.Y);
                vMax = Math.Max(vMax, p.Y);
            }

        }
    }

    #endregion
}
