// Stand-in for the servers GalleDor calls: the parking service (php/parking/process.php with
// the tasks get_parking, add_parking, find_my_car and get_latest_version) and the static map
// server (staticmap). The app's system.net proxy setting sends its requests, with their URLs as
// written, to this server on 127.0.0.1. Parkings are kept in memory while it runs; a map is a
// plain PNG of the asked size with the markers drawn where they fall.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace StubServers
{
    public class StubServer
    {
        public const string LatestVersion = "FMC005";

        /// <summary>
        /// Reported parkings: latitude and longitude in millionths of a degree, and the time.
        /// </summary>
        public List<int[]> Parkings = new List<int[]>();
        public List<DateTime> ParkingTimes = new List<DateTime>();
        public List<string> FindMyCarReports = new List<string>();

        private HttpListener mListener = new HttpListener();

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8642;
            new StubServer().Start(port);
            Console.WriteLine("Stub servers listening on port " + port);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start(int port)
        {
            mListener.Prefixes.Add("http://*:" + port + "/");
            mListener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            mListener.Close();
        }

        private void Serve()
        {
            while (mListener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = mListener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Handle(context);
                }
                catch (Exception e)
                {
                    context.Response.StatusCode = 400;
                    Write(context, Encoding.UTF8.GetBytes(e.Message), "text/plain");
                }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            System.Collections.Specialized.NameValueCollection query = context.Request.QueryString;
            if (path.EndsWith("/staticmap"))
            {
                Write(context, DrawMap(query), "image/png");
                return;
            }
            if (!path.EndsWith("/process.php"))
            {
                context.Response.StatusCode = 404;
                Write(context, new byte[0], "text/plain");
                return;
            }
            string answer;
            lock (this)
            {
                answer = Process(query);
            }
            Write(context, Encoding.UTF8.GetBytes(answer), "text/plain");
        }

        private string Process(System.Collections.Specialized.NameValueCollection query)
        {
            switch (query["task"])
            {
                case "add_parking":
                    Parkings.Add(new int[] { int.Parse(query["lat"]), int.Parse(query["long"]) });
                    ParkingTimes.Add(DateTime.Now);
                    return "OK";
                case "find_my_car":
                    FindMyCarReports.Add(query["lat"] + "," + query["long"]);
                    return "OK";
                case "get_latest_version":
                    return query["current_version"] == LatestVersion ? "0" : "1";
                case "get_parking":
                    // One "lat,long,age in hours" line for each parking inside the box.
                    int lat1 = int.Parse(query["lat1"]), lat2 = int.Parse(query["lat2"]);
                    int long1 = int.Parse(query["long1"]), long2 = int.Parse(query["long2"]);
                    StringBuilder text = new StringBuilder();
                    for (int i = 0; i < Parkings.Count; i++)
                    {
                        int[] p = Parkings[i];
                        if (p[0] >= lat1 && p[0] <= lat2 && p[1] >= long1 && p[1] <= long2)
                        {
                            int age = (int)(DateTime.Now - ParkingTimes[i]).TotalHours;
                            text.Append(p[0] + "," + p[1] + "," + age + "\n");
                        }
                    }
                    return text.ToString();
            }
            throw new ArgumentException("unknown task");
        }

        /// <summary>
        /// A grey map of the asked size, with each marker as a dot in its colour at its Mercator
        /// position from the centre at the asked zoom.
        /// </summary>
        private static byte[] DrawMap(System.Collections.Specialized.NameValueCollection query)
        {
            // Only size, center, zoom and markers are read, and maptype, hl and key are ignored,
            // so every map type and language gives the same grey picture. The Google static map
            // service draws the asked map type and labels it in the asked language.
            string[] size = query["size"].Split('x');
            int width = int.Parse(size[0]), height = int.Parse(size[1]);
            string[] center = query["center"].Split(',');
            double scale = 256 * Math.Pow(2, int.Parse(query["zoom"]));
            double centerX = MercatorX(Parse(center[1]), scale), centerY = MercatorY(Parse(center[0]), scale);
            using (Bitmap map = new Bitmap(width, height, PixelFormat.Format24bppRgb))
            {
                using (Graphics g = Graphics.FromImage(map))
                {
                    g.Clear(Color.LightGray);
                    if (query["markers"] != null)
                    {
                        foreach (string marker in query["markers"].Split('|'))
                        {
                            string[] parts = marker.Split(',');
                            float x = (float)(MercatorX(Parse(parts[1]), scale) - centerX + width / 2);
                            float y = (float)(MercatorY(Parse(parts[0]), scale) - centerY + height / 2);
                            Color color = Color.FromName(parts[2].TrimEnd('p'));
                            using (Brush brush = new SolidBrush(color.ToArgb() == 0 ? Color.Red : color))
                            {
                                g.FillEllipse(brush, x - 4, y - 4, 8, 8);
                            }
                        }
                    }
                }
                MemoryStream png = new MemoryStream();
                map.Save(png, ImageFormat.Png);
                return png.ToArray();
            }
        }

        private static double Parse(string value)
        {
            return double.Parse(value, CultureInfo.InvariantCulture);
        }

        private static double MercatorX(double longitude, double scale)
        {
            return (longitude + 180) / 360 * scale;
        }

        private static double MercatorY(double latitude, double scale)
        {
            double sin = Math.Sin(latitude * Math.PI / 180);
            return (0.5 - Math.Log((1 + sin) / (1 - sin)) / (4 * Math.PI)) * scale;
        }

        private static void Write(HttpListenerContext context, byte[] body, string contentType)
        {
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
