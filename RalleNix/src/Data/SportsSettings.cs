/*
 * Holds the sports preferences in one lazily created object. Its state is a set of category and
 * league flags, a list of selected team ids for each league, conference lists for the three
 * college leagues, and two seven-slot option arrays indexed by the league enum. Instance builds
 * the object and loads it once through a CacheFileTool. Unload saves it back, drops it and unloads
 * SportsCache. GetPreferences flattens the state into "key:=value" lines, UpdateAll queues
 * Supercall request items on a caller's proxy server, and Serialize and Deserialize write and read
 * it in a fixed binary order. A second reader, DeserializeOndemand, takes over when
 * ExpressSettings.LoadOndemand is set and reads a different layout.
 */
using System;
using System.Collections.Generic;
using System.IO;

using RalleNix.Interfaces;
using RalleNix.Server.Supercall;
using RalleNix.util.logging;
using RalleNix.Miscellaneous;

namespace RalleNix.Data
{
    /// <summary>
    /// Implements ISerializable so that a CacheFileTool can be given this object to load and save.
    /// The constructor is private, so every instance comes from the Instance property.
    /// </summary>
    public class SportsSettings : ISerializable
    {
        /// <summary>
        /// Set once LoadFromCache has attempted a load, even one that failed, or once
        /// DeserializeOndemand succeeds. LoadFromCache reads the file only while it is clear, and
        /// InternalSaveToCache writes only while it is set.
        /// </summary>
        protected bool LoadedFromCache;

        /// <summary>
        /// The shared object returned by Instance. It is null before first use and again after
        /// Unload, so the next Instance access builds a fresh object and rereads the cache file.
        /// </summary>
        private static SportsSettings _SingleInstance;

        /// <summary>
        /// Category and league switches. Each enabled league adds a block in GetPreferences and
        /// request items in UpdateAll. These initial values stay in effect for any flag that the
        /// loaded data does not overwrite.
        /// </summary>
        public bool Scoreboard = true;
        public bool ReadRed = true;
        public bool SportsNews = true;
        /// <summary>
        /// SportsNewsFR adds a SPORTS-CA-FR category in GetPreferences and is stored as the very
        /// last value of the Serialize stream.
        /// </summary>
        public bool SportsNewsFR = false, Soccer = false;
        public bool FeaturesSports = true;
        /// <summary>
        /// Racing adds the two motor lines in GetPreferences. In UpdateAll it adds AP news plus the
        /// UClick news, NASCAR and Formula ranking and event requests.
        /// </summary>
        public bool Racing = true,FormulaOne = false;
        public bool NHL= true;
        public bool MLB = true;
        public bool NBA = true;
        public bool NFL = true;
        public bool NCAAF = true;
        public bool NCAAB = true;
        public bool NCAAW = true;
        public bool GOLF = false;

        /// <summary>
        /// Both titles start from SharedStrings. Serialize stores both. DeserializeOndemand
        /// restores only FeaturedNewsTitle and reads the second string without keeping it.
        /// </summary>
        public string FeaturedNewsTitle = SharedStrings.FeaturedSportsNewsTitle;
        public string FeaturedRedsTitle = SharedStrings.RedNewsTitle;
        /// <summary>
        /// Stored as Ticks at the head of the Serialize stream and rebuilt with new
        /// DateTime(ticks). It stays MinValue until a load replaces it.
        /// </summary>
        public DateTime DateLastUpdated = DateTime.MinValue;
        /// <summary>
        /// Both arrays are indexed by (int)SportsConstants.Sport and fixed at seven slots. A league
        /// enum value of 7 or more would throw IndexOutOfRangeException where the arrays are
        /// indexed. WeeklyIncDetails becomes the updateweekly flag. ConfAllTeams becomes the
        /// updatestandings flag and also gates the standings requests in UpdateAll.
        /// </summary>
        public bool[] WeeklyIncDetails = new bool[7];
        public bool[] ConfAllTeams = new bool[7];

        /// <summary>
        /// Turns every slot of both option arrays on, so a load that supplies fewer than seven
        /// entries leaves the remaining slots true.
        /// </summary>
        private SportsSettings()
        {
            for (int i = 0; i < 7; i++ )
            {
                WeeklyIncDetails[i]=true;
                ConfAllTeams[i] = true;
            }
        }

        /// <summary>
        /// Creates the shared object on first access and loads it from the cache file. Later
        /// accesses return the same object without rereading it, because LoadFromCache is guarded
        /// by LoadedFromCache.
        /// </summary>
        public static SportsSettings Instance
        {
            get
            {
                // LoadFromCache runs on the new object before it is returned. Callers therefore
                // see the stored values, unless the load itself failed and left defaults or partly
                // read values.
                if (_SingleInstance == null)
                {
                    _SingleInstance = new SportsSettings();
                    _SingleInstance.LoadFromCache();
                }
                return _SingleInstance;
            }
        }

        /// <summary>
        /// Saves before dropping the reference, so changes made through Instance reach the cache
        /// file. SportsCache.Unload runs whether or not an instance existed.
        /// </summary>
        public static void Unload()
        {
            if (null != _SingleInstance)
            {
                _SingleInstance.InternalSaveToCache();
                _SingleInstance = null;
            }

            SportsCache.Unload();
        }

        /// <summary>
        /// Builds the lines in a fixed order: the SPORTS header, one block per enabled league in
        /// the order NHL, MLB, NBA, NFL, NCAAF, NCAAB, NCAAW, the two motor lines for Racing, then
        /// the category count and the cat lines. Any Instance read here may be the first one, which
        /// creates and loads the object.
        /// </summary>
        public static List<string>GetPreferences()
        {
            List<string> prefs = new List<string>();

            // The header is always written. With every flag off, the whole result is
            // "pref:=SPORTS" followed by "categories:=0", with no cat lines.
            prefs.Add("pref:=SPORTS");

            // The order of these checks fixes the order of the league blocks in the output. Each
            // block is written by AddLeaguePreferences.
            if (Instance.NHL)
            {
                Instance.AddLeaguePreferences(prefs, SportsConstants.Sport.NHL);
            }

            if (Instance.MLB)
            {
                Instance.AddLeaguePreferences(prefs, SportsConstants.Sport.MLB);
            }

            if (Instance.NBA)
            {
                Instance.AddLeaguePreferences(prefs, SportsConstants.Sport.NBA);
            }

            if (Instance.NFL)
            {
                Instance.AddLeaguePreferences(prefs, SportsConstants.Sport.NFL);
            }

            if (Instance.NCAAF)
            {
                Instance.AddLeaguePreferences(prefs, SportsConstants.Sport.NCAAF);
            }

            if (Instance.NCAAB)
            {
                Instance.AddLeaguePreferences(prefs, SportsConstants.Sport.NCAAB);
            }

            if (Instance.NCAAW)
            {
                Instance.AddLeaguePreferences(prefs, SportsConstants.Sport.NCAAW);
            }

           
            // Racing has no team or conference lists, so it adds only these two fixed lines rather
            // than a full league block.
            if (Instance.Racing)
            {
                prefs.Add("league:=motor");
                prefs.Add("status:=on");
            }
             

            // The count must equal the number of cat lines added below. For example, with
            // SportsNews, FeaturesSports, Scoreboard and ReadRed all on, this writes
            // "categories:=4" followed by four cat lines.
            int num = 0;
            if (Instance.SportsNews)
                num++;
            if (Instance.SportsNewsFR)
                num++;
            if (Instance.FeaturesSports)
                num++;
            if (Instance.Scoreboard)
                num++;
            if (Instance.ReadRed)
                num++;
            prefs.Add(string.Format("categories:={0}", num));

            // The cat lines come in the same flag order used for the count: SPORTS, SPORTS-CA-FR,
            // FEATURED, SCOREBOARD, REDSPORTS.
            if (Instance.SportsNews)
                prefs.Add("cat:=SPORTS");

            if (Instance.SportsNewsFR)
                prefs.Add("cat:=SPORTS-CA-FR");

            if (Instance.FeaturesSports)
                prefs.Add("cat:=FEATURED");

            if (Instance.Scoreboard)
                prefs.Add("cat:=SCOREBOARD");

            if (Instance.ReadRed)
                prefs.Add("cat:=REDSPORTS");

            return prefs;
        }

        /// <summary>
        /// Asks the server for the default sports preferences. It queues one
        /// SupercallDefaultPreferences item on a new proxy server, then runs Process and
        /// ProcessResponse in that order. Deserialize calls it when its main read fails.
        /// </summary>
        private void RequestPreferences()
        {
            SupercallProxyServer server = new SupercallProxyServer(true);
            server.Items.Add(new SupercallDefaultPreferences("SPORTS", false));
            server.Process(false);
            server.ProcessResponse();
        }

        /// <summary>
        /// Appends one league block to prefs. Example: for NHL with ConfAllTeams on,
        /// WeeklyIncDetails off and teams "12" and "7" selected, it writes league:=nhl,
        /// updatestandings:=1, updateweekly:=0, teams:=2, id:=12, id:=7.
        /// </summary>
        private void AddLeaguePreferences(List<string> prefs, SportsConstants.Sport league)
        {
            // GetLeagueDesc supplies the lowercase code. A league it has no case for produces a
            // bare "league:=" line.
            prefs.Add(string.Format("league:={0}", GetLeagueDesc(league)));

            // Loads the league's cached data into SportsCache before the block is built. The
            // result of that load is not checked here.
            SportsCache.Instance.LoadFromCache(league);
            // The league's enum value indexes the seven-slot option arrays directly. true becomes
            // 1 and false becomes 0.
            prefs.Add(string.Format("updatestandings:={0}", ConfAllTeams[(int)league] ? 1 : 0));
            prefs.Add(string.Format("updateweekly:={0}", WeeklyIncDetails[(int)league] ? 1 : 0));

            // The teams count is written before the ids and equals the number of id lines. It is
            // written even when nothing is selected, as "teams:=0".
            List<string> teams = GetSelectedTeamList(league);
            prefs.Add(string.Format("teams:={0}", teams.Count));
            foreach (string team in teams)
            {
                prefs.Add(string.Format("id:={0}", team));
            }

            // Only the three college leagues have stored conference lists, so the other leagues
            // get a new empty list and write no confs lines. The college lists are seeded with TOP
            // 25 when first created, so their confs section appears unless the list has been
            // emptied.
            List<string> confs = GetSelectedConferenceList(league);
            if (confs.Count > 0)
            {
                prefs.Add(string.Format("confs:={0}", confs.Count));
                foreach (string conf in confs)
                {
                    prefs.Add(string.Format("conf:={0}", conf));
                }
            }
        }

        /// <summary>
        /// Maps each named league to its lowercase code. Any value without a case falls through to
        /// string.Empty.
        /// </summary>
        private static string GetLeagueDesc(SportsConstants.Sport league)
        {
            switch (league)
            {
                case SportsConstants.Sport.MLB:
                    {
                        return "mlb";
                    }

                case SportsConstants.Sport.NBA:
                    {
                        return "nba";
                    }

                case SportsConstants.Sport.NFL:
                    {
                        return "nfl";
                    }

                case SportsConstants.Sport.NHL:
                    {
                        return "nhl";
                    }

                case SportsConstants.Sport.PGA:
                    {
                        return "pga";
                    }

                case SportsConstants.Sport.LPGA:
                    {
                        return "lpga";
                    }

                case SportsConstants.Sport.NCAAB:
                    {
                        return "ncaab";
                    }
                case SportsConstants.Sport.NCAAF:
                    {
                        return "ncaaf";
                    }

                case SportsConstants.Sport.NCAAW:
                    {
                        return "ncaaw";
                    }
            }
            return string.Empty;
        }

        /// <summary>
        /// Reads the "sports" preferences file into this object at most once. LoadedFromCache is
        /// set whatever the load returned, so a failed load is not retried and the fields keep
        /// their defaults or whatever was read. A repeat call returns true without touching the
        /// file.
        /// </summary>
        protected bool LoadFromCache()
        {
            bool success = true;

            if (!LoadedFromCache)
            {
                Logger.global.info("SportsSettings.LoadFromCache()");
                // InternalSaveToCache builds the file name with the same
                // CalcPreferencesFileName("sports") call, so load and save use one file.
                CacheFileTool tool = new CacheFileTool(CacheFileTool.CalcPreferencesFileName("sports"));
                success = tool.Load(this);
                LoadedFromCache = true;
            }

            return success;
        }

        /// <summary>
        /// Returns false without creating an instance when none exists. Otherwise it returns the
        /// result of saving the current object.
        /// </summary>
        public static bool SaveToCache()
        {
            return null != _SingleInstance && _SingleInstance.InternalSaveToCache();
        }

        /// <summary>
        /// Writes the "sports" preferences file from this object only after a load attempt has set
        /// LoadedFromCache. An object that was never loaded returns false and leaves the stored
        /// file as it is.
        /// </summary>
        protected bool InternalSaveToCache()
        {
            bool success = false;

            if (LoadedFromCache)
            {
                Logger.global.info("SportsSettings.InternalSaveToCache()");
                CacheFileTool tool = new CacheFileTool(CacheFileTool.CalcPreferencesFileName("sports"));
                success = tool.Save(this);
            }

            return success;
        }

        /// <summary>
        /// Is team list needed
        /// </summary>
        public bool TeamListNeeded(SportsConstants.Sport category)
        {
            // True when SportsCache holds no teams for the league. Leagues without a case, such as
            // PGA, return false, so they never report a team list as needed.
            switch (category)
            {
                case SportsConstants.Sport.MLB:
                    {
                        return SportsCache.Instance.MLBTeamList.Count == 0;
                    }
                case SportsConstants.Sport.NBA:
                    {
                        return SportsCache.Instance.NBATeamList.Count == 0;
                    }
                case SportsConstants.Sport.NFL:
                    {
                        return SportsCache.Instance.NFLTeamList.Count == 0;
                    }

                case SportsConstants.Sport.NHL:
                    {
                        return SportsCache.Instance.NHLTeamList.Count == 0;
                    }

                case SportsConstants.Sport.NCAAB:
                    {
                        return SportsCache.Instance.NCAABTeamList.Count == 0;
                    }

                case SportsConstants.Sport.NCAAF:
                    {
                        return SportsCache.Instance.NCAAFTeamList.Count == 0;
                    }

                case SportsConstants.Sport.NCAAW:
                    {
                        return SportsCache.Instance.NCAAWTeamList.Count == 0;
                    }
                default:
                    {
                        return false;
                    }
            }
        }

        /// <summary>
        /// Queues the team list request for one league on the caller's proxy server without sending
        /// it. It covers the same seven leagues as TeamListNeeded, and any other league adds
        /// nothing.
        /// </summary>
        public void UpdateTeamList(SportsConstants.Sport category, SupercallProxyServer ps)
        {
            switch (category)
            {
                case SportsConstants.Sport.MLB:
                    {
                        ps.Items.Add(new SupercallSportsMlbTeamList());
                        break;
                    }
                case SportsConstants.Sport.NBA:
                    {
                        ps.Items.Add(new SupercallSportsNbaTeamList());
                        break;
                    }
                case SportsConstants.Sport.NFL:
                    {
                        ps.Items.Add(new SupercallSportsNflTeamList());
                        break;
                    }

                case SportsConstants.Sport.NHL:
                    {
                        ps.Items.Add(new SupercallSportsNhlTeamList());
                        break;
                    }

                case SportsConstants.Sport.NCAAB:
                    {
                        ps.Items.Add(new SupercallSportsNcaabTeamList());
                        break;
                    }

                case SportsConstants.Sport.NCAAF:
                    {
                        ps.Items.Add(new SupercallSportsNcaafTeamList());
                        break;
                    }

                case SportsConstants.Sport.NCAAW:
                    {
                        ps.Items.Add(new SupercallSportsNcaawTeamList());
                        break;
                    }
            }
        }

        /// <summary>
        /// Queues, but does not send, every request the enabled categories need on the caller's
        /// proxy server. For each league the cache is loaded first, so the team and conference list
        /// counts reflect stored data. Lists are requested only when empty, standings only when the
        /// league's ConfAllTeams slot is on, and full schedules only when teams are selected.
        /// </summary>
        public void UpdateAll(SupercallProxyServer ps)
        {
            // Makes sure the settings themselves are loaded before the flags and selection lists
            // are read. After the first load this does nothing.
            LoadFromCache();

            // AP news serves both the news category and racing, so either flag queues it, and it
            // is queued once.
            if (Instance.SportsNews || Instance.Racing)
            {
                ps.Items.Add(new SupercallSportsAPNews());
            }


            if (Instance.Racing)
            {
                // Loaded first as for the leagues below: SaveToCache writes only a loaded category.
                SportsCache.Instance.LoadFromCache("AUTO");

                ps.Items.Add(new SupercallSportsUClickNews());

                ps.Items.Add(new SuperCallSportsNASCARDriverRankings("200"));
                ps.Items.Add(new SuperCallSportsNASCAREvents());

                ps.Items.Add(new SuperCallSportsFormulaDriverRankings("200"));
                ps.Items.Add(new SuperCallSportsFormulaEvents());

            }

            // Each pro league block follows one pattern. The WeekLite request is queued whenever
            // the league is enabled, even with no teams selected.
            if (Instance.MLB)
            {
                SportsCache.Instance.LoadFromCache("MLB");

                if (SportsCache.Instance.MLBTeamList.Count == 0)
                {
                    ps.Items.Add(new SupercallSportsMlbTeamList());
                }
                // Standings are requested only when the league's ConfAllTeams slot is on, the same
                // slot that becomes updatestandings in GetPreferences.
                if (ConfAllTeams[(int)SportsConstants.Sport.MLB] == true)
                {
                    ps.Items.Add(new SupercallSportsMlbStandings());
                }

                if (Instance.MLBSelectedTeamList.Count > 0)
                {
                    ps.Items.Add(new SupercallSportsMlbFullSchedule());
                }

                ps.Items.Add(new SupercallSportsMlbWeekLite());

            }

            if (Instance.NBA)
            {
                SportsCache.Instance.LoadFromCache("NBA");

                if (SportsCache.Instance.NBATeamList.Count == 0)
                {
                    ps.Items.Add(new SupercallSportsNbaTeamList());
                }
                if (ConfAllTeams[(int)SportsConstants.Sport.NBA] == true)
                {
                    ps.Items.Add(new SupercallSportsNbaStandings());
                }

                if (Instance.NBASelectedTeamList.Count > 0)
                {
                    ps.Items.Add(new SupercallSportsNbaFullSchedule());
                }

                ps.Items.Add(new SupercallSportsNbaWeekLite());
            }

            if (Instance.NHL)
            {
                SportsCache.Instance.LoadFromCache("NHL");

                if (SportsCache.Instance.NHLTeamList.Count == 0)
                {
                    ps.Items.Add(new SupercallSportsNhlTeamList());
                }
    
                if (ConfAllTeams[(int)SportsConstants.Sport.NHL] == true)
                {
                    ps.Items.Add(new SupercallSportsNhlStandings());
                }

                if (Instance.NHLSelectedTeamList.Count > 0)
                {
                   ps.Items.Add(new SupercallSportsNhlFullSchedule());
                }

                ps.Items.Add(new SupercallSportsNhlWeekLite());
            }

            if (Instance.NFL)
            {
                SportsCache.Instance.LoadFromCache("NFL");

                if (SportsCache.Instance.NFLTeamList.Count == 0)
                {
                    ps.Items.Add(new SupercallSportsNflTeamList());
                }
                if (ConfAllTeams[(int)SportsConstants.Sport.NFL] == true)
                {
                    ps.Items.Add(new SupercallSportsNflStandings());
                }

                if (Instance.NFLSelectedTeamList.Count > 0)
                {
                    ps.Items.Add(new SupercallSportsNflFullSchedule());
                }

                ps.Items.Add(new SupercallSportsNflWeekLite());
            }
            // The college blocks add a conference list request when the cache has none, and always
            // add a poll request. Their WeekLite request depends on selected conferences rather
            // than teams.
            if (Instance.NCAAF)
            {
                SportsCache.Instance.LoadFromCache("NCAAF");

                if (SportsCache.Instance.NCAAFTeamList.Count == 0)
                {
                    ps.Items.Add(new SupercallSportsNcaafTeamList());

                }

                if (SportsCache.Instance.NCAAFConferenceList.Count == 0)
                {
                    ps.Items.Add(new SupercallSportsNcaafConferenceList());
                }
                if (ConfAllTeams[(int)SportsConstants.Sport.NCAAF] == true)
                {
                    ps.Items.Add(new SupercallSportsNcaafStandings());
                }

                if (Instance.NCAAFSelectedTeamList.Count > 0)
                {
                    ps.Items.Add(new SupercallSportsNcaafFullSchedule());
                }

                // Reading this property creates the list with TOP 25 if it did not exist yet. In
                // that case the count is 1 and WeekLite is queued.
                if (Instance.NCAAFSelectedConferenceList.Count > 0)
                {
                    ps.Items.Add(new SupercallSportsNcaafWeekLite());
                }
                // The poll request is queued for every enabled college league, regardless of any
                // selections.
                ps.Items.Add(new SupercallSportsCollegeNcaafPoll());
            }

            if (Instance.NCAAB)
            {
                SportsCache.Instance.LoadFromCache("NCAAB");

                if (SportsCache.Instance.NCAABTeamList.Count == 0)
                {
                    ps.Items.Add(new SupercallSportsNcaabTeamList());

                }

                if (SportsCache.Instance.NCAABConferenceList.Count == 0)
                {
                    ps.Items.Add(new SupercallSportsNcaabConferenceList());
                }
                if (ConfAllTeams[(int)SportsConstants.Sport.NCAAB] == true)
                {
                    ps.Items.Add(new SupercallSportsNcaabStandings());
                }

                if (Instance.NCAABSelectedTeamList.Count > 0)
                {
                    ps.Items.Add(new SupercallSportsNcaabFullSchedule());
                }

                if (Instance.NCAABSelectedConferenceList.Count > 0)
                {
                    ps.Items.Add(new SupercallSportsNcaabWeekLite());
                }
                ps.Items.Add(new SupercallSportsCollegeNcaabPoll());
            }

            if (Instance.NCAAW)
            {
                SportsCache.Instance.LoadFromCache("NCAAW");

                if (SportsCache.Instance.NCAAWTeamList.Count == 0)
                {
                    ps.Items.Add(new SupercallSportsNcaawTeamList());

                }

                if (SportsCache.Instance.NCAAWConferenceList.Count == 0)
                {
                    ps.Items.Add(new SupercallSportsNcaawConferenceList());
                }
                if (ConfAllTeams[(int)SportsConstants.Sport.NCAAW] == true)
                {
                    ps.Items.Add(new SupercallSportsNcaawStandings());
                }

                if (Instance.NCAAWSelectedTeamList.Count > 0)
                {
                    ps.Items.Add(new SupercallSportsNcaawFullSchedule());
                }

                if (Instance.NCAAWSelectedConferenceList.Count > 0)
                {
                    ps.Items.Add(new SupercallSportsNcaawWeekLite());
                }
                ps.Items.Add(new SupercallSportsCollegeNcaawPoll());
            }
        }

        /// <summary>
        /// Adds the id to the league's list with no check for an existing entry, unlike
        /// SelectMLBTeam and its siblings, so a repeated call stores the id twice. Leagues without
        /// a case are ignored.
        /// </summary>
        public void SelectTeam(SportsConstants.Sport sport, string teamID)
        {
            switch (sport)
            {
                    case SportsConstants.Sport.MLB:
                    {
                        MLBSelectedTeamList.Add(teamID);
                        break;
                    }
                    case SportsConstants.Sport.NBA:
                    {
                        NBASelectedTeamList.Add(teamID);
                        break;
                    }
                    case SportsConstants.Sport.NCAAB:
                    {
                        NCAABSelectedTeamList.Add(teamID);
                        break;
                    }
                    case SportsConstants.Sport.NCAAF:
                    {
                        NCAAFSelectedTeamList.Add(teamID);
                        break;
                    }
                     case SportsConstants.Sport.NCAAW:
                    {
                        NCAAWSelectedTeamList.Add(teamID);
                        break;
                    }
                    case SportsConstants.Sport.NFL:
                    {
                        NFLSelectedTeamList.Add(teamID);
                        break;
                    }
                    case SportsConstants.Sport.NHL:
                    {
                        NHLSelectedTeamList.Add(teamID);
                        break;
                    }

            }
        }

        /// <summary>
        /// Adds a conference in upper case to a college league's list if it is not already there.
        /// Example: on a new NCAAF list, "top 25" becomes "TOP 25", which the getter has already
        /// seeded, so nothing is added.
        /// </summary>
        public void SelectConference(SportsConstants.Sport sport, string confID)
        {
            List<string> confList = null;

            // A null confID throws here, before the league is even checked.
            string confTag = confID.ToUpper();

            switch (sport)
            {
                case SportsConstants.Sport.NCAAB:
                    {
                        confList = NCAABSelectedConferenceList;
                        break;
                    }
                case SportsConstants.Sport.NCAAF:
                    {
                        confList = NCAAFSelectedConferenceList;
                        break;
                    }
                case SportsConstants.Sport.NCAAW:
                    {
                        confList = NCAAWSelectedConferenceList;
                        break;
                    }

            }
            // confList stays null for the pro leagues and any others without a case, so the call
            // does nothing for them.
            if (confList != null)
            {
                // Is it currently a member of the list
                bool present = false;
                // Equals is an ordinal, case-sensitive comparison against the upper-cased tag, so
                // only an exact upper-case entry counts as present.
                foreach (string s in confList)
                {
                    if (s.Equals(confTag))
                    {
                        present = true;
                        break;
                    }
                }
                if (!present)
                {
                    confList.Add(confTag);
                }
            }
        }

        /// <summary>
        /// Returns the live stored list, so changes a caller makes alter the saved selection.
        /// Leagues without a case get a new empty list on each call, and changes to that list are
        /// not kept.
        /// </summary>
        public List<String> GetSelectedTeamList(SportsConstants.Sport sport)
        {
            switch (sport)
            {
                case SportsConstants.Sport.MLB:
                {
                    return MLBSelectedTeamList;
                }
                case SportsConstants.Sport.NBA:
                {
                    return NBASelectedTeamList;
                }
                case SportsConstants.Sport.NCAAB:
                {
                    return NCAABSelectedTeamList;
                }
                case SportsConstants.Sport.NCAAF:
                {
                    return NCAAFSelectedTeamList;
                }
                case SportsConstants.Sport.NCAAW:
                {
                    return NCAAWSelectedTeamList;
                }
                case SportsConstants.Sport.NFL:
                {
                    return NFLSelectedTeamList;
                }
                case SportsConstants.Sport.NHL:
                {
                    return NHLSelectedTeamList;
                }

            }

            return new List<string>();
        }

        /// <summary>
        /// Only the three college leagues have stored conference lists. Any other league gets a
        /// fresh empty list that is not kept.
        /// </summary>
        public List<String> GetSelectedConferenceList(SportsConstants.Sport sport)
        {
            switch (sport)
            {

                case SportsConstants.Sport.NCAAB:
                    {
                        return NCAABSelectedConferenceList;
                    }
                case SportsConstants.Sport.NCAAF:
                    {
                        return NCAAFSelectedConferenceList;
                    }
                 case SportsConstants.Sport.NCAAW:
                    {
                        return NCAAWSelectedConferenceList;
                    }

            }

            return new List<string>();
        }

        /// <summary>
        /// An exact, case-sensitive match of TeamID against the league's selected ids. For leagues
        /// without a list this is false.
        /// </summary>
        public bool IsTeamSelected(Team t, SportsConstants.Sport sport)
        {
            return GetSelectedTeamList(sport).Contains(t.TeamID);
        }

        /// <summary>
        /// Also case-sensitive. SelectConference stores ids in upper case, so a ConferenceID
        /// containing lower-case letters does not match an entry added that way.
        /// </summary>
        public bool IsConferenceSelected(Conference c, SportsConstants.Sport sport)
        {
            return GetSelectedConferenceList(sport).Contains(c.ConferenceID);
        }

        /// <summary>
        /// Each selected-list property creates its list on first read, so callers never receive
        /// null. The backing field stays null until that first read.
        /// </summary>
        public List<string> MLBSelectedTeamList
        {
            get
            {
                if (_MLBSelectedTeamList == null)
                {
                    _MLBSelectedTeamList = new List<string>();
                }
                return _MLBSelectedTeamList;
            }
        }
        private List<string> _MLBSelectedTeamList = null;

        /// <summary>
        /// Adds the id only if it is absent, so a list filled only through these methods holds no
        /// duplicates.
        /// </summary>
        public void SelectMLBTeam(string TeamID)
        {
            if ( !MLBSelectedTeamList.Contains(TeamID))
            {
                MLBSelectedTeamList.Add(TeamID);
            }
        }

        /// <summary>
        /// List.Remove deletes only the first match, so an id added twice through SelectTeam leaves
        /// one copy behind.
        /// </summary>
        public void UnSelectMLBTeam(string TeamID)
        {
            if (MLBSelectedTeamList.Contains(TeamID))
            {
                MLBSelectedTeamList.Remove(TeamID);
            }
        }

        public List<string> NHLSelectedTeamList
        {
            get
            {
                if (_NHLSelectedTeamList == null)
                {
                    _NHLSelectedTeamList = new List<string>();
                }
                return _NHLSelectedTeamList;
            }
        }



        private List<string> _NHLSelectedTeamList = null;

        public void SelectNHLTeam(string TeamID)
        {
            if (!NHLSelectedTeamList.Contains(TeamID))
            {
                NHLSelectedTeamList.Add(TeamID);
            }
        }

        public void UnSelectNHLTeam(string TeamID)
        {
            if (NHLSelectedTeamList.Contains(TeamID))
            {
                NHLSelectedTeamList.Remove(TeamID);
            }
        }

        public List<string> NBASelectedTeamList
        {
            get
            {
                if (_NBASelectedTeamList == null)
                {
                    _NBASelectedTeamList = new List<string>();
                }

                return _NBASelectedTeamList;
            }
        }
        private List<string> _NBASelectedTeamList = null;

        public void SelectNBATeam(string TeamID)
        {
            if (!NBASelectedTeamList.Contains(TeamID))
            {
                NBASelectedTeamList.Add(TeamID);
            }
        }

        public void UnSelectNBATeam(string TeamID)
        {
            if (NBASelectedTeamList.Contains(TeamID))
            {
                NBASelectedTeamList.Remove(TeamID);
            }
        }

        public List<string> NFLSelectedTeamList
        {
            get
            {
                if (_NFLSelectedTeamList == null)
                {
                    _NFLSelectedTeamList = new List<string>();
                }
                return _NFLSelectedTeamList;
            }
        }
        private List<string> _NFLSelectedTeamList = null;

        public void SelectNFLTeam(string TeamID)
        {
            if (!NFLSelectedTeamList.Contains(TeamID))
            {
                NFLSelectedTeamList.Add(TeamID);
            }
        }

        public void UnSelectNFLTeam(string TeamID)
        {
            if (NFLSelectedTeamList.Contains(TeamID))
            {
                NFLSelectedTeamList.Remove(TeamID);
            }
        }

        public List<string> NCAAFSelectedTeamList
        {
            get
            {
                if (_NCAAFSelectedTeamList == null)
                {
                    _NCAAFSelectedTeamList = new List<string>();
                }

                return _NCAAFSelectedTeamList;
            }
        }
        private List<string> _NCAAFSelectedTeamList = null;

        /// <summary>
        /// Creates the list and seeds it with TOP 25 on first read. The field is assigned before
        /// SelectNCAAFConference is called, so that method's own read of this property sees a
        /// non-null list and does not recurse.
        /// </summary>
        public List<string> NCAAFSelectedConferenceList
        {
            get
            {
                if (_NCAAFSelectedConferenceList == null)
                {
                    _NCAAFSelectedConferenceList = new List<string>();
                    SelectNCAAFConference("TOP 25");
                }
                return _NCAAFSelectedConferenceList;
            }
        }
        private List<string> _NCAAFSelectedConferenceList = null;

        public void SelectNCAAFTeam(string TeamID)
        {
            if (!NCAAFSelectedTeamList.Contains(TeamID))
            {
                NCAAFSelectedTeamList.Add(TeamID);
            }
        }

        public void UnSelectNCAAFTeam(string TeamID)
        {
            if (NCAAFSelectedTeamList.Contains(TeamID))
            {
                NCAAFSelectedTeamList.Remove(TeamID);
            }
        }

        /// <summary>
        /// Stores the id as given, without the upper-casing that SelectConference applies. "top 25"
        /// added here and "TOP 25" added there become two separate entries.
        /// </summary>
        public void SelectNCAAFConference(string ConferenceID)
        {
            if (!NCAAFSelectedConferenceList.Contains(ConferenceID))
            {
                NCAAFSelectedConferenceList.Add(ConferenceID);
            }
        }

        public void UnSelectNCAAFConference(string ConferenceID)
        {
            if (NCAAFSelectedConferenceList.Contains(ConferenceID))
            {
                NCAAFSelectedConferenceList.Remove(ConferenceID);
            }
        }

        public List<string> NCAABSelectedTeamList
        {
            get
            {
                if (_NCAABSelectedTeamList == null)
                {
                    _NCAABSelectedTeamList = new List<string>();
                }

                return _NCAABSelectedTeamList;
            }
        }
        private List<string> _NCAABSelectedTeamList = null;

        /// <summary>
        /// Same first-read seeding with TOP 25 as the NCAAF list, with the field assigned before
        /// the seeding call for the same reason.
        /// </summary>
        public List<string> NCAABSelectedConferenceList
        {
            get
            {
                if (_NCAABSelectedConferenceList == null)
                {
                    _NCAABSelectedConferenceList = new List<string>();
                    SelectNCAABConference("TOP 25");
                }
                return _NCAABSelectedConferenceList;
            }
        }
        private List<string> _NCAABSelectedConferenceList = null;

        public void SelectNCAABTeam(string TeamID)
        {
            if (!NCAABSelectedTeamList.Contains(TeamID))
            {
                NCAABSelectedTeamList.Add(TeamID);
            }
        }

        public void UnSelectNCAABTeam(string TeamID)
        {
            if (NCAABSelectedTeamList.Contains(TeamID))
            {
                NCAABSelectedTeamList.Remove(TeamID);
            }
        }

        public void SelectNCAABConference(string ConferenceID)
        {
            if (!NCAABSelectedConferenceList.Contains(ConferenceID))
            {
                NCAABSelectedConferenceList.Add(ConferenceID);
            }
        }

        public void UnSelectNCAABConference(string ConferenceID)
        {
            if (NCAABSelectedConferenceList.Contains(ConferenceID))
            {
                NCAABSelectedConferenceList.Remove(ConferenceID);
            }
        }

        public List<string> NCAAWSelectedTeamList
        {
            get
            {
                if (_NCAAWSelectedTeamList == null)
                {
                    _NCAAWSelectedTeamList = new List<string>();
                }

                return _NCAAWSelectedTeamList;
            }
        }
        private List<string> _NCAAWSelectedTeamList = null;

        /// <summary>
        /// Same first-read seeding with TOP 25, with the field assigned before
        /// SelectNCAAWConference reads the property again.
        /// </summary>
        public List<string> NCAAWSelectedConferenceList
        {
            get
            {
                if (_NCAAWSelectedConferenceList == null)
                {
                    _NCAAWSelectedConferenceList = new List<string>();
                    SelectNCAAWConference("TOP 25");
                }

                return _NCAAWSelectedConferenceList;
            }
        }
        private List<string> _NCAAWSelectedConferenceList = null;

        public void SelectNCAAWTeam(string TeamID)
        {
            if (!NCAAWSelectedTeamList.Contains(TeamID))
            {
                NCAAWSelectedTeamList.Add(TeamID);
            }
        }

        public void UnSelectNCAAWTeam(string TeamID)
        {
            if (NCAAWSelectedTeamList.Contains(TeamID))
            {
                NCAAWSelectedTeamList.Remove(TeamID);
            }
        }

        public void SelectNCAAWConference(string ConferenceID)
        {
            if (!NCAAWSelectedConferenceList.Contains(ConferenceID))
            {
                NCAAWSelectedConferenceList.Add(ConferenceID);
            }
        }

        public void UnSelectNCAAWConference(string ConferenceID)
        {
            if (NCAAWSelectedConferenceList.Contains(ConferenceID))
            {
                NCAAWSelectedConferenceList.Remove(ConferenceID);
            }
        }

        /// <summary>
        /// Builds a new list of eleven display items on every call. Each item pairs two resource
        /// names with a category tag, and the items are returned in the order added here.
        /// </summary>
        public List<SportsItem> GetAllItems()
        {
            List<SportsItem> l = new List<SportsItem>();

            l.Add(new SportsItem("ExpressResources.Sports.sports_large.png", "ExpressResources.Sports.sports_small.png", "SPORTS"));
            l.Add(new SportsItem("ExpressResources.News.red_large.png", "ExpressResources.News.red_small.png", "REDSPORTS"));
            l.Add(new SportsItem("ExpressResources.Sports.sports_large.png", "ExpressResources.Sports.sports_small.png", "FEATURESSPORTS"));
            l.Add(new SportsItem("ExpressResources.Sports.football_large.png", "ExpressResources.Sports.football_small.png", "NFL"));
            l.Add(new SportsItem("ExpressResources.Sports.baseball_large.png", "ExpressResources.baseball_small.png", "MLB"));
            l.Add(new SportsItem("ExpressResources.Sports.basketball_large.png", "ExpressResources.Sports.basketball_small.png", "NBA"));
            l.Add(new SportsItem("ExpressResources.Sports.hockey_large.png", "ExpressResources.Sports.hockey_small.png", "NHL"));
            l.Add(new SportsItem("ExpressResources.Sports.racing_large.png", "ExpressResources.Sports.racing_small.png", "RACING"));
            l.Add(new SportsItem("ExpressResources.Sports.football_large.png", "ExpressResources.Sports.football_small.png", "NCAAF"));
            l.Add(new SportsItem("ExpressResources.Sports.basketball_large.png", "ExpressResources.Sports.basketball_small.png", "NCAAB"));
            l.Add(new SportsItem("ExpressResources.Sports.basketball_large.png", "ExpressResources.Sports.basketball_small.png", "NCAAW"));

            return l;
        }

        /// <summary>
        /// Reads a layout that differs from Serialize: ten flags, FeaturedNewsTitle, two runs of
        /// discarded records, the seven team lists, three conference lists and the WeeklyIncDetails
        /// slots. Scoreboard, ReadRed, GOLF, FeaturedRedsTitle, DateLastUpdated, ConfAllTeams and
        /// SportsNewsFR keep their current values. Any exception returns false, leaves
        /// LoadedFromCache unchanged, and keeps the fields read before the failure.
        /// </summary>
        public bool DeserializeOndemand(BinaryReader reader)
        {
            try
            {
                // This stream has no ticks, Scoreboard or ReadRed values, so it starts directly
                // with SportsNews.
                SportsNews = reader.ReadBoolean();
                FeaturesSports = reader.ReadBoolean();
                Racing = reader.ReadBoolean();
                NHL = reader.ReadBoolean();
                MLB = reader.ReadBoolean();
                NBA = reader.ReadBoolean();
                NFL = reader.ReadBoolean();
                NCAAF = reader.ReadBoolean();
                NCAAB = reader.ReadBoolean();
                NCAAW = reader.ReadBoolean();
                // FeaturedNewsTitle is kept. The next string is read only to move the stream past
                // it.
                FeaturedNewsTitle = reader.ReadString();
                reader.ReadString();

                // Each record is four strings, a boolean, a char, a string and a boolean. They are
                // read in that order only to advance the reader, and the count prefix says how
                // many records follow.
                int count = reader.ReadInt32();
                int i;
                for(i=0;i<count; i++)
                {
                    reader.ReadString();
                    reader.ReadString();
                    reader.ReadString();
                    reader.ReadString();
                    reader.ReadBoolean();
                    reader.ReadChar();
                    reader.ReadString();
                    reader.ReadBoolean();
                }
                // Another discarded string, then a second count-prefixed run of records with the
                // same shape.
                reader.ReadString();
                count = reader.ReadInt32();
                for (i = 0; i < count; i++)
                {
                    reader.ReadString();
                    reader.ReadString();
                    reader.ReadString();
                    reader.ReadString();
                    reader.ReadBoolean();
                    reader.ReadChar();
                    reader.ReadString();
                    reader.ReadBoolean();
                }

                // NHL Teams
                int num = reader.ReadInt32();
                // A count of 0 leaves the current list untouched rather than clearing it. Entries
                // are kept only when non-empty and when Utility.ParseInteger does not return 0, so
                // the list can end up shorter than num.
                if (num > 0)
                {
                    NHLSelectedTeamList.Clear();
                                       
                    for (int i1 = 0; i1 < num; i1++)
                    {
                        string team= reader.ReadString();
                        if (team != string.Empty && Utility.ParseInteger(team) != 0)
                        {
                            NHLSelectedTeamList.Add(team);
                        }                       
                    }
                }

                // MLB Teams
                num = reader.ReadInt32();
                if (num > 0)
                {
                    MLBSelectedTeamList.Clear();
                   
                    for (int i2 = 0; i2 < num; i2++)
                    {
                        string team= reader.ReadString();
                        if (team != string.Empty && Utility.ParseInteger(team) != 0)
                        {
                            MLBSelectedTeamList.Add(team);
                        }
                    }
                }

                // NBA Teams
                num = reader.ReadInt32();
                if (num > 0)
                {
                    NBASelectedTeamList.Clear();
                    for (int i3 = 0; i3 < num; i3++)
                    {
                        string team = reader.ReadString();
                        if (team != string.Empty && Utility.ParseInteger(team) != 0)
                        {
                            NBASelectedTeamList.Add(team);
                        }
                    }
                }
                
                // NFL Teams
                num = reader.ReadInt32();
                if (num > 0)
                {
                    NFLSelectedTeamList.Clear();
                    for (int i3 = 0; i3 < num; i3++)
                    {
                        string team = reader.ReadString();
                        if (team != string.Empty && Utility.ParseInteger(team) != 0)
                        {
                            NFLSelectedTeamList.Add(team);
                        }
                    }
                }

                // NCAAF Teams
                num = reader.ReadInt32();
                if (num > 0)
                {
                    NCAAFSelectedTeamList.Clear();
                    for (int i3 = 0; i3 < num; i3++)
                    {
                        string team = reader.ReadString();
                        if (team != string.Empty && Utility.ParseInteger(team) != 0)
                        {
                            NCAAFSelectedTeamList.Add(team);
                        }
                    }
                }

                // NCAAB Teams
                num = reader.ReadInt32();
                if (num > 0)
                {
                    NCAABSelectedTeamList.Clear();
                    for (int i3 = 0; i3 < num; i3++)
                    {
                        string team = reader.ReadString();
                        if (team != string.Empty && Utility.ParseInteger(team) != 0)
                        {
                            NCAABSelectedTeamList.Add(team);
                        }
                    }
                }

                // NCAAW Teams
                num = reader.ReadInt32();
                if (num > 0)
                {
                    NCAAWSelectedTeamList.Clear();

                    for (int i3 = 0; i3 < num; i3++)
                    {
                        string team = reader.ReadString();
                        if (team != string.Empty && Utility.ParseInteger(team) != 0)
                        {
                            NCAAWSelectedTeamList.Add(team);
                        }
                    }
                }

                // NCAAF Conferences
                int num3 = reader.ReadInt32();
                // Unlike the team lists, each conference list is cleared even when its count is 0,
                // and every string read is added without filtering. Reading the property first
                // seeds TOP 25 on a new list, and Clear then removes it, so a count of 0 leaves
                // the list empty.
                NCAAFSelectedConferenceList.Clear();
                for (i = 0; i < num3; i++)
                {
                    NCAAFSelectedConferenceList.Add(reader.ReadString());
                }

                // NCAAB Conferences
                num3 = reader.ReadInt32();
                NCAABSelectedConferenceList.Clear();
                for (i = 0; i < num3; i++)
                {
                    NCAABSelectedConferenceList.Add(reader.ReadString());
                }

                // NCAAW Conferences
                num3 = reader.ReadInt32();
                NCAAWSelectedConferenceList.Clear();
                for (i = 0; i < num3; i++)
                {
                    NCAAWSelectedConferenceList.Add(reader.ReadString());
                }


                // Counts above seven throw IndexOutOfRangeException, which the catch turns into a
                // false result. Smaller counts leave the later slots at their current values.
                int num4 = reader.ReadInt32();
                for (i = 0; i < num4; i++)
                {
                    WeeklyIncDetails[i] = reader.ReadBoolean();
                }
            }
            catch
            {
                return false;
            }

            // Marks the load as done so that InternalSaveToCache may write. A failed read returns
            // before reaching this point.
            LoadedFromCache = true;

            return true;

        }

        /// <summary>
        /// Writes, in the order Deserialize reads them: DateLastUpdated ticks, thirteen flags and
        /// two titles. Then come the seven team lists and three conference lists, each as a count
        /// followed by the strings, then both option arrays as a length followed by booleans, and
        /// finally SportsNewsFR. Reading the conference properties seeds TOP 25 into any list not
        /// yet created. It returns true, and any writer exception propagates to the caller.
        /// </summary>
        public bool Serialize(BinaryWriter writer)
        {
            writer.Write(DateLastUpdated.Ticks);
            writer.Write(Scoreboard);
            writer.Write(SportsNews);
            writer.Write(ReadRed);
            writer.Write(FeaturesSports);
            writer.Write(Racing);
            writer.Write(NHL);
            writer.Write(MLB);
            writer.Write(NBA);
            writer.Write(NFL);
            writer.Write(NCAAF);
            writer.Write(NCAAB);
            writer.Write(NCAAW);
            writer.Write(GOLF);
            writer.Write(FeaturedNewsTitle);
            writer.Write(FeaturedRedsTitle);

            // NHL Teams
            writer.Write(NHLSelectedTeamList.Count);
            // The team lists go out in the order NHL, MLB, NBA, NFL, NCAAF, NCAAB, NCAAW, which
            // both readers follow.
            foreach (string team in NHLSelectedTeamList)
            {
                writer.Write(team);
            }
            
            // MLB Teams
            writer.Write(MLBSelectedTeamList.Count);
            foreach (string team in MLBSelectedTeamList)
            {
                writer.Write(team);
            }

            // NBA Teams
            writer.Write(NBASelectedTeamList.Count);
            foreach (string team in NBASelectedTeamList)
            {
                writer.Write(team);
            }
             
            // NFL Teams
            writer.Write(NFLSelectedTeamList.Count);
            foreach (string team in NFLSelectedTeamList)
            {
                writer.Write(team);
            }

            // NCAAF Teams
            writer.Write(NCAAFSelectedTeamList.Count);
            foreach (string team in NCAAFSelectedTeamList)
            {
                writer.Write(team);
            }

            // NCAAB Teams
            writer.Write(NCAABSelectedTeamList.Count);
            foreach (string team in NCAABSelectedTeamList)
            {
                writer.Write(team);
            }

            // NCAAW Teams
            writer.Write(NCAAWSelectedTeamList.Count);
            foreach (string team in NCAAWSelectedTeamList)
            {
                writer.Write(team);
            }

            // NCAAF Conferences
            writer.Write(NCAAFSelectedConferenceList.Count);
            foreach (string conf in NCAAFSelectedConferenceList)
            {
                writer.Write(conf);
            }

            // NCAAB Conferences
            writer.Write(NCAABSelectedConferenceList.Count);
            foreach (string conf in NCAABSelectedConferenceList)
            {
                writer.Write(conf);
            }

            // NCAAW Conferences
            writer.Write(NCAAWSelectedConferenceList.Count);
            foreach (string conf in NCAAWSelectedConferenceList)
            {
                writer.Write(conf);
            }

            // The length prefix lets the reader loop over however many slots were stored. With the
            // fixed arrays it is 7.
            writer.Write(WeeklyIncDetails.Length);
            foreach (bool b in WeeklyIncDetails)
            {
                writer.Write(b);
            }
            writer.Write(ConfAllTeams.Length);
            foreach (bool b in ConfAllTeams)
            {
                writer.Write(b);
            }

            // Written last so that Deserialize can read it in its own try and still succeed when
            // the stream ends before it.
            writer.Write(SportsNewsFR);
            return true;
        }

        /// <summary>
        /// Reads the Serialize layout unless ExpressSettings.LoadOndemand selects the on-demand
        /// reader. On any failure in the main try it logs a warning, turns every ConfAllTeams slot
        /// on and requests default preferences from the server, yet still returns true, so
        /// LoadFromCache reports success.
        /// </summary>
        public bool Deserialize(BinaryReader reader, string version)
        {
            // In on-demand mode that reader's result, including false on failure, is returned
            // without the recovery steps below.
            if (ExpressSettings.LoadOndemand)
            {
                return DeserializeOndemand(reader);
            }

            try
            {
                // A ticks value outside DateTime's range throws here and takes the failure path.
                Int64 yr = reader.ReadInt64();
                DateLastUpdated = new DateTime(yr);
                // Values are read in exactly the order Serialize writes them. Changing either side
                // alone shifts every later value in the stream.
                Scoreboard = reader.ReadBoolean();
                SportsNews = reader.ReadBoolean();
                ReadRed = reader.ReadBoolean();
            
                FeaturesSports = reader.ReadBoolean();
                Racing = reader.ReadBoolean();
                NHL = reader.ReadBoolean();
                MLB = reader.ReadBoolean();
                NBA = reader.ReadBoolean();
                NFL = reader.ReadBoolean();
                NCAAF = reader.ReadBoolean();
                NCAAB = reader.ReadBoolean();
                NCAAW = reader.ReadBoolean();
                GOLF = reader.ReadBoolean();
                FeaturedNewsTitle = reader.ReadString();
                FeaturedRedsTitle = reader.ReadString();

                // NHL Teams
                int num = reader.ReadInt32();
                // A count of 0 keeps whatever the list already holds instead of clearing it.
                // Capacity is set to the stored count, and entries that are empty or for which
                // Utility.ParseInteger returns 0 are skipped, so the list may end shorter than
                // num.
                if (num > 0)
                {
                    NHLSelectedTeamList.Clear();
                    NHLSelectedTeamList.Capacity = num;

                    for (int i = 0; i < num; i++)
                    {
                        string sTeam = reader.ReadString();
                        if (sTeam != string.Empty && Utility.ParseInteger(sTeam) != 0)
                        {
                            NHLSelectedTeamList.Add(sTeam);
                        }
                    }
                }
                
                // MLB Teams
                num = reader.ReadInt32();
                if (num > 0)
                {
                    MLBSelectedTeamList.Clear();
                    MLBSelectedTeamList.Capacity = num;

                    for (int i = 0; i < num; i++)
                    {
                        string sTeam = reader.ReadString();
                        if (sTeam != string.Empty && Utility.ParseInteger(sTeam) != 0)
                        {
                            MLBSelectedTeamList.Add(sTeam);
                        }
                    }
                }

                // NBA Teams
                num = reader.ReadInt32();
                if (num > 0)
                {
                    NBASelectedTeamList.Clear();
                    NBASelectedTeamList.Capacity = num;

                    for (int i = 0; i < num; i++)
                    {
                        string sTeam = reader.ReadString();
                        if (sTeam != string.Empty && Utility.ParseInteger(sTeam) != 0)
                        {
                            NBASelectedTeamList.Add(sTeam);
                        }
                    }
                }
                
                // NFL Teams
                num = reader.ReadInt32();
                if (num > 0)
                {
                    NFLSelectedTeamList.Clear();
                    NFLSelectedTeamList.Capacity = num;

                    for (int i = 0; i < num; i++)
                    {
                        string sTeam = reader.ReadString();
                        if (sTeam != string.Empty && Utility.ParseInteger(sTeam) != 0)
                        {
                            NFLSelectedTeamList.Add(sTeam);
                        }
                    }
                }
                
                // NCAAF Teams
                num = reader.ReadInt32();
                if (num > 0)
                {
                    NCAAFSelectedTeamList.Clear();
                    NCAAFSelectedTeamList.Capacity = num;

                    for (int i = 0; i < num; i++)
                    {
                        string sTeam = reader.ReadString();
                        if (sTeam != string.Empty && Utility.ParseInteger(sTeam) != 0)
                        {
                            NCAAFSelectedTeamList.Add(sTeam);
                        }
                    }
                }

                // NCAAB Teams
                num = reader.ReadInt32();
                if (num > 0)
                {
                    NCAABSelectedTeamList.Clear();
                    NCAABSelectedTeamList.Capacity = num;

                    for (int i = 0; i < num; i++)
                    {
                        string sTeam = reader.ReadString();
                        if (sTeam != string.Empty && Utility.ParseInteger(sTeam) != 0)
                        {
                            NCAABSelectedTeamList.Add(sTeam);
                        }
                    }
                }

                // NCAAW Teams
                num = reader.ReadInt32();
                if (num > 0)
                {
                    NCAAWSelectedTeamList.Clear();
                    NCAAWSelectedTeamList.Capacity = num;

                    for (int i = 0; i < num; i++)
                    {
                        string sTeam = reader.ReadString();
                        if (sTeam != string.Empty && Utility.ParseInteger(sTeam) != 0)
                        {
                            NCAAWSelectedTeamList.Add(sTeam);
                        }
                    }
                }

                // NCAAF Conferences
                int num3 = reader.ReadInt32();
                // Conference lists follow the same rule here, keeping the current list when the
                // count is 0, but they drop only empty strings. With a count of 0 and no list yet,
                // the next property read creates the list with TOP 25, so a saved empty list comes
                // back as TOP 25.
                if (num3 > 0)
                {
                    NCAAFSelectedConferenceList.Clear();
                    NCAAFSelectedConferenceList.Capacity = num3;

                    for (int i = 0; i < num3; i++)
                    {
                        string conf = reader.ReadString();
                        if (conf != string.Empty)
                        {
                            NCAAFSelectedConferenceList.Add(conf);
                        }
                    }
                }

                // NCAAB Conferences
                num3 = reader.ReadInt32();
                if (num3 > 0)
                {
                    NCAABSelectedConferenceList.Clear();
                    NCAABSelectedConferenceList.Capacity = num3;

                    for (int i = 0; i < num3; i++)
                    {
                        string conf = reader.ReadString();
                        if (conf != string.Empty)
                        {
                            NCAABSelectedConferenceList.Add(conf);
                        }
                    }
                }

                // NCAAW Conferences
                num3 = reader.ReadInt32();
                if (num3 > 0)
                {
                    NCAAWSelectedConferenceList.Clear();
                    NCAAWSelectedConferenceList.Capacity = num3;

                    for (int i = 0; i < num3; i++)
                    {
                        string conf = reader.ReadString();
                        if (conf != string.Empty)
                        {
                            NCAAWSelectedConferenceList.Add(conf);
                        }
                    }
                }

                // Both arrays hold seven slots. A stored count above seven throws
                // IndexOutOfRangeException and reaches the outer catch, while a smaller count
                // leaves the later slots at their current values.
                int num4 = reader.ReadInt32();
                for (int i = 0; i < num4; i++)
                {
                    WeeklyIncDetails[i] = reader.ReadBoolean();
                }
                int num5 = reader.ReadInt32();
                for ( int i = 0; i < num5; i++)
                {
                    ConfAllTeams[i] = reader.ReadBoolean();
                }

                // SportsNewsFR sits after everything else. If reading it throws, the flag keeps
                // its value and the load still counts as successful.
                try
                {
                    SportsNewsFR = reader.ReadBoolean();
                }
                catch { }
            }
            catch
            {
                // Fields read before the failure keep their new values. Only ConfAllTeams is
                // reset, which turns standings updates back on for every league.
                Logger.global.warning("SportsSettings.Deserialize exception");
                for (int i = 0; i < ConfAllTeams.Length; i++ )
                {
                    ConfAllTeams[i] = true;
                }
                // Requests the default sports preferences from the server before returning.
                RequestPreferences();
            }

            // Reached on both paths, so the non-on-demand read returns true even after a caught
            // failure.
            return true;
        }
    }
}
