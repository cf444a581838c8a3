namespace qualelia.Expressions.Functions
{
	/// <summary>
	/// Values of a function's Reset argument: 0 runs normally; 1 stops and clears the output, and
	/// leaving it restarts at the current sample; 3 gives the result of the samples so far. Any
	/// other value holds the output.
	/// </summary>
	public enum ResetFunction
	{
		Normal = 0,
		Stop = 1,
		Clear = Stop,
		Calculate = 3
	}
}
