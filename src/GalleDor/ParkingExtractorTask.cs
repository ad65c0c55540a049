/*
 * Sends the four whole-number coordinates, the user id and the version name to the parking server
 * as one query and keeps the raw text reply. A caller builds the task, calls run, which blocks on
 * the request, and then reads getResult. Each request that completes has its duration passed to
 * LogUtil.
 */
using System;
using System.Net;
using System.IO;

namespace GalleDor
{
    class ParkingExtractorTask
    {
        private int lat1;
        private int lat2;
        private int long1;
        private int long2;
        private String result;
        private String userId;
        private string versionName;

	    /// <summary>
	    /// Casting truncates toward zero, so 31.9 becomes 31 and -31.9 becomes -31.
	    /// </summary>
	    public ParkingExtractorTask(double lat1, double lat2, double long1, double long2,String userId,string versionName) {
		    this.lat1 = (int) lat1;
		    this.lat2 = (int) lat2;
		    this.long1 = (int) long1;
		    this.long2 = (int) long2;
		    this.userId = userId;
            this.versionName = versionName;
	    }

    	public void run() {
		    string url;
            url =
                    "http://www.parking-service.example/php/parking/process.php?task=get_parking" +
                            "&user=" + this.userId +
                            "&lat1=" + this.lat1 +
                            "&lat2=" + this.lat2 +
                            "&long1=" + this.long1 + 
                            "&long2=" + this.long2 +
                            "&version=" + this.versionName +
                            "&format=text";
            HttpWebResponse response = null;
		    try {
                // The measured span covers building the request, waiting for the reply, reading
                // the body and closing it; the logged difference is in 100 ns ticks.
                DateTime dt1 = DateTime.Now;

                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                 req.Timeout=10000 ;
                // Timeout is in milliseconds, so 10000 gives ten seconds. Any exception skips both
                // storing the result and logging the time.
                response = (HttpWebResponse)req.GetResponse();
                Stream responseStream = response.GetResponseStream();

                StreamReader reader = new StreamReader(responseStream);
                this.result = reader.ReadToEnd();

                response.Close();

                DateTime dt2 = DateTime.Now;
                LogUtil.getInstance().logServerAccessTime(dt2.Ticks - dt1.Ticks);
            }
		    catch (Exception)
		    {
                //OK
                if (response != null) response.Close();
            }

	    }

    	/// <summary>
    	/// Holds null until a call to run has read a reply.
    	/// </summary>
    	public string getResult() {
		    return this.result;
	    }
    }
}
