/*
 * Collects repetitive inspection results for one chart curve and moves them through a set of lists
 * that a painter draws from. Results arrive in newData, either read online from a provider channel
 * over a time range or pushed one at a time on an offline host, and only one result in each skip
 * cycle is kept when skipping is enabled. AddNewData then sends them to pauseData while the chart
 * is paused, or to paintData and the longer-lived buffer, where the painter is fed as well.
 * UnPause later flushes pauseData into paintData. ApplySettings and UpdateClientInfoAndChannels
 * keep the client info and the channel reference matched to the settings Id. Subclasses must
 * supply clientInfo in InitOrbit and assign painter, and they supply the extremes, unit, icon and
 * profile type.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml;
using qualelia.Client.Data;
using qualelia.Client.View;
using cytaRio.Shared;
using cytaRio.Shared.Inspectra;

namespace qualelia.View.Orbit
{
    using TimeRange = qualelia.Client.Data.TimeRange;
    /// <summary>
    /// Object which represents a curve in the chart.
    /// This class might be orbit curve or 2x Yt curve.
    /// </summary>
    internal abstract class ItemCurve : IItem
    {
        /// <summary>
        /// Default name for a curve.
        /// </summary>
        public static string InitialName = Properties.Resources.Curve;

        protected Manager manager;
        protected CurveSettings settings;
        protected Painter painter;

        /// <summary>
        /// Provider channel reference for the settings Id; stays null on an offline host, or until
        /// UpdateClientInfoAndChannels creates it.
        /// </summary>
        protected IChannelInfo2 iInspectra;

        // meaning of the buffer depends on whether we are Orbit or Yt chart mode:
        // Orbit mode: buffer stores the last settings.bufferSize (from screen width to settings.bufferSize) 'planes' of orbit data
        // Yt mode: buffer stores the last planeCount_ 'planes' of measured diameters per shaft location  
        protected LinkedList<CurveData> buffer;

        // within Orbit mode we can let inspectra skip resuts: only take one new out of nrToSkip new results
        // in Yt mode this feature isn't taken into account, so we will be taking all measured diameters
        protected int skipCounter;

        // data to be added to the buffer (and change the fillfactor)
        protected LinkedList<CurveData> newData;
        // buffered new data to wait for until chart is paused
        protected LinkedList<CurveData> pauseData;
        // data is currently drawn. Only in Yt mode the additional data that exactly fits on the screen
        protected LinkedList<CurveData> paintData;

        /// <summary>
        /// Fill factor reported through FillFactor; starts at zero in the constructor.
        /// </summary>
        protected float fctFill;

        //channel to request multiple info from (moduleId, *offsets, ...)
        protected ClientInfo clientInfo;

        /// <summary>
        /// Last time passed to AdvanceTime; set to -1 by the reset methods. Overrides read it as
        /// the start of their next time range before the base updates it.
        /// </summary>
        protected long previousX;
        /// <summary>
        /// Start of the next inspection read range; -1 after a reset, so the next read begins at
        /// -1.
        /// </summary>
        protected long previousOnlineInspectraX;


        /// <summary>
        /// Must assign clientInfo, because the constructor calls UpdateClientInfoAndChannels next
        /// and that clones and resets clientInfo.
        /// </summary>
        protected abstract void InitOrbit();

        protected ItemCurve(Manager manager, CurveSettings settings, bool createChannels)
        {
            this.manager = manager;
            this.settings = settings;
            InitOrbit();

            newData = new LinkedList<CurveData>();
            pauseData = new LinkedList<CurveData>();
            paintData = new LinkedList<CurveData>();
            iInspectra = null;
            // When false, no client info or channel is built here; it is built later when
            // ApplySettings calls UpdateClientInfoAndChannels.
            if (createChannels)
                UpdateClientInfoAndChannels();

            buffer = new LinkedList<CurveData>();
            fctFill = 0.0f;
        }

        public virtual void Dispose()
        {
            // Resets the client info first, then releases the provider reference if one is held.
            ResetClientInfo();
            RemoveChannel();
        }

        public string LegendName => settings.LegendName;
        
        public LinkedList<CurveData> Buffer { get { return buffer; } }
        public ClientInfo ClientInfo => clientInfo;
        
        #region Settings
        /// <summary>
        /// Create a persistent copy of the settings.
        /// </summary>
        public CurveSettings CreateSettings()
        {
            // Returns a clone so edits by the caller leave the live settings untouched.
            return (CurveSettings)settings.Clone();
        }

        /// <summary>
        /// Apply the copy of the settings and see if we need to recalc paint data
        /// </summary>
        public void ApplySettings(CurveSettings newSettings, SettingsActions actions)
        {
            // Stores a clone, so the caller's object stays independent. A visual-only change asks
            // only for a repaint. A non-visual change, or a change in client info, throws away all
            // collected data.
            var oldSettings = settings;
            settings = (CurveSettings)newSettings.Clone();

            if (!oldSettings.EqualsVisualSettings(newSettings))
            {
                actions.calcPaintData = true;
                actions.invalidateChart = true;
            }

            bool clientInfoChanged = UpdateClientInfoAndChannels();
            if (clientInfoChanged || !oldSettings.EqualsNonVisualSettings(newSettings))
            {
                // Clears the data and then resets the read positions, including the inspection
                // position, so data is collected from scratch under the new settings.
                ClearPaintData();
                ResetAdvanceParameters(true);
                actions.calcPaintData = true;
                actions.InvalidateAll = true;
                // Subclass hook runs after the reset; the orbit curve resets its speed steps here.
                ApplySettingsHelp();
                if (clientInfoChanged)
                    actions.layout = true;
            }
        }

        protected abstract void ApplySettingsHelp();

        public CurveSettings Settings
        {
            get { return settings; }
            set { settings = value; }
        }
        #endregion
        #region IItemCurve Members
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

        public bool LicenseRequired => false;

        public int ColorIndex
        {
            get { return settings.ColorIndexOrbit; }
            set { settings.ColorIndexOrbit = value; }
        }

        public string Name => settings.Name;

        public float FillFactor => fctFill;
        #endregion

        #region helpers
        /// <summary>
        /// Takes a clone of the current client info, resets it, rebuilds it for the settings Id,
        /// and compares the result with the clone. It also reports a change when the channel is
        /// recreated or when the main axis unit label is updated.
        /// </summary>
        public virtual bool UpdateClientInfoAndChannels()
        {
            bool changed = false;
            ClientInfo tempInfo = clientInfo.Clone();
            ResetClientInfo();

            CreateClientInfo(settings.SpecificSettings.Id);
            // see if client info object has changed
            if (clientInfo == null || !clientInfo.EqualsNotOverride(tempInfo))
            {
                changed = true;
            }

            // channel for drawing (not needed for YT curve because we don't draw)
            if (!manager.View.OfflineHost)
            {
                // The channel is replaced only when none exists or its Id differs, so an unchanged
                // Id keeps the existing reference.
                if ((iInspectra == null) || (iInspectra.Id != settings.SpecificSettings.Id))
                {
                    RemoveChannel();
                    CreateChannel();
                    changed = true;
                }
            }

            // When the main axis shows units and its label actually changed, the legend is told
            // and the change is reported, so the caller triggers a layout.
            if (manager.AcManager.MainAxis != null && 
                (manager.AcManager.MainAxis.labelType == AxisValueLabelType.Unit) && 
                manager.AcManager.MainAxis.UpdateLabel())
            {
                changed = true;
                manager.AdditionalLegend.UnitUpdated();
            }
            
            return changed;
        }

        /// <summary>
        /// On an offline host the curve always counts as active; online it needs a channel that
        /// reports Valid.
        /// </summary>
        public bool IsActive()
        {
            if (manager.View.OfflineHost)
                return true;
            if ((iInspectra == null) || !(iInspectra.Valid))
                return false;
            return true;
        }

        /// <summary>
        /// Requests a reference for the single settings Id; if the provider returns no info,
        /// iInspectra keeps its previous value.
        /// </summary>
        private void CreateChannel()
        {
            if (manager.View.OfflineHost)
                return;

            IChannelInfo2[] infos;
            manager.View.Provider.AddReferencesEx(new[] { settings.SpecificSettings.Id }, out infos);
            if (infos != null && infos.Length > 0)
            {
                iInspectra = infos[0];
            }
        }


        /// <summary>
        /// Releases the reference by its Id and clears the field, so CreateChannel can follow.
        /// </summary>
        private void RemoveChannel()
        {
            if (manager.View.OfflineHost)
                return;

            if (iInspectra == null)
                return;
            string[] ids = new string[1];
            ids[0] = iInspectra.Id;
            manager.View.Provider.RemoveReferences(ids);
            iInspectra = null;
        }

        /// <summary>
        /// Manages geting new data when new online data arrives and add it to the new data buffer.
        /// </summary>
        public void AdvanceTime(AdvanceInfo[] advanceInfos)
        {
            // Only the first entry's time is used, so the array must hold at least one entry.
            long x = advanceInfos[0].AdvanceTime;
            AdvanceTime(x);
        }

        public virtual void AdvanceTime(long x)
        {
            previousX = x;
        }

        /// <summary>
        /// Reads every result between previousOnlineInspectraX and x. A repetitive Start result
        /// clears all collected data and invalidates the chart, a Stop result is ignored, and other
        /// repetitive results are queued in newData. Non-repetitive values are skipped.
        /// </summary>
        public void AdvanceInspectraTime(long x)
        {
            if (manager.View.OfflineHost)
                return;

            IInspectraChannelInfo inspectraInfo = iInspectra as IInspectraChannelInfo;
            if (inspectraInfo == null)
                return;

            IInspectraChannelData inspectraData = inspectraInfo.GetInspectraData();
            if (inspectraData == null)
                return;

            var timeRange = new TimeRange(previousOnlineInspectraX, x);
            // Read takes the range by ref, and the iterator is positioned at the Begin it returns.
            var iterator = inspectraData.Read(ref timeRange) as IInspectraChannelDataIterator;
            if (iterator != null)
            {
                iterator.GotoX(timeRange.Begin);
                while (!iterator.IsEob())
                {
                    // With skipping on, only results read while skipCounter is 0 are kept. The
                    // counter still advances for every item read, including Start and Stop
                    // markers.
                    if (!settings.EnableResultSkipping || skipCounter == 0)
                    {
                        if (iterator.CurrentResultValue is InspectraRepetitiveResult result)
                        {
                            bool bRepetitiveResultStart = result.ResultType == RepetitiveResultType.Start;
                            bool bRepetitiveResultStop = result.ResultType == RepetitiveResultType.Stop;
                            if (bRepetitiveResultStart || bRepetitiveResultStop)
                            {
                                if (bRepetitiveResultStart)
                                {
                                    ClearPaintData();
                                    manager.Invalidate();
                                }
                            }
                            else
                                AddTo(new CurveData(result), newData);
                        }
                    }

                    if (settings.EnableResultSkipping)
                        AdvanceSkipCounter();
                    iterator.Next();
                }

            }
            // The next call continues from x.
            previousOnlineInspectraX = x;
        }

        /// <summary>
        /// Offline counterpart that takes one pushed result. A null result adds nothing but still
        /// advances the skip counter.
        /// </summary>
        public virtual void AdvanceTimeOffline(InspectraRepetitiveResult result)
        {
            if (!manager.View.OfflineHost)
                return;

            if (!settings.EnableResultSkipping || skipCounter == 0)
            {
                bool bRepetitiveResultStart = result != null && result.ResultType == RepetitiveResultType.Start;
                bool bRepetitiveResultStop = result != null && result.ResultType == RepetitiveResultType.Stop;
                if (result != null && !(bRepetitiveResultStart || bRepetitiveResultStop))
                    AddTo(new CurveData(result), newData);
                else if (bRepetitiveResultStart)
                {
                    ClearPaintData();
                    manager.Invalidate();
                }
            }

            if (settings.EnableResultSkipping)
                AdvanceSkipCounter();
        }

        /// <summary>
        /// Cycles 0..NrToSkip. With NrToSkip = 2 the counter runs 0,1,2,0,…, so one result in three
        /// is kept.
        /// </summary>
        private void AdvanceSkipCounter()
        {
            if (skipCounter < settings.NrToSkip)
                skipCounter++;
            else
                skipCounter = 0;
        }

        /// <summary>
        /// previousX and the skip counter are always reset; the inspection read position is reset
        /// only when asked.
        /// </summary>
        public virtual void ResetAdvanceParameters(bool bResetInspectra)
        {
            previousX = -1;
            skipCounter = 0;
            if (bResetInspectra)
                previousOnlineInspectraX = -1;
        }

        /// <summary>
        /// Results with the same Counter as the list's last entry replace it instead of being
        /// appended; an empty list always appends. For paintData the list is trimmed to PlaneCount
        /// before the append, and the entry is mirrored into buffer, which is trimmed to
        /// BufferSize. With PlaneCount 3 and three entries, the oldest is dropped and the count
        /// stays 3.
        /// </summary>
        protected virtual void AddTo(CurveData cData, LinkedList<CurveData> list)
        {
            double d = cData.Result.Counter;
            if (d != list.Last?.Value?.Result.Counter)
            {
                if (list == paintData)
                {
                    // Always (also in orbit mode) keep a maximum 'planeCount' planes in the paint data buffer (not the buffered data).
                    while (list.Count >= manager.LayoutManager.PlaneCount)
                        list.RemoveFirst();
                }

                list.AddLast(cData);
                if (list == paintData)
                {
                    // keep a maximum of 'settings->bufferSize' planes in the buffer (orbit lin mode) 
                    // or the exact amount of planes per shalf location in Yt mode
                    while (buffer.Count >= settings.BufferSize)
                        buffer.RemoveFirst();
                    buffer.AddLast(cData);
                }
            }
            else
            {
                // A duplicate Counter means an update of the newest plane, so it overwrites the
                // plane rather than adding one.
                list.RemoveLast();
                list.AddLast(cData);
                // set the last value in the buffer also equaL to the new value, only if the lists are the same
                if ((list == paintData) && (buffer.Last.Value != null))
                {
                    buffer.RemoveLast();
                    buffer.AddLast(cData);
                }
            }
        }

        public bool HasNewData()
        {
            return (newData.Count > 0);
        }

        /// <summary>
        /// Empties newData on every call. While paused the data goes to pauseData only. Otherwise
        /// it goes to paintData and, when calc is true, to the painter incrementally.
        /// </summary>
        public void AddNewData(bool calc)
        {
            if (HasNewData())
            {
                if (manager.Paused)
                {
                    foreach(var it in newData)
                        AddTo(it, pauseData);
                }
                else
                {
                    foreach (var it in newData)
                    {
                        AddTo(it, paintData);
                        if (calc)
                            painter.Add(it);
                    }
                }
                newData.Clear();
            }
        }

        /// <summary>
        /// Moves paused data into paintData without feeding the painter; CalcPaintData rebuilds the
        /// painter from paintData.
        /// </summary>
        public void UnPause()
        {
            if (pauseData.Count > 0)
            {
                foreach(var it in pauseData)
                    AddTo(it, paintData);
                pauseData.Clear();
            }
        }

        /// <summary>
        /// Takes all of newData plus the newest paintData entries until PlaneCount items are
        /// gathered. With PlaneCount 4, one new item and ten painted ones, it uses the new item and
        /// the three newest painted ones.
        /// </summary>
        public void GetVisibleExtremes(out double vMin, out double vMax)
        {
            vMax = double.NegativeInfinity;
            vMin = double.PositiveInfinity;

            // we use our first [planeCount_] planes of data (not more, not less)
            int nbVisualPlanes = manager.LayoutManager.PlaneCount;

            var visibleData = new List<CurveData>(Math.Max(nbVisualPlanes, newData.Count));
            visibleData.AddRange(newData);
            LinkedListNode<CurveData> node = paintData.Last;
            while (node != null && visibleData.Count < nbVisualPlanes)
            {
                visibleData.Add(node.Value);
                node = node.Previous;
            }
            GetVisibleExtremes(visibleData, out vMin, out vMax);
        }

        protected abstract void GetVisibleExtremes(List<CurveData> l, out double vMin, out double vMax);

        /// <summary>
        /// Clears the painter and every list except pauseData, and restarts the skip cycle.
        /// </summary>
        public virtual void ClearPaintData()
        {
            painter.Clear();
            paintData.Clear();
            newData.Clear();
            buffer.Clear();
            skipCounter = 0;
        }

        /// <summary>
        /// Rebuilds the painter from paintData, oldest to newest.
        /// </summary>
        public void CalcPaintData()
        {
            painter.Clear();
            foreach (var it in paintData)
                painter.Add(it);
        }

        public abstract ProfileBaseType ProfileType { get; }

        public virtual double GetNewestClearanceDiameter()
        {
            return 0;
        }

        /// <summary>
        /// Record numbers count screen planes; paintData is copied to a list for indexed access.
        /// Returns null when the record has no data.
        /// </summary>
        public CurveData GetCurveData(int recordNumber)
        {
            int index = RecordToPaintDataIndex(recordNumber);
            if (index >= 0 && paintData.Count > index)
            {
                List<CurveData> list = new List<CurveData>(paintData);
                return list[index];
            }
            else
            {
                return null;
            }
        }

        public CurveData GetMostRecentCurveData()
        {
            // The last screen plane, PlaneCount - 1, holds the newest data.
            return GetCurveData(manager.LayoutManager.PlaneCount - 1);
        }

        /// <summary>
        /// paintData is right-aligned in PlaneCount slots. With PlaneCount 10 and 4 painted items,
        /// record 6 maps to index 0, record 9 to index 3, and record 5 to -1.
        /// </summary>
        public int RecordToPaintDataIndex(int recordNumber)
        {
            return recordNumber - (manager.LayoutManager.PlaneCount - NbVisualPlanes);
        }


        public int NbVisualPlanes => paintData.Count;

        public void Paint(Graphics gfx, int zIndex)
        {
            painter.Paint(gfx, zIndex);
        }

        public abstract Bitmap Bitmap { get; }

        public abstract string Unit { get; }

        /// <summary>
        /// Writes a Curve element that holds only the serialized settings.
        /// </summary>
        public void SaveToXml(IViewHost3 viewHost, XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement("Curve");

            settings.SaveToXml(xmlOut);

            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Derives the module number from the Id. The existing info is kept when it is valid for
        /// that module. Otherwise it is updated through the manager, unless loading from XML. The
        /// finally block resets the info whenever it was not created, including when the update
        /// throws.
        /// </summary>
        private void CreateClientInfo(string id)
        {
            int nModuleId = AcManager.GetModuleNrOfId(id, manager.View.Host);
            bool infoCreated = clientInfo.IsValid && (clientInfo.ModuleId == nModuleId);
            try
            {
                if (!infoCreated && !manager.LoadingFromXML)
                {
                    infoCreated = manager.AcManager.UpdateClientInfo(id, clientInfo);
                }
            }
            finally
            {
                if (!infoCreated)
                {
                    ResetClientInfo();
                }
            }
        }

        /// <summary>
        /// Also sets both read positions to -1, so reads after a client info change start over.
        /// </summary>
        public void ResetClientInfo()
        {
            clientInfo.ResetInfo();
            previousX = -1;
            previousOnlineInspectraX = -1;
        }

        public Manager Manager
        {
            get { return manager; }
        }
        #endregion

        public int DrawPosition => settings.DrawPosition;

        /// <summary>
        /// Adds the curve's channel Id and, for orbit settings, the speed step reset signal; empty
        /// Ids are left out.
        /// </summary>
        public void GetChannels(List<string> channels)
        {
            if (!string.IsNullOrEmpty(settings.SpecificSettings.Id))
                channels.Add(settings.SpecificSettings.Id);

            if (settings.SpecificSettings is SpecificOrbitSettings speco && !string.IsNullOrEmpty(speco.SpeedStepResetSignal))
                channels.Add(speco.SpeedStepResetSignal);
        }

        /// <summary>
        /// Remove as many data form the existing buffer when they don't fit into the new screen
        /// This method is called when the chart is not in pause and the plane count changes.
        /// </summary>
        public void ThrowAwayUnnecessaryData(int newNumberOfPlanes)
        {
            // Trims the newest entries first, from newData and then from paintData, so that both
            // together fit newNumberOfPlanes. With 8 painted, 3 new and 6 planes, 5 must go: 3
            // from newData and 2 from paintData. buffer and pauseData are left as they are.
            if (paintData == null || newData == null)
            {
                return;
            }

            int lengthToRemove = paintData.Count + newData.Count - newNumberOfPlanes;

            if (lengthToRemove <= 0)
            {
                return;
            }

            int l = Math.Min(newData.Count, lengthToRemove);

            for (int i = 0; i < l; i++)
            {
                newData.RemoveLast();
            }

            lengthToRemove -= l;

            int l2 = Math.Min(paintData.Count, lengthToRemove);

            for (int i = 0; i < l2; i++)
            {
                paintData.RemoveLast();
            }
        }
    }
}
