using System.Globalization;

namespace qualelia.IoConfiguration
{
	/// <summary>
	/// Number format of a custom technostring field: at least NrDigits integer digits (zero
	/// padded), NrDecimals decimals (at most that many when RemoveTrailingZeros), '.' or ',' as
	/// separator and the sign shown before values that are not negative.
	/// </summary>
	public class CustomTechnoFormat
	{
		public static readonly NumberFormatInfo NFI_Point = new NumberFormatInfo { NumberDecimalSeparator = ".", NumberGroupSeparator = "" };
		private static readonly NumberFormatInfo NFI_Comma = new NumberFormatInfo { NumberDecimalSeparator = ",", NumberGroupSeparator = "" };

		public int NrDigits = 1;
		public int NrDecimals;
		public CustomTechnoPlusSign PlusSign = CustomTechnoPlusSign.Minus;
		public bool UseComma;
		public bool RemoveTrailingZeros;

		public string Format(double value)
		{
			string pattern = new string('0', System.Math.Max(1, NrDigits));
			if (NrDecimals > 0)
				pattern += "." + new string(RemoveTrailingZeros ? '#' : '0', NrDecimals);
			string text = value.ToString(pattern, UseComma ? NFI_Comma : NFI_Point);
			if (value >= 0 && PlusSign == CustomTechnoPlusSign.ShowSpace)
				return " " + text;
			if (value >= 0 && PlusSign == CustomTechnoPlusSign.ShowPlus)
				return "+" + text;
			return text;
		}
	}
}
