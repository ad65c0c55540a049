// Stand-in for the GPS Intermediate Driver wrapper of Windows Mobile (Gps, GpsPosition,
// GpsDeviceState). While open it reads, once a second, the last line of the plain text file that
// the GpsInputFile setting names (default gps.txt): "<latitude>,<longitude>,<speed in knots>,
// <satellites>", for example "32.0853,34.7818,30,6". A missing file or an empty line is a GPS
// searching without a fix.
using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Threading;

namespace GalleDor
{
    public class GpsPosition
    {
        public double Latitude, Longitude, Speed;
        public int SatelliteCount;
        public bool LatitudeValid, LongitudeValid, SpeedValid;
        /// <summary>
        /// All six flags are set true together when the line has four fields, and all stay false
        /// otherwise; the real GpsPosition also carries the satellite lists behind the in-solution
        /// and in-view flags, while this one has only a count.
        /// </summary>
        public bool SatelliteCountValid, SatellitesInSolutionValid, SatellitesInViewValid;
    }

    public class GpsDeviceState
    {
        public GpsServiceState ServiceState;
    }

    public class DeviceStateChangedEventArgs : EventArgs
    {
        private GpsDeviceState deviceState;

        public DeviceStateChangedEventArgs(GpsDeviceState deviceState)
        {
            this.deviceState = deviceState;
        }

        public GpsDeviceState DeviceState
        {
            get { return deviceState; }
        }
    }

    public class Gps
    {
        public event LocationChangedEventHandler LocationChanged;
        public event DeviceStateChangedEventHandler DeviceStateChanged;

        private Timer mTimer;

        public bool Opened
        {
            get { return mTimer != null; }
        }

        public void Open()
        {
            mTimer = new Timer(ReadPosition, null, 0, 1000);
            ReportState(GpsServiceState.On);
        }

        public void Close()
        {
            mTimer.Dispose();
            mTimer = null;
            ReportState(GpsServiceState.Off);
        }

        private void ReportState(GpsServiceState serviceState)
        {
            GpsDeviceState state = new GpsDeviceState();
            state.ServiceState = serviceState;
            if (DeviceStateChanged != null) DeviceStateChanged(this, new DeviceStateChangedEventArgs(state));
        }

        private void ReadPosition(object unused)
        {
            GpsPosition position = new GpsPosition();
            string line = "";
            try
            {
                string[] lines = File.ReadAllText(ConfigurationManager.AppSettings["GpsInputFile"] ?? "gps.txt").Trim().Split('\n');
                line = lines[lines.Length - 1];
            }
            catch (IOException)
            {
            }
            string[] fields = line.Trim().Split(',');
            if (fields.Length == 4)
            {
                position.Latitude = double.Parse(fields[0], CultureInfo.InvariantCulture);
                position.Longitude = double.Parse(fields[1], CultureInfo.InvariantCulture);
                position.Speed = double.Parse(fields[2], CultureInfo.InvariantCulture);
                position.SatelliteCount = int.Parse(fields[3]);
                position.LatitudeValid = position.LongitudeValid = position.SpeedValid = true;
                position.SatelliteCountValid = position.SatellitesInSolutionValid = position.SatellitesInViewValid = true;
            }
            if (Opened && LocationChanged != null) LocationChanged(this, new LocationChangedEventArgs(position));
        }
    }
}
