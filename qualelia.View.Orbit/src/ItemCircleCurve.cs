using cytaRio.Shared;
using cytaRio.Shared.Inspectra;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace qualelia.View.Orbit
{
	class ItemCircleCurve : ItemCurve
	{
		
		public ItemCircleCurve(Manager manager, CurveSettings settings, bool createChannels)
			: base(manager, settings, createChannels)
		{
			this.painter = CirclePainter.Create(manager, this);
		}

		protected override void InitOrbit()
		{
			this.clientInfo = new CircleClientInfo();
		}
		
		public CircleClientInfo CircleClientInfo => this.clientInfo as CircleClientInfo;


		public override string Unit => this.CircleClientInfo?.CycleInfo?.InputUnit ?? string.Empty;

		
		public override ProfileBaseType ProfileType => this.CircleClientInfo?.CycleInfo?.ProfileType ?? ProfileBaseType.Unknown;


		public override Bitmap Bitmap => this.ProfileType == ProfileBaseType.Teach
					? qualelia.View.Utility.Properties.Resources.cycle_teach_wave_16
					: qualelia.View.Utility.Properties.Resources.cycle_expert_wave_16;

		public SpecificCircleSettings SpecificCircleSettings => this.settings.SpecificSettings as SpecificCircleSettings;


		public const double AngleOffsetYAxis = Math.PI / 2;
		protected override void ApplySettingsHelp()
        {
            
        }

        public override void AdvanceTimeOffline(InspectraRepetitiveResult result)
        {
            if (!this.manager.View.OfflineHost)
                return;

			base.AdvanceTimeOffline(result);

			if (result != null)
				this.previousX = result.X;
        }


		#region Methods to get Scaled Value for Angular Components


		public double GetScaleValue(double angle_fromYAxis)
		{
			// Check angle bounds
			if (angle_fromYAxis < 0)
			{
				// An angle down to -2π becomes 0..2π here; the second check adds another turn so
				// angles down to -4π also land in range.
				angle_fromYAxis += Math.PI * 2;
			}
			if (angle_fromYAxis < 0)
			{
				angle_fromYAxis += Math.PI * 2;
			}

			CurveData data = this.GetMostRecentCurveData();
			if ((data?.CycleResult == null))
			{
				return 0;
			}

			double[] tmpdata = this.GetCycleData(data);
			if (tmpdata.Length == 0)
			{
				return 0;
			}

			// Convert angle to element of cycle
			double attrpos = angle_fromYAxis * tmpdata.Length / (Math.PI * 2);

			// Define element indices around the calculated attribute position (it is not necessarily integer)
			int minpos = (int)Math.Floor(attrpos);
			int maxpos = (int)Math.Ceiling(attrpos);

			// Bounds check
			minpos = Math.Min(Math.Max(0, minpos), tmpdata.Length - 1);
			// The clamp keeps both indices inside the array; an angle of exactly 2π would
			// otherwise index one past the end.
			maxpos = Math.Min(Math.Max(0, maxpos), tmpdata.Length - 1);

			// Calculate linear interpolated value
			double interpolPos = Math.Min(1, Math.Max(0, attrpos - minpos));

			// Linear blend of the two neighbours, e.g. position 90.25 gives 0.75*data[90] +
			// 0.25*data[91]; when both indices are equal the stored value comes back unchanged.
			return tmpdata[minpos] * (1 - interpolPos) + tmpdata[maxpos] * interpolPos;
		}


		/// <summary>
		/// Calculates the angle which corresponds the next or previous value inidcated by parameters
		/// </summary>
		/// <param name="bNext">if true, it calculates the angle for the next position value else previous one</param>
		/// <param name="angle_fromYAxis">current angle</param>
		/// <param name="count">next/previous distance</param>
		/// <returns>calculated angle</returns>
		public double GetNextOrPreviousValueAngle(bool bNext, double angle_fromYAxis, int count)
		{
			// A zero or negative step count returns angle 0 instead of moving the cursor.
			if (count <= 0)
				return 0;

			// Check angle bounds
			if (angle_fromYAxis < 0)
			{
				angle_fromYAxis += 2 * Math.PI;
			}

			CurveData data = this.GetMostRecentCurveData();
			if (data?.CycleResult == null)
			{
				return 0;
			}

			double[] tmpdata = this.GetCycleData(data);
			if (tmpdata.Length == 0)
			{
				return 0;
			}

			// convert angle to element of cycle
			double attrpos = angle_fromYAxis * tmpdata.Length / (Math.PI * 2);

			// Floor for next and ceiling for previous, so a cursor between two elements moves to
			// the nearer element in that direction first, and a cursor on an element moves on by count.
			int nextpos = bNext ? (int)Math.Floor(attrpos) + count : (int)Math.Ceiling(attrpos) - count;

			// Wraps the index around the cycle, so stepping back from element 0 reaches the last
			// element.
			while (nextpos < 0)
			{
				nextpos += tmpdata.Length;
			}

			while (nextpos > tmpdata.Length - 1)
			{
				nextpos -= tmpdata.Length;
			}

			// Converts the index back to an angle, e.g. index 90 of 360 gives π/2.
			return nextpos * Math.PI * 2 / tmpdata.Length;
		}


		/// <summary>
		/// Calculates element number of a cycle which corresponds to the angle coordinate indicated by parameter
		/// </summary>
		/// <param name="angle_fromYAxis">angle</param>
		/// <returns>calculated grid point</returns>
		public double GetXValue(double angle_fromYAxis)
		{
			// Check angle bounds
			if (angle_fromYAxis < 0)
			{
				angle_fromYAxis += 2 * Math.PI;
			}
			if (angle_fromYAxis < 0)
			{
				angle_fromYAxis += 2 * Math.PI;
			}

			CurveData data = this.GetMostRecentCurveData();
			if (data?.CycleResult == null)
				return 0;

			double[] tmpdata = this.GetCycleData(data);
			if (tmpdata.Length == 0)
				return 0;

			// Returns a fractional element position, not a rounded index; the same scaling as in
			// GetScaleValue.
			return angle_fromYAxis * tmpdata.Length / (Math.PI * 2);
		}


		#endregion

		public override bool UpdateClientInfoAndChannels()
		{
			bool ret = base.UpdateClientInfoAndChannels();

			if (!(this.clientInfo is CircleClientInfo clientInfo))
				return ret;
			CycleCalculationInformation cycleInfo = clientInfo.CycleInfo;
			if (cycleInfo == null)
				return ret;

			SpecificCircleSettings spSettings = this.settings.SpecificSettings as SpecificCircleSettings;
			if (spSettings == null)
				return ret;


			// With the difference function enabled on teach data, the band function is forced to
			// the monitored function, and the chosen-function check below is skipped.
			if (spSettings.BandFunctionDifferenceConfig.Enable)
			{
				// for teach cycles with difference act - set the function to the monitoring mode.
				if (cycleInfo.CalculationProperties is ITeachProperties teachProp)
				{
					InspectraAnalogSignalFunction monitoredFunction = MonitoringModeToAnalogFunction.GetMonitoredAnalogFunction(teachProp.MonitoringMode, cycleInfo.ProfileType);
					if (monitoredFunction != spSettings.BandCurveFunction)
					{
						spSettings.BandCurveFunction = monitoredFunction;
						// Returning true reports that the settings changed.
						return true;
					}
					return ret;
				}

			}

			List<InspectraAnalogSignalFunction> usedFunctions = cycleInfo.CalculationProperties.BandFunctions.ChosenFunctions;
			if (cycleInfo.CalculationProperties is ITeachProperties teachProperties)
			{
				// Puts the monitored function at index 0, so it is the fallback when neither the
				// current nor the registry function is available.
				usedFunctions.Insert(0, MonitoringModeToAnalogFunction.GetMonitoredAnalogFunction(teachProperties.MonitoringMode, cycleInfo.ProfileType)); // add monitored function
			}
			// A band function the cycle no longer offers is replaced: first the registry value,
			// then the first available function, and finally the registry value even when it is
			// not in the list.
			if (!usedFunctions.Contains(spSettings.BandCurveFunction))
			{
				// try to restore the function from registry
				InspectraAnalogSignalFunction funcRegistry = spSettings.GetBandCurveFunctionFromRegistry();
				if (usedFunctions.Contains(funcRegistry))
				{
					spSettings.BandCurveFunction = funcRegistry;
				}
				else if (usedFunctions.Count > 0)
				{
					spSettings.BandCurveFunction = usedFunctions[0];
				}
				else
				{
					spSettings.BandCurveFunction = funcRegistry;
				}
				return true;
			}

			return ret;
		}

		/// <summary>
		/// Calculates minimum and maximum of received signal data
		/// </summary>
		/// <param name="l">list of data</param>
		/// <param name="vMin">minimum</param>
		/// <param name="vMax">maximum</param>
		protected override void GetVisibleExtremes( List<CurveData> l, out double vMin, out double vMax)
		{
			// With no usable data the extremes stay at +∞ and -∞, which callers have to handle.
			vMin = double.PositiveInfinity;
			vMax = double.NegativeInfinity;
			foreach (CurveData data in l)
			{
				if (data.CycleResult == null)
					continue;
				double[] dd = this.GetCycleData(data);
				if (dd == null)
					continue;

				for (int i = 0; i < dd.Length; i++)
				{
					vMin = Math.Min(vMin, dd[i]);
					vMax = Math.Max(vMax, dd[i]);
				}
			}
		}

		internal double[] GetCycleData(CurveData cd)
		{
			if (!(this.settings.SpecificSettings is SpecificCircleSettings spSettings))
				return Array.Empty<double>();

			if (!(this.clientInfo is CircleClientInfo clientInfo))
				return Array.Empty<double>();

			CycleCalculationInformation cycleInfo = clientInfo.CycleInfo;
			if (cycleInfo == null)
				return Array.Empty<double>();

			// Go is the default for non-teach cycles so that analog signals are not affected.
			InspectraTeachReferenceForLimits teachRef = InspectraTeachReferenceForLimits.Go; //must not be NoGo to make no difference for analog signals
			if (cycleInfo is ITeachCalculationInformation teachInfo)
				teachRef = teachInfo.ReferenceForLimits;


			return cd.GetCycleData(spSettings.DisplayBands, spSettings.BandCurveFunction, spSettings.BandFunctionDifferenceConfig, cycleInfo.EventMode, teachRef);
		}

		internal List<int> GetEventNumbersForShowingLimitCurves(InspectraAnalogSignalFunction bandFunction)
		{
			// we only show the raw limits in images - so only if the mode is raw 
			List<int> eventNumbers = new List<int>();


			if (!(this.clientInfo is CircleClientInfo clientInfo))
				return eventNumbers;

			if (clientInfo.CycleInfo == null)
				return eventNumbers;

			if (!(clientInfo.CycleInfo.CalculationProperties is ITeachProperties teachProp))
				return eventNumbers;

			bool bAlert = false;
			// With bands shown, limits appear only when the displayed band function is the
			// monitored one; otherwise only for the raw and filter monitoring modes.
			if (this.SpecificCircleSettings.DisplayBands)
			{
				if (MonitoringModeToAnalogFunction.GetMonitoredAnalogFunction(teachProp.MonitoringMode, ProfileBaseType.Teach) == bandFunction)
					bAlert = true;
			}
			else
			{
				if (teachProp.MonitoringMode == InspectraTeachMonitoringMode.Raw
					|| teachProp.MonitoringMode == InspectraTeachMonitoringMode.FilterReference
					|| teachProp.MonitoringMode == InspectraTeachMonitoringMode.Filter
					|| teachProp.MonitoringMode == InspectraTeachMonitoringMode.FilterUnit2)
				{
					bAlert = true;
				}

			}
			if (bAlert)
			{
				// The event numbers depend on the event mode: occurrence numbers when events are
				// off, event numbers otherwise. High is always added before low.
				if (clientInfo.CycleInfo.EventMode == InspectraEventMode.EventOff)
				{
					int high = TeachEventNumbers.GetInstance(true).GetEventNumber(InspectraEventMode.EventOff, teachProp.MonitoringMode, BandEventType.RAW_HighOccurence);
					int low = TeachEventNumbers.GetInstance(true).GetEventNumber(InspectraEventMode.EventOff, teachProp.MonitoringMode, BandEventType.RAW_LowOccurence);
					eventNumbers.AddRange(new int[] { high, low });
				}
				else
				{
					int high = TeachEventNumbers.GetInstance(true).GetEventNumber(InspectraEventMode.Event, teachProp.MonitoringMode, BandEventType.RAW_HighEvent);
					int low = TeachEventNumbers.GetInstance(true).GetEventNumber(InspectraEventMode.Event, teachProp.MonitoringMode, BandEventType.RAW_LowEvent);
					eventNumbers.AddRange(new int[] { high, low });
				}
			}

			return eventNumbers;
		}
	}

}
