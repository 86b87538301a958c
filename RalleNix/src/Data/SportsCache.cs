/*
 * Keeps one process-wide, lazily built store of sports data (team lists, lookups, schedules,
 * weekly summaries, polls, conferences, racing results and scoreboard items) and persists it as
 * one binary file per category. Eleven CacheCategory entries record, by name, whether a category's
 * file has been loaded and whether memory has changed since then. LoadFromCache and SaveToCache
 * check those flags, set curCache to the category and hand this object to a CacheFileTool built
 * for a file name formed from "sports_" plus the category. Serialize and Deserialize then switch
 * on curCache to a per-category pair of methods whose read order mirrors the write order exactly.
 * Mutators such as AddScoreboardItem and CacheRaceResult mark their category dirty, and a save
 * writes a category only if a load was attempted for it first.
 */
using System;
using System.IO;
using System.Collections.Generic;

using RalleNix.util;
using RalleNix.util.logging;
using RalleNix.Interfaces;
using RalleNix.Server.Supercall;
using RalleNix.Miscellaneous;

namespace RalleNix.Data
{
	/// <summary>
	/// Reached only through Instance because the constructor is private; Serialize and Deserialize,
	/// required by ISerializable, write or read whichever section curCache names at the time of the
	/// call.
	/// </summary>
	public class SportsCache : ISerializable
	{
		/// <summary>
		/// Created on the first read of Instance and cleared by Unload; reading Instance after
		/// Unload builds a fresh, empty cache whose categories all have to be loaded again.
		/// </summary>
		static private SportsCache _SingleInstance;

		/// <summary>
		/// Loop bound used by most category loops; it equals the length of caches, so both values
		/// must change together when a category is added.
		/// </summary>
		private int NumCacheCategories = 11;
		/// <summary>
		/// Filled in the constructor; every lookup goes by Name, so the index order only decides
		/// the order in which loops visit categories.
		/// </summary>
		private CacheCategory[] caches = new CacheCategory[11];
		/// <summary>
		/// Lock object that serializes concurrent SaveToCache calls, so their curCache assignment
		/// and file write do not interleave with each other.
		/// </summary>
		private object csSave = new object();
		/// <summary>
		/// Name of the category being loaded or saved right now; Serialize and Deserialize switch
		/// on it, so it must be set before the file tool receives this object. Its initial value
		/// matches no section.
		/// </summary>
		private string curCache = string.Empty;

		/// <summary>
		/// Flat list of scoreboard entries in insertion order; GetScoreboardCategories relies on
		/// entries of one sport being adjacent.
		/// </summary>
		protected List<ScoreboardItem> ScoreboardItems = new List<ScoreboardItem>();
		/// <summary>
		/// Saved as Ticks in the SCOREBOARD section and rebuilt from them on load; stays at
		/// MinValue until something assigns it.
		/// </summary>
		public DateTime LastUpdatedScoreboard = DateTime.MinValue;
		/// <summary>
		/// Written and read back as the first Int32 of the SCOREBOARD section, so a loaded file
		/// replaces this default.
		/// </summary>
		public int ScoreboardUpdateInterval = 90;

		#region MLB
		/// <summary>
		/// Backing fields for the lazily created MLB properties below; each stays null until its
		/// property is first read.
		/// </summary>
		private List<Team> _MLBTeamList;
		private MLBTeamLookup _MLBTeamLookup;
		private TeamSchedules _MLBTeamSchedules;
		private WeeklyLitePro _MLBWeeklyLite;
		#endregion

		#region NHL
		/// <summary>
		/// NHL backing fields, filled on first access to the matching property.
		/// </summary>
		private List<Team> _NHLTeamList;
		private NHLTeamLookup _NHLTeamLookup;
		private WeeklyLitePro _NHLWeeklyLite;
		private TeamSchedules _NHLTeamSchedules;
		#endregion

		#region NBA
		/// <summary>
		/// NBA backing fields, filled on first access to the matching property.
		/// </summary>
		private List<Team> _NBATeamList;
		private NBATeamLookup _NBATeamLookup;
		private WeeklyLitePro _NBAWeeklyLite;
		private TeamSchedules _NBATeamSchedules;
		#endregion

		#region NFL
		/// <summary>
		/// NFL backing fields, filled on first access to the matching property.
		/// </summary>
		private List<Team> _NFLTeamList;
		private NFLTeamLookup _NFLTeamLookup;
		private WeeklyLitePro _NFLWeeklyLite;
		private TeamSchedules _NFLTeamSchedules;
		#endregion

		#region NCAAF
		/// <summary>
		/// College football uses the college weekly type and adds polls and a conference list,
		/// which the professional sports do not have.
		/// </summary>
		private List<Team> _NCAAFTeamList;
		private NCAAFTeamLookup _NCAAFTeamLookup;
		private WeeklyLiteCollege _NCAAFWeeklyLite;
		private TeamSchedules _NCAAFTeamSchedules;
		private NCAAFPolls _NCAAFPolls;
		private List<Conference> _NCAAFConferenceList;
		#endregion

		#region NCAAB
		/// <summary>
		/// The NCAAB and NCAAW poll fields share one type, each built over its own sport's lookup.
		/// </summary>
		private List<Team> _NCAABTeamList;
		private NCAABTeamLookup _NCAABTeamLookup;
		private WeeklyLiteCollege _NCAABWeeklyLite;
		private TeamSchedules _NCAABTeamSchedules;
		private NCAABWPolls _NCAABPolls;
		private List<Conference> _NCAABConferenceList;
		#endregion

		#region NCAAW
		private List<Team> _NCAAWTeamList;
		private NCAAWTeamLookup _NCAAWTeamLookup;
		private WeeklyLiteCollege _NCAAWWeeklyLite;
		private TeamSchedules _NCAAWTeamSchedules;
		private NCAABWPolls _NCAAWPolls;
		private List<Conference> _NCAAWConferenceList;
		#endregion

		#region NASCAR
		/// <summary>
		/// Set to null explicitly, the same as the default, and filled on first property access.
		/// </summary>
		private NASCARDrivers _NASCARDriversRank = null;
		private NASCAREvents _NASCAREvents = null;
		private List<NASCARRaceResult> _NASCARRaceResults = null;
		#endregion

		#region F1
		/// <summary>
		/// F1 data is written inside the AUTO section and also, on its own, in the F1 category's
		/// file.
		/// </summary>
		private FormulaDrivers _FormulaDriversRank = null;
		private FormulaEvents _FormulaEvents = null;
		private List<FormulaRaceResult> _FormulaRaceResults = null;
		#endregion

        /// <summary>
        /// Registers the eleven category names; these strings are the keys used by SetDirty,
        /// LoadFromCache, SaveToCache and both curCache switches, and each is also part of the name
        /// handed to CalcCacheFileName.
        /// </summary>
        private SportsCache()
        {
            caches[0] = new CacheCategory("MLB");
            caches[1] = new CacheCategory("NBA");
            caches[2] = new CacheCategory("NHL");
            caches[3] = new CacheCategory("NFL");
            caches[4] = new CacheCategory("AUTO");
            caches[5] = new CacheCategory("NCAAB");
            caches[6] = new CacheCategory("NCAAF");
            caches[7] = new CacheCategory("NCAAW");
            caches[8] = new CacheCategory("SCOREBOARD");
            caches[9] = new CacheCategory("SOCCER");
            caches[10] = new CacheCategory("F1");
        }
		/// <summary>
		/// Creates the singleton on first access without loading any file; callers must still call
		/// LoadFromCache for the categories they need.
		/// </summary>
		public static SportsCache Instance
		{
			get
			{
				if (_SingleInstance == null)
				{
					_SingleInstance = new SportsCache();
				}

				return _SingleInstance;
			}
		}
        /// <summary>
        /// Saves through InternalSaveToCache, which writes only loaded and dirty categories, then
        /// drops the instance; does nothing when no instance exists.
        /// </summary>
        public static void Unload()
        {
            if (_SingleInstance != null)
            {
                _SingleInstance.InternalSaveToCache();
                _SingleInstance = null;
            }
        }

		#region Cache Code

        /// <summary>
        /// Attempts a load for every registered category in array order and returns true regardless
        /// of the individual results; categories already loaded are skipped inside
        /// LoadFromCache(string).
        /// </summary>
        protected bool LoadFromCache()
        {
            Logger.global.info("SportsCache.LoadFromCache()");
            for (int i = 0; i < NumCacheCategories; i++)
                LoadFromCache(caches[i].Name);
            return true;
        }
        /// <summary>
        /// Shorthand that marks a category as changed so that its next save writes it.
        /// </summary>
        public void SetDirty(string category)
        {
            this.SetDirty(category, true);
        }
        /// <summary>
        /// Compares names with case-sensitive Equals and stops at the first match; a name not in
        /// caches changes nothing and raises no error. Passing false hides pending changes from
        /// SaveToCache.
        /// </summary>
        public void SetDirty(string category, bool value)
        {
            for (int i = 0; i < NumCacheCategories; i++)
            {
                if (caches[i].Name.Equals(category))
                {
                    caches[i].Dirty = value;
                    break;
                }
            }
        }
        /// <summary>
        /// Maps a sport to its file category; NASCAR, RACING and FORMULA1 all map to AUTO, whose
        /// section holds both NASCAR and F1 data.
        /// </summary>
        public bool LoadFromCache(SportsConstants.Sport category)
        {
            Logger.global.log(Level.INFO, "SportsCache.LoadFromCache({0})", category);
            string sportCat = string.Empty;
            // A sport with no case here leaves sportCat matching no category, so the call below
            // loads nothing and returns true.
            switch (category)
            {
                case SportsConstants.Sport.NASCAR:
                case SportsConstants.Sport.RACING:
                case SportsConstants.Sport.FORMULA1:
                    sportCat = "AUTO";
                    break;
                case SportsConstants.Sport.MLB:
                    sportCat = "MLB";
                    break;
                case SportsConstants.Sport.NBA:
                    sportCat = "NBA";
                    break;
                case SportsConstants.Sport.NCAAB:
                    sportCat = "NCAAB";
                    break;
                case SportsConstants.Sport.NCAAF:
                    sportCat = "NCAAF";
                    break;
                case SportsConstants.Sport.NCAAW:
                    sportCat = "NCAAW";
                    break;
                case SportsConstants.Sport.NFL:
                    sportCat = "NFL";
                    break;
                case SportsConstants.Sport.NHL:
                    sportCat = "NHL";
                    break;
                case SportsConstants.Sport.SCOREBOARD:
                    sportCat = "SCOREBOARD";
                    break;
                case SportsConstants.Sport.SOCCER:
                    sportCat = "SOCCER";
                    break;
            }
            return this.LoadFromCache(sportCat);
        }
		/// <summary>
		/// Loads one category file at most once per instance. LoadedFromCache is set before the
		/// load, and stays set even when the load fails, so a second call breaks out at once; the
		/// Deserialize_ methods append to existing lists instead of replacing them, so a second
		/// read would duplicate entries. Returns the file tool's Load result, or true when the name
		/// is unknown or the category was already loaded.
		/// </summary>
		public bool LoadFromCache(string category)
		{
			bool retVal = true;

			for (int i = 0; i <= caches.GetUpperBound(0); i++)
			{
				if (category.Equals(caches[i].Name))
				{
					if (caches[i].LoadedFromCache) break;
					caches[i].LoadedFromCache = true;

					// curCache must be set before Load is called because Deserialize picks its
					// section from it.
					curCache = caches[i].Name;
                    CacheFileTool cft = new CacheFileTool(CacheFileTool.CalcCacheFileName(string.Format("sports_{0}", curCache)));
					retVal = cft.Load(this);
					// Freshly loaded data matches the file, so the category starts clean; any
					// dirty mark made before the load is discarded.
					caches[i].Dirty = false;
					break;
				}
			}

			return retVal;
		}
        /// <summary>
        /// Returns false when no instance exists, otherwise the result of InternalSaveToCache,
        /// which is always true.
        /// </summary>
        public static bool SaveToCache()
        {
            if (_SingleInstance != null)
            {
                return _SingleInstance.InternalSaveToCache();
            }
            return false;
        }
        /// <summary>
        /// Calls SaveToCache(string) for each category name its loop visits and returns true; that
        /// call writes a category only when it has been loaded and is dirty.
        /// </summary>
        protected bool InternalSaveToCache()
        {
            Logger.global.info("SportsCache.InternalSaveToCache()");
            for (int i = 0; i < caches.GetUpperBound(0); i++)
            {
                this.SaveToCache(caches[i].Name);
            }
            return true;
        }
        /// <summary>
        /// Writes one category file while holding csSave. An unknown name, a category never loaded
        /// or a clean category is skipped, and the method returns true whether or not anything was
        /// written.
        /// </summary>
        public bool SaveToCache(string category)
        {
            Logger.global.log(Level.INFO, "SportsCache.SaveToCache({0})", category);
            lock (csSave)
            {
                for (int i = 0; i < NumCacheCategories; i++)
                {
                    if (category.Equals(caches[i].Name))
                    {
                        // Requiring a prior load keeps an empty, never-loaded category from
                        // replacing its file on disk.
                        if (!caches[i].LoadedFromCache) break;
                        if (!caches[i].Dirty) break;

                        curCache = caches[i].Name;
                        CacheFileTool cft = new CacheFileTool(CacheFileTool.CalcCacheFileName(string.Format("sports_{0}", curCache)));
                        cft.Save(this);
                        // Clearing Dirty after the write makes a repeated save do nothing until
                        // something marks the category dirty again.
                        caches[i].Dirty = false;
                        break;
                    }
                }
            }

            return true;
        }
		#endregion

		#region common

		/// <summary>
		/// Compares Team.ToString() with the argument exactly and returns the first match or null.
		/// The sport must be one of the seven team sports; for any other, GetTeamList returns null
		/// and the Count access throws NullReferenceException.
		/// </summary>
		public Team GetTeam(SportsConstants.Sport sport, string team)
		{
			List<Team> teamList = GetTeamList(sport);

			for (int i=0; i<teamList.Count; ++i)
			{
				Team t = teamList[i];

				if (t.ToString().Equals(team))
				{
					return t;
				}
			}

			return null;
		}

		/// <summary>
		/// Same scan on TeamID with case-sensitive == comparison, returning null when nothing
		/// matches; GetTeamFromID instead ignores case and returns the unknown-team object.
		/// </summary>
		public Team GetTeamById(SportsConstants.Sport sport, string TeamID)
		{
			List<Team> teamList = GetTeamList(sport);

			for (int i=0; i<teamList.Count; ++i)
			{
				Team t = teamList[i];

				if (t.TeamID == TeamID)
				{
					return t;
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the first team whose City equals the argument exactly; when two teams share a
		/// city, list order decides which one comes back.
		/// </summary>
		public Team GetTeamByCity(SportsConstants.Sport sport, string City)
		{
			List<Team> teamList = GetTeamList(sport);

			for (int i=0; i<teamList.Count; ++i)
			{
				Team t = teamList[i];

				if (t.City == City)
				{
					return t;
				}
			}

			return null;
		}

		/// <summary>
		/// Exact match on Name, first hit wins, null when absent; the same sport precondition as
		/// GetTeam applies.
		/// </summary>
		public Team GetTeamByName(SportsConstants.Sport sport, string Name)
		{
			List<Team> teamList = GetTeamList(sport);

			for (int i=0; i<teamList.Count; ++i)
			{
				Team t = teamList[i];

				if (t.Name == Name)
				{
					return t;
				}
			}

			return null;
		}

		/// <summary>
		/// Maps the seven team sports to their lazily created lists, which are never null; any
		/// other sport, such as NASCAR or SOCCER, yields null, so callers that iterate the result
		/// must not pass those.
		/// </summary>
		public List<Team> GetTeamList(SportsConstants.Sport sport)
		{
			List<Team> teamList = null;

			switch (sport)
			{
				case SportsConstants.Sport.MLB:
					teamList = MLBTeamList;
					break;

				case SportsConstants.Sport.NBA:
					teamList = NBATeamList;
					break;

                case SportsConstants.Sport.NCAAB:
                    teamList = NCAABTeamList;
                    break;

                case SportsConstants.Sport.NCAAF:
                    teamList = NCAAFTeamList;
                    break;

                case SportsConstants.Sport.NCAAW:
                    teamList = NCAAWTeamList;
                    break;

				case SportsConstants.Sport.NFL:
					teamList = NFLTeamList;
					break;

				case SportsConstants.Sport.NHL:
					teamList = NHLTeamList;
					break;
			}

			return teamList;
		}

		/// <summary>
		/// Compares TeamID with string.Compare and ignoreCase true, so "abc" matches a team whose
		/// TeamID is "ABC". Returns Team.GetUnknownTeamObject() rather than null when nothing
		/// matches; a non-team sport still throws in the foreach.
		/// </summary>
		public Team GetTeamFromID(SportsConstants.Sport sport, string teamID)
		{
			List<Team> teamlist = GetTeamList(sport);

			foreach (Team t in teamlist)
			{
				if (string.Compare(t.TeamID, teamID, true) == 0)
				{
					return t;
				}
			}

			return Team.GetUnknownTeamObject();
		}				

		/// <summary>
		/// Returns the schedules object of one of the seven team sports, creating it and its lookup
		/// on first use; other sports yield null.
		/// </summary>
		public TeamSchedules GetTeamFullSchedules(SportsConstants.Sport sport)
		{
			TeamSchedules retSchedules = null;

			switch (sport)
			{
				case SportsConstants.Sport.MLB:
					retSchedules = MLBTeamSchedules;	
					break;
						
				case SportsConstants.Sport.NBA:
					retSchedules = NBATeamSchedules;	
					break;
						
                case SportsConstants.Sport.NCAAB:
                    retSchedules = NCAABTeamSchedules;	
                    break;
						
				case SportsConstants.Sport.NCAAF:
					retSchedules = NCAAFTeamSchedules;	
					break;
						
                case SportsConstants.Sport.NCAAW:
                    retSchedules = NCAAWTeamSchedules;	
                    break;
						
				case SportsConstants.Sport.NFL:
					retSchedules = NFLTeamSchedules;	
					break;
						
				case SportsConstants.Sport.NHL:
					retSchedules = NHLTeamSchedules;	
					break;
			}
			return retSchedules;
		}

		/// <summary>
		/// Only the three college sports keep conference lists; any other sport yields null.
		/// </summary>
		public List<Conference> GetConferenceList(SportsConstants.Sport sport)
		{
			List<Conference> confList = null;

			switch (sport)
			{
				case SportsConstants.Sport.NCAAB:
					confList = NCAABConferenceList;
					break;

				case SportsConstants.Sport.NCAAF:
					confList = NCAAFConferenceList;
					break;

				case SportsConstants.Sport.NCAAW:
					confList = NCAAWConferenceList;
					break;
			}

			return confList;
		}

		/// <summary>
		/// Case-insensitive ConferenceID match that returns null when absent. A non-college sport
		/// makes GetConferenceList return null, and the foreach then throws NullReferenceException.
		/// </summary>
		public Conference GetConferenceFromID(SportsConstants.Sport sport, string confID)
		{
			List<Conference> confList = GetConferenceList(sport);

			foreach (Conference c in confList)
			{
				if (string.Compare(c.ConferenceID, confID, true) == 0)
				{
					return c;
				}
			}

			return null;
		}

		#endregion

		/// <summary>
		/// Marks SCOREBOARD dirty before appending so the next save writes the new item; the mark
		/// only leads to a write once the SCOREBOARD category has been loaded.
		/// </summary>
		public void AddScoreboardItem(ScoreboardItem item)
		{
			SetDirty("SCOREBOARD");
			ScoreboardItems.Add(item);
		}
        /// <summary>
        /// Empties the in-memory list only; the SCOREBOARD dirty flag is left as it was.
        /// </summary>
        public void ClearScoreboardCache()
        {
            ScoreboardItems.Clear();
        }
		/// <summary>
		/// Builds one category per run of consecutive items with the same sport, in list order.
		/// Starting from UNINITIALIZED makes the first item open a category. Items are not sorted,
		/// so sports [NFL, NFL, NBA, NFL] give categories NFL, NBA, NFL; only input grouped by
		/// sport gives one category per sport.
		/// </summary>
		public List<ScoreboardCategory> GetScoreboardCategories()
		{
			List<ScoreboardCategory> scList = new List<ScoreboardCategory>();

			SportsConstants.Sport lastSport = SportsConstants.Sport.UNINITIALIZED;

			for (int i=0; i<ScoreboardItems.Count; ++i)
			{
				ScoreboardItem item = ScoreboardItems[i];

				if (item.SportCategory != lastSport)
				{
					ScoreboardCategory sc = new ScoreboardCategory(item.SportCategory);

					scList.Add(sc);

					lastSport = item.SportCategory;
				}
			}

			return scList;
		}

		/// <summary>
		/// Returns a new list holding one sport's items in stored order, or an empty list, not
		/// null, when none match.
		/// </summary>
		public List<ScoreboardItem> GetScoreboardScores(SportsConstants.Sport sport)
		{
			List<ScoreboardItem> list = new List<ScoreboardItem>();

			for (int i=0; i<ScoreboardItems.Count; ++i)
			{
				ScoreboardItem item = ScoreboardItems[i];

				if (item.SportCategory == sport)
				{
					list.Add(item);
				}
			}

			return list;
		}

        public void UpdateScoreboardGames(SupercallProxyServer ps) {
        }

		#region MLB

		/// <summary>
		/// Created empty on first access, so this property never returns null; Deserialize_MLB
		/// fills it from the cache file.
		/// </summary>
		public List<Team> MLBTeamList
		{
			get
			{
				if (_MLBTeamList == null)
				{
					_MLBTeamList = new List<Team>();
				}

				return _MLBTeamList;
			}
		}
		public MLBTeamLookup MLBTeamLookup
		{
			get
			{
				if (_MLBTeamLookup == null)
				{
					_MLBTeamLookup = new MLBTeamLookup();
				}

				return _MLBTeamLookup;
			}
		}
		/// <summary>
		/// Built over MLBTeamLookup, so reading this property also creates the lookup when it is
		/// still null.
		/// </summary>
		public TeamSchedules MLBTeamSchedules
		{
			get
			{
				if (_MLBTeamSchedules == null)
				{
					_MLBTeamSchedules = new TeamSchedules(MLBTeamLookup);
				}

				return _MLBTeamSchedules;
			}
		}
		/// <summary>
		/// Also built over MLBTeamLookup on first access; the MLB section writes and reads it right
		/// after the schedules.
		/// </summary>
		public WeeklyLitePro MLBWeeklyLite
		{
			get
			{
				if (_MLBWeeklyLite == null)
				{
					_MLBWeeklyLite = new WeeklyLitePro(this.MLBTeamLookup);
				}

				return _MLBWeeklyLite;
			}
		}
        /// <summary>
        /// Case-sensitive TeamID scan of MLBTeamList that returns Team.GetUnknownTeamObject() when
        /// nothing matches; reading MLBTeamList in the loop creates the list if it was null.
        /// </summary>
        public Team GetMLBTeam(string TeamID)
        {
            for (int i = 0; i < MLBTeamList.Count; i++)
            {
                Team t = MLBTeamList[i];

                if (t.TeamID == TeamID)
                {
                    return t;
                }
            }

            return Team.GetUnknownTeamObject();
        }

		#endregion

		#region NHL

		/// <summary>
		/// Never null; Deserialize_NHL fills it from the NHL cache file.
		/// </summary>
		public List<Team> NHLTeamList
		{
			get
			{
				if (_NHLTeamList == null)
				{
					_NHLTeamList = new List<Team>();
				}

				return _NHLTeamList;
			}
		}
		public NHLTeamLookup NHLTeamLookup
		{
			get
			{
				if (_NHLTeamLookup == null)
				{
					_NHLTeamLookup = new NHLTeamLookup();
				}

				return _NHLTeamLookup;
			}
		}
		/// <summary>
		/// Built over NHLTeamLookup on first access, creating that lookup too when needed.
		/// </summary>
		public WeeklyLitePro NHLWeeklyLite
		{
			get
			{
				if (_NHLWeeklyLite == null)
				{
					_NHLWeeklyLite = new WeeklyLitePro(this.NHLTeamLookup);
				}

				return _NHLWeeklyLite;
			}
		}
		public TeamSchedules NHLTeamSchedules
		{
			get
			{
				if (_NHLTeamSchedules == null)
				{
					_NHLTeamSchedules = new TeamSchedules(NHLTeamLookup);
				}

				return _NHLTeamSchedules;
			}
		}
        /// <summary>
        /// Case-sensitive TeamID scan that falls back to the unknown-team object instead of null.
        /// </summary>
        public Team GetNHLTeam(string TeamID)
        {
            for (int i = 0; i < NHLTeamList.Count; i++)
            {
                Team t = NHLTeamList[i];

                if (t.TeamID == TeamID)
                {
                    return t;
                }
            }

            return Team.GetUnknownTeamObject();
        }

		#endregion

		#region NBA

		/// <summary>
		/// Never null; Deserialize_NBA fills it from the NBA cache file.
		/// </summary>
		public List<Team> NBATeamList
		{
			get
			{
				if (_NBATeamList == null)
				{
					_NBATeamList = new List<Team>();
				}

				return _NBATeamList;
			}
		}
		public NBATeamLookup NBATeamLookup
		{
			get
			{
				if (_NBATeamLookup == null)
				{
					_NBATeamLookup = new NBATeamLookup();
				}

				return _NBATeamLookup;
			}
		}
		public WeeklyLitePro NBAWeeklyLite
		{
			get
			{
				if (_NBAWeeklyLite == null)
				{
					_NBAWeeklyLite = new WeeklyLitePro(this.NBATeamLookup);
				}

				return _NBAWeeklyLite;
			}
		}
		public TeamSchedules NBATeamSchedules
		{
			get
			{
				if (_NBATeamSchedules == null)
				{
					_NBATeamSchedules = new TeamSchedules(NBATeamLookup);
				}

				return _NBATeamSchedules;
			}
		}
        /// <summary>
        /// Case-sensitive TeamID scan that falls back to the unknown-team object instead of null.
        /// </summary>
        public Team GetNBATeam(string TeamID)
        {
            for (int i = 0; i < NBATeamList.Count; i++)
            {
                Team t = NBATeamList[i];

                if (t.TeamID == TeamID)
                {
                    return t;
                }
            }

            return Team.GetUnknownTeamObject();
        }

		#endregion

		#region NFL

		/// <summary>
		/// Never null; Deserialize_NFL fills it from the NFL cache file.
		/// </summary>
		public List<Team> NFLTeamList
		{
			get
			{
				if (_NFLTeamList == null)
				{
					_NFLTeamList = new List<Team>();
				}

				return _NFLTeamList;
			}
		}
		public NFLTeamLookup NFLTeamLookup
		{
			get
			{
				if (_NFLTeamLookup == null)
				{
					_NFLTeamLookup = new NFLTeamLookup();
				}

				return _NFLTeamLookup;
			}
		}
		public WeeklyLitePro NFLWeeklyLite
		{
			get
			{
				if (_NFLWeeklyLite == null)
				{
					_NFLWeeklyLite = new WeeklyLitePro(this.NFLTeamLookup);
				}

				return _NFLWeeklyLite;
			}
		}
		public TeamSchedules NFLTeamSchedules
		{
			get
			{
				if (_NFLTeamSchedules == null)
				{
					_NFLTeamSchedules = new TeamSchedules(NFLTeamLookup);
				}

				return _NFLTeamSchedules;
			}
		}
        /// <summary>
        /// Case-sensitive TeamID scan that falls back to the unknown-team object instead of null.
        /// </summary>
        public Team GetNFLTeam(string TeamID)
        {
            for (int i = 0; i < NFLTeamList.Count; i++)
            {
                Team t = NFLTeamList[i];

                if (t.TeamID == TeamID)
                {
                    return t;
                }
            }

            return Team.GetUnknownTeamObject();
        }

		#endregion

		#region NCAAF

		public List<Team> NCAAFTeamList
		{
			get
			{
				if (_NCAAFTeamList == null)
				{
					_NCAAFTeamList = new List<Team>();
				}

				return _NCAAFTeamList;
			}
		}
		public NCAAFTeamLookup NCAAFTeamLookup
		{
			get
			{
				if (_NCAAFTeamLookup == null)
				{
					_NCAAFTeamLookup = new NCAAFTeamLookup();
				}

				return _NCAAFTeamLookup;
			}
		}
		/// <summary>
		/// College sports use WeeklyLiteCollege, built over the sport's own lookup on first access.
		/// </summary>
		public WeeklyLiteCollege NCAAFWeeklyLite
		{
			get
			{
				if (_NCAAFWeeklyLite == null)
				{
					_NCAAFWeeklyLite = new WeeklyLiteCollege(this.NCAAFTeamLookup);
				}

				return _NCAAFWeeklyLite;
			}
		}
		public TeamSchedules NCAAFTeamSchedules
		{
			get
			{
				if (_NCAAFTeamSchedules == null)
				{
					_NCAAFTeamSchedules = new TeamSchedules(NCAAFTeamLookup);
				}

				return _NCAAFTeamSchedules;
			}
		}
		/// <summary>
		/// Unlike the NCAAB and NCAAW polls, this one is created without a team lookup.
		/// </summary>
		public NCAAFPolls NCAAFPolls
		{
			get
			{
				if (_NCAAFPolls == null)
				{
					_NCAAFPolls = new NCAAFPolls();
				}

				return _NCAAFPolls;
			}
		}
		/// <summary>
		/// Read by GetConferenceList and GetConferenceFromID; filled by Deserialize_NCAAF and never
		/// null.
		/// </summary>
		public List<Conference> NCAAFConferenceList
		{
			get
			{
				if (_NCAAFConferenceList == null)
				{
					_NCAAFConferenceList = new List<Conference>();
				}

				return _NCAAFConferenceList;
			}
		}
        /// <summary>
        /// Case-sensitive TeamID scan that falls back to the unknown-team object instead of null.
        /// </summary>
        public Team GetNCAAFTeam(string TeamID)
        {
            for (int i = 0; i < NCAAFTeamList.Count; i++)
            {
                Team t = NCAAFTeamList[i];

                if (t.TeamID == TeamID)
                {
                    return t;
                }
            }

            return Team.GetUnknownTeamObject();
        }

		#endregion

		#region NCAAB

		public List<Team> NCAABTeamList
		{
			get
			{
				if (_NCAABTeamList == null)
				{
					_NCAABTeamList = new List<Team>();
				}

				return _NCAABTeamList;
			}
		}
		public NCAABTeamLookup NCAABTeamLookup
		{
			get
			{
				if (_NCAABTeamLookup == null)
				{
					_NCAABTeamLookup = new NCAABTeamLookup();
				}

				return _NCAABTeamLookup;
			}
		}
		public WeeklyLiteCollege NCAABWeeklyLite
		{
			get
			{
				if (_NCAABWeeklyLite == null)
				{
					_NCAABWeeklyLite = new WeeklyLiteCollege(this.NCAABTeamLookup);
				}

				return _NCAABWeeklyLite;
			}
		}
		public TeamSchedules NCAABTeamSchedules
		{
			get
			{
				if (_NCAABTeamSchedules == null)
				{
					_NCAABTeamSchedules = new TeamSchedules(NCAABTeamLookup);
				}

				return _NCAABTeamSchedules;
			}
		}
		/// <summary>
		/// NCAABWPolls is built over NCAABTeamLookup here and over NCAAWTeamLookup for NCAAW, so
		/// one type serves both sports, each with its own lookup.
		/// </summary>
		public NCAABWPolls NCAABPolls
		{
			get
			{
				if (_NCAABPolls == null)
				{
					_NCAABPolls = new NCAABWPolls(NCAABTeamLookup);
				}

				return _NCAABPolls;
			}
		}
		public List<Conference> NCAABConferenceList
		{
			get
			{
				if (_NCAABConferenceList == null)
				{
					_NCAABConferenceList = new List<Conference>();
				}

				return _NCAABConferenceList;
			}
		}
        /// <summary>
        /// Case-sensitive TeamID scan that falls back to the unknown-team object instead of null.
        /// </summary>
        public Team GetNCAABTeam(string TeamID)
        {
            for (int i = 0; i < NCAABTeamList.Count; i++)
            {
                Team t = NCAABTeamList[i];

                if (t.TeamID == TeamID)
                {
                    return t;
                }
            }

            return Team.GetUnknownTeamObject();
        }

		#endregion

		#region NCAAW

		public List<Team> NCAAWTeamList
		{
			get
			{
				if (_NCAAWTeamList == null)
				{
					_NCAAWTeamList = new List<Team>();
				}

				return _NCAAWTeamList;
			}
		}
		public NCAAWTeamLookup NCAAWTeamLookup
		{
			get
			{
				if (_NCAAWTeamLookup == null)
				{
					_NCAAWTeamLookup = new NCAAWTeamLookup();
				}

				return _NCAAWTeamLookup;
			}
		}
		public WeeklyLiteCollege NCAAWWeeklyLite
		{
			get
			{
				if (_NCAAWWeeklyLite == null)
				{
					_NCAAWWeeklyLite = new WeeklyLiteCollege(this.NCAAWTeamLookup);
				}

				return _NCAAWWeeklyLite;
			}
		}
		public TeamSchedules NCAAWTeamSchedules
		{
			get
			{
				if (_NCAAWTeamSchedules == null)
				{
					_NCAAWTeamSchedules = new TeamSchedules(NCAAWTeamLookup);
				}

				return _NCAAWTeamSchedules;
			}
		}
		/// <summary>
		/// Same poll type as NCAABPolls but bound to the NCAAW lookup; reading it creates that
		/// lookup if needed.
		/// </summary>
		public NCAABWPolls NCAAWPolls
		{
			get
			{
				if (_NCAAWPolls == null)
				{
					_NCAAWPolls = new NCAABWPolls(NCAAWTeamLookup);
				}

				return _NCAAWPolls;
			}
		}
		public List<Conference> NCAAWConferenceList
		{
			get
			{
				if (_NCAAWConferenceList == null)
				{
					_NCAAWConferenceList = new List<Conference>();
				}

				return _NCAAWConferenceList;
			}
		}
        /// <summary>
        /// Case-sensitive TeamID scan that falls back to the unknown-team object instead of null.
        /// </summary>
        public Team GetNCAAWTeam(string TeamID)
        {
            for (int i = 0; i < NCAAWTeamList.Count; i++)
            {
                Team t = NCAAWTeamList[i];

                if (t.TeamID == TeamID)
                {
                    return t;
                }
            }

            return Team.GetUnknownTeamObject();
        }

		#endregion

		#region NASCAR

		/// <summary>
		/// Created on first access; Deserialize_AUTO reads into this object, so it is written and
		/// read as the first item of the AUTO section.
		/// </summary>
		public NASCARDrivers NASCARDriversRank
		{
			get
			{
				if (_NASCARDriversRank == null)
				{
					_NASCARDriversRank = new NASCARDrivers();
				}

				return _NASCARDriversRank;
			}
		}

		public NASCAREvents NASCAREvents
		{
			get
			{
				if (_NASCAREvents == null)
				{
					_NASCAREvents = new NASCAREvents();
				}

				return _NASCAREvents;
			}
		}

		/// <summary>
		/// Holds results kept by CacheRaceResult and those read from the AUTO section; never null.
		/// </summary>
		public List<NASCARRaceResult> NASCARRaceResults
		{
			get
			{
				if (_NASCARRaceResults == null)
				{
					_NASCARRaceResults = new List<NASCARRaceResult>();
				}

				return _NASCARRaceResults;
			}
		}

		#endregion
		#region FORMULA 1

		public FormulaDrivers FormulaDriversRank
		{
			get
			{
				if (_FormulaDriversRank == null)
				{
					_FormulaDriversRank = new FormulaDrivers();
				}

				return _FormulaDriversRank;
			}
		}

		public FormulaEvents FormulaEvents
		{
			get
			{
				if (_FormulaEvents == null)
				{
					_FormulaEvents = new FormulaEvents();
				}

				return _FormulaEvents;
			}
		}

		/// <summary>
		/// Filled from both the AUTO section and the F1 section, which both call Deserialize_F1.
		/// </summary>
		public List<FormulaRaceResult> FormulaRaceResults
		{
			get
			{
				if (_FormulaRaceResults == null)
				{
					_FormulaRaceResults = new List<FormulaRaceResult>();
				}

				return _FormulaRaceResults;
			}
		}

		#endregion

		/// <summary>
		/// Linear scan of NASCAREvents.Events comparing EventId with Equals; returns the first
		/// match, or null when there is none.
		/// </summary>
		public NASCAREvent GetNASCAREventFromId(string EventId)
		{
			for (int i=0; i<this.NASCAREvents.Events.Count; ++i)
			{
				NASCAREvent e = this.NASCAREvents.Events[i];

				if (e.EventId.Equals(EventId))
				{
					return e;
				}
			}

			return null;
		}
		/// <summary>
		/// Both race name and race code must match exactly; returns the first such result, or null.
		/// </summary>
		public NASCARRaceResult GetRaceResult(string RaceName, string RaceCode)
		{
			for (int i = 0; i < NASCARRaceResults.Count; i++)
			{
				NASCARRaceResult rr = NASCARRaceResults[i];

				if (rr._RaceCode == RaceCode && rr._RaceName == RaceName)
				{
					return rr;
				}
			}

			return null;
		}
		/// <summary>
		/// Replaces any stored result with the same race name and code: the first match is removed
		/// and the new result appended, so a replaced race moves to the end of the list. Marks AUTO
		/// dirty because NASCAR results are saved in that section.
		/// </summary>
		public void CacheRaceResult(NASCARRaceResult r)
		{
			for (int i = 0; i < NASCARRaceResults.Count; i++)
			{
				NASCARRaceResult rr = NASCARRaceResults[i];

				if (r._RaceName == rr._RaceName && r._RaceCode == rr._RaceCode)
				{
					// Breaking right after Remove keeps the loop from going on over indexes that
					// have just shifted.
					NASCARRaceResults.Remove(rr);
					break;
				}
			}

			Instance.SetDirty("AUTO");
			NASCARRaceResults.Add(r);
		}
		/// <summary>
		/// Linear scan of FormulaEvents.Events by EventId; returns null when nothing matches.
		/// </summary>
		public FormulaEvent GetFormulaEventFromId(string EventId)
		{
			for (int i = 0; i < this.FormulaEvents.Events.Count; ++i)
			{
				FormulaEvent e = this.FormulaEvents.Events[i];

				if (e.EventId.Equals(EventId))
				{
					return e;
				}
			}

			return null;
		}
		/// <summary>
		/// Both race name and race code must match exactly; returns the first such result, or null.
		/// </summary>
		public FormulaRaceResult GetFormulaRaceResult(string RaceName, string RaceCode)
		{
			for (int i = 0; i < FormulaRaceResults.Count; i++)
			{
				FormulaRaceResult rr = FormulaRaceResults[i];

				if (rr._RaceCode == RaceCode && rr._RaceName == RaceName)
				{
					return rr;
				}
			}

			return null;
		}
		/// <summary>
		/// Same replace-and-append rule as CacheRaceResult; F1 results are written inside the AUTO
		/// section, so AUTO, not F1, is the category marked dirty.
		/// </summary>
		public void CacheFormulaRaceResult(FormulaRaceResult r)
		{
			for (int i = 0; i < FormulaRaceResults.Count; i++)
			{
				FormulaRaceResult rr = FormulaRaceResults[i];

				if (r._RaceName == rr._RaceName && r._RaceCode == rr._RaceCode)
				{
					FormulaRaceResults.Remove(rr);
					break;
				}
			}

			Instance.SetDirty("AUTO");
			FormulaRaceResults.Add(r);
		}

		#region cache - _SCOREBOARD

		/// <summary>
		/// SCOREBOARD layout: Int32 interval, Int64 ticks of LastUpdatedScoreboard, Int32 item
		/// count, then each item; Deserialize_SCOREBOARD reads in the same order.
		/// </summary>
		protected bool Serialize_SCOREBOARD(BinaryWriter writer)
		{
			writer.Write(ScoreboardUpdateInterval);
			writer.Write(LastUpdatedScoreboard.Ticks);

			writer.Write(ScoreboardItems.Count);
			for (int i = 0; i < ScoreboardItems.Count; i++)
			{
				ScoreboardItems[i].Serialize(writer);
			}			

			return true;
		}

		/// <summary>
		/// Catches its own exceptions, logs a warning and returns false. Items are appended to the
		/// existing list, which relies on LoadFromCache reading this section at most once.
		/// </summary>
		public bool Deserialize_SCOREBOARD(BinaryReader reader, string version)
		{
			bool retVal = true;
			try
			{
				ScoreboardUpdateInterval = reader.ReadInt32();
				long l = reader.ReadInt64();
				LastUpdatedScoreboard = new DateTime( l );

				int count = reader.ReadInt32();
				// Setting Capacity throws ArgumentOutOfRangeException when count is negative or
				// below the list's current Count; that exception ends up in the catch below.
				ScoreboardItems.Capacity = count;
				for (int i = 0; i < count; i++)
				{
					ScoreboardItem item = new ScoreboardItem();
					// The first item that reports failure stops the loop and is not added; items
					// read before it stay in the list, and the method returns false.
					retVal = item.Deserialize( reader, version );

					if (!retVal) 
						break;

					ScoreboardItems.Add(item);
				}
			}
			catch
			{
                Logger.global.warning("SportsCache.Deserialize_SCOREBOARD exception");
				retVal = false;	
			}			

			return retVal;
		}

		#endregion

		#region cache - _MLB

		/// <summary>
		/// MLB layout: team count and teams, standings timestamp, count and entries, wild-card
		/// timestamp, count and entries, schedules, weekly summary, then a GameCache block tagged
		/// "MLB". Both timestamps go through BinaryWriter.Write(string), which throws on null.
		/// Deserialize_MLB must read exactly this order, or every later field is misread.
		/// </summary>
		protected bool Serialize_MLB(BinaryWriter writer)
		{
			// cache MLB_TEAMLIST
			writer.Write(this.MLBTeamList.Count);
			for (int i = 0; i < this.MLBTeamList.Count; i++)
			{
				this.MLBTeamList[i].Serialize(writer);
			}

            // MLB_CONFERENCE_STANDINGS
            writer.Write(MLBConferenceStandings.Instance.MLBConferenceStandingsTimeStamp);
            writer.Write(MLBConferenceStandings.Instance.ConferenceStandings.Count);
            for (int i = 0; i < MLBConferenceStandings.Instance.ConferenceStandings.Count; i++)
            {
                MLBConferenceStandings.Instance.ConferenceStandings[i].Serialize(writer);
            }

			// MLB_WILD_CARD_STANDINGS
			writer.Write(MLBConferenceStandings.Instance.MLBWildCardStandingsTimeStamp);
			writer.Write(MLBConferenceStandings.Instance.WildCardStandings.Count);
			for (int i = 0; i < MLBConferenceStandings.Instance.WildCardStandings.Count; i++)
			{
				MLBConferenceStandings.Instance.WildCardStandings[i].Serialize(writer);
			}

			this.MLBTeamSchedules.Serialize(writer);

			this.MLBWeeklyLite.Serialize(writer);

			// A new GameCache writes its own block last; the reader builds a fresh GameCache to
			// consume it at the same position.
			GameCache g = new GameCache();
			g.Serialize(writer, "MLB");
			
			return true;
		}

		/// <summary>
		/// Reads the layout written by Serialize_MLB and returns true; exceptions propagate to
		/// Deserialize, which logs them and returns false. Standings are appended to the lists on
		/// MLBConferenceStandings.Instance.
		/// </summary>
		public bool Deserialize_MLB(BinaryReader reader, string version)
		{
			int count = reader.ReadInt32();
			this.MLBTeamList.Capacity = count;
			// A fresh lookup filters teams: a cached team is kept only when the lookup returns,
			// for its ID, a team whose TeamID is "-1".
			MLBTeamLookup lookup = new MLBTeamLookup();
			for (int i = 0; i < count; i++)
			{
				// Every counted Team is read from the stream even when it is then discarded, so
				// the reader stays aligned with the standings that follow.
				Team team = new Team(SportsConstants.Sport.MLB, reader, version);
				if (lookup.GetTeam(team.TeamID).TeamID.Equals("-1"))
				{
					this.MLBTeamList.Add(team);
				}
			}

			// MLB_CONFERENCE_STANDINGS
            MLBConferenceStandings.Instance.MLBConferenceStandingsTimeStamp = reader.ReadString();
            count = reader.ReadInt32();
            // Standings are added to the shared singleton's list, not to a field of this class; if
            // that list already holds more than count entries, this Capacity assignment throws.
            MLBConferenceStandings.Instance.ConferenceStandings.Capacity = count;
            for (int i = 0; i < count; i++)
            {
                ConferenceStandings conf = new ConferenceStandings(SportsConstants.Sport.MLB);
                conf.Deserialize(reader, version);
                MLBConferenceStandings.Instance.ConferenceStandings.Add(conf);
            }

			// MLB_WILD_CARD_STANDINGS
            MLBConferenceStandings.Instance.MLBWildCardStandingsTimeStamp = reader.ReadString();
			count = reader.ReadInt32();
            MLBConferenceStandings.Instance.WildCardStandings.Capacity = count;
			for (int i = 0; i < count; i++)
			{
				ConferenceStandings wcs = new ConferenceStandings(SportsConstants.Sport.MLB);
				wcs.Deserialize(reader, version);
                MLBConferenceStandings.Instance.WildCardStandings.Add(wcs);
			}


			this.MLBTeamSchedules.Deserialize(reader, version);

			this.MLBWeeklyLite.Deserialize(reader, version);

			GameCache g = new GameCache();
			g.Deserialize(reader, version);			


			return true;
		}

		#endregion

		#region cache - _NBA

		/// <summary>
		/// Same layout as Serialize_MLB, taking standings from NBAConferenceStandings.Instance and
		/// tagging the game cache block "NBA".
		/// </summary>
		protected bool Serialize_NBA(BinaryWriter writer)
		{
			// cache NBA_TEAMLIST
			writer.Write(this.NBATeamList.Count);
			for (int i = 0; i < this.NBATeamList.Count; i++)
			{
				this.NBATeamList[i].Serialize(writer);
			}

			// NBA_CONFERENCE_STANDINGS
            writer.Write(NBAConferenceStandings.Instance.NBAConferenceStandingsTimeStamp);
			writer.Write(NBAConferenceStandings.Instance.ConferenceStandings.Count);
			for (int i = 0; i < NBAConferenceStandings.Instance.ConferenceStandings.Count; i++)
			{
				NBAConferenceStandings.Instance.ConferenceStandings[i].Serialize(writer);
			}

			// NBA_WILD_CARD_STANDINGS
            writer.Write(NBAConferenceStandings.Instance.NBAWildCardStandingsTimeStamp);
			writer.Write(NBAConferenceStandings.Instance.WildCardStandings.Count);
			for (int i = 0; i < NBAConferenceStandings.Instance.WildCardStandings.Count; i++)
			{
				NBAConferenceStandings.Instance.WildCardStandings[i].Serialize(writer);
			}

			this.NBATeamSchedules.Serialize(writer);

			this.NBAWeeklyLite.Serialize(writer);

			GameCache g = new GameCache();
			g.Serialize(writer, "NBA");	
			
			return true;
		}

		/// <summary>
		/// Mirror of Serialize_NBA, with the same team filtering through a fresh NBATeamLookup and
		/// the same reading of every counted team.
		/// </summary>
		public bool Deserialize_NBA(BinaryReader reader, string version)
		{
			int count = reader.ReadInt32();
			this.NBATeamList.Capacity = count;
			NBATeamLookup lookup = new NBATeamLookup();
			for (int i = 0; i < count; i++)
			{
				Team team = new Team(SportsConstants.Sport.NBA, reader, version);
				if (lookup.GetTeam(team.TeamID).TeamID.Equals("-1"))
				{
					this.NBATeamList.Add(team);
				}
			}

			// NBA_CONFERENCE_STANDINGS
            NBAConferenceStandings.Instance.NBAConferenceStandingsTimeStamp = reader.ReadString();
			count = reader.ReadInt32();
			NBAConferenceStandings.Instance.ConferenceStandings.Capacity = count;
			for (int i = 0; i < count; i++)
			{
				ConferenceStandings conf = new ConferenceStandings(SportsConstants.Sport.NBA);
				conf.Deserialize(reader, version);
				NBAConferenceStandings.Instance.ConferenceStandings.Add(conf);
			}

			// NBA_WILD_CARD_STANDINGS
            NBAConferenceStandings.Instance.NBAWildCardStandingsTimeStamp = reader.ReadString();
			count = reader.ReadInt32();
			NBAConferenceStandings.Instance.WildCardStandings.Capacity = count;
			for (int i = 0; i < count; i++)
			{
				ConferenceStandings wcs = new ConferenceStandings(SportsConstants.Sport.NBA);
				wcs.Deserialize(reader, version);
				NBAConferenceStandings.Instance.WildCardStandings.Add(wcs);
			}

			this.NBATeamSchedules.Deserialize(reader, version);

			this.NBAWeeklyLite.Deserialize(reader, version);

			GameCache g = new GameCache();
			g.Deserialize(reader, version);


			return true;
		}

		#endregion

		#region cache - _NHL

		/// <summary>
		/// Same layout as Serialize_MLB, taking standings from NHLConferenceStandings.Instance and
		/// tagging the game cache block "NHL".
		/// </summary>
		protected bool Serialize_NHL(BinaryWriter writer)
		{
			// cache NHL_TEAMLIST
			writer.Write(this.NHLTeamList.Count);
			for (int i = 0; i < this.NHLTeamList.Count; i++)
			{
				this.NHLTeamList[i].Serialize(writer);
			}

			// NHL_CONFERENCE_STANDINGS
            writer.Write(NHLConferenceStandings.Instance.NHLConferenceStandingsTimeStamp);
			writer.Write(NHLConferenceStandings.Instance.ConferenceStandings.Count);
			for (int i = 0; i < NHLConferenceStandings.Instance.ConferenceStandings.Count; i++)
			{
				NHLConferenceStandings.Instance.ConferenceStandings[i].Serialize(writer);
			}

			// NHL_WILD_CARD_STANDINGS
            writer.Write(NHLConferenceStandings.Instance.NHLWildCardStandingsTimeStamp);
			writer.Write(NHLConferenceStandings.Instance.WildCardStandings.Count);
			for (int i = 0; i < NHLConferenceStandings.Instance.WildCardStandings.Count; i++)
			{
				NHLConferenceStandings.Instance.WildCardStandings[i].Serialize(writer);
			}

			this.NHLTeamSchedules.Serialize(writer);

			this.NHLWeeklyLite.Serialize(writer);

			GameCache g = new GameCache();
			g.Serialize(writer, "NHL");

			return true;
		}

		/// <summary>
		/// Mirror of Serialize_NHL, with team filtering through a fresh NHLTeamLookup.
		/// </summary>
		public bool Deserialize_NHL(BinaryReader reader, string version)
		{
			int count = reader.ReadInt32();
			this.NHLTeamList.Capacity = count;
			NHLTeamLookup lookup = new NHLTeamLookup();
			for (int i = 0; i < count; i++)
			{
				Team team = new Team(SportsConstants.Sport.NHL, reader, version);
				if (lookup.GetTeam(team.TeamID).TeamID.Equals("-1"))
				{
					this.NHLTeamList.Add(team);
				}
			}

			// NHL_CONFERENCE_STANDINGS
            NHLConferenceStandings.Instance.NHLConferenceStandingsTimeStamp = reader.ReadString();
			count = reader.ReadInt32();
			NHLConferenceStandings.Instance.ConferenceStandings.Capacity = count;
			for (int i = 0; i < count; i++)
			{
				ConferenceStandings conf = new ConferenceStandings(SportsConstants.Sport.NHL);
				conf.Deserialize(reader, version);
				NHLConferenceStandings.Instance.ConferenceStandings.Add(conf);
			}

			// NHL_WILD_CARD_STANDINGS
            NHLConferenceStandings.Instance.NHLWildCardStandingsTimeStamp = reader.ReadString();
			count = reader.ReadInt32();
			NHLConferenceStandings.Instance.WildCardStandings.Capacity = count;
			for (int i = 0; i < count; i++)
			{
				ConferenceStandings wcs = new ConferenceStandings(SportsConstants.Sport.NHL);
				wcs.Deserialize(reader, version);
				NHLConferenceStandings.Instance.WildCardStandings.Add(wcs);
			}

			this.NHLTeamSchedules.Deserialize(reader, version);

			this.NHLWeeklyLite.Deserialize(reader, version);

			GameCache g = new GameCache();
			g.Deserialize(reader, version);


			return true;
		}

		#endregion

		#region cache - _NFL

		/// <summary>
		/// Same layout as Serialize_MLB, taking standings from NFLConferenceStandings.Instance and
		/// tagging the game cache block "NFL".
		/// </summary>
		protected bool Serialize_NFL(BinaryWriter writer)
		{
			// cache NFL_TEAMLIST
			writer.Write(this.NFLTeamList.Count);
			for (int i = 0; i < this.NFLTeamList.Count; i++)
			{
				this.NFLTeamList[i].Serialize(writer);
			}

			// NFL_CONFERENCE_STANDINGS
            writer.Write(NFLConferenceStandings.Instance.NFLConferenceStandingsTimeStamp);
			writer.Write(NFLConferenceStandings.Instance.ConferenceStandings.Count);
			for (int i = 0; i < NFLConferenceStandings.Instance.ConferenceStandings.Count; i++)
			{
				NFLConferenceStandings.Instance.ConferenceStandings[i].Serialize(writer);
			}

			// NFL_WILD_CARD_STANDINGS
            writer.Write(NFLConferenceStandings.Instance.NFLWildCardStandingsTimeStamp);
			writer.Write(NFLConferenceStandings.Instance.WildCardStandings.Count);
			for (int i = 0; i < NFLConferenceStandings.Instance.WildCardStandings.Count; i++)
			{
				NFLConferenceStandings.Instance.WildCardStandings[i].Serialize(writer);
			}

			this.NFLTeamSchedules.Serialize(writer);

			this.NFLWeeklyLite.Serialize(writer);

			GameCache g = new GameCache();
			g.Serialize(writer, "NFL");

			return true;
		}

		/// <summary>
		/// Mirror of Serialize_NFL, with team filtering through a fresh NFLTeamLookup.
		/// </summary>
		public bool Deserialize_NFL(BinaryReader reader, string version)
		{
			int count = reader.ReadInt32();
			this.NFLTeamList.Capacity = count;
			NFLTeamLookup lookup = new NFLTeamLookup();
			for (int i = 0; i < count; i++)
			{
				Team team = new Team(SportsConstants.Sport.NFL, reader, version);
				if (lookup.GetTeam(team.TeamID).TeamID.Equals("-1"))
				{
					this.NFLTeamList.Add(team);
				}
			}

			// NFL_CONFERENCE_STANDINGS
            NFLConferenceStandings.Instance.NFLConferenceStandingsTimeStamp = reader.ReadString();
			count = reader.ReadInt32();
			NFLConferenceStandings.Instance.ConferenceStandings.Capacity = count;
			for (int i = 0; i < count; i++)
			{
				ConferenceStandings conf = new ConferenceStandings(SportsConstants.Sport.NFL);
				conf.Deserialize(reader, version);
				NFLConferenceStandings.Instance.ConferenceStandings.Add(conf);
			}

			// NFL_WILD_CARD_STANDINGS
            NFLConferenceStandings.Instance.NFLWildCardStandingsTimeStamp = reader.ReadString();
			count = reader.ReadInt32();
			NFLConferenceStandings.Instance.WildCardStandings.Capacity = count;
			for (int i = 0; i < count; i++)
			{
				ConferenceStandings wcs = new ConferenceStandings(SportsConstants.Sport.NFL);
				wcs.Deserialize(reader, version);
				NFLConferenceStandings.Instance.WildCardStandings.Add(wcs);
			}

			this.NFLTeamSchedules.Deserialize(reader, version);

			this.NFLWeeklyLite.Deserialize(reader, version);

			GameCache g = new GameCache();
			g.Deserialize(reader, version);

			return true;
		}

		#endregion

		#region cache - _AUTO

		/// <summary>
		/// AUTO layout: NASCAR driver ranking, events, result count and results, then the whole F1
		/// block from Serialize_F1. The F1 category's own file holds only that F1 block.
		/// </summary>
		protected bool Serialize_AUTO(BinaryWriter writer)
		{
			NASCARDriversRank.Serialize(writer);
			NASCAREvents.Serialize(writer);

			writer.Write(NASCARRaceResults.Count);
			for (int i = 0; i < NASCARRaceResults.Count; i++)
			{
				NASCARRaceResults[i].Serialize(writer);
			}

			Serialize_F1(writer);

			return true;
		}

		/// <summary>
		/// Reads the NASCAR part, then F1 through Deserialize_F1. When both the AUTO and F1 files
		/// are loaded, F1 results from both are appended to the same FormulaRaceResults list.
		/// </summary>
		public bool Deserialize_AUTO(BinaryReader reader, string version)
		{
			NASCARDriversRank.Deserialize(reader, version);
			NASCAREvents.Deserialize(reader, version);

			int iCount = reader.ReadInt32();
			NASCARRaceResults.Capacity = iCount;
			for (int i = 0; i < iCount; i++)
			{
				NASCARRaceResult rr = new NASCARRaceResult();

				rr.Deserialize(reader, version);

				NASCARRaceResults.Add(rr);
			}

			Deserialize_F1(reader, version);

			return true;
		}

		#endregion

		#region cache - _F1

		/// <summary>
		/// F1 layout: driver ranking, events, Int32 result count, then each result; used both as
		/// the whole F1 section and as the tail of the AUTO section.
		/// </summary>
		protected bool Serialize_F1(BinaryWriter writer)
		{
			FormulaDriversRank.Serialize(writer);
			FormulaEvents.Serialize(writer);

			writer.Write(FormulaRaceResults.Count);
			for (int i = 0; i < FormulaRaceResults.Count; i++)
			{
				FormulaRaceResults[i].Serialize(writer);
			}

			return true;
		}

		/// <summary>
		/// Returns true unconditionally; a read failure surfaces as an exception that Deserialize
		/// catches.
		/// </summary>
		public bool Deserialize_F1(BinaryReader reader, string version)
		{
			FormulaDriversRank.Deserialize(reader, version);
			FormulaEvents.Deserialize(reader, version);

			int iCount = reader.ReadInt32();
			FormulaRaceResults.Capacity = iCount;
			for (int i = 0; i < iCount; i++)
			{
				FormulaRaceResult rr = new FormulaRaceResult();

				rr.Deserialize(reader, version);

				FormulaRaceResults.Add(rr);
			}

			return true;
		}

		#endregion

		#region cache - _NCAAB

		/// <summary>
		/// College layout: teams, then a conference list, then a single standings list with no
		/// wild-card part, then polls before schedules and the weekly summary, and finally a
		/// GameCache block tagged "NCAAB".
		/// </summary>
		protected bool Serialize_NCAAB(BinaryWriter writer)
		{
			// cache NCAAB_TEAMLIST
			writer.Write(this.NCAABTeamList.Count);
			for (int i = 0; i < this.NCAABTeamList.Count; i++)
			{
				this.NCAABTeamList[i].Serialize(writer);
			}

			// cache NCAAB_CONFERENCELIST
			writer.Write(this.NCAABConferenceList.Count);
			for (int i = 0; i < this.NCAABConferenceList.Count; i++)
			{
				this.NCAABConferenceList[i].Serialize(writer);
			}

			// NCAAB_CONFERENCE_STANDINGS
            writer.Write(NCAABConferenceStandings.Instance.NCAABConferenceStandingsTimeStamp);
			writer.Write(NCAABConferenceStandings.Instance.ConferenceStandings.Count);
			for (int i = 0; i < NCAABConferenceStandings.Instance.ConferenceStandings.Count; i++)
			{
				NCAABConferenceStandings.Instance.ConferenceStandings[i].Serialize(writer);
			}

			this.NCAABPolls.Serialize(writer);

			this.NCAABTeamSchedules.Serialize(writer);

			this.NCAABWeeklyLite.Serialize(writer);

			GameCache g = new GameCache();
			g.Serialize(writer, "NCAAB");

			return true;
		}

		/// <summary>
		/// Mirror of Serialize_NCAAB; teams go through the same lookup filter as the professional
		/// sports.
		/// </summary>
		public bool Deserialize_NCAAB(BinaryReader reader, string version)
		{
			int count = reader.ReadInt32();
			this.NCAABTeamList.Capacity = count;
			NCAABTeamLookup lookup = new NCAABTeamLookup();
			for (int i = 0; i < count; i++)
			{
				Team team = new Team(SportsConstants.Sport.NCAAB, reader, version);
				if (lookup.GetTeam(team.TeamID).TeamID.Equals("-1"))
				{
					this.NCAABTeamList.Add(team);
				}
			}

			// Conferences are read without filtering, one Conference per counted entry.
			count = reader.ReadInt32();
			this.NCAABConferenceList.Capacity = count;
			for (int i = 0; i < count; i++)
			{
				this.NCAABConferenceList.Add(new Conference(reader, version));
			}

			// NCAAB_CONFERENCE_STANDINGS
            NCAABConferenceStandings.Instance.NCAABConferenceStandingsTimeStamp = reader.ReadString();
			count = reader.ReadInt32();
			NCAABConferenceStandings.Instance.ConferenceStandings.Capacity = count;
			for (int i = 0; i < count; i++)
			{
				ConferenceStandings conf = new ConferenceStandings(SportsConstants.Sport.NCAAB);
				conf.Deserialize(reader, version);
				NCAABConferenceStandings.Instance.ConferenceStandings.Add(conf);
			}

			this.NCAABPolls.Deserialize(reader, version);

			this.NCAABTeamSchedules.Deserialize(reader, version);

			this.NCAABWeeklyLite.Deserialize(reader, version);

			GameCache g = new GameCache();
			g.Deserialize(reader, version);


			return true;
		}

		#endregion

		#region cache - _NCAAF

		/// <summary>
		/// Same college layout as Serialize_NCAAB, using NCAAF lists, standings, polls and the
		/// "NCAAF" game cache tag.
		/// </summary>
		protected bool Serialize_NCAAF(BinaryWriter writer)
		{
			// cache NCAAF_TEAMLIST
			writer.Write(this.NCAAFTeamList.Count);
			for (int i = 0; i < this.NCAAFTeamList.Count; i++)
			{
				this.NCAAFTeamList[i].Serialize(writer);
			}

			// cache NCAAF_CONFERENCELIST
			writer.Write(this.NCAAFConferenceList.Count);
			for (int i = 0; i < this.NCAAFConferenceList.Count; i++)
			{
				this.NCAAFConferenceList[i].Serialize(writer);
			}

			// NCAAF_CONFERENCE_STANDINGS
            writer.Write(NCAAFConferenceStandings.Instance.NCAAFConferenceStandingsTimeStamp);
			writer.Write(NCAAFConferenceStandings.Instance.ConferenceStandings.Count);
			for (int i = 0; i < NCAAFConferenceStandings.Instance.ConferenceStandings.Count; i++)
			{
				NCAAFConferenceStandings.Instance.ConferenceStandings[i].Serialize(writer);
			}

			this.NCAAFPolls.Serialize(writer);

			this.NCAAFTeamSchedules.Serialize(writer);

			this.NCAAFWeeklyLite.Serialize(writer);

			GameCache g = new GameCache();
			g.Serialize(writer, "NCAAF");

			return true;
		}

		/// <summary>
		/// Mirror of Serialize_NCAAF; conferences are read without filtering, teams through a fresh
		/// NCAAFTeamLookup.
		/// </summary>
		public bool Deserialize_NCAAF(BinaryReader reader, string version)
		{
			int count = reader.ReadInt32();
			this.NCAAFTeamList.Capacity = count;
			NCAAFTeamLookup lookup = new NCAAFTeamLookup();
			for (int i = 0; i < count; i++)
			{
				Team team = new Team(SportsConstants.Sport.NCAAF, reader, version);
				if (lookup.GetTeam(team.TeamID).TeamID.Equals("-1"))
				{
					this.NCAAFTeamList.Add(team);
				}
			}

			count = reader.ReadInt32();
			this.NCAAFConferenceList.Capacity = count;
			for (int i = 0; i < count; i++)
			{
				this.NCAAFConferenceList.Add(new Conference(reader, version));
			}

			// NCAAF_CONFERENCE_STANDINGS
            NCAAFConferenceStandings.Instance.NCAAFConferenceStandingsTimeStamp = reader.ReadString();
			count = reader.ReadInt32();
			NCAAFConferenceStandings.Instance.ConferenceStandings.Capacity = count;
			for (int i = 0; i < count; i++)
			{
				ConferenceStandings conf = new ConferenceStandings(SportsConstants.Sport.NCAAF);
				conf.Deserialize(reader, version);
				NCAAFConferenceStandings.Instance.ConferenceStandings.Add(conf);
			}

			this.NCAAFPolls.Deserialize(reader, version);

			this.NCAAFTeamSchedules.Deserialize(reader, version);

			this.NCAAFWeeklyLite.Deserialize(reader, version);

			GameCache g = new GameCache();
			g.Deserialize(reader, version);


			return true;
		}

		#endregion

		#region cache - _NCAAW

		/// <summary>
		/// Same college layout as Serialize_NCAAB, using NCAAW lists, standings, polls and the
		/// "NCAAW" game cache tag.
		/// </summary>
		protected bool Serialize_NCAAW(BinaryWriter writer)
		{
			// cache NCAAW_TEAMLIST
			writer.Write(this.NCAAWTeamList.Count);
			for (int i = 0; i < this.NCAAWTeamList.Count; i++)
			{
				this.NCAAWTeamList[i].Serialize(writer);
			}

			// cache NCAAW_CONFERENCELIST
			writer.Write(this.NCAAWConferenceList.Count);
			for (int i = 0; i < this.NCAAWConferenceList.Count; i++)
			{
				this.NCAAWConferenceList[i].Serialize(writer);
			}

			// NCAAW_CONFERENCE_STANDINGS
            writer.Write(NCAAWConferenceStandings.Instance.NCAAWConferenceStandingsTimeStamp);
			writer.Write(NCAAWConferenceStandings.Instance.ConferenceStandings.Count);
			for (int i = 0; i < NCAAWConferenceStandings.Instance.ConferenceStandings.Count; i++)
			{
				NCAAWConferenceStandings.Instance.ConferenceStandings[i].Serialize(writer);
			}
			
			// NCAAW_POLLS
			this.NCAAWPolls.Serialize(writer);

			this.NCAAWTeamSchedules.Serialize(writer);

			this.NCAAWWeeklyLite.Serialize(writer);

			GameCache g = new GameCache();
			g.Serialize(writer, "NCAAW");

			return true;
		}

		/// <summary>
		/// Mirror of Serialize_NCAAW; conferences are read without filtering, teams through a fresh
		/// NCAAWTeamLookup.
		/// </summary>
		public bool Deserialize_NCAAW(BinaryReader reader, string version)
		{
			int count = reader.ReadInt32();
			this.NCAAWTeamList.Capacity = count;
			NCAAWTeamLookup lookup = new NCAAWTeamLookup();
			for (int i = 0; i < count; i++)
			{
				Team team = new Team(SportsConstants.Sport.NCAAW, reader, version);
				if (lookup.GetTeam(team.TeamID).TeamID.Equals("-1"))
				{
					this.NCAAWTeamList.Add(team);
				}
			}

			count = reader.ReadInt32();
			this.NCAAWConferenceList.Capacity = count;
			for (int i = 0; i < count; i++)
			{
				this.NCAAWConferenceList.Add(new Conference(reader, version));
			}

			// NCAAW_CONFERENCE_STANDINGS
            NCAAWConferenceStandings.Instance.NCAAWConferenceStandingsTimeStamp = reader.ReadString();
			count = reader.ReadInt32();
			NCAAWConferenceStandings.Instance.ConferenceStandings.Capacity = count;
			for (int i = 0; i < count; i++)
			{
				ConferenceStandings conf = new ConferenceStandings(SportsConstants.Sport.NCAAW);
				conf.Deserialize(reader, version);
				NCAAWConferenceStandings.Instance.ConferenceStandings.Add(conf);
			}

			// NCAAW_POLLS
			this.NCAAWPolls.Deserialize(reader, version);

			this.NCAAWTeamSchedules.Deserialize(reader, version);

			this.NCAAWWeeklyLite.Deserialize(reader, version);

			GameCache g = new GameCache();
			g.Deserialize(reader, version);

			return true;
		}

		#endregion

		#region SOCCER

		/// <summary>
		/// SOCCER writes and reads nothing, so its section is empty and loading it returns true.
		/// </summary>
		protected bool Serialize_SOCCER(BinaryWriter writer) { return true; }
		protected bool Deserialize_SOCCER(BinaryReader reader, string version) { return true; }

		#endregion

		/// <summary>
		/// Writes the section named by curCache; a value matching no case writes nothing. Returns
		/// true in every case, whatever the section method returned.
		/// </summary>
		public bool Serialize(BinaryWriter writer)
		{
			switch (curCache)
			{
				case "SCOREBOARD":
					Serialize_SCOREBOARD(writer);
					break;

				case "MLB":
					Serialize_MLB(writer);
					break;

				case "NBA":
					Serialize_NBA(writer);
					break;

				case "NHL":
					Serialize_NHL(writer);
					break;

				case "NFL":
					Serialize_NFL(writer);
					break;

				case "AUTO":
					Serialize_AUTO(writer);
					break;

				case "NCAAB":
					Serialize_NCAAB(writer);
					break;

				case "NCAAF":
					Serialize_NCAAF(writer);
					break;

				case "NCAAW":
					Serialize_NCAAW(writer);
					break;

				case "SOCCER":
					Serialize_SOCCER(writer);
					break;

				case "F1":
					Serialize_F1(writer);
					break;
			}

			return true;
		}

		/// <summary>
		/// Reads the section named by curCache and returns that method's result; any exception
		/// thrown while reading is logged and turned into false. A curCache matching no case reads
		/// nothing and returns true.
		/// </summary>
		public bool Deserialize(BinaryReader reader, string version)
		{
			bool retVal = true;

			try
			{
				switch (curCache)
				{
					case "SCOREBOARD":
						retVal = Deserialize_SCOREBOARD(reader, version);
						break;

					case "MLB":
						retVal = Deserialize_MLB(reader, version);
						break;

					case "NBA":
						retVal = Deserialize_NBA(reader, version);
						break;

					case "NHL":
						retVal = Deserialize_NHL(reader, version);
						break;

					case "NFL":
						retVal = Deserialize_NFL(reader, version);
						break;

					case "AUTO":
						retVal = Deserialize_AUTO(reader, version);
						break;

					case "NCAAB":
						retVal = Deserialize_NCAAB(reader, version);
						break;

					case "NCAAF":
						retVal = Deserialize_NCAAF(reader, version);
						break;

					case "NCAAW":
						retVal = Deserialize_NCAAW(reader, version);
						break;

					case "SOCCER":
						retVal = Deserialize_SOCCER(reader, version);
						break;

					case "F1":
						retVal = Deserialize_F1(reader, version);
						break;
				}
			}
			catch
			{
                Logger.global.warning("SportsCache.Deserialize exception");
				retVal = false;
			}

			return retVal;
		}
	}
}
