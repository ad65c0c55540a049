/*
 * Converts between latitude/longitude in degrees and Mercator pixel coordinates measured at zoom
 * 21, scaled to the requested zoom. LToX/LToY project and XToL/YToL invert, Adjust combines them
 * relative to a reference point (x, y), and LLToXY, XYToLL and BBox only pick its direction.
 * getInstance creates one shared instance on first use.
 */
using System;

namespace GalleDor
{
	internal class Map2pixel
	{
		private static Map2pixel instance = null;
		private double offset = 268435456;
		private const double PiDiv180 = 0.01745329251994329509;
		private const double OneRad = 57.29577951308232;
		private int MaxZoom = 21;
		private double radius;

		public static Map2pixel getInstance()                              
		{
			if (instance == null)
			{
				instance = new Map2pixel();
			}
			return instance;
		}
		private Map2pixel()
		{

			// With radius = offset / π, longitude 0 maps to pixel offset and longitude 180 maps to
			// 2 × offset.
			radius = offset / Math.PI;		

		}

		/// <summary>
		/// When w is true, (X, Y) is a point in degrees and the result is its pixel distance from
		/// (x, y) at zoom z. When w is false, (X, Y) is a pixel offset from (x, y) and the result
		/// is in degrees. Both components are negated before returning.
		/// </summary>
		public double[] Adjust(double X, double Y, double x, double y, int z, bool w)
		{
			double[] tempArray = new double[2];

			if (w)
			{
				// The zoom-21 distance is divided by 2^(21 − z), so at z = 19 a 400-pixel
				// difference becomes 100.
				x = Math.Round((this.LToX(X) - this.LToX(x)) /Math.Pow(2, MaxZoom - z));
				y = Math.Round((this.LToY(Y) - this.LToY(y)) /Math.Pow(2, MaxZoom - z));
			}
			else
			{
				// X is truncated to int and shifted left by 21 − z, which scales a zoom-z offset
				// up to zoom 21 before projecting back.
				x = this.XToL(this.LToX(x) + ((int)X << (MaxZoom - z)));
				y = this.YToL(this.LToY(y) + ((int)Y << (MaxZoom - z)));
			}

			tempArray[0] = -x;
			tempArray[1] = -y;
			return tempArray;
		}

		private double LToX(double x)
		{
			return Math.Round(offset + radius * x * PiDiv180);
		}

		private double LToY(double y)
		{
			// Because of the subtraction, y grows southward, so northern latitudes get values
			// below offset.
			return Math.Round(offset - radius * Math.Log((1+Math.Sin(y * PiDiv180)) / (1 - Math.Sin(y * PiDiv180))) / 2);
		}

		private double XToL(double x)
		{
			return (Math.Round(x) - offset) / radius * OneRad;
		}

		private double YToL(double y)
		{
			return (Math.PI/2 - 2 * Math.Atan(Math.Exp((Math.Round(y) - offset) / radius))) * OneRad;
		}

		public double[] XYToLL(double X, double Y, double x, double y, int z)
		{
			return this.Adjust(X, Y, x, y, z, false);
		}

		public double[] LLToXY(double X, double Y, double x, double y, int z)
		{
			return this.Adjust(X, Y, x, y, z, true);
		}

		/// <summary>
		/// Calls Adjust with (−X, +Y) and (+X, −Y), which gives opposite corners of a box around
		/// (x, y).
		/// </summary>
		public double[][] BBox(double X, double Y, double x, double y, int z)
		{
			double[][] tempArray = new double[2][];
			tempArray[0] = this.Adjust(0-X, 0+Y, x, y, z, false);
			tempArray[1] = this.Adjust(0+X, 0-Y, x, y, z, false);
			return tempArray;
		}
	}
}
