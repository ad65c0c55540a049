using System;

namespace GalleDor
{
    /// <summary>
    /// Singleton holding the current GPS position and the last position viewed on the map, both
    /// in millionths of a degree. Zero means no position yet.
    /// </summary>
    public class CoordinatesDB
    {
        public struct CoordStruct
        {
            public int CurLat;
            public int CurLong;
        }

        private static CoordinatesDB instance = null;

        private CoordStruct mCurrent;
        private CoordStruct mLastViewed;

        public static CoordinatesDB getInstance()
        {
            if (instance == null)
            {
                instance = new CoordinatesDB();
            }
            return instance;
        }

        public CoordStruct GetCoordinates()
        {
            return mCurrent;
        }

        public void SetCoordinates(int lat, int lon)
        {
            mCurrent.CurLat = lat;
            mCurrent.CurLong = lon;
        }

        public CoordStruct GetLastViewedCoordinates()
        {
            return mLastViewed;
        }

        public void SetLastViewedCoordinates(int lat, int lon)
        {
            mLastViewed.CurLat = lat;
            mLastViewed.CurLong = lon;
        }
    }
}
