/*
 * Parses the currency-conversion server response and replaces the shared TravelSettings currency
 * list with it. The response is a token sequence split on "!@~": a marker containing "error" or
 * "start", an item count, and then five tokens per currency (key, symbol, name, rate, priority).
 * One overload reads tokens one at a time from a stream through ProxyServerBase.ParseToken, and
 * the other splits a whole string up front. Both set the delimiter on psBase first, because all
 * later parsing depends on it.
 */
using System;
using System.Text;
using System.IO;

using RalleNix.Data;
using RalleNix.Miscellaneous;
using RalleNix.util.logging;
using RalleNix.Interfaces;

namespace RalleNix.Server.Supercall
{
    public class SupercallCurencyConversion : ISupportSupercall
    {
        protected string Delimiter = "!@~";
        protected string ProductID = "CCV";
        protected string FeedID = "cc_cl";
        #region ISupportSupercall Members

        public string GetDesc()
        {
            return "Currency Conversion";
        }       

        public string GetCommand()
        {
            // Joins product and feed, giving "CCV_cc_cl".
            return string.Format("{0}_{1}", ProductID, FeedID);
        }

        /// <summary>
        /// Appends nothing to sbURL for this feed.
        /// </summary>
        public void ConstructURL(int id, System.Text.StringBuilder sbURL)
        {            
            
        }

        public bool ProcessResponse(Stream dataStream, ProxyServerBase psBase)
        {
            psBase.delimiter = Delimiter;
            string token = psBase.ParseToken(dataStream);

            // check for error
            if (token.IndexOf("error") >= 0)
            {
                Utility.HandleInvalidLogin(token, psBase);
                return false;
            }

            // start parsing the items
            if (token.IndexOf("start") >= 0)
            {
                // A marker without "error" or "start" leaves the list untouched and still returns
                // true. A negative count is rejected before the list is cleared, so the existing
                // currencies survive that failure.
                int itemCount = Utility.ParseInteger(psBase.ParseToken(dataStream));
                if (itemCount < 0)
                    return false;
                TravelSettings.Instance.Currencies.Clear();
                for (int i = 0; i < itemCount; i++)
                {
                    CurrencyItem item = new CurrencyItem();
                    item.Key = psBase.ParseToken(dataStream);
                    item.Symbol = psBase.ParseToken(dataStream);
                    item.Name = psBase.ParseToken(dataStream);
                    item.Rate = Utility.ParseFloat(psBase.ParseToken(dataStream));
                    item.Priority = Utility.ParseInteger(psBase.ParseToken(dataStream));
                    
                    TravelSettings.Instance.Currencies.Add(item);
                }
            }                
            return true;            
        }

        public bool ProcessResponse(string data, ProxyServerBase psBase)
        {
            psBase.delimiter = Delimiter;

            string[] cols = psBase.SplitOnDelimiter(data);

            // check for error
            if (cols[0].IndexOf("error") >= 0)
            {
                Utility.HandleInvalidLogin(cols[0], psBase);
                return false;
            }

            int iCol = 0;
            // start parsing the items
            if (cols[0].IndexOf("start") >= 0)
            {
                int itemCount = Utility.ParseInteger(cols[++iCol]);
                // Checks that enough columns remain for five per item. For example, with 12
                // columns and iCol at 1, (12-1-1)/5 = 2, so a count of up to 2 is accepted and the
                // last index read is 11.
                if (itemCount < 0 || itemCount > (cols.Length - 1 - iCol) / 5)
                    return false;
                // Clearing happens only after the count check, so a rejected response keeps the
                // old list.
                TravelSettings.Instance.Currencies.Clear();
                TravelSettings.Instance.Currencies.Capacity = itemCount;
                for (int i = 0; i < itemCount; i++)
                {
                    CurrencyItem item = new CurrencyItem();
                    item.Key = cols[++iCol];
                    item.Symbol = cols[++iCol];
                    item.Name = cols[++iCol];
                    item.Rate = Utility.ParseFloat(cols[++iCol]);
                    item.Priority = Utility.ParseInteger(cols[++iCol]);

                    TravelSettings.Instance.Currencies.Add(item);
                }
            }
            return true;
        }

        #endregion
    }
}
