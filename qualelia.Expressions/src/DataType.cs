namespace qualelia.Expressions
{
	/// <summary>
	/// Native type of the samples an iterator gives; within this part it stands before the
	/// server's qualelia.DataType.
	/// </summary>
	public enum DataType
	{
		Float,
		Bool,
		Text,
		/// <summary>A digital sample; the same as Bool.</summary>
		Bit = Bool
	}

	public static class DataTypeExt
	{
		public static bool IsText(this DataType type)
		{
			return type == DataType.Text;
		}
	}
}
