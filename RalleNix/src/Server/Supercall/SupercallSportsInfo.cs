/*
 * Builds the poll and week-lite schedule requests and routes their replies into SportsCache. Two
 * abstract bases hold the shared steps. Both send super_schedule as the first parameter and the
 * literal text null as the third, set the tilde delimiter, and reject a first token containing
 * error before delegating to a subclass. Poll requests send polls and parse only after a start
 * token. Week-lite requests send week_lite, optionally followed by a colon and a conference list,
 * and parse after any non-error token. Subclasses pick the feed and the SportsCache object that
 * loads the data.
 */
using RalleNix.Data;
using RalleNix.Server;
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace RalleNix.Server.Supercall
{
    /// <summary>
    /// Subclasses pass the feed to the constructor and implement ProcessPolls. The URL is the same
    /// for every feed, and only GetCommand changes. For bs_ncaaf it returns SPO_bs_ncaaf, the same
    /// command the NCAAF game-info request uses, so the URL parameters are what separate the two
    /// requests.
    /// </summary>
    public abstract class SupercallSportsCollegePollBase : Interfaces.ISupportSupercall
    {
        String Delimiter = "~";
        String ProductID = "SPO";
        String FeedID = string.Empty;

        public SupercallSportsCollegePollBase(String feedID)
        {
            this.FeedID = feedID;
        }

        protected void ConstructP1(StringBuilder sbURL)
        {
            sbURL.Append("super_schedule");
        }

        protected void ConstructP2(StringBuilder sbURL)
        {
            sbURL.Append("polls");
        }

        protected void ConstructP3(StringBuilder sbURL)
        {
            sbURL.Append("null");
        }

        #region ISupportSupercall Members
        /// <summary>
        /// All three poll feeds report this same description.
        /// </summary>
        public String GetDesc()
        {
            return ("Sports College Poll");
        }

        public String GetCommand()
        {
            return ProductID + "_" + FeedID;
        }

        /// <summary>
        /// The three parameter values are fixed, so every poll request for a given id produces the
        /// same URL text.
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

            // Without a start token, ProcessPolls is not called and DateLastUpdated is left
            // unchanged, but the method still returns true.
            if (token.IndexOf("start") >= 0)
            {
                ProcessPolls(dataStream, psBase);
                SportsSettings.Instance.DateLastUpdated = DateTime.Now;
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Abstracted per specific sport.
        /// </summary>
        /// <param name="dataStream"></param>
        /// <param name="psBase"></param>
        protected abstract void ProcessPolls(Stream dataStream, ProxyServerBase psBase);

    }

    /// <summary>
    /// Unlike the basketball polls, nothing here marks the cache dirty after loading.
    /// </summary>
    public class SupercallSportsCollegeNcaafPoll : SupercallSportsCollegePollBase
    {
        public SupercallSportsCollegeNcaafPoll() : base("bs_ncaaf") { }
        protected override void ProcessPolls(Stream dataStream, ProxyServerBase psBase)
        {   
            // ncaaf - will fire redraw event on its own to support show of
            // cached data immediately
            SportsCache.Instance.NCAAFPolls.LoadNCAAFPolls(dataStream, psBase);            
        }
    }

    /// <summary>
    /// NCAAB and NCAAW use the shared LoadNCAABWPolls loader on separate cache objects. SetDirty is
    /// keyed by the sport name and runs only when the loader returns true.
    /// </summary>
    public class SupercallSportsCollegeNcaabPoll : SupercallSportsCollegePollBase
    {
        public SupercallSportsCollegeNcaabPoll() : base("bs_ncaab") { }
        protected override void ProcessPolls(Stream dataStream, ProxyServerBase psBase)
        {
            // cache and control logic for repaint is in basketball polls logic
            if (SportsCache.Instance.NCAABPolls.LoadNCAABWPolls(dataStream, psBase))
            {
                SportsCache.Instance.SetDirty("NCAAB");
            }
        }
    }

    public class SupercallSportsCollegeNcaawPoll : SupercallSportsCollegePollBase
    {
        public SupercallSportsCollegeNcaawPoll() : base("bs_ncaaw") { }
        protected override void ProcessPolls(Stream dataStream, ProxyServerBase psBase)
        {
            // cache and control logic for repaint is in basketball polls logic
            if (SportsCache.Instance.NCAAWPolls.LoadNCAABWPolls(dataStream, psBase))
            {
                SportsCache.Instance.SetDirty("NCAAW");
            }
        }
    }

    /// <summary>
    /// Base for week-lite requests. GetSelectedConferences lets a subclass narrow parameter 2 to
    /// chosen conferences.
    /// </summary>
    public abstract class SupercallSportsWeekLiteBase : Interfaces.ISupportSupercall
    {
        String Delimiter = "~";
        String ProductID = "SPO";
        String FeedID = string.Empty;

        public SupercallSportsWeekLiteBase(String feedID)
        {
            this.FeedID = feedID;
        }

        protected void ConstructP1(StringBuilder sbURL)
        {
            sbURL.Append("super_schedule");
        }

        /// <summary>
        /// An override returning X makes parameter 2 week_lite:X. The default empty string leaves
        /// it as plain week_lite with no colon.
        /// </summary>
        protected void ConstructP2(StringBuilder sbURL)
        {
            sbURL.Append("week_lite");
            string conferencesStr = GetSelectedConferences();
            if (conferencesStr != string.Empty)
            {
                sbURL.Append(":");
                sbURL.Append(conferencesStr);
            }
        }

        protected void ConstructP3(StringBuilder sbURL)
        {
            sbURL.Append("null");
        }

        #region ISupportSupercall Members
        public String GetDesc()
        {
            return ("Sports Week Lite");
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
        /// There is no start check here: any first token without error leads to ProcessWeeklyLite.
        /// DateLastUpdated is stamped whether or not the subclass loaded anything.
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

            ProcessWeeklyLite(dataStream, psBase);
            SportsSettings.Instance.DateLastUpdated = DateTime.Now;
            return true;
        }

        #endregion

        /// <summary>
        /// Abstracted for specific sports
        /// </summary>
        /// <param name="dataStream"></param>
        /// <param name="psBase"></param>
        protected abstract void ProcessWeeklyLite(Stream dataStream, ProxyServerBase psBase);

        /// <summary>
        /// Can be overriden to supply sport specific selected conference names.
        /// </summary>
        /// <returns></returns>
        protected virtual string GetSelectedConferences()
        {
            // Neither the MLB nor the NHL subclass overrides this, so their requests carry no
            // conference list.
            return string.Empty;
        }
    }

    /// <summary>
    /// Marks the cache dirty under MLB only when LoadWeekLite returns true. The NHL class below
    /// does the same with its own cache object and key.
    /// </summary>
    public class SupercallSportsMlbWeekLite : SupercallSportsWeekLiteBase
    {
        public SupercallSportsMlbWeekLite() : base("bs_mlb") { }
        protected override void ProcessWeeklyLite(Stream dataStream, ProxyServerBase psBase)
        {
            if (SportsCache.Instance.MLBWeeklyLite.LoadWeekLite(dataStream, psBase))
            {
                SportsCache.Instance.SetDirty("MLB");
            }
        }
    }

    public class SupercallSportsNhlWeekLite : SupercallSportsWeekLiteBase
    {
        public SupercallSportsNhlWeekLite() : base("bs_nhl") { }
        protected override void ProcessWeeklyLite(Stream dataStream, ProxyServerBase psBase)
        {
            if (SportsCache.Instance.NHLWeeklyLite.LoadWeekLite(dataStream, psBase))
            {
                SportsCache.Instance.SetDirty("NHL");
            }
        }
    }
}
