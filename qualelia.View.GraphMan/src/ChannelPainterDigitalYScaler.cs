namespace qualelia.View.GraphMan
{
	/// <summary>
	/// Y-scaler for digital data. Output is either low or high.
	/// </summary>
	internal class ChannelPainterDigitalYScaler : IChannelPainterYScaler
	{
		private readonly float digYvalLow;
		private readonly float digYvalHigh;

		public ChannelPainterDigitalYScaler(float digYvalLow, float digYvalHigh)
		{
			this.digYvalLow = digYvalLow;
			this.digYvalHigh = digYvalHigh;
		}

		#region IChannelPainterYScaler Members

		/// <summary>
		/// Values of 0.5 and above count as high, anything lower, as low; NaN compares false and so
		/// draws as low.
		/// </summary>
		public float ToPixel(double y)
		{
			return y >= 0.5 ? this.digYvalHigh : this.digYvalLow;
		}
		#endregion
	}
}
