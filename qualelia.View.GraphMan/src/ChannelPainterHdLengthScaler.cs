using System;

namespace qualelia.View.GraphMan
{
	/// <summary>
	/// X-scaler based on HD scaling
	/// </summary>
	internal class ChannelPainterHdLengthScaler : IChannelPainterXScaler
	{
		private readonly HdLengthAxis axis;

		public ChannelPainterHdLengthScaler(HdLengthAxis axis)
		{
			this.axis = axis;
		}

		#region IChannelPainterXScaler Members

		/// <summary>
		/// Scaling is left to the axis, which need not be linear.
		/// </summary>
		public float ToPixel(double x)
		{
			return (float)axis.ScaleToPixel(x);
		}

		public int BeginSegmentPixel { get; set; }

		public int EndSegmentPixel { get; set; }

		public int PixelRange { get; set; }

		/// <summary>
		/// Shift to start drawing 2 pixel left
		/// </summary>
		public double StartShift
		{
			get
			{
				// Uses only the axis slope, so the shift is two pixels only where the axis is
				// close to linear.
				double ax, bx;
				axis.GetScalingFactors(out ax, out bx);
				return Math.Abs(2.0 / ax);
			}
		}

		#endregion
	}
}
