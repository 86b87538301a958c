/*
 * Fetches the astrology feed and loads it into the AstrologySettings singleton. ConstructURL
 * writes three URL parts, and each is preceded by a SupercallProxyServer.SupercallURLElement call.
 * ProcessResponse reads the '!@~'-separated reply token by token through the shared
 * ProxyServerBase. The reply must pass a fixed series of header checks, then give a list of
 * celebrity birthdays, and then exactly twelve sign records. Any header mismatch stops parsing
 * with false.
 */
namespace RalleNix.Server.Supercall
{
    using RalleNix.Data;
    using RalleNix.Interfaces;
    using RalleNix.Miscellaneous;
    using System;
    using System.IO;
    using System.Text;

    public class SupercallAstrology : ISupportSupercall
    {
        /// <summary>
        /// Assigned to psBase.delimiter before the first ParseToken call, because every feed here
        /// sets its own separator on the same kind of parser.
        /// </summary>
        protected string Delimiter = "!@~";
        protected string ProductID = "UCL";
        protected string FeedID = "n_ucl";

        protected void ConstructP1(StringBuilder sbURL)
        {
            sbURL.Append("s");
        }

        protected void ConstructP2(StringBuilder sbURL)
        {
            sbURL.Append("ASTROLOGY");
        }

        protected void ConstructP3(StringBuilder sbURL)
        {
            sbURL.Append(1);
        }

        // ISupportSupercall Members
        public string GetDesc()
        {
            return "Astrology";
        }

        public string GetCommand()
        {
            // Yields "UCL_n_ucl".
            return string.Format("{0}_{1}", ProductID, FeedID);
        }

        public void ConstructURL(int id, StringBuilder sbURL)
        {
            // Each part is preceded by SupercallURLElement with the product, the request id and a
            // 1-based part number, so those numbers must stay in step with the order of the
            // Construct calls.
            SupercallProxyServer.SupercallURLElement(ProductID, id, 1, sbURL);
            ConstructP1(sbURL);

            SupercallProxyServer.SupercallURLElement(ProductID, id, 2, sbURL);
            ConstructP2(sbURL);

            SupercallProxyServer.SupercallURLElement(ProductID, id, 3, sbURL);
            ConstructP3(sbURL);
        }

        /// <summary>
        /// Splits one sign line at the first '(' and the first ':'. For "Leo (Jul 23 - Aug 22):
        /// Good day", Name is "Leo", Date keeps the parenthesis as "(Jul 23 - Aug 22)", and Text is
        /// "Good day". If there is no '(', or the ':' comes before the '(', the Substring calls
        /// throw ArgumentOutOfRangeException.
        /// </summary>
        protected AstrologyItem ConstructAstrologyItem(string strText, string strStars)
        {
            int index = strText.IndexOf('(');
            int num2 = strText.IndexOf(':');
            AstrologyItem item = new AstrologyItem();
            item.Name = strText.Substring(0, index).Trim();
            item.Date = strText.Substring(index, num2 - index).Trim();
            item.Text = strText.Substring(num2 + 1).Trim();
            item.Stars = Utility.ParseInteger(strStars);
            return item;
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
                // Initialize runs before any of the checks below, so a false return after this
                // point still follows an Initialize call, and anything already added stays in the
                // settings.
                AstrologySettings.Instance.Initialize();
                rtoken = psBase.ParseToken(dataStream);

                if (!rtoken.Equals("ASTROLOGY"))
                {
                    return false;
                }

                rtoken = psBase.ParseToken(dataStream);

                // A count of zero, or any token that Utility.ParseInteger turns into zero, ends
                // parsing with false.
                if (Utility.ParseInteger(rtoken) == 0)
                {
                    return false;
                }

                rtoken = psBase.ParseToken(dataStream);

                if (!rtoken.Equals("Astrology"))
                {
                    return false;
                }

                rtoken = psBase.ParseToken(dataStream);

                if (Utility.ParseInteger(rtoken) == 0)
                {
                    return false;
                }

                // This token is read only to advance the stream to the birthday header.
                rtoken = psBase.ParseToken(dataStream);
                AstrologySettings.Instance.CelebrityBirthdayHeader = psBase.ParseToken(dataStream);
                int num2 = Utility.ParseInteger(psBase.ParseToken(dataStream));

                // The count token says how many celebrity birthday strings follow; a count of zero
                // skips the loop.
                for (int i = 0; i < num2; i++)
                {
                    AstrologySettings.Instance.CelebrityBirthdays.Add(psBase.ParseToken(dataStream));
                }

                AstrologySettings.Instance.HappyBirthdayHeader = psBase.ParseToken(dataStream);
                AstrologySettings.Instance.HappyBirthdayMessage = psBase.ParseToken(dataStream);

                // The sign section has no count: exactly twelve pairs of text and star tokens are
                // read.
                for (int j = 0; j < 12; j++)
                {
                    rtoken = psBase.ParseToken(dataStream);
                    AstrologyItem item = ConstructAstrologyItem(rtoken, psBase.ParseToken(dataStream));
                    AstrologySettings.Instance.Items.Add(item);
                }

                // Stamped only after a complete start block. A reply with neither "error" nor
                // "start" returns true without touching the settings.
                AstrologySettings.Instance.DateLastUpdated = DateTime.Now;
            }

            return true;
        }
    }
}
