/*
 * Plain settings containers that slave graph managers pass around. The base type carries the curve
 * ids, the per-curve slave settings and the value-axis settings, and each slave kind derives its
 * own type; the time kind adds flags for showing statistics.
 */
using System;
using System.Collections.Generic;
using qualelia.Logging;

namespace qualelia.View.FFT
{
	public class SlaveAcSettings
	{
		/// <summary>
		/// Both lists are created empty by the constructor; slaveAxisValueSettings stays null until
		/// it is assigned.
		/// </summary>
		public List<Guid> curveIds;
		public List<SlaveCurveSettings> slaveCurveSettingsList;
		public AxisValueSettings slaveAxisValueSettings;
		
		public SlaveAcSettings()
		{
			slaveCurveSettingsList = new List<SlaveCurveSettings>();
			curveIds = new List<Guid>();
		}
	}

	public class TimeSlaveAcSettings : SlaveAcSettings
	{
		public bool showCrest;
		public bool showAverage;
		public bool showMin;
		public bool showMax;
		public bool showRMS;
		
		public TimeSlaveAcSettings()
		{
			showCrest = false;
			showAverage = false;
			showMin = false;
			showMax = false;
			showRMS = false;
		}
	}

	public class SpectrumSlaveAcSettings : SlaveAcSettings
	{
		public bool ShowEventsOnDynamicAutoscale;
		public SpectrumSlaveAcSettings()
			: base()
		{
		}
	}

	public class SliceSlaveAcSettings : SlaveAcSettings
	{
		public SliceSlaveAcSettings() : base()
		{}
	}

	public class ScatterSlaveAcSettings : SlaveAcSettings
	{
		public ScatterSlaveAcSettings() : base()
		{}
	}
}
