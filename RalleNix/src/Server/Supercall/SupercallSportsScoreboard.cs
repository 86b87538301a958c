/*
 * Requests the combined scoreboard for all sports and rebuilds the scoreboard cache from the
 * reply. The request names a fixed list of pro and racing sports, adds each college sport that has
 * selected conferences, and records the request time. The reply is read token by token: an update
 * interval, a sports count, then for each sport up to three day blocks of dated games, whose
 * fields depend on the sport and day type. UnpackSport can read one token past its own sport, and
 * it parks that token in pendingToken so the loop in ProcessResponse uses it as the next sport
 * header.
 */
using RalleNix.Data;
using RalleNix.util.logging;
using System;
using System.IO;
using System.Text;

namespace RalleNix.Server.Supercall
{
    public class SupercallSportsScoreboard : Interfaces.ISupportSupercall
    {
        private String Delimiter = "~";
        private String ProductID = "SPO";
        private String FeedID = "bs_scoreboard";
        /// <summary>
        /// Holds a token that UnpackSport read but did not consume. It is cleared before each
        /// sports section is parsed.
        /// </summary>
        private String pendingToken = null;

        public SupercallSportsScoreboard() { }

        protected void ConstructP1(StringBuilder sbURL)
        {
            sbURL.Append("scores");
        }

        /// <summary>
        /// Example: with conferences A and B selected for NCAAF and none for the others, parameter
        /// 2 becomes mlb,nba,nhl,nfl,nascar,f1,ncaaf:A;B. A college sport with no selection is left
        /// out entirely.
        /// </summary>
        protected void ConstructP2(StringBuilder sbURL)
        {
            sbURL.Append("mlb,nba,nhl,nfl,nascar,f1");
            string strValue = FormatConferenceList(SportsConstants.Sport.NCAAF);
            if (strValue != string.Empty)
            {
                sbURL.Append(",ncaaf:");
                sbURL.Append(strValue);
            }
            strValue = FormatConferenceList(SportsConstants.Sport.NCAAB);
            if (strValue != string.Empty)
            {
                sbURL.Append(",ncaab:");
                sbURL.Append(strValue);
            }
            strValue = FormatConferenceList(SportsConstants.Sport.NCAAW);
            if (strValue != string.Empty)
            {
                sbURL.Append(",ncaaw:");
                sbURL.Append(strValue);
            }
        }

        protected void ConstructP3(StringBuilder sbURL)
        {
            sbURL.Append("null");
        }

        /// <summary>
        /// Joins the selected names with semicolons and adds no leading or trailing separator, so A
        /// and B give A;B. An empty list yields an empty string, which ConstructP2 treats as no
        /// selection.
        /// </summary>
        protected string FormatConferenceList(SportsConstants.Sport sport)
        {
            var selectedConf = string.Empty;
            var conferenceList = SportsSettings.Instance.GetSelectedConferenceList(sport);
            foreach (var conferenceVar in conferenceList)
            {
                if (selectedConf != string.Empty)
                {
                    selectedConf += ";";
                }

                selectedConf += conferenceVar;
            }

            return selectedConf;
        }

        static protected Logger logger = LogManager.getLogManager().getLogger("Server");

        #region ISupportSupercall Members

        public String GetDesc()
        {
            return ("Sports Scoreboard");
        }

        public String GetCommand()
        {
            return ProductID + "_" + FeedID;
        }

        /// <summary>
        /// LastUpdatedScoreboard is set when the URL is built, before any reply arrives, so it
        /// marks the request time even if the reply later fails.
        /// </summary>
        public void ConstructURL(int id, StringBuilder sbURL)
        {
            SupercallProxyServer.SupercallURLElement(ProductID, id, 1, sbURL);
            ConstructP1(sbURL);
            SupercallProxyServer.SupercallURLElement(ProductID, id, 2, sbURL);
            ConstructP2(sbURL);
            SupercallProxyServer.SupercallURLElement(ProductID, id, 3, sbURL);
            ConstructP3(sbURL);
            SportsCache.Instance.LastUpdatedScoreboard = DateTime.Now;
        }

        public bool ProcessResponse(Stream dataStream, ProxyServerBase psBase)
        {
            psBase.delimiter = Delimiter;
            String token = psBase.ParseToken(dataStream);
            if (token.IndexOf("error") >= 0)
            {
                Miscellaneous.Utility.HandleInvalidLogin(token, psBase);
                return false;
            }
            
            // After start come the refresh interval and then the sports header. The cache is
            // cleared before the header is checked, so a reply without a sports section leaves the
            // scoreboard empty.
            if (token.IndexOf("start") >= 0)
            {
                token = psBase.ParseToken(dataStream);
                SportsCache.Instance.ScoreboardUpdateInterval = Miscellaneous.Utility.ParseInteger(token);
                logger.log(Level.INFO, "ScoreboardUpdateInterval = {0}", token);
                token = psBase.ParseToken(dataStream);
                SportsCache.Instance.ClearScoreboardCache();

                // on error, there will be no sport section
                if (token.IndexOf("sports-") == 0)
                {
                    // Example: sports-3 gives an offset of 6 and a count of 3. Convert.ToInt16
                    // throws on a non-numeric count or on one above 32767.
                    int offset = token.IndexOf("-");
                    short totalSportCategories = Convert.ToInt16(token.Substring(offset + 1));
                    // Cleared so a token left over from an earlier reply cannot be taken as this
                    // reply's first sport header.
                    pendingToken = null;
                    for (int catCnt = 0; catCnt < totalSportCategories; catCnt++)
                    {
                        // Uses the token UnpackSport already read, if there is one, instead of
                        // reading a new one, so that header is not skipped. A token not starting
                        // with sport- still uses up one pass of the count.
                        token = pendingToken ?? psBase.ParseToken(dataStream);
                        pendingToken = null;
                        if (token.IndexOf("sport-") == 0)
                        {
                            // The token after the sport- header is the category name, such as mlb
                            // or ncaaf, which UnpackDays maps to a sport.
                            String category = psBase.ParseToken(dataStream);
                            UnpackSport(category, dataStream, psBase);
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Reads the optional pdays-, cdays- and fdays- blocks in that fixed order. A block that is
        /// absent simply fails its prefix test, and the same token is tried against the next
        /// prefix.
        /// </summary>
        private void UnpackSport(String category, Stream dataStream, ProxyServerBase psBase)
        { 
            short totalDays = 0;
            String token = psBase.ParseToken(dataStream);
            
            if (token.Equals("no-week-schedule"))
            {
                // No games for this sport at this time, return..
                return;
            }

            if (token.IndexOf("pdays-") == 0)
            {
                totalDays = Convert.ToInt16(token.Substring(token.IndexOf("-") + 1));
                UnpackDays(category, dataStream, psBase, totalDays, ScoreboardItem.DayTypes.PREVIOUS);
                token = psBase.ParseToken(dataStream);
            }

            if (token.IndexOf("cdays-") == 0)
            {
                totalDays = Convert.ToInt16(token.Substring(token.IndexOf("-") + 1));
                UnpackDays(category, dataStream, psBase, totalDays, ScoreboardItem.DayTypes.CURRENT);
                token = psBase.ParseToken(dataStream);
            }

            // Without fdays-, the token just read belongs to what follows this sport, so it is
            // kept in pendingToken. Example: a sport with only pdays-2 reads two days, reads one
            // more token, finds neither cdays- nor fdays-, and parks that token. After an fdays-
            // block nothing extra is read, so pendingToken stays null.
            if (token.IndexOf("fdays-") == 0)
            {
                totalDays = Convert.ToInt16(token.Substring(token.IndexOf("-") + 1));
                UnpackDays(category, dataStream, psBase, totalDays, ScoreboardItem.DayTypes.FUTURE);
            }
            else
            {
                pendingToken = token;
            }
        }

        /// <summary>
        /// Each day starts with a token that is read and not used, then the day's date, then a
        /// count token whose number after the first dash is the number of games.
        /// </summary>
        private void UnpackDays(String category, Stream dataStream, ProxyServerBase psBase, int days, ScoreboardItem.DayTypes dType)
        {
            for (int daycnt = 0; daycnt < days; daycnt++)
            {
                String token = psBase.ParseToken(dataStream);
                String tokenDate = psBase.ParseToken(dataStream);

                token = psBase.ParseToken(dataStream);
                int offset = token.IndexOf("-");
                Int16 totalGamesForDay = Convert.ToInt16(token.Substring(offset + 1));

                for (int game = 0; game < totalGamesForDay; game++)
                {
                    ScoreboardItem scoreItem = null;
                    SportsConstants.Sport sport = SportsConstants.Sport.UNINITIALIZED;

                    // Each game begins with a token that is read and not stored. The category then
                    // decides how many more tokens belong to the game.
                    token = psBase.ParseToken(dataStream);
                    switch (category)
                    {
                        case "f1":
                            sport = SportsConstants.Sport.FORMULA1;                             
                            break;
                        case "nascar":
                            sport = SportsConstants.Sport.NASCAR;                            
                            break;
                        case "mlb":
                            sport = SportsConstants.Sport.MLB;                            
                            break;
                        case "nfl":
                            sport = SportsConstants.Sport.NFL;                            
                            break;
                        case "nhl":
                            sport = SportsConstants.Sport.NHL;                            
                            break;
                        case "nba":
                            sport = SportsConstants.Sport.NBA;                            
                            break;
                        case "ncaaf":
                            sport = SportsConstants.Sport.NCAAF;                            
                            break;
                        case "ncaab":
                            sport = SportsConstants.Sport.NCAAB;                            
                            break;
                        case "ncaaw":
                            sport = SportsConstants.Sport.NCAAW;                            
                            break;

                        default:
                            break;
                    }

                    // Racing events read six fields, plus a winner on previous days: seven tokens
                    // per previous-day race, six otherwise.
                    if (sport == SportsConstants.Sport.FORMULA1 || sport == SportsConstants.Sport.NASCAR)
                    {
                        scoreItem = new ScoreboardItem();                        
                        scoreItem.EventId = psBase.ParseToken(dataStream);
                        scoreItem.RaceName = psBase.ParseToken(dataStream);
                        scoreItem.Track = psBase.ParseToken(dataStream);
                        scoreItem.StartTime = psBase.ParseToken(dataStream);
                        scoreItem.TotalLaps = psBase.ParseToken(dataStream);
                        scoreItem.Status = psBase.ParseToken(dataStream);
                        if( dType == ScoreboardItem.DayTypes.PREVIOUS )
                        {
                            scoreItem.Winner = psBase.ParseToken(dataStream);   
                        }
                    }
                    else if( sport != SportsConstants.Sport.UNINITIALIZED )                                            
                    {
                        // Team sports always read two team codes. Previous and current days add
                        // five result fields, for seven in all, and future days add only a start
                        // time, for three.
                        scoreItem = new ScoreboardItem();
                        scoreItem.AwayTeamCode = psBase.ParseToken(dataStream);
                        scoreItem.HomeTeamCode = psBase.ParseToken(dataStream);

                        if (dType == ScoreboardItem.DayTypes.PREVIOUS || dType == ScoreboardItem.DayTypes.CURRENT)
                        {
                            scoreItem.Score = psBase.ParseToken(dataStream);
                            scoreItem.Results = psBase.ParseToken(dataStream);
                            scoreItem.Status = psBase.ParseToken(dataStream);
                            scoreItem.Period = psBase.ParseToken(dataStream);
                            // Lower-cased before it is stored.
                            scoreItem.TimeRemaining = psBase.ParseToken(dataStream).ToLower();
                        }
                        else if (dType == ScoreboardItem.DayTypes.FUTURE)
                        {
                            scoreItem.StartTime = psBase.ParseToken(dataStream);
                        }
                    }

                    // An unrecognized category leaves the sport UNINITIALIZED, so no fields are
                    // read and no item is added for that game.
                    if (scoreItem != null)
                    {
                        // Day type, sport and date are set here for every item, so the branches
                        // above read only the game's own fields.
                        scoreItem.DayType = dType;
                        scoreItem.SportCategory = sport;
                        scoreItem.Date = tokenDate;
                        SportsCache.Instance.AddScoreboardItem(scoreItem);
                    }
                }
            }
        }

        #endregion 
    }    
}
