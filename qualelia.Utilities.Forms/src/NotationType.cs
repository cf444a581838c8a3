namespace qualelia.Utilities.Forms
{
	/// <summary>
	/// How a FormattedNumericUpDown shows its value. Decimal and Scientific force that notation;
	/// every other member shows the best one (Best).
	/// </summary>
	public enum NotationType
	{
		Best,
		Decimal,
		Scientific,
		Auto,
		Free,
		Standard,
		Standart = Standard,
		Fixed,
		General,
		Integer,
		None,
		Percent,
		Quite,
		Relative,
		SI,
		System,
		Engineering
	}
}
