/*
 * Saves and loads an ISerializable object to a single binary file named by FileName. It also
 * builds the paths of the prefs, data, cache and catalog folders beside the running assembly. Save
 * writes Constants.CurrentVersion first and then lets the object write itself. Load reads that
 * version back as a string and passes it to Deserialize, so the object gets the version the file
 * was written with. When a file fails to open, serialize or deserialize, the failure is logged as
 * a warning and returned as false instead of thrown.
 */
using System;
using System.IO;
using RalleNix.Interfaces;
using RalleNix.util.logging;

namespace RalleNix.Miscellaneous
{
    public class CacheFileTool
    {
        /// <summary>
        /// These hold the stream of the current Save or Load call and are closed when that call
        /// ends. One call on an instance should therefore finish before the next one starts.
        /// </summary>
        protected BinaryWriter Writer;
        protected BinaryReader Reader;

        /// <summary>
        /// Full path of the file, usually built by one of the Calc helpers below.
        /// </summary>
        public string FileName = string.Empty;

        public CacheFileTool(string fileName)
        {
            FileName = fileName;
        }

        #region Save and Load

        public bool Save(ISerializable obj)
        {
            // OpenWriter logs the error and returns null when it fails, and Save then returns
            // false.
            Writer = OpenWriter();
            if (Writer == null)
            {
                return false;
            }

            bool success = false;
            try
            {
                Writer.Write(Constants.CurrentVersion);
                // The result is the object's own Serialize result; an exception turns it into
                // false.
                success = obj.Serialize(Writer);
            }
            catch (Exception ex)
            {
                Logger.global.log(Level.WARNING, "CacheFileTool.Save, {0}", ex.Message);
                success = false;
            }
            // close the file
            try
            {
                // Flush and close run in their own try block, so a failure here is logged but does
                // not change the result.
                Writer.Flush();
                Writer.Close();
            }
            catch (Exception ex)
            {
                Logger.global.log(Level.WARNING, "CacheFileTool.Save, {0}", ex.Message);
            }

            return success;
        }

        public bool Load(ISerializable obj)
        {
            Reader = OpenReader();
            if (Reader == null)
            {
                return false;
            }

            bool success;
            try
            {
                // The version is read first, matching the order that Save writes in.
                string version = Reader.ReadString();
                success = obj.Deserialize(Reader, version);
            }
            catch (Exception ex)
            {
                Logger.global.log(Level.WARNING, "CacheFileTool.Load, {0}", ex.Message);
                success = false;
            }
            // close the file
            Reader.Close();

            return success;
        }

        #endregion

        #region File Handling

        protected BinaryReader OpenReader()
        {
            BinaryReader rdr = null;
            try
            {
                // A missing or locked file throws here. The error is logged and null is returned,
                // so Load returns false.
                rdr = new BinaryReader(File.OpenRead(FileName));
            }
            catch
            {
                Logger.global.log(Level.WARNING, "File.OpenRead({0}) excpetion", FileName);
            }
            return rdr;
        }

        protected BinaryWriter OpenWriter()
        {
            BinaryWriter writer = null;
            try
            {
                // FileMode.Create replaces any existing contents, and FileShare.Read lets other
                // readers open the file while it is being written.
                writer = new BinaryWriter(File.Open(FileName, FileMode.Create, FileAccess.Write, FileShare.Read));
            }
            catch
            {
                Logger.global.log(Level.WARNING, "File.Open({0}) excpetion", FileName);
            }
            return writer;
        }

        #endregion

        #region Files and Folders

        /// <summary>
        /// Builds &lt;assembly folder&gt;\prefs\&lt;channelName&gt;.prefs and creates the prefs
        /// folder when it is absent. For example, "news" gives ...\prefs\news.prefs.
        /// </summary>
        public static string CalcPreferencesFileName(string channelName)
        {
            string filename = string.Empty;
            filename = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().ManifestModule.FullyQualifiedName);
            // A backslash is appended only when missing, so a folder path that already ends in one
            // is not doubled.
            if (!filename.EndsWith("\\"))
            {
                filename += "\\";
            }
            filename += "prefs\\";
            if (!Directory.Exists(filename))
            {
                Directory.CreateDirectory(filename);
            }

            filename += channelName + ".prefs";
            return filename;
        }

        /// <summary>
        /// Returns the same folder that CalcPreferencesFileName uses, but does not create it.
        /// </summary>
        public static string GetPreferencesFolder()
        {
            string filename = string.Empty;
            filename = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().ManifestModule.FullyQualifiedName);
            if (!filename.EndsWith("\\"))
            {
                filename += "\\";
            }
            filename += "prefs\\";
            return filename;
        }

        /// <summary>
        /// Same pattern as the prefs path, giving &lt;assembly
        /// folder&gt;\data\&lt;fileName&gt;.data and creating the data folder when needed.
        /// </summary>
        public static string CalcDataFileName(string fileName)
        {
            string filename = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().ManifestModule.FullyQualifiedName);
            if (!filename.EndsWith("\\"))
            {
                filename += "\\";
            }
            filename += "data\\";
            if (!Directory.Exists(filename))
            {
                Directory.CreateDirectory(filename);
            }

            filename += fileName + ".data";
            return filename;
        }

        public static string CalcCacheFileName(string channelName)
        {
            // The one-argument form passes true.
            return CalcCacheFileName(channelName, true);
        }

        public static string CalcCacheFileName(string channelName, bool DeviceCache)
        {
            // Builds <assembly folder>\cache\<channelName>.data and creates the cache folder when
            // it is absent.
            string filename = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().ManifestModule.FullyQualifiedName);
            if (!filename.EndsWith("\\"))
            {
                filename += "\\";
            }
            filename += "cache\\";
            if (!Directory.Exists(filename))
            {
                Directory.CreateDirectory(filename);
            }

            filename += channelName + ".data";
            return filename;
        }

        public static string GetCacheFileFolder()
        {
            // Same folder as CalcCacheFileName, without creating it.
            string filename = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().ManifestModule.FullyQualifiedName);
            if (!filename.EndsWith("\\"))
            {
                filename += "\\";
            }
            filename += "cache\\";
            return filename;
        }

        public static string CalcCatalogFileName(string channelName)
        {
            // Builds <assembly folder>\catalog\<channelName>.data and creates the catalog folder
            // when needed.
            string filename = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().ManifestModule.FullyQualifiedName);
            if (!filename.EndsWith("\\"))
            {
                filename += "\\";
            }
            filename += "catalog\\";
            if (!Directory.Exists(filename))
            {
                Directory.CreateDirectory(filename);
            }

            filename += channelName + ".data";
            return filename;
        }

        public static string GetCatalogFolder()
        {
            // Same folder as CalcCatalogFileName, without creating it.
            string filename = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().ManifestModule.FullyQualifiedName);
            if (!filename.EndsWith("\\"))
            {
                filename += "\\";
            }
            filename += "catalog\\";
            return filename;
        }

        #endregion
    }
}
