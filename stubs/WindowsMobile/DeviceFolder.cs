// Stand-in for the device's own storage (POOM store, phone log, outbox): the folder where the
// device stand-ins keep accounts, contacts and record what the programs dialled, sent and posted.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace Microsoft.WindowsMobile
{
    /// <summary>
    /// The folder named by the environment variable WM_DEVICE_DIR, else a folder "device" next to
    /// this assembly. Files there: accounts.txt, contacts.txt (read and written), calls.txt,
    /// outbox.txt, messages.txt (appended). Each file starts with '#' lines describing its format.
    /// </summary>
    internal static class DeviceFolder
    {
        public static string Path
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("WM_DEVICE_DIR");
                if (string.IsNullOrEmpty(dir))
                {
                    dir = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "device");
                }
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        /// <summary>
        /// Data lines of a file (not the '#' lines). A missing file is created holding only the
        /// header, so a run can see the format to fill in.
        /// </summary>
        public static List<string> ReadLines(string name, string header)
        {
            string file = System.IO.Path.Combine(Path, name);
            List<string> lines = new List<string>();
            if (!File.Exists(file))
            {
                File.WriteAllText(file, header);
                return lines;
            }
            foreach (string line in File.ReadAllLines(file))
            {
                if (line.Length > 0 && !line.StartsWith("#"))
                {
                    lines.Add(line);
                }
            }
            return lines;
        }

        public static void WriteLines(string name, string header, List<string> lines)
        {
            File.WriteAllText(System.IO.Path.Combine(Path, name), header + string.Join("\n", lines.ToArray()) + "\n");
        }

        /// <summary>
        /// Appends one record; a new file gets the header first.
        /// </summary>
        public static void Append(string name, string header, params string[] fields)
        {
            string file = System.IO.Path.Combine(Path, name);
            if (!File.Exists(file))
            {
                File.WriteAllText(file, header);
            }
            string[] escaped = new string[fields.Length + 1];
            escaped[0] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            for (int i = 0; i < fields.Length; i++)
            {
                escaped[i + 1] = Escape(fields[i]);
            }
            File.AppendAllText(file, string.Join("\t", escaped) + "\n");
        }

        /// <summary>
        /// Keeps a value on one tab-separated field: backslash, tab, CR and LF become \\, \t, \r, \n.
        /// </summary>
        public static string Escape(string value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            return value.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        public static string Unescape(string value)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < value.Length; i++)
            {
                char c = value[i];
                if (c == '\\' && i + 1 < value.Length)
                {
                    char n = value[++i];
                    c = (n == 't') ? '\t' : (n == 'r') ? '\r' : (n == 'n') ? '\n' : n;
                }
                sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
