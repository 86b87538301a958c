/*
 * Request and response handling for news feeds fetched through the Supercall proxy. Each class
 * builds its part of a request URL in ConstructURL, writing
 * SupercallProxyServer.SupercallURLElement markers followed by values. ProcessResponse reads the
 * reply by pulling delimiter-separated tokens one at a time from the stream through
 * psBase.ParseToken. SupercallNews reads per-category headers and news items and passes each
 * through overridable hooks that fill NewsItemsCache and settings. Its subclasses only change
 * product, feed, description and categories in their constructors and adjust the hooks.
 * SupercallNewsCategories sends one fixed parameter and only checks the reply for an error.
 */
using System;
using System.Text;
using System.IO;
using System.Windows.Forms;
using RalleNix.Miscellaneous;
using RalleNix.Data;
using RalleNix.Interfaces;


namespace RalleNix.Server.Supercall
{
    #region Base Class
    #region News Categories
    public class SupercallNewsCategories : ISupportSupercall
    {
        protected String Delimiter = "!@~";
        protected String ProductID = "NEWS";
        protected String FeedID = "n_apf";
        protected string CC = string.Empty;

        public SupercallNewsCategories(string countrycode)
        {
            CC = countrycode;
        }

        public String GetDesc()
        {
            return ("News Categories");
        }
        public String GetCommand()
        {
            // The command name joins product and feed, for example NEWS_n_apf.
            return (ProductID + "_" + FeedID);
        }
        protected void ConstructP1(StringBuilder sbURL)
        {
            sbURL.Append("cl");
        }

        public void ConstructURL(Int32 id, StringBuilder sbURL)
        {
            // Parameter 1 carries the fixed value "cl".
            SupercallProxyServer.SupercallURLElement(ProductID, id, 1, sbURL);
            ConstructP1(sbURL);
        }

        public Boolean ProcessResponse(String data, ProxyServerBase psBase)
        {
            return false;
        }

        public Boolean ProcessResponse(Stream dataStream, ProxyServerBase psBase)
        {
            // The delimiter is set on the shared proxy object before the first token is read.
            psBase.delimiter = "!@~";
            String response = psBase.ParseToken(dataStream);
            // A first token containing "error" goes to HandleInvalidLogin and fails the request;
            // any other token counts as success with nothing more read.
            if (response.IndexOf("error") >= 0)
            {
                Utility.HandleInvalidLogin(response, psBase);
                return false;
            }
            return true;
        }
    }
    #endregion
    public class SupercallNews : ISupportSupercall
    {
        #region members
        /// <summary>
        /// Number of category blocks ProcessResponse expects; the Categories setter keeps it in
        /// step.
        /// </summary>
        protected int CategoriesToProcess = 0;
        public bool Thumbnails = false;
        protected String Delimiter = "!@~";
        protected String ProductID = "NEWS";
        protected String FeedID = "n_apf";
        protected String Desc = "News";
        protected String _categories = String.Empty;
        public String Categories
        {
            get
            {
                return _categories;
            }
            set
            {
                char[] delimiter = new char[] { ',' };
                _categories = value;
                CategoriesToProcess = 0;
                if (_categories != String.Empty)
                {
                    String[] CategoriesList = _categories.Split(delimiter);
                    // Counts the comma-separated entries: "TV,MUSIC,MOVIES" gives 3, an empty
                    // string gives 0, and "A,,B" gives 3, because empty entries count.
                    CategoriesToProcess = CategoriesList.GetUpperBound(0) + 1;
                }
            }
        }

        public bool SummaryOnly = true;
        public Int32 NumStories = 5;
        #endregion

        #region ctor
        /// <summary>
        /// Story count, summary and thumbnail choices come from the current NewsSettings.
        /// Categories stays empty, so ProcessResponse parses no blocks until it is set.
        /// </summary>
        public SupercallNews()
        {
            Thumbnails = NewsSettings.Instance.ThumbnailImages;
            SummaryOnly = NewsSettings.Instance.SummaryOnly;
            NumStories = NewsSettings.Instance.NumStories;
        }

        public SupercallNews(String categories)
        {
            Thumbnails = NewsSettings.Instance.ThumbnailImages;
            SummaryOnly = NewsSettings.Instance.SummaryOnly;
            NumStories = NewsSettings.Instance.NumStories;
            Categories = categories;
        }

        #endregion

        protected void ConstructP1(StringBuilder sbURL)
        {
            // Summary flag: "s" for summaries only, "a" otherwise.
            if (SummaryOnly)
            {
                sbURL.Append("s");
            }
            else
            {
                sbURL.Append("a");
            }
        }

        protected void ConstructP2(StringBuilder sbURL)
        {
            sbURL.Append(Categories);
        }

        protected void ConstructP3(StringBuilder sbURL)
        {
            sbURL.Append(NumStories);
        }

        protected void ConstructP4(StringBuilder sbURL)
        {
            if (Thumbnails)
            {
                sbURL.Append("image=on");
            }
        }

        #region overridables
        /// <summary>
        /// The base hook registers each category in NewsSettings in the order received; most
        /// subclasses replace it.
        /// </summary>
        protected virtual void OnNewsCategoryBeginParse(string ID, string desc)
        {
            // add in order
            NewsSettings.Instance.AddCategory(ID, desc);
        }

        /// <summary>
        /// Sorts the category's cached items once all of its records are in.
        /// </summary>
        protected virtual void OnNewsCategoryEndParse(string ID)
        {
            NewsItemsCache.Instance.Sort(ID);
        }

        protected virtual void OnNewsItemParsed(NewsItem item)
        {
            NewsItemsCache.AddItem(item);
        }

        /// <summary>
        /// Stamps the update time on NewsSettings; subclasses stamp their own settings or nothing.
        /// </summary>
        protected virtual void OnParsingComplete()
        {
            NewsSettings.Instance.DateLastUpdated = DateTime.Now;
        }
        #endregion

        #region ISupportSupercall
      
        public String GetDesc()
        {
            return (Desc);
        }
      
        public String GetCommand()
        {
            return (ProductID+"_"+FeedID);
        }
      
        public void ConstructURL(Int32 id, StringBuilder sbURL)
        {
            // Parameters 1 to 3 are the summary flag, the category list and the story count, each
            // written after its element marker.
            SupercallProxyServer.SupercallURLElement(ProductID, id, 1, sbURL);
            ConstructP1(sbURL);
            SupercallProxyServer.SupercallURLElement(ProductID, id, 2, sbURL);
            ConstructP2(sbURL);
            SupercallProxyServer.SupercallURLElement(ProductID, id, 3, sbURL);
            ConstructP3(sbURL);
        }
        public Boolean ProcessResponse(Stream dataStream, ProxyServerBase psBase)
        {
            Boolean error = false;
            psBase.delimiter = Delimiter;
            // The first token is a status. "error" aborts, "start" means category blocks follow,
            // and anything else returns true with nothing parsed.
            String response = psBase.ParseToken(dataStream);

            //process junk
            if (response.IndexOf("error") >= 0)
            {
                Utility.HandleInvalidLogin(response, psBase);
                return false;
            }
            if (response.IndexOf("start") >= 0)
            {
                // Reads exactly CategoriesToProcess blocks, so the reply must hold one block per
                // requested category, in the token order below.
                for (Int32 i = 0; i < CategoriesToProcess; i++)
                {
                    //names
                    String ID = psBase.ParseToken(dataStream);
                    int numRecords = Utility.ParseInteger(psBase.ParseToken(dataStream));
                    String Description = psBase.ParseToken(dataStream);
                    OnNewsCategoryBeginParse(ID, Description);

                    // Each record is seven tokens: a repeat of the ID (discarded), title, story,
                    // number, image flag, video flag, timestamp. Reading them out of this order
                    // would shift every later field.
                    for (Int32 j = 0; j < numRecords; j++)
                    {
                        NewsItem item = new NewsItem();
                        //we don't need that first one...it's just a duplicate of ID
                        response = psBase.ParseToken(dataStream);
                        item.Category = ID;
                        item.Title = psBase.ParseToken(dataStream);
                        item.Story = psBase.ParseToken(dataStream);
                        item.Number = psBase.ParseToken(dataStream);
                        // Records whether the story text is the summary form that was requested.
                        item.Summary = SummaryOnly;
                        response = psBase.ParseToken(dataStream);
                        // Only the first character of the flag token is stored; an empty token
                        // leaves the item's default.
                        if (response.Length > 0)
                            item.HasImage = response[0];
                        response = psBase.ParseToken(dataStream);
                        if (response.Length > 0)
                            item.HasVideo = response[0];
                        item.Timestamp = psBase.ParseToken(dataStream);
                        OnNewsItemParsed(item);
                    }

                    OnNewsCategoryEndParse(ID);
                }

                // ok, all done with our downloaded items
                OnParsingComplete();
            }
            return (!error);
        }
        #endregion
    }
    #endregion


    #region Showbiz AP
    /// <summary>
    /// Same NEWS product with three entertainment categories. Categories are not added to
    /// NewsSettings, and the date goes to ShowbizSettings.
    /// </summary>
    public class SupercallShowbizAPNews : SupercallNews
    {
        public SupercallShowbizAPNews()
        {
            Desc = "Entertain AP News";
            Categories = "TV,MUSIC,MOVIES";
        }
        protected override void OnNewsCategoryBeginParse(string ID, string desc)
        {
            //nothing
        }

        protected override void OnParsingComplete()
        {
            ShowbizSettings.DateLastUpdated = DateTime.Now;
        }
    }
    #endregion

    #region Dear Abby
    public class SupercallDearAbby : SupercallNews
    {
        /// <summary>
        /// Switches to the UCL product and feed with a single category. Both hooks are no-ops, so
        /// no settings or date change.
        /// </summary>
        public SupercallDearAbby()
        {
            ProductID = "UCL";
            FeedID = "n_ucl";
            Desc = "Dearabby UClick News";
            Categories = "DEARABBY";
        }
        protected override void OnNewsCategoryBeginParse(string ID, string desc)
        {
            //nothing
        }

        protected override void OnParsingComplete()
        {
            //do nothing
        }
    }
    #endregion

    #region NewsOfWeird
    public class SupercallWeirdNews : SupercallNews
    {
        /// <summary>
        /// Same setup as SupercallDearAbby with a different single category, and likewise no
        /// settings or date change.
        /// </summary>
        public SupercallWeirdNews()
        {
            ProductID = "UCL";
            FeedID = "n_ucl";
            Desc = "WeirdNews UClick News";
            Categories = "NEWSOFWEIRD";
        }
        protected override void OnNewsCategoryBeginParse(string ID, string desc)
        {
            //nothing
        }

        protected override void OnParsingComplete()
        {
            //do nothing
        }
    }
    #endregion

    #region Money
    #region Money AP
    public class SupercallMoneyAPNews : SupercallNews
    {

        /// <summary>
        /// Two market categories on the NEWS product; completion stamps MoneySettings.
        /// </summary>
        public SupercallMoneyAPNews()
        {
            Desc = "Money AP News";
            Categories = "MARKETS,BUSINESS";
        }
        protected override void OnNewsCategoryBeginParse(string ID, string desc)
        {
            //nothing
        }

        protected override void OnParsingComplete()
        {
            MoneySettings.Instance.DateLastUpdated = DateTime.Now;
        }
    }
    #endregion
    #region Hot Stocks
    public class SupercallMoneyHotStocks : SupercallNews
    {

        /// <summary>
        /// One category on the NEWS product, with no category registration and no date stamp.
        /// </summary>
        public SupercallMoneyHotStocks()
        {
            Desc = "Money Hot Stocks";
            Categories = "HS";
        }
        protected override void OnNewsCategoryBeginParse(string ID, string desc)
        {
            //nothing
        }

        protected override void OnParsingComplete()
        {
            //do nothing
        }
    }
    #endregion
    #region Money UClick
    public class SupercallMoneyUClickNews : SupercallNews
    {

        /// <summary>
        /// UCL product like the other UClick feeds, but its completion stamps MoneySettings, as the
        /// AP money feed does.
        /// </summary>
        public SupercallMoneyUClickNews()
        {
            ProductID = "UCL";
            FeedID = "n_ucl";
            Categories = "BURNS";
            Desc = "Money UClick News";
        }
        protected override void OnNewsCategoryBeginParse(string ID, string desc)
        {
            //nothing
        }

        protected override void OnParsingComplete()
        {
            MoneySettings.Instance.DateLastUpdated = DateTime.Now;
        }
    }
    #endregion
    #endregion

    #region Sports
    #region Sports AP
    public class SupercallSportsAPNews : SupercallNews
    {

        public SupercallSportsAPNews()
        {
            Desc = "Sports AP News";
            Categories = "SPORTS,FEATURESSPORTS,AUTORACING,REDSPORTS";
        }
        /// <summary>
        /// Instead of registering categories, keeps the descriptions of two categories as featured
        /// titles; the other categories are ignored.
        /// </summary>
        protected override void OnNewsCategoryBeginParse(string ID, string desc)
        {
            if (ID.Equals("REDSPORTS"))
            {
                SportsSettings.Instance.FeaturedRedsTitle = desc;
            }
            else if (ID.Equals("FEATURESSPORTS"))
            {
                SportsSettings.Instance.FeaturedNewsTitle = desc;
            }
        }

        protected override void OnParsingComplete()
        {
            SportsSettings.Instance.DateLastUpdated = DateTime.Now;
        }
    }
    #endregion
    #endregion
}
