/*
 * Drives a car-finder home screen on a Windows Mobile device, built from GPS position events and
 * the battery's charging flag. GPS events arrive on another thread and are posted to the UI
 * thread, where UpdateData snapshots the current position as the parking spot when charging stops.
 * It also counts driving speed to decide when that spot stops being valid. A one-second
 * TodayWriterTimer polls charging, opens or times out the GPS with its power requirement, rebuilds
 * the on-screen captions and rewrites a one-line status record in Park2today.txt. Painting goes
 * into an off-screen copy of the background that is then copied onto a Graphics created once in
 * the constructor. A tap sets a "clicked" flag, repaints the pressed image and starts a short
 * one-shot timer, and that timer's tick carries out the button's action.
 */
#define ICECAP
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;	//CloseReasons class..
using Microsoft.WindowsMobile.Status;
using System.Reflection;
using System.IO;
using PocketPCUtitlity;

namespace GalleDor
{
    public partial class HomeForm : System.Windows.Forms.Form
    {

        /// <summary>
        /// Starting sizes for a 240x320 screen; the constructor and ChangeLayout recompute them as
        /// one tenth of the smaller side, and three times that for buttons (240 gives 24 and 72).
        /// </summary>
        private static int mIconsSize = 24;
        private static int mButtonSize = 72;
        /// <summary>
        /// Passed to PowerPolicyNotify with 1 when the GPS is opened on charge, and with 0 whenever
        /// the GPS is closed again.
        /// </summary>
        public const int PPN_UNATTENDEDMODE = 3;
        private static long TIME_BETWEEN_UPDATES = 400000000;
        private static int RE_SEND_TIMEOUT = 5;
        private static int GpsCounter = 0;
        /// <summary>
        /// Cleared by WritePark2file after the status file has been created.
        /// </summary>
        private static bool mFirstParkWrite = true;
        private static bool mParkStatus = false;
        private static bool mParkExist = false;
        public enum CEDevicePowerState
        {
            D0 = 0,
            D1 = 1,
            D2 = 2,
            D3 = 3,
            D4 = 4
        }
        /// <summary>
        /// The numeric value is written as the first field of Park2today.txt: yellow while loading
        /// or without a position lock, green with a lock, red once a parking time is shown, blue
        /// after exit.
        /// </summary>
        public enum TodayScreenColors
        {
            RED = 1,
            GREEN = 2,
            YELLOW = 3,
            BLUE = 4
        }
        public enum ParkState2Today
        {
            NOT_RUNNING = 1,
            NO_PARKING = 2,
            PARKING_EXIST = 3,
            NEW_PARKING = 4
        }
        /// <summary>
        /// Passed to SetPowerRequirement; FULL is requested for the GPS device while the phone
        /// charges.
        /// </summary>
        public enum PowerState : int
        {
            PWRUNSPECIFIED = -1,
            FULL = 0,
            LOW = 1,
            STANDBY = 2,
            SLEEP = 3,
            OFF = 4,
            PWRMAX = 5
        }
        /// <summary>
        /// Combined as POWER_FORCE | POWER_NAME for the DeviceFlags argument of
        /// SetPowerRequirement.
        /// </summary>
        public const int POWER_NAME = 1;
        public const int POWER_FORCE = 0x1000;
        /// <summary>
        /// Bit flags for PlaySound; PlayDingDongSound passes SndFilename alone, so the string is
        /// taken as a file path and, with SndAsync (bit 1) unset, the sound plays synchronously.
        /// </summary>
        public enum SoundFlags
        {
            SndSync = 0x0000,  // play synchronously (default) 
            SndAsync = 0x0001,  // play asynchronously 
            SndNoDefault = 0x0002,  // silence (!default) if sound not found 
            SndMemory = 0x0004,  // pszSound points to a memory file
            SndLoop = 0x0008,  // loop the sound until next sndPlaySound 
            SndNoStop = 0x0010,  // don't stop any currently playing sound 
            SndNoWait = 0x00002000, // don't wait if the driver is busy 
            SndAlias = 0x00010000, // name is a registry alias 
            SndAliasId = 0x00110000, // alias is a predefined id 
            SndFilename = 0x00020000, // name is file name 
            SndResource = 0x00040004, // name is resource name or atom 
            SndPurge = 0x00000040, // purge non-static events for task
            SndApplication = 0x00000080  // look for application specific association

        }

        /// <summary>
        /// Show command given to ShowWindow by Minimize.
        /// </summary>
        private const int SW_MINIMIZED = 6;

        /// <summary>
        /// Used together in the constructor to broadcast WM_WININICHANGE once to every top-level
        /// window.
        /// </summary>
        public const int HWND_BROADCAST = 0xffff;
        public const int WM_WININICHANGE = 0x001A;

        /// <summary>
        /// Sent with parking reports, the map URL request, usage reports and the version check.
        /// </summary>
        public String mVersionName = "FMC005";

        /// <summary>
        /// Device ID from PlatformServices.getDeviceID, sent with every report.
        /// </summary>
        public string UserId;

        [DllImport("coredll")]
        private static extern void SystemIdleTimerReset();

        [DllImport("coredll.dll", CharSet = CharSet.Unicode)]
        private static extern bool PowerPolicyNotify(int dwMessage, int dwData);

        private bool mDrawBackGround = true;

        private bool m_isDemoMode = false;
        private string m_port = "COM5";

        /// <summary>
        /// Starts false and is flipped to true once at the end of the constructor; AppExit releases
        /// the GPS, power settings and AppRunning stream only while it is true.
        /// </summary>
        private bool m_isRunning = false;
        /// <summary>
        /// Set on the first AppExit call so later calls, including the one from Dispose, return at
        /// once.
        /// </summary>
        private bool mExitStarted = false;

        reader m_rTh;

        private Parser mParser;
        private ParkingAlgorithm mParkingAlgorithm;
        private int GgaCtr = 0, EndFlag = 0;
        private bool RecordingFlag = false;
        private int RecordingCtr = 0;
        private int LastGgaCtr = 0;

        private bool DeleteFiles = false;

        private bool MapView = false;

        private bool ShowParking = false;

        private bool mDebugMode = false;

        private PlatformServices mPlatformServices;

        private Backlight mBacklight;

        /// <summary>
        /// Written into the storage-card trace by the Parked, Out and Mark buttons.
        /// </summary>
        private int NewGgaCtr = 0;
        private int NewRmcCtr = 0;
        private bool SentSuccess = true;

        private int mTrendState = 0;
        private CoordinatesDB mCoordinates;
        private GpsData mGpsData;
        /// <summary>
        /// Each flag picks the pressed image for its button in OnPaint and is cleared by that
        /// button's timer tick.
        /// </summary>
        private bool mCloseClicked = false;
        private bool mMinimizeClicked = false;
        private bool mMapClicked = false;
        private bool mPreferencesClicked = false;
        /// <summary>
        /// Created once in the constructor; OnPaint and the status icon methods draw straight onto
        /// it instead of onto PaintEventArgs, which is why OnPaint(null) works as a forced redraw.
        /// </summary>
        private System.Drawing.Graphics mHomeScreenGraphics;
        /// <summary>
        /// Destination rectangle for the stretched background; ChangeLayout resizes it to the whole
        /// screen.
        /// </summary>
        private System.Drawing.Rectangle mRect;
        private System.Drawing.Imaging.ImageAttributes mImageAttr;
        /// <summary>
        /// Color-keys the top-left pixel color of the minimize bitmap so that color is left out of
        /// every image drawn with these attributes.
        /// </summary>
        private System.Drawing.Imaging.ImageAttributes mTransparentImageAttr;
        private HandleParkingLocations mParkLocHandle;
        private ImageDB mBmpHndlr;
        private PlatformAPIs mPlatformAPIs;
        /// <summary>
        /// Replaced by the form's measured size when that differs from 240x320.
        /// </summary>
        private int mScreenHeight = 320;
        private int mScreenWidth = 240;
        /// <summary>
        /// Set last in the constructor so Resize events raised during set-up don't call
        /// ChangeLayout.
        /// </summary>
        private bool mFormInitialized = false;
        /// <summary>
        /// True when the trace folder on the storage card exists; SwInputs is only opened then, so
        /// every SwInputs write is gated on it.
        /// </summary>
        private bool mStorageCardFound;
        private bool mOutOfParkingDetectedAndNotSent;
        private int mDetectedLat, mDetectedLong;
        private DateTime mTimeOfDetection;

        private string TimeInString, SwFileName, SwDetectionsFileName, SwInputsFileName,
            SwGPRMCFileName, SwBatteryStateFileName, SwChargingStateFileName, SwSpeedFileName;
        private int TimeHour, TimeMin, TimeDay, TimeMonth, TimeYear;
        private System.IO.StreamWriter Sw, SwDetections, SwInputs, SwGPRMC, SwBatteryState,
            SwChargingState, SwSpeed;
        private System.IO.StreamReader SrUser;
        private System.IO.StreamWriter Park2Today;
        /// <summary>
        /// Held open from start-up until AppExit closes it.
        /// </summary>
        private System.IO.StreamWriter mAppRunningStream;
        private MapForm mapForm;
        private PreferencesForm preferencesForm;

        private NotifyClient.NotifyIcon notifyicon;
        private System.Drawing.Icon icon;

        private int mDebugTemperature = 0;
        private int mDebugTemperatureToFile = 0;

        private static DateTime lastUpdateTime;


        private StatusManager mStatusManager;
        private TemperatureEstimator mTemperatureEstimator;
        private double mSurroundingTemperature;


        /// <summary>
        /// Computed in IconsLocation and shifted by ChangeLayout; OnMouseDown hit-tests the first
        /// three, and drawing uses the rest.
        /// </summary>
        private System.Drawing.Rectangle mCloseLocation;
        private System.Drawing.Rectangle mMinimizeLocation;
        private System.Drawing.Rectangle mMapLocation;
        private System.Drawing.Rectangle mGpsStatusLocation;
        private System.Drawing.Rectangle mServerStatusLocation;
        private System.Drawing.Rectangle mStatusBarLocation;
        private System.Drawing.Rectangle mPreferencesLocation;
        private System.Drawing.Rectangle mBatteryStatusLocation;
        private System.Drawing.Rectangle mInternetStatusLocation;
        private System.Drawing.Rectangle mAccelStatusLocation;
        private System.Drawing.Rectangle mMyLocAvailRect;

        public string mCurrentDir;

        /// <summary>
        /// Handle returned by SetPowerRequirement for the GPS device, released by
        /// GpsTimeoutTimer_Tick and AppExit.
        /// </summary>
        private IntPtr GpsPowerHandle;

        private DateTime mLastSendTime;
        /// <summary>
        /// Both start at the Unix epoch, so the first elapsed-time check on them passes at once.
        /// </summary>
        private DateTime mLastTodayFileWrite;

        /// <summary>
        /// TodayWriterTimer compares the two to decide whether the status file must be rewritten.
        /// </summary>
        private string mTodayScreenSentence, mLastTodayScreenSentence;
        private int mTodayColor;

        /// <summary>
        /// Makes the first OnPaint minimize the form again, after which it is cleared.
        /// </summary>
        private bool mFirstRun;



        private int mLastSpeed;
        private int mSpeed;
        private Int32 mSpeedCounter;
        private String mSpeedString;

        private double mLastTemperature;
        private double mTemperature;
        private String mTemperatureString;
        private DateTime mLastTemperatureReadingTime;

        private bool mFindMyCarWasFix;
        /// <summary>
        /// True from the moment a parking spot is captured until the driving counter reaches its
        /// limit; while true, charging edges are ignored and the map can be opened.
        /// </summary>
        private bool mFindMyCarValid;
        /// <summary>
        /// Time of the capture; hours and minutes since parking are counted from it.
        /// </summary>
        private DateTime mFindMyCarTime;
        /// <summary>
        /// Starts at start-up time, so the version check in FindParkingBtnTimer_Tick can't run
        /// before 14 days have passed.
        /// </summary>
        private DateTime mLastVersionCheckTime;
        /// <summary>
        /// Leaky counter: plus 4 for each update above 20 km/h, minus 1 for each slower one,
        /// floored at 0; at 180 the parking spot is dropped, for example after 45 fast updates in a
        /// row.
        /// </summary>
        private int mFindMyCarDrivingCtr;


        /// <summary>
        /// Charging flag as of the last UpdateData with a position lock, used to find the moment
        /// charging stops.
        /// </summary>
        private byte mCharging;
        private byte mLastCharging;

        /// <summary>
        /// Coordinates in millionths of a degree; mLastKnownLat of 0 is treated as "no position
        /// yet" by the map and status code.
        /// </summary>
        private int mFindMyCarLat, mFindMyCarLong;
        private int mLastKnownLat, mLastKnownLong;

        private Gps gps;
        /// <summary>
        /// A single delegate reused for every BeginInvoke from the GPS thread.
        /// </summary>
        private EventHandler updateDataHandler;

        private int mDebugCtr;
        /// <summary>
        /// Charging flag polled every second by TodayWriterTimer, kept apart from mCharging so the
        /// two edge detectors don't interfere.
        /// </summary>
        private byte mChargingState;
        private byte mLastChargingState;

        /// <summary>
        /// Built by TodayWriterTimer and drawn by OnPaint; the mLast copies let the timer repaint
        /// only when a caption changes.
        /// </summary>
        private string mCarPositionCaption;
        private string mMyPositionCaption;
        private string mLastCarPositionCaption;
        private string mLastMyPositionCaption;

        private int mHoursSinceParking;
        private int mMinutesSinceParking;

        /// <summary>
        /// Chooses the located or not-located image drawn beside the location caption.
        /// </summary>
        private bool mMyPosAvail;

        /// <summary>
        /// Set false at capture and true by RandomTimer 30 to 59 seconds later; until then the
        /// parked time is not shown.
        /// </summary>
        private bool mReadyToPresentParking;

        /// <summary>
        /// While true, a charging stop captures nothing but driving is still counted; the first
        /// time the counter reaches its limit this is cleared, so only later charging stops capture
        /// a spot.
        /// </summary>
        private bool mFirstFindMyCarRun;

        /// <summary>
        /// Hides the form by passing SW_MINIMIZED to ShowWindow.
        /// </summary>
        public void Minimize(IntPtr ThisForm)
        {
            ShowWindow(ThisForm, SW_MINIMIZED);
        }

        /// <summary>
        /// Keeps the named device at the given power state until the returned handle is released.
        /// </summary>
        [DllImport("CoreDll.DLL", SetLastError = true)]
        public static extern IntPtr SetPowerRequirement(
            string pvDevice,
            PowerState DeviceState,
            int DeviceFlags,
            IntPtr pvSystemState,
            int StateFlags);

        [DllImport("coredll.dll", SetLastError = true)]
        private static extern int ReleasePowerRequirement(IntPtr handle);

        [DllImport("CoreDll.DLL", SetLastError = true)]
        private static extern bool PlaySound(string pszSound, IntPtr hMod, SoundFlags sf);

        [DllImport("coredll.dll")]
        private static extern int SendMessage(IntPtr hWnd, uint msg,
               int wParam, int lParam);


        [DllImport("coredll.dll")]
        private static extern int ShowWindow(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// Written by the GPS event handlers on the GPS thread and read on the UI thread.
        /// </summary>
        private GpsDeviceState device = null;
        private GpsPosition position = null;

        /// <summary>
        /// InitializeComponent must run first because the timers and buttons it creates are used
        /// below, and mCurrentDir must be set before the AppRunning and status files are written.
        /// </summary>
        public HomeForm()
        {

            InitializeComponent();

            // Both the AppRunning marker and Park2today.txt are created in the program's own
            // folder.
            mCurrentDir = System.IO.Path.GetDirectoryName(System.Reflection.
        Assembly.GetExecutingAssembly().Location);
            mParkingAlgorithm = ParkingAlgorithm.getInstance();

            // If the marker can't be created the application is asked to exit; the rest of the
            // constructor still runs after that call.
            try
            {
                mAppRunningStream = File.CreateText(mCurrentDir + "\\AppRunning");
            }
            catch
            {
                Application.Exit();
            }
            // Minimized right away; OnPaint minimizes once more on its first run.
            mFirstRun = true;
            Minimize(this.Handle);



            mParkLocHandle = new HandleParkingLocations();
            mPlatformAPIs = new PlatformAPIs();

            mLastSendTime = new DateTime(1970, 1, 1, 0, 0, 0);
            mLastTodayFileWrite = new DateTime(1970, 1, 1, 0, 0, 0);
            mLastTemperatureReadingTime = new DateTime(1970, 1, 1, 0, 0, 0);


            // The status file gets a yellow "Loading..." line before anything else is known.
            mTodayScreenSentence = "Loading...";
            mTodayColor = (Int32)TodayScreenColors.YELLOW;
            WritePark2file(mTodayColor, mTodayScreenSentence);



            // The form sits at (0,0), so Top is 0 and Bottom + Top is the height, for example 0 +
            // 320 = 320.
            Int32 ScreenHeight = (this.Bottom + this.Top);   // this.Bottom is the total height
            Int32 ScreenWidth = (this.Left + this.Right);   // this.Right is the total width


            if ((ScreenHeight != mScreenHeight) ||
                (ScreenWidth != mScreenWidth))
            {
                mScreenHeight = ScreenHeight;
                mScreenWidth = ScreenWidth;
            }

            // One Graphics for the whole life of the form, shared by OnPaint and the status icon
            // methods.
            mHomeScreenGraphics = this.CreateGraphics();

            // instantiate the image handler
            mBmpHndlr = ImageDB.getInstance();

            // Calculate the icon size 1/10 of the smallest dimension
            mIconsSize = Math.Min(mScreenHeight, mScreenWidth) / 10;
            // The button size = 1/10 * 3 for rectangle
            mButtonSize = mIconsSize * 3;

            // Set Image attributes
            mImageAttr = new System.Drawing.Imaging.ImageAttributes();
            // Plain attributes are used for the background and the final copy, the color-keyed
            // ones for icons and buttons.
            mTransparentImageAttr = new System.Drawing.Imaging.ImageAttributes();
            // Convert the transparent to transparent...
            mTransparentImageAttr.SetColorKey(mBmpHndlr.MinimizeBmp().GetPixel(0, 0), mBmpHndlr.MinimizeBmp().GetPixel(0, 0));

            // Calculate the Icons Locations on the screen
            IconsLocation();

            // Reset vars
            // Speed related
            mLastSpeed = 0;
            mSpeedCounter = 0;
            mSpeed = 0;
            mSpeedString = "";

            // Temperature Related
            mLastTemperature = 100.0;
            mTemperature = 0.0;
            mTemperatureString = "";


            mFindMyCarValid = false;
            mFindMyCarDrivingCtr = 0;

            // Version checks are timed from start-up, not from the Unix epoch.
            mLastVersionCheckTime = System.DateTime.Now;

            mChargingState = 0;
            mLastChargingState = 0;

            mReadyToPresentParking = false;

            mFirstFindMyCarRun = true;

            // The 242 wParam is passed as it stands.
            SendMessage((IntPtr)HWND_BROADCAST, WM_WININICHANGE, 242, 0);

            mOutOfParkingDetectedAndNotSent = false;

            mStatusManager = StatusManager.getInstance();
            UserId = PlatformServices.getDeviceID();

            // Replaced with a fresh reading on each UpdateData and TodayWriterTimer tick.
            mBatteryState = new BatteryState();

            mTemperatureEstimator = new TemperatureEstimator();
            mTemperatureEstimator.Init();
            mSurroundingTemperature = -100;
            mLastTodayScreenSentence = "";

            mCarPositionCaption = "";
            mMyPositionCaption = "";

            mHoursSinceParking = 0;
            mMinutesSinceParking = 0;

            // Map language and type are reset to these values on every start, before any map is
            // opened.
            PreferencesData tmpPreferencesData = PreferencesData.getInstance();
            tmpPreferencesData.MapLanguage = "Hebrew";
            tmpPreferencesData.MapType = "hybrid";

            // Tray icon loaded from the embedded GalleDor.TrayIcon.ico resource; tapping it shows
            // the form again.
            notifyicon = new NotifyClient.NotifyIcon();
            notifyicon.Click += new EventHandler(notifyicon_Click);
            System.Reflection.Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();
            icon = new Icon(thisExe.GetManifestResourceStream("GalleDor.TrayIcon.ico"));
            notifyicon.Icon = icon;
            notifyicon.Add();

            // If either shared object can't be created, a message is shown and AppExit shuts down;
            // mExitStarted keeps a later exit from repeating the work.
            try
            {
                mCoordinates = CoordinatesDB.getInstance();
                mPlatformServices = new PlatformServices();
            }
            catch
            {
                MessageBox.Show("Initalization Error");
                AppExit();
            }

            // The debug buttons write the software inputs to the storage card when it is present.
            mStorageCardFound = Directory.Exists(Path.Combine("Storage Card", Path.Combine("Mellefen", "Trace")));
            // The trace file name carries the start time to the minute, and AutoFlush pushes each
            // line to the card at once; the debug, Mark and Rec buttons are only shown when
            // tracing is possible.
            if (mStorageCardFound)
            {
                SwInputsFileName = "Storage Card\\Mellefen\\Trace\\" + DateTime.Now.ToString("yyyy_MM_dd_HHmm") + "_inputs.txt";
                SwInputs = File.AppendText(SwInputsFileName);
                SwInputs.AutoFlush = true;
                DebugBtn.Visible = true;
                MarkButton.Visible = true;
                RecButton.Visible = true;
            }

            mDebugCtr = 0;

            // The GPS is created but not opened here; OnActivated or the start of charging opens
            // it.
            gps = new Gps();
            updateDataHandler = new EventHandler(UpdateData);
            gps.DeviceStateChanged += new DeviceStateChangedEventHandler(gps_DeviceStateChanged);
            gps.LocationChanged += new LocationChangedEventHandler(gps_LocationChanged);

            label1.Text = "FindMyCar \nPlease connect your phone to the car charger.";

            {
                // The only place m_isRunning becomes true; both status timers start here, so the
                // status file is kept fresh even while the form is minimized.
                this.m_isRunning = !this.m_isRunning;
                UpdateStatusIcons();
                StatusTimer.Enabled = true;
                TodayWriterTimer.Enabled = true;
            }

            // From here on Resize events relayout the screen.
            mFormInitialized = true;
        }

        /// <summary>
        /// Runs on the GPS thread; it only stores the position and posts UpdateData to the UI
        /// thread without waiting.
        /// </summary>
        protected void gps_LocationChanged(object sender, LocationChangedEventArgs args)
        {
            this.position = args.Position;
            this.BeginInvoke(updateDataHandler);
        }

        /// <summary>
        /// Same hand-off as gps_LocationChanged, for device state changes.
        /// </summary>
        private void gps_DeviceStateChanged(object sender,
            DeviceStateChangedEventArgs args)
        {
            this.device = args.DeviceState;
            this.BeginInvoke(updateDataHandler);
        }

        /// <summary>
        /// Initial rectangles on a 240x320 screen: icons 24, buttons 72, map button at (10, 310)
        /// sized 144x129, minimize at (230, 10), GPS, server and internet icons at x 10, 40 and 70,
        /// battery at 206, accelerometer at 176.
        /// </summary>
        public void IconsLocation()
        {
            mMapLocation = new System.Drawing.Rectangle(10, mScreenHeight - 10, mButtonSize * 2, (int)(mButtonSize * 1.8));
            mMinimizeLocation = new System.Drawing.Rectangle(mScreenWidth - 10, 10, mButtonSize, mButtonSize);
            mPreferencesLocation = new System.Drawing.Rectangle(10, 10, mButtonSize, mButtonSize);
            mRect = new System.Drawing.Rectangle(0, 0, mBmpHndlr.BackgroundBmp().Width,
                mBmpHndlr.BackgroundBmp().Height);
            mGpsStatusLocation = new System.Drawing.Rectangle(10, 2, mIconsSize, mIconsSize);
            mServerStatusLocation = new System.Drawing.Rectangle(10 + mIconsSize + 6, 2, mIconsSize, mIconsSize);
            mInternetStatusLocation = new System.Drawing.Rectangle(10 + (mIconsSize + 6) * 2, 2, mIconsSize, mIconsSize);
            mStatusBarLocation = new System.Drawing.Rectangle(0, 0, mScreenWidth, (int)(mIconsSize * 1.25));
            mBatteryStatusLocation = new System.Drawing.Rectangle(mScreenWidth - mIconsSize - 10, 2, mIconsSize, mIconsSize);
            mAccelStatusLocation = new System.Drawing.Rectangle(mScreenWidth - mIconsSize * 2 - 6 - 10, 2, mIconsSize, mIconsSize);
            mMyLocAvailRect = new System.Drawing.Rectangle(mMapLocation.X, mScreenHeight - 15, mIconsSize, mIconsSize);
        }

        /// <summary>
        /// Recomputes sizes and moves the rectangles; for the button rectangles only X and Y change
        /// and their width and height stay as IconsLocation set them. On 240x320 the map button
        /// moves to (38, 104) and minimize to x 158.
        /// </summary>
        public void ChangeLayout(Int32 screenWidth, Int32 screenHeight)
        {
            mScreenWidth = screenWidth;
            mScreenHeight = screenHeight;

            // Calculate the icon size 1/10 of the smallest dimension
            mIconsSize = Math.Min(mScreenWidth, mScreenHeight) / 10;
            // The button size = 1/10 * 3 for rectangle
            mButtonSize = mIconsSize * 3;

            mRect.Height = mScreenHeight;
            mRect.Width = mScreenWidth;
            mMapLocation.X = mScreenWidth / 2 - mButtonSize - 10;
            mMapLocation.Y = mScreenHeight / 2 - mButtonSize / 2 - 20;
            mMinimizeLocation.X = mScreenWidth - mButtonSize - 10;
            mBatteryStatusLocation.X = mScreenWidth - mIconsSize - 10;
            mAccelStatusLocation.X = mScreenWidth - mIconsSize * 2 - 6 - 10;
            mStatusBarLocation.Width = mScreenWidth;
            // 120 + (int)(24 * 2.6) = 182 on a 240-wide screen, with Y at 320 - 36 = 284.
            mMyLocAvailRect.X = mScreenWidth / 2 + (int)(mIconsSize * 2.6);
            mMyLocAvailRect.Y = mScreenHeight - (int)(mIconsSize * 1.5);
        }


        /// <summary>
        /// Builds the whole screen off-screen and copies it in one step; e is never read, which
        /// lets other methods call OnPaint(null). Any exception drops the frame without a message.
        /// </summary>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {

            try
            {
                // Fonts and the brush are created on each paint and disposed after the final copy.
                Font prototypefont = new Font("Arial", 13,
                  System.Drawing.FontStyle.Regular);

                System.Drawing.SolidBrush brush = new SolidBrush(Color.White);
                string statusString;

                Rectangle scr = new Rectangle(0, 0, mScreenWidth, mScreenHeight);
                // Drawing on a copy keeps the cached background bitmap unchanged between paints.
                System.Drawing.Bitmap offscreenbitmap = CopyBitmap(mBmpHndlr.BackgroundBmp());

                Graphics offscreencanvas = Graphics.FromImage(offscreenbitmap);
                // The background is stretched into mRect, which ChangeLayout sets to the full
                // screen.
                offscreencanvas.DrawImage(mBmpHndlr.BackgroundBmp(),
                    mRect, 0,0, mBmpHndlr.BackgroundBmp().Width,mBmpHndlr.BackgroundBmp().Height, GraphicsUnit.Pixel,
                    mImageAttr);

                // Minimize Location
                if (mMinimizeClicked == false)
                {
                    // The minimize button is drawn with the close bitmaps, in normal and pressed
                    // form.
                    offscreencanvas.DrawImage(mBmpHndlr.CloseBmp(), mMinimizeLocation, 0, 0,
                        mBmpHndlr.CloseBmp().Width, mBmpHndlr.CloseBmp().Height,
                        GraphicsUnit.Pixel, mTransparentImageAttr);
                }
                else
                {
                    offscreencanvas.DrawImage(mBmpHndlr.CloseClickedBmp(), mMinimizeLocation, 0, 0,
                        mBmpHndlr.CloseClickedBmp().Width, mBmpHndlr.CloseClickedBmp().Height,
                        GraphicsUnit.Pixel, mTransparentImageAttr);
                }
                // Labels sit one button height below the top of their button.
                statusString = "Minimize";
                offscreencanvas.DrawString(statusString, prototypefont, brush, mMinimizeLocation.X,
                    mMinimizeLocation.Y + mButtonSize);

                // Map location
                if (mMapClicked == false)
                {
                    offscreencanvas.DrawImage(mBmpHndlr.MapBmp(), mMapLocation, 0, 0,
                        mBmpHndlr.MapBmp().Width, mBmpHndlr.MapBmp().Height,
                        GraphicsUnit.Pixel, mTransparentImageAttr);
                }
                else
                {
                    offscreencanvas.DrawImage(mBmpHndlr.MapClickedBmp(), mMapLocation, 0, 0,
                        mBmpHndlr.MapClickedBmp().Width, mBmpHndlr.MapClickedBmp().Height,
                        GraphicsUnit.Pixel, mTransparentImageAttr);
                }
                // The leading spaces shift the text to the right under the wide map button.
                statusString = "       Find My Car";
                offscreencanvas.DrawString(statusString, prototypefont, brush, mMapLocation.X,
                    mMapLocation.Y + mButtonSize * 1.7F);

                // PreferencesBrd location
                if (mPreferencesClicked == false)
                {
                    offscreencanvas.DrawImage(mBmpHndlr.PreferencesBmp(), mPreferencesLocation, 0, 0,
                        mBmpHndlr.PreferencesBmp().Width, mBmpHndlr.PreferencesBmp().Height,
                        GraphicsUnit.Pixel, mTransparentImageAttr);
                }
                else
                {
                    offscreencanvas.DrawImage(mBmpHndlr.PreferencesClickedBmp(), mPreferencesLocation, 0, 0,
                        mBmpHndlr.PreferencesClickedBmp().Width, mBmpHndlr.PreferencesClickedBmp().Height,
                        GraphicsUnit.Pixel, mTransparentImageAttr);
                }
                statusString = " Settings";
                offscreencanvas.DrawString(statusString, prototypefont, brush, mPreferencesLocation.X,
                    mPreferencesLocation.Y + mButtonSize);

                // A second minimize on the first paint, since the one in the constructor came
                // before the form was shown.
                if (mFirstRun == true)
                {
                    Minimize(this.Handle);
                    mFirstRun = false;
                }

                
                Font prototypefont2 = new Font("Arial", 9,
                  System.Drawing.FontStyle.Regular);
                // Car caption roughly centered under the map button; the location caption runs
                // along the bottom edge.
                offscreencanvas.DrawString(mCarPositionCaption, prototypefont2, brush, mScreenWidth / 2 - mMapLocation.Width / 3.2f, mMapLocation.Y + mButtonSize * 1.28f);
                offscreencanvas.DrawString(mMyPositionCaption, prototypefont2, brush, mMapLocation.X, mScreenHeight - mIconsSize);

                // Green-or-red style indicator chosen by mMyPosAvail beside the location caption.
                offscreencanvas.DrawImage(mBmpHndlr.LocatedYesNo(mMyPosAvail), mMyLocAvailRect, 0, 0,
                    mBmpHndlr.LocatedYesNo(mMyPosAvail).Width, mBmpHndlr.LocatedYesNo(mMyPosAvail).Height,
                    GraphicsUnit.Pixel, mTransparentImageAttr);

                // One copy to the screen, so partly drawn frames are never seen.
                mHomeScreenGraphics.DrawImage(offscreenbitmap, scr, 0, 0, mScreenWidth, mScreenHeight,
                    GraphicsUnit.Pixel, mImageAttr);

                offscreencanvas.Dispose();
                offscreenbitmap.Dispose();
                prototypefont.Dispose();
                prototypefont2.Dispose();
                brush.Dispose();
                // Status icons are drawn straight onto the screen after the copy, so they stay on
                // top of it.
                UpdateStatusIcons();
            }
            catch
            {
            }
        }


        /// <summary>
        /// Inequalities are strict, so taps on a rectangle's edge are ignored; each check is
        /// independent, so a point inside two rectangles triggers both. The action itself runs on
        /// the timer tick 150 or 300 ms later, after the pressed image has been painted.
        /// </summary>
        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            if ((e.X < mMinimizeLocation.Right) && (e.X > mMinimizeLocation.Left) &&
                (e.Y > mMinimizeLocation.Top) && (e.Y < mMinimizeLocation.Bottom))
            {
                mMinimizeClicked = true;
                MinimizeBtnTimer.Enabled = true;
                OnPaint(null);
            }

            if ((e.X < mMapLocation.Right) && (e.X > mMapLocation.Left) &&
                (e.Y > mMapLocation.Top) && (e.Y < mMapLocation.Bottom))
            {
                mMapClicked = true;
                FindParkingBtnTimer.Enabled = true;
                OnPaint(null);
            }

            if ((e.X < mPreferencesLocation.Right) && (e.X > mPreferencesLocation.Left) &&
                (e.Y > mPreferencesLocation.Top) && (e.Y < mPreferencesLocation.Bottom))
            {
                mPreferencesClicked = true;
                PreferencesBtnTimer.Enabled = true;
                OnPaint(null);
            }
        }



        private void BatteryState_Changed(object sender, Microsoft.WindowsMobile.Status.ChangeEventArgs args)
        {

        }


        /// <summary>
        /// Runs on the UI thread for each GPS event. It counts as a position lock only when all
        /// three satellite validity flags, latitude and longitude are valid and at least three
        /// satellites are used; FindParkingBtnTimer_Tick and TodayWriterTimer_Tick repeat the same
        /// test.
        /// </summary>
        private void UpdateData(object sender, System.EventArgs args)
        {
            // The GPS thread may replace the position at any time, so one update reads one copy.
            GpsPosition position = this.position;
            if (gps.Opened)

            {

#region ClickH

                mDebugCtr++;
                string statusString = "";


                // Fresh battery reading for the charging edge test.
                mBatteryState = PlatformServices.getBatteryState();

                // Temporal
                bool gpsFix = false;
                if (position != null)
                {
                    {
                        if (position.SatellitesInSolutionValid && position.SatellitesInViewValid && position.SatelliteCountValid)
                        {
                            if (position.LatitudeValid && position.LongitudeValid && position.SatelliteCount > 2)
                            {
                                gpsFix = true;
                            }
                        }
                    }
                }
                if (gpsFix)
                {
                    // Degrees become whole millionths, truncated toward zero: 32.0853 gives
                    // 32085300.
                    mLastKnownLat = (int)(position.Latitude * 1000000);
                    mLastKnownLong = (int)(position.Longitude * 1000000);
                    mCoordinates.SetCoordinates(mLastKnownLat, mLastKnownLong);

                    mCharging = mBatteryState.Charging;

                    // Only charging changes while no parking spot is held count, and mLastCharging
                    // is updated only on updates with a lock, so a change made without a lock is
                    // seen at the next lock.
                    if ((mCharging != mLastCharging) && (!mFindMyCarValid))
                    {
                        if (mCharging == 1)
                        {
                            //we start to charge, mark in the memory
                        }
                        else
                        {
                            // no longer charging,
                            if (!mFirstFindMyCarRun)
                            {
                                mFindMyCarWasFix = true;
                                mFindMyCarLat = (int)(position.Latitude * 1000000);
                                mFindMyCarLong = (int)(position.Longitude * 1000000);
                                mFindMyCarTime = System.DateTime.Now;
                                mFindMyCarValid = true;
                                mFindMyCarDrivingCtr = 0;

                                ParkingReporterTask reporterTask = new ParkingReporterTask(mFindMyCarLat, mFindMyCarLong, UserId, mVersionName);
                                reporterTask.run();
                                mStatusManager.SetParkingServerStatus(reporterTask.getResult() != null);

                                mReadyToPresentParking = false;
                                Random rand = new Random();
                                // Next's upper bound is exclusive, so the delay is 30 to 59
                                // seconds; 45 gives an interval of 45000 ms.
                                Int32 randomInterval = rand.Next(30, 60);
                                RandomTimer.Interval = randomInterval * 1000;
                                RandomTimer.Enabled = true;
                            }
                            else
                            {
                                // Before the first driving spell, a charging stop leaves no spot.
                                mFindMyCarWasFix = false;
                                mFindMyCarValid = false;
                            }
                            // Snapshot the parking coordinates

                        }
                    }


                    // Speed is in knots; times 1.852 gives km/h, so the 20 km/h line is about 10.8
                    // knots.
                    if (position.SpeedValid && (mFindMyCarValid || mFirstFindMyCarRun))
                    {
                        // calculate the speed in km/h1
                        if (position.Speed * 1.852 > 20) mFindMyCarDrivingCtr += 4;
                        else mFindMyCarDrivingCtr -= 1;

                        // With mixed driving, each fast update must outweigh four slow ones; the
                        // spot is dropped as soon as the total reaches 180.
                        if (mFindMyCarDrivingCtr >= (3 * 60))
                        {
                            // The parked position is not valid anymore
                            mFindMyCarValid = false;
                            mFirstFindMyCarRun = false;
                        }
                        // The floor is applied after the threshold check, so stopping for a while
                        // never builds a negative reserve.
                        if (mFindMyCarDrivingCtr < 0) mFindMyCarDrivingCtr = 0;
                    }

                    // Records the charging flag only on updates with a lock, matching the edge
                    // test above.
                    mLastCharging = mBatteryState.Charging;
                    #endregion Click
                }

            }

        }


        /// <summary>
        /// MobilityState comes from the shared ParkingAlgorithm's StateExport.
        /// </summary>
        public void parse(string readed, out int MobilityState)
        {



            MobilityState = mParkingAlgorithm.StateExport;

        }

        public void AppExit()
        {
            // Application.Exit closes and so disposes this form, which calls AppExit again.
            if (mExitStarted) return;
            // The flag is set before any work so the re-entry through Dispose returns at once.
            mExitStarted = true;
            notifyicon.Remove();
            if ((m_rTh != null) && (m_isRunning))
            {
            }
            // Closes the GPS, ends unattended mode and releases the GPS power handle only if
            // start-up finished.
            if (m_isRunning)
            {
                if (gps.Opened) gps.Close();
                PowerPolicyNotify(PPN_UNATTENDEDMODE, 0);
                ReleasePowerRequirement(GpsPowerHandle);
                if (mAppRunningStream != null) mAppRunningStream.Close();
            }
            // The last record in the status file reads "Not running" in blue.
            mTodayScreenSentence = "Not running";
            mTodayColor = (Int32)TodayScreenColors.BLUE;
            WritePark2file(mTodayColor, mTodayScreenSentence);

            Application.Exit();
        }

        /// <summary>
        /// AppExit runs first; its guard keeps the exit work to a single pass however often Dispose
        /// is reached.
        /// </summary>
        protected override void Dispose(bool disposing)
        {

            AppExit();
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void OnAppExit()
        {
            AppExit();
        }

        /// <summary>
        /// Measures the form the same way as the constructor and relays out the screen, but only
        /// after construction.
        /// </summary>
        private void HomeForm_Resize(object sender, System.EventArgs e)
        {
            if (mFormInitialized)
            {
                Int32 ScreenHeight = (this.Bottom + this.Top);   // this.Bottom is the total height
                Int32 ScreenWidth = (this.Left + this.Right);   // this.Right is the total width
                ChangeLayout(ScreenWidth, ScreenHeight);

                mDrawBackGround = true;
            }
        }

        /// <summary>
        /// The next Map button tap then builds a new MapForm.
        /// </summary>
        public void CloseMap()
        {
            mapForm = null;
        }

        private void HomeForm_Load(object sender, System.EventArgs e)
        {
            mDrawBackGround = true;
            UpdateStatusIcons();
        }
        private void PlayDingDongSound()
        {
            // The sound file is looked for beside the program, in the folder taken from the
            // assembly's CodeBase.
            string currBundle = System.IO.Path.GetDirectoryName(System.Reflection.
        Assembly.GetExecutingAssembly().GetName().CodeBase);
            string pathAndFileName = currBundle + "\\";

            pathAndFileName += "dingding.wav";

            PlaySound(pathAndFileName, IntPtr.Zero, SoundFlags.SndFilename);
        }

        /// <summary>
        /// Rewrites Park2today.txt as one record: color, space, length, space, Unix seconds, then
        /// the sentence with a leading space. Color 3 with "Loading..." gives "3 11 &lt;seconds&gt;
        /// Loading...", where 11 is the character count including that space. If the file can't be
        /// created nothing is written and no error is raised.
        /// </summary>
        private void WritePark2file(Int32 color, string sentence)
        {

            bool fileCreated = true;

            DateTime UtcTime = System.DateTime.UtcNow;
            TimeSpan span;
            DateTime oldDate = new DateTime(1970, 1, 1, 0, 0, 0);
            span = UtcTime.Subtract(oldDate);
            // Seconds since 1970-01-01.
            Int64 unixSeconds = span.Ticks / TimeSpan.TicksPerSecond;

            //The order of things is the following
            //Color
            //Space
            //Length in bytes
            //Time in Unix
            //Status

            try
            {
                // CreateText replaces the file, so it always holds only the latest record.
                Park2Today = File.CreateText(mCurrentDir + "\\Park2today.txt");
                mFirstParkWrite = false;
            }
            catch
            {
                fileCreated = false;
            }

            if (fileCreated)
            {
                // Write the data
                Park2Today.Write(color);
                string returnString = " " + sentence;
                Park2Today.Write(" ");
                Int32 len = returnString.Length;
                Park2Today.Write(len.ToString() + " ");
                Park2Today.Write(unixSeconds);
                Park2Today.Write(returnString);
                // The writer is closed after every record so the file is complete on disk.
                Park2Today.Close();
            }


        }
        /// <summary>
        /// Draws straight onto the form's Graphics; OnPaint calls this again after its copy, so the
        /// icon isn't lost under the background.
        /// </summary>
        public void ChangeServerStatus(bool status)
        {
            if (status == true)
            {
                mHomeScreenGraphics.DrawImage(mBmpHndlr.pictureServerOn(), mServerStatusLocation, 0, 0,

                    mBmpHndlr.pictureServerOn().Width, mBmpHndlr.pictureServerOn().Height,

                    GraphicsUnit.Pixel, mTransparentImageAttr);
            }
            else
            {
                mHomeScreenGraphics.DrawImage(mBmpHndlr.pictureServerOff(), mServerStatusLocation, 0, 0,
                    mBmpHndlr.pictureServerOff().Width, mBmpHndlr.pictureServerOff().Height,
                    GraphicsUnit.Pixel, mTransparentImageAttr);
            }
        }
        /// <summary>
        /// GPS_OFF shows the not-connected image, GPS_ACTIVE the on image, and any other state the
        /// off image.
        /// </summary>
        public void ChangeGpsStatus(StatusManager.eGpsStates status)
        {
            if (status == StatusManager.eGpsStates.GPS_OFF)
            {
                mHomeScreenGraphics.DrawImage(mBmpHndlr.pictureGpsNotCon(), mGpsStatusLocation, 0, 0,
                    mBmpHndlr.pictureGpsNotCon().Width, mBmpHndlr.pictureGpsNotCon().Height,
                    GraphicsUnit.Pixel, mTransparentImageAttr);
            }
            else if (status == StatusManager.eGpsStates.GPS_ACTIVE)
            {
                mHomeScreenGraphics.DrawImage(mBmpHndlr.pictureGpsOn(), mGpsStatusLocation, 0, 0,
                    mBmpHndlr.pictureGpsOn().Width, mBmpHndlr.pictureGpsOn().Height,
                    GraphicsUnit.Pixel, mTransparentImageAttr);
            }

            else
            {
                mHomeScreenGraphics.DrawImage(mBmpHndlr.pictureGpsOff(), mGpsStatusLocation, 0, 0,
                    mBmpHndlr.pictureGpsOff().Width, mBmpHndlr.pictureGpsOff().Height,
                    GraphicsUnit.Pixel, mTransparentImageAttr);
            }
        }

        /// <summary>
        /// Called from the constructor, Load, OnPaint and StatusTimer every 10 seconds.
        /// </summary>
        private void UpdateStatusIcons()
        {
            ChangeGpsStatus(mStatusManager.GetGpsStatus());
            ChangeServerStatus(mStatusManager.GetParkingServerStatus());

        }

        private void notifyicon_Click(object sender, EventArgs e)
        {
            this.Show();
        }

        /// <summary>
        /// Shows or hides the Parked, Out and Delete buttons; the debug button itself is only
        /// visible when the storage card trace exists.
        /// </summary>
        private void DebugBtn_Click(object sender, EventArgs e)
        {
            if (mDebugMode != true)
            {
                PkdBtn.Visible = true;
                OutBtn.Visible = true;
                DeleteBtn.Visible = true;
                mDebugMode = true;
            }
            else
            {
                PkdBtn.Visible = false;
                OutBtn.Visible = false;
                DeleteBtn.Visible = false;
                mDebugMode = false;
            }
        }

        /// <summary>
        /// Sets DeleteFiles before the exit.
        /// </summary>
        private void DeleteBtn_Click(object sender, EventArgs e)
        {
            DeleteFiles = true;
            AppExit();
        }

        /// <summary>
        /// Marks the GGA and RMC counters in the trace, like Out and Mark.
        /// </summary>
        private void PkdBtn_Click(object sender, EventArgs e)
        {
            if (mStorageCardFound) SwInputs.WriteLine("Pkd GGA:" + Convert.ToString(NewGgaCtr) +
                " RMC:" + Convert.ToString(NewRmcCtr));
        }

        private void OutBtn_Click(object sender, EventArgs e)
        {
            if (mStorageCardFound) SwInputs.WriteLine("Out GGA:" + Convert.ToString(NewGgaCtr) +
                " RMC:" + Convert.ToString(NewRmcCtr));
        }

        /// <summary>
        /// Flips RecordingFlag and shows the state in the button's text and color.
        /// </summary>
        private void RecButton_Click(object sender, EventArgs e)
        {
            RecordingFlag = !RecordingFlag;
            if (RecordingFlag)
            {
                RecButton.Text = "Stop";
                RecButton.BackColor = System.Drawing.Color.Salmon;
            }
            else
            {
                RecButton.Text = "Rec";
                RecButton.BackColor = System.Drawing.Color.LightBlue;
            }
        }

        private void MarkButton_Click(object sender, EventArgs e)
        {
            if (mStorageCardFound) SwInputs.WriteLine("Mark GGA:" + Convert.ToString(NewGgaCtr) + " RMC:" + Convert.ToString(NewRmcCtr));
        }

        /// <summary>
        /// One MapForm is reused until CloseMap clears it.
        /// </summary>
        private void MapButton_Click(object sender, EventArgs e)
        {
            if (mapForm == null) mapForm = new MapForm(this);
            mapForm.Show();
        }



        /// <summary>
        /// Runs 300 ms after the map button is tapped and disables itself, so it acts once per tap.
        /// </summary>
        private void FindParkingBtnTimer_Tick(object sender, EventArgs e)
        {
            FindParkingBtnTimer.Enabled = false;
            mMapClicked = false;


            // Call the map..
            Int32 mapSizeHeight = Math.Min(mScreenHeight, 640);
            Int32 mapSizeWidth = Math.Min(mScreenWidth, 640);
            string mapLanguage = PreferencesData.getInstance().MapLanguage;
            string mapType = PreferencesData.getInstance().MapType;
            bool paintSat = false;
            bool gpsFix = false;
            string url;
            DateTime tmpTime;
            Int64 timeElapsed;
            LatestVersionExtractorTask versionTask;
            String versionResult;

            // The map opens only with a captured spot and a known current position.
            if ((mFindMyCarValid) && (mLastKnownLat != 0))
            {
                paintSat = true;
            }

            // Same position-lock test as UpdateData; the map is requested even without a lock,
            // with gpsFix telling LocationUtil which to use.
            if (gps.Opened)
            {
                if (position != null)
                {
                    {
                        if (position.SatellitesInSolutionValid && position.SatellitesInViewValid && position.SatelliteCountValid)
                        {
                            if (position.LatitudeValid && position.LongitudeValid && position.SatelliteCount > 2)
                            {
                                gpsFix = true;
                            }
                        }
                    }
                }
            }




            if (paintSat)
            {
                url = LocationUtil.getURLFor(gpsFix, mapType, mapLanguage,
                    mLastKnownLat, mLastKnownLong,
                    mFindMyCarLat, mFindMyCarLong,
                    mVersionName, UserId,
                    mapSizeWidth, mapSizeHeight);

                // Shows the local please-wait page first; the 500 ms sleep blocks the UI thread
                // before the map URL is opened.
                OpenUrl(mCurrentDir + "\\pleasewait.html");
                System.Threading.Thread.Sleep(500);
                OpenUrl(url);

                // Usage report sent synchronously with the current position and OS version.
                FindMyCarReporterTask reporterTask = new FindMyCarReporterTask(mLastKnownLat, mLastKnownLong, UserId,
                    mVersionName, Environment.OSVersion.Version.ToString());
                reporterTask.run();

                tmpTime = System.DateTime.Now;

                timeElapsed = tmpTime.Ticks - mLastVersionCheckTime.Ticks;
                // Ticks are turned into minutes. 60 * 24 * 14 = 20160 minutes, or 14 days.
                // mLastVersionCheckTime starts at start-up, so the first check comes no sooner
                // than 14 days of run time.
                timeElapsed = timeElapsed / 60 / TimeSpan.TicksPerSecond;
                if (timeElapsed > (60 * 24 * 14))
                {
                    // A result of "1" opens the download page in the browser.
                    versionTask = new LatestVersionExtractorTask(mVersionName);
                    versionTask.run();
                    versionResult = versionTask.getResult();
                    mLastVersionCheckTime = System.DateTime.Now;
                    if (versionResult == "1")
                    {
                        OpenUrl("http://www.vendor.example/d.php");
                    }
                }
            }
            else MessageBox.Show("Car location is not available");
        }

        /// <summary>
        /// One-shot like the other button timers; a new PreferencesForm is created on every tap.
        /// </summary>
        private void PreferencesBtnTimer_Tick(object sender, EventArgs e)
        {
            PreferencesBtnTimer.Enabled = false;
            mPreferencesClicked = false;

            preferencesForm = new PreferencesForm(this);
            preferencesForm.Show();
        }

        /// <summary>
        /// Clears the pressed state and exits through AppExit.
        /// </summary>
        private void CloseBtnTimer_Tick(object sender, EventArgs e)
        {
            CloseBtnTimer.Enabled = false;
            mCloseClicked = false;
            AppExit();
        }
        /// <summary>
        /// One-shot; hides the form after the pressed image has been seen.
        /// </summary>
        private void MinimizeBtnTimer_Tick(object sender, EventArgs e)
        {
            MinimizeBtnTimer.Enabled = false;
            mMinimizeClicked = false;
            Minimize(this.Handle);
        }

        /// <summary>
        /// Fires every 10 seconds while enabled.
        /// </summary>
        private void StatusTimer_Tick(object sender, EventArgs e)
        {
            UpdateStatusIcons();
        }

        /// <summary>
        /// Exits once EndFlag is 1.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            if (EndFlag == 1) AppExit();
        }

        /// <summary>
        /// Each activation opens the GPS and starts the two-minute timeout, so the GPS closes again
        /// after 120 seconds unless charging cancels the timer.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            StatusTimer.Enabled = true;
            GpsTimeoutTimer.Enabled = true;
            if (!gps.Opened) gps.Open();

        }

        /// <summary>
        /// Only the status icon refresh stops; the GPS timeout keeps running.
        /// </summary>
        protected override void OnDeactivate(EventArgs e)
        {
            StatusTimer.Enabled = false;
        }


        private void PreventSleepTimer_Tick(object sender, EventArgs e)
        {
        }

        DateTime mTodayScreenDisplayedTime;
        Int32 mTodayDisplayCtr;
        private BatteryState mBatteryState;

        /// <summary>
        /// Fires every second. It handles charging edges for GPS power, rebuilds the captions and
        /// GPS status, and rewrites the status file when its sentence changes or 30 seconds have
        /// passed.
        /// </summary>
        private void TodayWriterTimer_Tick(object sender, EventArgs e)
        {
            mBatteryState = PlatformServices.getBatteryState();
            mChargingState = mBatteryState.Charging;

            // Minimize save charging dependancy
            if (mChargingState == 1) GpsTimeoutTimer.Enabled = false;

            // When charging starts with the GPS closed, the GPS is opened without a timeout and
            // held at full power; when charging stops with the GPS open, the two-minute timeout
            // starts.
            if (mLastChargingState != mChargingState)
            {
                if (mChargingState == 1 && !gps.Opened)
                {
                    gps.Open();
                    GpsTimeoutTimer.Enabled = false;
                    PowerPolicyNotify(PPN_UNATTENDEDMODE, 1);
                    GpsPowerHandle = SetPowerRequirement("gpd0:", PowerState.FULL, POWER_FORCE | POWER_NAME,
                        IntPtr.Zero, 0);
                }
                if (mChargingState == 0 && gps.Opened && !GpsTimeoutTimer.Enabled)
                {
                    GpsTimeoutTimer.Enabled = true;

                }
            }
            mLastChargingState = mChargingState;

            bool parkFlag = false;
            bool gpsFix = false;
            bool gpsOpened = false;

            // Same rule as the map: a captured spot and a known current position.
            if ((mFindMyCarValid) && (mLastKnownLat != 0))
            {
                parkFlag = true;
            }

            // Same position-lock test as UpdateData, also recording whether the GPS is open at
            // all.
            if (gps.Opened)
            {
                gpsOpened = true;
                if (position != null)
                {
                    {
                        if (position.SatellitesInSolutionValid && position.SatellitesInViewValid && position.SatelliteCountValid)
                        {
                            if (position.LatitudeValid && position.LongitudeValid && position.SatelliteCount > 2)
                            {
                                gpsFix = true;
                            }
                        }
                    }
                }
            }


            // The parked caption waits for RandomTimer to set mReadyToPresentParking.
            if (parkFlag && mReadyToPresentParking)
            {
                mCarPositionCaption = String.Format("Parked {0:D2}:{1:D2} ago", mHoursSinceParking, mMinutesSinceParking);
            }
            else
            {
                mCarPositionCaption = "   Not available";
            }
            // Three location states: a lock, open but searching, or closed.
            if (gpsFix)
            {
                mMyPositionCaption = "My Location: Available";
            }
            else
            {
                if (gpsOpened == false)
                {
                    mMyPositionCaption = "My Location: Not available";
                }
                else
                {
                    mMyPositionCaption = "My Location: Searching...";
                }
            }
            mMyPosAvail = gpsFix;
            // Feeds the GPS icon: ACTIVE with a lock, INACTIVE when open without one, OFF when
            // closed.
            mStatusManager.SetGpsStatus(gpsFix ? StatusManager.eGpsStates.GPS_ACTIVE :
                (gpsOpened ? StatusManager.eGpsStates.GPS_INACTIVE : StatusManager.eGpsStates.GPS_OFF));
            // Repaints only when a caption changes, not on every tick.
            if ((mMyPositionCaption != mLastMyPositionCaption) ||
                (mCarPositionCaption != mLastCarPositionCaption))
            {
                OnPaint(null);
            }
            mLastCarPositionCaption = mCarPositionCaption;
            mLastMyPositionCaption = mMyPositionCaption;

            // With a lock the sentence holds the speed: 30 knots is 55.56 km/h, cut to "  55 Kmh
            // ", in green; without one it is a single space in yellow.
            if (gpsFix)
            {
                mTodayScreenSentence = "  ";
                if (position.SpeedValid)
                {
                    // Speed in km/h
                    Int32 tmpSpeed = (Int32)(position.Speed * 1.852);
                    mTodayScreenSentence += tmpSpeed.ToString() + " Kmh ";
                }
                mTodayColor = (Int32)TodayScreenColors.GREEN;
            }
            else
            {
                mTodayScreenSentence = " ";
                mTodayColor = (Int32)TodayScreenColors.YELLOW;
            }
            DateTime LocalTime = System.DateTime.Now;
            // Ticks are 100 ns, so dividing by TicksPerSecond gives whole seconds.
            Int64 timeElapsed = (LocalTime.Ticks - mLastTodayFileWrite.Ticks) / TimeSpan.TicksPerSecond;


            // Only used when a spot is held, so mFindMyCarTime has been set by then.
            Int64 timeElapsedSincePark = (LocalTime.Ticks - mFindMyCarTime.Ticks) / TimeSpan.TicksPerSecond;

            if (parkFlag && mReadyToPresentParking)
            {
                // Integer division runs before Math.Floor: 5000 seconds gives 1 hour and 83 - 60 =
                // 23 minutes, written as "Parked 01:23" in red.
                mHoursSinceParking = (int)Math.Floor((double)(timeElapsedSincePark / 3600));
                mMinutesSinceParking = (int)Math.Floor((double)(timeElapsedSincePark / 60 - (mHoursSinceParking * 60)));

                mTodayScreenSentence = String.Format("Parked {0:D2}:{1:D2}", mHoursSinceParking, mMinutesSinceParking);
                mTodayColor = (Int32)TodayScreenColors.RED;
            }
            else
            {
            }
            // With one-second ticks an unchanged sentence is rewritten once 31 seconds have
            // passed, which keeps the Unix time in the file fresh.
            if ((timeElapsed > 30) || (mTodayScreenSentence != mLastTodayScreenSentence))
            {
                mLastTodayScreenSentence = mTodayScreenSentence;
                mLastTodayFileWrite = LocalTime;
                WritePark2file(mTodayColor, mTodayScreenSentence);
            }
        }

        /// <summary>
        /// Shell execution opens a local file or a URL with its associated program; any failure is
        /// dropped.
        /// </summary>
        private void OpenUrl(string url)
        {
            try
            {
                System.Diagnostics.Process p = new System.Diagnostics.Process();
                p.StartInfo.UseShellExecute = true;
                p.StartInfo.FileName = url;
                p.Start();
            }
            catch
            { }

        }

        #region alphablend

        /// <summary>
        /// Blends the whole image, scaled to the given rectangle, onto gx with one constant alpha
        /// from 0 (clear) to 255 (opaque); both device contexts are released before the Graphics is
        /// disposed.
        /// </summary>
        void DrawAlpha(Graphics gx,
                       Bitmap image,
                       byte transp,
                       int x, int y, int Width, int Height)
        {
            using (Graphics gr = Graphics.FromImage(image))
            {
                IntPtr hdc1 = gx.GetHdc();
                IntPtr hdc2 = gr.GetHdc();

                BlendFunction blend = new BlendFunction();
                blend.BlendOp = 0;
                blend.BlendFlags = 0;
                blend.SourceConstantAlpha = transp;
                blend.AlphaFormat = 0;

                PlatformAPIs.AlphaBlend(
                   hdc1,
                   x, y, Width, Height,
                   hdc2,
                   0, 0, image.Width, image.Height,
                   blend);

                gx.ReleaseHdc(hdc1);
                gr.ReleaseHdc(hdc2);
            }
        }

        #endregion alphablend

        /// <summary>
        /// KeyPreview is on, so the form sees keys first; Left and Right step the debug temperature
        /// shown in textBox1, and Return copies it to mDebugTemperatureToFile.
        /// </summary>
        private void HomeForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Up)
            {
            }
            if (e.KeyCode == Keys.Down)
            {
            }
            if (e.KeyCode == Keys.Left)
            {
                mDebugTemperature--;
                textBox1.Text = mDebugTemperature.ToString();
            }
            if (e.KeyCode == Keys.Right)
            {
                mDebugTemperature++;
                textBox1.Text = mDebugTemperature.ToString();
            }
            if (e.KeyCode == Keys.Return)
            {
                mDebugTemperatureToFile = mDebugTemperature;
            }
        }

        /// <summary>
        /// Fires 120 seconds after being enabled, undoes the GPS power settings and disables
        /// itself, so it acts once per start.
        /// </summary>
        private void GpsTimeoutTimer_Tick(object sender, EventArgs e)
        {
            // Close the gps
            if (gps.Opened) gps.Close();
            PowerPolicyNotify(PPN_UNATTENDEDMODE, 0);
            ReleasePowerRequirement(GpsPowerHandle);
            GpsTimeoutTimer.Enabled = false;
        }

        /// <summary>
        /// Returns a separate bitmap of the same size and content, so drawing on it leaves the
        /// source untouched.
        /// </summary>
        protected System.Drawing.Bitmap CopyBitmap(System.Drawing.Bitmap source)
        {
            return new System.Drawing.Bitmap(source);
        }

        private void DebugTimer_Tick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// One-shot end of the 30 to 59 second delay after a capture; from now on the parked time
        /// is shown.
        /// </summary>
        private void RandomTimer_Tick(object sender, EventArgs e)
        {
            mReadyToPresentParking = true;
            RandomTimer.Enabled = false;
        }
    }
}
