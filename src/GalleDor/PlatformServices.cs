/*
 * Gives the device ID as the machine name, and builds a BatteryState from the platform's charging
 * flag and its battery strength percentage.
 */
using System;
using Microsoft.WindowsMobile.Status;

namespace GalleDor
{
    /// <summary>
    /// Device identity and battery state.
    /// </summary>
    public class PlatformServices
    {
        public static string getDeviceID()
        {
            return Environment.MachineName;
        }

        public static BatteryState getBatteryState()
        {
            BatteryState state = new BatteryState();
            state.Charging = (byte)(SystemState.PowerBatteryCharging ? 1 : 0);
            // Integer division truncates, so 80 gives 560 / 100 = 5, and only 100 reaches 7.
            state.Level = SystemState.PowerBatteryStrength * 7 / 100;
            return state;
        }
    }
}
