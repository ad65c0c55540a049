using System;

namespace GalleDor
{
    public class BatteryState
    {
        /// <summary>
        /// 1 while the charger is plugged in, else 0.
        /// </summary>
        public byte Charging;

        /// <summary>
        /// From 0 to 7, where 7 is full.
        /// </summary>
        public int Level;
    }
}
