/*
 * Writes a comma-separated trace file under Storage Card\Mellefen\Trace. The first getInstance
 * call names the file from the local date and time, then creates it with a header row if that
 * directory exists. Each public log method writes one row with its text quoted in a fixed column.
 * logInPlace reopens the file for appending and closes it again for every row. All I/O errors are
 * swallowed, so logging never throws to callers. If the directory is missing, every append fails
 * silently.
 */
using System;
using System.IO;

namespace GalleDor
{
    class LogUtil
    {
        private static LogUtil instance = null;

        private static StreamWriter log;

        private static string fileName;

        /// <summary>
        /// Every row has this many fields, so logInPlace writes NUM_COLUMNS − 1 delimiters in
        /// total.
        /// </summary>
        private static int NUM_COLUMNS = 8;

        private static string DELIMITER = ",";

        public static LogUtil getInstance(){

            if (instance == null)
            {
                try
                {            
                    // The instance is assigned before any file work. Even if naming or creating
                    // the file throws, later calls skip this block and never retry the header.
                    instance = new LogUtil();
                    int hour = DateTime.Now.Hour;
                    int min = DateTime.Now.Minute;
                    int day = DateTime.Now.Day;
                    int month = DateTime.Now.Month;
                    int year = DateTime.Now.Year;

                    string dateTimeString;
                    dateTimeString = year.ToString();

                    dateTimeString += '_';

                    // Month, day, hour and minute are zero-padded to two digits. For example,
                    // month 3 becomes "03", and hour 9 with minute 5 gives "0905" after the day.
                    if (month < 10)
                        dateTimeString += "0"+month.ToString();
                    else
                        dateTimeString += month.ToString();
                    
                    dateTimeString += '_';

                    if (day < 10)
                        dateTimeString += "0"+day.ToString();
                    else
                        dateTimeString += day.ToString(); 

                    dateTimeString += '_';

                    if (hour < 10)
                        dateTimeString += "0"+hour.ToString();
                    else
                        dateTimeString += hour.ToString();

                    if (min < 10)
                        dateTimeString += "0"+min.ToString();
                    else
                        dateTimeString += min.ToString();

                    fileName = dateTimeString+"_log.csv";

                    System.String dirName = Path.Combine("Storage Card", Path.Combine("Mellefen", "Trace"));
                    if (System.IO.Directory.Exists(dirName))
                    {
                        // File.CreateText overwrites a file with the same name, so two runs in the
                        // same minute share one file, and the second run truncates the first's
                        // rows.
                        log = File.CreateText("Storage Card\\Mellefen\\Trace\\" + fileName);

                        log.WriteLine("UI Action, Map Generation Time, Server Access Time, Server Exception, Parser Action, Serial port status, Serial string length");
                        // The writer is closed right away. Each later row reopens the file through
                        // logInPlace.
                        log.Close();

                    }
               }
                catch (Exception)
                {

                }
                
            }

            return instance;
        }

        private void logDelimiters(int num)
        {
            for (int i=0; i<num; i++)
            {
                log.Write(DELIMITER);
            }
        }


        /// <summary>
        /// place is a column from 1 to NUM_COLUMNS. For place 3, the row is two commas, the quoted
        /// text and five commas, which makes 8 fields. Any exception, such as a missing directory,
        /// drops the row.
        /// </summary>
        private void logInPlace(string content, int place)
        {
            try
            {
                log = File.AppendText("Storage Card\\Mellefen\\Trace\\" + fileName);

                logDelimiters(place-1);
                log.Write("\"" + content + "\"");
                logDelimiters(NUM_COLUMNS - place);
                log.WriteLine();

                log.Close();
            }
            catch (Exception)
            {

            }
        }

        public void logUIAction(String action)
        {
            logInPlace(action, 1);
        }

        /// <summary>
        /// time is in ticks, and dividing by TimeSpan.TicksPerSecond (10,000,000) gives seconds.
        /// For example, 25,000,000 ticks is logged as "MapTime 2.5".
        /// </summary>
        public void logMapGenerationTime(double time)
        {
            logInPlace("MapTime " + (time/TimeSpan.TicksPerSecond).ToString(), 2);
        }
        /// <summary>
        /// This method shares column 2 with logMapGenerationTime, and the prefix tells the two
        /// kinds of row apart.
        /// </summary>
        public void logMapGeneration(string action)
        {
            logInPlace("MapGeneration " + action, 2);
        }

        public void logServerAccessTime(double time)
        {
            // The tick-to-seconds conversion is the same as for map time, but the row goes in
            // column 3.
            logInPlace("ServerTime " + (time/TimeSpan.TicksPerSecond).ToString(), 3);
        }
        
        /// <summary>
        /// This method shares column 3 with logServerAccessTime, with the query URL under a
        /// "ServerQuery" prefix.
        /// </summary>
        public void logServerAccessURL(String url)
        {
            logInPlace("ServerQuery " + url, 3);
        }

        public void logServerException(String exc)
        {
            logInPlace(exc, 4);
        }

        public void logParserStage(String parser)
        {
            logInPlace(parser, 5);
        }

        public void logSerialStage1(String Serial1)
        {
            logInPlace(Serial1, 6);
        }

        public void logSerialStage2(String Serial2)
        {
            logInPlace(Serial2, 7);
        }

        /// <summary>
        /// Column 8 is the last one, so logInPlace writes no trailing delimiters after this text.
        /// </summary>
        public void logReader(String ms)
        {
            logInPlace("for exception " + ms, 8);
        }
    }
}
