/*
 * Maps a Y value to a pixel by taking its base-10 logarithm, then applying factor ay and offset
 * by.
 */
using System;

namespace qualelia.View.GraphMan
{
	/// <summary>
	/// Y-scaler taking logarithms.
	/// </summary>
	internal class ChannelPainterLogYScaler : IChannelPainterYScaler
	{
		private readonly double ay;
		private readonly double by;

		public ChannelPainterLogYScaler(double ay, double by)
		{
			this.ay = ay;
			this.by = by;
		}

		#region IChannelPainterYScaler Members

		public float ToPixel(double y)
		{
			// Values below 1e-9, including zero and negatives, become -9, keeping Log10 away from
			// non-positive input.
			if(y < 0.000000001)
				y = -9.0;
			else
				y = Math.Log10(y);
			return (float)(ay * y + by);
		}

		#endregion
	}
}
