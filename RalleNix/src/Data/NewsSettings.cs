/*
 * Stores the reader's news preferences: the category list with each category's visibility, the
 * story count, summary or full text, thumbnails and the top-news category. A single instance is
 * created on first access and loaded from the "news" preferences file, falling back to ten default
 * categories when loading fails. Unload and SaveToCache write it back only when it was loaded and
 * has been marked dirty. Category changes are made through lookups by ID over the Items list. The
 * visible categories feed both the news request built in UpdateAll and the preference lines built
 * by GetPreferences. Deserialize reads either the regular layout written by Serialize or, when
 * ExpressSettings.LoadOndemand is set, a fixed on-demand layout.
 */
using System;
using System.IO;
using RalleNix.Interfaces;
using RalleNix.util.logging;
using RalleNix.Miscellaneous;
using RalleNix.Server.Supercall;
using RalleNix.Controls.DataEntry;
using RalleNix.Server;
using System.Collections.Generic;

namespace RalleNix.Data
{
    public class NewsSettings : ISerializable
    {
        /// <summary>
        /// Set once a load has been attempted. It prevents loading twice and is required before
        /// anything is saved.
        /// </summary>
        protected bool LoadedFromCache = false;
        /// <summary>
        /// Set only through SetDirty. InternalSaveToCache skips writing while it is false.
        /// </summary>
        protected bool bDirty = false;
        protected List<CategoryItem> Items = new List<CategoryItem>();
        protected DateTime _DateLastUpdated = DateTime.MinValue;
        
        public int NumStories = 5;
        public bool ThumbnailImages = false;
        public bool SummaryOnly = true;
        public bool ShareFull = false;

        static NewsSettings _SingleInstance = null;
        protected string topCategoryID = "TOP";

        protected NewsSettings()
        {
        }

        /// <summary>
        /// Returns the singleton instance of this class.
        /// </summary>
        public static NewsSettings Instance
        {
            get
            {
                if (_SingleInstance == null)
                {
                    _SingleInstance = new NewsSettings();
                    _SingleInstance.LoadFromCache();
                }
                return _SingleInstance;
            }
        }

        /// <summary>
        /// Saves pending changes and drops the instance, so the next Instance access loads from the
        /// file again.
        /// </summary>
        public static void Unload()
        {
            if (_SingleInstance != null)
            {
                _SingleInstance.InternalSaveToCache();
                _SingleInstance = null;
            }
        }


        public DateTime DateLastUpdated
        {
            get { return _DateLastUpdated; }
            // Setting the date marks the settings dirty, which category changes do not.
            set
            {
                _DateLastUpdated = value;
                SetDirty();
            }
        }


        protected bool LoadFromCache()
        {
            bool bLoaded = true;
            // Runs once per instance; later calls return true without touching the file.
            if (LoadedFromCache == false)
            {
                Logger.global.info("NewSettings.LoadFromCache()");
                CacheFileTool Cache = new CacheFileTool(CacheFileTool.CalcPreferencesFileName("news"));
                bLoaded = Cache.Load(this);
                // A failed load leaves the ten default categories in place.
                if (bLoaded == false)
                    AddDefaultItems();
                LoadedFromCache = true;
            }
            return bLoaded;
        }

        public static bool SaveToCache()
        {
            if (_SingleInstance != null)
                return _SingleInstance.InternalSaveToCache();
            return false;
        }
        protected bool InternalSaveToCache()
        {
            bool bSaved = false;
            // Writes only after a load and after a change. It clears the flag, so a second call
            // without changes writes nothing.
            if ((LoadedFromCache == true) && (bDirty == true))
            {
                Logger.global.info("NewSettings.InternalSaveToCache()");
                CacheFileTool Cache = new CacheFileTool(CacheFileTool.CalcPreferencesFileName("news"));
                bSaved = Cache.Save(this);
                bDirty = false;
            }
            return bSaved;
        }

        private void RequestPreferences()
        {
            // Sends a one-off default-preferences request for NEWS and processes the reply
            // straight away.
            SupercallProxyServer ps = new SupercallProxyServer(true);
            ps.Items.Add(new SupercallDefaultPreferences("NEWS", false));
            ps.Process(false);
            ps.ProcessResponse();
        }

        /// <summary>
        /// Adds a news request for the visible categories, as a comma list, only when at least one
        /// is visible. With none visible, the proxy gets no news item.
        /// </summary>
        public void UpdateAll(SupercallProxyServer ps)
        {
            if (SelectedCategoryCount > 0)
            {
                ps.Items.Add(new SupercallNews(this.SelectedCategories));
            }
        }

        public void SetDirty()
        {
            bDirty = true;
        }

        /// <summary>
        /// Category changes from here on do not set bDirty. A caller must call SetDirty for
        /// InternalSaveToCache to write them.
        /// </summary>
        public void EnableAllCategories()
        {
            for (int i = 0; i < Items.Count; i++)
            {
                Items[i].Visible = true;
            }
        }

        public void DisableAllCategories()
        {
            for (int i = 0; i < Items.Count; i++)
            {
                Items[i].Visible = false;
            }
        }

        /// <summary>
        /// Unknown IDs count as disabled.
        /// </summary>
        public bool IsCategoryEnabled(string ID)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].CategoryID.Equals(ID))
                    return Items[i].Visible;
            }
            return false;
        }

        public void EnableCategory(string ID)
        {
            // "ALL" rebuilds the list from the defaults instead of making each item visible.
            // Visibility then is whatever a new CategoryItem starts with, and topCategoryID
            // returns to "TOP".
            if (ID.Equals("ALL"))
            {
                AddDefaultItems();
                return;
            }

            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].CategoryID.Equals(ID))
                {
                    Items[i].Visible = true;
                    break;
                }
            }
        }

        public void DisableCategory(string ID)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].CategoryID.Equals(ID))
                {
                    Items[i].Visible = false;
                    break;
                }
            }
        }

        public CategoryItem GetCategory(string ID)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].CategoryID.Equals(ID))
                {
                    return Items[i];
                }
            }
            return null;
        }

        public void MarkAllRead()
        {
            for (int i = 0; i < Items.Count; i++)
            {
                // Delegates per category to NewsItemsCache, so only categories present in Items
                // are marked.
                NewsItemsCache.Instance.MarkAllRead(Items[i].CategoryID);
            }
        }

        /// <summary>
        /// Returns null when the ID is already present, so callers that set Visible on the result
        /// leave existing items untouched. Of the existing items, only "FEATURES" takes the new
        /// title.
        /// </summary>
        public CategoryItem AddCategory(string id, string title)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].CategoryID.Equals(id))
                {
                    if (Items[i].CategoryID == "FEATURES")
                        Items[i].CategoryTitle = title;
                    return null;
                }
            }

            CategoryItem item = new CategoryItem();
            item.CategoryID = id;
            item.CategoryTitle = title;
            // Icon names default to the lower-cased ID, so "US" gives
            // "ExpressResources.News.us_large.png". The IDs below use shared icon names; for
            // example, "INTL" uses "world".
            string iconSuffix = id.ToLower();
            switch (id)
            {
                case "CPNEWS-CA-EN":
                case "CANEWS-CA-FR":
                    iconSuffix = "canadianpress";
                    break;
                case "TOP-CA-FR":
                    iconSuffix = "top";
                    break;
                case "WORLD-CA-FR":
                case "INTL":
                    iconSuffix = "world";
                    break;
                case "STRANGE-CA-FR":
                    iconSuffix = "strange";
                    break;
                case "HEALTH-CA-FR":
                    iconSuffix = "health";
                    break;
                case "REDNEWS":
                    iconSuffix = "red";
                    break;
            }
            item.LargeIconName = string.Format("ExpressResources.News.{0}_large.png" ,iconSuffix);
            item.SmallIconName = string.Format("ExpressResources.News.{0}_small.png",iconSuffix);
            Items.Add(item);
            return item;
        }

        public string SelectedCategories
        {
            // Joins visible IDs in list order, so visible TOP and INTL give "TOP,INTL". With none
            // visible the result is empty.
            get
            {
                string szResult = string.Empty;
                for(int i = 0 ; i < Items.Count; i++)
                {
                    if (Items[i].Visible)
                    {
                        if (szResult.Length > 0)
                            szResult += ",";
                        szResult += Items[i].CategoryID;
                    }
                }
                return szResult;
            }
        }
        public int SelectedCategoryCount
        {
            get
            {
                int iCount = 0;
                for (int i = 0; i < Items.Count; i++)
                {
                    if (Items[i].Visible)
                        iCount++;
                }
                return iCount;
            }
        }

        public List<CategoryItem> GetSelectedItems()
        {
            List<CategoryItem> Sel = new List<CategoryItem>();
            for (int i = 0; i < Items.Count; i++)
            {
                CategoryItem item = Items[i];
                if (item.Visible)
                {
                    Sel.Add(item);
                }
            }
            return Sel;
        }
        /// <summary>
        /// Returns the internal list itself, so changes made by a caller alter these settings
        /// directly.
        /// </summary>
        public List<CategoryItem> GetAllItems()
        {
            return Items;
        }


        public void AddDefaultItems()
        {
            // Clearing first drops any earlier items, including ones loaded from file.
            Items.Clear();
            
                AddCategory("TOP", "Top News");
                AddCategory("US", "US News");
                AddCategory("INTL", "World News");
                AddCategory("REDNEWS", "Red");
                AddCategory("FEATURES", "Feature Stories");
                AddCategory("POLITICS", "Politics");
                AddCategory("TECHNOLOGY", "Technology");
                AddCategory("STRANGE", "Strange News");
                AddCategory("HEALTH", "Health & Wellness");
                AddCategory("SCIENCE", "Science");

            topCategoryID = "TOP";

        }

        /// <summary>
        /// Returns null when the top category ID is not in the list, as after a load that set an ID
        /// the defaults lack.
        /// </summary>
        public CategoryItem GetTopNewsCategoryItem() {
            for (int i = 0; i < Items.Count; i++) {
                if (Items[i].CategoryID.Equals(this.TopNewsCategoryID)) {
                    return Items[i];
                }
            }
            return null;
        }
        public string TopNewsCategoryID {
            get {
                return this.topCategoryID;
            }
            set {
                this.topCategoryID = value;
            }
        }

        /// <summary>
        /// Builds name:=value lines for the NEWS preference, loading the settings first if needed.
        /// </summary>
        public static List<string> GetPreferences()
        {
            
            Instance.LoadFromCache();
            List<string> prefs = new List<string>(10);

           

            char[] charSeparators = new char[] { ',' };
            string[] buffer = Instance.SelectedCategories.Split(charSeparators);
            prefs.Add("pref:=NEWS");

            // The count comes from the split, so "TOP,INTL" gives categories:=2, then cat:=TOP and
            // cat:=INTL. When no category is visible, Split yields one empty string, and the list
            // reports categories:=1 with an empty cat:= line.
            prefs.Add(string.Format("categories:={0}", buffer.GetUpperBound(0)+1));
			for (int i = 0; i <= buffer.GetUpperBound(0); i++)
			{
                prefs.Add(string.Format("cat:={0}", buffer[i]));
            }

            prefs.Add(string.Format("articles:={0}", Instance.NumStories));
            if (Instance.SummaryOnly == false)
            {
                prefs.Add("type:=full");
            }
            else
            {
                prefs.Add("type:=summary");
            }

            prefs.Add(string.Format("top:={0}", Instance.TopNewsCategoryID));
            return prefs;
        }


        /// <summary>
        /// Reads the on-demand layout: nine flags in a fixed order, then the story count and the
        /// summary flag.
        /// </summary>
        public bool DeserializeOndemand(BinaryReader reader)
        {
            bool bData = false;
            try
            {
                // Makes sure the ten defaults exist; AddCategory skips IDs already in the list.
                AddCategory("TOP", "Top News");
                AddCategory("US", "US News");
                AddCategory("INTL", "World News");
                AddCategory("REDNEWS", "Red");
                AddCategory("FEATURES", "Feature Stories");
                AddCategory("POLITICS", "Politics");
                AddCategory("TECHNOLOGY", "Technology");
                AddCategory("STRANGE", "Strange News");
                AddCategory("HEALTH", "Health & Wellness");
                AddCategory("SCIENCE", "Science");

                // A true flag makes its category visible; a false one leaves it unchanged. The
                // flags follow the order TOP, US, INTL, POLITICS, TECHNOLOGY, STRANGE, HEALTH,
                // FEATURES, SCIENCE, and REDNEWS has none.
                bData = reader.ReadBoolean();
                if (bData == true)
                    EnableCategory("TOP");
                bData = reader.ReadBoolean();
                if (bData == true)
                    EnableCategory("US");
                bData = reader.ReadBoolean();
                if (bData == true)
                    EnableCategory("INTL");
                bData = reader.ReadBoolean();
                if (bData == true)
                    EnableCategory("POLITICS");
                bData = reader.ReadBoolean();
                if (bData == true)
                    EnableCategory("TECHNOLOGY");
                bData = reader.ReadBoolean();
                if (bData == true)
                    EnableCategory("STRANGE");
                bData = reader.ReadBoolean();
                if (bData == true)
                    EnableCategory("HEALTH");
                bData = reader.ReadBoolean();
                if (bData == true)
                    EnableCategory("FEATURES");
                bData = reader.ReadBoolean();
                if (bData == true)
                    EnableCategory("SCIENCE");

                NumStories = reader.ReadInt32();
                SummaryOnly = reader.ReadBoolean();
            }
            catch
            {
                // Any read failure returns false and leaves LoadedFromCache unset, while
                // categories already enabled stay enabled.
                return false;
            }
            LoadedFromCache = true;
            return true;
        }

        public bool Serialize(BinaryWriter writer)
        {

            // Layout: story count, summary flag, thumbnail flag, update date as ticks, item count,
            // then ID, title and visibility for each item, and last the top category ID. ShareFull
            // is not stored.
            writer.Write(NumStories);
            writer.Write(SummaryOnly);
            writer.Write(ThumbnailImages);
            writer.Write(DateLastUpdated.Ticks);
            writer.Write(Items.Count);
            for (int i = 0; i < Items.Count; i++)
            {
                writer.Write(Items[i].CategoryID);
                writer.Write(Items[i].CategoryTitle);
                writer.Write(Items[i].Visible);
            }
            writer.Write(this.topCategoryID);
            
            return true;
        }

        public bool Deserialize(BinaryReader reader, string version)
        {
            // The on-demand layout is chosen by a global setting, not by the stream or the
            // version.
            if (ExpressSettings.LoadOndemand == true)
            {
                return DeserializeOndemand(reader);
            }

            try
            {
                NumStories = reader.ReadInt32();
                SummaryOnly = reader.ReadBoolean();
                ThumbnailImages = reader.ReadBoolean();
                _DateLastUpdated = new DateTime(reader.ReadInt64());
                
                // Only 3, 5 and 10 stories are accepted. Any other count sends the whole load to
                // the defaults in the catch block.
                if ((NumStories != 3) && (NumStories != 5) && (NumStories != 10))
                    throw new Exception();


                int count = reader.ReadInt32();
                for(int i = 0; i < count; i++)
                {
                    string id = reader.ReadString();
                    string title = reader.ReadString();
                    bool visible = reader.ReadBoolean();

                    // AddCategory returns null for IDs already listed, so a duplicate in the file
                    // keeps the first item's visibility.
                    CategoryItem i_ci = AddCategory(id, title);
                    if(i_ci != null) i_ci.Visible = visible;
                }
                // A stream that ends before the top category ID keeps the current one instead of
                // failing the load.
                try {
                    this.topCategoryID = reader.ReadString();
                } catch {}

            }
            catch
            {
                // Resets everything to defaults. AddDefaultItems clears any categories added
                // before the failure. Setting DateLastUpdated through its property marks the
                // settings dirty, so the next save writes the defaults.
                Logger.global.warning("NewsSettings.Deserialize exception");
                NumStories = 5;
                SummaryOnly = true;
                ThumbnailImages = false;
                DateLastUpdated = DateTime.MinValue;
                AddDefaultItems();
            }
            // Returns true even after falling back to defaults.
            return true;
        }
    }
}
