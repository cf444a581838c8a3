namespace cytaRio.Shared.Units
{
	public enum UnitCategory
	{
		/// <summary>
		/// Member order sets the underlying values from zero upward, so insert new categories only
		/// at the end.
		/// </summary>
		None, General, Length, Area, Volume, Velocity, Acceleration, Weight, Force, Pressure, Energy, Power, FlowRate, Temperature, Electrical, Time,

		// Members named by the parts that use this enum; new values follow the stored ones.
		Undefined = None,

	}
}
