/*
 * Collects timestamped messages in a static list, optionally showing each one in a message box. It
 * writes them to profiler.txt as milliseconds since the first entry plus seconds since the
 * previous entry.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Text;
using RalleNix.Data;

namespace RalleNix.Debug {
    public class Profiler {
        public static bool DisplayMessages = false;
        private static List<ProfilerItem> log = new List<ProfilerItem>();

        public static void AddItem (String description) {
            if (DisplayMessages)
                MessageBox.Show (description);
            log.Add (new ProfilerItem (description));
        }

        /// <summary>
        /// Deletes any old file first. With an empty log, reading log[0] throws and the catch
        /// swallows it, so no file is written. Every I/O error is ignored the same way.
        /// </summary>
        public static void DumpLog() {
            try {
                String fname = Miscellaneous.Utility.MakeLocalFilename ("profiler.txt");
                if (File.Exists (fname)) File.Delete (fname);
                int baseTime = log[0].time;
                int lastTime = baseTime;
                TextWriter tw = File.CreateText (fname);
                foreach (ProfilerItem item in log) {
                    tw.WriteLine (item.ToString (baseTime, lastTime));
                    lastTime = item.time;
                }
                tw.Close();
            }
            catch {
            }
        }
    }

    class ProfilerItem {
        /// <summary>
        /// Environment.TickCount, in milliseconds, taken when the item is created.
        /// </summary>
        public int time = Environment.TickCount;
        public String Description = String.Empty;
        public ProfilerItem (String description) {
            Description = description;
        }
        /// <summary>
        /// For example, startTime 1000, lastTime 1500 and time 2750 give "1750 (1.25 secs) "
        /// followed by the description.
        /// </summary>
        public String ToString (int startTime, int lastTime) {
            StringBuilder sb = new StringBuilder();
            int t = time - startTime;
            float l = ((float) (time - lastTime))/1000;
            return sb.Append (t).Append (" (").Append (l).Append (" secs) ").Append (Description).ToString();
        }
    }
}
