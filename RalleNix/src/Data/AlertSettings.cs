/*
 * Keeps the single list of alerts, stored in the cache file "alerts". The Instance property
 * creates the object and loads it. The unread properties count only alerts that are neither
 * expired nor read. Unload saves the list and drops the instance.
 */
using System;
using System.IO;
using RalleNix.util.logging;
using RalleNix.Miscellaneous;
using System.Collections.Generic;
using RalleNix.Forms;
using RalleNix.Interfaces;

namespace RalleNix.Data
{
    /// <summary>
    /// Summary description for AlertSettings.
    /// </summary>
    ///
    public class AlertSettings : ISerializable
    {
        public DateTime DateLastUpdated = DateTime.MinValue;
        protected AlertSettings() 
        {
        }
        /// <summary>
        /// Set after a load, and required by InternalSaveToCache, so an instance that was never
        /// loaded does not overwrite the file.
        /// </summary>
        private bool LoadedFromCache = false;
        private static AlertSettings _SingleInstance = null;
        public List<AlertItem> Items = new List<AlertItem>();
        public static AlertSettings Instance {
			get {
                if (_SingleInstance == null) {
                    _SingleInstance = new AlertSettings();
                    _SingleInstance.LoadFromCache();
                }
				return _SingleInstance;
			}
        }
        public static void Unload() {
            if (_SingleInstance != null) {
                _SingleInstance.InternalSaveToCache();
                _SingleInstance = null;
            }
        }
        /// <summary>
        /// Reads Instance, so asking for the count also loads the cache if needed.
        /// UnreadAlertsExist below applies the same test but stops at the first match.
        /// </summary>
        public static int UnreadItems {
            get {
                int ret = 0;
                for (int i = 0; i < Instance.Items.Count; i++) {
                    AlertItem item = Instance.Items[i];
                    if (!item.IsExpired() && !item.Read) ret++;
                }
                return ret;
            }
        }
        public static bool UnreadAlertsExist {
            get {
                for (int i = 0; i < Instance.Items.Count; i++) {
                    AlertItem item = Instance.Items[i];
                    if (!item.IsExpired() && !item.Read) return true;
                }
                return false;
            }
        }

		/// <summary>
		/// The flag is set only after CacheFileTool.Load returns.
		/// </summary>
		protected bool LoadFromCache()
		{
			bool result = true;
            if (!LoadedFromCache) {
                Logger.global.info ("AlertSettings.LoadFromCache()");
				CacheFileTool cft = new CacheFileTool (CacheFileTool.CalcCacheFileName("alerts"));
				result = cft.Load (this);
                LoadedFromCache = true;
			}
			return result;
		}

		/// <summary>
		/// Returns false when no instance exists. It does not create one.
		/// </summary>
		public static bool SaveToCache() {
	        if (_SingleInstance == null) return false;
			return _SingleInstance.InternalSaveToCache();
		}

        protected bool InternalSaveToCache()
		{
            bool result = false;
            if (LoadedFromCache) {
                Logger.global.info("AlertSettings.InternalSaveToCache()");
				CacheFileTool cft = new CacheFileTool (CacheFileTool.CalcCacheFileName("alerts"));
                result = cft.Save (this);
			}
			return result;
		}
    	#region trivial serialization

    	public bool Serialize (BinaryWriter writer) {
    		writer.Write (Items.Count);
    		for (int i = 0; i < Items.Count; i++) {
    			Items[i].Serialize (writer);
    		}
    		return true;
    	}

    	/// <summary>
    	/// Alerts that are already expired are dropped while reading, so the next save leaves them
    	/// out. On an exception it returns false, and alerts already added stay in the list.
    	/// </summary>
    	public bool Deserialize (BinaryReader reader, String version) {
    		try {
    				int count = reader.ReadInt32 ();
    				Items.Capacity = count;
    				for (int i = 0; i < count; i++) {
    					AlertItem item = new AlertItem ();
    					item.Deserialize (reader, version);
    					if (!item.IsExpired())
    						Items.Add (item);
    				}
    		}
    		catch {
    			Logger.global.warning ("AlertSettings.Deserialize exception");
    			return false;
    		}
    		return true;
    	}

    	#endregion
	}

}
