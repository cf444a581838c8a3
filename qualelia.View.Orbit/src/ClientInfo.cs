/*
 * Holds one calculation-information object for a client, where each subclass accepts only one
 * concrete type. The abstract base keeps a single shared field, and each subclass reads it back
 * through a typed property that casts it. UpdateInfo stores the argument only when it has the
 * subclass's type and stores null otherwise, so IsValid turns false and ModuleId and ModuleName
 * fall back to -1 and an empty string. Equality and cloning look only at the typed info, and two
 * empty holders count as equal.
 */
using cytaRio.Shared;
using cytaRio.Shared.Inspectra;

namespace qualelia.View.Orbit
{
	public abstract class ClientInfo
	{
		/// <summary>
		/// Shared by both subclasses and read through an as-cast, so a value of the wrong type
		/// reads back as null.
		/// </summary>
		protected CalculationInformation info;

		public abstract bool IsValid { get; }

		public abstract bool EqualsNotOverride(ClientInfo other);
		public abstract bool UpdateInfo(CalculationInformation info);
		/// <summary>
		/// Clears the info by sending null through the subclass's UpdateInfo, which stores null and
		/// returns false.
		/// </summary>
		public void ResetInfo()
		{
			UpdateInfo(null);
		}

		public abstract ClientInfo Clone();

		public abstract int ModuleId { get; }
		public abstract string ModuleName { get; }
		public abstract cytaRio.Shared.ProfileBaseType ProfileType { get; }
	}

	public class CircleClientInfo : ClientInfo
	{
		public CycleCalculationInformation CycleInfo
		{
			get { return info as CycleCalculationInformation; }
			set { info = value; }
		}

		public override cytaRio.Shared.ProfileBaseType ProfileType
		{
			get
			{
				// Reports Cycle only when the stored info's own profile type is Cycle. Every other
				// case reports Circle, including a missing info, which maps to Unknown first.
				switch (CycleInfo?.ProfileType ?? cytaRio.Shared.ProfileBaseType.Unknown)
				{
					case cytaRio.Shared.ProfileBaseType.Cycle:
						return cytaRio.Shared.ProfileBaseType.Cycle;
				}

				return cytaRio.Shared.ProfileBaseType.Circle;
			}
		}

		public override int ModuleId
		{
			// -1 means no valid info is stored.
			get { return IsValid ? CycleInfo.ModuleId : -1; }
		}

		public override string ModuleName
		{
			get { return IsValid ? CycleInfo.ModuleName : string.Empty; }
		}

		public override bool IsValid
		{
			get { return CycleInfo != null; }
		}

		/// <summary>
		/// A non-matching argument is not ignored: it replaces the stored info with null. The
		/// return value tells the caller whether the argument was accepted.
		/// </summary>
		public override bool UpdateInfo(CalculationInformation info)
		{
			this.info = info as CycleCalculationInformation;

			return CycleInfo != null;
		}

		public override bool EqualsNotOverride(ClientInfo other)
		{
			// A holder of another subclass is never equal.
			var o = other as CircleClientInfo;
			if (o == null) return false;

			// Both empty counts as equal, and exactly one empty counts as unequal. Otherwise the
			// infos compare themselves.
			if (CycleInfo == null)
				return o.CycleInfo == null;
			
			if (o.CycleInfo == null)
				return false;

			return CycleInfo.EqualsNotOverride(o.CycleInfo);
		}

		public override ClientInfo Clone()
		{
			// The new holder receives the result of the info's own Clone, and a null info stays
			// null.
			return new CircleClientInfo
			{
				CycleInfo = CycleInfo?.Clone()
			};
		}
	}

	public class OrbitClientInfo : ClientInfo
	{
		public OrbitInfo OrbitInfo
		{
			get { return info as OrbitInfo; }
			set { info = value; }
		}

		public override cytaRio.Shared.ProfileBaseType ProfileType
		{
			// Always Orbit, whatever info is stored.
			get { return ProfileBaseType.Orbit; }
		}

		public override int ModuleId
		{
			get { return IsValid ? OrbitInfo.ModuleId : -1; }
		}

		public override string ModuleName
		{
			get { return IsValid ? OrbitInfo.ModuleName : string.Empty; }
		}

		public override bool IsValid
		{
			get { return OrbitInfo != null; }
		}

		public override bool UpdateInfo(CalculationInformation info)
		{
			// As in the circle holder, an argument that is not an OrbitInfo clears the stored
			// info.
			this.info = info as OrbitInfo;
			return OrbitInfo != null;
		}

		public override bool EqualsNotOverride(ClientInfo other)
		{
			var o = other as OrbitClientInfo;
			if (o == null) return false;

			if (OrbitInfo == null)
				return o.OrbitInfo == null;
			if (o.OrbitInfo == null)
				return false;

			return OrbitInfo.EqualsNotOverride(o.OrbitInfo);
		}

		public override ClientInfo Clone()
		{
			return new OrbitClientInfo
			{
				OrbitInfo = OrbitInfo?.Clone()
			};
		}
	}
}
