/*
 * These are plain value holders that pair data coordinates with pixel coordinates: BarBin holds a
 * bar's center value, its pixel span and its height, and PointBin holds one data point and its
 * pixel.
 */
namespace qualelia.View.FFT
{
	internal struct BarBin
	{
		public double xCenter;
		public double y;
		public int pxX1;
		public int pxX2;
		public int pxY;

		public BarBin(double xCenter, int pxX1, int pxX2, double y, int pxY)
		{
			this.xCenter = xCenter;
			this.pxX1    = pxX1;
			this.pxX2    = pxX2;
			this.y       = y;
			this.pxY     = pxY;
		}
	}



	internal struct PointBin
	{
		public double x;
		public double y;
		public int pxX;
		public int pxY;

		public PointBin(double x, double y, int pxX, int pxY)
		{
			this.x   = x;
			this.y   = y;
			this.pxX = pxX;
			this.pxY = pxY;
		}
	}
}
