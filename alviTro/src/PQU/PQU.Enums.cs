/*
 * Declares the serializable enumerations for power quality evaluation: standards, signal groups of
 * a standard, measurement units and unit settings, voltage levels, and phasor, power and symmetry
 * quantities. Many members carry a Description attribute, and the signal groups also carry a Level
 * attribute. The numbers of PQUUnit and PQUUnitSetting line up by prefix group.
 */
using System.ComponentModel;

namespace cytaRio.Shared.PQU
{
	[System.Serializable]
	public enum PQUStandard
	{
		[Description("EN50160")] EN50160 = 0,
		[Description("IEC61000_2_4_Class1")] IEC61000_2_4_Class1 = 1,
		[Description("IEC61000_2_4_Class2")] IEC61000_2_4_Class2 = 2,
		[Description("IEC61000_2_4_Class3")] IEC61000_2_4_Class3 = 3,

		// Members named by the parts that use this enum; new values follow the stored ones.
		EN50160EN2006 = EN50160,

	}

	/// <summary>
	/// Values run from 0 to 7 and then jump to 13, so a range check on 0 to 7 would leave out
	/// SignalGroup_Flicker_Pst; the Level values, from 1 to 5, do not follow the member order.
	/// </summary>
	[System.Serializable]
	public enum PQUStandardSignalGroup
	{
		[Description("None")]
		None = 0,

		[Description("EN50160GridFreq")]
		[Level(3)]
		SignalGroup_EN50160_GridFreq = 1,

		[Description("EN50160VoltDev")]
		[Level(4)]
		SignalGroup_EN50160_VoltageDeviation = 2,

		[Description("EN50160Flicker")]
		[Level(5)]
		SignalGroup_EN50160_Flicker = 3,

		[Description("EN50160VoltageSymmetry")]
		[Level(4)]
		SignalGroup_EN50160_VoltageSymmetry = 4,

		[Description("EN50160Harmonics")]
		[Level(4)]
		SignalGroup_EN50160_Harmonics = 5,

		[Description("EN50160TransmSignalAmplitude")]
		[Level(2)]
		SignalGroup_EN50160_TransmSignalAmplitude = 6,

		[Description("EN50160VoltageDropsAndRises")]
		[Level(1)]
		SignalGroup_EN50160_VoltageDropsAndRises = 7,

		/// <summary>
		/// Shares the EN50160Flicker description with value 3, so the description alone cannot tell
		/// the two members apart.
		/// </summary>
		[Description("EN50160Flicker")]
		[Level(4)]
		SignalGroup_Flicker_Pst = 13,
	}

	/// <summary>
	/// Each value has three digits: the hundreds give the quantity (0 voltage, 100 current, 200
	/// power, 300 energy), the tens give the prefix step, and the ones separate active (0),
	/// reactive (1) and apparent (2). For example, kVAr = 221 is power, prefix k, reactive.
	/// </summary>
	[System.Serializable]
	public enum PQUUnit
	{
		#region base 0

		[Description("%%%mV")] mV = 000,
		/// <summary>
		/// C# has no octal literals, so 010 is plain decimal ten.
		/// </summary>
		[Description("%%%V")] V = 010,
		[Description("%%%kV")] kV = 020,

		#endregion

		#region base 100

		[Description("%%%mA")] mA = 100,
		[Description("%%%A")] A = 110,
		[Description("%%%kA")] kA = 120,

		#endregion

		#region base 200

		#region power

		[Description("%%%mW")] mW = 200,
		[Description("%%%W")] W = 210,
		[Description("%%%kW")] kW = 220,
		[Description("%%%MW")] MW = 230,
		[Description("%%%GW")] GW = 240,

		#endregion

		#region M_VAr

		[Description("%%%mvar")] mVAr = 201,
		[Description("%%%var")] VAr = 211,
		[Description("%%%kvar")] kVAr = 221,
		[Description("%%%Mvar")] MVAr = 231,
		[Description("%%%Gvar")] GVAr = 241,

		#endregion

		#region M_VA

		[Description("%%%mVA")] mVA = 202,
		[Description("%%%VA")] VA = 212,
		[Description("%%%kVA")] kVA = 222,
		[Description("%%%MVA")] MVA = 232,
		[Description("%%%GVA")] GVA = 242,

		#endregion

		#endregion

		#region base 300

		#region M_Ws

		[Description("%%%Ws")] Ws = 300,
		[Description("%%%Wh")] Wh = 310,
		[Description("%%%kWh")] kWh = 320,
		[Description("%%%MWh")] MWh = 330,
		[Description("%%%GWh")] GWh = 340,

		#endregion

		#region M_VArs

		[Description("%%%vars")] VArs = 301,
		[Description("%%%varh")] VArh = 311,
		[Description("%%%kvarh")] kVArh = 321,
		[Description("%%%Mvarh")] MVArh = 331,
		[Description("%%%Gvarh")] GVArh = 341,

		#endregion

		#region M_VAs

		[Description("%%%VAs")] VAs = 302,
		[Description("%%%VAh")] VAh = 312,
		[Description("%%%kVAh")] kVAh = 322,
		[Description("%%%MVAh")] MVAh = 332,
		[Description("%%%GVAh")] GVAh = 342,

		#endregion

		#endregion

		[Description("PQUNotSpecified")] NotSpecified = 1000,
	}

	/// <summary>
	/// One setting covers a whole prefix group, so a PQUUnit value divided by ten with integer
	/// division gives its setting. For example, kW 220, kVAr 221 and kVA 222 all give k_BasePower
	/// 22. NotSpecified is the exception, being 1000 in both enums.
	/// </summary>
	[System.Serializable]
	public enum PQUUnitSetting
	{
		[Description("%%%mV")] mV = 0,
		[Description("%%%V")] V = 1,
		[Description("%%%kV")] kV = 2,

		[Description("%%%mA")] mA = 10,
		[Description("%%%A")] A = 11,
		[Description("%%%kA")] kA = 12,

		[Description("%%%mW - mvar - mVA")] m_BasePower = 20,
		[Description("%%%W - var - VA")] BasePower = 21,
		[Description("%%%kW - kvar - kVA")] k_BasePower = 22,
		[Description("%%%MW - Mvar - MVA")] M_BasePower = 23,
		[Description("%%%GW - Gvar - GVA")] G_BasePower = 24,

		[Description("%%%Ws - vars - VAs")] BasePower_s = 30,
		[Description("%%%Wh - varh - VAh")] BasePower_h = 31,
		[Description("%%%kWh - kvarh - kVAh")] k_BasePower_h = 32,
		[Description("%%%MWh - Mvarh - MVAh")] M_BasePower_h = 33,
		[Description("%%%GWh - Gvarh - GVAh")] G_BasePower_h = 34,

		[Description("PQUNotSpecified")] NotSpecified = 1000,
	}

	[System.Serializable]
	public enum PQUVoltageLevel
	{
		[Description("PQULowVoltage")] Low = 0,
		[Description("PQUMediumVoltage")] Medium = 1,
		[Description("PQUHighVoltage")] High = 2
	}

	/// <summary>
	/// The implicit values 0, 1 and 2 follow declaration order, so reordering the members changes
	/// what serialized values mean.
	/// </summary>
	[System.Serializable]
	public enum PhasorValue
	{
		Amplitude,
		Phase,
		Frequency
	}

	[System.Serializable]
	public enum PowerValue
	{
		[Description("%%%P")] ActivePower,
		/// <summary>
		/// Signed and unsigned reactive power share the same Q description, so only the member
		/// itself distinguishes them.
		/// </summary>
		[Description("%%%Q")] ReactivePowerSigned,
		[Description("%%%Q")] ReactivePowerUnsigned,
		[Description("%%%S")] ApparentPower,
		[Description("%%%PF")] PowerFactor,
	}

	[System.Serializable]
	public enum SymmetryValue
	{
		/// <summary>
		/// The implicit values 0 to 3 follow declaration order, and the Phases alias below shares
		/// value 0 with Phase.
		/// </summary>
		[Description("PQUPhase")] Phase,
		[Description("PQUPositive")] Positive,
		[Description("PQUNegative")] Negative,
		[Description("PQUZero")] Zero,

		// Members named by the parts that use this enum; new values follow the stored ones.
		Phases = Phase,

	}
}
