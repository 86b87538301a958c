#region Using directives

using System;
using System.Text;
using System.IO;

using RalleNix.Miscellaneous;
using RalleNix.Interfaces;
using RalleNix.Data;

#endregion

namespace RalleNix.Server.Supercall
{
    /// <summary>
    /// resp = NFLStandings
    /// </summary>
    public class SupercallSportsNflStandings : ISupportSupercall
    {
        #region Members

        private string Delimiter = "~";
        private string ProductID = "SPO";
        private string FeedID = "bs_nfl";

        #endregion

        protected void ConstructP1(StringBuilder sbURL)
        {
            // Super_schedule - for standings, p1=super_schedule
            sbURL.Append("super_schedule");
        }

        protected void ConstructP2(StringBuilder sbURL)
        {
            // standings - for standings, p2=standings
            sbURL.Append("standings");
        }

        protected void ConstructP3(StringBuilder sbURL)
        {
            // null - for standings, p3=null
            sbURL.Append("null");
        }

        // Members of ISupportSupercall

        /// <summary>
        /// Gets a string indicating the description of this class as referenced e.g. in the Session Monitor application 
        /// </summary>
        public string GetDesc()
        {
            return "Sports NFL Standings";
        }

        /// <summary>
        /// Gets a string indicating the command code of this class as referenced e.g. in the Session Monitor application 
        /// </summary>
        public string GetCommand()
        {
            // With the fields above this gives "SPO_bs_nfl".
            return string.Format(
                "{0}_{1}",
                ProductID, FeedID);
        }
        
        public void ConstructURL(int id, StringBuilder sbURL)
        {
            // Each parameter value is written right after its numbered element, so the order p1,
            // p2, p3 must be kept.
            SupercallProxyServer.SupercallURLElement(ProductID, id,
                1, sbURL);
            ConstructP1(sbURL);

            SupercallProxyServer.SupercallURLElement(ProductID, id,
                2, sbURL);
            ConstructP2(sbURL);

            SupercallProxyServer.SupercallURLElement(ProductID, id,
                3, sbURL);
            ConstructP3(sbURL);
        }

        /// <summary>
        /// processes the result of the http request in the form of a data stream seperated by delimiters (~)
        /// </summary>
        /// <param name="dataStream">stream containing the http body</param>
        public bool ProcessResponse(Stream dataStream, ProxyServerBase psBase)
        {
            // The delimiter is set before the first token is read, because the parser splits the
            // stream on it.
            psBase.delimiter = Delimiter;

            // read first token
            var token = psBase.ParseToken(dataStream);

            // is it an error?
            if (token.IndexOf("error") >= 0)
            {
                // handle specific error condition
                Utility.HandleInvalidLogin(token, psBase);
                return false;
            }

            // do the right thing for for standings
            if (token.IndexOf("start") >= 0)
            {
                NFLConferenceStandings.Instance.LoadStandings(dataStream, psBase);
                
                // The update time is stamped only after the standings have loaded.
                SportsSettings.Instance.DateLastUpdated = DateTime.Now;
            }
            return true;
        }
    }
}
