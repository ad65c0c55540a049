/*
 * Reports a parking position to a remote service with one HTTP GET and keeps the response body.
 * The constructor stores the user, version and coordinates, run puts them into the query string,
 * and getResult returns what the last successful run read.
 */
using System;
using System.Net;
using System.IO;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;

namespace GalleDor
{

	public class ParkingReporterTask
	{
		private int lat1;
		private int long1;
		private String result;
		private String userId;
		private String versionName;

		public ParkingReporterTask(int lat1, int long1, String userId, String versionName)
		{
			this.lat1 = lat1;
			this.long1 = long1;
			this.userId = userId;
			this.versionName = versionName;
		}

		public void run()
		{
			HttpWebRequest httpReq;
			HttpWebResponse httpResp = null;
			String url = "http://www.parkingservice.example/php/parking/process.php?task=add_parking&user=" + userId + "&version=" + versionName + "&lat=" + lat1 + "&long=" + long1;

			try
			{
				httpReq = (HttpWebRequest)HttpWebRequest.Create(url);
				// The timeout is in milliseconds, so GetResponse gives up after four seconds.
				httpReq.Timeout = 4000;
				httpResp = (HttpWebResponse)httpReq.GetResponse();
				Stream respStream = httpResp.GetResponseStream();
				StreamReader respReader = new StreamReader(respStream);
            
				result = respReader.ReadToEnd();
				httpResp.Close();
				
				


			}
			catch(Exception)
			{
				// Every failure, including a timeout, is swallowed once the response is closed.
				// result keeps its earlier value, which is null if no run has succeeded.
				if (httpResp != null) httpResp.Close();
			}
			

		}

		public String getResult()
		{
			return this.result;
		}
		
	}
}
