using System;
using System.Drawing;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("GalleDor.Tests")]

namespace MapViewer
{
	/// <summary>
	/// Something drawn over the map tiles, handed to ImageLoader.Layers by its caller.
	/// </summary>
	internal abstract class Layer
	{
		/// <summary>
		/// pBitmap holds the tiles of pArea, in full-size mosaic pixels, shrunk by pZoom.
		/// </summary>
		public abstract void Draw(Bitmap pBitmap, Rectangle pArea, int pZoom);
	}
}
