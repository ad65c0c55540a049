using System;

namespace GalleDor
{
    /// <summary>
    /// Map spans for the shown map, the parking list around it, and the URL of the Find My Car
    /// map.
    /// </summary>
    public class LocationUtil
    {
        private static LocationUtil instance = null;

        private string mUserId;
        private string mVersionName;
        private double mLatSpan;
        private double mLongSpan;

        private LocationUtil(string userId, string versionName)
        {
            mUserId = userId;
            mVersionName = versionName;
        }

        public static LocationUtil getInstance(string userId, string versionName)
        {
            if (instance == null)
            {
                instance = new LocationUtil(userId, versionName);
            }
            return instance;
        }

        /// <summary>
        /// Static map centred on the car with a red marker, and a blue one for the current
        /// position when there is a fix. Positions are in millionths of a degree.
        /// </summary>
        public static string getURLFor(bool gpsFix, string mapType, string mapLanguage, int myLat, int myLong,
            int carLat, int carLong, string versionName, string userId, int width, int height)
        {
            string car = Convert.ToString(carLat / 1000000.0) + "," + Convert.ToString(carLong / 1000000.0);
            string url = "http://maps.google.com/staticmap?center=" + car;
            url += "&key=YOUR_MAPS_API_KEY&maptype=" + mapType;
            url += "&markers=" + car + ",redp";
            if (gpsFix)
            {
                url += "|" + Convert.ToString(myLat / 1000000.0) + "," + Convert.ToString(myLong / 1000000.0) + ",bluep";
            }
            url += "&size=" + width + "x" + height + "&zoom=15";
            if (mapLanguage == "Hebrew") url += "&hl=iw";
            if (mapLanguage == "English") url += "&hl=en";
            return url;
        }

        public double getCurrentLatSpan()
        {
            return mLatSpan;
        }

        public double getCurrentLongSpan()
        {
            return mLongSpan;
        }

        /// <summary>
        /// Works out the degrees that a map of width x height pixels covers at this zoom, then
        /// fetches the parkings inside it into ParkingDB.
        /// </summary>
        public void updateLocation(double latitude, double longitude, int width, int height, int zoom)
        {
            double degreesPerPixel = 360.0 / (256 << zoom);
            mLongSpan = width * degreesPerPixel;
            mLatSpan = height * degreesPerPixel * Math.Cos(latitude * Math.PI / 180);

            ParkingExtractorTask task = new ParkingExtractorTask((latitude - mLatSpan / 2) * 1000000,
                (latitude + mLatSpan / 2) * 1000000, (longitude - mLongSpan / 2) * 1000000,
                (longitude + mLongSpan / 2) * 1000000, mUserId, mVersionName);
            task.run();
            string result = task.getResult();
            if (result != null)
            {
                ParkingDB.Instance.SetParkings(result);
            }
            StatusManager.getInstance().SetParkingServerStatus(result != null);
        }
    }
}
