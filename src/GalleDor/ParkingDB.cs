using System;
using System.Collections.Generic;

namespace GalleDor
{
    /// <summary>
    /// Singleton list of the parkings around the map, as the parking service sent them.
    /// </summary>
    public class ParkingDB
    {
        public struct ParkingStruct
        {
            public double ParkLat;
            public double ParkLong;
            /// <summary>
            /// Age of the parking in hours.
            /// </summary>
            public int ParkTimeout;
        }

        private static ParkingDB instance = null;

        private List<ParkingStruct> mParkings = new List<ParkingStruct>();

        public static ParkingDB Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ParkingDB();
                }
                return instance;
            }
        }

        public int getParkingNumber()
        {
            return mParkings.Count;
        }

        public ParkingStruct GetParking(int index)
        {
            return mParkings[index];
        }

        /// <summary>
        /// Replaces the list with the text answer of get_parking: one "lat,long,age" line per
        /// parking, lat and long in millionths of a degree. Lines that do not parse are skipped.
        /// </summary>
        public void SetParkings(string text)
        {
            List<ParkingStruct> parkings = new List<ParkingStruct>();
            foreach (string line in text.Split('\n'))
            {
                string[] parts = line.Trim().Split(',');
                int lat, lon, age;
                if (parts.Length == 3 && int.TryParse(parts[0], out lat) && int.TryParse(parts[1], out lon) &&
                    int.TryParse(parts[2], out age))
                {
                    ParkingStruct parking = new ParkingStruct();
                    parking.ParkLat = lat / 1000000.0;
                    parking.ParkLong = lon / 1000000.0;
                    parking.ParkTimeout = age;
                    parkings.Add(parking);
                }
            }
            mParkings = parkings;
        }
    }
}
