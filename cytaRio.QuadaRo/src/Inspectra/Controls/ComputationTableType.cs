namespace cytaRio.QuadaRo.Inspectra.Controls
{
	/// <summary>
	/// The kind of data a computation table holds.
	/// </summary>
	public enum ComputationTableType
	{
		Analog,
		Digital,
		AnalogIndicators,
		// The non-analog table (callers pass it for !bAnalog).
		Numeric = Digital,
	}
}
