/*
 * Shows a full-screen map that follows the device's position, redrawn from a timer (2 s, or 15 s
 * after a failed fetch). Each tick reads the latest coordinates and places the user's icon on the
 * last fetched map image. The timer path asks the map service for a new image only when that icon
 * nears the map edge or no map is loaded. Coordinates move from mCurrent* (GPS reading) to
 * mPresented* (map centre), and after a successful fetch to mPrevPresented* for rollback. Frames
 * are composed off-screen with arrows, zoom bar and status bar, then copied to the screen in one
 * draw; taps pan, zoom or close.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Net;
using System.Runtime.InteropServices;

namespace GalleDor
{
	/// <summary>
	/// Borderless maximized form that draws everything itself through a Graphics bound to the
	/// window; the only child controls are created hidden.
	/// </summary>
	public class MapForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MainMenu mainMenu1;

        /// <summary>
        /// Zoom levels are kept within MIN_ZOOM..MAX_ZOOM by zoomIn, zoomOut and zoomChange, and
        /// the zoom slider is spaced in MAX_ZOOM steps.
        /// </summary>
        private const int MIN_ZOOM = 1;

        private const int MAX_ZOOM = 17;

        /// <summary>
        /// Level applied on the first read that brings a valid position after one without it.
        /// </summary>
        private const int DEFAULT_ZOOM = 13;

        /// <summary>
        /// Static and overwritten by GraphicsInit and ChangeLayout, so the initial 31 only stands
        /// until the first layout.
        /// </summary>
        private static int mIconsSize = 31;

        private static int mStatusSize = 24;

        /// <summary>
        /// Pixel position of the current GPS reading on the screen, worked out by
        /// GetScreenCoordinates; UpdateMapFrame centres the user's icon here.
        /// </summary>
        private static double[] mScreenCoord = new double[2];

        /// <summary>
        /// Latitude [0] and longitude [1] of the reference point, the centre of the last fetched
        /// map, from which screen offsets are measured.
        /// </summary>
        private static double[] mPrevnCoord = new double[2];

        /// <summary>
        /// Screen pixel where the reference point sits; each reset sets it to the screen centre.
        /// </summary>
        private static double[] mPrevScreenCoord = new double[2];

        //for map updating
        private static bool mFrameUpdated = true;

        //for zooming status
        private static bool mDrawZoomStatus = false;

        /// <summary>
        /// Zoom level in use; readCoordinates replaces this 1 with DEFAULT_ZOOM on a fix or
        /// MIN_ZOOM without one.
        /// </summary>
        private int mZoomLevel = 1;

        /// <summary>
        /// Zoom of the last successful fetch, restored by updateWebBrowser when a fetch fails.
        /// </summary>
        private int mPrevZoomLevel = 1;

        private System.Windows.Forms.PictureBox pictureBox3;

        private System.Windows.Forms.PictureBox PreferencesButton;

        /// <summary>
        /// Caps the requested map size: a screen wider or taller than 640 still gets a 640-pixel
        /// map, centred with background around it.
        /// </summary>
        private const int MAX_MAP_RESOLUTION_X = 640;

        private const int MAX_MAP_RESOLUTION_Y = 640;

        private const int MAX_MARKERS = 50;

        /// <summary>
        /// Inset from the map edge that defines the redraw rectangle: once the user's icon reaches
        /// within this many pixels of the map edge, readCoordinates fetches a new map.
        /// </summary>
        private const int MAP_BORDER = 20;

        private int mScreenWidth = 800;

        private int mScreenHeight = 800;

        private System.Windows.Forms.Button MapTypeButton;

        /// <summary>
        /// Not enabled by the designer; the constructor starts it, and updateWebBrowser and
        /// ChangeLayout stop it and start it again.
        /// </summary>
        protected internal System.Windows.Forms.Timer LocationUpdateTimer;

        /// <summary>
        /// Ticks every 10 s to reset the system idle timer.
        /// </summary>
        private System.Windows.Forms.Timer PreventSleepTimer;

        private double mLastLatitude = 0.0;

        private double mLastLongitude = 0.0;

        /// <summary>
        /// Follow mode: while true, readCoordinates moves the map centre to each new reading;
        /// panning turns it off and the current-position icon turns it back on.
        /// </summary>
        private bool mAutoUpdatePosition = true;

        /// <summary>
        /// True only after the last fetch succeeded; false makes readCoordinates fetch on every
        /// tick it runs in follow mode.
        /// </summary>
        private bool mMapDataAvailable = false;

        private bool mGpsSignalAvailable = true;

        /// <summary>
        /// Whether the latest read held a non-zero position; UpdateMapFrame uses it to choose
        /// between the no-GPS and no-map-data messages.
        /// </summary>
        private bool mWasGpsFix = false;

        /// <summary>
        /// Set last in the constructor, so Resize events raised during InitializeComponent do not
        /// reach ChangeLayout before the fields exist.
        /// </summary>
        private bool mFormInitialized = false;

        /// <summary>
        /// Lets ChangeLayout skip fetching a map if it runs before GraphicsInit has laid out the
        /// screen.
        /// </summary>
        private bool mGraphicsInitDone = false;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Windows CE call that restarts the system idle countdown, so the device does not suspend
        /// while the map is open.
        /// </summary>
        [DllImport("coredll", EntryPoint = "SystemIdleTimerReset")]
        extern static void SystemIdleTimerReset();

        /// <summary>
        /// Designer sets it enabled with a 15 s interval; its tick hides the zoom bar and stops it.
        /// </summary>
        protected internal System.Windows.Forms.Timer ZoomTimer;

        //current user status
        public StatusManager.eGpsStates GpsState;

        public System.Drawing.Bitmap bmpGpsState;

        public System.Drawing.Bitmap bmpServerState;

        //map related
        public System.Drawing.Bitmap mBmpCurrentMap;

        /// <summary>
        /// Fallback image shown when no map could be fetched; updateWebBrowser compares by
        /// reference so this bitmap is never disposed.
        /// </summary>
        public System.Drawing.Bitmap mBmpOffLineMap;

        //icons location
        private System.Drawing.Rectangle mIconMapLeftLocation;

        private System.Drawing.Rectangle mIconMapRightLocation;

        private System.Drawing.Rectangle mIconMapUpLocation;

        private System.Drawing.Rectangle mIconMapDownLocation;

        private System.Drawing.Rectangle mIconMapZoomInLocation;

        private System.Drawing.Rectangle mIconMapZoomOutLocation;

        private System.Drawing.Rectangle mIconMapWaitLocation;

        private System.Drawing.Rectangle mIconMapCloseLocation;

        private System.Drawing.Rectangle mIconMapMinimizeLocation;

        private System.Drawing.Rectangle mIconMapCurrentPositionLocation;

        private System.Drawing.Rectangle mNoMapDataLocation;

        private System.Drawing.Rectangle mNoGpsSignalLocation;
        
        //status bar
        private System.Drawing.Rectangle mGpsStatusLocation;

        private System.Drawing.Rectangle mServerStatusLocation;

        private System.Drawing.Rectangle mStatusBarLocation;

        private System.Drawing.Rectangle mBatteryStatusLocation;

        private System.Drawing.Rectangle mInternetStatusLocation;

        private System.Drawing.Rectangle mIconMapZoomBarLocation;

        private System.Drawing.Rectangle mIconMapZoomSlideLocation;

        private System.Drawing.Rectangle mAccelStatusLocation;

        //transparent handling
        private System.Drawing.Imaging.ImageAttributes mTransparentImageAttr;

        //end icon file related
        private ImageDB mBmpHndlr;

        private System.Drawing.Graphics mMapGraphics;

        /// <summary>
        /// Created once from the form with CreateGraphics and used for all on-screen drawing;
        /// released in Dispose.
        /// </summary>
        private System.Drawing.Graphics mGraphics;

        //map related variables
        private double mCurrentLatitude;

        /// <summary>
        /// mCurrentLatitude/mCurrentLongitude hold the last GPS reading in degrees, while the
        /// presented pair below is the map centre, which differs after panning.
        /// </summary>
        private double mCurrentLongitude;

        /// <summary>
        /// Centre sent to the map service; readCoordinates overwrites it with the GPS reading only
        /// in follow mode.
        /// </summary>
        private double mPresentedLatitude;

        private double mPresentedLongitude;

        /// <summary>
        /// Centre of the last successful fetch, restored when a later fetch fails.
        /// </summary>
        private double mPrevPresentedLatitude;

        private double mPrevPresentedLongitude;

        /// <summary>
        /// Static, so it is shared by every MapForm; PositionUpdated uses it to allow one fetch
        /// without GPS signal.
        /// </summary>
        private static bool FirstMapUpdate;

        /// <summary>
        /// Ten colour names indexed by a parking timeout capped at 9 in getParkingMarkers.
        /// </summary>
        public string[] mMarkerColors;

        private Map2pixel mMap2pixelHandler;

        private HomeForm mMainForm;

        private CoordinatesDB.CoordStruct mCurrCoordinates;

        private CoordinatesDB mCoordinates;

        private StatusManager mStatusManager;

        private int mZoomSlideX;

        //map frame location
        private int mMapMinX;

        /// <summary>
        /// mMapMinX..mMapMaxX and mMapMinY..mMapMaxY form the redraw rectangle, the map area shrunk
        /// by MAP_BORDER on each side.
        /// </summary>
        private int mMapMinY;

        private int mMapMaxX;

        private int mMapMaxY;

        /// <summary>
        /// Side of the square areas holding the no-GPS and no-map-data messages.
        /// </summary>
        private int mMsgSize;

        private int mMapHeight;

        private int mMapWidth;

        #region "Constructor, init and view related"
		/// <summary>
		/// InitializeComponent must come before CreateGraphics and GraphicsInit, which need the
		/// form's bounds, and before the timers are enabled, since it creates them.
		/// </summary>
		public MapForm(HomeForm mainForm)
		{
			mTransparentImageAttr = new System.Drawing.Imaging.ImageAttributes();
            mBmpHndlr = ImageDB.getInstance();
            FirstMapUpdate = true;
            mMainForm = mainForm;
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
			// Bound to the window for the life of the form; drawWait, UpdateMapFrame and
			// OnMouseDown draw through it.
			mGraphics = this.CreateGraphics();
            GraphicsInit();
            mMarkerColors = new string[10];
            // Fills indexes 0 to 9 only, so GetMarkerColor's default colour never enters the
            // table.
            for (int i = 0; i < 10; i++)
            {
                mMarkerColors[i] = GetMarkerColor(i);
            }
            mAutoUpdatePosition = true;
            mPrevZoomLevel = DEFAULT_ZOOM;
            mCoordinates = CoordinatesDB.getInstance();
            mStatusManager = StatusManager.getInstance();
            mCurrCoordinates = mCoordinates.GetLastViewedCoordinates();
            mMap2pixelHandler = Map2pixel.getInstance();
            mBmpCurrentMap = mBmpHndlr.BmpOffLineMap();
            // Both fields point at the same bitmap until the first successful fetch replaces
            // mBmpCurrentMap.
            mBmpOffLineMap = mBmpCurrentMap;
            mMapGraphics = Graphics.FromImage(mBmpCurrentMap);
            mCurrentLatitude = 0.0;
            mCurrentLongitude = 0.0;
            mPresentedLatitude = 0.0;
            mPresentedLongitude = 0.0;
            mPrevPresentedLatitude = 0.0;
            mPrevPresentedLongitude = 0.0;
            mPrevnCoord[0] = mCurrentLatitude;
            mPrevnCoord[1] = mCurrentLongitude;
            // Timers start after every field is set, since a tick calls readCoordinates, which
            // uses all of them.
            LocationUpdateTimer.Enabled = true;
            PreventSleepTimer.Enabled = true;
            mFormInitialized = true;
        }

        /// <summary>
        /// Derives every screen rectangle from the form's current bounds; ChangeLayout repeats most
        /// of these formulas when the width changes.
        /// </summary>
        private void GraphicsInit()
        {
            // Bottom+Top and Left+Right equal the height and width when the form sits at the
            // origin, as the designer places it.
            mScreenHeight = this.Bottom + this.Top;
            mScreenWidth = this.Left + this.Right;
            // Example with a 240x320 screen: map 240x320, so the redraw rectangle becomes X
            // 20..220 and Y 20..300.
            mMapHeight = Math.Min(mScreenHeight, MAX_MAP_RESOLUTION_Y);
            mMapWidth = Math.Min(mScreenWidth, MAX_MAP_RESOLUTION_X);
            mMapMinX = mScreenWidth / 2 - mMapWidth / 2 + MAP_BORDER;
            mMapMinY = mScreenHeight / 2 - mMapHeight / 2 + MAP_BORDER;
            mMapMaxX = mScreenWidth / 2 + mMapWidth / 2 - MAP_BORDER;
            mMapMaxY = mScreenHeight / 2 + mMapHeight / 2 - MAP_BORDER;
            // Integer division runs before the 1.30 scale: for 240x320, 240/10 = 24, times 1.30 =
            // 31.2, cast to 31; status icons are 24.
            mIconsSize = (int)((Math.Min(mScreenHeight, mScreenWidth) / 10) * 1.30);
            mStatusSize = (Math.Min(mScreenHeight, mScreenWidth) / 10);
            mIconMapLeftLocation = new System.Drawing.Rectangle(0, mScreenHeight / 2 - mIconsSize / 2, mIconsSize, mIconsSize);
            mIconMapRightLocation = new System.Drawing.Rectangle(mScreenWidth - mIconsSize, mScreenHeight / 2 - mIconsSize / 2, mIconsSize, mIconsSize);
            mIconMapUpLocation = new System.Drawing.Rectangle(mScreenWidth / 2 - mIconsSize / 2, (int)(mIconsSize * 1.25), mIconsSize, mIconsSize);
            mIconMapDownLocation = new System.Drawing.Rectangle(mScreenWidth / 2 - mIconsSize / 2, mScreenHeight - 2 - (mIconsSize * 2), mIconsSize, mIconsSize);
            mIconMapZoomOutLocation = new System.Drawing.Rectangle(10, mScreenHeight - 2 - mIconsSize, mIconsSize, mIconsSize);
            // For a 240-wide screen with 31-pixel icons the bar starts at X 41 and is 240-62-20 =
            // 158 wide, ending where the zoom-in icon begins at 199.
            mIconMapZoomBarLocation = new System.Drawing.Rectangle(10 + mIconsSize, mScreenHeight - 2 - mIconsSize, mScreenWidth - mIconsSize * 2 - MAP_BORDER, mIconsSize);
            mIconMapZoomInLocation = new System.Drawing.Rectangle(mScreenWidth - 10 - mIconsSize, mScreenHeight - 2 - mIconsSize, mIconsSize, mIconsSize);
            // Slider step is (bar width - icon size) / MAX_ZOOM in integer pixels: (158-31)/17 =
            // 7, so zoom 1 puts the slider at 48 and zoom 13 at 132.
            mZoomSlideX = ((mIconMapZoomBarLocation.Width - mIconsSize) / MAX_ZOOM) * mZoomLevel + mIconMapZoomBarLocation.X;
            mIconMapZoomSlideLocation = new System.Drawing.Rectangle(mZoomSlideX, mScreenHeight - 2 - mIconsSize, mIconsSize, mIconsSize);
            mIconMapWaitLocation = new System.Drawing.Rectangle(mScreenWidth / 2 - mIconsSize, mScreenHeight / 2 - mIconsSize, mIconsSize * 2, mIconsSize * 2);
            mIconMapCloseLocation = new System.Drawing.Rectangle(mScreenWidth - mIconsSize - 6, mScreenHeight - 2 - mIconsSize * 2, mIconsSize, mIconsSize);
            mIconMapMinimizeLocation = new System.Drawing.Rectangle(6, 46, mIconsSize, mIconsSize);
            mIconMapCurrentPositionLocation = new System.Drawing.Rectangle(6, mScreenHeight - 2 - (mIconsSize * 2), mIconsSize, mIconsSize);
            // Message bitmaps are scaled against a 480-pixel reference: a 240-pixel short side
            // draws them at half their width.
            mMsgSize = (int)((Math.Min(mScreenHeight, mScreenWidth) / 480.0) * mBmpHndlr.NoGpsSignalBmp().Width);
            mNoMapDataLocation = new System.Drawing.Rectangle(mScreenWidth / 2 - mMsgSize / 2, mScreenHeight / 2 - mMsgSize / 2 - 25, mMsgSize, mMsgSize);
            mNoGpsSignalLocation = new System.Drawing.Rectangle(mScreenWidth / 2 - mMsgSize / 2, mScreenHeight / 2 - mMsgSize / 2 + 25, mMsgSize, mMsgSize);
            mGpsStatusLocation = new System.Drawing.Rectangle(10, 2, mStatusSize, mStatusSize);
            mServerStatusLocation = new System.Drawing.Rectangle(10 + mStatusSize + 6, 2, mStatusSize, mStatusSize);
            mInternetStatusLocation = new System.Drawing.Rectangle(10 + (mStatusSize + 6) * 2, 2, mStatusSize, mStatusSize);
            mStatusBarLocation = new System.Drawing.Rectangle(0, 0, mScreenWidth, (int)(mStatusSize * 1.25));
            mBatteryStatusLocation = new System.Drawing.Rectangle(mScreenWidth - mStatusSize - 10, 2, mStatusSize, mStatusSize);
            mAccelStatusLocation = new System.Drawing.Rectangle(mScreenWidth - mStatusSize * 2 - 6 - 10, 2, mStatusSize, mStatusSize);
            // The top-left pixel colour of the left-arrow icon becomes the single transparent
            // colour for every DrawImage that uses this attribute set.
            mTransparentImageAttr.SetColorKey(mBmpHndlr.IconMapLeftBmp().GetPixel(0, 0), mBmpHndlr.IconMapLeftBmp().GetPixel(0, 0));
            // Start with the reference point at the screen centre, matching a map fetched centred
            // on the screen.
            mPrevScreenCoord[0] = mScreenWidth / 2;
            mPrevScreenCoord[1] = mScreenHeight / 2;
            mGraphicsInitDone = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // mGraphics came from CreateGraphics, so this form releases it here.
            if (disposing) mGraphics.Dispose();
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MapForm));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            this.ZoomTimer = new System.Windows.Forms.Timer();
            this.PreferencesButton = new System.Windows.Forms.PictureBox();
            this.MapTypeButton = new System.Windows.Forms.Button();
            this.LocationUpdateTimer = new System.Windows.Forms.Timer();
            this.PreventSleepTimer = new System.Windows.Forms.Timer();
            this.SuspendLayout();
            // 
            // pictureBox3
            // 
            this.pictureBox3.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.pictureBox3.BackColor = System.Drawing.SystemColors.WindowFrame;
            this.pictureBox3.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox3.Image")));
            this.pictureBox3.Location = new System.Drawing.Point(3, 61);
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.Size = new System.Drawing.Size(60, 197);
            this.pictureBox3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox3.Visible = false;
            // 
            // ZoomTimer
            // 
            this.ZoomTimer.Enabled = true;
            this.ZoomTimer.Interval = 15000;
            this.ZoomTimer.Tick += new System.EventHandler(this.ZoomTimer_Tick);
            // 
            // PreferencesButton
            // 
            this.PreferencesButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.PreferencesButton.Image = ((System.Drawing.Image)(resources.GetObject("PreferencesButton.Image")));
            this.PreferencesButton.Location = new System.Drawing.Point(176, 163);
            this.PreferencesButton.Name = "PreferencesButton";
            this.PreferencesButton.Size = new System.Drawing.Size(64, 64);
            this.PreferencesButton.Visible = false;
            this.PreferencesButton.Click += new System.EventHandler(this.PreferencesButton_Click);
            // 
            // MapTypeButton
            // 
            this.MapTypeButton.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(255)), ((System.Byte)(255)));
            this.MapTypeButton.Location = new System.Drawing.Point(171, 226);
            this.MapTypeButton.Name = "MapTypeButton";
            this.MapTypeButton.Size = new System.Drawing.Size(69, 32);
            this.MapTypeButton.TabIndex = 38;
            this.MapTypeButton.Text = "roadmap";
            this.MapTypeButton.Visible = false;
            this.MapTypeButton.Click += new System.EventHandler(this.MapTypeButton_Click);
            // 
            // LocationUpdateTimer
            // 
            this.LocationUpdateTimer.Interval = 2000;
            this.LocationUpdateTimer.Tick += new System.EventHandler(this.LocationUpdateTimer_Tick);
            // 
            // PreventSleepTimer
            // 
            this.PreventSleepTimer.Interval = 10000;
            this.PreventSleepTimer.Tick += new System.EventHandler(this.PreventSleepTimer_Tick);
            // 
            // MapForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.SystemColors.WindowFrame;
            this.ClientSize = new System.Drawing.Size(240, 320);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Controls.Add(this.MapTypeButton);
            this.Controls.Add(this.PreferencesButton);
            this.Controls.Add(this.pictureBox3);
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "MapForm";
            this.Text = "MapForm";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.MapForm_Load);
            this.Resize += new System.EventHandler(this.MapForm_Resize);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Checks the bounds after the form is shown maximized and lays out again if they differ
        /// from those the constructor used.
        /// </summary>
        private void MapForm_Load(object sender, System.EventArgs e)
        {
            int ScreenHeight = this.Bottom + this.Top;
            int ScreenWidth = this.Left + this.Right;
            if ((ScreenHeight != mScreenHeight) || (ScreenWidth != mScreenWidth))
            {
                ChangeLayout(ScreenWidth, ScreenHeight);
            }
        }
        public bool IsVisible()
        {
            return this.Visible;
        }
        #endregion


        #region "User action handling"
        /// <summary>
        /// Fetches a new map in follow mode when GPS is available; without signal it fetches only
        /// once per process, while FirstMapUpdate is still set.
        /// </summary>
        public void PositionUpdated()
        {
            if (mAutoUpdatePosition)
            {
                if (mGpsSignalAvailable)
                {
                    updateWebBrowser();
                    FirstMapUpdate = false;
                }
                else if (FirstMapUpdate == true)
                {
                    // Point the reference at the current reading so icon offsets are measured from
                    // the new map's centre.
                    mPrevnCoord[0] = mCurrentLatitude;
                    mPrevnCoord[1] = mCurrentLongitude;
                    updateWebBrowser();
                    FirstMapUpdate = false;
                }
            }
        }
        /// <summary>
        /// zoomIn and zoomOut change the level by one within the allowed range and refetch; at the
        /// limit the press does nothing.
        /// </summary>
        private void zoomIn()
        {
            if (mZoomLevel < MAX_ZOOM)
            {
                mZoomLevel++;
                updateWebBrowser();
            }
        }
        private void zoomOut()
        {
            if (mZoomLevel > MIN_ZOOM)
            {
                mZoomLevel--;
                updateWebBrowser();
            }
        }
        /// <summary>
        /// Converts a press on the zoom bar into a level, then refetches.
        /// </summary>
        private void zoomChange(int position)
        {
            mZoomSlideX = ((mIconMapZoomBarLocation.Width - mIconsSize) / MAX_ZOOM) * mZoomLevel + mIconMapZoomBarLocation.X;
            // Inverse of the slider formula with a 158-wide bar at X 41 and 31-pixel icons: a
            // press at X 100 gives (59*17)/127 = 7; a press at X 42 gives 0, clamped to MIN_ZOOM.
            mZoomLevel = ((position - mIconMapZoomBarLocation.X) * MAX_ZOOM / (mIconMapZoomBarLocation.Width - mIconsSize));
            if (mZoomLevel < MIN_ZOOM) mZoomLevel = MIN_ZOOM;
            if (mZoomLevel > MAX_ZOOM) mZoomLevel = MAX_ZOOM;

            updateWebBrowser();
        }
        private void closeForm()
        {
            // Stored scaled by 1,000,000 and truncated, the same scale readCoordinates divides by.
            // For example, 32.0853 becomes 32085300.
            mLastLatitude = mPresentedLatitude;
            // Saves the map centre, not the GPS reading, so a panned view is what gets stored.
            mLastLongitude = mPresentedLongitude;
            mCoordinates.SetLastViewedCoordinates((int)(mLastLatitude * 1000000), (int)(mLastLongitude * 1000000));
            // Timers stop before closing so no tick redraws a closing form.
            LocationUpdateTimer.Enabled = false;
            PreventSleepTimer.Enabled = false;
            // Tells the owning HomeForm the map is closing before this form closes.
            mMainForm.CloseMap();
            Close();
        }

        private void PreferencesButton_Click(object sender, EventArgs e)
        {
            // Each click opens a new preferences form without closing earlier ones.
            PreferencesForm pForm = new PreferencesForm(mMainForm);
            pForm.Show();
        }

        private void MapTypeButton_Click(object sender, EventArgs e)
        {
            string currMapType = MapTypeButton.Text;
            // Cycles to the map type that follows the button's label, stores it as the preference
            // ComposeUrl reads, and refetches.
            string nextMapType = PreferencesData.getInstance().getNextMapType(currMapType);
            MapTypeButton.Text = nextMapType;
            PreferencesData.getInstance().MapType = nextMapType;
            updateWebBrowser();
        }

        private void moveUp()
        {
            // Each pan moves the centre by half the span LocationUtil reports: with a latitude
            // span of 0.02 the centre shifts 0.01 degrees.
            mPresentedLatitude += LocationUtil.getInstance(mMainForm.UserId, mMainForm.mVersionName).getCurrentLatSpan() / 2.0;
            // Leaving follow mode stops later readCoordinates calls from moving the centre back to
            // the GPS position, and makes the current-position icon appear.
            mAutoUpdatePosition = false;
            updateWebBrowser();
        }
        private void moveDown()
        {
            mPresentedLatitude -= LocationUtil.getInstance(mMainForm.UserId, mMainForm.mVersionName).getCurrentLatSpan() / 2.0;
            mAutoUpdatePosition = false;
            updateWebBrowser();
        }
        private void moveRight()
        {
            mPresentedLongitude += LocationUtil.getInstance(mMainForm.UserId, mMainForm.mVersionName).getCurrentLongSpan() / 2.0;
            mAutoUpdatePosition = false;
            updateWebBrowser();
        }
        private void moveLeft()
        {
            mPresentedLongitude -= LocationUtil.getInstance(mMainForm.UserId, mMainForm.mVersionName).getCurrentLongSpan() / 2.0;
            mAutoUpdatePosition = false;
            updateWebBrowser();
        }
        /// <summary>
        /// Hides the zoom bar 15 s after it was shown; the next UpdateMapFrame draws without it.
        /// </summary>
        private void ZoomTimer_Tick(object sender, System.EventArgs e)
        {
            mDrawZoomStatus = false;
            ZoomTimer.Enabled = false;
        }
        #endregion

        #region "URL and Update"
        /// <summary>
        /// Builds a static map request of the form center=lat,long&amp;key&amp;maptype, then
        /// markers, &amp;size=WxH and &amp;zoom=N; the hl parameter is added only for Hebrew or
        /// English.
        /// </summary>
        private string ComposeUrl(double latitude, double longitude, int zoom, int xsize, int ysize)
        {
            string language = PreferencesData.getInstance().MapLanguage;
            string maptype = PreferencesData.getInstance().MapType;
            string strUrl = "http://maps.google.com/staticmap?center=";
            strUrl += Convert.ToString(latitude);
            strUrl += ",";
            strUrl += Convert.ToString(longitude);
            strUrl += "&key=YOUR_MAPS_API_KEY&maptype=";
            strUrl += maptype;
            // Adds the parking markers, or nothing when there are none.
            strUrl += getParkingMarkers();
            strUrl += "&size=";
            strUrl += Convert.ToString(xsize);
            strUrl += "x";
            strUrl += Convert.ToString(ysize);
            strUrl += "&zoom=";
            strUrl += Convert.ToString(zoom);
            if (language == "Hebrew") strUrl += "&hl=iw";
            if (language == "English") strUrl += "&hl=en";
            return strUrl;
        }
        #endregion

        #region "GUI view update"
        //called when a screen geometry is changed: MapForm_Load and MapForm_Resize.
        public void ChangeLayout(int screenWidth, int screenHeight)
        {
            // Only a change in width triggers a relayout; a change in height alone leaves the
            // layout as it is.
            bool layout_updates = screenWidth != mScreenWidth;
			if (layout_updates)
			{
                // The timer is stopped while the geometry changes and enabled again at the end.
                LocationUpdateTimer.Enabled = false;
                mIconsSize = (int)((Math.Min(screenHeight, screenWidth) / 10) * 1.30);
                mStatusSize = (Math.Min(screenHeight, screenWidth) / 10);
                mStatusBarLocation.Width = mScreenWidth;
                mScreenWidth = screenWidth;
                mScreenHeight = screenHeight;
                mIconMapLeftLocation.X = 0;
                mIconMapLeftLocation.Y = mScreenHeight / 2 - mIconsSize / 2;
                mIconMapRightLocation.X = mScreenWidth - mIconsSize;
                mIconMapRightLocation.Y = mScreenHeight / 2 - mIconsSize / 2;
                mIconMapUpLocation.X = mScreenWidth / 2 - mIconsSize / 2;
                mIconMapUpLocation.Y = (int)(mIconsSize * 1.25);
                mIconMapDownLocation.X = mScreenWidth / 2 - mIconsSize / 2;
                mIconMapDownLocation.Y = mScreenHeight - 2 - (mIconsSize * 2);
                mIconMapZoomOutLocation.X = 10;
                mIconMapZoomOutLocation.Y = mScreenHeight - 2 - mIconsSize;
                // The zoom bar is recreated with the same formulas as GraphicsInit, so the slider
                // step follows the new width.
                mIconMapZoomBarLocation = new System.Drawing.Rectangle(10 + mIconsSize, mScreenHeight - 2 - mIconsSize, mScreenWidth - mIconsSize * 2 - MAP_BORDER, mIconsSize);
                mIconMapZoomBarLocation.Width = mScreenWidth - mIconsSize * 2 - MAP_BORDER;
                mIconMapZoomBarLocation.Height = mIconsSize;
                mIconMapZoomBarLocation.X = 10 + mIconsSize;
                mIconMapZoomBarLocation.Y = mScreenHeight - 2 - mIconsSize;
                mIconMapZoomInLocation.X = mScreenWidth - 10 - mIconsSize;
                mIconMapZoomInLocation.Y = mScreenHeight - 2 - mIconsSize;
                mZoomSlideX = ((mIconMapZoomBarLocation.Width - mIconsSize) / MAX_ZOOM) * mZoomLevel + mIconMapZoomBarLocation.X;
                mIconMapZoomSlideLocation.X = mZoomSlideX;
                mIconMapZoomSlideLocation.Y = mScreenHeight - 2 - mIconsSize;
                mIconMapWaitLocation.X = mScreenWidth / 2 - mIconsSize;
                mIconMapWaitLocation.Y = mScreenHeight / 2 - mIconsSize;
                mIconMapCloseLocation.Y = mScreenHeight - 2 - mIconsSize * 2;
                mIconMapCloseLocation.X = mScreenWidth - mIconsSize - 6;
                mIconMapCurrentPositionLocation.Y = mScreenHeight - 2 -  mIconsSize * 2;
                mIconMapMinimizeLocation.X = mScreenWidth - mIconsSize;
                mIconMapMinimizeLocation.Y = mScreenHeight - mIconsSize;
                mNoMapDataLocation.X = mScreenWidth / 2 - mMsgSize / 2;
                mNoMapDataLocation.Y = mScreenHeight / 2 - mMsgSize / 2 - 25;
                mNoGpsSignalLocation.X = mScreenWidth / 2 - mMsgSize / 2;
                mNoGpsSignalLocation.Y = mScreenHeight / 2 - mMsgSize / 2 + 25;
                mBatteryStatusLocation.X = mScreenWidth - mStatusSize - 10;
                mAccelStatusLocation.X = mScreenWidth - mStatusSize * 2 - 6 - 10;
                mStatusBarLocation.Width = mScreenWidth;
                mMapHeight = Math.Min(mScreenHeight, MAX_MAP_RESOLUTION_Y);
                mMapWidth = Math.Min(mScreenWidth, MAX_MAP_RESOLUTION_X);
                mMapMinX = mScreenWidth / 2 - mMapWidth / 2 + MAP_BORDER;
                mMapMinY = mScreenHeight / 2 - mMapHeight / 2 + MAP_BORDER;
                mMapMaxX = mScreenWidth / 2 + mMapWidth / 2 - MAP_BORDER;
                mMapMaxY = mScreenHeight / 2 + mMapHeight / 2 - MAP_BORDER;
                // Before GraphicsInit has run, the layout is updated without fetching a map.
                if (mGraphicsInitDone)
                {
                    updateWebBrowser();
                }
                // Runs after updateWebBrowser, which may have changed the interval to 15 s on
                // failure; the interval is kept.
                LocationUpdateTimer.Enabled = true;
			}
        }

        /// <summary>
        /// Resize events that arrive before the constructor ends are dropped; ChangeLayout still
        /// ignores calls with the stored width.
        /// </summary>
        private void MapForm_Resize(object sender, System.EventArgs e)
        {
            int ScreenHeight = this.Bottom + this.Top;
            int ScreenWidth = this.Left + this.Right;
            if (mFormInitialized)
            {
                ChangeLayout(ScreenWidth, ScreenHeight);
            }
        }

        /// <summary>
        /// Left empty so the framework paints nothing; frames reach the screen only through
        /// UpdateMapFrame and the direct draws in drawWait and OnMouseDown.
        /// </summary>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
        }

        /// <summary>
        /// Prepare the new image.
        /// </summary>
        private void updateWebBrowser()
        {
            // The wait icon goes straight to the screen because the request below blocks until the
            // image arrives.
            drawWait();
            // Stopped for the fetch and enabled again on each exit path with an interval based on
            // the outcome.
            LocationUpdateTimer.Enabled = false;
            try
            {
                // Reports the new centre, size and zoom to LocationUtil; if this throws, the timer
                // is enabled and the fetch still goes ahead.
                LocationUtil.getInstance(mMainForm.UserId, mMainForm.mVersionName).updateLocation(mPresentedLatitude, mPresentedLongitude, mScreenWidth, mScreenHeight, mZoomLevel);
            }
            catch (Exception ex)
            {
                LocationUpdateTimer.Enabled = true;
            }
            // The request uses the capped map size, not the screen size.
            string strUrl = ComposeUrl(mPresentedLatitude, mPresentedLongitude, mZoomLevel, mMapWidth, mMapHeight);
            HttpWebResponse MyRes = null;
            try
            {
                DateTime ts1 = DateTime.Now;
                HttpWebRequest MyReq = (HttpWebRequest)WebRequest.Create(strUrl);
                MyReq.Method = "GET";
                // Blocking GET on the UI thread; any network or decode error goes to the catch
                // block.
                MyRes = (HttpWebResponse)MyReq.GetResponse();
                // The response stream is decoded into a bitmap before the response is closed.
                System.Drawing.Bitmap tmpBmp = new System.Drawing.Bitmap(MyRes.GetResponseStream());
                // The old map is disposed only if it is not the shared offline bitmap.
                if (mBmpCurrentMap != mBmpOffLineMap) mBmpCurrentMap.Dispose();
                mBmpCurrentMap = tmpBmp;
                MyRes.Close();
                DateTime ts2 = DateTime.Now;
                // Elapsed time is logged in ticks of 100 ns.
                LogUtil.getInstance().logMapGenerationTime(ts2.Ticks - ts1.Ticks);
                mMapDataAvailable = true;
                // Success commits zoom and centre as the rollback point for the next failure.
                mPrevZoomLevel = mZoomLevel;
                mPrevPresentedLatitude = mPresentedLatitude;
                mPrevPresentedLongitude = mPresentedLongitude;
                // After success the timer runs every 2 s again.
                LocationUpdateTimer.Interval = 2000;
                mStatusManager.SetMapServerStatus(true);
                LocationUpdateTimer.Enabled = true;
            }
            catch (Exception exc)
            {
                // On failure, zoom and centre go back to the last successful fetch and the offline
                // image is shown.
                if (MyRes != null) MyRes.Close();
                mMapDataAvailable = false;
                mStatusManager.SetMapServerStatus(false);
                mZoomLevel = mPrevZoomLevel;
                mPresentedLatitude = mPrevPresentedLatitude;
                mPresentedLongitude = mPrevPresentedLongitude;
                if (mBmpCurrentMap != mBmpOffLineMap) mBmpCurrentMap.Dispose();
                mBmpCurrentMap = mBmpOffLineMap;
                // Failure slows the timer to 15 s, so ticks and their refetches come less often
                // while the service is unreachable.
                LocationUpdateTimer.Interval = 15000;
                LocationUpdateTimer.Enabled = true;
            }
            // Whatever the outcome, the reference point becomes the presented centre at the screen
            // centre; the new image reaches the screen at the next UpdateMapFrame.
            mPrevnCoord[0] = mPresentedLatitude;
            mPrevnCoord[1] = mPresentedLongitude;
            mPrevScreenCoord[0] = mScreenWidth / 2;
            mPrevScreenCoord[1] = mScreenHeight / 2;
            // Any fetch hides the zoom bar.
            mDrawZoomStatus = false;
        }

        /// <summary>
        /// Draws the zoom buttons, bar and slider; the slider's place comes from the current level.
        /// </summary>
        private void DrawZoom(System.Drawing.Graphics IconGraphics)
        {
            IconGraphics.DrawImage(mBmpHndlr.IconMapZoomInBmp(), mIconMapZoomInLocation, 0, 0, mBmpHndlr.IconMapZoomInBmp().Width, mBmpHndlr.IconMapZoomInBmp().Height, System.Drawing.GraphicsUnit.Pixel, mTransparentImageAttr);
            IconGraphics.DrawImage(mBmpHndlr.IconMapZoomOutBmp(), mIconMapZoomOutLocation, 0, 0, mBmpHndlr.IconMapZoomOutBmp().Width, mBmpHndlr.IconMapZoomOutBmp().Height, System.Drawing.GraphicsUnit.Pixel, mTransparentImageAttr);
            //bar
            IconGraphics.DrawImage(mBmpHndlr.IconMapZoomBarBmp(), mIconMapZoomBarLocation, 0, 0, mBmpHndlr.IconMapZoomBarBmp().Width, mBmpHndlr.IconMapZoomBarBmp().Height, System.Drawing.GraphicsUnit.Pixel, mTransparentImageAttr);
            mZoomSlideX = ((mIconMapZoomBarLocation.Width - mIconsSize) / MAX_ZOOM) * mZoomLevel + mIconMapZoomBarLocation.X;
            // At MAX_ZOOM the rounded step would stop short, so the slider is pinned to the bar's
            // right end: 158-31+41 = 168 instead of 7*17+41 = 160.
            if (mZoomLevel == MAX_ZOOM)
            {
                mZoomSlideX = mIconMapZoomBarLocation.Width - mIconsSize + mIconMapZoomBarLocation.X;
            }
            mIconMapZoomSlideLocation.X = mZoomSlideX;
            IconGraphics.DrawImage(mBmpHndlr.IconMapZoomSlideBmp(), mIconMapZoomSlideLocation, 0, 0, mBmpHndlr.IconMapZoomSlideBmp().Width, mBmpHndlr.IconMapZoomSlideBmp().Height, System.Drawing.GraphicsUnit.Pixel, mTransparentImageAttr);
        }
        /// <summary>
        /// Draws the controls and status bar onto the frame being composed; order matters because
        /// later images cover earlier ones.
        /// </summary>
        private void drawIcons(System.Drawing.Graphics IconGraphics)
        {
            IconGraphics.DrawImage(mBmpHndlr.IconMapLeftBmp(), mIconMapLeftLocation, 0, 0, mBmpHndlr.IconMapLeftBmp().Width, mBmpHndlr.IconMapLeftBmp().Height, System.Drawing.GraphicsUnit.Pixel, mTransparentImageAttr);
            IconGraphics.DrawImage(mBmpHndlr.IconMapRightBmp(), mIconMapRightLocation, 0, 0, mBmpHndlr.IconMapRightBmp().Width, mBmpHndlr.IconMapRightBmp().Height, System.Drawing.GraphicsUnit.Pixel, mTransparentImageAttr);
            IconGraphics.DrawImage(mBmpHndlr.IconMapUpBmp(), mIconMapUpLocation, 0, 0, mBmpHndlr.IconMapUpBmp().Width, mBmpHndlr.IconMapUpBmp().Height, System.Drawing.GraphicsUnit.Pixel, mTransparentImageAttr);
            IconGraphics.DrawImage(mBmpHndlr.IconMapDownBmp(), mIconMapDownLocation, 0, 0, mBmpHndlr.IconMapDownBmp().Width, mBmpHndlr.IconMapDownBmp().Height, System.Drawing.GraphicsUnit.Pixel, mTransparentImageAttr);
            // The zoom bar appears only after a tap on empty map and until ZoomTimer hides it.
            if (mDrawZoomStatus)
            {
                DrawZoom(IconGraphics);
            }
            IconGraphics.DrawImage(mBmpHndlr.IconMapCloseBmp(), mIconMapCloseLocation, 0, 0, mBmpHndlr.IconMapCloseBmp().Width, mBmpHndlr.IconMapCloseBmp().Height, System.Drawing.GraphicsUnit.Pixel, mTransparentImageAttr);
            // The current-position icon is shown only while follow mode is off.
            if (!mAutoUpdatePosition)
            {
                IconGraphics.DrawImage(mBmpHndlr.IconMapCurrentPositionBmp(), mIconMapCurrentPositionLocation, 0, 0, mBmpHndlr.IconMapCurrentPositionBmp().Width, mBmpHndlr.IconMapCurrentPositionBmp().Height, System.Drawing.GraphicsUnit.Pixel, mTransparentImageAttr);
            }
            // The status bar background is blended at constant alpha 120 of 255, about 47%
            // opacity, before the status icons go on top.
            DrawAlpha(IconGraphics, mBmpHndlr.StatusBarBackground(), 120, mStatusBarLocation.X, mStatusBarLocation.Y, mStatusBarLocation.Width, mStatusBarLocation.Height);
            // The GPS icon has three states: active, inactive, and any other state, which shows
            // the not-connected picture.
            GpsState = mStatusManager.GetGpsStatus();
            if (GpsState == StatusManager.eGpsStates.GPS_ACTIVE)
            {
                bmpGpsState = mBmpHndlr.pictureGpsOn();
            }
            else
            {
                if (GpsState == StatusManager.eGpsStates.GPS_INACTIVE)
                {
                    bmpGpsState = mBmpHndlr.pictureGpsOff();
                }
                else bmpGpsState = mBmpHndlr.pictureGpsNotCon();
            }
            if (mStatusManager.GetParkingServerStatus())
            {
                bmpServerState = mBmpHndlr.pictureServerOn();
            }
            else bmpServerState = mBmpHndlr.pictureServerOff();
            IconGraphics.DrawImage(bmpGpsState, mGpsStatusLocation, 0, 0, bmpGpsState.Width, bmpGpsState.Height, System.Drawing.GraphicsUnit.Pixel, mTransparentImageAttr);
            IconGraphics.DrawImage(bmpServerState, mServerStatusLocation, 0, 0, bmpServerState.Width, bmpServerState.Height, System.Drawing.GraphicsUnit.Pixel, mTransparentImageAttr);
            // Battery, internet and accelerometer icons are chosen by ImageDB from the
            // StatusManager values; internet follows the map server status set by
            // updateWebBrowser.
            Bitmap tempBmp = mBmpHndlr.BatteryStatusBmp(mStatusManager.GetBatteryStatus(), mStatusManager.GetChargingStatus());
            IconGraphics.DrawImage(tempBmp, mBatteryStatusLocation, 0, 0, tempBmp.Width, tempBmp.Height, System.Drawing.GraphicsUnit.Pixel, mTransparentImageAttr);
            tempBmp = mBmpHndlr.InternetStatusBmp(mStatusManager.GetMapServerStatus());
            IconGraphics.DrawImage(tempBmp, mInternetStatusLocation, 0, 0, tempBmp.Width, tempBmp.Height, System.Drawing.GraphicsUnit.Pixel, mTransparentImageAttr);
            tempBmp = mBmpHndlr.AccelStatusBmp(mStatusManager.GetAccelStatus());
            IconGraphics.DrawImage(tempBmp, mAccelStatusLocation, 0, 0, tempBmp.Width, tempBmp.Height, System.Drawing.GraphicsUnit.Pixel, mTransparentImageAttr);
        }

        /// <summary>
        /// Draws the wait icon directly on the screen, over whatever frame is showing.
        /// </summary>
        private void drawWait()
        {
            mGraphics.DrawImage(mBmpHndlr.IconMapWaitBmp(), mIconMapWaitLocation, 0, 0, mBmpHndlr.IconMapWaitBmp().Width, mBmpHndlr.IconMapWaitBmp().Height, System.Drawing.GraphicsUnit.Pixel, mTransparentImageAttr);
        }

        /// <summary>
        /// Builds "&amp;markers=lat,long,color|lat,long,color..." for up to MAX_MARKERS parkings,
        /// taken in index order from ParkingDB.
        /// </summary>
        private string getParkingMarkers()
        {
            ParkingDB parkDB = ParkingDB.Instance;
            ParkingDB.ParkingStruct parking;
            string ret = "";
            int i = 0;
            int NparkCoords = parkDB.getParkingNumber();
            // Caps the count at 50: any parkings past index 49 get no marker.
            if (NparkCoords > MAX_MARKERS)
            {
                NparkCoords = MAX_MARKERS;
            }
            if (NparkCoords > 0)
            {
                // With no parkings the result stays empty and no markers parameter is added.
                ret += "&markers=";
                for (i = 0; i < NparkCoords; i++)
                {
                    parking = parkDB.GetParking(i);
                    // Timeouts above 9 share the last colour, keeping the index inside the
                    // ten-entry colour table.
                    if (parking.ParkTimeout > 9) parking.ParkTimeout = 9;
                    ret += Convert.ToString(parking.ParkLat);
                    ret += ",";
                    ret += Convert.ToString(parking.ParkLong);
                    ret += ",";
                    ret += mMarkerColors[parking.ParkTimeout];
                    // Separator between markers only, so two parkings give "a,b,redp|c,d,grayp"
                    // with no trailing bar.
                    if (i < NparkCoords - 1)
                    {
                        ret += "|";
                    }
                }
            }
            if (ret.Length > 0)
            {
                ret.Remove(0,1);
            }
            return ret;
        }
        #endregion

        #region "Click history"
        /// <summary>
        /// Depending on where the screen was pressed, it catches 
        /// up and handles the event.
        /// </summary>
        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            // Counts how many controls the press hit; zero means a tap on empty map.
            int hit = 0;
            // Bounds checks are strict, so a press exactly on an icon's edge misses it; every icon
            // is tested, so overlapping icons could all act on one press.
            if (e.X < mIconMapLeftLocation.Right && e.X > mIconMapLeftLocation.Left &&
                e.Y > mIconMapLeftLocation.Top && e.Y < mIconMapLeftLocation.Bottom)
            {
                moveLeft();
                hit++;
            }
            if (e.X < mIconMapRightLocation.Right && e.X > mIconMapRightLocation.Left &&
                e.Y > mIconMapRightLocation.Top && e.Y < mIconMapRightLocation.Bottom)
            {
                moveRight();
                hit++;
            }
            if (e.X < mIconMapUpLocation.Right && e.X > mIconMapUpLocation.Left &&
                e.Y > mIconMapUpLocation.Top && e.Y < mIconMapUpLocation.Bottom)
            {
                moveUp();
                hit++;
            }
            if (e.X < mIconMapDownLocation.Right && e.X > mIconMapDownLocation.Left &&
                e.Y > mIconMapDownLocation.Top && e.Y < mIconMapDownLocation.Bottom)
            {
                moveDown();
                hit++;
            }
            // While the zoom bar shows, every press counts as a hit, so a tap on empty map does
            // not show it again.
            if (mDrawZoomStatus)
            {
                if (e.X < mIconMapZoomInLocation.Right && e.X > mIconMapZoomInLocation.Left &&
                    e.Y > mIconMapZoomInLocation.Top && e.Y < mIconMapZoomInLocation.Bottom) zoomIn();
                if (e.X < mIconMapZoomOutLocation.Right && e.X > mIconMapZoomOutLocation.Left &&
                e.Y > mIconMapZoomOutLocation.Top && e.Y < mIconMapZoomOutLocation.Bottom) zoomOut();
                if (e.X < mIconMapZoomBarLocation.Right && e.X > mIconMapZoomBarLocation.Left &&
                e.Y > mIconMapZoomBarLocation.Top && e.Y < mIconMapZoomBarLocation.Bottom) zoomChange(e.X);
                hit++;
            }
            if (e.X < mIconMapCloseLocation.Right && e.X > mIconMapCloseLocation.Left &&
                e.Y > mIconMapCloseLocation.Top && e.Y < mIconMapCloseLocation.Bottom)
            {
                closeForm();
                hit++;
            }
            if (e.X < mIconMapCurrentPositionLocation.Right && e.X > mIconMapCurrentPositionLocation.Left &&
                e.Y > mIconMapCurrentPositionLocation.Top && e.Y < mIconMapCurrentPositionLocation.Bottom)
            {
                // Returns to follow mode. The immediate read happens only when no readCoordinates
                // pass is running.
                mAutoUpdatePosition = true;
                if (mFrameUpdated)
                {
                    readCoordinates();
                }
                hit++;
            }
            // A tap on empty map with the zoom bar hidden shows it at once on the screen and
            // starts the 15 s hide timer.
            if ((!mDrawZoomStatus)&&(hit==0))
            {
                mDrawZoomStatus = true;
                ZoomTimer.Enabled = true;
                DrawZoom(mGraphics);
            }
        }
        #endregion

        /// <summary>
        /// Maps an age 0..9 to a marker colour name; any other value gets blue.
        /// </summary>
        private string GetMarkerColor(int Age)
        {
            string retColor;
            switch (Age)
            {
                case 0:
                    {
                        retColor = "redp";
                        break;
                    }
                case 1:
                    {
                        retColor = "redp";
                        break;
                    }
                case 2:
                    {
                        retColor = "orangep";
                        break;
                    }
                case 3:
                    {
                        retColor = "whitep";
                        break;
                    }
                case 4:
                    {
                        retColor = "yellowp";
                        break;
                    }
                case 5:
                    {
                        retColor = "yellowp";
                        break;
                    }
                case 6:
                    {
                        retColor = "whitep";
                        break;
                    }
                case 7:
                    {
                        retColor = "whitep";
                        break;
                    }
                case 8:
                    {
                        retColor = "grayp";
                        break;
                    }
                case 9:
                    {
                        retColor = "grayp";
                        break;
                    }
                default:
                    {
                        retColor = "bluep";
                        break;
                    }

            }
            return retColor;

        }
        /// <summary>
        /// Composes one frame: background, map centred on the screen, status message or user's
        /// icon, then the controls; the result is copied to the screen in one draw.
        /// </summary>
        private void UpdateMapFrame()
        {
            System.Drawing.Rectangle mapRect;
            System.Drawing.Rectangle dstRect;
            System.Drawing.Bitmap RetFrame;
            // Works on copies, so the shared map and background bitmaps are never drawn on or
            // disposed here.
            System.Drawing.Bitmap Frame = CopyBitmap(mBmpCurrentMap);
            // The target rectangle in RetFrame, centring the map. With a 240x320 screen and map it
            // is (0,0). A smaller map leaves the background visible around it.
            mapRect = new System.Drawing.Rectangle(mScreenWidth / 2 - Frame.Width / 2, mScreenHeight / 2 - Frame.Height / 2, Frame.Width, Frame.Height);
            dstRect = new System.Drawing.Rectangle(0, 0, mScreenWidth, mScreenHeight);
            RetFrame = CopyBitmap(mBmpHndlr.MapScreenBmp());
            mMapGraphics = Graphics.FromImage(RetFrame);
            mMapGraphics.DrawImage(Frame, mapRect, 0, 0, Frame.Width, Frame.Height, System.Drawing.GraphicsUnit.Pixel, mTransparentImageAttr);
            // With a map: the no-GPS message shows when signal is lost, and the user's icon shows
            // only in follow mode with signal.
            if (mMapDataAvailable)
            {
                if (!mGpsSignalAvailable)
                {
                    mMapGraphics.DrawImage(mBmpHndlr.NoGpsSignalBmp(), mNoGpsSignalLocation, 0, 0, mBmpHndlr.NoGpsSignalBmp().Width, mBmpHndlr.NoGpsSignalBmp().Height, System.Drawing.GraphicsUnit.Pixel, mTransparentImageAttr);
                }
                if ((mAutoUpdatePosition)&&(mMapDataAvailable)&&(mGpsSignalAvailable))
                {
                    System.Drawing.Rectangle meIconLocation = new System.Drawing.Rectangle((int)(mScreenCoord[0] - mBmpHndlr.BmpMeIcon().Width / 2), (int)(mScreenCoord[1] - mBmpHndlr.BmpMeIcon().Height / 2), mBmpHndlr.BmpMeIcon().Width, mBmpHndlr.BmpMeIcon().Height);
                    mMapGraphics.DrawImage(mBmpHndlr.BmpMeIcon(), meIconLocation, 0, 0, mBmpHndlr.BmpMeIcon().Width, mBmpHndlr.BmpMeIcon().Height, System.Drawing.GraphicsUnit.Pixel, mTransparentImageAttr);
                }
            }
            else
            {
                // Without a map: no fix gives the no-GPS message, a fix gives the no-map-data
                // message.
                if (!mWasGpsFix)
                {
                    mMapGraphics.DrawImage(mBmpHndlr.NoGpsSignalBmp(), mNoGpsSignalLocation, 0, 0, mBmpHndlr.NoGpsSignalBmp().Width, mBmpHndlr.NoGpsSignalBmp().Height, System.Drawing.GraphicsUnit.Pixel, mTransparentImageAttr);
                }
                else
                {
                    mMapGraphics.DrawImage(mBmpHndlr.NoMapDataBmp(), mNoMapDataLocation, 0, 0, mBmpHndlr.NoMapDataBmp().Width, mBmpHndlr.NoMapDataBmp().Height, System.Drawing.GraphicsUnit.Pixel, mTransparentImageAttr);
                }
            }
            // The controls go on last so they stay above the map and messages.
            drawIcons(mMapGraphics);
            // One copy to the screen shows each frame complete.
            mGraphics.DrawImage(RetFrame, dstRect, 0, 0, mScreenWidth, mScreenHeight, System.Drawing.GraphicsUnit.Pixel, mTransparentImageAttr);
            // The per-frame Graphics and both copies are released after the screen copy.
            mMapGraphics.Dispose();
            RetFrame.Dispose();
            Frame.Dispose();
        }
        /// <summary>
        /// Adds the LLToXY result to the reference pixel, so LLToXY acts as an x/y offset from the
        /// reference point (longitude first).
        /// </summary>
        private void GetScreenCoordinates()
        {
            // Example: reference at (120,160) and offset (30,-15) gives (150,145), inside the
            // 20..220 by 20..300 rectangle, so no refetch; offset (110,0) gives 230 and triggers
            // one.
            double[] ret_ll = mMap2pixelHandler.LLToXY(mPrevnCoord[1], mPrevnCoord[0], mCurrentLongitude, mCurrentLatitude, mZoomLevel);
            mScreenCoord[0] = mPrevScreenCoord[0] + ret_ll[0];
            mScreenCoord[1] = mPrevScreenCoord[1] + ret_ll[1];
        }
        private void readCoordinates()
        {
            // While false, timer ticks and the current-position tap skip readCoordinates, so a
            // pass never starts inside another.
            mFrameUpdated = false;
            // Outside follow mode nothing is read and the existing frame is only redrawn.
            if (mAutoUpdatePosition)
            {
                mCurrCoordinates = mCoordinates.GetCoordinates();
                mCurrentLatitude = mCurrCoordinates.CurLat / 1000000.0;
                mCurrentLongitude = mCurrCoordinates.CurLong / 1000000.0;
                // Coordinates arrive scaled by 1,000,000; a zero latitude or longitude is taken as
                // no signal.
                if ((mCurrentLatitude != 0) && (mCurrentLongitude != 0))
                {
                    mGpsSignalAvailable = true;
                    mPresentedLatitude = mCurrentLatitude;
                    mPresentedLongitude = mCurrentLongitude;
                    if (!mWasGpsFix)
                    {
                        // Zoom resets to the default only on the first fix after a read without
                        // one, so a zoom the user chose survives later fixes.
                        mZoomLevel = DEFAULT_ZOOM;
                    }
                    mWasGpsFix = true;
                }
                else
                {
                    // Without signal the map zooms out to the widest level.
                    mZoomLevel = MIN_ZOOM;
                    mWasGpsFix = false;
                    mGpsSignalAvailable = false;
                }
                // First pass measures the icon against the current map to decide whether it is
                // still inside the redraw rectangle.
                GetScreenCoordinates();
                //Make new map only if the position jumped away close to the screen border, or no map data available.
                if (((mScreenCoord[0] <= mMapMinX) ||
                     (mScreenCoord[0] >= mMapMaxX) ||
                     (mScreenCoord[1] <= mMapMinY) ||
                     (mScreenCoord[1] >= mMapMaxY)) || (!mMapDataAvailable))
                {
                    // Re-anchors the reference point on the current reading at the screen centre;
                    // the second GetScreenCoordinates then puts the icon at the centre before the
                    // fetch.
                    mPrevScreenCoord[0] = mScreenWidth / 2;
                    mPrevScreenCoord[1] = mScreenHeight / 2;
                    mPrevnCoord[0] = mCurrentLatitude;
                    mPrevnCoord[1] = mCurrentLongitude;
                    GetScreenCoordinates();
                    // PositionUpdated decides whether a fetch actually happens.
                    PositionUpdated();
                }
            }
            // The frame is redrawn on every pass, fetched or not.
            UpdateMapFrame();
            mFrameUpdated = true;
        }
        /// <summary>
        /// Returns a new bitmap with its own pixels, which callers can draw on and dispose without
        /// touching the source.
        /// </summary>
        protected System.Drawing.Bitmap CopyBitmap(System.Drawing.Bitmap source)
        {
            return new System.Drawing.Bitmap(source);
        }

        /// <summary>
        /// Skips the tick while a previous readCoordinates pass has not finished.
        /// </summary>
        private void LocationUpdateTimer_Tick(object sender, System.EventArgs e)
        {
            if (mFrameUpdated)
            {
                readCoordinates();
            }
        }

        /// <summary>
        /// Keeps the device awake by restarting its idle timer every 10 s.
        /// </summary>
        private void PreventSleepTimer_Tick(object sender, System.EventArgs e)
        {
            SystemIdleTimerReset();
        }
        /// <summary>
        /// Blends the whole image, stretched into the given rectangle of gx, at one constant
        /// opacity through the native AlphaBlend call.
        /// </summary>
        private void DrawAlpha(Graphics gx, Bitmap image, byte transp, int x, int y, int Width, int Height)
        {
            using (Graphics g = Graphics.FromImage(image))
            {
                // Both device contexts must be taken before the call and released afterwards; gx
                // cannot be drawn on through managed calls while its HDC is held.
                IntPtr hDC = gx.GetHdc();
                IntPtr hBitmap = g.GetHdc();

                BlendFunction blend = new BlendFunction();
                blend.BlendOp = 0;
                blend.BlendFlags = 0;
                // Constant alpha from 0 (invisible) to 255 (opaque) applied to every pixel.
                blend.SourceConstantAlpha = transp;
                // Zero alpha format ignores any per-pixel alpha in the source, so only the
                // constant opacity applies.
                blend.AlphaFormat = 0;

                PlatformAPIs.AlphaBlend(hDC, x, y, Width, Height,
                                        hBitmap, 0, 0, image.Width, image.Height,
                                        blend);

                // The HDCs are released before g is disposed at the end of the using block.
                gx.ReleaseHdc(hDC);
                g.ReleaseHdc(hBitmap);

            }
        }
    }
}
