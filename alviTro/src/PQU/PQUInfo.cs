/*
 * Describes the modules of one device as a tree with a device node at the root, grid nodes below
 * it and calculation nodes below those. Each node's constructor adds it to its parent's child
 * list, and each function info adds itself to its calculation node's list when it is created, so
 * building objects top-down builds the whole tree. Lookups by module number, signal group and
 * function kind walk the children depth-first, and calculation nodes answer from their function
 * lists. Function infos map harmonic orders and phasor values to signal numbers, with -1 meaning
 * no signal. PQUGridUtility gives the input lists and counts that each grid type studies.
 */
using System.Collections.Generic;

namespace cytaRio.Shared.PQU
{
    /// <summary>
    /// Summary description for GridMetadata.
    /// </summary>
    [global::System.Serializable]
    public abstract class GridMetadata
	{
		/// <summary>
		/// Module number and display name shared by all grid metadata.
		/// </summary>
		public int ModuleNr;
		public string Name;

		protected GridMetadata(int moduleNr, string name)
		{
			ModuleNr = moduleNr;
			Name = name;
		}
	}

	/// <summary>
	/// Summary description for PQUGridMetadata.
	/// </summary>
	[global::System.Serializable]
	public class PQUGridMetadata : GridMetadata
	{
		/// <summary>
		/// Module number of the device that owns this grid.
		/// </summary>
		public int DeviceModuleNr;
		public PQUGridType GridType;

		public PQUGridMetadata(int modNr, string name, int deviceModNr, PQUGridType gridType) : base(modNr, name)
		{
			DeviceModuleNr = deviceModNr;
			GridType = gridType;
		}
	}

	public static class PQUGridUtility
	{
		/// <summary>
		/// Counts neutral inputs, so a StarWithNPE grid with both kinds gives 4 + 4 = 8.
		/// </summary>
		public static int GetNbStudiedSignals(PQUGridType gridType, bool bIncludeVoltages, bool bIncludeCurrents)
		{
			var nbStudiedVoltages = bIncludeVoltages ? GetNbStudiedVoltages(gridType, false) : 0;
			var nbStudiedCurrents = bIncludeCurrents ? GetNbStudiedCurrents(gridType, false) : 0;
			return nbStudiedVoltages + nbStudiedCurrents;
		}

		public static int GetNbStudiedSignals(PQUGridType gridType, bool bIncludeVoltages, bool bIncludeCurrents,
			bool bExcludeAllNeutralInputs)
		{
			var nbStudiedVoltages = bIncludeVoltages ? GetNbStudiedVoltages(gridType, bExcludeAllNeutralInputs) : 0;
			var nbStudiedCurrents = bIncludeCurrents ? GetNbStudiedCurrents(gridType, bExcludeAllNeutralInputs) : 0;
			return nbStudiedVoltages + nbStudiedCurrents;
		}

		/// <summary>
		/// Voltages and currents share one per-grid count, so this and GetNbStudiedCurrents always
		/// agree.
		/// </summary>
		public static int GetNbStudiedVoltages(PQUGridType gridType, bool bExcludeAllNeutralInputs)
		{
			return GetNbStudiesThings(gridType, bExcludeAllNeutralInputs);
		}

		public static int GetNbStudiedCurrents(PQUGridType gridType, bool bExcludeAllNeutralInputs)
		{
			return GetNbStudiesThings(gridType, bExcludeAllNeutralInputs);
		}

		public static int GetNbStudiesThings(PQUGridType gridType)
		{
			return GetNbStudiesThings(gridType, false);
		}

		/// <summary>
		/// Any grid type not listed falls back to one signal, like a single-phase grid.
		/// </summary>
		public static int GetNbStudiesThings(PQUGridType gridType, bool bExcludeAllNeutralInputs)
		{
			switch (gridType)
			{
				case PQUGridType.SinglePhase:
					return 1;
				case PQUGridType.StarWithNPE:
					return bExcludeAllNeutralInputs ? 3 : 4;
				case PQUGridType.GridWithoutNPE:
					return 3;
				default:
					return 1;
			}
		}

		public static PQUInput[] GetPQUInputArrayOfStudiedSignals(
			PQUGridType gridType,
			bool bIncludeVoltages,
			bool bIncludeCurrents
		)
		{
			return GetPQUInputArrayOfStudiedSignals(gridType, bIncludeVoltages, bIncludeCurrents, false, false, false);
		}

		/// <summary>
		/// The array length comes from GetNbStudiedSignals plus one slot for each optional extra.
		/// Voltages come first, then currents, then the grid entry, then the voltage and current
		/// group entries. For example, StarWithNPE with everything included and no neutral
		/// exclusion needs 8 + 1 + 1 + 1 = 11 slots.
		/// </summary>
		public static PQUInput[] GetPQUInputArrayOfStudiedSignals(
			PQUGridType gridType,
			bool bIncludeVoltages,
			bool bIncludeCurrents,
			bool bExcludeAllNeutralInputs,
			bool bAddGrid,
			bool bAddGroups
		)
		{
			var nbStudiedSignals = GetNbStudiedSignals(gridType, bIncludeVoltages, bIncludeCurrents, bExcludeAllNeutralInputs);

			// A group entry is added only for a signal kind that is itself included.
			bool bHasVoltages = bAddGroups && bIncludeVoltages;
			bool bHasCurrents = bAddGroups && bIncludeCurrents;

			var arr = new PQUInput[nbStudiedSignals + (bAddGrid ? 1 : 0) + (bHasVoltages ? 1 : 0) + (bHasCurrents ? 1 : 0)];
			int i = 0;
			// Multi-phase grids list three phases; only StarWithNPE adds a neutral, which is also
			// the only case where the count in GetNbStudiesThings changes.
			if (gridType != PQUGridType.SinglePhase)
			{
				if (bIncludeVoltages)
				{
					if (gridType == PQUGridType.StarWithNPE)
					{
						arr[i++] = PQUInput.PhaseVoltage1;
						arr[i++] = PQUInput.PhaseVoltage2;
						arr[i++] = PQUInput.PhaseVoltage3;
						if (!bExcludeAllNeutralInputs)
							arr[i++] = PQUInput.PhaseVoltageN;
					}
					else
					{
						arr[i++] = PQUInput.LineVoltage12;
						arr[i++] = PQUInput.LineVoltage23;
						arr[i++] = PQUInput.LineVoltage31;
					}
				}
				if (bIncludeCurrents)
				{
					arr[i++] = PQUInput.PhaseCurrent1;
					arr[i++] = PQUInput.PhaseCurrent2;
					arr[i++] = PQUInput.PhaseCurrent3;
					if (gridType == PQUGridType.StarWithNPE && !bExcludeAllNeutralInputs)
						arr[i++] = PQUInput.PhaseCurrentN;
				}
			}
			else
			{
				if (bIncludeVoltages)
					arr[i++] = PQUInput.PhaseVoltage1;
				if (bIncludeCurrents)
					arr[i++] = PQUInput.PhaseCurrent1;
			}

			if (bAddGrid)
				arr[i++] = PQUInput.AllInputsFromGrid;
			if (bHasVoltages)
				arr[i++] = PQUInput.Voltages;
			// The current group is always the last slot, so the index is not advanced.
			if (bHasCurrents)
				arr[i] = PQUInput.Currents;

			return arr;
		}

		public static PQUInput[] GetPQUInputArrayOfPowerSignals(PQUGridType gridType, bool bIncludeVoltages, bool bIncludeCurrents, bool bAllowGrid)
		{
			// Power needs both voltage and current, so without either the result is an empty
			// array.
			if (!bIncludeVoltages || !bIncludeCurrents)
				return new PQUInput[] { };

			if (gridType == PQUGridType.SinglePhase)
			{
				// The grid-wide power entry, when allowed, comes before the per-phase entries.
				return bAllowGrid
					? new PQUInput[] { PQUInput.AllPowersFromGrid, PQUInput.PhasePower1 }
					: new PQUInput[] { PQUInput.PhasePower1 };
			}

			return bAllowGrid
				? new PQUInput[] { PQUInput.AllPowersFromGrid, PQUInput.PhasePower1, PQUInput.PhasePower2, PQUInput.PhasePower3 }
				: new PQUInput[] { PQUInput.PhasePower1, PQUInput.PhasePower2, PQUInput.PhasePower3 };
		}

		public static PQUInput[] GetPQUInputArrayOfCalculatedSignals(PQUGridType gridType, bool bIncludeVoltages, bool bIncludeCurrents, bool bIncludePowers)
		{
			// Only grid types other than SinglePhase and GridWithoutNPE yield calculated signals,
			// namely the three line voltages, and only when voltages are included.
			// GetNbCalculatedSignals gives the same count of 3 for these cases.
			if (gridType == PQUGridType.SinglePhase || gridType == PQUGridType.GridWithoutNPE || !bIncludeVoltages)
				return new PQUInput[] {};
			return new[] {PQUInput.LineVoltage12, PQUInput.LineVoltage23, PQUInput.LineVoltage31};
		}

		public static int GetNbPowerSignals(PQUGridType gridType, bool bIncludeVoltages, bool bIncludeCurrents)
		{
			if (!bIncludeVoltages || !bIncludeCurrents)
				return 0;
			// Single phase gives 1 power signal; any other grid type gives 4.
			return gridType == PQUGridType.SinglePhase ? 1 : 4;
		}

		public static int GetNbCalculatedSignals(PQUGridType gridType, bool bIncludeVoltages, bool bIncludeCurrents)
		{
			if (gridType == PQUGridType.SinglePhase || gridType == PQUGridType.GridWithoutNPE)
				return 0;

			var result = 0;
			result += bIncludeVoltages ? 3 : 0;

			return result;
		}

		public static PQUUnit GetPQUUnit(PQUUnitSetting pquUnitSetting, PQUPowerType pquPowerType)
		{
			// Packs the unit setting into the tens and the power type into the units of the
			// PQUUnit value; underlying values 2 and 3 give 23.
			return (PQUUnit) ((int) pquUnitSetting*10 + (int) pquPowerType);
		}

	}
	/// <summary>
	/// Summary description for PQUInfo.
	/// </summary>
	[global::System.Serializable]
	public abstract class PQUInfo
	{
		/// <summary>
		/// Module name and number; GetInfo searches the tree by this number.
		/// </summary>
		public string Name;
		public int ModuleNr;

		/// <summary>
		/// Null only for the root. Children are never removed, so the tree only grows.
		/// </summary>
		protected PQUInfo parent;
		protected List<PQUInfo> children;

		protected PQUInfo(PQUInfo parent, string name, int moduleNr)
		{
			// The child list must exist before any child can register, and registration happens in
			// the child's own constructor.
			children = new List<PQUInfo>();

			if (parent != null)
				parent.AddChild(this);

			this.parent = parent;

			Name = name;
			ModuleNr = moduleNr;
		}

		/// <summary>
		/// Walks up the parent chain to the nearest PQUDeviceInfo, counting this node itself. It is
		/// null if the root is not a device.
		/// </summary>
		public PQUDeviceInfo DeviceInfo => this is PQUDeviceInfo ? this as PQUDeviceInfo : parent?.DeviceInfo;

        public abstract PQUGridInfo GetGridInfo();

		private void AddChild(PQUInfo softInfo)
		{
			children.Add(softInfo);
		}

		/// <summary>
		/// Depth-first search that checks this node before its children, in the order they were
		/// added. The first match wins, so with duplicate module numbers the one met first is
		/// returned; null means no match.
		/// </summary>
		public PQUInfo GetInfo(int moduleNr)
		{
			if (moduleNr == ModuleNr)
				return this;

			foreach (var childInfo in children)
			{
				var resultInfo = childInfo.GetInfo(moduleNr);
				if (resultInfo != null)
					return resultInfo;
			}

			return null;
		}

		/// <summary>
		/// The base version never matches itself and only asks its children in order. Any match
		/// must therefore come from an override lower in the tree.
		/// </summary>
		public virtual PQUInfo GetInfo(PQUStandard pquStandard, PQUStandardSignalGroup pquStandardGroup)
		{
			foreach (var childInfo in children)
			{
				var resultInfo = childInfo.GetInfo(pquStandard, pquStandardGroup);
				if (resultInfo != null)
					return resultInfo;
			}

			return null;
		}

		/// <summary>
		/// Concatenates the results of all children in child order. PQUCalcInfo overrides this to
		/// answer from its function list, so results come from calculation nodes.
		/// </summary>
		public virtual List<PQUFunctionHarmonicInfo> GetHarmonicInfos(PQUInput input)
		{
			var result = new List<PQUFunctionHarmonicInfo>();

			foreach (var childInfo in children)
				result.AddRange(childInfo.GetHarmonicInfos(input));

			return result;
		}

		public virtual List<PQUFunctionPhasorInfo> GetPhasorInfos()
		{
			var result = new List<PQUFunctionPhasorInfo>();

			foreach (var childInfo in children)
				result.AddRange(childInfo.GetPhasorInfos());

			return result;
		}

        public virtual List<PQUFunctionPowerInfo> GetPowerInfos()
        {
            var result = new List<PQUFunctionPowerInfo>();

            foreach (var childInfo in children)
                result.AddRange(childInfo.GetPowerInfos());

            return result;
        }

        public virtual List<PQUFunctionSymmetryInfo> GetSymmetryInfos()
        {
            var result = new List<PQUFunctionSymmetryInfo>();

            foreach (var childInfo in children)
                result.AddRange(childInfo.GetSymmetryInfos());

            return result;
        }

        /// <summary>
        /// Folds the module numbers pairwise into their nearest shared node. Numbers that are not
        /// found in this subtree are skipped. The result is null for an empty list, when no number
        /// is found, or when two nodes share no ancestor.
        /// </summary>
        public PQUInfo GetCommonAncesterInfo(List<int> moduleNrs)
		{
			PQUInfo info = null;
			// With only one number found, that node itself is returned.
			for (int i = 0; i < moduleNrs.Count; i++)
			{
				var moduleNr = moduleNrs[i];
				var newInfo = GetInfo(moduleNr);
				if (newInfo != null)
				{
					if (info == null)
						info = newInfo;
					else
						info = GetCommonAncesterHelp(info, newInfo);

					if (info == null)
						return null;
				}
			}
			return info;
		}

		/// <summary>
		/// If one node's subtree holds the other, that node is the answer. Otherwise both nodes
		/// step up one level together. For two calculation nodes under the same grid, neither
		/// contains the other, both parents are that grid, and the equality check returns it.
		/// </summary>
		public static PQUInfo GetCommonAncesterHelp(PQUInfo info1, PQUInfo info2)
		{
			if (info1 == info2)
				return info1;

			if (info1.ContainsModuleNr(info2.ModuleNr))
				return info1;

			if (info2.ContainsModuleNr(info1.ModuleNr))
				return info2;

			// Null once either node runs out of parents.
			if (info1.parent != null && info2.parent != null)
				return PQUInfo.GetCommonAncesterHelp(info1.parent, info2.parent);

			return null;
		}

		/// <summary>
		/// A node counts as containing its own module number.
		/// </summary>
		public bool ContainsModuleNr(int moduleNr)
		{
			var info = this.GetInfo(moduleNr);
			return info != null;
		}
	}

	/// <summary>
	/// Summary description for PQUDeviceInfo.
	/// </summary>
	[global::System.Serializable]
	public class PQUDeviceInfo : PQUInfo
	{
		/// <summary>
		/// Frequency settings stored for the whole device and kept fixed after construction.
		/// </summary>
		private readonly PQUGridFrequency gridFrequency;

		private readonly float gridFrequencyCustomValue;

		/// <summary>
		/// A device is always a root: it passes a null parent.
		/// </summary>
		public PQUDeviceInfo(string name, int moduleNr, PQUGridFrequency gridFrequency, float gridFrequencyCustomValue) : base(null, name, moduleNr)
		{
			this.gridFrequency = gridFrequency;
			this.gridFrequencyCustomValue = gridFrequencyCustomValue;
		}

		// Getters
		public PQUGridFrequency GridFrequency
		{
			get
			{
				return this.gridFrequency;
			}
		}

		public float GridFrequencyCustomValue
		{
			get
			{
				return this.gridFrequencyCustomValue;
			}
		}

		/// <summary>
		/// Returns only the first child, and returns null when there are no children or the first
		/// child is not a grid.
		/// </summary>
		public PQUGridInfo GetFirstGridInfo()
		{
			if (children.Count == 0)
				return null;
			return children[0] as PQUGridInfo;
		}

        public override PQUGridInfo GetGridInfo()
        {
            return GetFirstGridInfo();
        }
    }

	/// <summary>
	/// Summary description for PQUSoftInfo.
	/// </summary>
	[global::System.Serializable]
	public abstract class PQUSoftInfo : PQUInfo
	{
		protected PQUSoftInfo(PQUInfo parent, string name, int moduleNr) : base(parent, name, moduleNr)
		{
		}
	}

	/// <summary>
	/// Summary description for PQUGridInfo.
	/// </summary>
	[global::System.Serializable]
	public class PQUGridInfo : PQUSoftInfo
	{
		public PQUGridType GridType;
		public PQUVoltageLevel VoltageLevel;

		/// <summary>
		/// Registers itself as a child of the device given.
		/// </summary>
		public PQUGridInfo(PQUDeviceInfo parent, string name, int moduleNr) : base(parent, name, moduleNr)
		{
		}

		public override PQUGridInfo GetGridInfo()
		{
			return this;
		}
	}

	/// <summary>
	/// Summary description for PQUCalcInfo.
	/// </summary>
	[global::System.Serializable]
	public class PQUCalcInfo : PQUSoftInfo
	{
		/// <summary>
		/// Filled by the PQUFunctionInfo constructor, not by this class.
		/// </summary>
		public List<PQUFunctionInfo> FunctionInfos;

		public PQUCalcInfo(PQUGridInfo parent, string name, int moduleNr) : base(parent, name, moduleNr)
		{
			FunctionInfos = new List<PQUFunctionInfo>();
		}

		/// <summary>
		/// Null if the parent is not a grid.
		/// </summary>
		public PQUGridInfo GridInfo => parent as PQUGridInfo;

        /// <summary>
        /// Answers only from its own function list and does not descend into children. NotSpecified
        /// selects every harmonic info; any other input keeps only infos with that Input.
        /// </summary>
        public override List<PQUFunctionHarmonicInfo> GetHarmonicInfos(PQUInput input)
        {
            var infos = input == PQUInput.NotSpecified
			? FunctionInfos.FindAll(x => x is PQUFunctionHarmonicInfo)
			: FunctionInfos.FindAll(x => x is PQUFunctionHarmonicInfo info && info.Input == input);

            var result = new List<PQUFunctionHarmonicInfo>();
            foreach (var info in infos)
                result.Add((PQUFunctionHarmonicInfo)info);

            return result;
        }

        public override List<PQUFunctionPhasorInfo> GetPhasorInfos()
        {
            // Same type filter pattern as GetHarmonicInfos, but without an input filter.
            var infos = FunctionInfos.FindAll(x => x is PQUFunctionPhasorInfo);

            var result = new List<PQUFunctionPhasorInfo>();
            foreach (var info in infos)
                result.Add((PQUFunctionPhasorInfo)info);

            return result;
        }

        public override List<PQUFunctionPowerInfo> GetPowerInfos()
        {
            var infos = FunctionInfos.FindAll(x => x is PQUFunctionPowerInfo);

            var result = new List<PQUFunctionPowerInfo>();
            foreach (var info in infos)
                result.Add((PQUFunctionPowerInfo)info);

            return result;
        }

        public override List<PQUFunctionSymmetryInfo> GetSymmetryInfos()
        {
            var infos = FunctionInfos.FindAll(x => x is PQUFunctionSymmetryInfo);

            var result = new List<PQUFunctionSymmetryInfo>();
            foreach (var info in infos)
                result.Add((PQUFunctionSymmetryInfo)info);

            return result;
        }

        public override PQUGridInfo GetGridInfo()
        {
            return GridInfo;
        }
    }

    /// <summary>
    /// Summary description for PQUSpectrumRelatedModuleInfo.
    /// </summary>
    [global::System.Serializable]
    public class PQUSpectrumRelatedModuleInfo : PQUCalcInfo
	{
		/// <summary>
		/// Decides which harmonic infos sort first in GetHarmonicInfos.
		/// </summary>
		public bool IsRelative;
		/// <summary>
		/// Input whose harmonic infos GetTHDLimit looks at; NotSpecified means all of them.
		/// </summary>
		public PQUInput Input;

		public PQUSpectrumRelatedModuleInfo(PQUGridInfo parent, string name, int moduleNr, bool bIsRelative)
			: base(parent, name, moduleNr)
		{
			IsRelative = bIsRelative;
			Input = PQUInput.NotSpecified;
		}

		public PQUSpectrumRelatedModuleInfo(PQUGridInfo parent, string name, int moduleNr, bool bIsRelative, PQUInput mainPQUInput)
			: base(parent, name, moduleNr)
		{
			IsRelative = bIsRelative;
			Input = mainPQUInput;
		}

		public override List<PQUFunctionHarmonicInfo> GetHarmonicInfos(PQUInput input)
        {
            // Infos whose IsRelative matches this module's flag are moved ahead of the rest.
            // List.Sort is not stable, so the order inside each group may change.
            var ll = base.GetHarmonicInfos(input);
            ll.Sort((x, y) => Sort(x, y, IsRelative));

            return ll;
        }

		public double GetTHDLimit()
		{
			// Calls the unsorted base lookup for Input and returns the first THD limit that is not
			// NaN, or NaN if none has been set.
			var infos = base.GetHarmonicInfos(Input);
			foreach (var info in infos)
			{
				var limit = info.GetTHDLimit();
				if (!double.IsNaN(limit))
					return limit;
			}
			return double.NaN;
		}

		/// <summary>
		/// Comparator with only three results: 0 for equal flags, -1 to put info1 first and 1 to
		/// put it last.
		/// </summary>
		private static int Sort(PQUFunctionHarmonicInfo info1, PQUFunctionHarmonicInfo info2, bool bIsRelative)
		{
			if (info1.IsRelative == info2.IsRelative)
				return 0;

			if (bIsRelative)
			{
				if (info1.IsRelative)
					return -1;
				return 1;
			}
			else
			{
				if (info1.IsRelative)
					return 1;
				return -1;
			}
		}
	}

	/// <summary>
	/// Summary description for PQUFunctionInfo.
	/// </summary>
	[global::System.Serializable]
	public class PQUFunctionInfo
	{
		/// <summary>
		/// Calculation node that lists this function info.
		/// </summary>
		public PQUCalcInfo CalcInfo;

		public PQUFunctionInfo(PQUCalcInfo calcInfo)
		{
			CalcInfo = calcInfo;
			// Creating the object registers it, so a function info built with a calc info shows up
			// in that node's queries at once.
			if (CalcInfo != null)
				CalcInfo.FunctionInfos.Add(this);
		}

		public void RemoveFromCalcInfo()
		{
			// Removes it from the list but keeps CalcInfo set.
			if (CalcInfo != null && CalcInfo.FunctionInfos.Contains(this))
				CalcInfo.FunctionInfos.Remove(this);
		}
	}

	[global::System.Serializable]
	public class SignalNrs
	{
		/// <summary>
		/// Shared instance built once by the static constructor.
		/// </summary>
		public static SignalNrs Instance;
		
		static SignalNrs()
		{
			Instance = new SignalNrs();
		}

		/// <summary>
		/// A single -1 slot marks that no number has been stored yet.
		/// </summary>
		public SignalNrs()
		{
			nrs = new int[1];
			nrs[0] = -1;
		}

		/// <summary>
		/// Exposes the internal array itself. When nothing has been stored it holds only the -1
		/// placeholder.
		/// </summary>
		public int[] Nrs
		{
			get
			{
				return this.nrs;
			}
		}

		/// <summary>
		/// -1 when no number has been stored.
		/// </summary>
		public int FirstSignalNr
		{
			get
			{
				return this.nrs[0];
			}
		}

		/// <summary>
		/// Negative numbers are ignored. The first number fills the placeholder slot, and each
		/// later one copies the array into a new one that is one longer. Starting from [-1],
		/// AddNr(5) gives [5] and then AddNr(7) gives [5, 7].
		/// </summary>
		public void AddNr(int nr)
		{
			if (nr < 0)
				return;
			if (FirstSignalNr < 0)
			{
				nrs[0] = nr;
				return;
			}

			var newnrs = new int[nrs.Length + 1];
			for (var i = 0; i < nrs.Length; i++)
				newnrs[i] = nrs[i];
			newnrs[nrs.Length] = nr;
			nrs = newnrs;
			return;
		}

		/// <summary>
		/// True when any slot holds a number of zero or more; the -1 placeholder alone gives false.
		/// </summary>
		public bool IsAvailable()
		{
			for (var i = 0; i < nrs.Length; i++)
				if (nrs[i] >= 0)
					return true;
			return false;
		}

		private int[] nrs;
	}

	/// <summary>
	/// Summary description for PQUFunctionHarmonicInfo.
	/// </summary>
	[global::System.Serializable]
	public class PQUFunctionHarmonicInfo : PQUFunctionInfo
	{
		public bool IsRelative;
		public PQUInput Input;
		/// <summary>
		/// Stored only, not read by the methods here.
		/// </summary>
		public PQUAggregationIntervalType AggregationIntervalType;

		public PQUFunctionHarmonicInfo(PQUCalcInfo calcInfo, PQUInput input) : base(calcInfo)
		{
			Input = input;
			// Every harmonic order gets its own empty SignalNrs, so the lookups below never see
			// null slots.
			for (var i = 0; i < NrValues; i++)
				HarmonicSignalNrs[i] = new SignalNrs();

			for (var i = 0; i < NrValues; i++)
				HarmonicPhaseSignalNrs[i] = new SignalNrs();

			for (var i = 0; i < NrValues; i++)
				InterharmonicSignalNrs[i] = new SignalNrs();

			thd = new SignalNrs();
			// Limits stay unset until UpdateLimits; the THD limit is NaN until SetTHDLimit.
			harmonicLimits = null;
			interharmonicLimits = null;
			thdLimit = double.NaN;
		}

		/// <summary>
		/// Stores the given arrays themselves; indexes are harmonic orders.
		/// </summary>
		public void UpdateLimits(double[] harmonicLimits, double[] interharmonicLimits)
		{
			this.harmonicLimits = harmonicLimits;
			this.interharmonicLimits = interharmonicLimits;
		}

		public bool IsAvailable(bool bInterHarmonic, bool bPhase, int harmonic)
		{
			// Orders outside 0 to NrValues - 1 are never available.
			if (harmonic < 0 || harmonic >= NrValues)
				return false;

			if (!bInterHarmonic)
			{
				if (!bPhase)
					return HarmonicSignalNrs[harmonic].IsAvailable();
				else
					return HarmonicPhaseSignalNrs[harmonic].IsAvailable();
			}
			else
			{
				// Interharmonics have no phase signals, so that combination returns false.
				if (!bPhase)
					return InterharmonicSignalNrs[harmonic].IsAvailable();
			}
			return false;
		}

		public bool IsTHDAvailable()
		{
			return thd.IsAvailable();
		}

		public int GetTHDNr()
		{
			return thd.FirstSignalNr;
		}

		/// <summary>
		/// Returns the first stored number, or -1 when the order is out of range, nothing is
		/// stored, or interharmonic phase is asked for.
		/// </summary>
		public int GetSignalNr(bool bInterHarmonic, bool bPhase, int harmonic)
		{
			if (harmonic < 0 || harmonic >= NrValues)
				return -1;

			if (bInterHarmonic)
			{
				if (!bPhase)
					return InterharmonicSignalNrs[harmonic].FirstSignalNr;
			}
			else if (!bPhase)
				return HarmonicSignalNrs[harmonic].FirstSignalNr;
			else
				return HarmonicPhaseSignalNrs[harmonic].FirstSignalNr;
			return -1;
		}

		/// <summary>
		/// Copies every stored number for the order. A slot with nothing stored yields the single
		/// -1 placeholder, and interharmonic phase yields an empty list.
		/// </summary>
		public List<int> GetSignalNrs(bool bInterHarmonic, bool bPhase, int harmonic)
		{
			var list = new List<int>();
			if (harmonic < 0 || harmonic >= NrValues)
				return list;

			if (bInterHarmonic)
			{
				if (!bPhase)
				{
					foreach (var number in InterharmonicSignalNrs[harmonic].Nrs)
					{
						list.Add(number);
					}
				}
			}
			else if (!bPhase)
			{
				foreach (var number in HarmonicSignalNrs[harmonic].Nrs)
				{
					list.Add(number);
				}
			}
			else
			{
				foreach (var number in HarmonicPhaseSignalNrs[harmonic].Nrs)
				{
					list.Add(number);
				}
			}
			return list;
		}

		/// <summary>
		/// Formats the id as "[module:signal]", so module 12 with THD signal 3 gives "[12:3]". The
		/// signal part is -1 when no THD number has been stored.
		/// </summary>
		public string GetTHDId()
		{
			var signalNr = GetTHDNr();
			var moduleNr = CalcInfo.ModuleNr;

			return "[" + moduleNr + ":" + signalNr + "]";
		}

		/// <summary>
		/// Returns an empty string when there is no signal number, instead of an id with -1.
		/// </summary>
		public string GetId(bool bInterHarmonic, bool bPhase, int harmonic)
		{
			var signalNr = GetSignalNr(bInterHarmonic, bPhase, harmonic);
			if (signalNr < 0)
				return string.Empty;
			var moduleNr = CalcInfo.ModuleNr;

			return "[" + moduleNr + ":" + signalNr + "]";
		}

		/// <summary>
		/// One "[module:signal]" string for each number GetSignalNrs returns, in the same order.
		/// </summary>
		public List<string> GetIds(bool bInterHarmonic, bool bPhase, int harmonic)
		{
			var result = new List<string>();
			var signalNrs = GetSignalNrs(bInterHarmonic, bPhase, harmonic);
			if (signalNrs.Count == 0)
				return result;

			var moduleNr = CalcInfo.ModuleNr;
			for (var i = 0; i < signalNrs.Count; i++)
				result.Add("[" + moduleNr + ":" + signalNrs[i] + "]");
			return result;
		}

		public double GetTHDLimit()
		{
			return thdLimit;
		}

		public void SetTHDLimit(double value)
		{
			thdLimit = value;
		}

		/// <summary>
		/// -1 stands for no limit, either because none were set or because the order is outside the
		/// array.
		/// </summary>
		public double GetHarmonicLimit(int order)
		{
			if (harmonicLimits == null)
				return -1;
			if (order >= 0 && order < harmonicLimits.Length)
				return harmonicLimits[order];
			return -1;
		}

		public double[] GetHarmonicLimits()
		{
			return harmonicLimits;
		}

		public double GetInterharmonicLimit(int order)
		{
			if (interharmonicLimits == null)
				return -1;
			if (order >= 0 && order < interharmonicLimits.Length)
				return interharmonicLimits[order];
			return -1;
		}

		public double[] GetInterharmonicLimits()
		{
			return interharmonicLimits;
		}

		/// <summary>
		/// Calls that are out of range or use a negative signal number are ignored; repeated calls
		/// add more numbers for the same order.
		/// </summary>
		public void SetHarmonic(int harmonic, bool bPhase, int signalNr)
		{
			if (harmonic < 0 || harmonic >= NrValues)
				return;

			if (!bPhase)
				HarmonicSignalNrs[harmonic].AddNr(signalNr);
			else
				HarmonicPhaseSignalNrs[harmonic].AddNr(signalNr);
			return;
		}

		public void SetInterharmonic(int interharmonic, int signalNr)
		{
			if (interharmonic < 0 || interharmonic >= NrValues)
				return;

			InterharmonicSignalNrs[interharmonic].AddNr(signalNr);
		}

		/// <summary>
		/// True if any order 0 to NrValues - 1 has a stored number of the kind asked for;
		/// interharmonic phase is never supported.
		/// </summary>
		public bool HarmonicsSupported(bool bInterHarmonic, bool bPhase)
		{
			SignalNrs[] harmSignalNrs;
			if (bInterHarmonic)
			{
				if (!bPhase)
					harmSignalNrs = InterharmonicSignalNrs;
				else
					return false;
			}
			else
			{
				if (!bPhase)
					harmSignalNrs = HarmonicSignalNrs;
				else
					harmSignalNrs = HarmonicPhaseSignalNrs;
			}

			for (var i = 0; i < NrValues; i++)
				if (harmSignalNrs[i].IsAvailable())
					return true;
			return false;
		}

		public void SetTHD(int signalNr)
		{
			thd.AddNr(signalNr);
		}

		/// <summary>
		/// 51 slots, so the indexes run from 0 to 50. The arrays below are sized from this value
		/// when the object is created.
		/// </summary>
		public static int NrValues = 51;
		readonly SignalNrs[] HarmonicSignalNrs = new SignalNrs[NrValues];
		readonly SignalNrs[] HarmonicPhaseSignalNrs = new SignalNrs[NrValues];
		readonly SignalNrs[] InterharmonicSignalNrs = new SignalNrs[NrValues];

		readonly SignalNrs thd;
		double[] harmonicLimits;
		double[] interharmonicLimits;
		double thdLimit;
	}

	/// <summary>
	/// Summary description for PhasorSignalNrs.
	/// </summary>
	[global::System.Serializable]
	public class PhasorSignalNrs
	{
		/// <summary>
		/// -1 marks a phasor value that has no signal.
		/// </summary>
		public PhasorSignalNrs()
		{
			AmplitudeSignalNr = -1;
			PhaseSignalNr = -1;
			FreqSignalNr = -1;
		}


		/// <summary>
		/// Unknown phasor values give -1.
		/// </summary>
		public int GetSignalNr(PhasorValue phasorValue)
		{
			switch (phasorValue)
			{
				case PhasorValue.Amplitude:
					return AmplitudeSignalNr;
				case PhasorValue.Phase:
					return PhaseSignalNr;
				case PhasorValue.Frequency:
					return FreqSignalNr;
				default:
					return -1;
			}
		}

		/// <summary>
		/// Unknown phasor values leave all three numbers unchanged.
		/// </summary>
		public void SetSignalNr(PhasorValue phasorValue, int signalNr)
		{
			switch (phasorValue)
			{
				case PhasorValue.Amplitude:
					AmplitudeSignalNr = signalNr;
					break;
				case PhasorValue.Phase:
					PhaseSignalNr = signalNr;
					break;
				case PhasorValue.Frequency:
					FreqSignalNr = signalNr;
					break;
			}
		}

		private int AmplitudeSignalNr;
		private int PhaseSignalNr;
		private int FreqSignalNr;
	}
}
