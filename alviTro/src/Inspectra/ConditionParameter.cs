/*
 * Holds the settings of one condition input: its index and name, a min/max value range split into
 * zones, a tolerance, lower and upper zone flags, and an optional list of custom zone borders.
 * With custom borders on, the list drives zone count and range: UpdateCustomZoneBorders sorts and
 * bounds it, then derives nrZones, min and max from it, while NrZones trims or pads it to
 * nrZones+1 entries. Clone and EqualsNotOverride cover every field, the border list included.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using qualelia.Definitions;
using qualelia.Utility;
using cytaRio.Shared.Properties;

namespace cytaRio.Shared.Inspectra
{
	#region Condition parameter

	[Serializable, Obfuscation]
	public class ConditionParameter
	{
		public ConditionParameter()
		{
			min = MinDefault;
			max = MaxDefault;
		}

		#region Properties

		public bool ValidMinMaxValues
		{
			// Equal bounds count as invalid; max must be strictly greater than min.
			get { return max > min; }
		}

		public bool ValidCustomValues
		{
			get
			{
				// With custom borders off the list is ignored and always valid.
				if (!EnableCustomZoneBorders)
					return true;

				// Borders must rise strictly; an empty or one-entry list passes, and {0, 2, 2}
				// fails.
				for (int i = 1; i < customZoneBorders.Count; ++i)
				{
					if (customZoneBorders[i] <= customZoneBorders[i - 1])
						return false;
				}

				return true;
			}
		}

		public int InputIndex
		{
			get { return inputIndex; }
			set { inputIndex = value; }
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public double Min
		{
			get { return min; }
			set { min = value; }
		}

		public double Max
		{
			get { return max; }
			set { max = value; }
		}

		public int NrZones
		{
			get { return nrZones; }
			set
			{
				nrZones = value;
				// Padding appends 0.0 without sorting or touching min and max, so going from {0,
				// 1, 5} to three zones gives {0, 1, 5, 0}, which ValidCustomValues reports as
				// invalid.
				if (EnableCustomZoneBorders)
				{
					while (customZoneBorders.Count > nrZones + 1) customZoneBorders.RemoveAt(customZoneBorders.Count - 1);
					while (customZoneBorders.Count < nrZones + 1) customZoneBorders.Add(0.0);
				}
			}
		}

		public double Tolerance
		{
			get { return tolerance; }
			set { tolerance = value; }
		}

		public string ZonesString
		{
			get { return bEnableCustomZoneBorders ? Resources.Custom : Resources.Equidistant; }
		}

		#endregion

		#region Fields

		private int inputIndex = -1;
		private string name = "";
		public const double MinDefault = 0.0;
		private double min;
		public const double MaxDefault = 10.0;
		private double max;
        public const int NrZonesDefault = 10;
        public const int NrZonesMinimum = 2;
        public const int NrZonesMaximum = 99;
		private int nrZones = NrZonesDefault;
		
		private double tolerance;
        public const double ToleranceMinimum = 0.0;
        public const double ToleranceMaximum = 99.0;
        public const double ToleranceDefault = 0.0;
        
		private bool bEnableLowerZone;
		public bool EnableLowerZone
		{
			get { return bEnableLowerZone; }
			set { bEnableLowerZone = value; }
		}
		
		private bool bEnableUpperZone;
		public bool EnableUpperZone
		{
			get { return bEnableUpperZone; }
			set { bEnableUpperZone = value; }
		}
        
        private bool bEnableCustomZoneBorders;
        public void UpdateForEditor(IReadOnlyList<double> customZoneBorders, bool bEnableCustomZoneBorders)
        {
            // the updating of the borders themselve happens in property NrZones
            this.customZoneBorders.Clear();
            // Copied as given, with no sorting, bounding, or change to nrZones, min or max.
            this.customZoneBorders.AddRange(customZoneBorders);
            this.bEnableCustomZoneBorders = bEnableCustomZoneBorders;
        }

        /// <summary>
        /// the normal way to update the borders manually
        /// takes in nrZones+1 values
        /// automatically sorts the inputted values
        /// takes the smallest value as min
        /// takes the highest value as max
        /// </summary>
        /// <param name="customZoneBorders"></param>
        public void UpdateCustomZoneBorders(IReadOnlyList<double> customZoneBorders)
        {
            UpdateCustomZoneBorders(customZoneBorders, this.bEnableCustomZoneBorders);
        }

        private void UpdateCustomZoneBorders(IReadOnlyList<double> customZoneBorders, bool bEnableCustomZoneBorders)
        {
            // A copy is needed because callers may pass this.customZoneBorders itself, which is
            // cleared below before refilling.
            var zoneBorders = new List<double>(customZoneBorders);
            // After sorting, the list is cut to at most NrZonesMaximum+1 (100) entries, dropping
            // the largest, and padded to at least NrZonesMinimum+1 (3).
            zoneBorders.Sort();
            while (zoneBorders.Count > NrZonesMaximum + 1) zoneBorders.RemoveAt(zoneBorders.Count - 1);
            while (zoneBorders.Count < NrZonesMinimum + 1) zoneBorders.Add(0.0);
            // Sorting again puts the zero padding in place: {5, 1} sorts to {1, 5}, pads to {1, 5,
            // 0} and resorts to {0, 1, 5}, giving 2 zones, min 0 and max 5.
            zoneBorders.Sort();
            this.customZoneBorders.Clear();
            this.customZoneBorders.AddRange(zoneBorders);
            this.bEnableCustomZoneBorders = bEnableCustomZoneBorders;
            // With custom borders off the bounded list is stored, but zone count and range stay as
            // they were.
            if (bEnableCustomZoneBorders)
            {
                nrZones = this.customZoneBorders.Count - 1;
                min = this.customZoneBorders[0];
                max = this.customZoneBorders[0];
                foreach(var bd in this.customZoneBorders)
                {
                    min = Math.Min(bd, min);
                    max = Math.Max(bd, max);
                }
            }
        }

		public bool EnableCustomZoneBorders
		{
            get => bEnableCustomZoneBorders;
            set
            {
                if (bEnableCustomZoneBorders == value)
                    return;
                bEnableCustomZoneBorders = value;
                // Turning the option on reapplies the stored list so nrZones, min and max follow
                // it; turning it off still sorts and bounds the list.
                UpdateCustomZoneBorders(customZoneBorders, value);
            }
        }

        readonly List<double> customZoneBorders = new List<double>();
        public IReadOnlyList<double> CustomZoneBorders => customZoneBorders;
		
		#endregion

		#region Methods

        public ConditionParameter Clone()
		{
			// Fields are set directly, bypassing the NrZones setter, so the copy matches exactly;
			// the borders go into the clone's own list, so later edits do not reach the original.
			var p = new ConditionParameter()
			{
				inputIndex = this.inputIndex,
				name = this.name,
				min = this.min,
				max = this.max,
				nrZones = this.nrZones,
				tolerance = this.tolerance,
				bEnableLowerZone = this.bEnableLowerZone,
				bEnableUpperZone = this.bEnableUpperZone,
                bEnableCustomZoneBorders = this.bEnableCustomZoneBorders,
            };
            p.customZoneBorders.Clear();
            p.customZoneBorders.AddRange(customZoneBorders);
            return p;
		}

		public bool EqualsNotOverride(ConditionParameter p)
		{
			if (inputIndex != p.inputIndex)
				return false;
			if (name != p.name)
				return false;
			// Doubles are compared exactly, so values that differ only by rounding count as
			// different.
			if (min != p.min)
				return false;
			if (max != p.max)
				return false;
			if (nrZones != p.nrZones)
				return false;
			if (tolerance != p.tolerance)
				return false;
			if (bEnableLowerZone != p.bEnableLowerZone)
				return false;
			if (bEnableUpperZone != p.bEnableUpperZone)
				return false;
            if (bEnableCustomZoneBorders != p.bEnableCustomZoneBorders)
                return false;
            if (customZoneBorders.Count != p.customZoneBorders.Count)
                return false;
            for (int i = 0; i < customZoneBorders.Count; ++i)
            {
                if (customZoneBorders[i] != p.customZoneBorders[i])
                    return false;
            }
            return true;
		}
		#endregion
	}
	#endregion
}
