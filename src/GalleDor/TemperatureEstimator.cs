using System;

namespace GalleDor
{
    /// <summary>
    /// The device has no temperature reading, so there is nothing to start.
    /// </summary>
    public class TemperatureEstimator
    {
        public void Init()
        {
        }
    }
}
