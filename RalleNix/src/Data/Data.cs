/*
 * Holds two kinds of app-wide state: a static cache of sport games keyed by sport, date and team
 * IDs, and the user's settings, kept as statics behind a lazily created ExpressSettings instance.
 * Settings come from the registry (LoadNativeSettings and the constructor's on-demand flag) and
 * from a binary preferences file through LoadFromCache and SaveToCache, so Serialize and
 * Deserialize must keep the same field order. Deserialize reads later field groups in separate try
 * blocks so shorter streams still load, and it branches to DeserializeOndemand when the registry
 * flag is set; Serialize then clears that flag. Plugins are loaded from components.xml on first
 * lookup and feed GetPreferences.
 */
using System;
using System.Data;
using System.IO;
using System.Collections;
using System.Xml;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using Microsoft.Win32;

using RalleNix;
using RalleNix.Miscellaneous;
using RalleNix.Interfaces;
using RalleNix.util.logging;

namespace RalleNix.Data
{
	// static cache of games
	public class GameCache
	{
    // return just the date part of the key
    static string GetDateFromKey(string Key)
    {
      // Splits the key built by GetHashKey on every underscore and takes the second piece, which
      // is the date; for key "S_d_7_12" it returns "d". A date that contains an underscore comes
      // back cut at that underscore, and a key with no underscore throws IndexOutOfRangeException.
      Regex rxp = new Regex("_");
      String[] strArr = rxp.Split(Key);
      return strArr[1];
    }
    // internal key generator
    static string GetHashKey(SportsConstants.Sport sport, string Date, string AwayTeamId, string HomeTeamId)
    {
      // Joins the four parts with underscores: sport value S, date d, away 7 and home 12 give
      // "S_d_7_12". Away comes before home, so swapping the teams gives a different key.
      return String.Format("{0}_{1}_{2}_{3}", sport.ToString(), Date, AwayTeamId, HomeTeamId);
    }

		/// <summary>
		/// All access is static, so every caller shares this table; it maps the string key to a
		/// Game and holds at most one game per key.
		/// </summary>
		static Hashtable _Hashtable = new Hashtable();
    public static Game GetGame(SportsConstants.Sport sport, string Date, string AwayTeamId, string HomeTeamId)
    {
      // Returns null when nothing is cached under the key, so callers can test the result instead
      // of calling IsGameCached first.
      string Key = GetHashKey(sport, Date, AwayTeamId, HomeTeamId);
      if (_Hashtable.ContainsKey(Key))
        return (Game)_Hashtable[Key];
      return null;
    }
    public static bool IsGameCached(SportsConstants.Sport sport, string Date, string AwayTeamId, string HomeTeamId)
    {
      string Key = GetHashKey(sport, Date, AwayTeamId, HomeTeamId);
      return _Hashtable.ContainsKey(Key);
    }
    public static void CacheGame(SportsConstants.Sport sport, Game g, string Date)
    {
      // The key is built from the game's own team IDs, so g, AwayTeam and HomeTeam must all be
      // non-null. An existing entry is removed first because Hashtable.Add throws on a duplicate
      // key.
      string Key = GetHashKey(sport, Date, g.AwayTeam.TeamID, g.HomeTeam.TeamID);
      if (_Hashtable.ContainsKey(Key))
      _Hashtable.Remove(Key);
      // Marks the sport's name as dirty in SportsCache.Instance on every store, even when the
      // replaced game is the same object.
      SportsCache.Instance.SetDirty(sport.ToString());
      _Hashtable.Add(Key, g);
    }
		public bool Serialize(BinaryWriter writer, string category)
		{
			// Writes only a count of zero and no game records, so Deserialize reads no games from
			// such data.
			int numGames = 0;
			writer.Write(numGames);
			return true;
		}
		public bool Deserialize(BinaryReader reader, string version)
		{
			// Each record is a sport tag, a date string and the game's own data. The tag picks the
			// Game subtype, and an unknown tag throws ApplicationException, which stops the read.
			int numGames = reader.ReadInt32();
			for (int ii = 0; ii < numGames; ++ii)
			{
				string thesport = reader.ReadString();
				SportsConstants.Sport s;
				if (thesport == "NBA")
					s = SportsConstants.Sport.NBA;
				else if (thesport == "MLB")
					s = SportsConstants.Sport.MLB;
				else if (thesport == "NFL")
					s = SportsConstants.Sport.NFL;
				else if (thesport == "NHL")
					s = SportsConstants.Sport.NHL;
        else if (thesport=="NCAAB")
          s = SportsConstants.Sport.NCAAB;
        else if (thesport=="NCAAW")
          s = SportsConstants.Sport.NCAAW;
        else if (thesport=="NCAAF")
          s = SportsConstants.Sport.NCAAF;
        else
					throw new ApplicationException("Unknown sport type: " + thesport + " in GameCache.Deserialize");
				string thedate = reader.ReadString();
				// The game reads its own fields, which moves the reader past this record before
				// the next one is read.
				Game g = Game.CreateGameFromType(s);
				g.Deserialize(reader, version);
			}
			return true;
		}
	}

	/// <summary>
	/// Nearly all settings live in static fields, so every instance sees the same values. The
	/// instance itself carries only the plugin list, the GPS status and the plugins-loaded flag,
	/// and Instance hands out one shared object.
	/// </summary>
	public class ExpressSettings : ISerializable
	{
		/// <summary>
		/// Serialize stores this as its int value, so the numbers must not change.
		/// </summary>
		public enum ContentShareType
		{
			Prompt = 0,
			SMS = 1,
			Email = 2
		}

		/// <summary>
		/// Serialize stores this as its int value. The numbers are not in interval order, and
		/// GetPreferences emits an every line only for the 4, 6, 12 and 24 hour types.
		/// </summary>
		public enum AutoUpdateTypes
		{
			None = 0,
			Every4Hours = 1,
			Every6Hours = 2,
			Every12Hours = 3,
			Every24Hours = 4,
			Custom = 5,
			Every10Minutes = 6,
			Every30Minutes = 7
		}

		/// <summary>
		/// Written as its int value in declaration order (On 0, Off 1, AutoDetect 2), so reordering
		/// the members changes what saved files mean.
		/// </summary>
		public enum GPS_Status
		{
			On,
			Off,
			AutoDetect
		}

		/// <summary>
		/// Key under HKEY_LOCAL_MACHINE read by the constructor and by LoadNativeSettings. For each
		/// value below, the Express name is read first and the OnDemand name is the fallback.
		/// </summary>
		public const string REG_LOCATION_PREFS = @"Software\Dranerel\Express\Preferences";
		public const string REG_WIRELESSEXPRESS = @"Software\Dranerel\Express";
		public const string REG_LOCATION_EXPRESS_NEWINSTALL = @"ExpressNewInstall";
		public const string REG_LOCATION_EXPRESS_BOOTPHONE = @"ExpressPhone";
		public const string REG_LOCATION_EXPRESS_BOOTCARRIER = @"ExpressCarrier";
		public const string REG_LOCATION_EXPRESS_BOOTUSER = @"ExpressUser";
		public const string REG_LOCATION_EXPRESS_BOOTZIP = @"ExpressDefaultZip";
		public const string REG_LOCATION_EXPRESS_BOOTAUTOUPDATE = @"ExpressEnableAutoUpdate";
		public const string REG_LOCATION_ONDEMAND_NEWINSTALL = @"OnDemandNewInstall";
		public const string REG_LOCATION_ONDEMAND_BOOTPHONE = @"OnDemandPhone";
		public const string REG_LOCATION_ONDEMAND_BOOTCARRIER = @"OnDemandCarrier";
		public const string REG_LOCATION_ONDEMAND_BOOTUSER = @"OnDemandUser";
		public const string REG_LOCATION_ONDEMAND_BOOTZIP = @"OnDemandDefaultZip";
		public const string REG_LOCATION_ONDEMAND_BOOTAUTOUPDATE = @"OnDemandEnableAutoUpdate";
		public const string REG_SPLASHIMAGE = @"SplashImage";

		public List<RegisteredPlugin> Plugins = new List<RegisteredPlugin>();
		public GPS_Status GpsStatus = GPS_Status.AutoDetect;


		/// <summary>
		/// Number of custom update slots; GetPreferences uses one weekday letter per slot.
		/// </summary>
		public const int MAX_UPDATETIMES = 7;
		/// <summary>
		/// Version string passed to the last Deserialize that did not take the on-demand branch. It
		/// stays empty until then, and IsNewerVersion treats empty as newer.
		/// </summary>
		public static string FileVersion = string.Empty;
		public static string EMail = string.Empty;
		public static string LegacyEMail = string.Empty;
		public static string Phone = string.Empty;
    /// <summary>
    /// Device ID recorded in the cache and compared with the live ID by CheckForNewMdnOrDeviceUid.
    /// Empty means unknown and never counts as a change.
    /// </summary>
    private static string CachedDeviceId = string.Empty;
		public static bool AccountAuthorized = true;
		public static bool NewInstall = false;
		public static string ZIP = string.Empty;
		protected static string _Country = "United States";
		protected static string _CountryCode = string.Empty;
		public static string DefaultUnits = "EN";
    public static bool AllowAlphaNumericPostalCodes = false;
    public static string CarrierID = string.Empty;
    // not to be saved to file - used by language picker
    static string _DefaultLocale     = String.Empty;
    static bool   _LangOverride      = false;
    static string _Language          = String.Empty;
    // used to specify alternate push order based on language
    public static string ChannelOrder = "NEWS,SPORTS,WEATHER,STOCKS,SHOWBIZ,INFO,TRAVEL,MAPS,CNOW";

    /// <summary>
    /// Set by LoadPlugins. While it is false, GetPlugin, GetPluginCount and GetPluginFromDesc load
    /// the plugins on first use.
    /// </summary>
    protected bool PluginsLoaded;
		public static string DefaultEMail = string.Empty;
		public static AutoUpdateTypes AutoUpdateType = AutoUpdateTypes.Every4Hours;
		public static TimeSpan BeginTime = new TimeSpan(5, 0, 0);
		/// <summary>
		/// The slots start null, and every run of the constructor fills them with fresh
		/// AutoUpdateCustom objects.
		/// </summary>
		public static AutoUpdateCustom[] CustomAutoUpdates = new AutoUpdateCustom[MAX_UPDATETIMES];
		public static bool ShowToolbar = true;
		public static bool ShowBannerAds = true;
		public static bool ShowNewsAds = true;
		public static bool ShowSportsAds = true;
		public static bool ShowWeatherAds = true;
		public static bool ShowMoneyAds = true;
		public static bool ShowEntertainAds = true;
		public static bool ShowSearchAds = true;
		public static bool ShowTravelAds = true;
		public static bool ShowAssistAds = true;
		public static bool ShowMapAds = true;
		public static bool ShowTopNewsTicker = true;
		public static DateTime MonthlyLastUpdated = DateTime.MinValue;
		public static DateTime DailyLastUpdated = DateTime.MinValue;
		public static bool UpgradeOptional = false;
		public static bool UpgradeRequired = false;
		public static bool UpgradeCritical = false;
		public static string UpgradeURL = string.Empty;
		public static string UpgradeMessage = string.Empty;
		public static DateTime UpgradeLastChecked = DateTime.MinValue;
		public static string TermsVersion = string.Empty;
		public static bool LoadOndemand = false;
		public static ContentShareType ShareType = ContentShareType.SMS;
		public static string ShareName = string.Empty;

    public static bool IsNewerVersion()
    {
      if (FileVersion == String.Empty) {
        return true;  // must be from an older release
      }
      // Compares the versions as floats: a saved "3.5" against a current "4.0" gives 3.5 < 4.0 and
      // so true, while an equal or higher saved version returns false.
      float fLastVersion = RalleNix.Miscellaneous.Utility.ParseFloat(FileVersion);
      float fCurVersion = RalleNix.Miscellaneous.Utility.ParseFloat(Constants.CurrentVersion);
      if (fLastVersion < fCurVersion) {
        return true;
      }
      return false;
    }

    public static bool IsWiFiAccount {
      get {
        // An account without a phone is treated as a WiFi account.
        return !Configuration.HasPhone;
      }
    }

    public static bool CheckForNewMdnOrDeviceUid() {
      // Returns true when the saved phone number differs from the device's non-empty number on a
      // non-GSM device, or when a known cached device ID differs from the current one.
      // LoadOndemand overrides both and forces false.
      bool bRet = false;
      if (Phone != String.Empty && Configuration.HasPhone) {
        if (Configuration.PhoneNumber != String.Empty) {
          bRet = Phone != Configuration.PhoneNumber;
        }
        // dont reload web data if we switch back to a GSM network
        if (bRet && RalleNix.Miscellaneous.Utility.DeviceModeIsGSM()) {
          bRet = false;
        }
      }
      string sCurDeviceId = Miscellaneous.Configuration.GetDeviceID();
      // An empty cached ID means no ID was ever recorded, so it is not counted as a change.
      if (CachedDeviceId != String.Empty && CachedDeviceId != sCurDeviceId) {
        bRet = true;
      }
      if (LoadOndemand) {
        // if we loaded from on-demand settings, the old settings should 
        // still be valid, no need to automatically build it again.
        bRet = false;
      }
      return bRet;
    }

    public static void DoOnce() {
    }

    public static void LoadDeviceUid() {
      // Overwrites any ID read from the cache with the current device ID.
      CachedDeviceId = Miscellaneous.Configuration.GetDeviceID();
    }
    public static bool LangOverride {
      get {
        return _LangOverride;
      }
    }

    public static string Language {
      // language code is two-character ISO 639-1 code for a language
      get {
        return _Language;
      }
      set {
        // A null value throws here before anything changes. The code is lowercased, so "EN" is
        // stored as "en".
        _Language = value.ToLower();
        if (_Language.Equals(String.Empty)) {
          _Language = _DefaultLocale;
          _LangOverride = false;    // If user sets display as device, clear override message
        } else {
          _LangOverride = true;
        }
        // Runs after either branch and refreshes the country name from the stored code.
        LocalizeSettings();
      }
    }

    // set other settings based on value put in language code
    static protected void LocalizeSettings() {
      // Looks up the country by the stored two-letter code and copies its name into _Country. The
      // language value is not consulted, and an unknown or empty code leaves _Country as it was.
      RalleNix.Miscellaneous.CountryCode c = RalleNix.Miscellaneous.Utility.FindCountry(_CountryCode);
      if (c != null) {
        _Country = c.Country;
      }
    }

    public static string Country {
      get {
        return _Country;
      }
      set {
        // The name is stored even if the lookup fails; in that case _CountryCode keeps its
        // previous value.
        _Country = value;
        // look-up 2-character country code
        RalleNix.Miscellaneous.CountryCode c = RalleNix.Miscellaneous.Utility.FindCountry(_Country);
        if (c != null) {
          _CountryCode = c.Abbreviation;
        }
      }
    }

    public static string CountryCode {
      get {
        // Fills the code lazily from the country name. With the default "United States", the first
        // read returns whatever abbreviation the lookup holds for that name, or empty if it finds
        // none.
        if (_CountryCode.Equals(String.Empty)) {
          // if not set, try using country name to get country code
          RalleNix.Miscellaneous.CountryCode c = RalleNix.Miscellaneous.Utility.FindCountry(_Country);
          if (c != null) {
            _CountryCode = c.Abbreviation;
          }
        }
        return _CountryCode;
      }
    }

		/// <summary>
		/// Besides returning the ID, this overwrites the static CarrierID. Names are matched
		/// exactly and case-sensitively, and any other name, including empty, yields "9".
		/// </summary>
		public static string ConvertCarrierToID(string carrier)
		{
      switch(carrier)
      {
        case("Alltel"):
          CarrierID = "alltel";
          break;
        case("AT&T Wireless"):
          // Some carriers map to numeric IDs and others to lowercase name-style IDs; CarrierDesc
          // and IsValidCarrier accept both styles for most carriers.
          CarrierID = "5";
          break;
        case("AT&T (Cingular)"):
          CarrierID = "4";
          break;
        case("Bell Mobility"):
          CarrierID = "bell_mobility";
          break;
        case("Earthlink"):
          CarrierID = "earthlink";
          break;
        case("Nextel"):
          CarrierID = "nextel";
          break;
        case("Rogers Wireless"):
          CarrierID = "rogers_wireless";
          break;
        case("Sprint"):
          CarrierID = "sprint";
          break;
        case("T-Mobile"):
          CarrierID = "t_mobile";
          break;
        case("Syrafen"):
          CarrierID = "syrafen";
          break;
        case("US Cellular"):
          CarrierID = "us_cellular";
          break;
        case("Verizon"):
          CarrierID = "verizon";
          break;
        case("Virgin Mobile"):
          CarrierID = "virgin_mobile";
          break;
        default:
          CarrierID = "9";  // define as "other"
          break;
      }
			return CarrierID;
		}

    public static string CarrierDesc
    { 
      get {
        string carrier = string.Empty;
        // create desc from ID
        switch (CarrierID)
        {
          case "alltel":
          case "11":
            carrier = "Alltel";
            break;
          case "5":
            carrier = "AT&T Wireless";
            break;
          case "4":
            carrier = "AT&T (Cingular)";
            break;
          case "bell_mobility":
            carrier = "Bell Mobility";
            break;
          case "earthlink":
          case "8":
            carrier = "Earthlink";
            break;
          case "nextel":
          case "7":
            carrier = "Nextel";
            break;
          case "rogers_wireless":
          case "12":
            carrier = "Rogers Wireless";
            break;
          case "sprint":   
          case "1":
            carrier = "Sprint";
            break;
          case "t_mobile":
          case "3":
            carrier = "T-Mobile";
            break;
          case "verizon":
          case "2":
            carrier = "Verizon";
            break;
          case "virgin_mobile":
          case "6":
            carrier = "Virgin Mobile";
            break;
          case "us_cellular":
          case "13":
            carrier = "US Cellular";
            break;
          case "syrafen":
          case "14":
            carrier = "Syrafen";
            break;
          default:
            carrier = "Other";
            break;
        }
        return carrier;
      }
    }

    public static bool IsValidCarrier(string ID)
    {
      // Accepts the same IDs that CarrierDesc names, so "9", the catch-all from
      // ConvertCarrierToID, returns false. One carrier is accepted only by its name-style ID, and
      // two only by the numeric IDs "5" and "4".
      switch(ID)
      {
        case "alltel":          case "11":
        case "5":
        case "4":
        case "bell_mobility":
        case "earthlink":       case "8":
        case "nextel":          case "7":
        case "rogers_wireless": case "12":
        case "sprint":          case "1":
        case "t_mobile":        case "3":
        case "verizon":         case "2":
        case "virgin_mobile":   case "6":
        case "us_cellular":     case "13":
        case "syrafen":           case "14":
          return true;
        default:
          return false;
      }
    }

    protected static ExpressSettings _Instance = null;
    /// <summary>
    /// Created on first access, which runs the constructor's registry read; ResetSettings replaces
    /// it with a new object.
    /// </summary>
    public static ExpressSettings Instance
    {
      get { 
        if (_Instance == null) {
          _Instance = new ExpressSettings();
        }
        return _Instance; 
      }
    }

    /// <summary>
    /// Builds the key:=value lines sent as preferences. It reads Instance.Plugins directly, so if
    /// no lookup has loaded the plugins yet, updatechannels is empty.
    /// </summary>
    public static List<string> GetPreferences()
    {
      List<string> prefs = new List<string>();

      prefs.Add("pref:=DRARODOR");

      string updatechannels = String.Empty;
      foreach (RegisteredPlugin p in Instance.Plugins) {
        if (p.Update)
            updatechannels += p.Alias +",";
      }
      prefs.Add(String.Format("updatechannels:={0}", updatechannels));
      prefs.Add(String.Format("country:={0}", Country));
      prefs.Add(String.Format("units:={0}", DefaultUnits));
      prefs.Add(String.Format("emailaddress:={0}", DefaultEMail));
      prefs.Add(String.Format("toolbar:={0}", ShowToolbar ? "on" : "off"));
      prefs.Add(String.Format("alphapostalcode:={0}", AllowAlphaNumericPostalCodes ? "on" : "off"));

      prefs.Add(String.Format("autoupdates:={0}", AutoUpdateType == AutoUpdateTypes.None ? "off" : "on"));
      switch (AutoUpdateType)
      {
        case AutoUpdateTypes.Every24Hours:
          // Hours and minutes are not zero-padded: a BeginTime of 5:00 with Every4Hours gives
          // "every:=5:0/4". Every10Minutes, Every30Minutes and None add no every line.
          prefs.Add(String.Format("every:={0}:{1}/24", BeginTime.Hours, BeginTime.Minutes));
          break;
        case AutoUpdateTypes.Every12Hours:
          prefs.Add(String.Format("every:={0}:{1}/12", BeginTime.Hours, BeginTime.Minutes));
          break;
        case AutoUpdateTypes.Every4Hours:
          prefs.Add(String.Format("every:={0}:{1}/4", BeginTime.Hours, BeginTime.Minutes));
          break;
        case AutoUpdateTypes.Every6Hours:
          prefs.Add(String.Format("every:={0}:{1}/6", BeginTime.Hours, BeginTime.Minutes));
          break;
        case AutoUpdateTypes.Custom:
          // Custom mode sends the slot count and then one custom line per slot, including slots
          // with no days selected.
          prefs.Add(String.Format("count:={0}", RalleNix.Data.ExpressSettings.MAX_UPDATETIMES));

          string[] days = new string[RalleNix.Data.ExpressSettings.MAX_UPDATETIMES] {
            "S", "M", "T", "W", "T", "F", "S"
					};
          string[] indexes = new string[RalleNix.Data.ExpressSettings.MAX_UPDATETIMES] {
            "-", "-", "-", "-", "-", "-", "-"
					};

          string ndx;
          foreach (AutoUpdateCustom c in RalleNix.Data.ExpressSettings.CustomAutoUpdates)
          {
            ndx = string.Empty;

            // Builds a seven-character mask with a day letter where the slot's day is on and a
            // dash where it is off. Days at indexes 1 and 3 give "-M-W---", so a 9:30 start yields
            // "custom:=9:30/-M-W---".
            for (int ii = 0; ii < RalleNix.Data.ExpressSettings.MAX_UPDATETIMES; ++ii)
              if (c.DayOfWeek[ii])
                ndx += days[ii];
              else
                ndx += indexes[ii];

            prefs.Add(String.Format("custom:={0}:{1}/{2}", c.StartTime.Hours, c.StartTime.Minutes, ndx));
          }
          break;
      }

      return prefs;
    }

    /// <summary>
    /// Replaces all seven shared CustomAutoUpdates slots, so creating an instance, including
    /// through ResetSettings, discards any custom schedule loaded earlier.
    /// </summary>
    public ExpressSettings() {
      for (int ii = 0; ii < MAX_UPDATETIMES; ++ii)
        CustomAutoUpdates[ii] = new RalleNix.Data.AutoUpdateCustom();

			RegistryKey rkLocalMachine = Registry.LocalMachine;
			RegistryKey rkLocationPrefs = rkLocalMachine.OpenSubKey(REG_LOCATION_PREFS);
			if (rkLocationPrefs != null)
			{
				try
				{
					// A missing OndemandData value yields 0 and so false. A value of another type
					// fails the int cast, and the catch also leaves false.
					LoadOndemand = ((int)rkLocationPrefs.GetValue("OndemandData", 0) == 0) ? false : true;
					Logger.@global.log(Level.CONFIG, "OndemandData={0}", new object[] { LoadOndemand });
				}
				catch
				{
					LoadOndemand = false;
				}
			}
    }

    protected void LoadPlugins()
    {
      // Adds one RegisteredPlugin per Component element at any depth, in document order. The list
      // is not cleared first, so callers rely on the PluginsLoaded check to run this once. If the
      // file fails to load, the exception propagates and the flag stays false, so the next lookup
      // tries again.
      Logger.@global.info("ExpressSettings.LoadPlugins()");

			XmlDocument doc = new XmlDocument();
      string file = RalleNix.Miscellaneous.Utility.MakeLocalFilename("components.xml");
			doc.Load(file);

			XmlElement doc_elem = doc.DocumentElement;
			XmlNodeList ys = doc_elem.GetElementsByTagName(@"Component");
			for (int ii = 0; ii < ys.Count; ++ii)
			{
				XmlNode node = ys[ii];
				Plugins.Add(new RegisteredPlugin(node));
			}
      PluginsLoaded = true;
    }

    public static void ResetSettings() {
      // Static settings are not reset here; only the instance state, the custom update slots and
      // the LoadOndemand flag read by the constructor are rebuilt.
      _Instance = new ExpressSettings();
    }

    public int GetPluginCount()
    {
      if (!PluginsLoaded)
        LoadPlugins();
      return Plugins.Count;
    }
    public RegisteredPlugin GetPlugin(int ndx)
    {
      if (!PluginsLoaded)
        LoadPlugins();
      // Out-of-range indexes, including negative ones, return null instead of throwing.
      if (ndx >= 0 && ndx < Plugins.Count)
        return Plugins[ndx];
      return null;
    }
    public RegisteredPlugin GetPlugin(string alias)
    {
      // Uppercases the alias and maps older names onto current ones, so "movies" and "TVGUIDE"
      // both find the SHOWBIZ plugin. A null alias throws.
      alias = alias.ToUpper();
      switch (alias)
      {
        case "NOAD":
          alias = "DICTIONARY";	//ndx was being used to acquire no ad plugins but it changed.
          break;
        case "MONEY":
          alias = "STOCKS";
          break;
        case "HWOOD":
        case "MOVIES":
        case "ENTERTAIN":
        case "TVGUIDE":
          alias = "SHOWBIZ";
          break;
        case "411":
          alias = "INFO";
          break;
        case "FLIGHT":
          alias = "TRAVEL";
          break;
        case "ASSIST":
          alias = "CNOW";
          break;
      }

      // get the list of plug-ins if we havent done so already
      if (!PluginsLoaded)
        LoadPlugins();

      // iterate overall the plug-ins, looking for which one has the desired alias
      for (int ii = 0; ii < Plugins.Count; ++ii)
      {
        // Compares case-sensitively against the uppercased alias, so a stored alias that contains
        // lowercase letters cannot match. The first match wins.
        RegisteredPlugin p = Plugins[ii];

        // bang, were done
        if (p.Alias.Equals(alias))
          return p;
      }

      // not found!
      return null;
    }
    /// <summary>
    /// Matches the plugin's short description exactly and case-sensitively, and returns the first
    /// match or null.
    /// </summary>
    public RegisteredPlugin GetPluginFromDesc(string desc)
    {
      // get the list of plug-ins if we havent done so already
      if (!PluginsLoaded)
        LoadPlugins();

      // iterate overall the plug-ins, looking for which one has the desired description
      for (int ii = 0; ii < Plugins.Count; ++ii)
      {
        RegisteredPlugin p = Plugins[ii];

        // bang, were done
        if (p.Shortdesc.Equals(desc))
          return p;
      }

      // not found!
      return null;


    }

    public static bool LoadNativeSettings()
    {
			// Reads first-boot values from the registry and copies them into the static settings.
			// It returns false at once if the preferences key is missing, after the device phone
			// number has already been copied. Otherwise it returns true for a new install, for a
			// known ZIP, or for a WiFi account that has a legacy e-mail.
			Logger.@global.entering("ExpressSettings", "LoadNativeSettings");
      
			// fill in the settings used by ExpressSettings from the native API
			Phone = Configuration.PhoneNumber;
			string carrier = string.Empty;
			string phone = string.Empty;
			string zip = string.Empty;
			int newinstall = 0;

			int pushHours = 0;

			RegistryKey rkLocalMachine = Registry.LocalMachine;
			RegistryKey rkLocationPrefs = rkLocalMachine.OpenSubKey(REG_LOCATION_PREFS);
			if (rkLocationPrefs == null) {
				return false;
			}

			try
			{
				// A value of 0 under the Express name falls back to the OnDemand name. Each
				// registry group sits in its own try, so a value of the wrong type skips only that
				// group and leaves its locals at their defaults.
				newinstall = (int)rkLocationPrefs.GetValue(REG_LOCATION_EXPRESS_NEWINSTALL, 0);
				if (newinstall == 0)
				{
					newinstall = (int)rkLocationPrefs.GetValue(REG_LOCATION_ONDEMAND_NEWINSTALL, 0);
				}
				Logger.@global.log(Level.CONFIG, "bootNewInstall={0}", new object[] { newinstall });

				if (newinstall == 0)
				{
					NewInstall = false;
				}
				else
				{
					NewInstall = true;
				}
			}
			catch
			{
			}

			// Carrier, user, ZIP and update values are read only on a new install. Otherwise the
			// locals stay empty or zero, and the assignments below change nothing.
			if (NewInstall == true)
			{
				try
				{
					carrier = (string)rkLocationPrefs.GetValue(REG_LOCATION_EXPRESS_BOOTCARRIER, string.Empty);
					if (carrier.Equals(string.Empty))
					{
						carrier = (string)rkLocationPrefs.GetValue(REG_LOCATION_ONDEMAND_BOOTCARRIER, string.Empty);
					}
					Logger.@global.log(Level.CONFIG, "bootCarrier={0}", new object[] { carrier });
					// Sets CarrierID as a side effect; a carrier that is empty under both names
					// becomes "9".
					ConvertCarrierToID(carrier);
				}
				catch
				{
				}

				try
				{
					phone = (string)rkLocationPrefs.GetValue(REG_LOCATION_EXPRESS_BOOTUSER, string.Empty);
					if (phone.Equals(string.Empty))
					{
						phone = (string)rkLocationPrefs.GetValue(REG_LOCATION_ONDEMAND_BOOTUSER, string.Empty);
					}
					Logger.@global.log(Level.CONFIG, "bootUser={0}", new object[] { phone });
				}
				catch
				{
				}

				try
				{
					zip = (string)rkLocationPrefs.GetValue(REG_LOCATION_EXPRESS_BOOTZIP, string.Empty);
					if (zip.Equals(string.Empty))
					{
						zip = (string)rkLocationPrefs.GetValue(REG_LOCATION_ONDEMAND_BOOTZIP, string.Empty);
					}
					// default ZIP if not otherwise set
					if (zip.Equals(string.Empty))
					{
						// A third, unprefixed DefaultZip value is tried last.
						zip = (string)rkLocationPrefs.GetValue("DefaultZip", string.Empty);
					}
					Logger.@global.log(Level.CONFIG, "bootZip={0}", new object[] { zip });
				}
				catch
				{
				}

				try
				{
					pushHours = (int)rkLocationPrefs.GetValue(REG_LOCATION_EXPRESS_BOOTAUTOUPDATE, 0);
					if (pushHours == 0)
					{
						pushHours = (int)rkLocationPrefs.GetValue(REG_LOCATION_ONDEMAND_BOOTAUTOUPDATE, 0);
					}
					Logger.@global.log(Level.CONFIG, "bootAutoUpdate={0}", new object[] { pushHours });
				}
				catch
				{
				}
			}

			if (zip.Length > 0)
			{
				ZIP = zip;
			}

			if (phone.Length > 0)
			{
				// The boot user value is stored as the legacy e-mail; below, a WiFi account adopts
				// it as EMail when EMail is empty.
				LegacyEMail = phone;
			}

			// Only a value of 1 is recognised, and it selects the four-hour schedule; any other
			// value leaves AutoUpdateType unchanged.
			if (pushHours == 1)
			{
				AutoUpdateType = AutoUpdateTypes.Every4Hours;
			}

			bool bRet = false;
			if (IsWiFiAccount)
			{
				// add email address and DN for wifi users
				if (LegacyEMail != string.Empty) {
					bRet = true;
				}
				if (EMail == String.Empty)
				{
					EMail = LegacyEMail;
				}
			}
			// ZIP may also hold a value set before this call, and that value also makes the result
			// true.
			if (NewInstall || ZIP != String.Empty) {
				bRet = true;
			}
			Logger.@global.exiting("ExpressSettings", "LoadNativeSettings", bRet);
			return bRet;
		}


    public static bool LoadFromCache()
    {
      // Loads the express preferences file into the shared instance, then fills language and
      // carrier defaults that the file did not supply. The loader's result is returned unchanged
      // by these defaults.
      Logger.@global.info("ExpressSettings.LoadFromCache()");

	    CacheFileTool cacheFileTool = new CacheFileTool(CacheFileTool.CalcPreferencesFileName("express"));
      bool ret = cacheFileTool.Load(Instance);

      // get language info
      _DefaultLocale = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
      if (Language.Equals(String.Empty))
      {
        // Sets the field directly instead of going through Language, so _LangOverride keeps its
        // loaded value.
        _Language = _DefaultLocale;
        LocalizeSettings();
      }
      // if we don't have a set carrier ID, default based on the device
      if (CarrierID.Equals(String.Empty)) {
        string sCarrierID = Configuration.GetProperty("carrier");
        // Takes the device's carrier property only if it is one of the IDs that IsValidCarrier
        // accepts.
        if (sCarrierID != String.Empty && IsValidCarrier(sCarrierID)) {
          CarrierID = sCarrierID;
        }
      }
      Logger.@global.log(Level.INFO, "TwoLetterISOLanguageName={0}, Language={1}", new object[] { _DefaultLocale, _Language });

      return ret;
    }

    public static bool SaveToCache()
    {
      Logger.@global.info("ExpressSettings.SaveToCache()");

      // Uses the same file name that LoadFromCache reads.
      CacheFileTool cacheFileTool = new CacheFileTool(CacheFileTool.CalcPreferencesFileName("express"));
      return cacheFileTool.Save(Instance);
    }

    public bool DeserializeOndemand(BinaryReader reader)
    {
      // Reads the on-demand layout: the same opening fields as Serialize, with the plugin entries
      // read and dropped, then the device ID followed directly by the carrier. Any read failure
      // returns false, and the fields read before the failure stay applied.
      try
      {
        Phone = reader.ReadString(); //Phone
        EMail = reader.ReadString(); //EMail
        ZIP = reader.ReadString();	//ZIP
        // Goes through the Country setter, so the country code is looked up as well; Deserialize
        // instead sets _Country directly.
        Country = reader.ReadString();	//Country
        DefaultUnits = reader.ReadString();	//DefaultUnits
        int updateCount = reader.ReadInt32();
        for (int ii = 0; ii < updateCount; ii++)
        {
          string alias = reader.ReadString();
          bool update = reader.ReadBoolean();
          int updateFrequency = reader.ReadInt32();
        }
        DefaultEMail = reader.ReadString();	// DefaultEMail - dup
        AutoUpdateType = (AutoUpdateTypes)reader.ReadInt32();	//AutoUpdateType
        BeginTime = TimeSpan.Parse(reader.ReadString());
        int customUpdateCount = reader.ReadInt32();
        // A stored count above MAX_UPDATETIMES indexes past the array, lands in the catch and
        // returns false.
        for (int ii = 0; ii < customUpdateCount; ++ii)
          CustomAutoUpdates[ii].Deserialize(reader, string.Empty);
        ShowToolbar = reader.ReadBoolean();	// ShowToolbar
        DailyLastUpdated = new DateTime(reader.ReadInt64());	//DailyLastUpdated
        // The monthly timestamp is read only to move the stream forward; MonthlyLastUpdated keeps
        // its value.
        new DateTime(reader.ReadInt64());	//MonthlyLastUpdated
        UpgradeRequired = reader.ReadBoolean();	//UpgradeRequired
        UpgradeURL = reader.ReadString();	//UpgradeURL
        CachedDeviceId = reader.ReadString();
        CarrierID = reader.ReadString();
      }
      catch
      {
        return false;
      }

      // Replaces the device ID just read with the current device's ID.
      LoadDeviceUid();

      // dont let empty string replace a full phone number!
      if (Phone.Equals(String.Empty)) {
        Phone = Configuration.PhoneNumber;
      }

      return true;
    }

    public bool Serialize(BinaryWriter writer)
    {
			// The field order here defines the file layout that Deserialize reads back. New fields
			// go at the end, because Deserialize reads trailing groups in separate try blocks and
			// treats a short stream as older data.
			writer.Write(Phone);
			writer.Write(EMail);
			writer.Write(ZIP);
			writer.Write(Country);
			writer.Write(DefaultUnits);
			writer.Write(Plugins.Count);
			foreach (RegisteredPlugin plugin in Plugins)
			{
				writer.Write(plugin.Alias);
				writer.Write(plugin.Update);
				// Writing a zero keeps each plugin record as alias, flag and int, which both
				// readers consume.
				writer.Write(0);	// updatefrequency not used
			}
			writer.Write(DefaultEMail);
			writer.Write((int)AutoUpdateType);
			writer.Write(BeginTime.ToString());
      // Writes all MAX_UPDATETIMES slots, and each slot serializes itself.
      writer.Write(CustomAutoUpdates.Length);
      foreach (RalleNix.Data.AutoUpdateCustom c in CustomAutoUpdates)
        c.Serialize(writer);

      writer.Write(ShowToolbar);
      writer.Write(DailyLastUpdated.Ticks);
      writer.Write(MonthlyLastUpdated.Ticks);
      writer.Write(UpgradeRequired);
      writer.Write(UpgradeURL);
      writer.Write(CachedDeviceId);
      writer.Write(UpgradeOptional);
      writer.Write(UpgradeCritical);
      writer.Write(CarrierID);
      writer.Write(UpgradeLastChecked.Ticks);
      writer.Write(UpgradeMessage);
      writer.Write(AllowAlphaNumericPostalCodes);
			writer.Write(TermsVersion);
			writer.Write((int)GpsStatus);
      writer.Write(ChannelOrder);
      writer.Write(_Language);
      writer.Write((int)ShareType);
      writer.Write(ShareName);
      writer.Write(_LangOverride);

      // After data is saved in this layout, the registry OndemandData flag is set to 0, so the
      // next constructor leaves LoadOndemand false and Deserialize takes the normal path. Registry
      // errors are ignored.
      if (LoadOndemand)
      {
          RegistryKey rkLocalMachine = Registry.LocalMachine;
          RegistryKey rkLocationPrefs = rkLocalMachine.OpenSubKey(RalleNix.Data.ExpressSettings.REG_LOCATION_PREFS, true);
          if (rkLocationPrefs != null)
          {
              try
              {
                  rkLocationPrefs.SetValue("OndemandData", (int)0);
              }
              catch
              {
              }

          }

      }



      return true;
    }


	public bool Deserialize(BinaryReader reader, string version)
    {
			// need to do version-specific deserialize
			if (LoadOndemand) {
        return DeserializeOndemand(reader);
			}

      // Records the file version and parses it as a float for version checks. The first group is
      // required, and a failure there makes the result false. Each later group is optional, so a
      // file that ends early leaves the remaining fields at their current or default values;
      // fields read before a failure in a group stay applied.
      FileVersion = version;
      float fVersion = RalleNix.Miscellaneous.Utility.ParseFloat(version);
      bool bRet = true;

      try {
        Phone = reader.ReadString();
        EMail = reader.ReadString();
        ZIP = reader.ReadString();
        _Country = reader.ReadString();
        DefaultUnits = reader.ReadString();

        int ii = 0;
        int count = reader.ReadInt32();
        for (ii = 0; ii < count; ++ii) {
          string alias = reader.ReadString();
          bool update = reader.ReadBoolean();
          int updateFrequency = reader.ReadInt32();
          // Looking up the plugin loads components.xml if needed; aliases with no matching plugin
          // are skipped.
          RegisteredPlugin plugin = GetPlugin(alias);
          if (plugin != null) {
            plugin.Update = update;
          }
        }
        DefaultEMail = reader.ReadString();
        AutoUpdateType = (AutoUpdateTypes)reader.ReadInt32();
        BeginTime = TimeSpan.Parse(reader.ReadString());
        count = reader.ReadInt32();
        for (ii = 0; ii < count; ++ii)
          CustomAutoUpdates[ii].Deserialize(reader, version);
        ShowToolbar = reader.ReadBoolean();
        DailyLastUpdated = new DateTime(reader.ReadInt64());
        MonthlyLastUpdated = new DateTime(reader.ReadInt64());
        // Files older than 4.0 get their monthly timestamp cleared, so later code sees it as never
        // updated.
        if (fVersion < 4.0f)  // force refresh in wifi builds
          MonthlyLastUpdated = DateTime.MinValue;
        UpgradeRequired = reader.ReadBoolean();
        UpgradeURL = reader.ReadString();
      }
      catch {
        bRet = false;
      }
      try {
        CachedDeviceId = reader.ReadString();
      }
      catch {
        // A file without a device ID falls back to the current device's ID.
        LoadDeviceUid();
      }
      
      try {
        UpgradeOptional = reader.ReadBoolean();
        UpgradeCritical = reader.ReadBoolean();
        CarrierID = reader.ReadString();
        UpgradeLastChecked = new DateTime(reader.ReadInt64());
        UpgradeMessage = reader.ReadString();
        AllowAlphaNumericPostalCodes = reader.ReadBoolean();
      }
      catch {
      }

      // These are reset before reading, so a file that ends here yields empty terms and AutoDetect
      // instead of values left over from earlier.
      TermsVersion = string.Empty;
      GpsStatus = GPS_Status.AutoDetect;
      try
      {
        TermsVersion = reader.ReadString();
        GpsStatus = (GPS_Status)reader.ReadInt32();
      }
      catch { }
      
      try {
        // Skips the value that Serialize writes as ChannelOrder, so ChannelOrder keeps its current
        // value.
        reader.ReadString();
        // Set directly, bypassing the Language setter, so LocalizeSettings does not run and the
        // override flag comes from the next read.
        _Language = reader.ReadString();
        ShareType = (ContentShareType)reader.ReadInt32();
        ShareName = reader.ReadString();
        _LangOverride = reader.ReadBoolean();
      }
      catch {
      }
      return bRet;
    }
	}
}
