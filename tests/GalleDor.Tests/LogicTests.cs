/*
 * NUnit tests for the parking logic, the server tasks, map URLs and two library classes. Track
 * turns drive, creep and stop phases into one-second samples for the ParkingAlgorithm singleton,
 * and the parking tests then read its state and spot. Much of the state is static and shared.
 * SetUp resets the algorithm and Track.Lat before each parking test, but not Track's clock.
 * ParkingDB is a singleton, and TestEnvironment.Server keeps its lists for the whole run. The
 * image tests write PNG tiles into the current directory and point ImageLoader at them.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using LinearLeastLquares;
using MapViewer;
using NUnit.Framework;

namespace GalleDor.Tests
{
    /// <summary>
    /// Feeds ParkingAlgorithm one sample a second: driving north at 50 km/h, creeping at 10 km/h,
    /// or standing still.
    /// </summary>
    public static class Track
    {
        /// <summary>
        /// Coordinates are in millionths of a degree, so StartLat is 32.0 degrees; only the
        /// latitude ever changes.
        /// </summary>
        public const int StartLat = 32000000, Long = 34780000;
        private const int MicroDegreesPerSecond = 125;
        public static int Lat = StartLat;
        /// <summary>
        /// The sample clock is pre-incremented for every sample and never reset, so timestamps keep
        /// rising across tests.
        /// </summary>
        private static long time = 1000;

        public static bool Drive(int seconds)
        {
            return Move(seconds, MicroDegreesPerSecond);
        }

        public static bool Creep(int seconds)
        {
            // 125 / 5 = 25 millionths a second, sent as 25 * 40000 = 1000000, i.e. 10 km/h.
            return Move(seconds, MicroDegreesPerSecond / 5);
        }

        public static bool Stop(int seconds)
        {
            return Move(seconds, 0);
        }

        private static bool Move(int seconds, int step)
        {
            // Becomes true if any sample in the run reports parking; the non-short-circuit |=
            // still sends every later sample to the algorithm after a true one.
            bool parked = false;
            for (int i = 0; i < seconds; i++)
            {
                Lat += step;
                // 125 millionths of a degree a second is 50 km/h, sent as km/h * 100000.
                parked |= ParkingAlgorithm.getInstance().isParking(Lat, Long, ++time, step * 40000, 1);
            }
            return parked;
        }
    }

    [TestFixture]
    public class ParkingAlgorithmTests
    {
        [SetUp]
        public void Reset()
        {
            // The algorithm is one shared instance, so each test reinitialises it and puts Track
            // back at StartLat.
            ParkingAlgorithm.getInstance().DebugInit();
            Track.Lat = Track.StartLat;
        }

        [Test]
        public void LongStopThenDrivingFindsTheParkingSpot()
        {
            Assert.IsFalse(Track.Drive(30));
            // 30 samples of 125 leave the car at 32003750, the spot the algorithm must report
            // later.
            int parkedLat = Track.Lat;
            Assert.IsFalse(Track.Stop(800));
            Assert.AreEqual(ParkingAlgorithm.WLK, ParkingAlgorithm.getInstance().StateExport);
            // Parking is reported only when driving resumes after the long stop, not during the
            // stop.
            Assert.IsTrue(Track.Drive(10));
            Assert.AreEqual(ParkingAlgorithm.DRV, ParkingAlgorithm.getInstance().StateExport);
            Assert.AreEqual(parkedLat, ParkingAlgorithm.getInstance().getCurrLat());
            Assert.AreEqual(Track.Long, ParkingAlgorithm.getInstance().getCurrLong());
        }

        [Test]
        public void ParkingAcrossTheEndOfTheDayBufferIsFound()
        {
            // The samples wrap to slot 0 while the car creeps to its spot.
            typeof(ParkingAlgorithm).GetField("currentPoint", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, 86400 - 60);
            // currentPoint was set to 86400 - 60, leaving 60 slots; 30 driving plus 36 creeping
            // samples make 66, so the crossing falls inside the creep.
            Track.Drive(30);
            Track.Creep(36);
            int parkedLat = Track.Lat;
            Assert.IsFalse(Track.Stop(700));
            Assert.IsTrue(Track.Drive(10));
            // Creeping moves 25 millionths a second, so the tolerance of 100 accepts a spot up to
            // four creep samples away.
            Assert.AreEqual(parkedLat, ParkingAlgorithm.getInstance().getCurrLat(), 100);
        }

        [Test]
        public void StopShorterThanTenMinutesIsNoParking()
        {
            Track.Drive(30);
            // A 500-second stop yields no parking while the 700- and 800-second stops in the other
            // tests do.
            Track.Stop(500);
            Assert.IsFalse(Track.Drive(10));
        }
    }

    [TestFixture]
    public class ParkingServiceTests
    {
        [Test]
        public void ParkingListAroundTheMapFillsParkingDB()
        {
            // The server lives for the whole run, so these entries stay for later tests; only the
            // first lies near the 31.5, 34.5 position used below.
            TestEnvironment.Server.Parkings.Add(new int[] { 31500000, 34500000 });
            TestEnvironment.Server.ParkingTimes.Add(DateTime.Now.AddHours(-3));
            TestEnvironment.Server.Parkings.Add(new int[] { 40000000, 34500000 });
            TestEnvironment.Server.ParkingTimes.Add(DateTime.Now);

            LocationUtil.getInstance("tester", "FMC005").updateLocation(31.5, 34.5, 240, 320, 15);

            Assert.AreEqual(1, ParkingDB.Instance.getParkingNumber());
            ParkingDB.ParkingStruct parking = ParkingDB.Instance.GetParking(0);
            Assert.AreEqual(31.5, parking.ParkLat);
            Assert.AreEqual(34.5, parking.ParkLong);
            // The first entry was stamped three hours ago, and its timeout reads 3.
            Assert.AreEqual(3, parking.ParkTimeout);
        }

        [Test]
        public void LinesThatDoNotParseAreSkipped()
        {
            // Only the first line carries three numbers; "error" and the two-field "1,2" are
            // dropped.
            ParkingDB.Instance.SetParkings("31500000,34500000,2\nerror\n1,2\n");
            Assert.AreEqual(1, ParkingDB.Instance.getParkingNumber());
        }

        [Test]
        public void ReportsReachTheParkingService()
        {
            // The server's list grows across tests, so the new report is found at the count taken
            // before it.
            int parkings = TestEnvironment.Server.Parkings.Count;
            ParkingReporterTask parking = new ParkingReporterTask(31600000, 34600000, "tester", "FMC005");
            parking.run();
            Assert.AreEqual("OK", parking.getResult());
            Assert.AreEqual(new int[] { 31600000, 34600000 }, TestEnvironment.Server.Parkings[parkings]);

            FindMyCarReporterTask search = new FindMyCarReporterTask(31700000, 34700000, "tester", "FMC005", "5.2");
            search.run();
            Assert.AreEqual("OK", search.getResult());
            // Find-my-car reports arrive as "lat,long" strings of the raw integers.
            CollectionAssert.Contains(TestEnvironment.Server.FindMyCarReports, "31700000,34700000");
        }

        [Test]
        public void LatestVersionTellsAnOlderVersion()
        {
            LatestVersionExtractorTask current = new LatestVersionExtractorTask("FMC005");
            current.run();
            Assert.AreEqual("0", current.getResult());
            LatestVersionExtractorTask older = new LatestVersionExtractorTask("FMC004");
            older.run();
            Assert.AreEqual("1", older.getResult());
        }

        [Test]
        public void ServerAccessIsLoggedToTheStorageCard()
        {
            new ParkingExtractorTask(0, 1, 0, 1, "tester", "FMC005").run();
            // The path is rebuilt from LogUtil's private static fileName under the Storage
            // Card/Mellefen/Trace folder that TestEnvironment creates.
            string log = Path.Combine("Storage Card", Path.Combine("Mellefen", Path.Combine("Trace",
                (string)typeof(LogUtil).GetField("fileName", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null))));
            string[] lines = File.ReadAllLines(log);
            StringAssert.StartsWith("UI Action,", lines[0]);
            // ServerTime sits in the third of eight comma-separated fields; the character class
            // also admits exponent forms such as 1.5E-05.
            StringAssert.IsMatch("^,,\"ServerTime [0-9.E-]+\",,,,,$", lines[lines.Length - 1]);
        }
    }

    [TestFixture]
    public class MapUrlTests
    {
        [Test]
        public void FindMyCarMapMarksTheCarAndTheFix()
        {
            string withFix = LocationUtil.getURLFor(true, "hybrid", "Hebrew", 32100000, 34800000, 32000000, 34700000, "FMC005", "tester", 240, 320);
            // The second coordinate pair, 32000000 and 34700000, prints as 32 and 34.7 and becomes
            // both the center and the red marker.
            StringAssert.Contains("center=32,34.7&", withFix);
            StringAssert.Contains("&markers=32,34.7,redp|32.1,34.8,bluep&size=240x320&zoom=15&hl=iw", withFix);
            // With false, the blue marker for the first pair is left out; Hebrew maps to iw and
            // English to en.
            string withoutFix = LocationUtil.getURLFor(false, "hybrid", "English", 32100000, 34800000, 32000000, 34700000, "FMC005", "tester", 240, 320);
            StringAssert.Contains("&markers=32,34.7,redp&size=240x320&zoom=15&hl=en", withoutFix);
        }

        [Test]
        public void PixelOffsetsTurnBackIntoCoordinates()
        {
            double[] ll = Map2pixel.getInstance().XYToLL(0, 0, 34.7818, 32.0853, 15);
            // Zero offsets return the two passed values negated, in the order they were passed.
            Assert.AreEqual(-34.7818, ll[0], 0.0001);
            Assert.AreEqual(-32.0853, ll[1], 0.0001);
        }

        [Test]
        public void NextMapTypeWrapsAround()
        {
            Assert.AreEqual("satellite", PreferencesData.getInstance().getNextMapType("roadmap"));
            Assert.AreEqual("roadmap", PreferencesData.getInstance().getNextMapType("hybrid"));
            Assert.AreEqual("roadmap", PreferencesData.getInstance().getNextMapType("terrain"));
        }
    }

    [TestFixture]
    public class LibraryTests
    {
        [Test]
        public void PointsFilterWeighsTheLastValues()
        {
            PointsFilter filter = new PointsFilter(new double[] { 0.5, 0.5 });
            // Each result is 0.5 times the new value plus 0.5 times the previous one, with zero
            // before the first: 0.5*2 = 1, then 0.5*4 + 0.5*2 = 3, then 0.5*6 + 0.5*4 = 5.
            Assert.AreEqual(1, filter.Calculate(2));
            Assert.AreEqual(3, filter.Calculate(4));
            Assert.AreEqual(5, filter.Calculate(6));
            Assert.AreEqual(7, new PointsFilter(null).Calculate(7));
        }

        private class SquareLayer : Layer
        {
            public Point At;

            public override void Draw(Bitmap pBitmap, Rectangle pArea, int pZoom)
            {
                using (Graphics g = Graphics.FromImage(pBitmap))
                {
                    // Draws a 10x10 square centred on At, shifted into the area's frame and
                    // divided by zoom; at zoom 1, At (60, 50) in an area starting at (25, 20)
                    // lands at (35, 30).
                    g.FillRectangle(Brushes.Blue, (At.X - pArea.X) / pZoom - 5, (At.Y - pArea.Y) / pZoom - 5, 10, 10);
                }
            }
        }

        /// <summary>
        /// Writes a one-color 100x80 PNG as "tile" + name + ".png" in the current directory and
        /// returns the prefix, so ImageLoader finds tiles by the name between prefix and suffix.
        /// </summary>
        private static string SaveTile(string name, Color color)
        {
            string prefix = Path.Combine(Environment.CurrentDirectory, "tile");
            using (Bitmap tile = new Bitmap(100, 80))
            {
                using (Graphics g = Graphics.FromImage(tile)) g.Clear(color);
                tile.Save(prefix + name + ".png", ImageFormat.Png);
            }
            return prefix;
        }

        private static ImageLoader Loader(Point center)
        {
            ImageLoader loader = new ImageLoader();
            // Tile 0000 is red and its right-hand neighbour 0100 lime; tiles are 100x80 and the
            // screen is half that each way.
            loader.FilePathPrefix = SaveTile("0000", Color.Red);
            SaveTile("0100", Color.Lime);
            loader.FilePathSuffix = ".png";
            loader.SingleImageSize = new Size(100, 80);
            loader.ScreenSize = new Size(50, 40);
            loader.Zoom = 1;
            loader.Center = center;
            return loader;
        }

        [Test]
        public void ImageLoaderDrawsTileAndLayers()
        {
            ImageLoader loader = Loader(new Point(50, 40));
            SquareLayer layer = new SquareLayer();
            layer.At = new Point(60, 50);
            loader.Layers.Add(layer);
            loader.ReloadBitmaps();
            Bitmap screen = loader.getDstBitmap();
            // With center (50, 40) the 50x40 screen spans x 25-75 and y 20-60, all inside tile
            // 0000, so pixel (2, 2) is red.
            Assert.AreEqual(Color.Red.ToArgb(), screen.GetPixel(2, 2).ToArgb());
            Assert.AreEqual(Color.Blue.ToArgb(), screen.GetPixel(35, 30).ToArgb());
        }

        [Test]
        public void ImageLoaderLoadsATileThatWasMissingBefore()
        {
            ImageLoader loader = Loader(new Point(50, 40));
            loader.ReloadBitmaps();
            // File.Delete does not throw on a missing file, so tile 0001 is absent whatever
            // earlier runs left; the first reload needed only tile 0000.
            File.Delete(loader.FilePathPrefix + "0001.png");
            // At center (50, 100) the screen spans y 80-120, reaching into tile 0001 below 0000,
            // so the missing file raises FileNotFoundException.
            loader.Center = new Point(50, 100);
            Assert.Throws<FileNotFoundException>(loader.ReloadBitmaps);
            SaveTile("0001", Color.Lime);
            loader.ReloadBitmaps();
            // Pixel (25, 35) maps to y = 115, inside the now-present lime tile 0001.
            Assert.AreEqual(Color.Lime.ToArgb(), loader.getDstBitmap().GetPixel(25, 35).ToArgb());
        }

        [Test]
        public void ImageLoaderJoinsNeighbouringTiles()
        {
            // Center (100, 40) sits on the tile boundary: the screen spans x 75-125, so pixel 5 (x
            // 80) falls in red 0000 and pixel 45 (x 120) in lime 0100.
            ImageLoader loader = Loader(new Point(100, 40));
            loader.ReloadBitmaps();
            Bitmap screen = loader.getDstBitmap();
            Assert.AreEqual(Color.Red.ToArgb(), screen.GetPixel(5, 20).ToArgb());
            Assert.AreEqual(Color.Lime.ToArgb(), screen.GetPixel(45, 20).ToArgb());
        }
    }
}
