/*
 * Maps a Y value linearly to a pixel as ay*y+by; for example, ay=-2 and by=100 turn y=10 into
 * pixel 80.
 */
namespace qualelia.View.GraphMan
{
	/// <summary>
	/// Y-scaler based on y=ay+b scaling
	/// </summary>
	internal class ChannelPainterYScaler : IChannelPainterYScaler
	{
		private readonly double ay;
		private readonly double by;

		public ChannelPainterYScaler(double ay, double by)
		{
			this.ay = ay;
			this.by = by;
		}

		#region IChannelPainterYScaler Members

		public float ToPixel(double y)
		{
			return (float)(ay * y + by);
		}

		#endregion
	}
}
