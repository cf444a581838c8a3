/*
 * Helpers for the PQU enums, plus two attributes. The methods split the combined harmonic
 * type-and-function value into absolute or relative and harmonic or interharmonic, and combine the
 * parts back. They also build the FFT window text shown in the GUI, pick out voltage inputs and
 * turn a bool into text. Each attribute only stores the value given to its constructor.
 */
using System;
using System.ComponentModel;

namespace cytaRio.Shared.PQU
{
	/// <summary>
	/// Summary description for EnumPQUUtility.
	/// </summary>
	public sealed class EnumPQUUtility
	{
		/// <summary>
		/// Only Relative counts as relative; every other PQUHarmonicType value gives an absolute
		/// result.
		/// </summary>
		public static PQUHarmonicTypeAndFunction GetHarmonicTypeAndFunction(PQUHarmonicType harmonicType, bool bHarmonic)
		{
			return GetHarmonicTypeAndFunction(harmonicType == PQUHarmonicType.Relative, bHarmonic);
		}

		public static PQUHarmonicTypeAndFunction GetHarmonicTypeAndFunction(bool bRelative, bool bHarmonic)
		{
			if (bRelative)
			{
				return bHarmonic ? PQUHarmonicTypeAndFunction.RelativeHarmonic : PQUHarmonicTypeAndFunction.RelativeInterharmonic;
			}
			return bHarmonic ? PQUHarmonicTypeAndFunction.AbsoluteHarmonic : PQUHarmonicTypeAndFunction.AbsoluteInterharmonic;
		}

		/// <summary>
		/// Only the two Absolute values give Absolute; any other value, even one outside the four
		/// named, gives Relative.
		/// </summary>
		public static PQUHarmonicType GetHarmonicType(PQUHarmonicTypeAndFunction harmonicType)
		{
			if (harmonicType == PQUHarmonicTypeAndFunction.AbsoluteHarmonic || harmonicType == PQUHarmonicTypeAndFunction.AbsoluteInterharmonic)
				return PQUHarmonicType.Absolute;

			return PQUHarmonicType.Relative;
		}

		/// <summary>
		/// Any value that is not one of the two Harmonic values counts as interharmonic, and
		/// IsHarmonic is the exact negation of this.
		/// </summary>
		public static bool IsInterharmonic(PQUHarmonicTypeAndFunction harmonicType)
		{
			if (harmonicType == PQUHarmonicTypeAndFunction.AbsoluteHarmonic ||
				harmonicType == PQUHarmonicTypeAndFunction.RelativeHarmonic)
				return false;

			return true;
		}

		public static bool IsHarmonic(PQUHarmonicTypeAndFunction harmonicType)
		{
			return !IsInterharmonic(harmonicType);
		}

		public static String GetFFTWindowGUIString(PQUGridFrequency gridFrequency, float gridFreqCustomValue)
		{
			// Every grid frequency other than Custom shows the fixed 200 ms window.
			double FFTWindowTime = 200.0;
			if (gridFrequency == PQUGridFrequency.Custom)
			{
				// A custom value below 51 is scaled against 50 and any other value against 60, and
				// that ratio stretches the 200 ms window. For example, 50.5 gives 50 / 50.5 * 200,
				// which rounds to 198 ms, and 59 gives 60 / 59 * 200, which rounds to 203.4 ms.
				FFTWindowTime = ((gridFreqCustomValue < 51.0f) ? 50 : 60) / (double)gridFreqCustomValue;
				FFTWindowTime *= 200.0;
			}

			return Math.Round(FFTWindowTime, 1).ToString() + " " + Properties.Resources.MillisecondsAbbreviation;
		}
	}

	/// <summary>
	/// Summary description for XMLNameAttribute.
	/// </summary>
	public class XMLNameAttribute : Attribute
	{
		public string XMLName;

		public XMLNameAttribute(String xmlName)
		{
			this.XMLName = xmlName;
		}
	}

	/// <summary>
	/// Summary description for LevelAttribute.
	/// </summary>
	[global::System.Serializable]
	public class LevelAttribute : Attribute
	{
		public int Level;

		public LevelAttribute(int level)
		{
			this.Level = level;
		}
	}

	public static class PQUInputs
	{
		public static bool IsVoltage(PQUInput pquInput)
		{
			// The phase voltages, the line voltages and the neutral voltage count as voltages;
			// currents, powers and group inputs return false.
			if (pquInput == PQUInput.PhaseVoltage1 ||
				pquInput == PQUInput.PhaseVoltage2 ||
				pquInput == PQUInput.PhaseVoltage3 ||
				pquInput == PQUInput.LineVoltage12 ||
				pquInput == PQUInput.LineVoltage23 ||
				pquInput == PQUInput.LineVoltage31 ||
				pquInput == PQUInput.PhaseVoltageN)
				return true;

			return false;
		}
	}

	public static class TrueFalseTranslater
	{
		public static string GetString(bool val)
		{
			// The text comes from the TypeDescriptor converter for bool rather than from
			// bool.ToString, so whichever converter is registered for bool decides the wording.
			TypeConverter boolconvert = TypeDescriptor.GetConverter(typeof(bool));
			return (string)boolconvert.ConvertTo(val, typeof(string));
		}
	}
}
