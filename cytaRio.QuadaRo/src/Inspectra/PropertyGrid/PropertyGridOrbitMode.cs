namespace cytaRio.QuadaRo.Inspectra.PropertyGrid
{
	/// <summary>
	/// Selects whether the property grid shows signals or calculations.
	/// </summary>
	public enum PropertyGridOrbitMode
	{
		Signals,
		Calculations,
		// The sensor/signal configuration rows.
		Configuration = Signals,
	}
}
