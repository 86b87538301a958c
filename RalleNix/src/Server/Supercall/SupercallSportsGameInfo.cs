/*
 * Requests the details of one game in one of seven sports and caches the parsed game. Each class
 * keeps the away team ID, home team ID and date given to its constructor. ConstructURL writes
 * three parameters, each right after a SupercallProxyServer.SupercallURLElement call: game_info,
 * the date with slashes turned into dashes, and the two team IDs joined by a dash. ProcessResponse
 * sets the shared parser's delimiter, treats a first token containing error as a failed login, and
 * on start hands the rest of the stream to the sport's game class. The classes differ only in
 * feed, description, game type and sport key, and the NCAAF one also catches a failed parse.
 */
using System;
using System.IO;
using System.Text;
using RalleNix.Data;
using RalleNix.Server;

namespace RalleNix.Server.Supercall
{
    /// <summary>
    /// Game-detail request for one MLB game. Its fields are set only in the constructor, so each
    /// instance is bound to a single matchup and date.
    /// </summary>
    public class SuperCallSportsMLBGameInfo : Interfaces.ISupportSupercall
    {
        /// <summary>
        /// Token separator for the reply. ProcessResponse copies it onto psBase before the first
        /// ParseToken call, so parsing this reply does not depend on whatever delimiter psBase held
        /// before.
        /// </summary>
        String Delimiter = "~";
        /// <summary>
        /// ProductID and FeedID together form the command SPO_bs_mlb. ProductID is also passed with
        /// every URL element call in ConstructURL.
        /// </summary>
        String ProductID = "SPO";
        String FeedID = "bs_mlb";
        String AwayTeamId = String.Empty;
        String HomeTeamId = String.Empty;
        /// <summary>
        /// Kept in the caller's form. The URL gets a dashed copy, but GameCache.CacheGame receives
        /// this original string.
        /// </summary>
        String Date = String.Empty;

        /// <summary>
        /// Dt must not be null, because ConstructP2 calls Replace on it. A null team ID is appended
        /// by StringBuilder as nothing, which leaves only the dash.
        /// </summary>
        public SuperCallSportsMLBGameInfo(String AwayTeamID, String HomeTeamID, String Dt)
        {
            this.AwayTeamId = AwayTeamID;
            this.HomeTeamId = HomeTeamID;
            this.Date = Dt;
        }

        protected void ConstructP1(StringBuilder sbURL)
        {
            sbURL.Append("game_info");
        }

        /// <summary>
        /// String.Replace swaps every slash, not just the first, so a date written with two slashes
        /// reaches the URL with two dashes.
        /// </summary>
        protected void ConstructP2(StringBuilder sbURL)
        {
            sbURL.Append(Date.Replace("/", "-"));
        }

        /// <summary>
        /// The away ID always comes first: away X and home Y produce X-Y.
        /// </summary>
        protected void ConstructP3(StringBuilder sbURL)
        {
            sbURL.Append(AwayTeamId);
            sbURL.Append("-");
            sbURL.Append(HomeTeamId);
        }

        #region ISupportSupercall Members
        public String GetDesc()
        {
            return ("Sports MLB Game Info");
        }

        public String GetCommand()
        {
            return ProductID + "_" + FeedID;
        }

        /// <summary>
        /// Order matters. Each SupercallURLElement call is given the parameter number 1, 2 or 3 and
        /// the same sbURL, and the matching ConstructP call appends directly after it. id is passed
        /// through unchanged to all three calls.
        /// </summary>
        public void ConstructURL(int id, StringBuilder sbURL)
        {
            SupercallProxyServer.SupercallURLElement(ProductID, id, 1, sbURL);
            ConstructP1(sbURL);
            SupercallProxyServer.SupercallURLElement(ProductID, id, 2, sbURL);
            ConstructP2(sbURL);
            SupercallProxyServer.SupercallURLElement(ProductID, id, 3, sbURL);
            ConstructP3(sbURL);

        }

        /// <summary>
        /// Returns false only when the first token contains error. A token with neither error nor
        /// start still returns true and leaves the cache and DateLastUpdated untouched.
        /// </summary>
        public bool ProcessResponse(Stream dataStream, ProxyServerBase psBase)
        {
            psBase.delimiter = Delimiter;
            String token = psBase.ParseToken(dataStream);
            // This is a substring test, so error anywhere in the token counts. It is checked
            // before start, so a token holding both is treated as an error.
            if (token.IndexOf("error") >= 0)
            {
                Miscellaneous.Utility.HandleInvalidLogin(token, psBase);
                return false;
            }
            if (token.IndexOf("start") >= 0)
            {
                // MLBGame gets the stream positioned just after the start token and keeps reading
                // through psBase with the tilde delimiter set above.
                MLBGame game = new MLBGame(dataStream, psBase);
                GameCache.CacheGame(SportsConstants.Sport.MLB, game, Date);
                // Stamped only after a game has been parsed and cached.
                SportsSettings.Instance.DateLastUpdated = DateTime.Now;
            }

            return true;
        }

        #endregion
    }

    /// <summary>
    /// Same request shape and parsing as the MLB class, but with feed bs_nhl, NHLGame for the body
    /// and the NHL sport key. Its command is SPO_bs_nhl.
    /// </summary>
    public class SuperCallSportsNHLGameInfo : Interfaces.ISupportSupercall
    {
        String Delimiter = "~";
        String ProductID = "SPO";
        String FeedID = "bs_nhl";
        String AwayTeamId = String.Empty;
        String HomeTeamId = String.Empty;
        String Date = String.Empty;

        public SuperCallSportsNHLGameInfo(String AwayTeamID, String HomeTeamID, String Dt)
        {
            this.AwayTeamId = AwayTeamID;
            this.HomeTeamId = HomeTeamID;
            this.Date = Dt;
        }

        protected void ConstructP1(StringBuilder sbURL)
        {
            sbURL.Append("game_info");
        }

        protected void ConstructP2(StringBuilder sbURL)
        {
            // Only the URL copy is dashed. CacheGame below still gets Date with its slashes.
            sbURL.Append(Date.Replace("/", "-"));
        }

        protected void ConstructP3(StringBuilder sbURL)
        {
            sbURL.Append(AwayTeamId);
            sbURL.Append("-");
            sbURL.Append(HomeTeamId);
        }

        #region ISupportSupercall Members
        public String GetDesc()
        {
            return ("Sports NHL Game Info");
        }

        public String GetCommand()
        {
            return ProductID + "_" + FeedID;
        }

        public void ConstructURL(int id, StringBuilder sbURL)
        {
            SupercallProxyServer.SupercallURLElement(ProductID, id, 1, sbURL);
            ConstructP1(sbURL);
            SupercallProxyServer.SupercallURLElement(ProductID, id, 2, sbURL);
            ConstructP2(sbURL);
            SupercallProxyServer.SupercallURLElement(ProductID, id, 3, sbURL);
            ConstructP3(sbURL);
        }

        /// <summary>
        /// Returns false for an error token, otherwise true whether or not a game was cached.
        /// </summary>
        public bool ProcessResponse(Stream dataStream, ProxyServerBase psBase)
        {
            psBase.delimiter = Delimiter;
            String token = psBase.ParseToken(dataStream);
            if (token.IndexOf("error") >= 0)
            {
                Miscellaneous.Utility.HandleInvalidLogin(token, psBase);
                return false;
            }
            if (token.IndexOf("start") >= 0)
            {
                // The game body is read from the same stream right after the start token.
                NHLGame game = new NHLGame(dataStream, psBase);
                GameCache.CacheGame(SportsConstants.Sport.NHL, game, Date);
                SportsSettings.Instance.DateLastUpdated = DateTime.Now;
            }

            return true;
        }

        #endregion
    }

    /// <summary>
    /// Same as the MLB class with feed bs_nba, NBAGame and the NBA sport key. Its command is
    /// SPO_bs_nba.
    /// </summary>
    public class SuperCallSportsNBAGameInfo : Interfaces.ISupportSupercall
    {
        String Delimiter = "~";
        String ProductID = "SPO";
        String FeedID = "bs_nba";
        String AwayTeamId = String.Empty;
        String HomeTeamId = String.Empty;
        String Date = String.Empty;

        public SuperCallSportsNBAGameInfo(String AwayTeamID, String HomeTeamID, String Dt)
        {
            this.AwayTeamId = AwayTeamID;
            this.HomeTeamId = HomeTeamID;
            this.Date = Dt;
        }

        protected void ConstructP1(StringBuilder sbURL)
        {
            sbURL.Append("game_info");
        }

        protected void ConstructP2(StringBuilder sbURL)
        {
            sbURL.Append(Date.Replace("/", "-"));
        }

        protected void ConstructP3(StringBuilder sbURL)
        {
            sbURL.Append(AwayTeamId);
            sbURL.Append("-");
            sbURL.Append(HomeTeamId);
        }

        #region ISupportSupercall Members
        public String GetDesc()
        {
            return ("Sports NBA Game Info");
        }

        public String GetCommand()
        {
            return ProductID + "_" + FeedID;
        }

        public void ConstructURL(int id, StringBuilder sbURL)
        {
            SupercallProxyServer.SupercallURLElement(ProductID, id, 1, sbURL);
            ConstructP1(sbURL);
            SupercallProxyServer.SupercallURLElement(ProductID, id, 2, sbURL);
            ConstructP2(sbURL);
            SupercallProxyServer.SupercallURLElement(ProductID, id, 3, sbURL);
            ConstructP3(sbURL);
        }

        public bool ProcessResponse(Stream dataStream, ProxyServerBase psBase)
        {
            psBase.delimiter = Delimiter;
            // Reads with the tilde delimiter set on the line before.
            String token = psBase.ParseToken(dataStream);
            if (token.IndexOf("error") >= 0)
            {
                Miscellaneous.Utility.HandleInvalidLogin(token, psBase);
                return false;
            }
            if (token.IndexOf("start") >= 0)
            {
                // Parsed and cached only after a token containing start, and only if no error was
                // seen first.
                NBAGame game = new NBAGame(dataStream, psBase);
                GameCache.CacheGame(SportsConstants.Sport.NBA, game, Date);
                SportsSettings.Instance.DateLastUpdated = DateTime.Now;
            }

            return true;
        }

        #endregion
    }

    /// <summary>
    /// Same as the MLB class with feed bs_nfl, NFLGame and the NFL sport key. Its command is
    /// SPO_bs_nfl.
    /// </summary>
    public class SuperCallSportsNFLGameInfo : Interfaces.ISupportSupercall
    {
        String Delimiter = "~";
        String ProductID = "SPO";
        String FeedID = "bs_nfl";
        String AwayTeamId = String.Empty;
        String HomeTeamId = String.Empty;
        String Date = String.Empty;

        public SuperCallSportsNFLGameInfo(String AwayTeamID, String HomeTeamID, String Dt)
        {
            this.AwayTeamId = AwayTeamID;
            this.HomeTeamId = HomeTeamID;
            this.Date = Dt;
        }

        protected void ConstructP1(StringBuilder sbURL)
        {
            sbURL.Append("game_info");
        }

        protected void ConstructP2(StringBuilder sbURL)
        {
            sbURL.Append(Date.Replace("/", "-"));
        }

        protected void ConstructP3(StringBuilder sbURL)
        {
            sbURL.Append(AwayTeamId);
            sbURL.Append("-");
            sbURL.Append(HomeTeamId);
        }

        #region ISupportSupercall Members
        public String GetDesc()
        {
            return ("Sports NFL Game Info");
        }

        public String GetCommand()
        {
            return ProductID + "_" + FeedID;
        }

        /// <summary>
        /// Parameter 3 is the away-home pair, and the date sits in parameter 2.
        /// </summary>
        public void ConstructURL(int id, StringBuilder sbURL)
        {
            SupercallProxyServer.SupercallURLElement(ProductID, id, 1, sbURL);
            ConstructP1(sbURL);
            SupercallProxyServer.SupercallURLElement(ProductID, id, 2, sbURL);
            ConstructP2(sbURL);
            SupercallProxyServer.SupercallURLElement(ProductID, id, 3, sbURL);
            ConstructP3(sbURL);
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
            if (token.IndexOf("start") >= 0)
            {
                // The NFL cache entry is keyed by sport and the original, undashed date.
                NFLGame game = new NFLGame(dataStream, psBase);
                GameCache.CacheGame(SportsConstants.Sport.NFL, game, Date);
                SportsSettings.Instance.DateLastUpdated = DateTime.Now;
            }

            return true;
        }

        #endregion
    }

    /// <summary>
    /// Same as the MLB class with feed bs_ncaab, NCAABGame and the NCAAB sport key. Its command is
    /// SPO_bs_ncaab.
    /// </summary>
    public class SuperCallSportsNCAABGameInfo : Interfaces.ISupportSupercall
    {
        String Delimiter = "~";
        String ProductID = "SPO";
        String FeedID = "bs_ncaab";
        String AwayTeamId = String.Empty;
        String HomeTeamId = String.Empty;
        String Date = String.Empty;

        public SuperCallSportsNCAABGameInfo(String AwayTeamID, String HomeTeamID, String Dt)
        {
            this.AwayTeamId = AwayTeamID;
            this.HomeTeamId = HomeTeamID;
            this.Date = Dt;
        }

        protected void ConstructP1(StringBuilder sbURL)
        {
            sbURL.Append("game_info");
        }

        protected void ConstructP2(StringBuilder sbURL)
        {
            sbURL.Append(Date.Replace("/", "-"));
        }

        protected void ConstructP3(StringBuilder sbURL)
        {
            sbURL.Append(AwayTeamId);
            sbURL.Append("-");
            sbURL.Append(HomeTeamId);
        }

        #region ISupportSupercall Members
        public String GetDesc()
        {
            return ("Sports NCAAB Game Info");
        }

        public String GetCommand()
        {
            return ProductID + "_" + FeedID;
        }

        public void ConstructURL(int id, StringBuilder sbURL)
        {
            SupercallProxyServer.SupercallURLElement(ProductID, id, 1, sbURL);
            ConstructP1(sbURL);
            SupercallProxyServer.SupercallURLElement(ProductID, id, 2, sbURL);
            ConstructP2(sbURL);
            SupercallProxyServer.SupercallURLElement(ProductID, id, 3, sbURL);
            ConstructP3(sbURL);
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
            if (token.IndexOf("start") >= 0)
            {
                // Any exception from NCAABGame or CacheGame goes to the caller, unlike the NCAAF
                // class, which catches it.
                NCAABGame game = new NCAABGame(dataStream, psBase);
                GameCache.CacheGame(SportsConstants.Sport.NCAAB, game, Date);
                SportsSettings.Instance.DateLastUpdated = DateTime.Now;
            }

            return true;
        }

        #endregion
    }

    /// <summary>
    /// Same as the MLB class with feed bs_ncaaw, NCAAWGame and the NCAAW sport key. Its command is
    /// SPO_bs_ncaaw.
    /// </summary>
    public class SuperCallSportsNCAAWGameInfo : Interfaces.ISupportSupercall
    {
        String Delimiter = "~";
        String ProductID = "SPO";
        String FeedID = "bs_ncaaw";
        String AwayTeamId = String.Empty;
        String HomeTeamId = String.Empty;
        String Date = String.Empty;

        public SuperCallSportsNCAAWGameInfo(String AwayTeamID, String HomeTeamID, String Dt)
        {
            this.AwayTeamId = AwayTeamID;
            this.HomeTeamId = HomeTeamID;
            this.Date = Dt;
        }

        protected void ConstructP1(StringBuilder sbURL)
        {
            sbURL.Append("game_info");
        }

        protected void ConstructP2(StringBuilder sbURL)
        {
            sbURL.Append(Date.Replace("/", "-"));
        }

        protected void ConstructP3(StringBuilder sbURL)
        {
            sbURL.Append(AwayTeamId);
            sbURL.Append("-");
            sbURL.Append(HomeTeamId);
        }

        #region ISupportSupercall Members
        public String GetDesc()
        {
            return ("Sports NCAAW Game Info");
        }

        public String GetCommand()
        {
            return ProductID + "_" + FeedID;
        }

        public void ConstructURL(int id, StringBuilder sbURL)
        {
            SupercallProxyServer.SupercallURLElement(ProductID, id, 1, sbURL);
            ConstructP1(sbURL);
            SupercallProxyServer.SupercallURLElement(ProductID, id, 2, sbURL);
            ConstructP2(sbURL);
            SupercallProxyServer.SupercallURLElement(ProductID, id, 3, sbURL);
            ConstructP3(sbURL);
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
            if (token.IndexOf("start") >= 0)
            {
                // The NCAAW cache entry uses the original date string, as in the other sports.
                NCAAWGame game = new NCAAWGame(dataStream, psBase);
                GameCache.CacheGame(SportsConstants.Sport.NCAAW, game, Date);
                SportsSettings.Instance.DateLastUpdated = DateTime.Now;
            }

            return true;
        }

        #endregion
    }

    /// <summary>
    /// Same request as the other classes with feed bs_ncaaf, NCAAFGame and the NCAAF sport key. It
    /// differs in catching a failed parse.
    /// </summary>
    public class SuperCallSportsNCAAFGameInfo : Interfaces.ISupportSupercall
    {
        String Delimiter = "~";
        String ProductID = "SPO";
        String FeedID = "bs_ncaaf";
        String AwayTeamId = String.Empty;
        String HomeTeamId = String.Empty;
        String Date = String.Empty;

        public SuperCallSportsNCAAFGameInfo(String AwayTeamID, String HomeTeamID, String Dt)
        {
            this.AwayTeamId = AwayTeamID;
            this.HomeTeamId = HomeTeamID;
            this.Date = Dt;
        }

        protected void ConstructP1(StringBuilder sbURL)
        {
            sbURL.Append("game_info");
        }

        protected void ConstructP2(StringBuilder sbURL)
        {
            sbURL.Append(Date.Replace("/", "-"));
        }

        protected void ConstructP3(StringBuilder sbURL)
        {
            sbURL.Append(AwayTeamId);
            sbURL.Append("-");
            sbURL.Append(HomeTeamId);
        }

        #region ISupportSupercall Members
        public String GetDesc()
        {
            return ("Sports NCAAF Game Info");
        }

        public String GetCommand()
        {
            return ProductID + "_" + FeedID;
        }

        public void ConstructURL(int id, StringBuilder sbURL)
        {
            SupercallProxyServer.SupercallURLElement(ProductID, id, 1, sbURL);
            ConstructP1(sbURL);
            SupercallProxyServer.SupercallURLElement(ProductID, id, 2, sbURL);
            ConstructP2(sbURL);
            SupercallProxyServer.SupercallURLElement(ProductID, id, 3, sbURL);
            ConstructP3(sbURL);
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
            if (token.IndexOf("start") >= 0)
            {
                // Any exception from parsing or caching is caught. The user is shown a message box
                // and the method returns false, the same result an error token gives, but
                // HandleInvalidLogin is not called.
                try
                {
                    NCAAFGame game = new NCAAFGame(dataStream, psBase);
                    GameCache.CacheGame(SportsConstants.Sport.NCAAF, game, Date);
                }
                catch
                {
                    var msg = "No scores available for this game.";
                    System.Windows.Forms.MessageBox.Show(msg);
                    return false;
                }
                // Skipped when the catch returns, so DateLastUpdated moves only after a successful
                // parse.
                SportsSettings.Instance.DateLastUpdated = DateTime.Now;
            }

            return true;
        }

        #endregion
    }
}
