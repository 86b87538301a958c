/*
 * Builds the travel phone number request and parses the response into the TravelSettings list of
 * link categories, each holding company phone entries. ConstructURL writes the product element
 * through SupercallProxyServer and then appends "all" as the first parameter. The response is
 * split on "!@~". It starts with an "error" or "start" marker, then a "catCount-N" token. Each
 * category has one skipped token, its name, a "links-M" token, and then M groups of five tokens.
 * In each group the first token is skipped, and the rest are company ID, company, phone number ID
 * and phone number.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;

using RalleNix.Data;
using RalleNix.Miscellaneous;
using RalleNix.util.logging;
using RalleNix.Interfaces;

namespace RalleNix.Server.Supercall
{
    public class SupercallTravelPhoneNumbers : ISupportSupercall
    {
        protected string Delimiter = "!@~";
        protected string ProductID = "TRAV";
        protected string FeedID = "u_web";
        #region ISupportSupercall Members

        public string GetDesc()
        {
            return "Travel Phone Numbers";
        }       

        public string GetCommand()
        {
            return string.Format("{0}_{1}", ProductID, FeedID);
        }

        protected void ConstructP1(System.Text.StringBuilder sbURL)
        {
            string stateLookup = "all";
            sbURL.Append(stateLookup);         
            return;              
        }

        public void ConstructURL(int id, System.Text.StringBuilder sbURL)
        {            
            SupercallProxyServer.SupercallURLElement(ProductID, id, 1, sbURL);
            ConstructP1(sbURL);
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
                token = psBase.ParseToken(dataStream); //get category count

                // A missing prefix fails before the list is cleared, so the old categories remain.
                if (!token.StartsWith("catCount-"))
                    return false;

                // The number is taken from the text after the prefix, so "catCount-3" gives 3.
                int itemCount = Utility.ParseInteger(token.Substring("catCount-".Length));
                if (itemCount < 0)
                    return false;
                TravelSettings.Instance.TravelLinkCatagories.Clear();
                for (int i = 0; i < itemCount; i++)
                {
                    // The token before each category name is read and discarded.
                    token = psBase.ParseToken(dataStream);
                    string sCatagory = psBase.ParseToken(dataStream);
                    TravelLinkCatagoryItem cat = new TravelLinkCatagoryItem();
                    cat.Catagory = sCatagory;

                    token = psBase.ParseToken(dataStream); //get link count
                    // Failing here returns false after the list was cleared, leaving it holding
                    // only the categories finished so far.
                    if (!token.StartsWith("links-"))
                        return false;
                  
                    int itemCount2 = Utility.ParseInteger(token.Substring("links-".Length));
                    if (itemCount2 < 0)
                        return false;
                    for (int j = 0; j < itemCount2; j++)
                    {
                        // The first of the five tokens in each link group is read and discarded.
                        token = psBase.ParseToken(dataStream);
                        TravelLinkItem item = new TravelLinkItem();
                        item.CompanyID = token = psBase.ParseToken(dataStream);
                        item.Company = token = psBase.ParseToken(dataStream);
                        item.PhoneNumberID = token = psBase.ParseToken(dataStream);
                        item.PhoneNumber = token = psBase.ParseToken(dataStream);

                        cat.Items.Add(item);
                    }
                    TravelSettings.Instance.TravelLinkCatagories.Add(cat);
                    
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
                // ++iCol moves to index 1 for the prefix check, and the next line's cols[iCol++]
                // reads that same token and then advances to index 2.
                if (!cols[++iCol].StartsWith("catCount-"))
                    return false;

                int itemCount = Utility.ParseInteger(cols[iCol++].Substring("catCount-".Length));
                // Rejects a count larger than the number of columns left. For example, 10 columns
                // with iCol at 2 allow at most 8.
                if (itemCount < 0 || itemCount > cols.Length - iCol)
                    return false;
                TravelSettings.Instance.TravelLinkCatagories.Clear();
                TravelSettings.Instance.TravelLinkCatagories.Capacity = itemCount;
                for (int i = 0; i < itemCount; i++)
                {
                    // Skips the column before the name, matching the discarded read in the stream
                    // overload. After the name is read, iCol points at the links- token.
                    iCol++;
                    string sCatagory = cols[iCol++];
                    TravelLinkCatagoryItem cat = new TravelLinkCatagoryItem();
                    cat.Catagory = sCatagory;
                    
                    //get link count
                    if (!cols[iCol].StartsWith("links-"))
                        return false;
                    int itemCount2 = Utility.ParseInteger(cols[iCol++].Substring("links-".Length));
                    // Uses the same bound as the category count, measured from the column after
                    // the links- token.
                    if (itemCount2 < 0 || itemCount2 > cols.Length - iCol)
                        return false;
                    cat.Items.Capacity = itemCount2;
                    for (int j = 0; j < itemCount2; j++)
                    {
                        // Each link group skips one column and then reads four. For example, a
                        // group starting at index 5 fills the item from indexes 6 to 9 and leaves
                        // iCol at 10.
                        iCol++;
                        TravelLinkItem item = new TravelLinkItem();
                        item.CompanyID = cols[iCol++];
                        item.Company = cols[iCol++];
                        item.PhoneNumberID = cols[iCol++];
                        item.PhoneNumber = cols[iCol++];

                        cat.Items.Add(item);
                    }
                    TravelSettings.Instance.TravelLinkCatagories.Add(cat);

                }
            }
            return true;
        }

        #endregion
    }
}
