/*
 * Requests Hollywood news and pushes each story from the '|'-separated reply into NewsItemsCache.
 * ProcessResponse reads an "items-N" header and then N fixed-layout records. It returns false only
 * on an error token.
 */
namespace RalleNix.Server.Supercall
{
    using RalleNix.Data;
    using RalleNix.Interfaces;
    using RalleNix.Miscellaneous;
    using System;
    using System.IO;
    using System.Text;

    public class SupercallShowbizHollywoodNews : ISupportSupercall
    {
        protected string Delimiter = "|";
        protected string ProductID = "MOV";
        protected string FeedID = "m_sl";

        protected void ConstructP1(StringBuilder sbURL)
        {
            sbURL.Append("news");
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
            return "Entertain Hollywood News";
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

            if (rtoken.IndexOf("start") >= 0)
            {
                rtoken = psBase.ParseToken(dataStream);

                // Without this header, or without a "start" token, nothing is added and true is
                // still returned.
                if (rtoken.IndexOf("items-") >= 0)
                {
                    // Removes the six characters of "items-": "items-5" gives 5.
                    int num2 = Utility.ParseInteger(rtoken.Substring(6, rtoken.Length - 6));

                    for (int i = 0; i < num2; i++)
                    {
                        // Each record is ten tokens: a lead token, Number, Title, six skipped
                        // tokens, then the story. The skipped reads keep the next record aligned.
                        rtoken = psBase.ParseToken(dataStream);
                        NewsItem item = new NewsItem();
                        item.Number = psBase.ParseToken(dataStream);
                        item.Title = psBase.ParseToken(dataStream);
                        rtoken = psBase.ParseToken(dataStream);
                        rtoken = psBase.ParseToken(dataStream);
                        rtoken = psBase.ParseToken(dataStream);
                        rtoken = psBase.ParseToken(dataStream);
                        rtoken = psBase.ParseToken(dataStream);
                        rtoken = psBase.ParseToken(dataStream);
                        rtoken = psBase.ParseToken(dataStream);
                        // Paragraph end tags become blank lines, so "A</P>B" becomes "A\n\nB".
                        item.Story = rtoken.Replace("</P>", "\n\n");
                        // These values are not read from the feed: every item is marked as a
                        // non-summary HOLLYWOOD story without an image.
                        item.HasImage = 'N';
                        item.Summary = false;
                        item.Category = "HOLLYWOOD";
                        // Nothing is cleared before adding, so each call only adds to the cache.
                        NewsItemsCache.AddItem(item);
                    }
                }
            }
            return true;
        }
    }
}
