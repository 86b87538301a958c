/*
 * Holds the settings and cached data for the showbiz and sports content. That covers saved
 * theaters with their showtimes, movies, box-office items, news category flags and astrology
 * content. ShowbizSettings and AstrologySettings are lazy singletons. Each one loads from its own
 * cache file when first accessed and writes that file back on Unload or SaveToCache. Each
 * persisted type has Serialize and Deserialize methods that must read fields in exactly the order
 * they were written. ShowbizSettings also turns its flags and theaters into server preference
 * lines and queues requests on a proxy server for updates.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using RalleNix.Interfaces;
using RalleNix.Miscellaneous;
using RalleNix.util.logging;
using RalleNix.Server.Supercall;

namespace RalleNix.Data
{
    /// <summary>
    /// Links a sports category ID to one visibility flag in the sports settings singleton, together
    /// with the icon names shown for it.
    /// </summary>
    public class SportsItem
    {
        public string LargeIconName = string.Empty;
        public string SmallIconName = string.Empty;

        public string CategoryID = string.Empty;

        public bool Visible
        {
            // Matching is exact and case-sensitive. Any ID not listed reads as hidden.
            get
            {
                switch (CategoryID)
                {
                    case "SCOREBOARD": return SportsSettings.Instance.Scoreboard; 
                    case "SPORTS": return SportsSettings.Instance.SportsNews; 

                    case "SPORTS-CA-FR": return SportsSettings.Instance.SportsNewsFR;

                    case "REDSPORTS": return SportsSettings.Instance.ReadRed; 
                    case "FEATURESSPORTS": return SportsSettings.Instance.FeaturesSports;
                    case "RACING": return SportsSettings.Instance.Racing;
                    case "SOCCER": return SportsSettings.Instance.Soccer;
                    case "F1": return SportsSettings.Instance.FormulaOne;
                    case "GOLF": return SportsSettings.Instance.GOLF;
                    case "NHL": return SportsSettings.Instance.NHL;
                    case "MLB": return SportsSettings.Instance.MLB;
                    case "NBA": return SportsSettings.Instance.NBA;
                    case "NFL": return SportsSettings.Instance.NFL;
                    case "NCAAF": return SportsSettings.Instance.NCAAF;
                    case "NCAAB": return SportsSettings.Instance.NCAAB;
                    case "NCAAW": return SportsSettings.Instance.NCAAW;
                }
                return false;
            }
            set
            {
                // Writing to an ID not listed has no effect, so that item keeps reading false.
                switch (CategoryID)
                {
                    case "SCOREBOARD": SportsSettings.Instance.Scoreboard = value; break;
                    case "SPORTS": SportsSettings.Instance.SportsNews = value; break;

                    case "SPORTS-CA-FR": SportsSettings.Instance.SportsNewsFR = value; break;

                    case "REDSPORTS" : SportsSettings.Instance.ReadRed = value; break;
                    case "FEATURESSPORTS": SportsSettings.Instance.FeaturesSports = value; break;
                    case "RACING": SportsSettings.Instance.Racing = value; break;
                    case "SOCCER": SportsSettings.Instance.Soccer = value; break;
                    case "F1": SportsSettings.Instance.FormulaOne = value; break;
                    case "GOLF": SportsSettings.Instance.GOLF = value; break;
                    case "NHL": SportsSettings.Instance.NHL = value; break;
                    case "MLB": SportsSettings.Instance.MLB = value; break;
                    case "NBA": SportsSettings.Instance.NBA = value; break;
                    case "NFL": SportsSettings.Instance.NFL = value; break;
                    case "NCAAF": SportsSettings.Instance.NCAAF = value; break;
                    case "NCAAB": SportsSettings.Instance.NCAAB = value; break;
                    case "NCAAW": SportsSettings.Instance.NCAAW = value; break;
                }
            }
        }

        public SportsItem(string largeIconName, string smallIconName, string categoryID)
        {
            LargeIconName = largeIconName;
            SmallIconName = smallIconName;
            CategoryID = categoryID;
        }

    }

    
    
    /// <summary>
    /// Holds one theater. Every descriptive field is a string. The showtimes are keyed by the movie
    /// ID joined to the show date.
    /// </summary>
    public class ShowbizTheater : ISerializable
    {
        public string ID = string.Empty;
        public string Name = string.Empty;
        public string Location = string.Empty;
        public string City = string.Empty;
        public string State = string.Empty;
        public string ZIP = string.Empty;
        public string County = string.Empty;
        public string Market = string.Empty;
        public string MovieLine = string.Empty;
        public string Listening = string.Empty;
        public string Disabled = string.Empty;
        public string Seating = string.Empty;
        public string Closed = string.Empty;
        public string Adult = string.Empty;
        public string Senior = string.Empty;
        public string Child = string.Empty;
        public string Address = string.Empty;
        public string NumScreens = string.Empty;
        public string Ticketing = string.Empty;
        public Dictionary<string, ShowbizMovieShowdate> ShowDates = new Dictionary<string, ShowbizMovieShowdate>();

        /// <summary>
        /// Returns true as soon as any showtime for the given movie ID falls on today or later.
        /// Show dates are parsed as M/d/yyyy, and times are ignored, so a showing earlier today
        /// still counts.
        /// </summary>
        public bool IsMoviePlaying(string ID)
        {
            DateTime today = DateTime.Today;
            bool bReturn = false;

            foreach (ShowbizMovieShowdate showDate in this.ShowDates.Values)
            {
                if (showDate.ID == ID)
                {
                    DateTime showdate = Utility.ParseDateTime(showDate.Date, "M/d/yyyy");

                    if(showdate >= today)
                    {
                        bReturn = true;
                        break;
                    }
                }
            }
            return bReturn;
        }
        #region ISerializable members
        /// <summary>
        /// Writes 19 strings, then the showtime count, then each showtime. Deserialize reads them
        /// back in the same order.
        /// </summary>
        public bool Serialize(BinaryWriter writer)
        {
            writer.Write(this.ID);
            writer.Write(this.Name);
            writer.Write(this.Location);
            writer.Write(this.City);
            writer.Write(this.State);
            writer.Write(this.ZIP);
            writer.Write(this.County);
            writer.Write(this.Market);
            writer.Write(this.MovieLine);
            writer.Write(this.Listening);
            writer.Write(this.Disabled);
            writer.Write(this.Seating);
            writer.Write(this.Closed);
            writer.Write(this.Adult);
            writer.Write(this.Senior);
            writer.Write(this.Child);
            writer.Write(this.Address);
            writer.Write(this.NumScreens);
            writer.Write(this.Ticketing);

            writer.Write(this.ShowDates.Count);
            foreach (ShowbizMovieShowdate showdate in ShowDates.Values)
            {
                showdate.Serialize(writer);
            }
            return true;
        }

        public bool Deserialize(BinaryReader reader, string version)
        {
            this.ID = reader.ReadString();
            this.Name = reader.ReadString();
            this.Location = reader.ReadString();
            this.City = reader.ReadString();
            this.State = reader.ReadString();
            this.ZIP = reader.ReadString();
            this.County = reader.ReadString();
            this.Market = reader.ReadString();
            this.MovieLine = reader.ReadString();
            this.Listening = reader.ReadString();
            this.Disabled = reader.ReadString();
            this.Seating = reader.ReadString();
            this.Closed = reader.ReadString();
            this.Adult = reader.ReadString();
            this.Senior = reader.ReadString();
            this.Child = reader.ReadString();
            this.Address = reader.ReadString();
            this.NumScreens = reader.ReadString();
            this.Ticketing = reader.ReadString();

            // The count is the one Serialize wrote before the showtimes. A mismatch would shift
            // every later read in the stream.
            int count = reader.ReadInt32();

            for (int i = 0; i < count; i++)
            {
                ShowbizMovieShowdate showdate = new ShowbizMovieShowdate();
                showdate.Deserialize(reader, version);
                // Read showtimes are added to any entries already present. Dictionary.Add throws
                // if the same ID and date pair occurs twice.
                this.ShowDates.Add(showdate.ID + showdate.Date, showdate);
            }
            return true;
        }
        #endregion
    }

    public class ShowbizSettings : ISerializable
    {
        /// <summary>
        /// The last-update time is static, so it is shared across instances and is stored in and
        /// read from the cache as ticks.
        /// </summary>
        public static DateTime DateLastUpdated = DateTime.MinValue;

        public bool TVNews = true;
        public bool MusicNews = true;
        public bool FilmNews = true;
        public bool ArtsNewsFR = false;
        public bool DearAbby = true;
        public bool WeirdNews = true;
        public bool Astrology = true;

        public Dictionary<string,ShowbizTheater> MyTheaters = new Dictionary<string,ShowbizTheater>();
        public Dictionary<string,ShowbizMovie> Movies = new Dictionary<string,ShowbizMovie>();

        public List<ShowbizBoxOfficeItem> BoxOfficeItems = new List<ShowbizBoxOfficeItem>();

        #region Singleton management
        /// <summary>
        /// Created on first access to Instance, which also loads the cache. Unload clears it, so
        /// the next access reloads from the cache file.
        /// </summary>
        private static ShowbizSettings _SingleInstance = null;
        protected bool LoadedFromCache = false;

        protected ShowbizSettings()
        {
        }

        public static ShowbizSettings Instance
        {
            get
            {
                if (_SingleInstance == null)
                {
                    _SingleInstance = new ShowbizSettings();
                    _SingleInstance.LoadFromCache();
                }

                return _SingleInstance;
            }
        }

        /// <summary>
        /// Saves before dropping the instance. The astrology singleton is also unloaded, even when
        /// no showbiz instance exists.
        /// </summary>
        public static void Unload()
        {
            if (_SingleInstance != null)
            {
                _SingleInstance.InternalSaveToCache();
                _SingleInstance = null;
            }
            
            AstrologySettings.Unload();
        }

        #endregion

        #region Public methods
        public static List<string> GetPreferences()
        {
            return Instance.InternalGetPreferences();
        }

        /// <summary>
        /// Builds one "key:=value" line per entry: the movies marker, the theater count, one id
        /// line per theater, the category count, then one cat line per enabled flag. For example,
        /// one theater with only TV and Astrology on gives pref, theaters:=1, id, categories:=2,
        /// cat:=TV and cat:=ASTRO. The French arts flag is included in the count but its line
        /// always comes last.
        /// </summary>
        protected List<string> InternalGetPreferences()
        {
            List<string> liReturn = new List<string>(20);
            
            liReturn.Add("pref:=MOVIES");
            liReturn.Add(string.Format("theaters:={0}", this.MyTheaters.Count));
            foreach (ShowbizTheater theater in this.MyTheaters.Values)
            {
                liReturn.Add(string.Format("id:={0}",theater.ID));
            }

            int cat = 0;
            
            if (this.TVNews) cat++;
            if (this.MusicNews) cat++;
            if (this.FilmNews) cat++;
            
            if (this.ArtsNewsFR) cat++;
            
            if (this.DearAbby) cat++;
            if (this.WeirdNews) cat++;
            if (this.Astrology) cat++;

            liReturn.Add(string.Format("categories:={0}", cat));
            if (this.TVNews) liReturn.Add("cat:=TV");
            if (this.MusicNews) liReturn.Add("cat:=MUSIC");
            if (this.FilmNews) liReturn.Add("cat:=FILM");
            if (this.DearAbby) liReturn.Add("cat:=DABBY");
            if (this.WeirdNews) liReturn.Add("cat:=WEIRD");
            if (this.Astrology) liReturn.Add("cat:=ASTRO");

            if (this.ArtsNewsFR) liReturn.Add("cat:=ARTS-CA-FR");

            return liReturn ;
        }

        /// <summary>
        /// Always writes into the singleton's dictionary, whichever instance it is called on. A
        /// null theater, or one whose ID is already saved, is ignored.
        /// </summary>
        public void AddTheater(ShowbizTheater theater)
        {
            if (theater == null) return;
            if (!ShowbizSettings.Instance.MyTheaters.ContainsKey(theater.ID))
            {
                ShowbizSettings.Instance.MyTheaters.Add(theater.ID, theater);
            }
        }

        static private int SortMoviesByName(ShowbizMovie movie1, ShowbizMovie movie2)
        {
            return movie1.Name.CompareTo(movie2.Name);
        } 

        /// <summary>
        /// Keeps only movies showing at one or more saved theaters today or later, sorted by Name
        /// with string.CompareTo.
        /// </summary>
        public List<ShowbizMovie> GetMovieListByName()
        {
            List<ShowbizMovie> list = new List<ShowbizMovie>();
            foreach (ShowbizMovie movie in this.Movies.Values)
            {
                if (this.IsMoviePlaying(movie.ID))
                {
                    list.Add(movie);
                }
            }
            if (list.Count > 0)
            {
                 list.Sort(SortMoviesByName);
            }
            return list;
        }

        /// <summary>
        /// A movie counts as playing if any saved theater has a current showtime for its ID.
        /// </summary>
        public bool IsMoviePlaying(string ID)
        {
            foreach(ShowbizTheater theater in this.MyTheaters.Values)
            {
                if (theater.IsMoviePlaying(ID)) return true;
            }
            return false;
        }
        #endregion

        #region Cache management
        /// <summary>
        /// Loads at most once per instance. The flag is set even when the load fails, so a later
        /// save still writes the file.
        /// </summary>
        protected bool LoadFromCache()
        {
            bool bReturn = false;
            if (!this.LoadedFromCache)
            {
                Logger.global.info("ShowbizSettings.LoadFromCache()");
                CacheFileTool tool = new CacheFileTool(CacheFileTool.CalcCacheFileName("showbiz"));
                bReturn = tool.Load(this);
                this.LoadedFromCache = true;
            }
            return bReturn;
        }

        public static bool SaveToCache()
        {
            if (_SingleInstance != null)
            {
                return _SingleInstance.InternalSaveToCache();
            }
            return false;
        }
        /// <summary>
        /// Writes only if a load was attempted, and returns true otherwise. The astrology cache is
        /// saved in either case.
        /// </summary>
        protected bool InternalSaveToCache()
        {
            bool bReturn = true;
            if (this.LoadedFromCache)
            {
                Logger.global.info("ShowbizSettings.InternalSaveToCache()");
                CacheFileTool tool = new CacheFileTool(CacheFileTool.CalcCacheFileName("showbiz"));
                bReturn = tool.Save(this);
            }
            AstrologySettings.SaveToCache();
            return bReturn;
        }
        #endregion

        /// <summary>
        /// Update the showbiz stuffs with the controlled than requested flow
        /// </summary>
        /// <param name="ps"></param>
        public void UpdateAll(SupercallProxyServer ps)
        {
            // The movie, Hollywood news and box-office requests depend on this check, unless
            // on-demand loading forces them.
            bool bAllowedToUpdate = ChannelManagement.CanUpdate("MOVIES");
            if (ExpressSettings.LoadOndemand)
            {
                bAllowedToUpdate = true;
            }
            
            if (bAllowedToUpdate)
            {
                // Showtimes are requested only when at least one theater is saved.
                if(this.MyTheaters.Values.Count > 0)
                {
                    ps.Items.Add(new SupercallShowbizMovies());
                }
                ps.Items.Add(new SupercallShowbizHollywoodNews());
                ps.Items.Add(new SupercallShowbizBoxOffice());
            }

            // These requests are queued every time, whatever the update check returned.
            ps.Items.Add(new SupercallShowbizAPNews());
            ps.Items.Add(new SupercallDearAbby());
            //Needs to be unconditional so that we can get the rotating headlines on the Home Page
            ps.Items.Add(new SupercallAstrology());
            ps.Items.Add(new SupercallWeirdNews());
        }

        /// <summary>
        /// Asks the server for the default movie preferences and handles the reply before
        /// returning. The Deserialize failure path calls this after resetting to defaults.
        /// </summary>
        private void RequestPreferences()
        {
            SupercallProxyServer ps = new SupercallProxyServer(true);
            ps.Items.Add(new SupercallDefaultPreferences("MOVIES",false));
            ps.Process(false);
            ps.ProcessResponse();
        }
        #region ISerializable
        /// <summary>
        /// Reads a different layout from the one Serialize writes. First come a date string and a
        /// list of entries of four strings, a bool, a char, a string and a bool, all read and
        /// thrown away. Then come the three news flags and the theaters. The other flags, movies
        /// and box-office items keep their current values. On any read failure it returns false and
        /// keeps whatever was already read.
        /// </summary>
        public bool DeserializeOndemand(BinaryReader reader)
        {
            try
            {
                string date = reader.ReadString();//date last updated
                int count = reader.ReadInt32();//date count
                for (int i = 0; i < count; i++)
                {
                    string date1 = reader.ReadString();
                    string time1 = reader.ReadString();
                    string date2 = reader.ReadString();
                    string time2 = reader.ReadString();
                    bool newguide = reader.ReadBoolean();
                    char color = reader.ReadChar();
                    string name = reader.ReadString();
                    bool inguide = reader.ReadBoolean();
                }
                this.TVNews = reader.ReadBoolean();
                this.MusicNews = reader.ReadBoolean();
                this.FilmNews = reader.ReadBoolean();

                count = reader.ReadInt32();//used theaters count
                for (int i = 0; i < count; i++)
                {
                    ShowbizTheater theater = new ShowbizTheater();
                    theater.Deserialize(reader, "");
                    // A theater whose ID is already saved is skipped rather than replaced.
                    if (!MyTheaters.ContainsKey(theater.ID))
                    {
                        MyTheaters.Add(theater.ID, theater);
                    }
                }
            }
            catch
            {
                return false;
            }
            LoadedFromCache = true;
            return true;
        }
        /// <summary>
        /// The layout is: ticks, six flags, theaters, movies, box-office items, and the French arts
        /// flag last. Deserialize reads this layout only when on-demand loading is off.
        /// </summary>
        public bool Serialize(BinaryWriter writer)
        {
            writer.Write(DateLastUpdated.Ticks);
                writer.Write(this.TVNews);
                writer.Write(this.MusicNews);
                writer.Write(this.FilmNews);
                writer.Write(this.DearAbby);
                writer.Write(this.WeirdNews);
                writer.Write(this.Astrology);
                writer.Write(MyTheaters.Count);
                foreach (ShowbizTheater theater in MyTheaters.Values)
                {
                    theater.Serialize(writer);
                }
                writer.Write(Movies.Count);
                foreach (ShowbizMovie movie in Movies.Values)
                {
                    movie.Serialize(writer);
                }
                writer.Write(this.BoxOfficeItems.Count);
                for (int i = 0; i < this.BoxOfficeItems.Count; i++)
                {
                    this.BoxOfficeItems[i].Serialize(writer);
                }

                // Written last so that a cache made without this field is still read up to this
                // point.
                writer.Write(this.ArtsNewsFR);
            return true;
        }

        public bool Deserialize(BinaryReader reader, string version)
        {
            // With on-demand loading on, the other layout is read and none of the steps below run.
            if(ExpressSettings.LoadOndemand)
            {
                return this.DeserializeOndemand(reader);
            }
            try
            {
                DateLastUpdated = new DateTime(reader.ReadInt64());
                this.TVNews = reader.ReadBoolean();
                this.MusicNews = reader.ReadBoolean();
                this.FilmNews = reader.ReadBoolean();
                this.DearAbby = reader.ReadBoolean();
                this.WeirdNews = reader.ReadBoolean();
                this.Astrology = reader.ReadBoolean();
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    ShowbizTheater item = new ShowbizTheater();
                    item.Deserialize(reader, version);
                    if (!this.MyTheaters.ContainsKey(item.ID))
                    {
                        this.MyTheaters.Add(item.ID, item);
                    }
                }

                int movieCount = reader.ReadInt32();
                for (int i = 0; i < movieCount; i++)
                {
                    ShowbizMovie movie = new ShowbizMovie();
                    movie.Deserialize(reader, version);

                    if (!this.Movies.ContainsKey(movie.ID))
                    {
                        this.Movies.Add(movie.ID, movie);
                    }
                }

                int boxOfficeItemCount = reader.ReadInt32();
                // Pre-sizes the list. A negative count throws here and goes to the reset in the
                // outer catch.
                this.BoxOfficeItems.Capacity = boxOfficeItemCount;
                for (int i = 0; i < boxOfficeItemCount; i++)
                {
                    ShowbizBoxOfficeItem boxOfficeItem = new ShowbizBoxOfficeItem();
                    boxOfficeItem.Deserialize(reader, version);
                    this.BoxOfficeItems.Add(boxOfficeItem);
                }

                // A stream that ends before this flag keeps the flag's current value instead of
                // triggering the full reset below.
                try
                {
                    this.ArtsNewsFR = reader.ReadBoolean();
                }
                catch
                {
                }
            }
            catch
            {
                // Any other read failure puts the flags back to true, clears all three collections
                // and asks the server for default preferences. The method still returns true.
                Logger.global.warning("ShowbizSettings.Deserialize exception");
                DateLastUpdated = DateTime.MinValue;
                this.TVNews = true;
                this.MusicNews = true;
                this.FilmNews = true;
                DearAbby = true;
                WeirdNews = true;
                Astrology = true;
                this.MyTheaters.Clear();
                this.Movies.Clear();
                this.BoxOfficeItems.Clear();
                RequestPreferences();
            }
            return true;
        }
        #endregion

    }

    /// <summary>
    /// Holds one horoscope entry. The four fields are written and read in declaration order.
    /// </summary>
    public class AstrologyItem : ISerializable
    {
        public string Name = string.Empty;
        public string Date = string.Empty;
        public string Text = string.Empty;
        public int Stars = 0;

        #region ISerializable
        public bool Serialize(BinaryWriter writer)
        {
            writer.Write(this.Name);
            writer.Write(this.Date);
            writer.Write(this.Text);
            writer.Write(this.Stars);
            return true;
        }

        public bool Deserialize(BinaryReader reader, string version)
        {
            this.Name = reader.ReadString();
            this.Date = reader.ReadString();
            this.Text = reader.ReadString();
            this.Stars = reader.ReadInt32();
            return true;
        }
        #endregion
    }

    /// <summary>
    /// Holds the astrology page content: birthdays, messages, headers and horoscope items. It is a
    /// lazy singleton backed by its own cache file, and showbiz Unload also unloads it.
    /// </summary>
    public class AstrologySettings : ISerializable
    {
        public DateTime DateLastUpdated = DateTime.MinValue;
        public List<string> CelebrityBirthdays = new List<string>();
        public string HappyBirthdayMessage = string.Empty;
        public List<AstrologyItem> Items = new List<AstrologyItem>();
        public string CelebrityBirthdayHeader = string.Empty;
        public string HappyBirthdayHeader = string.Empty;

        #region Singleton management
        private static AstrologySettings _SingleInstance;

        protected bool LoadedFromCache = false;

        protected AstrologySettings()
        {
        }

        public static AstrologySettings Instance
        {
            get
            {
                if (_SingleInstance == null)
                {
                    _SingleInstance = new AstrologySettings();
                    _SingleInstance.LoadFromCache();
                }

                return _SingleInstance;
            }
        }
        public static void Unload()
        {
            if (_SingleInstance != null)
            {
                _SingleInstance.InternalSaveToCache();
                _SingleInstance = null;
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Clears the content but leaves DateLastUpdated as it is.
        /// </summary>
        public void Initialize()
        {
            this.CelebrityBirthdays.Clear();
            this.HappyBirthdayMessage = string.Empty;
            this.Items.Clear();
            this.CelebrityBirthdayHeader = string.Empty;
            this.HappyBirthdayHeader = string.Empty;
        }
        #endregion

        #region Cache management
        protected bool LoadFromCache()
        {
            // Starts true, so a call after a load already ran reports success without reading
            // again.
            bool bReturn = true;
            if (!this.LoadedFromCache)
            {
                Logger.global.info("AstrologySettings.LoadFromCache()");
                CacheFileTool tool = new CacheFileTool(CacheFileTool.CalcCacheFileName("astrology"));
                bReturn = tool.Load(this);
                this.LoadedFromCache = true;
            }
            return bReturn;
        }

        public static bool SaveToCache()
        {
            if (_SingleInstance != null)
            {
                return _SingleInstance.InternalSaveToCache();
            }
            return false;
        }
        protected bool InternalSaveToCache()
        {
            // Unlike the showbiz save, this returns false when no load was ever attempted.
            bool bReturn = false;
            if (this.LoadedFromCache)
            {
                Logger.global.info("AstrologySettings.InternalSaveToCache()");
                CacheFileTool tool = new CacheFileTool(CacheFileTool.CalcCacheFileName("astrology"));
                bReturn = tool.Save(this);
            }
            return bReturn;
        }
        #endregion
        #region ISerializable
        /// <summary>
        /// The layout is: ticks, the birthday count and strings, the message, the item count and
        /// items, then the two headers.
        /// </summary>
        public bool Serialize(BinaryWriter writer)
        {
            writer.Write(this.DateLastUpdated.Ticks);
            writer.Write(this.CelebrityBirthdays.Count);
            for (int i = 0; i < this.CelebrityBirthdays.Count; i++)
            {
                writer.Write(this.CelebrityBirthdays[i]);
            }
            writer.Write(this.HappyBirthdayMessage);
            writer.Write(this.Items.Count);
            for (int i = 0; i < this.Items.Count; i++)
            {
                this.Items[i].Serialize(writer);
            }
            writer.Write(this.CelebrityBirthdayHeader);
            writer.Write(this.HappyBirthdayHeader);
            return true;
        }

        public bool Deserialize(BinaryReader reader, string version)
        {
            // Clearing first makes a load replace the current content rather than append to it.
            this.Initialize();
            try
            {
                this.DateLastUpdated = new DateTime(reader.ReadInt64());
                int max = reader.ReadInt32();
                for (int i = 0; i < max; i++)
                {
                    this.CelebrityBirthdays.Add(reader.ReadString());
                }
                this.HappyBirthdayMessage = reader.ReadString();
                max = reader.ReadInt32();
                for (int i = 0; i < max; i++)
                {
                    AstrologyItem item = new AstrologyItem();
                    item.Deserialize(reader, version);
                    this.Items.Add(item);
                }
                this.CelebrityBirthdayHeader = reader.ReadString();
                this.HappyBirthdayHeader = reader.ReadString();
            }
            catch
            {
                // On failure, whatever was read before the error stays in place and false is
                // returned.
                RalleNix.util.logging.Logger.global.warning("AstrologySettings.Deserialize exception");
                return false;
            }
            return true;
        }
        #endregion
    }

    /// <summary>
    /// Holds one showtime of a movie at a screen. Its share methods supply message templates.
    /// </summary>
    public class ShowbizMovieShowdate : ISerializable, ISupportShareContent
    {
        public string ID = string.Empty;
        public string AllowPass = string.Empty;
        public string Sound = string.Empty;
        public string Comments = string.Empty;
        public string Screen = string.Empty;
        public string Date = string.Empty;
        public string Time = string.Empty;

        #region ISerializable
        public bool Serialize(BinaryWriter writer)
        {
            writer.Write(this.ID);
            writer.Write(this.AllowPass);
            writer.Write(this.Sound);
            writer.Write(this.Comments);
            writer.Write(this.Screen);
            writer.Write(this.Date);
            writer.Write(this.Time);
            return true;
        }

        public bool Deserialize(BinaryReader reader, string version)
        {
            this.ID = reader.ReadString();
            this.AllowPass = reader.ReadString();
            this.Sound = reader.ReadString();
            this.Comments = reader.ReadString();
            this.Screen = reader.ReadString();
            this.Date = reader.ReadString();
            this.Time = reader.ReadString();
            return true;
        }
        #endregion
        #region ISupportShareContent
        /// <summary>
        /// Returns a single-line template. The Name and Message tokens are returned as they are,
        /// not filled in here, followed by the shared SMS tag line.
        /// </summary>
        public string ProvideSmsMessage()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("<Name> has sent you a Pocket Express Movie Showtime:");
            sb.Append(" - <Message>");
            sb.Append(SharedStrings.SMSTagLine);

            return sb.ToString();    
        }
        public string ProvideEmailSubject()
        {
            return "Pocket Express Movie Showtimes";
        }
        /// <summary>
        /// Like the SMS text, but the message goes on its own after three line breaks, followed by
        /// the email tag line.
        /// </summary>
        public string ProvideEmailBody()
        {

            StringBuilder sb = new StringBuilder();

            sb.Append("<Name> has sent you a Pocket Express Movie Showtime:");
            sb.Append("\n\n\n");
            sb.Append("<Message>");
            sb.Append(SharedStrings.EmailTagLine);
            
            return sb.ToString();
        }
        #endregion
    }
}
