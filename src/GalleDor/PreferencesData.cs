using System;

namespace GalleDor
{
    /// <summary>
    /// Singleton holding the map settings. HomeForm sets both values on every start.
    /// </summary>
    public class PreferencesData
    {
        public static string[] MapTypes = new string[] { "roadmap", "satellite", "hybrid" };

        private static PreferencesData instance = null;

        public string MapType;
        public string MapLanguage;

        public static PreferencesData getInstance()
        {
            if (instance == null)
            {
                instance = new PreferencesData();
            }
            return instance;
        }

        /// <summary>
        /// The type after the given one, wrapping from the last to the first. An unknown type
        /// gives the first.
        /// </summary>
        public string getNextMapType(string mapType)
        {
            int index = Array.IndexOf(MapTypes, mapType);
            return MapTypes[(index + 1) % MapTypes.Length];
        }
    }
}
