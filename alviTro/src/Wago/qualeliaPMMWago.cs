using System;
using System.ComponentModel;

namespace cytaRio.Shared.Wago
{
	#region enums

	/// <summary>
	/// Reference signal for phase shift.
	/// </summary>
	[Serializable]
	public enum PMMReferenceSignal
	{
		/// <summary>
		/// Values start at 1 to match the phase number, so casting gives the line index.
		/// </summary>
		L1 = 1, L2 = 2, L3 = 3
	}

	/// <summary>
	/// Net frequency.
	/// </summary>
	[Serializable]
	public enum PMMNetFrequency
	{
		/// <summary>
		/// The value is the frequency in hertz and can be used as a number directly.
		/// </summary>
		Net50Hz = 50, Net60Hz = 60
	}

	/// <summary>
	/// Power scaling factors.
	/// Valid enum values define also wanted power scales.
	/// </summary>
	[Serializable]
	public enum PMMPowerScaling
	{
		/// <summary>
		/// Values are base-ten exponents: mW = -3 means a factor of 10^-3. Only -3, 0 and +3 are
		/// valid scales; the other members fill the range so every exponent in it can be cast.
		/// </summary>
		mW = -03, 
		invalidMin2 = -02, 
		invalidMin1 = -01, 
		W = 0,
		invalidPlus1 = +01,
		invalidPlus2 = +02,
		kW = +3
	}

	/// <summary>
	/// Energy scaling factors.
	/// Valid enum values define also wanted energy scales.
	///</summary>
	[Serializable]
	public enum PMMEnergyScaling
	{
		/// <summary>
		/// Same exponent coding as PMMPowerScaling: kWh = +3 means a factor of 10^3 on Wh.
		/// </summary>
		mWh = -03, 
		invalidMin2 = -02, 
		invalidMin1 = -01, 
		Wh = 0,
		invalidPlus1 = +01, 
		invalidPlus2 = +02, 
		kWh = +3
	}

	/// <summary>
	/// The list of supported default Rogowski coils in IL and PC software.
	/// </summary>
	[Serializable]
	public enum PMMRogowskiType
	{
		/// <summary>
		/// Numeric values of the named coil types match their type numbers; None and Custom use 0
		/// and 1 outside that scheme.
		/// </summary>
		None = 0, Custom = 1, RT500 = 500, RT2000 = 2000, RC70 = 70, RC125 = 125, RC175 = 175
	}
	#endregion // enums
	
	/// <summary>
	/// Values for IL measuring type. Coding corresponds to Wago IL code folder IL-Library-Installable.
	/// </summary>
	[Serializable]
	public enum WagoMeasurementMethod
	{
		/// <summary>
		/// The leading underscore is needed because an identifier cannot start with a digit; the
		/// Description keeps the readable name.
		/// </summary>
		[Description("3PhaseN")] 
		_3PhaseN = 0,

		[Description("3PhaseDelta")]
		_3PhaseDelta = 1,

		[Description("2PhaseAron")]
		_2PhaseAron = 2,

		[Description("3PhaseStarVirtualN")]
		_3PhaseStarVirtualN = 3,

		/// <summary>
		/// None is 4 instead of 0 so that the values 0 to 3 follow the coding of the IL measuring
		/// type.
		/// </summary>
		[Description("None")]
		None = 4
	}
}
