using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using RalleNix.Miscellaneous;

namespace RalleNix.Data
{
    /// <summary>
    /// Handler of BaseStrings.LocaleChanged; forms relabel themselves in it.
    /// </summary>
    public delegate void LocaleChanged();

    /// <summary>
    /// Base of the string tables (SharedStrings, Maps.Data.Strings, News.Data.Strings). A table
    /// is a plain text file of "key=text" lines, strings\[project].[language].txt next to
    /// RalleNix.dll. English (en) supplies every file or key the chosen language lacks.
    /// </summary>
    public class BaseStrings
    {
        /// <summary>
        /// Raised when the display language changes, so open forms can relabel themselves.
        /// </summary>
        public static event LocaleChanged LocaleChanged;

        /// <summary>
        /// Name of the table, the first part of its file name ("Shared", "Maps"). Set before
        /// LoadResources is called.
        /// </summary>
        protected string resourceProject = String.Empty;

        private Dictionary<string, string> resources = new Dictionary<string, string>();

        /// <summary>
        /// Loads the English table, then lays the table of the given language over it.
        /// </summary>
        protected void LoadResources(string language)
        {
            resources = new Dictionary<string, string>();
            ReadTable("en");
            if (!language.Equals("en", StringComparison.OrdinalIgnoreCase))
                ReadTable(language.ToLower());
        }

        /// <summary>
        /// Reads one table file, if present; each line is a key, '=' and the text up to the end
        /// of the line. Lines without '=' are skipped.
        /// </summary>
        private void ReadTable(string language)
        {
            string fileName = Utility.MakeLocalFilename("strings\\" + resourceProject + "." + language + ".txt");
            if (!File.Exists(fileName))
                return;

            using (StreamReader reader = new StreamReader(fileName, Encoding.UTF8))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    int pos = line.IndexOf('=');
                    if (pos > 0)
                        resources[line.Substring(0, pos)] = line.Substring(pos + 1);
                }
            }
        }

        /// <summary>
        /// The text for the key; a key found in no table gives the key itself, never null.
        /// </summary>
        public string GetString(string key)
        {
            string text;
            if (resources.TryGetValue(key, out text))
                return text;
            return key;
        }
    }
}
