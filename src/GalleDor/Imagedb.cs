/*
 * Lazily loads and caches images that are embedded in the executing assembly as manifest
 * resources. Three enums name the home-screen, map-screen and status-bar images. Each enum value
 * is both a position in a resource-name array and a slot in a matching static Bitmap cache. A
 * GetBitmap overload checks its cache slot and calls LoadImage only on a miss, so each resource is
 * decoded at most once. The many small accessors just pick a fixed enum value, or one of two
 * values from a flag. The single instance comes from getInstance, whose first call allocates the
 * caches.
 */
using System;
using System.IO;
using System.Drawing;
using System.Reflection;

namespace GalleDor
{
    public class ImageDB
    {
        /// <summary>
        /// Each value must equal the position of its resource name in HomeIcons, because LoadImage
        /// indexes that array directly. HOME_SIZE (22) is not an image: it is the count used to
        /// size mHomeScreenBmp, and it matches the 22 names in HomeIcons. Adding an image means
        /// inserting its name at the same position and moving HOME_SIZE up.
        /// </summary>
        public enum eHomeScreen
        {
            CLOSE = 0,
            CLOSE_CLICK = 1,
            CLOSE_HOVER = 2,
            FIND_MY_CAR = 3,
            FIND_MY_CAR_CLICK = 4,
            HOME_SCREEN = 5,
            MAPBOOK = 6,
            MAPBOOK_CLICK = 7,
            MAPBOOK_HOVER = 8,
            MAPS_CREEN = 9,
            MINIMIZE = 10,
            MINIMIZE_CLICK = 11,
            MINIMIZE_HOVER = 12,
            SATELLITEBOOK = 13,
            SATELLITEBOOK_CLICK = 14,
            SATELLITEBOOK_HOVER = 15,
            SATTELITE_SCREEN = 16,
            SETTINGS = 17,
            SETTINGS_CLICK = 18,
            SETTINGS_HOVER = 19,
            LOCATE_YES = 20,
            LOCATE_NO = 21,
            HOME_SIZE = 22,
        }

        /// <summary>
        /// This value tells LoadImage which name array and cache array to use.
        /// </summary>
        public enum eBmpType
        {
            HOME = 0,
            MAP = 1,
            STATUS = 2,
        }

        /// <summary>
        /// Each value is the position of its resource name in MapIcons, and MAP_SIZE (35) is the
        /// cache length and name count. The CLICK and HOVER variants can be reached only through
        /// GetBitmap(eMapScreen) directly, since the named accessors below return only the plain
        /// variants.
        /// </summary>
        public enum eMapScreen 
        {
            ARROWBOTTOM = 0,
            ARROWBOTTOM_CLICK = 1,
            ARROWBOTTOM_HOVER = 2,
            ARROWLEFT = 3,
            ARROWLEFT_CLICK = 4,
            ARROWLEFT_HOVER = 5,
            ARROWRIGHT = 6,
            ARROWRIGHT_CLICK = 7,
            ARROWRIGHT_HOVER = 8,
            ARROWTOP = 9,
            ARROWTOP_CLICK = 10,
            ARROWTOP_HOVER = 11,
            MAP_BKG = 12,
            MAP_SCREEN = 13,
            MAP_WAIT = 14,
            ME = 15,
            NAVICLOSE = 16,
            NAVICLOSE_CLICK = 17,
            NAVICLOSE_HOVER = 18,
            NAVIMINIMIZE = 19,
            NAVIMINIMIZE_CLICK = 20,
            NAVIMINIMIZE_HOVER = 21,
            NAVIMINUS = 22,
            NAVIMINUSCLICK = 23,
            NAVIPLUS = 24,
            NAVIPLUSCLICK = 25,
            NAVIZOOMBAR = 26,
            NAVIZOOMSLIDE = 27,
            NAVIZOOMSLIDECLICK = 28,
            NO_GPS = 29,
            NO_MAP = 30,
            REFRESH = 31,
            REFRESH_CLICK = 32,
            REFRESH_HOVER = 33,
            STATIC_MAP = 34,
            MAP_SIZE = 35,
        }

        /// <summary>
        /// The battery images form two runs: levels 0–6 at 3–9 and charging levels 0–6 at 10–16.
        /// BatteryStatusBmp relies on each run staying in order, because it adds the level to the
        /// first value of the run. STATUS_SIZE (25) is the cache length.
        /// </summary>
        public enum eStatus
        {
            ACCELEROMETER = 0,
            ACCELEROMETER_OFF = 1,
            BATTERYFULL = 2,
            BATTERYLEVEL0 = 3,
            BATTERYLEVEL1 = 4,
            BATTERYLEVEL2 = 5,
            BATTERYLEVEL3 = 6,
            BATTERYLEVEL4 = 7,
            BATTERYLEVEL5 = 8,
            BATTERYLEVEL6 = 9,
            BATTERYLEVEL0LOAD = 10,
            BATTERYLEVEL1LOAD = 11,
            BATTERYLEVEL2LOAD = 12,
            BATTERYLEVEL3LOAD = 13,
            BATTERYLEVEL4LOAD = 14,
            BATTERYLEVEL5LOAD = 15,
            BATTERYLEVEL6LOAD = 16,
            GPS = 17,
            GPS_NOT_CONNECT = 18,
            GPS_OFF = 19,
            INTERNET = 20,
            INTERNET_OFF = 21,
            SERVER = 22,
            SERVER_OFF = 23,
            BACKGROUND = 24,
            STATUS_SIZE = 25, 
        }

        /// <summary>
        /// The entry at position n is the manifest resource name for eStatus value n. Resource
        /// names are the default namespace followed by the folder path, joined with dots. A name
        /// that matches no resource makes GetManifestResourceStream return null, and the
        /// StreamReader constructor in LoadImage then throws ArgumentNullException.
        /// </summary>
        private static String[] StatusIcons = new String[]
        {
            "GalleDor.Icons.StatusIcons.Accelerometer.png",
            "GalleDor.Icons.StatusIcons.Accelerometer_off.png",
            "GalleDor.Icons.StatusIcons.BatteryFull.png",
            "GalleDor.Icons.StatusIcons.BatteryLevel0.png",
            "GalleDor.Icons.StatusIcons.BatteryLevel1.png",
            "GalleDor.Icons.StatusIcons.BatteryLevel2.png",
            "GalleDor.Icons.StatusIcons.BatteryLevel3.png",
            "GalleDor.Icons.StatusIcons.BatteryLevel4.png",
            "GalleDor.Icons.StatusIcons.BatteryLevel5.png",
            "GalleDor.Icons.StatusIcons.BatteryLevel6.png",
            "GalleDor.Icons.StatusIcons.BatteryLevel0Load.png",
            "GalleDor.Icons.StatusIcons.BatteryLevel1Load.png",
            "GalleDor.Icons.StatusIcons.BatteryLevel2Load.png",
            "GalleDor.Icons.StatusIcons.BatteryLevel3Load.png",
            "GalleDor.Icons.StatusIcons.BatteryLevel4Load.png",
            "GalleDor.Icons.StatusIcons.BatteryLevel5Load.png",
            "GalleDor.Icons.StatusIcons.BatteryLevel6Load.png",
            "GalleDor.Icons.StatusIcons.GPS.png",
            "GalleDor.Icons.StatusIcons.GPS_not_connect.png",
            "GalleDor.Icons.StatusIcons.GPS_off.png",
            "GalleDor.Icons.StatusIcons.Internet.png",
            "GalleDor.Icons.StatusIcons.Internet_off.png",
            "GalleDor.Icons.StatusIcons.Server.png",
            "GalleDor.Icons.StatusIcons.Server_off.png",
            "GalleDor.Icons.StatusIcons.StatusBackground.png" 
        };

        /// <summary>
        /// The order matches eMapScreen. MapScreen is stored as a JPG, and the extension must match
        /// the embedded file's name exactly.
        /// </summary>
        private static String[] MapIcons = new String[]
        { 
            "GalleDor.Icons.MapPageIcons.ArrowBottom.png",
            "GalleDor.Icons.MapPageIcons.ArrowBottomClick.png",
            "GalleDor.Icons.MapPageIcons.ArrowBottomHover.png",
            "GalleDor.Icons.MapPageIcons.ArrowLeft.png",
            "GalleDor.Icons.MapPageIcons.ArrowLeftClick.png",
            "GalleDor.Icons.MapPageIcons.ArrowLeftHover.png",
            "GalleDor.Icons.MapPageIcons.ArrowRight.png",
            "GalleDor.Icons.MapPageIcons.ArrowRightClick.png",
            "GalleDor.Icons.MapPageIcons.ArrowRightHover.png",
            "GalleDor.Icons.MapPageIcons.ArrowTop.png",
            "GalleDor.Icons.MapPageIcons.ArrowTopClick.png",
            "GalleDor.Icons.MapPageIcons.ArrowTopHover.png",
            "GalleDor.Icons.MapPageIcons.MapBackGround.png",
            "GalleDor.Icons.MapPageIcons.MapScreen.JPG",
            "GalleDor.Icons.MapPageIcons.MapWait.png",
            "GalleDor.Icons.MapPageIcons.me.png",
            "GalleDor.Icons.MapPageIcons.NaviClose.png",
            "GalleDor.Icons.MapPageIcons.NaviCloseClick.png",
            "GalleDor.Icons.MapPageIcons.NaviCloseHover.png",
            "GalleDor.Icons.MapPageIcons.NaviMinimize.png",
            "GalleDor.Icons.MapPageIcons.NaviMinimizeClick.png",
            "GalleDor.Icons.MapPageIcons.NaviMinimizeHover.png",
            "GalleDor.Icons.MapPageIcons.NaviMinus.png",
            "GalleDor.Icons.MapPageIcons.NaviMinusClick.png",
            "GalleDor.Icons.MapPageIcons.NaviPlus.png",
            "GalleDor.Icons.MapPageIcons.NaviPlusClick.png",
            "GalleDor.Icons.MapPageIcons.NaviZoomBar.png",
            "GalleDor.Icons.MapPageIcons.NaviZoomSlide.png",
            "GalleDor.Icons.MapPageIcons.NaviZoomSlideClick.png",
            "GalleDor.Icons.MapPageIcons.NoGpsSignal.png",
            "GalleDor.Icons.MapPageIcons.NoMapData.png",
            "GalleDor.Icons.MapPageIcons.Refresh.png",
            "GalleDor.Icons.MapPageIcons.RefreshClick.png",
            "GalleDor.Icons.MapPageIcons.RefreshHover.png",
            "GalleDor.Icons.MapPageIcons.Staticmap.png"
        };

        /// <summary>
        /// The order matches eHomeScreen, from CLOSE at 0 to LOCATE_NO at 21.
        /// </summary>
        private static String[] HomeIcons = new String[]
        {
            "GalleDor.Icons.HomePageIcons.Close.png",
            "GalleDor.Icons.HomePageIcons.CloseClick.png",
            "GalleDor.Icons.HomePageIcons.CloseHover.png",
            "GalleDor.Icons.HomePageIcons.FindMyCar.png",
            "GalleDor.Icons.HomePageIcons.FindMyCarClick.png",
            "GalleDor.Icons.HomePageIcons.HomeScreen.png",
            "GalleDor.Icons.HomePageIcons.MapBook.png",
            "GalleDor.Icons.HomePageIcons.MapBookClick.png",
            "GalleDor.Icons.HomePageIcons.MapBookHover.png",
            "GalleDor.Icons.HomePageIcons.MapScreen.png",
            "GalleDor.Icons.HomePageIcons.Minimize.png",
            "GalleDor.Icons.HomePageIcons.MinimizeClick.png",
            "GalleDor.Icons.HomePageIcons.MinimizeHover.png",
            "GalleDor.Icons.HomePageIcons.SatelliteBook.png",
            "GalleDor.Icons.HomePageIcons.SatelliteBookClick.png",
            "GalleDor.Icons.HomePageIcons.SatelliteBookHover.png",
            "GalleDor.Icons.HomePageIcons.SatteliteScreen.png",
            "GalleDor.Icons.HomePageIcons.Settings.png",
            "GalleDor.Icons.HomePageIcons.SettingsClick.png",
            "GalleDor.Icons.HomePageIcons.SettingsHover.png",
            "GalleDor.Icons.HomePageIcons.LocateYes.png",
            "GalleDor.Icons.HomePageIcons.LocateNo.png"
        };

        /// <summary>
        /// This field is null until the first getInstance call.
        /// </summary>
        private static ImageDB instance = null;

        /// <summary>
        /// The instance is created on first use and then returned unchanged on every later call.
        /// </summary>
        public static ImageDB getInstance()
        {
            if (instance == null)
            {
                instance = new ImageDB();
            }
            return instance;
        }

        /// <summary>
        /// The caches are static but allocated by the private constructor. A null slot means that
        /// image has not been loaded yet.
        /// </summary>
        private static Bitmap[] mHomeScreenBmp;
        private static Bitmap[] mMapScreenBmp;
        private static Bitmap[] mStatusBmp;

        /// <summary>
        /// Every GetBitmap call overwrites this field with the bitmap it returns, so it only ever
        /// holds the last image served. The same cached Bitmap object goes to every caller, so
        /// disposing it would leave a disposed object in the cache for later callers.
        /// </summary>
        public Bitmap mRetBmp;

        /// <summary>
        /// Each cache length comes from the SIZE member of its enum, so every real enum value has a
        /// slot.
        /// </summary>
        private ImageDB()
        {
            mHomeScreenBmp = new Bitmap[(int)eHomeScreen.HOME_SIZE];
            mMapScreenBmp = new Bitmap[(int)eMapScreen.MAP_SIZE];
            mStatusBmp = new Bitmap[(int)eStatus.STATUS_SIZE];
        }

        /// <summary>
        /// A cast value outside 0–24, including STATUS_SIZE itself, throws
        /// IndexOutOfRangeException. On a cache miss, LoadImage fills the slot before it is read
        /// back.
        /// </summary>
        public Bitmap GetBitmap(eStatus Type)
        {
            if (mStatusBmp[(int)Type] == null)
            {
                LoadImage(eBmpType.STATUS, (int)Type);
            }
            mRetBmp = mStatusBmp[(int)Type];
            return mRetBmp;
        }

        /// <summary>
        /// This overload follows the same pattern for map images. Valid indices are 0–34.
        /// </summary>
        public Bitmap GetBitmap(eMapScreen Type)
        {
            if (mMapScreenBmp[(int)Type] == null)
            {
                LoadImage(eBmpType.MAP, (int)Type);
            }
            mRetBmp = mMapScreenBmp[(int)Type];
            return mRetBmp;
        }

        /// <summary>
        /// This overload follows the same pattern for home images. Valid indices are 0–21.
        /// </summary>
        public Bitmap GetBitmap(eHomeScreen Type)
        {
            if (mHomeScreenBmp[(int)Type] == null)
            {
                LoadImage(eBmpType.HOME, (int)Type);
            }
            mRetBmp = mHomeScreenBmp[(int)Type];
            return mRetBmp;
        }

        /// <summary>
        /// A StreamReader wraps the resource stream, but only its BaseStream is used. The Bitmap
        /// decodes straight from the resource stream, which is never closed here. An ImageType
        /// outside the three cases loads nothing, so the slot stays null.
        /// </summary>
        private void LoadImage(eBmpType ImageType, int ImageNum)
        {
            StreamReader streamReader;
            Assembly a = Assembly.GetExecutingAssembly();
            switch (ImageType)
            {
                case eBmpType.HOME:
                    streamReader = new StreamReader(a.GetManifestResourceStream(HomeIcons[ImageNum]));
                    mHomeScreenBmp[ImageNum] = new Bitmap(streamReader.BaseStream);
                    break;
                case eBmpType.MAP:
                    streamReader = new StreamReader(a.GetManifestResourceStream(MapIcons[ImageNum]));
                    mMapScreenBmp[ImageNum] = new Bitmap(streamReader.BaseStream);
                    break;
                case eBmpType.STATUS:
                    streamReader = new StreamReader(a.GetManifestResourceStream(StatusIcons[ImageNum]));
                    mStatusBmp[ImageNum] = new Bitmap(streamReader.BaseStream);
                    break;
            }
        }

        /// <summary>
        /// Returns the Back ground Bitmap for the Home Page
        /// </summary>
        /// <returns>Bitmap to be used</returns>
        public Bitmap BackgroundBmp()
        {
            return GetBitmap(eHomeScreen.HOME_SCREEN);
        }

        public Bitmap CloseBmp()
        {
            return GetBitmap(eHomeScreen.CLOSE);
        }
        public Bitmap CloseClickedBmp()
        {
            return GetBitmap(eHomeScreen.CLOSE_CLICK);
        }
        public Bitmap MinimizeBmp()
        {
            return GetBitmap(eHomeScreen.MINIMIZE);
        }
        public Bitmap MinimizeClickedBmp()
        {
            return GetBitmap(eHomeScreen.MINIMIZE_CLICK);
        }
        /// <summary>
        /// Despite the name, this returns the find-my-car button from the home set, not a
        /// map-screen image.
        /// </summary>
        public Bitmap MapBmp()
        {
            return GetBitmap(eHomeScreen.FIND_MY_CAR);
        }
        public Bitmap MapClickedBmp()
        {
            return GetBitmap(eHomeScreen.FIND_MY_CAR_CLICK);
        }
        /// <summary>
        /// "Preferences" maps to the SETTINGS image and its click variant.
        /// </summary>
        public Bitmap PreferencesBmp()
        {
            return GetBitmap(eHomeScreen.SETTINGS);
        }
        public Bitmap PreferencesClickedBmp()
        {
            return GetBitmap(eHomeScreen.SETTINGS_CLICK);
        }
        public Bitmap pictureServerOn()
        {
            return GetBitmap(eStatus.SERVER);
        }
        /// <summary>
        /// true selects LOCATE_YES and false selects LOCATE_NO.
        /// </summary>
        public Bitmap LocatedYesNo(bool YesNo)
        {
            if (YesNo)
            {
                return GetBitmap(eHomeScreen.LOCATE_YES);
            }
            else
            {
                return GetBitmap(eHomeScreen.LOCATE_NO);
            }
        }
        /// <summary>
        /// This returns SERVER_OFF, the counterpart of pictureServerOn.
        /// </summary>
        public Bitmap pictureServerOff()
        {
            return GetBitmap(eStatus.SERVER_OFF);
        }
        public Bitmap pictureGpsOn()
        {
            return GetBitmap(eStatus.GPS);
        }
        public Bitmap pictureGpsOff()
        {
            return GetBitmap(eStatus.GPS_OFF);
        }
        /// <summary>
        /// The GPS status has three images, and this returns the not-connected one, separate from
        /// off.
        /// </summary>
        public Bitmap pictureGpsNotCon()
        {
            return GetBitmap(eStatus.GPS_NOT_CONNECT);
        }
        /// <summary>
        /// Return the Bitmap of the Background of the Status Bar
        /// </summary>
        /// <returns>Bitmap to be used</returns>
        public Bitmap StatusBarBackground()
        {
            return GetBitmap(eStatus.BACKGROUND);
        }

        /// <summary>
        /// A BatteryStatus of 7 returns the full icon. Values 0–6 pick a level icon, using the
        /// charging variant when ChargingStatus is set. For example, level 3 while charging gives
        /// BATTERYLEVEL0LOAD (10) + 3 = 13, which is BATTERYLEVEL3LOAD. Values outside 0–7 are not
        /// checked.
        /// </summary>
        public Bitmap BatteryStatusBmp(int BatteryStatus, bool ChargingStatus)
        {
            if (BatteryStatus == 7)
            {
                return GetBitmap(eStatus.BATTERYFULL);
            }
            if (ChargingStatus)
            {
                return GetBitmap(eStatus.BATTERYLEVEL0LOAD + BatteryStatus);
            }
            else
            {
                return GetBitmap(eStatus.BATTERYLEVEL0 + BatteryStatus);
            }
        }

        /// <summary>
        /// The flag picks between two adjacent status images, INTERNET (20) and INTERNET_OFF (21).
        /// </summary>
        public Bitmap InternetStatusBmp(bool Status)
        {
            if (Status) return GetBitmap(eStatus.INTERNET); else return GetBitmap(eStatus.INTERNET_OFF);
        }

        public Bitmap AccelStatusBmp(bool Status)
        {
            if (Status) return GetBitmap(eStatus.ACCELEROMETER); else return GetBitmap(eStatus.ACCELEROMETER_OFF);
        }

        /// <summary>
        /// This returns the STATIC_MAP image (34), the last map-screen image.
        /// </summary>
        public Bitmap BmpOffLineMap()
        {
            return GetBitmap(eMapScreen.STATIC_MAP);
        }
        public Bitmap NoMapDataBmp()
        {
            return GetBitmap(eMapScreen.NO_MAP);
        }
        public Bitmap NoGpsSignalBmp()
        {
            return GetBitmap(eMapScreen.NO_GPS);
        }

        public Bitmap BmpMeIcon()
        {
            return GetBitmap(eMapScreen.ME);
        }
        public Bitmap IconMapLeftBmp()
        {
            return GetBitmap(eMapScreen.ARROWLEFT);
        }
        public Bitmap IconMapRightBmp()
        {
            return GetBitmap(eMapScreen.ARROWRIGHT);
        }
        public Bitmap IconMapUpBmp()
        {
            return GetBitmap(eMapScreen.ARROWTOP);
        }

        public Bitmap IconMapDownBmp()
        {
            return GetBitmap(eMapScreen.ARROWBOTTOM);
        }

        public Bitmap IconMapZoomInBmp()
        {
            return GetBitmap(eMapScreen.NAVIPLUS);
        }

        public Bitmap IconMapZoomOutBmp()
        {
            return GetBitmap(eMapScreen.NAVIMINUS);
        }
        public Bitmap IconMapWaitBmp()
        {
            return GetBitmap(eMapScreen.MAP_WAIT);
        }
        public Bitmap IconMapCloseBmp()
        {
            return GetBitmap(eMapScreen.NAVICLOSE);
        }
        public Bitmap IconMapMinimizeBmp()
        {
            return GetBitmap(eMapScreen.NAVIMINIMIZE);
        }
        /// <summary>
        /// This returns the REFRESH image, used here for the current-position control.
        /// </summary>
        public Bitmap IconMapCurrentPositionBmp()
        {
            return GetBitmap(eMapScreen.REFRESH);
        }

        public Bitmap MapBackGround()
        {
            return GetBitmap(eMapScreen.MAP_BKG);
        }
        public Bitmap IconMapZoomBarBmp()
        {
            return GetBitmap(eMapScreen.NAVIZOOMBAR);
        }
        
        /// <summary>
        /// Only the plain slide image is exposed; NAVIZOOMSLIDECLICK needs a direct GetBitmap call.
        /// </summary>
        public Bitmap IconMapZoomSlideBmp()
        {
                return GetBitmap(eMapScreen.NAVIZOOMSLIDE);
        }

        public Bitmap MapScreenBmp()
        {
            return GetBitmap(eMapScreen.MAP_SCREEN);
        }
    }
}
