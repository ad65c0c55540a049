// Stand-in for Microsoft.WindowsMobile.Status: the battery state, read from the plain text file
// that the BatteryInputFile setting names (default battery.txt). Its first line is
// "<charging 0 or 1> <strength 0 to 100>", for example "1 80"; a missing file reads as not
// charging and full.
using System;
using System.Configuration;
using System.IO;

namespace Microsoft.WindowsMobile.Status
{
    public class ChangeEventArgs : EventArgs
    {
    }

    public static class SystemState
    {
        private static string[] ReadBatteryFile()
        {
            string path = ConfigurationManager.AppSettings["BatteryInputFile"] ?? "battery.txt";
            try
            {
                return File.ReadAllText(path).Trim().Split(' ');
            }
            catch (IOException)
            {
                return new string[] { "0", "100" };
            }
        }

        public static bool PowerBatteryCharging
        {
            get { return ReadBatteryFile()[0] == "1"; }
        }

        public static int PowerBatteryStrength
        {
            get
            {
                string[] parts = ReadBatteryFile();
                return parts.Length > 1 ? int.Parse(parts[1]) : 100;
            }
        }
    }
}
