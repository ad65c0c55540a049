/*
 * Builds a screen-sized view of a large map stored as tile image files. Center, Zoom and
 * ScreenSize define a source rectangle in whole-map pixels. ReloadBitmaps finds the tiles that
 * rectangle touches, shrinks them into one tile-sized mosaic, paints the Layers over a copy, and
 * stretches the needed part onto the bitmap returned by getDstBitmap. The last loaded tile set is
 * remembered, so tiles are read again only when the set changes. The view properties should be set
 * before ReloadBitmaps is called.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Drawing.Imaging;
using System.Reflection;

namespace MapViewer
{
	/// <summary>
	/// ImageLoader
	/// </summary>
	internal class ImageLoader
	{
		public ImageLoader()
		{
			// Default tile size. The mosaic bitmap always has the size of one tile.
			mSingleImageSize.Width = 1204;
			mSingleImageSize.Height = 838;
			mSrcBitmap = new Bitmap(mSingleImageSize.Width , mSingleImageSize.Height ,PixelFormat.Format24bppRgb);
			mHashedFiles = new Hashtable();
			mAssembly=Assembly.GetExecutingAssembly();
			mLayers = new ArrayList();
		}

		private void RecalculateSrcBitmap()
		{
			mSrcBitmap.Dispose();
			mSrcBitmap = new Bitmap(mSingleImageSize.Width , mSingleImageSize.Height ,PixelFormat.Format24bppRgb);
			// Emptying the name cache forces the next reload to read the tiles again at the new
			// size.
			mHashedFiles = new Hashtable();
			
		}

		/// <summary>
		/// The Screen Size
		/// </summary>
		public Size ScreenSize
		{
			get
			{
				return mScreenSize;
			}
			// Setting the view only recomputes mSrcRect, and nothing is redrawn until
			// ReloadBitmaps is called.
			set
			{
				mScreenSize = value;
				RecalculateRect();
			}
		}

		/// <summary>
		/// The Size of an imported image single picture
		/// </summary>
		public Size SingleImageSize
		{
			get
			{
				return mSingleImageSize;
			}
			set
			{
				mSingleImageSize = value;
				RecalculateSrcBitmap();
			}
		}

		/// <summary>
		/// The Origin of this screen
		/// </summary>
		public Point Center
		{
			get
			{
				return mCenter;
			}
			set
			{
				mCenter = value;
				RecalculateRect();
			}
		}

		/// <summary>
		/// The Zoom of this screen
		/// The image will be stretched zoom times in width and height
		/// </summary>
		public double Zoom
		{
			get

			{
				return mZoom;
			}
			set
			{
				mZoom = value;
				RecalculateRect();
			}
		}

		public string FilePathSuffix
		{
			get
			{
				return mFilePathSuffix;
			}
			set
			{
				mFilePathSuffix = value;
			}
			
		}

		public string FilePathPrefix
		{
			get
			{
				return mFilePathPrefix;
			}
			set
			{
				mFilePathPrefix = value;
			}
		}

		private void RecalculateRect()
		{
			// This is a rectangle of Zoom × screen size centred on Center. Example: a 240×320
			// screen with Zoom 2 and Center (1000, 1000) gives (760, 680, 480, 640). Width / 2 is
			// integer division, so an odd width loses half a pixel before scaling.
			mSrcRect.X = mCenter.X - (int)(mScreenSize.Width / 2 * mZoom);
			mSrcRect.Y = mCenter.Y - (int)(mScreenSize.Height / 2 * mZoom);
			mSrcRect.Width = (int)(mScreenSize.Width * mZoom);
			mSrcRect.Height = (int)(mScreenSize.Height * mZoom);
		}

		private bool CheckFileNames(String[] pNames)
		{
			bool lRes = true;
			
			foreach (String name in pNames)
			{
				// The result is true only when every wanted name is cached and the counts match,
				// meaning the same tile set is already loaded.
				lRes = lRes &&( mHashedFiles.ContainsKey(name));
			}
			
			lRes = lRes && (pNames.Length == mHashedFiles.Keys.Count);
			return lRes;
		}


		private bool ReloadSrcBitmap()
		{
			 // Tile columns and rows come from integer division. Right and Bottom are exclusive
			 // edges, so a rectangle that ends exactly on a tile boundary still pulls in the next
			 // tile. With the example rectangle and 1204×838 tiles, this gives columns 0–1 and
			 // rows 0–1.
			 int lMinWidth = mSrcRect.X / mSingleImageSize.Width;
			 int lMaxWidth = mSrcRect.Right / mSingleImageSize.Width;
			 int lMinHeight = mSrcRect.Y  / mSingleImageSize.Height ;
			 int lMaxHeight = mSrcRect.Bottom / mSingleImageSize.Height;
			 
			 
			 String[] lNewFileNames = new String[(lMaxWidth - lMinWidth + 1) * (lMaxHeight - lMinHeight + 1) ];
			   
			 
			 int lNewFileNamesIndex = 0;
		     for(int i = lMinWidth ; i <= lMaxWidth ; i++)
			 {
				 for (int j = lMinHeight; j <= lMaxHeight ;j++)
				 {
					 // Each name is the prefix, a two-digit column, a two-digit row and the
					 // suffix, so column 3, row 12 becomes prefix + "0312" + suffix.
					 String lFileName = mFilePathPrefix + i.ToString("00") + j.ToString("00") + mFilePathSuffix;  
					 lNewFileNames[lNewFileNamesIndex++] = lFileName;
				 }
			 }
			 // If these are the same tiles as last time, the mosaic is kept and false reports that
			 // nothing was reloaded.
			 if (CheckFileNames(lNewFileNames))
				 return false;
			 mHashedFiles.Clear();
			 
			 // The larger of the column and row counts is the shrink factor, so the whole grid
			 // fits in one tile-sized bitmap. For a 2×2 grid, each tile is drawn at half size.
			 int lZoomMax = Math.Max(lMaxWidth - lMinWidth + 1,lMaxHeight - lMinHeight + 1);
			if (lZoomMax <=1)
				mSrcBitmapZoom = 1;
			else 
				mSrcBitmapZoom = lZoomMax;
			
			 Graphics g = Graphics.FromImage(mSrcBitmap);
			 // The whole-map pixels covered by the grid, which each layer receives so it can place
			 // its drawing.
			 mSrcBitmapRect = new Rectangle(lMinWidth * mSingleImageSize.Width  ,lMinHeight * mSingleImageSize.Height , (lMaxWidth - lMinWidth + 1)  * mSingleImageSize.Width ,(lMaxHeight - lMinHeight + 1) * mSingleImageSize.Height);
			if (mSrcBitmapWithLayers != null)
				mSrcBitmapWithLayers.Dispose();

			 for(int i = lMinWidth ; i <= lMaxWidth ; i++)
			 {
				 for (int j = lMinHeight; j <= lMaxHeight ;j++)
				 {
					 String lFileName = mFilePathPrefix + i.ToString("00") + j.ToString("00") + mFilePathSuffix;  

					// A missing or unreadable tile throws out of this method, and the cache
					// cleared above stays empty.
					Stream lStream = File.Open(lFileName,FileMode.Open,FileAccess.Read);
					Bitmap lBitmap = new Bitmap(lStream);
					Rectangle lTargetRect =  new Rectangle(
									(int)((i - lMinWidth) * mSingleImageSize.Width / mSrcBitmapZoom + 0.5),  
									(int)((j- lMinHeight) * mSingleImageSize.Height / mSrcBitmapZoom + 0.5) , 
									(int)(mSingleImageSize.Width / mSrcBitmapZoom + 0.5) ,
									(int)(mSingleImageSize.Height / mSrcBitmapZoom + 0.5));

					Rectangle lSourceRect = new Rectangle( 0 ,0 ,mSingleImageSize.Width , mSingleImageSize.Height);
					g.DrawImage(lBitmap, lTargetRect , lSourceRect , GraphicsUnit.Pixel );
					lBitmap.Dispose();
					lStream.Close();
				 }
				
			 }
			 g.Dispose();
			 // A blank layer canvas is made for each new grid, and DrawLayers fills it.
			 mSrcBitmapWithLayers = new Bitmap(mSingleImageSize.Width , mSingleImageSize.Height ,PixelFormat.Format24bppRgb);
			 // The names are kept only once every tile has loaded, so a failed load is tried again.
			 foreach(String fileName in lNewFileNames )
			 {
				 mHashedFiles.Add(fileName,fileName);
			 }
			 return true;
		}

		private void UpdateDstBitmap()
		{
			int lMinWidth = mSrcRect.X / mSingleImageSize.Width;
			int lMaxWidth = mSrcRect.Right / mSingleImageSize.Width;
			int lMinHeight = mSrcRect.Y  / mSingleImageSize.Height ;
			int lMaxHeight = mSrcRect.Bottom / mSingleImageSize.Height;

			if (mDstBitmap != null)
				mDstBitmap.Dispose();

			mDstBitmap = new Bitmap(mScreenSize.Width , mScreenSize.Height ,PixelFormat.Format24bppRgb);
			
			Rectangle lDst = new Rectangle(0,0, mScreenSize.Width, mScreenSize.Height);
			// Maps mSrcRect into the shrunken mosaic by subtracting the grid origin and dividing
			// by the shrink factor. For the example, (760, 680, 480, 640) with factor 2 becomes
			// (380, 340, 240, 320), which is stretched onto the 240×320 screen.
			Rectangle lSrc = new Rectangle(
				(int)((mSrcRect.X - mSingleImageSize.Width * lMinWidth) / mSrcBitmapZoom + 0.5),
				(int)((mSrcRect.Y - mSingleImageSize.Height * lMinHeight) / mSrcBitmapZoom + 0.5),
				(int)(mSrcRect.Width / mSrcBitmapZoom +0.5),
				(int)(mSrcRect.Height / mSrcBitmapZoom + 0.5));

			Graphics g = Graphics.FromImage(mDstBitmap);
			SolidBrush lBrush = new SolidBrush(Color.Black);
			// The black fill shows wherever the source rectangle runs past the mosaic.
			g.FillRectangle(lBrush,lDst);
			g.DrawImage(mSrcBitmapWithLayers , lDst , lSrc , GraphicsUnit.Pixel);
			g.Dispose();
			lBrush.Dispose();

		}

		public void ReloadBitmaps()
		{
			// Layers are redrawn when the tiles were reloaded or Layers was accessed since the
			// last draw. The destination bitmap is rebuilt on every call.
			if (!((this.ReloadSrcBitmap() == false) && (mLayerReferenced == false)))
				DrawLayers();
			UpdateDstBitmap();
		}
		public Bitmap getDstBitmap()
		{
			return mDstBitmap;
		}

		/// <summary>
		/// Layers
		/// </summary>
		public ArrayList Layers
		{
			get
			{
				// Handing out the list lets callers change it, so any access marks the layers for
				// redrawing.
				mLayerReferenced = true;
				return mLayers;
			}
			set
			{
				mLayerReferenced = true;
				mLayers = value;
			}
		}

		private void DrawLayers()
		{
			Graphics g = Graphics.FromImage(mSrcBitmapWithLayers);
			Rectangle lRect = new Rectangle(0, 0,mSrcBitmapWithLayers.Width , mSrcBitmapWithLayers.Height);
			// The plain mosaic is copied first, so drawing from earlier passes does not pile up.
			g.DrawImage(mSrcBitmap, lRect , lRect , GraphicsUnit.Pixel);
			foreach (Layer layer in mLayers)
			{
				// Each item is cast to Layer and drawn with the grid rectangle and the shrink
				// factor.
				layer.Draw(mSrcBitmapWithLayers ,mSrcBitmapRect, mSrcBitmapZoom);
			}
			
			mLayerReferenced = false;
			g.Dispose();

		}

		/***********Member Values******************/
		//The Drawing Frame Size
		private Size mScreenSize;
	
		//The Image Size of a single imported picture
		private Size mSingleImageSize;

		//Drawing Rectangle in source picture
		private Rectangle mSrcRect;

		//Drawing Rectangle center
		private Point mCenter;

		//draw zoom
		private double mZoom;

		//Hashed files of the last loaded picture
		private Hashtable mHashedFiles;
		//Source bitmap
		private Bitmap mSrcBitmap;
		private Bitmap mSrcBitmapWithLayers;
		/// <summary>
		/// The shrink factor of the current mosaic, which is at least 1.
		/// </summary>
		private int mSrcBitmapZoom;
		private Rectangle mSrcBitmapRect;
		//Destination bitmap
		private Bitmap mDstBitmap = null;

		//My Assembly
		private Assembly mAssembly = null;

		//Layers

		private ArrayList mLayers;

		//File Path prefix , input by the customer
		private String mFilePathPrefix = @"\My Documents\My Pictures\a";
		private String mFilePathSuffix = ".jpg";

		/// <summary>
		/// Starts as true, so the first ReloadBitmaps call draws the layers.
		/// </summary>
		private bool mLayerReferenced = true;
	
	}

}
