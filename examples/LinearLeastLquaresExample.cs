// Smooths a short GPS track with PointsFilter: each output latitude is the mean of the last two.
using System;
using LinearLeastLquares;

class LinearLeastLquaresExample
{
	static void Main()
	{
		PolarPoint[] track = { new PolarPoint(32.0850, 34.7810), new PolarPoint(32.0856, 34.7814), new PolarPoint(32.0858, 34.7820) };
		PointsFilter latitudes = new PointsFilter(new double[] { 0.5, 0.5 });
		PointsFilter longitudes = new PointsFilter(new double[] { 0.5, 0.5 });
		foreach (PolarPoint point in track)
		{
			PixelPoint smoothed = new PixelPoint(latitudes.Calculate(point.Latitude), longitudes.Calculate(point.Longitude));
			Console.WriteLine("{0},{1} -> {2},{3}", point.Latitude, point.Longitude, smoothed.X, smoothed.Y);
		}
	}
}
