/*
 * Simple mutable point types: PolarPoint holds latitude and longitude, and PixelPoint holds x and
 * y. Both default to zero.
 */
namespace LinearLeastLquares
{
	internal class PolarPoint
	{
		public PolarPoint()
		{
			mLatitude = 0;
			mLongitude = 0;
		}

		/// <summary>
		/// Values are stored as given, and no range is enforced on latitude, longitude or pixel
		/// coordinates.
		/// </summary>
		public PolarPoint(double pLatitude, double pLongitude)
		{
			mLatitude = pLatitude;
			mLongitude = pLongitude;
  		}

		public double Latitude
		{
			get { return mLatitude; }
			set { mLatitude = value; }
		}

		public double Longitude
		{
			get { return mLongitude; }
			set { mLongitude = value; }
		}

		private double mLongitude;
		private double mLatitude;
	}
  
	internal class PixelPoint
	{
		public PixelPoint()
		{
			mX = 0;
			mY = 0;
		}

		public PixelPoint(double pX, double pY)
		{
			mX = pX;
			mY = pY;
		}

		public double X
		{
			get { return mX; }
			set { mX = value; }
		}

		public double Y
		{
			get { return mY; }
			set { mY = value; }
		}

		private double mX;
		private double mY;
	}
}
