/*
 * Keeps one process-wide list of per-channel records. The list is created on first use of Instance
 * and filled from a cache file. Static wrappers look channels up by alias to record actions,
 * report usage, and answer launch, update and trial queries. The list is written back through
 * ISerializable as a count followed by each record. Separate static handlers turn a channel's
 * key:=value preference lines into values on the matching settings singletons, chosen by alias in
 * UpdateChannelPreferences, while GetChannelPreferences reads them back out. A failed cache read
 * queues a server status request, which saves the cache again when it succeeds.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using RalleNix.Interfaces;
using RalleNix.Miscellaneous;
using RalleNix.Server.Supercall;

namespace RalleNix.Data
{
	/// <summary>
	/// Every public entry point reaches the data through Instance, so the first call of any of them
	/// triggers the cache load.
	/// </summary>
	public class ChannelManagement : ISerializable
	{
        /// <summary>
        /// Created lazily by Instance. SaveToCache reads this field directly, so saving never
        /// creates or loads the instance.
        /// </summary>
        private static ChannelManagement _SingleInstance = null;
		static private util.logging.Logger logger = util.logging.LogManager.getLogManager().getLogger("ChannelManagement");
		/// <summary>
		/// Set once LoadFromCache has run, whether or not the load succeeded. InternalSaveToCache
		/// writes only when it is set, so the file is never written before it has been read.
		/// </summary>
		private bool LoadedFromCache;
		
		/// <summary>
		/// Holds one record per alias, in insertion order. GetChannel appends aliases it has not
		/// seen. This order is the order Serialize writes and InternalGetTrackingData joins.
		/// </summary>
		private List<ChannelItem> channels = new List<ChannelItem>();

		private ChannelManagement()
		{
		}
		
		// --- Constances --- //
		public static string PremiumChannels
		{
			// Returns the same fixed comma-separated alias list on every call.
			get
			{
				string pchannels = string.Empty;

                // now all accts are premium features!
                pchannels = "MONEY,HWOOD,411,FLIGHT,MAPS,NOAD";

				return pchannels;
			}
		}
		// --- Constances --- //

        public static ChannelManagement Instance
        {
            get
            {
                // First access builds the instance and loads the cache file into it before
                // returning, so no caller sees the list before the load has been attempted.
                if (_SingleInstance == null)
                {
                    _SingleInstance = new ChannelManagement();
                    _SingleInstance.LoadFromCache();
                }

                return _SingleInstance;
            }
        }

		public static string GetTrackingData(DateTime dt)
		{
			return Instance.InternalGetTrackingData(dt);
		}

		protected string InternalGetTrackingData(DateTime dt)
		{
			StringBuilder track = new StringBuilder();

			for (int i = 0; i < channels.Count; ++i)
			{
				track.Append(channels[i].GetTrackingData(dt));
			}

			// Each channel appends its own segment for dt. Any trailing run of '!', '@' or '~'
			// characters is then trimmed from the joined string, so a result ending in "b@~" ends
			// in "b".
			return track.ToString().TrimEnd(new char[]{'!', '@', '~'});
		}

		public static void ResetTrackingData()
		{
			Instance.InternalResetTrackingData();
			// Saves right away so the cleared counters persist. Instance has already run the cache
			// load, so the save is not skipped.
			SaveToCache();
		}

		protected void InternalResetTrackingData()
		{
			for (int i = 0; i < channels.Count; ++i)
			{
				channels[i].ResetTrackingData();
			}
		}

		public static void TrackAction(string alias, string action)
		{
			// GetChannel adds a record for an alias not yet seen, so tracking an action under a
			// new alias also registers that alias.
			ChannelItem chItem = Instance.GetChannel(alias);
			if (chItem != null)
			{
				chItem.TrackAction(action);
			}
		}

		public static int DaysInCache
		{
			get
			{
				return Instance.InternalDaysInCache();
			}
		}

		/// <summary>
		/// Reports the largest value among the channels, or 0 when the list is empty.
		/// </summary>
		protected int InternalDaysInCache()
		{
			int days = 0;

			for (int i = 0; i < channels.Count; ++i)
			{
				days = Math.Max(days, channels[i].DaysInCache);
			}

			return days;
		}

		/// <summary>
		/// Linear, case-sensitive search by alias. When nothing matches, a new ChannelItem for that
		/// alias is appended and returned, so a lookup of an unknown alias grows the list and the
		/// new entry is saved with the next write.
		/// </summary>
		public ChannelItem GetChannel(string alias)
		{
			ChannelItem chItem = null;
			bool found = false;
			for (int i = 0; i < channels.Count; ++i)
			{
				ChannelItem ci = channels[i];
				if (ci.Alias == alias)
				{
					found = true;
					chItem = ci;
					break;
				}
			}

			if (!found)
			{
				ChannelItem ci = new ChannelItem(alias);
				channels.Add(ci);
				chItem = ci;
			}

			return chItem;
		}

		public static void ClearCache()
		{
			// Only empties the in-memory list. The file keeps its contents until the next
			// SaveToCache, and LoadedFromCache stays set, so a later access does not reload it.
			Instance.channels.Clear();
		}

		protected bool LoadFromCache()
		{
			bool retVal = true;

			// The guard means the file is read at most once per instance. The flag is set even
			// when Load reports failure.
			if (!LoadedFromCache)
			{
				util.logging.Logger.@global.info("ChannelManagement.LoadFromCache()");
				// Uses the same cache name as InternalSaveToCache. Load fills this instance, whose
				// Deserialize reads the records.
				CacheFileTool fileTool = new CacheFileTool(CacheFileTool.CalcCacheFileName("chnlmgmt"));
				retVal=fileTool.Load(this);
				LoadedFromCache = true;
			}

			return retVal;
		}

		public static bool SaveToCache()
		{
            // Returns false without creating the instance when Instance has never been read, so
            // nothing is written over a file that was never loaded.
            return (_SingleInstance != null && _SingleInstance.InternalSaveToCache());
		}

		protected bool InternalSaveToCache()
		{
			bool retVal = false;

			if (LoadedFromCache)
			{
				util.logging.Logger.@global.info("ChannelManagement.InternalSaveToCache()");
				CacheFileTool fileTool = new CacheFileTool(CacheFileTool.CalcCacheFileName("chnlmgmt"));
				retVal = fileTool.Save(this);
			}

			return retVal;
		}

		/// <summary>
		/// Like the other alias queries below, this creates the channel record if the alias is new
		/// and then asks that record.
		/// </summary>
		public static bool CanLaunch(string alias)
		{
			ChannelItem chItem = Instance.GetChannel(alias);
			return chItem != null && chItem.CanLaunch();
		}

		public static bool CanUpdate(string alias)
		{
			ChannelItem chItem = Instance.GetChannel(alias);
			return chItem != null && chItem.CanUpdate();
		}

		public static bool NewTrialStarted(string alias)
		{
			ChannelItem chItem = Instance.GetChannel(alias);
			return chItem != null && chItem.NewTrialStarted;
		}

        public static void UpdateChannelTrialExpiration(string alias, long expiration)
        {
            ChannelItem chItem = Instance.GetChannel(alias);
            if (chItem != null)
            {
                chItem.TrialExpiration = expiration;
            }
        }

		/// <summary>
		/// Applies general preference lines, each expected as key:=value. Regex.Split on ":=" turns
		/// country:=US into the two parts country and US. Keys not listed in the switch are
		/// ignored.
		/// </summary>
		protected static void HandleDraroDorPrefs(List<string> prefs)
		{
			logger.entering("ChannelManagement", "HandleDraroDorPrefs");

			for (int i = 0; i < prefs.Count; ++i)
			{
				string pref = prefs[i];
				string[] entryParts = System.Text.RegularExpressions.Regex.Split(pref, ":=");

				logger.config(pref);

				switch (entryParts[0])
				{
                    case "updatechannels":
                        {
                            // Turns Update off for every registered plugin first, so only plugins
                            // named in the comma list end up enabled. Names without a registered
                            // plugin are skipped. For example, updatechannels:=NEWS,WEATHER leaves
                            // just those two plugins on.
                            int numPlugins = ExpressSettings.Instance.GetPluginCount();
                            for (int ndx = 0; ndx < numPlugins; ++ndx)
                            {
                                RegisteredPlugin plugin = ExpressSettings.Instance.GetPlugin(ndx);
                                plugin.Update = false;
                            }

                            string[] channels = entryParts[1].Split(',');
                            foreach (string ch in channels)
                            {
                                RegisteredPlugin plugin = ExpressSettings.Instance.GetPlugin(ch);
                                if (plugin != null)
                                {
                                    plugin.Update = true;
                                }
                            }
                        }
                        break;
					case "country"://US or CA
						ExpressSettings.Country = entryParts[1];
						break;
					case "units"://English or Metric
                        // The two known display names map to the codes ME and EN. Any other value
                        // is stored as given.
                        if (entryParts[1].Equals(SharedStrings.Metric))
                        {
                            ExpressSettings.DefaultUnits = "ME";
                        }
                        else if (entryParts[1].Equals(SharedStrings.English))
                        {
                            ExpressSettings.DefaultUnits = "EN";
                        }
                        else
                        {
                            ExpressSettings.DefaultUnits = entryParts[1];
                        }
						break;
					case "emailaddress":
						ExpressSettings.DefaultEMail = entryParts[1];
						break;
					case "toolbar":
						ExpressSettings.ShowToolbar = entryParts[1].Equals("on");
						break;
					case "alphapostalcode":
						ExpressSettings.AllowAlphaNumericPostalCodes = entryParts[1].Equals("on");
						break;
					case "every":
						// The value has the form begin/interval. For example, 06:00/4 sets
						// BeginTime to six hours and selects the four-hour schedule. An interval
						// other than 4, 6, 12 or 24 leaves AutoUpdateType as it was.
						string[] data = entryParts[1].Split('/');
						ExpressSettings.BeginTime = TimeSpan.Parse(data[0]);
						switch (data[1])
						{
							case "4":
								ExpressSettings.AutoUpdateType = ExpressSettings.AutoUpdateTypes.Every4Hours;
								break;
							case "6":
								ExpressSettings.AutoUpdateType = ExpressSettings.AutoUpdateTypes.Every6Hours;
								break;
							case "12":
								ExpressSettings.AutoUpdateType = ExpressSettings.AutoUpdateTypes.Every12Hours;
								break;
							case "24":
								ExpressSettings.AutoUpdateType = ExpressSettings.AutoUpdateTypes.Every24Hours;
								break;
						}
						break;
					case "custom":
						ExpressSettings.AutoUpdateType = ExpressSettings.AutoUpdateTypes.Custom;
						break;
                    default:
					    break;
				}
			}
		}
		protected static void HandleNewsPrefs(List<string> prefs)
		{
			logger.entering("ChannelManagement", "HandleNewsPrefs");

			// Every category is disabled before reading, so only categories named by cat lines in
			// this list end up enabled.
			NewsSettings.Instance.DisableAllCategories();

			bool foundCategories = false;
			for (int i = 0; i < prefs.Count; ++i)
			{
				string pref = prefs[i];
				string[] entryParts = System.Text.RegularExpressions.Regex.Split(pref, ":=");

				logger.config(pref);

				switch (entryParts[0])
				{
					case "articles":
						NewsSettings.Instance.NumStories = Utility.ParseInteger(entryParts[1]);
						break;
					case "type":
						// Any value other than full selects summaries only.
						NewsSettings.Instance.SummaryOnly = entryParts[1].Equals("full") == false;
						break;
					case "categories":
						foundCategories = true;
						break;
					case "cat":
						NewsSettings.Instance.EnableCategory(entryParts[1]);
						break;
					case "top":
						NewsSettings.Instance.TopNewsCategoryID = entryParts[1];
						break;
				}
			}

			// Without a categories line, the default items are added instead.
			if (!foundCategories)
			{
				NewsSettings.Instance.AddDefaultItems();
			}
		}

		protected static void HandleWeatherPrefs(List<string> prefs)
		{
			logger.entering("ChannelManagement", "HandleWeatherPrefs");

			// Location lines arrive in groups. A loc line hands the current item to WeatherCache
			// and opens a new one, and the keys that follow fill it. The last open item is added
			// after the loop. For example, the sequence loc, type:=ski, skiid:=X, loc, zip:=Y adds
			// a ski report and then a forecast.
			LocationItem lItem = null;

			for (int i = 0; i < prefs.Count; ++i)
			{
				string pref = prefs[i];
				string[] entryParts = System.Text.RegularExpressions.Regex.Split(pref, ":=");

				logger.config(pref);

				switch (entryParts[0])
				{
					case "loc":
					{
						if (lItem != null)
						{
							WeatherCache.Instance.AddItem(lItem);
						}
						lItem = new LocationItem();
						break;
					}
					case "type":
					{
						if (entryParts[1].Equals("ski"))
						{
							lItem.LocType = LocationItem.LocationTypeEnum.SkiReport;
						}
						else //weather
						{
							lItem.LocType = LocationItem.LocationTypeEnum.WeatherForecast;
						}
						break;
					}
					case "zip":
					{
						// A zip line with no open location starts a weather forecast item, so a
						// list that begins with zip still yields a location.
						if (lItem == null)
						{
							lItem = new LocationItem();
							lItem.LocType = LocationItem.LocationTypeEnum.WeatherForecast;
						}
						lItem.PostalCode = entryParts[1];
						break;
					}
					case "city":
					{
						lItem.City = entryParts[1];
						break;
					}
					case "state":
					{
						lItem.State = entryParts[1];
						break;
					}
					case "country":
					{
						lItem.Country = entryParts[1];
						break;
					}
					case "skiid":
					{
						lItem.Resort = entryParts[1];
						break;
					}
				}
			}

			if (lItem != null)
			{
				WeatherCache.Instance.AddItem(lItem);
			}
		}

		protected static void HandleMoneyPrefs(List<string> prefs)
		{
			logger.entering("ChannelManagement", "HandleMoneyPrefs");

			// All four news flags start off and are turned back on only by cat lines or by the
			// fallback below.
			MoneySettings.Instance.BurnsNews = false;
			MoneySettings.Instance.BusinessNews = false;
			MoneySettings.Instance.BusinessNewsFR = false;
			MoneySettings.Instance.MarketNews = false;

			bool foundCategories = false;
			for (int i = 0; i < prefs.Count; ++i)
			{
				string pref = prefs[i];
				string[] entryParts = System.Text.RegularExpressions.Regex.Split(pref, ":=");

				logger.config(pref);

				switch (entryParts[0])
				{
					case "sym":
					{
						// A symbol already present is not added again. Existing symbols are kept,
						// since the stock list is not cleared here.
						if (!MoneySettings.Instance.StockItemExists(entryParts[1]))
						{
							MoneySettings.Instance.Items.Add(new StockItem(entryParts[1]));
						}
						break;
					}
					case "categories":
					{
						foundCategories = true;
						break;
					}
					case "cat":
					{
						if (entryParts[1].Equals("BURNS"))
						{
							MoneySettings.Instance.BurnsNews = true;
						}
						else if (entryParts[1].Equals("BUSINESS"))
						{
							MoneySettings.Instance.BusinessNews = true;
						}
						else if (entryParts[1].Equals("BUSINESS-CA-FR"))
						{
							MoneySettings.Instance.BusinessNewsFR = true;
						}
						else if (entryParts[1].Equals("MARKET"))
						{
							MoneySettings.Instance.MarketNews = true;
						}
                        else if (entryParts[1].Equals("ALL"))
                        {
                            // ALL clears the marker, so the fallback below turns news on, unless a
                            // later categories line sets the marker again.
                            foundCategories = false;
                        }
                        break;
					}
				}
			}

            // The fallback turns on Burns, Business and Market news. BusinessNewsFR keeps whatever
            // the cat lines set.
            if (!foundCategories)
            {
                // activate all news
                MoneySettings.Instance.BurnsNews = true;
                MoneySettings.Instance.BusinessNews = true;
                MoneySettings.Instance.MarketNews = true;
            }
		}

		protected static void HandleMoviesPrefs(List<string> prefs)
		{
			logger.entering("ChannelManagement", "HandleMoviesPrefs");

			// Every category flag starts off and is turned back on only by cat lines or by the
			// fallback below.
			ShowbizSettings.Instance.TVNews = false;
			ShowbizSettings.Instance.MusicNews = false;
			ShowbizSettings.Instance.FilmNews = false;
			ShowbizSettings.Instance.Astrology = false;
			ShowbizSettings.Instance.DearAbby = false;
			ShowbizSettings.Instance.WeirdNews = false;
            ShowbizSettings.Instance.ArtsNewsFR = false;

			bool foundCategories = false;
			ShowbizTheater sbTheater = null;
			for (int i = 0; i < prefs.Count; ++i)
			{
				string pref = prefs[i];
				string[] entryParts = System.Text.RegularExpressions.Regex.Split(pref, ":=");

				logger.config(pref);

				switch (entryParts[0])
				{
					case "id":
					{
						// Each id line hands the previous theater to ShowbizSettings and starts a
						// new one. The keys that follow fill the current theater, and the last one
						// is added after the loop.
						if (sbTheater != null)
						{
							ShowbizSettings.Instance.AddTheater(sbTheater);
						}
						sbTheater = new ShowbizTheater();
						sbTheater.ID=entryParts[1];
						break;
					}
					case "name":
					{
						sbTheater.Name=entryParts[1];
						break;
					}
					case "tix":
					{
						sbTheater.Ticketing=entryParts[1];
						break;
					}
					case "loc":
					{
						sbTheater.Location=entryParts[1];
						break;
					}
					case "addr":
					{
						sbTheater.Address=entryParts[1];
						break;
					}
					case "city":
					{
						sbTheater.City=entryParts[1];
						break;
					}
					case "state":
					{
						sbTheater.State=entryParts[1];
						break;
					}
					case "zip":
					{
						sbTheater.ZIP=entryParts[1];
						break;
					}
					case "phone":
					{
						sbTheater.MovieLine=entryParts[1];
						break;
					}
					case "categories":
						foundCategories = true;
						break;
					case "cat":
						if (entryParts[1].Equals("TV"))
						{
							ShowbizSettings.Instance.TVNews = true;
						}
						else if (entryParts[1].Equals("MUSIC"))
						{
							ShowbizSettings.Instance.MusicNews = true;
						}
						else if (entryParts[1].Equals("FILM"))
						{
							ShowbizSettings.Instance.FilmNews = true;
						}
						else if (entryParts[1].Equals("ASTRO"))
						{
							ShowbizSettings.Instance.Astrology = true;
						}
						else if (entryParts[1].Equals("DABBY"))
						{
							ShowbizSettings.Instance.DearAbby = true;
						}
						else if (entryParts[1].Equals("WEIRD"))
						{
							ShowbizSettings.Instance.WeirdNews = true;
						}
                        else if (entryParts[1].Equals("ARTS-CA-FR"))
                        {
                            ShowbizSettings.Instance.ArtsNewsFR = true;
                        }
                        else if (entryParts[1].Equals("ALL"))
                        {
                            foundCategories = false;
                        }
                        break;
				}
			}

            // The fallback enables six categories. ArtsNewsFR keeps the value set by the cat
            // lines.
            if (!foundCategories)
            {
                // activate all news
                ShowbizSettings.Instance.TVNews = true;
                ShowbizSettings.Instance.MusicNews = true;
                ShowbizSettings.Instance.FilmNews = true;
                ShowbizSettings.Instance.Astrology = true;
                ShowbizSettings.Instance.DearAbby = true;
                ShowbizSettings.Instance.WeirdNews = true;
            }

			if (sbTheater != null)
			{
				ShowbizSettings.Instance.AddTheater(sbTheater);
			}

		}
		// sports

		protected static void HandleSportsPrefs(List<string> prefs)
		{
			logger.entering("ChannelManagement", "HandleSportsPrefs");

            // Every league and news flag starts off. League and cat lines turn them back on.
            SportsSettings.Instance.MLB = false;
            SportsSettings.Instance.NBA = false;
            SportsSettings.Instance.NHL = false;
            SportsSettings.Instance.NFL = false;
            SportsSettings.Instance.NCAAB = false;
            SportsSettings.Instance.NCAAW = false;
            SportsSettings.Instance.NCAAF = false;
            SportsSettings.Instance.Racing = false;
            SportsSettings.Instance.FeaturesSports = false;
            SportsSettings.Instance.SportsNews = false;
            SportsSettings.Instance.SportsNewsFR = false;
            SportsSettings.Instance.ReadRed = false;

			bool foundCategories = false;
			// Tracks the most recent league. Later updatestandings, updateweekly, id and conf
			// lines apply to it, so league:=nba followed by id:=X selects team X under NBA.
			SportsConstants.Sport sport = SportsConstants.Sport.UNINITIALIZED;
			for (int i = 0; i < prefs.Count; ++i)
			{
				string pref = prefs[i];
				string[] entryParts = System.Text.RegularExpressions.Regex.Split(pref, ":=");

				logger.config(pref);

				switch (entryParts[0])
				{
					case "league":
					{
						if (entryParts[1].Equals("mlb"))
						{
							sport = SportsConstants.Sport.MLB;
							SportsSettings.Instance.MLB = true;
						}
						else if (entryParts[1].Equals("nba"))
						{
							sport = SportsConstants.Sport.NBA;
							SportsSettings.Instance.NBA = true;
						}
						else if (entryParts[1].Equals("nhl"))
						{
							sport = SportsConstants.Sport.NHL;
							SportsSettings.Instance.NHL = true;
						}
						else if (entryParts[1].Equals("nfl"))
						{
							sport = SportsConstants.Sport.NFL;
							SportsSettings.Instance.NFL = true;
						}
						else if (entryParts[1].Equals("ncaab"))
						{
							sport = SportsConstants.Sport.NCAAB;
							SportsSettings.Instance.NCAAB=true;
						}
						else if (entryParts[1].Equals("ncaaw"))
						{
							sport = SportsConstants.Sport.NCAAW;
							SportsSettings.Instance.NCAAW = true;
						}
						else if (entryParts[1].Equals("ncaaf"))
						{
							sport = SportsConstants.Sport.NCAAF;
							SportsSettings.Instance.NCAAF = true;
						}
						else if (entryParts[1].Equals("motor"))
						{
							// Motor racing sets Racing but resets the current sport, so the
							// per-sport flags below are not touched for it. A league value not
							// listed here leaves sport at the previous league.
							sport = SportsConstants.Sport.UNINITIALIZED;
							SportsSettings.Instance.Racing = true;
						}

						// A newly named league starts with standings and weekly details on. Later
						// updatestandings or updateweekly lines can turn them off.
						if (sport != SportsConstants.Sport.UNINITIALIZED)
						{
							SportsSettings.Instance.ConfAllTeams[(int)sport] = true;
							SportsSettings.Instance.WeeklyIncDetails[(int)sport] = true;
						}

						break;
					}
					case "categories":
						foundCategories = true;
						break;
					case "cat":
						if (entryParts[1].Equals("SPORTS"))
						{
							SportsSettings.Instance.SportsNews = true;
						}
						else if (entryParts[1].Equals("SPORTSFR"))
						{
							SportsSettings.Instance.SportsNewsFR = true;
						}
						else if (entryParts[1].Equals("FEATURED"))
						{
							SportsSettings.Instance.FeaturesSports = true;
						}
						else if (entryParts[1].Equals("REDSPORTS"))
						{
							SportsSettings.Instance.ReadRed = true;
						}
                        else if (entryParts[1].Equals("ALL"))
                        {
                            foundCategories = false;
                        }
                        break;
					case "updatestandings":
						// Only the exact value 1 enables the flag. Any other value disables it.
						SportsSettings.Instance.ConfAllTeams[(int)sport] = entryParts[1].Equals("1");
						break;
					case "updateweekly":
						SportsSettings.Instance.WeeklyIncDetails[(int)sport] = entryParts[1].Equals("1");
						break;
					case "id":
						SportsSettings.Instance.SelectTeam(sport, entryParts[1]);
						break;
					case "conf":
						SportsSettings.Instance.SelectConference(sport, entryParts[1]);
						break;
				}
			}

            // The fallback enables featured, general and ReadRed sports news. SportsNewsFR is left
            // as the cat lines set it.
            if (!foundCategories)
            {
                SportsSettings.Instance.FeaturesSports = true;
                SportsSettings.Instance.SportsNews = true;
                SportsSettings.Instance.ReadRed = true;
            }
		}

		/// <summary>
		/// Dispatches on the exact, case-sensitive alias. An alias not listed returns null.
		/// </summary>
		public static List<string> GetChannelPreferences(string alias)
		{
			List<string> channel_prefs = null;
            if (alias.Equals("DRARODOR"))
            {
                channel_prefs = ExpressSettings.GetPreferences();
            }
            else if (alias.Equals("NEWS"))
            {
                channel_prefs = NewsSettings.GetPreferences();
            }
            else if (alias.Equals("WEATHER"))
            {
                channel_prefs = WeatherCache.GetPreferences();
            }
            else if (alias.Equals("SPORTS"))
            {
                channel_prefs = SportsSettings.GetPreferences();
            }
            else if (alias.Equals("MONEY"))
            {
                channel_prefs = MoneySettings.GetPreferences();
            }
            else if (alias.Equals("MOVIES"))
            {
                channel_prefs = ShowbizSettings.GetPreferences();
            }
            return channel_prefs;
		}

		public static void UpdateChannelPreferences(string alias, List<string> prefs)
		{
			// Uses the same aliases as GetChannelPreferences. An unrecognised alias leaves all
			// settings unchanged.
			if (alias.Equals("DRARODOR"))
			{
				HandleDraroDorPrefs(prefs);
			}
			else if (alias.Equals("NEWS"))
			{
				HandleNewsPrefs(prefs);
			}
			else if (alias.Equals("WEATHER"))
			{
				HandleWeatherPrefs(prefs);
			}
			else if (alias.Equals("SPORTS"))
			{
				HandleSportsPrefs(prefs);
			}
			else if (alias.Equals("MONEY"))
			{
				HandleMoneyPrefs(prefs);
			}
			else if (alias.Equals("MOVIES"))
			{
				HandleMoviesPrefs(prefs);
			}
		}

		// --- Serialization support --- //
		private void UpdateNow()
		{
			// Requests channel status from the server and saves the cache only when the response
			// is processed successfully. Deserialize queues this method after a failed read.
			SupercallProxyServer sps = new SupercallProxyServer(true);
			sps.Items.Add(new SupercallChannelStatus());

			if (sps != null)
			{
				sps.Process();
				if (sps.ProcessResponse())
				{
					SaveToCache();
				}
			}
		}

		public bool Serialize(BinaryWriter writer)
		{
			// The format is an Int32 count followed by each record in list order. Deserialize
			// reads the count and the records back in the same order.
			writer.Write(channels.Count); //Size
			for (int ndx = 0; ndx < channels.Count; ++ndx)
			{
				channels[ndx].Serialize(writer);
			}

			return true;
		}

		public bool Deserialize(BinaryReader reader, string version)
		{
			try
			{
				int Size = reader.ReadInt32();
				channels.Capacity = Size + 5;
				for (int ndx = 0; ndx < Size; ++ndx)
				{
					// Records read here are appended to whatever the list already holds.
					ChannelItem p = new ChannelItem(); 
					p.Deserialize(reader, version);
					channels.Add(p);
				}
			}
			catch
			{
				// On any read error, the records read so far stay in the list and a status refresh
				// is queued through TaskManager. The method returns true in both paths.
				logger.warning("Deserialize exception");
				TaskManager.AddTask(new TaskManager.TaskCallback(UpdateNow), 0, true, "ChannelManagement.UpdateNow");
			}

			return true;
		}
	}
}
