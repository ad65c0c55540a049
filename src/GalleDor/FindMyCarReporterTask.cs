/*
 * Sends one report to a fixed HTTP endpoint and keeps the server's reply as text. The constructor
 * stores the two integer coordinates and three identifiers, and run packs them into the query
 * string of one blocking GET request. getResult returns the reply body, or null if run has not yet
 * succeeded. A failed run leaves the previous result in place.
 */
using System;
using System.Net;
using System.IO;

namespace GalleDor
{
    public class FindMyCarReporterTask
    {
        private int lat1;
        private int long1;

        private string userId;
        private string versionName;
        private string wmVersion;

        private string result = null;

        public FindMyCarReporterTask(int lat1, int long1, string userId, string versionName, string wmVersion)
        {
            this.lat1 = lat1;
            this.long1 = long1;
            
            this.userId = userId;
            this.versionName = versionName;
            this.wmVersion = wmVersion;
        }

        public void run()
        {
            // The integer coordinates are appended with their default string conversion. Every
            // value goes into the query string as it stands.
            String url = "http://www.parking-service.example/php/parking/process.php?task=find_my_car&user=" + userId + "&version=" + versionName + "&wm_version=" + wmVersion + "&lat=" + lat1 + "&long=" + long1;

            HttpWebResponse response = null;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                // Timeout is in milliseconds, so the request waits at most one second. A slower
                // server makes GetResponse throw, and the catch below handles it.
                request.Timeout = 1000;

                response = (HttpWebResponse)request.GetResponse();

                // Get the stream associated with the response.
                Stream receiveStream = response.GetResponseStream();

                // Pipes the stream to a higher level stream reader with the required encoding format. 
                StreamReader readStream = new StreamReader(receiveStream);

                // result is assigned only here, after the whole body has been read.
                result = readStream.ReadToEnd();
                response.Close();
            }
            catch (Exception)
            {
                // All exceptions are swallowed, so callers detect failure only through getResult
                // still returning null or an older value.
                if (response != null) response.Close();
            }
        }

        public string getResult()
        {
            return result;
        }
    }
}
