/*
 * Keeps one shared list of advertising items, stores it in the binary cache file named "ads",
 * refreshes it through an AdvertisingProxyServer about once a day, and hands out ads in rotation
 * for each ad type. The Instance property creates the object and loads it. LoadFromCache either
 * starts a refresh at once or schedules UpdateNow for the stored next-run time. UpdateNow raises
 * AdsRefreshed, saves and schedules itself again. The static GetNext*Ad methods each keep their
 * own rotation index under one static lock, which also guards tracking data and ClearCache.
 * Serialize and Deserialize set the cache layout: next-run ticks, last-updated ticks, item count,
 * then each item.
 */
using System;
using System.IO;
using System.Text;
using RalleNix.util.logging;
using RalleNix.Server;
using RalleNix.Miscellaneous;
using System.Collections.Generic;
using RalleNix.Interfaces;

namespace RalleNix.Data {
	/// <summary>
	/// Signature of the AdsRefreshed event, which is raised after an update whose response was
	/// processed successfully.
	/// </summary>
	public delegate void AdsRefreshed(object sender);

	public class AdvertisingCache : ISerializable {
        /// <summary>
        /// Created and loaded on the first read of Instance. Unload sets it back to null.
        /// </summary>
        private static AdvertisingCache _SingleInstance = null;
        /// <summary>
        /// Static, and set before the file is read, so the load runs at most once even if reading
        /// fails. InternalSaveToCache writes nothing until this is true.
        /// </summary>
        static bool LoadedFromCache = false;
        private Logger logger = LogManager.getLogManager().getLogger ("Ads");
        private List<AdvertisingItem> Items = new List<AdvertisingItem>();
        /// <summary>
        /// The single lock used by the rotation state, the tracking methods, FindAd, AddItem and
        /// ClearCache.
        /// </summary>
        private static object csItems = new object();

        public static AdvertisingCache Instance {
		    get {
			    if (_SingleInstance == null) {
                    _SingleInstance = new AdvertisingCache();
                    _SingleInstance.LoadFromCache (false);
                }
                return _SingleInstance;
            }
        }
		/// <summary>
		/// Time after which NeedsUpdating reports true. MinValue means a refresh is due now.
		/// </summary>
		private DateTime dtNextRun = DateTime.MinValue;
		private DateTime dtLastUpdated = DateTime.MinValue;

        //representations. We use these to track which ad got shown last...
        //thus we"ll rotate through ads at the global level, because otherwise
        //banners could return the same ad for each of the tabs.
        private static AdvertisingItem curNewsAd = null;
        /// <summary>
        /// Each cur*Ad field holds the last non-null ad found for its type. Its getter returns this
        /// field, so a tab keeps its previous ad when a scan finds nothing new.
        /// </summary>
        private static AdvertisingItem curSportsAd = null;
        private static AdvertisingItem curWeatherAd = null;
        private static AdvertisingItem curMoneyAd = null;
        private static AdvertisingItem curEntertainAd = null;
        private static AdvertisingItem curSearchAd = null;
        private static AdvertisingItem curTravelAd = null;
        private static AdvertisingItem curAssistAd = null;
        private static AdvertisingItem curMapsAd = null;

        /// <summary>
        /// Each index is the position just after the last item examined in Items. -1 means start
        /// from the beginning. All of them go back to -1 in ClearCache, and the banner index also
        /// in ResetBannerAds.
        /// </summary>
        private static int ndxBanner = -1;
        private static int ndxNews = -1;
        private static int ndxSports = -1;
        private static int ndxWeather = -1;
        private static int ndxMoney = -1;
        private static int ndxEntertain = -1;
        private static int ndxSearch = -1;
        private static int ndxTravel = -1;
        private static int ndxAssist = -1;
        private static int ndxMaps = -1;

        public event AdsRefreshed AdsRefreshed = null;
        /// <summary>
        /// A handler that throws is logged and its exception swallowed, so UpdateNow still goes on
        /// to save and reschedule.
        /// </summary>
        protected virtual void OnAdsRefreshed() {
            try {
                if (AdsRefreshed != null)
                    AdsRefreshed (this);
            }
            catch (Exception ex) {
                Logger.global.severe (ex.Message);
            }
        }
		/// <summary>
		/// Protected so that callers go through Instance.
		/// </summary>
		protected AdvertisingCache() {
		}

		public string FormattedLastUpdated 
		{
			get {
				// Gives a zero-padded year-month-day hour:minute:second string in 24-hour form.
				// MinValue formats as "0001-01-01 00:00:00".
				return string.Format ("{0,4:0000}-{1,2:00}-{2,2:00} {3,2:00}:{4,2:00}:{5,2:00}", dtLastUpdated.Year, dtLastUpdated.Month, dtLastUpdated.Day, dtLastUpdated.Hour, dtLastUpdated.Minute, dtLastUpdated.Second);
			}
		}

		public DateTime LastUpdated 
		{
			get {
				return dtLastUpdated;
			}
			set {
				dtLastUpdated = value;
			}
		}

        /// <summary>
        /// Largest DaysInCache value over all items, or 0 when the list is empty. It reads Items
        /// without taking the lock.
        /// </summary>
        public static int DaysInCache {
            get {
                int nItems = Instance.Items.Count;
                int maxVal = 0;
                for (int i = 0; i < nItems; i++)
                    maxVal = Math.Max (Instance.Items [i].DaysInCache, maxVal);
                return maxVal;
            }
        }
		/// <summary>
		/// Builds "ADS!@~&lt;n&gt;!@~&lt;text&gt;", where n counts the items whose tracking text
		/// for dt is non-empty, and the texts are joined in list order. With no such item the
		/// result is "ADS!@~0!@~", which the trim turns into "ADS!@~0".
		/// </summary>
		public static String GetTrackingData (DateTime dt) {
			String data = "ADS!@~0!@~";
            lock (csItems) {
    			StringBuilder sb = new StringBuilder();
                int count = Instance.Items.Count;
                int nCount = 0;
                for (int i = 0; i < count; i++) {
                    AdvertisingItem item = Instance.Items[i];
                    String txt = item.GetTrackingData (dt);
                    if (txt != String.Empty) {
                        sb.Append (txt);
                        nCount++;
                    }
                }
                if (nCount > 0) {
        			data = String.Format ("ADS!@~{0}!@~{1}", nCount, sb.ToString());
                }
    			// TrimEnd removes any trailing run of these three characters, including separators
    			// at the end of the last item's text.
    			char[] lit = new char[] {'!','@','~'};
    			data = data.TrimEnd (lit);
            }
			return data;
		}
		/// <summary>
		/// Clears each item's tracking counters, then saves the cache while still holding the lock.
		/// </summary>
		public static void ResetTrackingData() {
            lock (csItems) {
                for (int i = 0, nCount = Instance.Items.Count; i < nCount; i++) {
					AdvertisingItem item = Instance.Items[i];
					item.ResetTracking();
				}
				AdvertisingCache.SaveToCache();
            }
        }

        /// <summary>
        /// Puts banner rotation back to the start. This is the only way banners start again after
        /// reaching the end of the list, because GetNextAd never wraps them.
        /// </summary>
        public static void ResetBannerAds() {
            lock (csItems) {
                ndxBanner = -1;
            }
        }

        /// <summary>
        /// Returns the scan result directly, which can be null. The other types fall back to their
        /// last shown ad instead.
        /// </summary>
        public static AdvertisingItem GetNextBannerAd() {
            AdvertisingItem result = null;
            lock (csItems) {
                result = Instance.GetNextAd (AdvertisingItem.AdType.BANNER, ref ndxBanner);
            }
            return result;
        }
        /// <summary>
        /// Returns curNewsAd rather than result. It is null only if no news ad has been found since
        /// start-up or the last ClearCache. The other GetNext*Ad methods below follow the same
        /// pattern.
        /// </summary>
        public static AdvertisingItem GetNextNewsAd() {
            AdvertisingItem result;
            lock (csItems) {
                result = Instance.GetNextAd (AdvertisingItem.AdType.NEWS, ref ndxNews);
                if (result != null)
                    curNewsAd = result;
            }
            return curNewsAd;
        }
        public static AdvertisingItem GetNextSportsAd() {
            AdvertisingItem result;
            lock (csItems) {
                result = Instance.GetNextAd (AdvertisingItem.AdType.SPORTS, ref ndxSports);
                if (result != null)
                    curSportsAd = result;
            }
            return curSportsAd;
        }
        public static AdvertisingItem GetNextWeatherAd() {
            AdvertisingItem result;
            lock (csItems) {
                result = Instance.GetNextAd (AdvertisingItem.AdType.WEATHER, ref ndxWeather);
                if (result != null)
                    curWeatherAd = result;
            }
            return curWeatherAd;
        }
        public static AdvertisingItem GetNextMoneyAd() {
            AdvertisingItem result;
            lock (csItems) {
                result = Instance.GetNextAd (AdvertisingItem.AdType.MONEY, ref ndxMoney);
                if (result != null)
                    curMoneyAd = result;
            }
            return curMoneyAd;
        }
        public static AdvertisingItem GetNextEntertainAd() {
            AdvertisingItem result;
            lock (csItems) {
                result = Instance.GetNextAd (AdvertisingItem.AdType.ENTERTAIN, ref ndxEntertain);
                if (result != null)
                    curEntertainAd = result;
            }
            return curEntertainAd;
        }
        public static AdvertisingItem GetNextSearchAd() {
            AdvertisingItem result;
            lock (csItems) {
                result = Instance.GetNextAd (AdvertisingItem.AdType.Four11, ref ndxSearch);
                if (result != null)
                    curSearchAd = result;
            }
            return curSearchAd;
        }
        public static AdvertisingItem GetNextTravelAd() {
            AdvertisingItem result;
            lock (csItems) {
                result = Instance.GetNextAd (AdvertisingItem.AdType.TRAVEL, ref ndxTravel);
                if (result != null)
                    curTravelAd = result;
            }
            return curTravelAd;
        }
        public static AdvertisingItem GetNextAssistAd() {
            AdvertisingItem result;
            lock (csItems) {
                result = Instance.GetNextAd (AdvertisingItem.AdType.CALLNOW, ref ndxAssist);
                if (result != null)
                    curAssistAd = result;
            }
            return curAssistAd;
        }
        public static AdvertisingItem GetNextMapsAd() {
            AdvertisingItem result;
            lock (csItems) {
                result = Instance.GetNextAd (AdvertisingItem.AdType.MAPS, ref ndxMaps);
                if (result != null)
                    curMapsAd = result;
            }
            return curMapsAd;
        }

        /// <summary>
        /// returns a next ad that supports a given type.
        /// Maintains an index of the last shown ad for each type.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private AdvertisingItem GetNextAd(AdvertisingItem.AdType type, ref int ndx) {
            if (ndx < 0) {
                    ndx = 0;
            }
            else if (ndx >= Items.Count && type != AdvertisingItem.AdType.BANNER) {
                ndx = 0;
            }

            int firstIndex = ndx;
            AdvertisingItem result = null;
            bool bCont = true;

            while (bCont) {
                if (ndx < Items.Count)
				{
					AdvertisingItem item = Items[ndx++];
					if (item.IsAdSupported (type) && !item.IsExpired()) {
						bCont = false;
						result = item;
					}
				}
                else if (firstIndex > 0 && type != AdvertisingItem.AdType.BANNER) {
                    firstIndex = 0;
                    ndx = 0;
                }
                else {
                    bCont = false;
                }
            }
            return result;
        }


        /// <summary>
        /// Find ad with given ID. Looks at all ads.
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public AdvertisingItem FindAd (String ID) {
			AdvertisingItem cur = null;
            lock (csItems) {
    			for (int i = 0; i < Items.Count; i++) {
					AdvertisingItem item = Items[i];
					if (item.adID.Equals(ID)) {
						cur = item;
						break;
					}
				}
            }
			return cur;
		}

        /// <summary>
        /// Only ever grows the capacity, never shrinks it.
        /// </summary>
        public void AdjustCapacity (int nItems) {
            if (nItems > Items.Capacity)
                Items.Capacity = nItems;
        }
        /// <summary>
        /// Saves the current instance, then drops it. The next read of Instance builds a new one.
        /// </summary>
        public static void Unload() {
            if (_SingleInstance != null) {
                _SingleInstance.InternalSaveToCache();
                _SingleInstance = null;
            }
        }

        /// <summary>
        /// Empties the list and resets all rotation state. dtNextRun and the file are left as they
        /// are, and nothing is saved.
        /// </summary>
        public void ClearCache()
		{
            lock (csItems) {
                curNewsAd = null;
				curSportsAd = null;
				curWeatherAd = null;
				curAssistAd = null;
				curEntertainAd = null;
				curMapsAd = null ;
				curMoneyAd = null;
				curSearchAd = null;
				curTravelAd = null;

				ndxBanner = -1;
				ndxNews = -1;
				ndxSports = -1;
				ndxWeather = -1;
				ndxAssist = -1;
				ndxEntertain = -1;
				ndxMaps = -1;
				ndxMoney = -1;
				ndxSearch = -1;
				ndxTravel = -1;

				Items.Clear();
            }
		}

        public void AddItem (AdvertisingItem item) {
            lock (csItems) {
                Items.Add (item);
            }
        }
        /// <summary>
        /// Does its work only on the first call. An exception while loading is logged and makes a
        /// refresh due. bForceUpdate also makes a refresh due. If a refresh is due it starts one
        /// now; otherwise UpdateNow is scheduled after the time left until dtNextRun, in
        /// milliseconds. The return value is what CacheFileTool.Load returned, or true if loading
        /// threw or this is not the first call.
        /// </summary>
        public bool LoadFromCache (bool bForceUpdate) {
            bool result = true;
            if (!LoadedFromCache) {
                LoadedFromCache = true;
                CacheFileTool cft = new CacheFileTool (CacheFileTool.CalcCacheFileName ("ads"));
                try {
                    result = cft.Load (this);
                }
                catch {
                    logger.warning ("AdvertisingCache.LoadFromCache exception");
                    dtNextRun = DateTime.MinValue;
                }
                if (bForceUpdate) {
                    dtNextRun = DateTime.MinValue;
                }

                if (NeedsUpdating) {
                    RefreshContent (false);
                }
                else {
                    TimeSpan ts = dtNextRun - DateTime.Now;
                    TaskManager.AddTask (new TaskManager.TaskCallback (UpdateNow), ts.TotalMilliseconds, true, "AdvertisingCache.UpdateNow");
                }
            }
            return result;
        }

        /// <summary>
        /// True while an update is queued or running. While it is set, NeedsUpdating is false and
        /// RefreshContent does nothing.
        /// </summary>
        private bool bUpdatingNow;
		/// <summary>
		/// Queues UpdateNow with no delay and marks an update as in progress, so repeated calls
		/// queue nothing more until UpdateNow finishes. A locale change also clears dtLastUpdated,
		/// but not dtNextRun.
		/// </summary>
		public void RefreshContent (bool LocaleChanged) {
			if (bUpdatingNow) return;
			if (LocaleChanged) {
				dtLastUpdated = DateTime.MinValue;
			}

            TaskManager.AddTask (new TaskManager.TaskCallback (UpdateNow), 0, true, "AdvertisingCache.UpdateNow");
            bUpdatingNow = true;
		}

		/// <summary>
		/// Returns false when no instance exists. It does not create one.
		/// </summary>
		public static bool SaveToCache() {
            if (_SingleInstance == null) return false;
			return _SingleInstance.InternalSaveToCache();
		}

        /// <summary>
        /// Writes only after a load has been attempted, so an unloaded, empty list never overwrites
        /// the file.
        /// </summary>
        protected bool InternalSaveToCache()
        {
            bool result = false;
            if (LoadedFromCache) {
                CacheFileTool cft = new CacheFileTool (CacheFileTool.CalcCacheFileName ("ads"));
                result = cft.Save (this);
            }
            return result;
        }

		public bool NeedsUpdating {
            get {
                if (bUpdatingNow) return false;
                return (DateTime.Now > dtNextRun);
            }
		}

        /// <summary>
        /// The next run is set to midnight at the start of the following day, whatever the
        /// response. For example, a run at 15:30 schedules the next one about 8.5 hours later. The
        /// event and the save happen only when ProcessResponse succeeds, but rescheduling always
        /// happens.
        /// </summary>
        public void UpdateNow() {
            AdvertisingProxyServer ads = new AdvertisingProxyServer();
            if (ads != null) {
                bUpdatingNow = true;
                ads.Process (false);

                dtNextRun = DateTime.Now.Date.Add (TimeSpan.FromHours (24));
                if (ads.ProcessResponse()) {
                    OnAdsRefreshed();
                    SaveToCache();
                }
                TimeSpan ts = dtNextRun - DateTime.Now;
                TaskManager.AddTask (new TaskManager.TaskCallback (UpdateNow), ts.TotalMilliseconds, true, "AdvertisingCache.UpdateNow");
                
                bUpdatingNow = false;
            }
        }

		#region trivial serialization
		/// <summary>
		/// Field order must match Deserialize.
		/// </summary>
		public bool Serialize (BinaryWriter writer) {
			writer.Write (dtNextRun.Ticks);
			writer.Write (dtLastUpdated.Ticks);
			writer.Write (Items.Count);
			for (int i = 0; i < Items.Count; i++) {
				Items[i].Serialize (writer);
			}
			return true;
		}

		/// <summary>
		/// Existing items are cleared only when the stored count is positive. A count of 0 keeps
		/// whatever items are already in the list. On an exception it returns false, but the dates
		/// already read and any items already added stay in place.
		/// </summary>
		public bool Deserialize (BinaryReader reader, string version) {
			try {
				long time = reader.ReadInt64 ();
				dtNextRun = new DateTime (time);
				time = reader.ReadInt64 ();
				dtLastUpdated = new DateTime (time);
				int count = reader.ReadInt32 ();
				if (count > 0) {
                    Items.Clear();
				}
				AdjustCapacity (count);
				for (int i = 0; i < count; i++) {
					AdvertisingItem item = new AdvertisingItem();
					item.Deserialize (reader, version);
					Items.Add (item);
				}
			}
			catch {
				Logger.global.warning ("AdvertisingCache.Deserialize exception");
				return false;
			}
			return true;
		}

		#endregion
    }
}
