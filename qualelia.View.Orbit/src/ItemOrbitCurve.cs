/*
 * Orbit variant of the curve. It builds orbit client info and an orbit painter, and takes its unit
 * from the sensor settings or from the properties of the X channel. On top of the base data flow
 * it records speed steps. Each time a result is appended to paintData, the last two results in
 * buffer are checked for crossings of multiples of SpeedStepRPM in the configured direction, and
 * an interpolated point is stored for each crossing. A boolean reset channel, read over the same
 * time ranges, clears these points on each rising edge.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using cytaRio.Shared;
using cytaRio.Shared.Inspectra;
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.View.Orbit.Properties;

namespace qualelia.View.Orbit
{
    using TimeRange = qualelia.Client.Data.TimeRange;
    internal class ItemOrbitCurve : ItemCurve
    {
        public ItemOrbitCurve(Manager manager, CurveSettings settings, bool createChannels)
            : base(manager, settings, createChannels)
        {
            iResetSpeedStepSignal = null;
            // The painter is created here, after the base constructor has run, so the base
            // constructor must not use it.
            painter = OrbitPainter.Create(manager, this);
        }

        protected override void InitOrbit()
        {
            // Called from the base constructor, before channels are updated.
            clientInfo = new OrbitClientInfo();
        }

        public OrbitClientInfo OrbitClientInfo => clientInfo as OrbitClientInfo;

        /// <summary>
        /// The sensor unit wins unless it is Default. Next comes the unit of the generic X channel
        /// found through the host's channel properties service. Otherwise the result is empty.
        /// </summary>
        public override string Unit
        {
            get
            {
                if (OrbitClientInfo?.OrbitInfo != null)
                {
                    var unit = OrbitClientInfo.OrbitInfo.CalculationProperties.SensorUnit.EnumValue;
                    if (unit != InspectraUnit.Default)
                        return EnumUtilityShared.GetStringByEnum(unit);

                    // a generic channel default unit might be available
                    var associatedXChannel = (manager.View.Host.GetService(typeof(IChannelPropertiesProvider)) as IChannelPropertiesProvider)?.GetChannel(OrbitClientInfo.OrbitInfo.XId);
                    if (!string.IsNullOrEmpty(associatedXChannel?.Unit))
                        return associatedXChannel.Unit;
                }
                return String.Empty;
            }
        }

        public override Bitmap Bitmap => (Bitmap)Icons.Gui.Standard.Images.Orbit(16);

        public override ProfileBaseType ProfileType => ProfileBaseType.OrbitPlot;

        public override void Dispose()
        {
            base.Dispose();
            // Releases the main channel through the base first, then the reset signal reference.
            RemoveResetSpeedStepsChannel();
        }

        protected override void ApplySettingsHelp()
        {
            ResetSpeedSteps();
        }

        protected SpecificOrbitSettings SpecificOrbitSettings => settings.SpecificSettings as SpecificOrbitSettings;

        #region SpeedStepStuff 

        /// <summary>
        /// The reset signal reference exists only while speed steps are enabled and a signal is
        /// named. It is recreated when the named signal changes and released when speed steps are
        /// disabled. Each of these changes is reported.
        /// </summary>
        public override bool UpdateClientInfoAndChannels()
        {
            bool changed = base.UpdateClientInfoAndChannels();

            if (!SpecificOrbitSettings.EnableSpeedSteps)
            {
                if (iResetSpeedStepSignal != null)
                {
                    RemoveResetSpeedStepsChannel();
                    changed = true;
                }
            }
            else
            {
                if (iResetSpeedStepSignal == null)
                {
                    if (!string.IsNullOrEmpty(SpecificOrbitSettings.SpeedStepResetSignal))
                    {
                        CreateResetSpeedStepsChannel();
                    }


                    if (iResetSpeedStepSignal != null)
                    {
                        changed = true;
                    }
                }
                else if (iResetSpeedStepSignal.Id != SpecificOrbitSettings.SpeedStepResetSignal)
                {
                    RemoveResetSpeedStepsChannel();
                    CreateResetSpeedStepsChannel();
                    changed = true;
                }
            }

            return changed;
        }

        // channel for resetting speed steps
        private void CreateResetSpeedStepsChannel()
        {
            IChannelInfo2[] infos;
            manager.View.Provider.AddReferencesEx(new[] { SpecificOrbitSettings.SpeedStepResetSignal }, out infos);
            if (infos != null && infos.Length > 0)
            {
                iResetSpeedStepSignal = infos[0];
            }
        }

        private void RemoveResetSpeedStepsChannel()
        {
            if (iResetSpeedStepSignal == null)
                return;

            manager.View.Provider.RemoveReferences(new[] { iResetSpeedStepSignal.Id });
            iResetSpeedStepSignal = null;
        }

        private IChannelInfo2 iResetSpeedStepSignal;

        /// <summary>
        /// Interpolated points at each crossed speed step, oldest first; pruned once their
        /// LowerResult falls out of buffer.
        /// </summary>
        internal List<SpeedStepPoint> SpeedStepBuffer { get; } = new List<SpeedStepPoint>();
        /// <summary>
        /// Speed of the last emitted step, in the same per-minute scale. ResetSpeedSteps sets it to
        /// 0 for Up or Double.MaxValue for Down, so the first step is not held back.
        /// </summary>
        private double lastSpeed;
        /// <summary>
        /// Stays true while the reset signal stays high. A held signal therefore resets only once,
        /// and no new steps are recorded while it is high.
        /// </summary>
        private bool bResetSpeedStepsTriggered;

        public override void AdvanceTime(long x)
        {
            // The reset signal is read from previousX up to x before the base moves previousX to
            // x.
            AdvanceResetSpeedsSteps(x);
            base.AdvanceTime(x);
        }

        public override void AdvanceTimeOffline(InspectraRepetitiveResult result)
        {
            if (!manager.View.OfflineHost)
                return;

            base.AdvanceTimeOffline(result);
            if (result != null)
            {
                AdvanceResetSpeedsSteps(result.X);
                // Offline, the result's X drives both the reset read and the next range start.
                previousX = result.X;
            }
        }

        public override void ResetAdvanceParameters(bool bResetInspectra)
        {
            base.ResetAdvanceParameters(bResetInspectra);
            bResetSpeedStepsTriggered = false;
            ResetSpeedSteps();
        }

        protected override void AddTo(CurveData cData, LinkedList<CurveData> list)
        {
            base.AddTo(cData, list);
            // Steps follow only appends to paintData, since buffer changes only then.
            if (list == paintData)
                AdvanceSpeedSteps();
        }

        public override void ClearPaintData()
        {
            base.ClearPaintData();
            SpeedStepBuffer.Clear();
        }

        /// <summary>
        /// Takes the newest result from newData, else from paintData, and returns 1 when there is
        /// none.
        /// </summary>
        public override double GetNewestClearanceDiameter()
        {
            if (newData.Count > 0)
                return (newData.Last.Value.Result as InspectraOrbitResult).ClearanceDiameter;
            else if (paintData.Count > 0)
                return (paintData.Last.Value.Result as InspectraOrbitResult).ClearanceDiameter;
            return 1;
        }


        /// <summary>
        /// Returns true when points were removed or lastSpeed moved, which lets callers skip a
        /// needless repaint.
        /// </summary>
        public bool ResetSpeedSteps()
        {
            bool changed = SpeedStepBuffer.Count > 0;
            SpeedStepBuffer.Clear();

            double oldSpeed = lastSpeed;
            lastSpeed = (SpecificOrbitSettings.SpeedStepDirection == SpeedDirection.Up) ? 0 : Double.MaxValue;
            if (lastSpeed != oldSpeed)
                changed = true;
            return changed;
        }

        /// <summary>
        /// Compares the two newest buffer results, with speeds scaled by 60 to match SpeedStepRPM.
        /// Nothing happens unless the speed moved in the configured direction. Up example: RPM 100,
        /// lastSpeed 0, speeds 250 then 480. The first step is 300 and diff is 180, so there are 2
        /// steps, 300 and 400, with fractions 50/230 ≈ 0.22 and 150/230 ≈ 0.65. lastSpeed ends at
        /// 400.
        /// </summary>
        private void AdvanceSpeedSteps()
        {
            if (!SpecificOrbitSettings.EnableSpeedSteps)
                return;

            if (!bResetSpeedStepsTriggered)
            {
                var lowerResult = buffer.Last?.Previous?.Value.Result as InspectraOrbitResult;
                var upperResult = buffer.Last?.Value?.Result as InspectraOrbitResult;
                if (lowerResult == null || upperResult == null)
                    return;

                var lowerSpeed = lowerResult.Speed * 60;
                var upperSpeed = upperResult.Speed * 60;

                bool bDirectionUp = SpecificOrbitSettings.SpeedStepDirection == SpeedDirection.Up;
                if (bDirectionUp && lowerSpeed >= upperSpeed)
                    return;

                if (!bDirectionUp && lowerSpeed <= upperSpeed)
                    return;

                double speedStep = GetNextSpeed(lowerSpeed);
                double increment = SpecificOrbitSettings.SpeedStepRPM;
                if (SpecificOrbitSettings.SpeedStepDirection == SpeedDirection.Up && upperSpeed >= speedStep)
                {
                    double diff = upperSpeed - speedStep;
                    int nSpeedSteps = 1 + (int)Math.Floor(diff / increment);
                    for (int i = 0; i < nSpeedSteps; ++i)
                    {
                        lastSpeed = speedStep + i * increment;
                        var newPoint = new SpeedStepPoint();
                        newPoint.Speed = lastSpeed;
                        newPoint.Fraction = (newPoint.Speed - lowerSpeed) / (upperSpeed - lowerSpeed);
                        newPoint.LowerResult = lowerResult;
                        newPoint.UpperResult = upperResult;
                        SpeedStepBuffer.Add(newPoint);
                    }
                }
                else
                {
                    // Down example: RPM 100, lastSpeed 500, speeds 480 then 250. Steps are 400 and
                    // 300. The results are swapped, so LowerResult is the lower-speed one, and the
                    // fraction for 400 is 1 - 80/230 ≈ 0.65 measured from it.
                    if (SpecificOrbitSettings.SpeedStepDirection == SpeedDirection.Down && upperSpeed <= speedStep)
                    {
                        double diff = speedStep - upperSpeed;
                        int nSpeedSteps = 1 + (int)Math.Floor(diff / increment);
                        for (int i = 0; i < nSpeedSteps; ++i)
                        {
                            lastSpeed = speedStep - i * increment;
                            var newPoint = new SpeedStepPoint();
                            newPoint.Speed = lastSpeed;
                            newPoint.Fraction = 1 - ((lowerSpeed - newPoint.Speed) / (lowerSpeed - upperSpeed));
                            newPoint.LowerResult = upperResult;
                            newPoint.UpperResult = lowerResult;
                            SpeedStepBuffer.Add(newPoint);
                        }
                    }
                }
            }

            // Pruning runs even while a reset is held. buffer is non-empty here, because the
            // caller has just appended to it.
            PruneSpeedStepBuffer();
        }

        /// <summary>
        /// Drops leading points whose LowerResult has an X older than the oldest result still in
        /// buffer.
        /// </summary>
        private void PruneSpeedStepBuffer()
        {
            var firstValue = buffer.First.Value.Result;
            while (SpeedStepBuffer.Count > 0 && (SpeedStepBuffer[0].LowerResult != null && SpeedStepBuffer[0].LowerResult.X < firstValue.X))
            {
                SpeedStepBuffer.RemoveAt(0);
            }
        }

        /// <summary>
        /// The next step is the later of the step after lastSpeed and the step after previousSpeed,
        /// so no step is emitted twice. Down example: RPM 100, lastSpeed 300, previousSpeed 480.
        /// The candidates are 200 and 400, and the smaller, 200, is returned, clamped at 0.
        /// </summary>
        private double GetNextSpeed(double previousSpeed)
        {
            double lowerValue, upperValue;
            // first speedstep to calculate (speedstepsUp)= SpeedStepRPM * (lastspeed/SpeedStepRPM + 1)
            // if lastspeed is between step 1 and step 2 then this formula will give SpeedStepRPM * ( 1+1) =  SpeedStepRPM * 2 = speed step 2
            // if lastspeed is exactly equal to a step (2), then lastspeed/SpeedStepRPM + 1 = 2+1 = 3, *SpeedStepRPM = speed step 3 -> so this is the next speed step
            if (SpecificOrbitSettings.SpeedStepDirection == SpeedDirection.Up)
            {
                double speedStep = ((int)(lastSpeed / SpecificOrbitSettings.SpeedStepRPM) + 1) * SpecificOrbitSettings.SpeedStepRPM;
                upperValue = ((int)(previousSpeed / SpecificOrbitSettings.SpeedStepRPM) + 1) * SpecificOrbitSettings.SpeedStepRPM;
                return Math.Max(speedStep, upperValue);
            }
            else
            {
                double speedStep = ((int)Math.Ceiling(lastSpeed / SpecificOrbitSettings.SpeedStepRPM) - 1) * SpecificOrbitSettings.SpeedStepRPM;
                lowerValue = ((int)Math.Ceiling(previousSpeed / SpecificOrbitSettings.SpeedStepRPM) - 1) * SpecificOrbitSettings.SpeedStepRPM;

                return Math.Max(0, Math.Min(speedStep, lowerValue));
            }
        }

        /// <summary>
        /// Reads the boolean reset signal from previousX to x. A true value seen while not already
        /// triggered counts as a rising edge, and a false value re-arms it. The steps are reset at
        /// most once per call, and the chart is invalidated only if the reset changed something.
        /// </summary>
        private void AdvanceResetSpeedsSteps(long x)
        {
            if (iResetSpeedStepSignal?.Data == null)
                return;

            var timeRange = new TimeRange(previousX, x);
            var iterator = iResetSpeedStepSignal.Data.Read(ref timeRange);
            if (iterator == null)
                return;

            bool bResetSpeedSymbolTriggered = false;
            iterator = iResetSpeedStepSignal.Data.Read(ref timeRange);
            if (iterator != null)
            {
                iterator.GotoX(timeRange.Begin);
                while (!iterator.IsEob())
                {
                    if (iterator.CurrentBool)
                    {
                        if (!bResetSpeedStepsTriggered)
                        {
                            bResetSpeedSymbolTriggered = true;
                            bResetSpeedStepsTriggered = true;
                        }
                    }
                    else
                        bResetSpeedStepsTriggered = false;
                    iterator.Next();
                }
            }

            if (bResetSpeedSymbolTriggered && ResetSpeedSteps())
                manager.Chart.Invalidate();
        }

        #endregion

        /// <summary>
        /// The lower extreme is fixed at 0 and the upper is the largest half clearance diameter.
        /// The upper stays negative infinity when the list holds no orbit results.
        /// </summary>
        protected override void GetVisibleExtremes(List<CurveData> l, out double vMin, out double vMax)
        {
            vMin = 0;
            vMax = Double.NegativeInfinity;

            foreach (var it in l)
            {
                if (it.OrbitResult != null)
                {
                    vMax = Math.Max(vMax, it.OrbitResult.ClearanceDiameter / 2);
                }
            }
        }
    }
}
