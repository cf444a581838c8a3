using qualelia.View.Utility;
using System.Collections.Generic;
using System.Linq;

namespace qualelia.View.FFT
{
    /// <summary>
    /// Holds a minimum and maximum for manual scaling; each can be a fixed value or come from a
    /// channel, whose current sample is read on every advance.
    /// </summary>
    public abstract class AxisMinMax
    {
        protected IAxisMinMaxInfo info;
        protected IGraphManager graphManager;

        protected DynValueSettings manualMin;
        protected DynValueSettings manualMax;

        public double LastManualMin = 0;
        public double LastManualMax = 1;

        protected Client.Data.IChannelInfo2 iMin = null;
        protected Client.Data.IChannelInfo2 iMax = null;
        protected bool bManualScalingMode = false;
        /// <summary>
        /// While set, the last min and max are not corrected, so both sides can be set before the
        /// pair is checked.
        /// </summary>
        bool bDisableValidate = false; // try not to use this

        public abstract double GetDefaultMin();
        public abstract double GetDefaultMax();


        // call it always when enabled
        protected AxisMinMax(IAxisMinMaxInfo info, IGraphManager graphManager)
        {
            manualMin = new DynValueSettings(GetDefaultMin());
            manualMax = new DynValueSettings(GetDefaultMax());

            LastManualMin = GetDefaultMin();
            LastManualMax = GetDefaultMax();

            this.info = info;
            this.graphManager = graphManager;
        }

        /// <summary>
        /// Resets the minMax settings to the given withoud any commitment to manual scale
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        public void Update(DynValueSettings min, DynValueSettings max)
        {
            // Validation is held off while min and max are set one by one; otherwise a new min
            // above the old max would be pushed up to min + 1 before the new max arrives.
            bDisableValidate = true;
            bManualScalingMode = info.IsManualScale;
            SetManualMin(min);
            SetManualMax(max);
            bDisableValidate = false;
            ValidateLastManualMinAndMax();
        }

        /// <summary>
        /// Should be called when manual scale is updated
        /// </summary>
        public void OnManualScaleUpdated()
        {
            if (info.IsManualScale)
            {
                if (bManualScalingMode) // if already manual, don't bother
                    return;

                bManualScalingMode = true;
                // Setting the IDs to themselves registers the channel references now that manual
                // mode is on.
                MinId = MinId;
                MaxId = MaxId;
            }
            else
            {
                if (!bManualScalingMode) // if already not manual, don't bother
                    return;

                bManualScalingMode = false;
                // Setting the IDs to themselves releases the channel references once manual scaling
                // is off, while the stored IDs are kept.
                MinId = MinId;
                MaxId = MaxId;
            }
        }

        /// <summary>
        /// Fetches the channels of min and max, if the don't fit they are not added.
        /// </summary>
        /// <param name="channels"></param>
        public void GetChannels(List<string> channels)
        {
            // Channels count only in manual scaling mode; fixed values add none.
            if(bManualScalingMode)
            {
                if (!manualMin.IsStatic())
                    channels.Add(manualMin.ChannelId);
                if (!manualMax.IsStatic())
                    channels.Add(manualMax.ChannelId);
            }
        }

        /// <summary>
        /// Checks if any min or max are dynamically configured
        /// </summary>
        public bool IsDynamic
        {
            get
            {
                return !manualMin.IsStatic() || !manualMax.IsStatic();
            }
        }

        /// <summary>
        /// Resets the two resetLastMinAndMax values forcefully
        /// </summary>
        private void ResetLastMinAndMax()
        {
            // Sets both to the value-axis defaults of -1 and 1, whatever the axis type.
            LastManualMin = -1.0; // default
            LastManualMax = 1.0;
        }

        /// <summary>
        /// Checks the LastManualMin and LastManualMax for consistency and adjust them if necessary.
        /// </summary>
        private void ValidateLastManualMinAndMax()
        {
            if (bDisableValidate)
                return;

            // The max is kept above the min because the range is used as a divisor; for example
            // min 5 and max 3 becomes max 6.
            if (LastManualMax < LastManualMin)
            {
                LastManualMax = LastManualMin + 1.0;
            }
            else if (LastManualMax == LastManualMin)
            {
                LastManualMax = LastManualMin + 1.0;
                // this is not really consistent, but this is used for division
                // if we put the same value we only get errors
            }

        }

        public void Dispose()
        {
            ResetLastMinAndMax();
            MinId = "";
            MaxId = "";
            RemoveChannelReferences();
        }

        private void RemoveChannelReferences()
        {
            List<string> removeRefs = new List<string>(2);
            if (iMin != null)
                removeRefs.Add(iMin.Id);
            if (iMax != null)
                removeRefs.Add(iMax.Id);

            if (removeRefs.Count > 0)
                graphManager.GetView().Provider.RemoveReferences(removeRefs.ToArray());

            iMin = null;
            iMax = null;
        }

        public double DefaultMin
        {
            get
            {
                // With a channel source, the fixed value is ignored and the axis type's default
                // applies.
                if (ManualMin.IsStatic())
                {
                    return ManualMin.DefaultValue;
                }
                else
                {
                    return GetDefaultMin();
                }
            }
        }

        public double DefaultMax
        {
            get
            {
                if (ManualMax.IsStatic())
                {
                    return ManualMax.DefaultValue;
                }
                else
                {
                    return GetDefaultMax();
                }
            }
        }

        public DynValueSettings ManualMin { get { return manualMin; } }
        public DynValueSettings ManualMax { get { return manualMax; } }

        /// <summary>
        /// Sets the manualMin either static or dynamically
        /// </summary>
        private void SetManualMin(DynValueSettings value)
        {
            if (value.IsStatic())
            {
                MinId = "";
                // A fixed value is copied; a channel value keeps the current settings object and
                // only changes its channel ID.
                manualMin = value.Clone();
                LastManualMin = value.DefaultValue;
            }
            else
            {
                MinId = value.ChannelId;
                // The channel value is not known until the next advance, so the default stands in
                // until then.
                LastManualMin = -1.0; // reset
            }
            ValidateLastManualMinAndMax();
        }

        /// <summary>
        /// Sets the manualMax either static or dynamically
        /// </summary>
        private void SetManualMax(DynValueSettings value)
        {
            if (value.IsStatic())
            {
                MaxId = "";
                manualMax = value.Clone();
                LastManualMax = value.DefaultValue;
            }
            else
            {
                MaxId = value.ChannelId;
                LastManualMax = 1.0; // reset
            }
            ValidateLastManualMinAndMax();
        }



        /// <summary>
        /// Could be called outside of scale settings window too to restore window states from history.
        /// </summary>
        public string MinId
        {
            get
            {
                return ManualMin.ChannelId;
            }
            set
            {
                ManualMin.ChannelId = value;
                // Outside manual mode the ID is stored but an empty ID is registered, so no
                // channel reference is held.
                UpdateChannelInfo(ref iMin, bManualScalingMode ? value : "");
            }
        }

        /// <summary>
        /// Could be called outside of scale settings window too to restore window states from history.
        /// </summary>
        public string MaxId
        {
            get
            {
                return ManualMax.ChannelId;
            }
            set
            {
                ManualMax.ChannelId = value;
                UpdateChannelInfo(ref iMax, bManualScalingMode ? value : "");
            }
        }

        private void UpdateChannelInfo(ref Client.Data.IChannelInfo2 info, string id)
        {
            Utility.DelayProvider provider = graphManager.GetView().Provider;
            if (info != null)
            {
                // The same ID keeps the existing reference, so references are not removed and
                // added again.
                if (info.Id == id)
                {
                    return; // no change
                }
                else
                {
                    provider.RemoveReferences(new string[] {info.Id});
                    info = null;
                }
            }

            Client.Data.IChannelInfo2[] arr;
            // If nothing is returned, the info stays null and advances leave the last value
            // unchanged.
            provider.AddReferencesEx(new string[] { id }, out arr);

            if (arr.Length > 0)
            {
                info = arr[0];
            }
        }


        /// <summary>
        /// Should be called when the provider.advance was evoked to retrieve the new LastManualMin and LastManualMax values
        /// </summary>
        /// <param name="advanceInfos"></param>
        public void Advance(Client.View.AdvanceInfo[] advanceInfos)
        {
            // Only channel sources are read; fixed values stay as set.
            if (iMin != null)
                LastManualMin = Advance(iMin, advanceInfos);
            if (iMax != null)
                LastManualMax = Advance(iMax, advanceInfos);
        }

        public void Advance(long x)
        {
            if (iMin != null)
                LastManualMin = Advance(iMin, x);
            if (iMax != null)
                LastManualMax = Advance(iMax, x);
        }


        public double Advance(Client.Data.IChannelInfo2 info, Client.View.AdvanceInfo[] advanceInfos)
        {
            if (info == null)
                return double.NaN;
            if (info.Data == null)
                return double.NaN;
            if (info.Channel == null)
                return double.NaN;
            // The advance array is indexed by the channel's provider ID.
            long xstart = advanceInfos[info.ProviderId].AdvanceTime;
            return Advance(info, xstart);
        }

        public double Advance(Client.Data.IChannelInfo2 info, long x)
        {
            if (info == null)
                return double.NaN;
            if (info.Data == null)
                return double.NaN;
            if (info.Channel == null)
                return double.NaN;

            // Reads one timebase-wide window starting at x and takes its current sample; any
            // missing piece returns NaN.
            Client.Data.TimeRange range = new Client.Data.TimeRange(x, x + info.Channel.Timebase);
            var it = info.Data.Read(ref range);
            if (it == null)
                return double.NaN;
            return it.CurrentFloat;
        }

    }

    public class AxisMinMaxBase : AxisMinMax
    {
        public AxisMinMaxBase(IAxisMinMaxInfo info, IGraphManager graphManager) : base(info, graphManager) { }

        public override double GetDefaultMin()
        {
            return 0.0;
        }

        public override double GetDefaultMax()
        {
            return 500.0;
        }

        /// <summary>
        /// Keys for the manual minimum and maximum of the base axis.
        /// </summary>
        public static string ManualMinId = "manualMinBase";
        public static string ManualMaxId = "manualMaxBase";
    }

    public class AxisMinMaxValue : AxisMinMax
    {
        public IAxisMinMaxInfoValue Info => info as IAxisMinMaxInfoValue;
        public AxisMinMaxValue(IAxisMinMaxInfoValue info, IGraphManager graphManager) : base(info, graphManager) { }

        public override double GetDefaultMin()
        {
            return -1.0;
        }

        public override double GetDefaultMax()
        {
            return 1.0;
        }

        /// <summary>
        /// execute manual scale manually
        /// </summary>
        /// <returns></returns>
        public bool ManualScale()
        {
            return ManualScale(LastManualMin, LastManualMax);
        }

        public bool ManualScale(double min, double max)
        {
            // A scale that is not manual, an unchanged range, or a NaN or infinite bound is
            // rejected before the scale is touched.
            if (!CanManualScale(min, max))
                return false;
            if (Utility.DoubleEx.IsNaNOrInfinity(min) || Utility.DoubleEx.IsNaNOrInfinity(max))
                return false;
            ScaleDouble scale = Info.CurrentScale;
            double old1 = scale.Min;
            double old2 = scale.Max;
            scale.SetRange(min, max);
            // The result is compared after SetRange because the scale may adjust the range it is
            // given.
            return old1 != scale.Min || old2 != scale.Max;
        }

        public bool CanManualScale(double min, double max)
        {
            if (!info.IsManualScale)
                return false;

            return min != Info.CurrentScale.Min || max != Info.CurrentScale.Max;
        }
        public bool CanManualScale()
        {
            return CanManualScale(LastManualMin, LastManualMax);
        }
    }
}
