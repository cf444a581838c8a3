using System;

namespace qualelia.View.GraphMan
{
	/// <summary>
	/// X-scaler based on y=ax+b scaling
	/// </summary>
	internal class ChannelPainterXScaler : IChannelPainterXScaler
	{
		private readonly double ax;
		private readonly double bx;

		public ChannelPainterXScaler(double ax, double bx)
		{
			this.ax = ax;
			this.bx = bx;
		}

		#region IChannelPainterXScaler Members

		public int PixelRange { get; set; }

		public int BeginSegmentPixel { get; set; }

		public int EndSegmentPixel { get; set; }

		/// <summary>
		/// Linear map; example: ax 2, bx 10 puts x 5 at pixel 20.
		/// </summary>
		public float ToPixel(double x)
		{
			return (float)(ax * x + bx);
		}

		/// <summary>
		/// Shift to start drawing 2 pixel left
		/// </summary>
		public double StartShift { get { return Math.Abs(2.0 / ax); } }

		#endregion
	}
}
