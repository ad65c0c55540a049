// Draws two map tiles side by side with ImageLoader and prints the colours shown on the screen.
using System;
using System.Drawing;
using System.IO;
using MapViewer;

class MapViewerExample
{
	static void Main()
	{
		string prefix = Path.Combine(Path.GetTempPath(), "tile");
		Color[] colors = { Color.Red, Color.Lime };
		for (int i = 0; i < 2; i++)
		{
			using (Bitmap tile = new Bitmap(100, 80))
			{
				using (Graphics g = Graphics.FromImage(tile)) g.Clear(colors[i]);
				// The files are tile0000.png and tile0100.png in the temp folder: the prefix, then
				// the index as two digits, then 00.
				tile.Save(prefix + i.ToString("00") + "00.png");
			}
		}
		ImageLoader loader = new ImageLoader();
		loader.FilePathPrefix = prefix;
		loader.FilePathSuffix = ".png";
		loader.SingleImageSize = new Size(100, 80);
		loader.ScreenSize = new Size(50, 40);
		loader.Zoom = 1;
		// If the two 100 by 80 tiles lie side by side, x 100 is where the red one ends and the
		// lime one begins, and y 40 is half their height.
		loader.Center = new Point(100, 40);
		loader.ReloadBitmaps();
		Bitmap screen = loader.getDstBitmap();
		Console.WriteLine("left: " + screen.GetPixel(5, 20) + ", right: " + screen.GetPixel(45, 20));
	}
}
