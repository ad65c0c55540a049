using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;

namespace GalleDor.Tests
{
    /// <summary>
    /// The home screen driven as on the device: the GPS and battery stand-ins read their input
    /// files, and the form's own timer and button handlers run.
    /// </summary>
    [TestFixture]
    public class HomeFormTests
    {
        /// <summary>
        /// Degrees. The tests turn them into millionths of a degree with (int)(value * 1000000),
        /// which truncates. They build both the expected and the compared value with that same
        /// expression, so the two match.
        /// </summary>
        private const double CarLat = 32.0853, CarLong = 34.7818;
        private HomeForm home;

        [SetUp]
        public void CreateHome()
        {
            // With both files gone, each test starts with a GPS that finds no file and so has no
            // fix, and with a battery read as not charging and full. File.Delete does not throw
            // for a file that is already missing.
            File.Delete("gps.txt");
            File.Delete("battery.txt");
            home = new HomeForm();
        }

        [TearDown]
        public void CloseHome()
        {
            // The form is disposed first, and its inputs writer is closed after, so the next
            // test's HomeForm can open that file again.
            home.Dispose();
            // The app keeps its inputs file open until the process ends.
            StreamWriter inputs = (StreamWriter)Private.Get(home, "SwInputs");
            if (inputs != null) inputs.Close();
        }

        private static void Feed(string gpsLine, string batteryLine)
        {
            File.WriteAllText("gps.txt", gpsLine + "\n");
            File.WriteAllText("battery.txt", batteryLine + "\n");
        }

        /// <summary>
        /// Waits for the GPS stand-in's next read, which sets the form's position.
        /// </summary>
        private void WaitForPosition(bool fix, double latitude, double speed = 30)
        {
            for (int i = 0; i < 50; i++)
            {
                GpsPosition position = (GpsPosition)Private.Get(home, "position");
                // With a fix, the latitude and the speed must equal the values just fed. A
                // position left over from the previous file contents is then not taken for the new
                // one. Without a fix, only the validity flag is checked.
                if (position != null && position.LatitudeValid == fix && (!fix || (position.Latitude == latitude && position.Speed == speed))) return;
                Thread.Sleep(100);
            }
            Assert.Fail("the GPS stand-in gave no position");
        }

        private string Caption(string name)
        {
            return (string)Private.Get(home, name);
        }

        private static string TodayFile()
        {
            // Each line the tests expect has two numbers, a number of digits and a caption, for
            // example "3 2 <digits> " with a blank caption.
            return File.ReadAllText(Path.Combine(TestEnvironment.AppDir, "Park2today.txt"));
        }

        /// <summary>
        /// Drives at 30 knots while charging until the first run ends, then unplugs at the given
        /// place and lets the random delay pass.
        /// </summary>
        private void DriveAndPark(double latitude, double longitude)
        {
            // Moving at 30 knots with 6 satellites while on the charger, at 80 percent.
            Feed(latitude + "," + longitude + ",30,6", "1 80");
            Private.Click(home, "TodayWriterTimer_Tick");
            WaitForPosition(true, latitude);
            // 45 updates are enough to count as driving. UnplugBeforeEnoughDrivingSavesNoParking
            // shows that 44 are not.
            for (int i = 0; i < 45; i++) Private.Click(home, "UpdateData");
            // Same place, but stopped and unplugged.
            Feed(latitude + "," + longitude + ",0,6", "0 80");
            // Waiting for speed 0 makes the following UpdateData see the stop, not the last moving
            // position.
            WaitForPosition(true, latitude, 0);
            Private.Click(home, "UpdateData");
            Private.Click(home, "RandomTimer_Tick");
            // This final tick refreshes the captions and Park2today.txt that the tests then read.
            Private.Click(home, "TodayWriterTimer_Tick");
        }

        [Test]
        public void StartWritesMarkerAndTodayFile()
        {
            Assert.IsTrue(File.Exists(Path.Combine(TestEnvironment.AppDir, "AppRunning")));
            // Before the first tick the file holds the starting "Loading..." line. After one tick
            // it holds codes 3 2 and a blank caption.
            StringAssert.IsMatch("^3 11 [0-9]+ Loading...$", TodayFile());
            Private.Click(home, "TodayWriterTimer_Tick");
            StringAssert.IsMatch("^3 2 [0-9]+  $", TodayFile());
        }

        [Test]
        public void MarkerThatCannotBeWrittenStillClosesAsNotRunning()
        {
            // The SetUp form is disposed first. The marker path is then turned into a directory,
            // so the new form cannot write a file there.
            CloseHome();
            string marker = Path.Combine(TestEnvironment.AppDir, "AppRunning");
            File.Delete(marker);
            Directory.CreateDirectory(marker);
            try
            {
                home = new HomeForm();
                Private.Click(home, "CloseBtnTimer_Tick");
                StringAssert.IsMatch("^4 12 [0-9]+ Not running$", TodayFile());
            }
            finally
            {
                // Removing the directory even when an assert fails lets later forms write the
                // marker again.
                Directory.Delete(marker);
            }
        }

        [Test]
        public void MaximizedHomeScreenHoldsItsButtonsAndCaptions()
        {
            home.Show();
            // The shell maximizes the form to a 240x320 screen less its top bar; a tap on the
            // middle of each button and indicator reaches it.
            home.Bounds = new System.Drawing.Rectangle(0, 0, 240, 294);
            foreach (string name in new string[] { "mPreferencesLocation", "mMinimizeLocation", "mMapLocation", "mMyLocAvailRect" })
            {
                System.Drawing.Rectangle place = (System.Drawing.Rectangle)Private.Get(home, name);
                // The middle of each named rectangle must lie inside the client area, so a tap
                // there reaches that control.
                Assert.IsTrue(home.ClientRectangle.Contains(place.X + place.Width / 2, place.Y + place.Height / 2), name);
            }
        }

        [Test]
        public void UnplugAfterDrivingParksAndReportsTheCar()
        {
            Private.Click(home, "TodayWriterTimer_Tick");
            Assert.AreEqual("   Not available", Caption("mCarPositionCaption"));
            // The server list keeps parkings from earlier tests, so the new report is looked up at
            // this index.
            int reports = TestEnvironment.Server.Parkings.Count;

            DriveAndPark(CarLat, CarLong);

            Assert.AreEqual("Parked 00:00 ago", Caption("mCarPositionCaption"));
            StringAssert.IsMatch("^1 13 [0-9]+ Parked 00:00$", TodayFile());
            int[] reported = TestEnvironment.Server.Parkings[reports];
            // The stub server stores the lat and long query values as parsed ints, so this shows
            // that the form sent the position in truncated millionths.
            Assert.AreEqual(new int[] { (int)(CarLat * 1000000), (int)(CarLong * 1000000) }, reported);
            Assert.IsTrue(StatusManager.getInstance().GetParkingServerStatus());
        }

        [Test]
        public void UnplugBeforeEnoughDrivingSavesNoParking()
        {
            Feed(CarLat + "," + CarLong + ",30,6", "1 80");
            Private.Click(home, "TodayWriterTimer_Tick");
            WaitForPosition(true, CarLat);
            // One UpdateData fewer than DriveAndPark does.
            for (int i = 0; i < 44; i++) Private.Click(home, "UpdateData");
            // Only the battery changes. gps.txt still says 30 knots and the same place, so there
            // is no new position to wait for.
            File.WriteAllText("battery.txt", "0 80");
            Private.Click(home, "UpdateData");
            Private.Click(home, "RandomTimer_Tick");
            Private.Click(home, "TodayWriterTimer_Tick");
            Assert.AreEqual("   Not available", Caption("mCarPositionCaption"));
        }

        [Test]
        public void DrivingAwayDropsTheParking()
        {
            DriveAndPark(CarLat, CarLong);
            // Driving again while charging, with the same 45 updates as before, ends the parking.
            Feed(CarLat + "," + CarLong + ",30,6", "1 80");
            WaitForPosition(true, CarLat);
            for (int i = 0; i < 45; i++) Private.Click(home, "UpdateData");
            Private.Click(home, "TodayWriterTimer_Tick");
            Assert.AreEqual("   Not available", Caption("mCarPositionCaption"));
        }

        [Test]
        public void GpsCaptionFollowsTheGpsState()
        {
            Private.Click(home, "TodayWriterTimer_Tick");
            Assert.AreEqual("My Location: Not available", Caption("mMyPositionCaption"));
            Assert.AreEqual(StatusManager.eGpsStates.GPS_OFF, StatusManager.getInstance().GetGpsStatus());

            File.WriteAllText("battery.txt", "1 80");
            Private.Click(home, "TodayWriterTimer_Tick");
            // Without a fix, the latitude argument is not checked, so 0 is only a placeholder.
            WaitForPosition(false, 0);
            Private.Click(home, "TodayWriterTimer_Tick");
            Assert.AreEqual("My Location: Searching...", Caption("mMyPositionCaption"));

            Feed(CarLat + "," + CarLong + ",0,6", "1 80");
            WaitForPosition(true, CarLat, 0);
            Private.Click(home, "TodayWriterTimer_Tick");
            Assert.AreEqual("My Location: Available", Caption("mMyPositionCaption"));
            Assert.AreEqual(StatusManager.eGpsStates.GPS_ACTIVE, StatusManager.getInstance().GetGpsStatus());
        }

        [Test]
        public void TwoSatellitesAreNoFix()
        {
            Feed(CarLat + "," + CarLong + ",0,2", "1 80");
            Private.Click(home, "TodayWriterTimer_Tick");
            WaitForPosition(true, CarLat, 0);
            Private.Click(home, "TodayWriterTimer_Tick");
            Assert.AreEqual("My Location: Searching...", Caption("mMyPositionCaption"));
        }

        [Test]
        public void FindMyCarReportsTheSearch()
        {
            DriveAndPark(CarLat, CarLong);
            // Noted before the search for the same reason as the parking count: the list is never
            // cleared.
            int reports = TestEnvironment.Server.FindMyCarReports.Count;
            Private.Click(home, "FindParkingBtnTimer_Tick");
            // The stub server stores the lat and long query strings joined by a comma, as they
            // were sent.
            Assert.AreEqual((int)(CarLat * 1000000) + "," + (int)(CarLong * 1000000), TestEnvironment.Server.FindMyCarReports[reports]);
        }

        [Test]
        public void VersionIsCheckedAfterFourteenDays()
        {
            DriveAndPark(CarLat, CarLong);
            DateTime start = (DateTime)Private.Get(home, "mLastVersionCheckTime");
            Private.Click(home, "FindParkingBtnTimer_Tick");
            // DriveAndPark leaves less than fourteen days since the last check, so the tick leaves
            // the time alone.
            Assert.AreEqual(start, Private.Get(home, "mLastVersionCheckTime"));

            // Fifteen days back is past the fourteen-day limit, so the next tick checks the
            // version and stores the current time.
            Private.Set(home, "mLastVersionCheckTime", DateTime.Now.AddDays(-15));
            Private.Click(home, "FindParkingBtnTimer_Tick");
            Assert.Less((DateTime.Now - (DateTime)Private.Get(home, "mLastVersionCheckTime")).TotalMinutes, 1);
        }

        [Test]
        public void SettingsScreenKeepsTheChoice()
        {
            // The tick creates the settings screen and keeps it in preferencesForm, which this
            // test then reads.
            Private.Click(home, "PreferencesBtnTimer_Tick");
            PreferencesForm settings = (PreferencesForm)Private.Get(home, "preferencesForm");
            ((ComboBox)Private.Get(settings, "LanguageComboBox")).SelectedItem = "English";
            ((ComboBox)Private.Get(settings, "MapTypeComboBox")).SelectedItem = "roadmap";
            // The Done handler copies both selections into PreferencesData and closes the screen.
            Private.Click(settings, "DoneButton_Click");
            Assert.AreEqual("English", PreferencesData.getInstance().MapLanguage);
            Assert.AreEqual("roadmap", PreferencesData.getInstance().MapType);
        }

        [Test]
        public void TrayIconRestoresAndCloseMarksNotRunning()
        {
            Private.Click(home, "MinimizeBtnTimer_Tick");
            // The click reaches the handler that the form attached to the tray icon, and that
            // handler shows the form again.
            Private.Click(home, "notifyicon_Click");
            Assert.IsTrue(home.Visible);
            Private.Click(home, "CloseBtnTimer_Tick");
            // A normal close writes the same "4 12 ... Not running" line as the test where the
            // marker cannot be written.
            StringAssert.IsMatch("^4 12 [0-9]+ Not running$", TodayFile());
        }

        [Test]
        public void DebugButtonsWriteTheInputsFile()
        {
            // A control reports Visible as false while its form is hidden, so the form is shown
            // before the buttons' Visible flags are checked.
            home.Show();
            Button debug = (Button)Private.Get(home, "DebugBtn");
            Assert.IsTrue(debug.Visible);
            Private.Click(home, "DebugBtn_Click");
            Assert.IsTrue(((Button)Private.Get(home, "PkdBtn")).Visible);
            Private.Click(home, "PkdBtn_Click");
            Private.Click(home, "OutBtn_Click");
            Private.Click(home, "MarkButton_Click");
            Private.Click(home, "RecButton_Click");
            Assert.AreEqual("Stop", ((Button)Private.Get(home, "RecButton")).Text);
            string inputs = File.ReadAllText((string)Private.Get(home, "SwInputsFileName"));
            // WriteLine on Windows ends lines with \r\n. Removing the \r lets one \n-separated
            // string match the three button lines.
            StringAssert.Contains("Pkd GGA:0 RMC:0\nOut GGA:0 RMC:0\nMark GGA:0 RMC:0\n", inputs.Replace("\r", ""));
        }

        [Test]
        public void MapScreenShowsTheParkingsAroundTheCar()
        {
            // The parking is added straight to the stub server's lists at the car's position, so
            // it lies at the centre of the map.
            TestEnvironment.Server.Parkings.Add(new int[] { (int)(CarLat * 1000000), (int)(CarLong * 1000000) });
            TestEnvironment.Server.ParkingTimes.Add(DateTime.Now);
            // The current position is set to the car's place, which is where the map's red marker
            // goes.
            CoordinatesDB.getInstance().SetCoordinates((int)(CarLat * 1000000), (int)(CarLong * 1000000));

            Private.Click(home, "MapButton_Click");
            MapForm map = (MapForm)Private.Get(home, "mapForm");
            Private.Call(map, "readCoordinates");

            Assert.IsTrue((bool)Private.Get(map, "mMapDataAvailable"));
            Assert.Greater(ParkingDB.Instance.getParkingNumber(), 0);
            System.Drawing.Bitmap shown = (System.Drawing.Bitmap)Private.Get(map, "mBmpCurrentMap");
            // getURLFor centres the map on the car and marks it with redp. The stub server draws
            // that marker as a red 8-pixel dot in the middle, so the middle pixel is red.
            Assert.AreEqual(System.Drawing.Color.Red.ToArgb(), shown.GetPixel(shown.Width / 2, shown.Height / 2).ToArgb());

            double latitude = (double)Private.Get(map, "mPresentedLatitude");
            Private.Call(map, "moveUp");
            double viewed = (double)Private.Get(map, "mPresentedLatitude");
            // Moving up raises the presented latitude.
            Assert.Greater(viewed, latitude);
            int zoom = (int)Private.Get(map, "mZoomLevel");
            Private.Call(map, "zoomIn");
            Assert.AreEqual(zoom + 1, Private.Get(map, "mZoomLevel"));

            Private.Call(map, "closeForm");
            Assert.IsNull(Private.Get(home, "mapForm"));
            // Closing the map stores the last presented latitude in CoordinatesDB, truncated to
            // millionths.
            Assert.AreEqual((int)(viewed * 1000000), CoordinatesDB.getInstance().GetLastViewedCoordinates().CurLat);
        }

        [Test]
        public void ServerDownLeavesTheLastMapAndMarksTheServersOff()
        {
            CoordinatesDB.getInstance().SetCoordinates((int)(CarLat * 1000000), (int)(CarLong * 1000000));
            Private.Click(home, "MapButton_Click");
            MapForm map = (MapForm)Private.Get(home, "mapForm");
            Private.Call(map, "readCoordinates");
            int zoom = (int)Private.Get(map, "mZoomLevel");
            // Stopping closes the listener: the server's loop returns, and the map and parking
            // requests that follow get no answer.
            TestEnvironment.Server.Stop();
            try
            {
                Private.Call(map, "zoomIn");
                // A failed fetch leaves the zoom level as it was.
                Assert.AreEqual(zoom, Private.Get(map, "mZoomLevel"));
                Assert.IsFalse((bool)Private.Get(map, "mMapDataAvailable"));
                Assert.IsFalse(StatusManager.getInstance().GetMapServerStatus());
                Assert.IsFalse(StatusManager.getInstance().GetParkingServerStatus());
            }
            finally
            {
                // The server is restarted in finally, so later tests have one even when an assert
                // fails.
                TestEnvironment.StartServer();
            }
        }

        [Test]
        public void ParseGivesTheAlgorithmState()
        {
            ParkingAlgorithm.getInstance().DebugInit();
            Track.Drive(30);
            Track.Stop(450);
            int state;
            home.parse("$GPRMC,120000,A", out state);
            Assert.AreEqual(ParkingAlgorithm.WLK, state);
        }
    }
}
