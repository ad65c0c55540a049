using System;

namespace GalleDor
{
    /// <summary>
    /// Singleton holding the states that the status icons of the home and map screens show.
    /// </summary>
    public class StatusManager
    {
        public enum eGpsStates
        {
            GPS_OFF = 0,
            GPS_INACTIVE = 1,
            GPS_ACTIVE = 2
        }

        private static StatusManager instance = null;

        private eGpsStates mGpsStatus = eGpsStates.GPS_OFF;
        private bool mMapServerStatus = false;
        private bool mParkingServerStatus = false;

        public static StatusManager getInstance()
        {
            if (instance == null)
            {
                instance = new StatusManager();
            }
            return instance;
        }

        public eGpsStates GetGpsStatus()
        {
            return mGpsStatus;
        }

        public void SetGpsStatus(eGpsStates status)
        {
            mGpsStatus = status;
        }

        public bool GetMapServerStatus()
        {
            return mMapServerStatus;
        }

        public void SetMapServerStatus(bool status)
        {
            mMapServerStatus = status;
        }

        public bool GetParkingServerStatus()
        {
            return mParkingServerStatus;
        }

        public void SetParkingServerStatus(bool status)
        {
            mParkingServerStatus = status;
        }

        /// <summary>
        /// Battery level from 0 to 7, where 7 is full.
        /// </summary>
        public int GetBatteryStatus()
        {
            return PlatformServices.getBatteryState().Level;
        }

        public bool GetChargingStatus()
        {
            return PlatformServices.getBatteryState().Charging == 1;
        }

        /// <summary>
        /// The device has no accelerometer reading, so its icon shows off.
        /// </summary>
        public bool GetAccelStatus()
        {
            return false;
        }
    }
}
