/*
 * Asks the parking server for the latest version, passing this instance's version name in the
 * query string, and stores the raw response body as text for getResult to return.
 */
using System;
using System.Net;
using System.IO;
namespace GalleDor
{

    class LatestVersionExtractorTask
    {
        private string versionName;
        private string result;

        public LatestVersionExtractorTask(string versionName)
        {
            this.versionName = versionName;
        }

        /// <summary>
        /// Blocks the calling thread; HttpWebRequest.Timeout is in milliseconds, so 10000 allows
        /// ten seconds. On any exception result keeps whatever it held before, and an already
        /// opened response is closed.
        /// </summary>
        public void run() 
        {
            String url;
            url = "http://www.parking-service.example/php/parking/process.php?task=get_latest_version&current_version=" + this.versionName;

            HttpWebResponse response = null;
            try
            {
                HttpWebRequest req = (HttpWebRequest) WebRequest.Create(url);
			    req.Timeout=10000 ;
                response = (HttpWebResponse) req.GetResponse();
                Stream responseStream = response.GetResponseStream();

                StreamReader reader = new StreamReader(responseStream);
                result = reader.ReadToEnd();

			    response.Close(); 
            }
            catch (Exception)
            {
                //OK
                if (response != null) response.Close();
            }
       }


        /// <summary>
        /// Holds null until a call to run has read a response body.
        /// </summary>
        public string getResult() {
		    return this.result;
	    }
    }
}
