/*
 * Keeps the saved weather and ski-report locations as one lazily created shared WeatherCache,
 * stored through CacheFileTool under the "weather" cache name. Instance builds the object and
 * loads it once. Edits through AddItem, RemoveItem and DateLastUpdated set a dirty flag, and
 * InternalSaveToCache writes only when the cache was loaded and is dirty; Unload and SaveToCache
 * both call it. Each LocationItem holds its address fields plus four lists of cached forecast
 * objects. Both classes write a binary layout that their Deserialize methods read back in the same
 * field order, and an on-demand setting switches reading to a shorter layout.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using RalleNix.util.logging;
using RalleNix.Interfaces;
using RalleNix.Miscellaneous;
using RalleNix.Server.Supercall;
using RalleNix.util;

namespace RalleNix.Data
{
    public class WeatherCache : ISerializable
    {
        #region Member Variables
        /// <summary>
        /// Static, so the last-update stamp belongs to the class rather than to the instance.
        /// Deserialize assigns it directly so that loading does not mark the cache dirty.
        /// </summary>
        protected static DateTime _DateLastUpdated = DateTime.MinValue;
        /// <summary>
        /// Created and loaded by Instance on first use, and cleared again by Unload.
        /// </summary>
        protected static WeatherCache _SingleInstance = null;

        /// <summary>
        /// Set by SetDirty. InternalSaveToCache writes only while this is true and clears it after
        /// writing.
        /// </summary>
        protected bool bDirty = false;
        /// <summary>
        /// False until the cache file load has finished or DeserializeOndemand has run. AddItem
        /// checks it so that items added during the load do not mark the cache dirty, and
        /// InternalSaveToCache will not write before a load.
        /// </summary>
        protected bool LoadedFromCache = false;
        #endregion

        #region Properties
        /// <summary>
        /// Saved locations in display order. AddItem keeps out entries that LocationItem.Compare
        /// reports as equal, but code that adds to this list directly does not go through that
        /// check.
        /// </summary>
        public List<LocationItem> Items = new List<LocationItem>();
        /// <summary>
        /// Unit setting saved with the cache. It is filled from ExpressSettings when it is still
        /// empty after a load, and refreshed on every UpdateAll.
        /// </summary>
        public string DefaultUnits = string.Empty;

        public DateTime DateLastUpdated
        {
            get { return _DateLastUpdated; }
            // Every assignment marks the cache for saving, so the next InternalSaveToCache writes
            // it.
            set
            {
                _DateLastUpdated = value;
                SetDirty();
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Private, so the Instance property is the only way to get an object.
        /// </summary>
        private WeatherCache()
        {
        }
        #endregion

        #region Static Methods

        #region Properties

        public static WeatherCache Instance
        {
            get
            {
                // The first read builds the object and loads the saved file before returning it to
                // any caller.
                if ( _SingleInstance == null )
                {
                    _SingleInstance = new WeatherCache();
                    _SingleInstance.LoadFromCache();
                }

                return _SingleInstance;
            }
        }

        #endregion

        #endregion
        /// <summary>
        /// Update all items
        /// Add a supercall item to the proxy server's list,
        /// one for each item in the cache.
        /// </summary>
        public void UpdateAll(SupercallProxyServer ps)
        {
            // Units are refreshed from settings on every call, before the empty-list check.
            DefaultUnits = ExpressSettings.DefaultUnits;

            // With no locations there is nothing to request. Only the update time is stamped, and
            // through the property setter that also marks the cache dirty.
            if (Items.Count == 0)
            {
                DateLastUpdated = DateTime.Now;
                return;
            }

            // One SupercallWeather request is queued on the proxy server for each location. With
            // three locations, three requests are added, and DateLastUpdated is not changed here.
            foreach (LocationItem location in Items)
            {
                ps.Items.Add(new SupercallWeather(location));
            }
        }

        #region Serialization methods

        protected bool LoadFromCache()
        {
            bool bRet = true;

            // The file is read at most once per instance; later calls only fill in DefaultUnits.
            if ( !LoadedFromCache )
            {
                RalleNix.util.logging.Logger.global.info( "WeatherCache.LoadFromCache()" );
                CacheFileTool tool = new CacheFileTool(CacheFileTool.CalcCacheFileName( @"weather" ));
                // The load result is returned, but LoadedFromCache is set even when the load
                // fails, so a failed read is not retried.
                bRet = tool.Load( this );
                LoadedFromCache = true;
            }

            // A cache stored with empty units, or a failed load, leaves this empty, so the current
            // setting is used instead.
            if ( DefaultUnits == string.Empty )
            {
                DefaultUnits = ExpressSettings.DefaultUnits;
            }

            return bRet;
        }

        public static void Unload()
        {
            // Saves pending changes before dropping the shared object, so the next Instance read
            // reloads from the file.
            if ( _SingleInstance != null )
            {
                _SingleInstance.InternalSaveToCache();
                _SingleInstance = null;
            }
        }

        public static bool SaveToCache()
        {
            // Returns false when no instance exists yet, and also when nothing was dirty or the
            // write failed.
            return ( ( _SingleInstance != null ) && ( _SingleInstance.InternalSaveToCache() ) );
        }

        protected bool InternalSaveToCache()
        {
            bool bRet = false;
            // Nothing is written before the file was loaded, which keeps a never-loaded, empty
            // cache from overwriting saved locations. Nothing is written either when no change was
            // made.
            if ( LoadedFromCache && bDirty )
            {
                RalleNix.util.logging.Logger.global.info( "WeatherCache.InternalSaveToCache()" );
                CacheFileTool tool = new CacheFileTool(CacheFileTool.CalcCacheFileName( @"weather" ));
                bRet = tool.Save( this );
                bDirty = false;

                // On smartphone builds, guidHomeWeather is passed to Utility.SHOnPluginDataChange
                // after each write.
                if ( Configuration.IsSmartphone )
                {
                    Utility.SHOnPluginDataChange( ref Constants.guidHomeWeather );
                }
            }

            return bRet;
        }

        public void SetDirty()
        {
            bDirty = true;
        }

        public int AddItem( LocationItem item )
        {
            // An item equal under Compare, such as a second entry with the same postal code, is
            // not added, and -1 is returned.
            foreach ( LocationItem cur in Items )
            {
                if ( cur.Compare( item ) )
                {
                    return -1;
                }
            }

            // While the load is still running, LoadedFromCache is false, so items restored from
            // the file do not mark the cache dirty.
            if ( LoadedFromCache )
                SetDirty();

            Items.Add( item );
            // Returns the index of the new item; the first item added to an empty list returns 0.
            return Items.Count - 1;
        }

        public bool RemoveItem( LocationItem item )
        {
            // Removal is by reference, because LocationItem does not override Equals here, so only
            // that exact object is removed. The cache is marked dirty only when something was
            // actually removed.
            if ( Items.Remove( item ) )
            {
                SetDirty();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Goes through Instance, so calling this creates and loads the cache if needed.
        /// </summary>
        public static List<string> GetPreferences()
        {
            return Instance.InternalGetPreferences();
        }

        protected List<string> InternalGetPreferences()
        {
            // Makes sure the file has been read even when called on an instance directly; after
            // the first load it returns at once.
            LoadFromCache();
            List<String> prefs = new List<string>();

            // Builds flat key:=value lines. With one ski item and one weather item the list runs
            // pref:=WEATHER, loc_count:=2, loc:=1, type:=ski, skiid, state, then loc:=2,
            // type:=wea, city, state, country, zip.
            int count = Items.Count;
            prefs.Add( "pref:=WEATHER" );
            prefs.Add( string.Format( "loc_count:={0}", count.ToString() ) );

            for ( int i = 0; i < count; i++ )
            {
                LocationItem item = Items[i];
                // Null entries are counted in loc_count but produce no lines. Loc numbers stay
                // tied to list position (i + 1), so a null at index 0 makes the first block
                // loc:=2.
                if ( item != null )
                {
                    prefs.Add( string.Format( "loc:={0}", i + 1 ) );

                    // Ski entries send the resort id and state. Every other type is sent as a
                    // weather location with all four address fields.
                    if ( item.LocType == LocationItem.LocationTypeEnum.SkiReport )
                    {
                        prefs.Add( "type:=ski" );
                        prefs.Add( string.Format( "skiid:={0}", item.Resort ) );
                        prefs.Add( string.Format( "state:={0}", item.State ) );
                    }
                    else
                    {
                        prefs.Add( "type:=wea" );
                        prefs.Add( string.Format( "city:={0}", item.City ) );
                        prefs.Add( string.Format( "state:={0}", item.State ) );
                        prefs.Add( string.Format( "country:={0}", item.Country ) );
                        prefs.Add( string.Format( "zip:={0}", item.PostalCode ) );
                    }
                }
            }

            return prefs;
        }

        #endregion

        #region Serialize / Deserialize
        #region Ondemand

        /// <summary>
        /// Reads the shorter on-demand layout: the units string, the location count, then each
        /// location. No trailing update time is read.
        /// </summary>
        public bool DeserializeOndemand( BinaryReader reader )
        {
            try
            {
                DefaultUnits = reader.ReadString();

                int iLocationItems = reader.ReadInt32();
                int x = 0;
                for ( x = 0; x < iLocationItems; x++ )
                {
                    LocationItem item = new LocationItem();
                    // The first location that fails to read stops the loop; locations read before
                    // it are kept.
                    if ( !item.DeserializeOndemand( reader ) ) break;
                    Items.Add( item );
                }
            }
            catch
            {}

            // Read errors above are swallowed. An empty result is replaced by one weather location
            // seeded with the ZIP from ExpressSettings, so the list has at least one entry after
            // this method.
            if ( Items.Count == 0 )
            {
                LocationItem item = new LocationItem();
                item.PostalCode = ExpressSettings.ZIP;
                Items.Add( item );
            }

            // Marks the load complete itself, and reports success even when the stream could not
            // be read.
            LoadedFromCache = true;
            return true;
        }
        #endregion

        #region Classic
        /// <summary>
        /// Layout: the DefaultUnits string, an Int32 item count, one LocationItem.Serialize block
        /// per item, then DateLastUpdated as Int64 ticks. Deserialize reads the same order.
        /// </summary>
        public bool Serialize( BinaryWriter writer )
        {
            bool retVal = true;

            writer.Write( DefaultUnits );
            writer.Write( Items.Count );
            for ( int i = 0; i < Items.Count; i++ )
            {
                LocationItem item = (LocationItem)Items[i];
                retVal = item.Serialize( writer );
            }

            // Written after the items, so a reader must consume every item block before it can
            // reach the update time.
            writer.Write( DateLastUpdated.Ticks );
            return retVal;
        }

        public bool Deserialize( BinaryReader reader, string version )
        {
            // When on-demand loading is configured, the shorter layout is read instead and the
            // version string is not used.
            if ( ExpressSettings.LoadOndemand )
                return DeserializeOndemand( reader );

            double lastVersion = Utility.ParseFloat( version );

            try
            {
                DefaultUnits = reader.ReadString();

                int c = reader.ReadInt32();
                // Reserves room for the stored count plus five; with 3 stored locations the list
                // capacity becomes 8.
                Items.Capacity = ( c + 5 ); //we are guessing at some point you might add a few new zip codes
                for ( int i = 0; i < c; i++ )
                {
                    LocationItem item = new LocationItem();
                    // A location whose Deserialize returns false is not added, and the loop moves
                    // on to the next count.
                    if ( item.Deserialize( reader, version ) )
                    {
                        // Any stored type other than ski report or weather forecast is turned into
                        // a weather forecast. All four of its caches are cleared first.
                        if ( item.LocType != LocationItem.LocationTypeEnum.SkiReport && item.LocType != LocationItem.LocationTypeEnum.WeatherForecast )
                        {
                            item.ClearCache( (int)LocationItem.CacheTypeEnum.AllItemCaches );
                            item.LocType = LocationItem.LocationTypeEnum.WeatherForecast;
                        }
                        // AddItem drops duplicates under Compare, so two stored entries with the
                        // same postal code load as one.
                        AddItem( item );
                    }
                }

                // Assigned to the field, not the property, so loading does not mark the cache
                // dirty.
                _DateLastUpdated = new DateTime( reader.ReadInt64() );
            }
            catch
            {
                // Any read error, such as a truncated stream, makes the whole load report failure.
                // Locations already added stay in Items.
                return false;
            }

            return true;
        }
        #endregion
        #endregion
    }

    /// <summary>
    /// Contains a list of the WeaForecastItem's
    /// </summary>
    public class LocationItem : ISerializable
    {
        #region Enums

        /// <summary>
        /// These numbers are what Serialize writes as an Int32, so they must stay as they are for
        /// saved data to read back.
        /// </summary>
        public enum LocationTypeEnum
        {
            SkiReport = 3,
            WeatherForecast = 4
        } ;

        /// <summary>
        /// Bit flags for ClearCache. AllItemCaches (0xff) covers all four list bits, while AddItem
        /// and GetEnumerator each expect exactly one list value.
        /// </summary>
        public enum CacheTypeEnum
        {
            Uninitialized = 0x00,
            ForecastItemsCache = 0x01,
            CurrentLocCache = 0x02,
            WatchItemsCache = 0x04,
            DetailItemsCache = 0x08,
            AllItemCaches = 0xff
        } ;
        #endregion

        #region Enumerator class
        /// <summary>
        /// Minimal enumerator over one of the item lists. It walks the live list, not a copy, so
        /// changes made to the list during enumeration are seen.
        /// </summary>
        class ItemsEnumerator : System.Collections.IEnumerator
        {
            protected List<Object> Items;
            /// <summary>
            /// -1 means before the first item, and Current returns null there.
            /// </summary>
            private int Index = -1;

            public ItemsEnumerator( List<Object> list )
            {
                Items = list;
            }

            // Declare the MoveNext method required by IEnumerator:
            bool System.Collections.IEnumerator.MoveNext()
            {
                // Advances only while another item exists. At the end, Index stays on the last
                // item, so Current keeps returning that item.
                if ( Index + 1 < Items.Count )
                {
                    Index++;
                    return true;
                }

                return false;
            }

            // Declare the Reset method required by IEnumerator:
            void System.Collections.IEnumerator.Reset()
            {
                Index = -1;
            }

            object System.Collections.IEnumerator.Current
            {
                get
                {
                    if ( Index != -1 )
                        return Items[Index];
                    return null;
                }
            }
        }
        #endregion

        #region Member Variables
        public double Latitude;
        public double Longitude;

        /// <summary>
        /// Defaults to weather forecast; the deserializers overwrite it from the stream.
        /// </summary>
        private LocationTypeEnum locType = LocationTypeEnum.WeatherForecast;
        private string locPostalCode = string.Empty;
        private string locCity = string.Empty;
        private string locState = string.Empty;
        private string locCountry = string.Empty;
        private string locResort = string.Empty;
        /// <summary>
        /// Tick count 0, the earliest DateTime, until Timestamp or a deserializer sets it.
        /// </summary>
        private DateTime locTS = new DateTime( 0 );

        /// <summary>
        /// When set, Compare matches by city and state instead of postal code.
        /// </summary>
        private bool bUseCityState = false;
        private bool bRadarImageAvailable = false;

        /// <summary>
        /// Holds forecast, marine or ski report objects. The other three lists hold detail
        /// forecasts, current conditions and watch items. All four are List&lt;Object&gt;, so
        /// entries are typed only by casts when read.
        /// </summary>
        private List<Object> CacheItems = new List<Object>();
        private List<Object> DetailItems = new List<Object>();
        private List<Object> CurLocItems = new List<Object>();
        private List<Object> WatchItems = new List<Object>();
        private Image image;
        #endregion
        #region Properties

        #region From Cache

        public LocationTypeEnum LocType
        {
            get { return locType; }
            set { locType = value; }
        }

        /// <summary>
        /// Display label: the ski report text for ski entries, and the shared forecast string for
        /// any other type.
        /// </summary>
        public string LocTypeString
        {
            get
            {
                if ( locType == LocationTypeEnum.SkiReport )
                    return "Ski Report";
                return SharedStrings.WeatherForecast;
            }
        }

        public string LocationDesc
        {
            get
            {
                string desc;
                // Ski entries show the resort and the state.
                if ( locType == LocationTypeEnum.SkiReport )
                {
                    desc = string.Format( "{0}, {1}", locResort, locState );
                }
                else
                {
                    // A state of "--" counts as no state. For example, city Boston with state MA
                    // gives "Boston, MA". City Paris with state "--", postal 75001 and country FR
                    // gives "Paris 75001, FR". With no city and no state the result is just postal
                    // code and country.
                    if ( ( City.Length > 0 ) &&
                        ( State.Length > 0 ) &&
                        ( State != "--" ) )
                    {
                        desc = string.Format( "{0}, {1}", locCity, locState );
                    }
                    else if ( City.Length > 0 )
                    {
                        desc = string.Format( "{0} {1}, {2}", locCity, locPostalCode, locCountry );
                    }
                    else if ( State.Length > 0 )
                    {
                        desc = string.Format( "{0} {1}, {2}", locState, locPostalCode, locCountry );
                    }
                    else
                    {
                        desc = string.Format( "{0}, {1}", locPostalCode, locCountry );
                    }
                }
                return desc;
            }
        }

        public bool UseCityState
        {
            get { return bUseCityState; }
            set { bUseCityState = value; }
        }

        /// <summary>
        /// True once any forecast, marine or ski object is cached.
        /// </summary>
        public bool CacheAvailable
        {
            get { return ( CacheItems.Count > 0 ); }
        }

        public bool MarineAvailable
        {
            get
            {
                bool retVal = false;

                WeaMarineForecastItem marine = null;
                // Stops at the first marine forecast object found in the forecast list.
                foreach ( object o in CacheItems )
                {
                    marine = o as WeaMarineForecastItem;
                    if ( marine != null )
                    {
                        retVal = true;
                        break;
                    }
                }

                return retVal;
            }
        }

        public bool AlertsAvailable
        {
            get { return ( WatchItems.Count > 0 ); }
        }

        #endregion

        public string PostalCode
        {
            get { return locPostalCode; }
            set { locPostalCode = value; }
        }

        public string City
        {
            get { return locCity; }
            set { locCity = value; }
        }

        public string State
        {
            get { return locState; }
            set { locState = value; }
        }

        public string Country
        {
            get { return locCountry; }
            set { locCountry = value; }
        }

        public string Resort
        {
            get { return locResort; }
            set { locResort = value; }
        }

        public Image RadarImage
        {
            get { return image; }
            set { image = value; }
        }

        public bool RadarImageAvailable
        {
            get
            {
                // Ski reports never have radar, and forecasts use the stored flag. Any other type
                // value falls back to a country check, so a country of US or CA gives true.
                if ( locType == LocationTypeEnum.SkiReport )
                    return false;
                else if ( locType == LocationTypeEnum.WeatherForecast )
                    return bRadarImageAvailable;

                return ( ( Country.Equals( "US" ) ) || ( Country.Equals( "CA" ) ) );
            }
            set { bRadarImageAvailable = value; }
        }

        public string Timestamp
        {
            get
            {
                // Converts the 24-hour clock to 12-hour: hour 0 becomes 12 am, 12 stays 12 pm, and
                // 13 becomes 1 pm. For example, March 7 at 13:05 gives "3/7 01:05 pm".
                bool pm = locTS.Hour > 11;
                int hour = locTS.Hour;
                if ( pm && ( hour != 12 ) )
                    hour -= 12;
                else if ( hour == 0 )
                    hour = 12;

                // {2,2:00} and {3,2:00} pad the hour and minute to two digits; month and day are
                // not padded.
                string s = string.Format( "{0}/{1} {2,2:00}:{3,2:00} {4}",
                    locTS.Month, locTS.Day,
                    hour, locTS.Minute, pm ? "pm" : "am" );

                return s;
            }
            set
            {
                try
                {
                    // The value is a tick count written as text. A non-number or an out-of-range
                    // count is logged, and the previous timestamp is kept.
                    long l = long.Parse( value );
                    locTS = new DateTime( l );
                }
                catch
                {
                    Logger.global.warning( "LocationItem.Timestamp.set exception" );
                }
            }
        }
        #endregion

        #region Constructors

        public LocationItem()
        {
        }

        /// <summary>
        /// Copy constructor; the new item's cached lists share their objects with the source.
        /// </summary>
        public LocationItem( LocationItem item )
        {
            Copy( item );
        }
        #endregion

        public override string ToString()
        {
            return LocationDesc;
        }

        #region State management functions

        /// <summary>
        /// Each bit clears its own list, so CurrentLocCache | WatchItemsCache (0x06) clears just
        /// those two lists.
        /// </summary>
        public void ClearCache( int whichCaches )
        {
            if ( ( whichCaches & (int)CacheTypeEnum.CurrentLocCache ) > 0 )
                CurLocItems.Clear();
            if ( ( whichCaches & (int)CacheTypeEnum.ForecastItemsCache ) > 0 )
                CacheItems.Clear();
            if ( ( whichCaches & (int)CacheTypeEnum.WatchItemsCache ) > 0 )
                WatchItems.Clear();
            if ( ( whichCaches & (int)CacheTypeEnum.DetailItemsCache ) > 0 )
                DetailItems.Clear();
        }

        /// <summary>
        /// Exactly one list value is expected. Uninitialized, AllItemCaches or a combined value
        /// matches no case, and the item is dropped without any error.
        /// </summary>
        public void AddItem( Object item, CacheTypeEnum whichlist )
        {
            switch ( whichlist )
            {
                case CacheTypeEnum.CurrentLocCache:
                    CurLocItems.Add( item );
                    break;
                case CacheTypeEnum.ForecastItemsCache:
                    CacheItems.Add( item );
                    break;
                case CacheTypeEnum.WatchItemsCache:
                    WatchItems.Add( item );
                    break;
                case CacheTypeEnum.DetailItemsCache:
                    DetailItems.Add( item );
                    break;
            }
        }

        /// <summary>
        /// Equality used by WeatherCache.AddItem to spot duplicates; both items must have the same
        /// type.
        /// </summary>
        public bool Compare( LocationItem item )
        {
            if ( locType == item.LocType )
            {
                if ( locType == LocationTypeEnum.SkiReport )
                {
                    if ( locResort == item.locResort )
                        return true;
                }
                else
                {
                    // The key compared depends on this item's settings, not the other item's. City
                    // and state are used when UseCityState is set or this item has no postal code;
                    // otherwise the postal code is used.
                    bool bCompare = bUseCityState;
                    if ( locPostalCode.Equals( string.Empty ) )
                        bCompare = true;

                    if ( bCompare )
                    {
                        if ( ( locCity == item.locCity ) &&
                            ( locState == item.locState ) )
                            return true;
                    }
                    else
                    {
                        // For example, 02134 against 02134 matches, but 02134 against 02135 does
                        // not, even when the city is the same.
                        if ( ( item.locPostalCode.Length > 0 ) &&
                            ( locPostalCode == item.locPostalCode ) )
                            return true;
                    }
                }
            }

            return false;
        }

        public void Copy( LocationItem item )
        {
            // The target's lists are emptied first, so the copy holds only the source's items. The
            // objects themselves are shared, not cloned. Latitude, Longitude and the radar image
            // are left as they are.
            ClearCache( (int)CacheTypeEnum.AllItemCaches );
            locType = item.locType;
            locPostalCode = item.locPostalCode;
            locCity = item.locCity;
            locState = item.locState;
            locCountry = item.locCountry;
            locResort = item.locResort;
            locTS = item.locTS;
            bUseCityState = item.bUseCityState;
            bRadarImageAvailable = item.bRadarImageAvailable;

            // Each list is copied through GetEnumerator with one specific cache value, the only
            // kind of value that returns an enumerator.
            IEnumerator enumerator = item.GetEnumerator( CacheTypeEnum.CurrentLocCache );
            while ( enumerator.MoveNext() )
            {
                CurLocItems.Add( enumerator.Current );
            }
            enumerator = item.GetEnumerator( CacheTypeEnum.ForecastItemsCache );
            while ( enumerator.MoveNext() )
            {
                CacheItems.Add( enumerator.Current );
            }
            enumerator = item.GetEnumerator( CacheTypeEnum.WatchItemsCache );
            while ( enumerator.MoveNext() )
            {
                WatchItems.Add( enumerator.Current );
            }
            enumerator = item.GetEnumerator( CacheTypeEnum.DetailItemsCache );
            while ( enumerator.MoveNext() )
            {
                DetailItems.Add( enumerator.Current );
            }
        }

        /// <summary>
        /// True when a detail forecast exists for the same calendar day as dt; the time of day is
        /// ignored.
        /// </summary>
        public bool HasForecastDetails( DateTime dt )
        {
            bool ret = false;

            WeaForecastItem forecast = null;
            DateTime dtCached;
            foreach ( object o in DetailItems )
            {
                forecast = o as WeaForecastItem;
                if ( forecast != null )
                {
                    // An empty Date leaves MinValue, which matches only a dt on the first day of
                    // year 1.
                    dtCached = DateTime.MinValue;
                    if ( forecast.Date != string.Empty )
                    {
                        dtCached = Utility.ParseDateTime( forecast.Date );
                    }

                    if ( dtCached.Date.Equals( dt.Date ) )
                    {
                        ret = true;
                        break;
                    }
                }
            }

            return ret;
        }
        #endregion

        #region Serialize/Deserialize
        #region Ondemand

        /// <summary>
        /// Reads the shorter on-demand layout: it has no radar flag, no detail-list count and no
        /// per-item type tags.
        /// </summary>
        public bool DeserializeOndemand( BinaryReader reader )
        {
            bool bRet = true;

            try
            {
                //the version field...is no more (ondemand changes)
                locType = (LocationTypeEnum)reader.ReadInt32();
                locTS = new DateTime( reader.ReadInt64() );
                locPostalCode = reader.ReadString();
                locCity = reader.ReadString();
                locState = reader.ReadString();
                locCountry = reader.ReadString();
                locResort = reader.ReadString();
                bUseCityState = reader.ReadBoolean();

                // locType will always be either one of two values
                if ( locType != LocationTypeEnum.SkiReport )
                    locType = LocationTypeEnum.WeatherForecast;

                // Three counts come before the items and fix how many of each are read, in this
                // order: current conditions, forecasts, watches.
                int curItemCount = reader.ReadInt32();
                int forecastItemCount = reader.ReadInt32();
                int watchItemCount = reader.ReadInt32();

                //our current locations
                int x;
                for ( x = 0; x < curItemCount; x++ )
                {
                    WeaCurrentLocation cur = new WeaCurrentLocation();
                    if ( cur != null )
                    {
                        ISerializable iSerializeThis = cur;
                        if ( ( iSerializeThis != null ) &&
                          ( iSerializeThis.Deserialize( reader, string.Empty ) ) )
                            CurLocItems.Add( cur );
                    }
                }

                //forecast items
                for ( x = 0; x < forecastItemCount; x++ )
                {
                    object anyItem = null;
                    // The forecast item class is picked from the location type. An on-demand ski
                    // location reads ski report items, and every other location reads plain
                    // forecast items; no marine items are created here.
                    switch ( locType )
                    {
                        case LocationTypeEnum.SkiReport:
                            anyItem = new WeaSkiReportItem();
                            break;
                        default:
                            anyItem = new WeaForecastItem();
                            break;
                    }

                    if ( anyItem != null )
                    {
                        ISerializable iSerializeThis = anyItem as ISerializable;
                        // An item that fails to read is dropped, and the loop continues with the
                        // next one.
                        if ( ( iSerializeThis != null ) &&
                          ( iSerializeThis.Deserialize( reader, string.Empty ) ) )
                            CacheItems.Add( anyItem );
                    }
                }

                //watch items
                for ( x = 0; x < watchItemCount; x++ )
                {
                    WeaWatchItem watch = new WeaWatchItem();
                    if ( watch != null )
                    {
                        ISerializable iSerializeThis = watch;
                        if ( ( iSerializeThis != null ) &&
                          ( iSerializeThis.Deserialize( reader, string.Empty ) ) )
                            WatchItems.Add( watch );
                    }
                }
            }
            catch
            {
                // Fields and items read before the error stay set; only the return value reports
                // the failure.
                bRet = false;
            }

            return bRet;
        }
        #endregion

        #region Classic
        /// <summary>
        /// Layout: type as Int32, timestamp ticks as Int64, five strings (postal, city, state,
        /// country, resort), two bools, four Int32 counts, then the current, forecast, watch and
        /// detail items in that order. Deserialize reads the same sequence, so any change must be
        /// made on both sides.
        /// </summary>
        public bool Serialize( BinaryWriter writer )
        {
            writer.Write( (int)locType );
            writer.Write( locTS.Ticks );
            writer.Write( locPostalCode );
            writer.Write( locCity );
            writer.Write( locState );
            writer.Write( locCountry );
            writer.Write( locResort );
            writer.Write( bUseCityState );
            writer.Write( bRadarImageAvailable );

            // All counts are written before any item, so a reader knows how many blocks of each
            // list follow.
            writer.Write( CurLocItems.Count );
            writer.Write( CacheItems.Count );
            writer.Write( WatchItems.Count );
            writer.Write( DetailItems.Count );

            int x;
            for ( x = 0; x < CurLocItems.Count; x++ )
            {
                ISerializable cur = ( CurLocItems[x] ) as ISerializable;
                if ( cur != null )
                {
                    cur.Serialize( writer );
                }
            }
            for ( x = 0; x < CacheItems.Count; x++ )
            {
                ISerializable i = null;
                // Each forecast entry is prefixed by a tag that Deserialize uses to pick its
                // class: 0 for forecast, 1 for marine, 2 for ski report. The checks run in order,
                // and a later match overwrites an earlier one.
                Int32 type = -1;
                WeaForecastItem forecast = CacheItems[x] as WeaForecastItem;
                if ( forecast != null )
                {
                    i = forecast;
                    type = 0;
                }
                WeaMarineForecastItem marine = CacheItems[x] as WeaMarineForecastItem;
                if ( marine != null )
                {
                    i = marine;
                    type = 1;
                }
                WeaSkiReportItem ski = CacheItems[x] as WeaSkiReportItem;
                if ( ski != null )
                {
                    i = ski;
                    type = 2;
                }
                // An entry of none of these classes gets no tag and no data.
                if ( i != null )
                {
                    writer.Write( type );
                    i.Serialize( writer );
                }
            }
            for ( x = 0; x < WatchItems.Count; x++ )
            {
                ISerializable iWatchItem = WatchItems[x] as ISerializable;
                if ( iWatchItem != null )
                {
                    iWatchItem.Serialize( writer );
                }
            }
            for ( x = 0; x < DetailItems.Count; x++ )
            {
                ISerializable iDetailItem = DetailItems[x] as ISerializable;
                if ( iDetailItem != null )
                {
                    iDetailItem.Serialize( writer );
                }
            }

            return true;
        }

        /// <summary>
        /// Classic-layout reader that mirrors Serialize. Any item that fails to read raises an
        /// exception, so the whole location is reported as failed.
        /// </summary>
        public bool Deserialize( BinaryReader reader, string version )
        {
            if ( ExpressSettings.LoadOndemand )
                return DeserializeOndemand( reader );

            double lastVersion = Utility.ParseDouble( version );
            bool bRet = true;

            try
            {
                int c = reader.ReadInt32();
                // The raw number is stored even when it is neither 3 nor 4;
                // WeatherCache.Deserialize then converts such items to forecasts.
                locType = (LocationTypeEnum)c;
                long l = reader.ReadInt64();
                locTS = new DateTime( l );
                locPostalCode = reader.ReadString();
                locCity = reader.ReadString();
                locState = reader.ReadString();
                locCountry = reader.ReadString();
                locResort = reader.ReadString();
                bUseCityState = reader.ReadBoolean();
                bRadarImageAvailable = reader.ReadBoolean();

                int curItemCount = reader.ReadInt32();
                int forecastItemCount = reader.ReadInt32();
                int watchItemCount = reader.ReadInt32();
                int detailItemCount = reader.ReadInt32();

                //our current locations
                int x;
                for ( x = 0; x < curItemCount; x++ )
                {
                    WeaCurrentLocation cur = new WeaCurrentLocation();
                    if ( cur != null )
                    {
                        ISerializable iSerializeThis = cur;
                        if ( iSerializeThis != null )
                        {
                            if ( iSerializeThis.Deserialize( reader, version ) )
                                CurLocItems.Add( cur );
                            else
                                throw ( new Exception() );
                        }
                    }
                }

                //forecast items
                for ( x = 0; x < forecastItemCount; x++ )
                {
                    object anyItem = null;
                    // The tag written by Serialize chooses the class. An unknown tag creates
                    // nothing and reads no item data for that entry.
                    int intTest = reader.ReadInt32();
                    switch ( intTest )
                    {
                        case 0:
                            anyItem = new WeaForecastItem();
                            break;
                        case 1:
                            anyItem = new WeaMarineForecastItem();
                            break;
                        case 2:
                            anyItem = new WeaSkiReportItem();
                            break;
                    }

                    if ( anyItem != null )
                    {
                        ISerializable iSerializeThis = anyItem as ISerializable;
                        if ( iSerializeThis != null )
                        {
                            // A false result is turned into an exception, so the catch below logs
                            // it and the method returns false.
                            if ( iSerializeThis.Deserialize( reader, version ) )
                                CacheItems.Add( anyItem );
                            else
                                throw ( new Exception() );
                        }
                    }
                }

                //watch items
                for ( x = 0; x < watchItemCount; x++ )
                {
                    WeaWatchItem watch = new WeaWatchItem();
                    if ( watch != null )
                    {
                        ISerializable iSerializeThis = watch;
                        if ( iSerializeThis != null )
                        {
                            if ( iSerializeThis.Deserialize( reader, version ) )
                                WatchItems.Add( watch );
                            else
                                throw ( new Exception() );
                        }
                    }
                }

                //detail forecast items
                for ( x = 0; x < detailItemCount; x++ )
                {
                    WeaForecastItem detail = new WeaForecastItem();
                    if ( detail != null )
                    {
                        ISerializable iSerializeThis = detail;
                        if ( iSerializeThis != null )
                        {
                            if ( iSerializeThis.Deserialize( reader, version ) )
                                DetailItems.Add( detail );
                            else
                                throw ( new Exception() );
                        }
                    }
                }
            }
            catch
            {
                // Items read before the failure stay in their lists.
                Logger.global.warning( "LocationItem.Deserialize exception" );
                bRet = false;
            }

            return bRet;
        }
        #endregion
        #endregion

        #region IListEnumerable members

        /// <summary>
        /// returns a marine, alert, detail...enumerator
        /// </summary>
        /// <param name="cachetype">which kind of items to enumerate</param>
        /// <returns></returns>
        public IEnumerator GetEnumerator( CacheTypeEnum cachetype )
        {
            // Only the four single-list values produce an enumerator. Uninitialized, AllItemCaches
            // or a combination returns null, so callers must pass one list.
            ItemsEnumerator retVal = null;
            switch ( cachetype )
            {
                case CacheTypeEnum.CurrentLocCache:
                    retVal = new ItemsEnumerator( CurLocItems );
                    break;
                case CacheTypeEnum.ForecastItemsCache:
                    retVal = new ItemsEnumerator( CacheItems );
                    break;
                case CacheTypeEnum.WatchItemsCache:
                    retVal = new ItemsEnumerator( WatchItems );
                    break;
                case CacheTypeEnum.DetailItemsCache:
                    retVal = new ItemsEnumerator( DetailItems );
                    break;
            }

            if ( retVal != null )
                return retVal;

            return null;
        }

        #endregion
    }
}
