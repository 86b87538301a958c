/*
 * Requests the box office ranking, sending "box" and two "null" parts, and rebuilds
 * ShowbizSettings.Instance.BoxOfficeItems from the '|'-separated reply. ProcessResponse first
 * checks for an error token and stamps the update time. It then reads a ranks header, followed by
 * a fixed twelve-token record for each entry.
 */
namespace RalleNix.Server.Supercall
{
    using RalleNix.Data;
    using RalleNix.Interfaces;
    using RalleNix.Miscellaneous;
    using System;
    using System.IO;
    using System.Text;

    public class SupercallShowbizBoxOffice : ISupportSupercall
    {
        protected string Delimiter = "|";
        protected string ProductID = "MOV";
        protected string FeedID = "m_sl";

        protected void ConstructP1(StringBuilder sbURL)
        {
            sbURL.Append("box");
        }

        protected void ConstructP2(StringBuilder sbURL)
        {
            sbURL.Append("null");
        }

        protected void ConstructP3(StringBuilder sbURL)
        {
            sbURL.Append("null");
        }

        // ISupportSupercall Members
        public string GetDesc()
        {
            return "Entertain Boxoffice";
        }

        public string GetCommand()
        {
            return string.Format("{0}_{1}", ProductID, FeedID);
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
            string rtoken = psBase.ParseToken(dataStream);

            if (rtoken.IndexOf("error") >= 0)
            {
                Utility.HandleInvalidLogin(rtoken, psBase);
                return false;
            }

            // Stamped after the error check but before looking for "start", so any non-error reply
            // counts as an update, even one that adds no items.
            ShowbizSettings.DateLastUpdated = DateTime.Now;

            if (rtoken.IndexOf("start") >= 0)
            {
                rtoken = psBase.ParseToken(dataStream);

                if (rtoken.IndexOf("ranks-") >= 0)
                {
                    // The list is cleared only when the ranks header is present; otherwise the
                    // previous items stay.
                    ShowbizSettings.Instance.BoxOfficeItems.Clear();
                    // Drops the six characters of "ranks-", which assumes the header starts with
                    // that text: "ranks-10" gives 10.
                    int num2 = Utility.ParseInteger(rtoken.Substring(6, rtoken.Length - 6));

                    for (int i = 0; i < num2; i++)
                    {
                        // Each record is twelve tokens, and only the second (MovieID), third
                        // (Name) and fifth (Gross) are kept. Every skipped read must stay, so that
                        // the next record starts on its first token.
                        rtoken = psBase.ParseToken(dataStream);
                        ShowbizBoxOfficeItem item = new ShowbizBoxOfficeItem();
                        item.MovieID = psBase.ParseToken(dataStream);
                        item.Name = psBase.ParseToken(dataStream);
                        rtoken = psBase.ParseToken(dataStream);
                        item.Gross = psBase.ParseToken(dataStream);
                        rtoken = psBase.ParseToken(dataStream);
                        rtoken = psBase.ParseToken(dataStream);
                        rtoken = psBase.ParseToken(dataStream);
                        rtoken = psBase.ParseToken(dataStream);
                        rtoken = psBase.ParseToken(dataStream);
                        rtoken = psBase.ParseToken(dataStream);
                        ShowbizSettings.Instance.BoxOfficeItems.Add(item);
                    }
                }
            }

            return true;
        }
    }
}
