/*
 * Gathers the static helpers the rest of the program calls directly: native Windows Mobile
 * wrappers for the input panel, power, memory, scheduled launches and IME, lazily loaded code
 * lists, startup and account setup, auto-update scheduling, parsing and formatting, text wrapping
 * and drawing, and phone, SMS, mail and contact actions. The class has no instance fields, so all
 * shared state sits in static fields such as the cached code lists, the splash window handle, the
 * Outlook session and the resource assembly. InitializeApplication reads properties.dat and then
 * sets the Configuration device flags. IsPortrait, ResetSleepTimer, AllowDeviceSleep and
 * SetImeMode read those flags later, so InitializeApplication has to run first. InitializeExpress
 * loads or creates the account. CalcNextAutoUpdateTime picks the next update time, which
 * SetAutoUpdateNotifyHandler records in the registry and passes to RunAppAtTime.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Globalization;
using System.Text.RegularExpressions;

using RalleNix.Data;
using RalleNix.Forms;
using RalleNix.Interfaces;
using RalleNix.Server;
using RalleNix.Server.Supercall;
using RalleNix.util.logging;

using Microsoft.WindowsMobile.Forms;
using Microsoft.WindowsMobile.Status;
using Microsoft.WindowsMobile.PocketOutlook;
using Microsoft.WindowsMobile.Telephony;
using Microsoft.Win32;
using Microsoft.WindowsCE.Forms;
using Message = Microsoft.WindowsCE.Forms.Message;

namespace RalleNix.Miscellaneous
{
	public class Utility
	{
		#region === native members ===

		/// <summary>
		/// Action codes for SHSipInfo: the get code fills a SIPINFO from the input panel, and the
		/// set code writes one back.
		/// </summary>
		private const int SPI_SETSIPINFO     = 224;
        private const int SPI_GETSIPINFO     = 225;
        /// <summary>
        /// Bit in SIPINFO.fdwFlags that EnableWordCompletion sets to turn completion off and clears
        /// to turn it on.
        /// </summary>
        private const int SIPF_DISABLECOMPLETION   =   0x0008;   // input gets passed thru to app without waiting

        [DllImport("aygshell.dll", SetLastError = false)]
        public extern static int SHSipInfo(uint action, uint uiParam, SIPINFO si, uint fwIni);
      
		/// <summary>
		/// Reads the current input panel settings before changing one bit and writing them back, so
		/// every other flag keeps its value. If the get step is skipped, the set call would write a
		/// default SIPINFO and reset the other flags.
		/// </summary>
		public static void EnableWordCompletion(bool enable) 
        {
            SIPINFO pSip = new SIPINFO();
            SHSipInfo(SPI_GETSIPINFO, 0, pSip, 0);
            if (enable)
            {
                // Clearing the disable bit is what turns completion on.
                pSip.fdwFlags &= ~SIPF_DISABLECOMPLETION;
            }
            else
            {
                pSip.fdwFlags |= SIPF_DISABLECOMPLETION;
            }
            // Writes the whole structure back with the set action.
            SHSipInfo(SPI_SETSIPINFO, 0, pSip, 0);
        }

        /// <summary>
        /// Values passed to PowerPolicyNotify. Only PPN_UNATTENDEDMODE is used, by
        /// AllowDeviceSleep.
        /// </summary>
        private enum PowerPolicy
		{   
			PPN_REEVALUATESTATE = 1 
			, PPN_POWERCHANGE = 2 
			, PPN_UNATTENDEDMODE = 3 
		} 

        #region GlobalMemoryStatus
        /// <summary>
        /// Native memory query that GlobalMemoryStatus wraps. The CE library exports it under this
        /// entry point.
        /// </summary>
        [DllImport("coredll", EntryPoint = "GlobalMemoryStatus")]
        internal static extern void GlobalMemoryStatusCE(out MemoryStatus msce);
        #endregion

        /// <summary>
        /// Resets the idle countdown that would put the device to sleep. ResetSleepTimer calls it
        /// on Pocket PC only.
        /// </summary>
        [DllImport("coredll.dll")]
        private static extern void SystemIdleTimerReset();

        [DllImport("coredll.dll")]
        private static extern int PowerPolicyNotify(PowerPolicy PwrPolicy, uint data);

        /// <summary>
        /// Asks the shell to close other applications until the requested amount of memory is free.
        /// FreeProgramMemory treats a nonzero return as failure.
        /// </summary>
        [DllImport("aygshell.dll")]
        public static extern int SHCloseApps(int dwMemSought);

		/// <summary>
		/// Schedules an application to launch at a time given as a 16-byte SYSTEMTIME built by
		/// DateTimeToSystemTime. RunAppAtTime passes null for DateTime.MinValue, which clears any
		/// pending launch for that application.
		/// </summary>
		[DllImport("coredll.dll", SetLastError = true)]
		private extern static bool CeRunAppAtTime(
			string pwszAppName
			, byte[] lpTime
			);

		/// <summary>
		/// Index for GetSystemMetrics, kept both as a constant and as an enum value of 2.
		/// </summary>
		public const int SM_CXVSCROLL = 2;
		public enum SystemMetrics { SM_CXVSCROLL = 2 }
		[DllImport("coredll.dll")]
		public extern static int GetSystemMetrics(int nIndex);

		[DllImport("aygshell.dll")]
		public static extern uint SHOnPluginDataChange(ref System.Guid pClsid) ;

		/// <summary>
		/// Input modes handed to SHSetImeMode through SetImeMode.
		/// </summary>
		public enum SHIME_MODE 
		{
			NONE = 0,
			SPELL = 0x1,
			SPELL_CAPS = 0x2,
			SPELL_CAPS_LOCK = 0x3,
			AMBIGUOUS = 0x4,
			AMBIGUOUS_CAPS = 0x5,
			AMBIGUOUS_CAPS_LOCK = 0x6,
			NUMBERS = 0x7,
			CUSTOM = 0x8
		}
		[DllImport("aygshell.dll")]
		private extern static int SHGetImeMode(IntPtr hWnd, out SHIME_MODE mode);

		[DllImport("aygshell.dll")]
		private extern static int SHSetImeMode(IntPtr hWnd, SHIME_MODE mode);

        #endregion

        #region members

        /// <summary>
        /// Byte offsets of the eight two-byte fields in a SYSTEMTIME, so the whole structure is 16
        /// bytes. DateTimeToSystemTime copies each field to its offset.
        /// </summary>
        protected const Int16 wYearOffset = 0;      
		protected const Int16 wMonthOffset = 2;      
		protected const Int16 wDayOfWeekOffset = 4;
		protected const Int16 wDayOffset = 6;
		protected const Int16 wHourOffset = 8;     
		protected const Int16 wMinuteOffset = 10;   
		protected const Int16 wSecondOffset = 12;   
		protected const Int16 wMillisecondsOffset = 14;


		/// <summary>
		/// Appends a fixed build number to Constants.CurrentVersion as the last dotted part.
		/// </summary>
		public static string Version
		{
			get { return Constants.CurrentVersion + "." + 18; }
        }

        /// <summary>
        /// Cached code lists. Each one stays null until its property first builds it, and stays
        /// cached until reset.
        /// </summary>
        protected static List<StateIdentifier> _states = null;
        protected static List<CountryCode> _countryCodes = null;
        protected static List<CountryCode> _naCountryCodes = null;
        protected static List<CountryCode> _stCountryCodes = null;
        protected static List<LanguageCode> _languageCodes = null;
        protected static List<LanguageCode> _supportedlanguageCodes = null;
        /// <summary>
        /// Resource assembly loaded once by LoadImage and reused for every later image.
        /// </summary>
        protected static Assembly _resourceAssembly = null;

        /// <summary>
        /// Nulls the cached lists so the next read of each property rebuilds it. The loaded files
        /// are named from ExpressSettings.Language, so call this after the language changes.
        /// </summary>
        public static void RefreshCodeLists()
        {
            _states = null;
            _countryCodes = null;
            _stCountryCodes = null;
            _languageCodes = null;
            _supportedlanguageCodes = null;
        }

        /// <summary>
        /// Built on first read. The cache file name is the current language followed by
        /// "statecodes", loaded through CacheFileTool into a StateCodeCache, and the list is then
        /// sorted by state name.
        /// </summary>
        public static List < StateIdentifier > States
        {
            get
            {                
                if (_states == null)
                {
                    _states = new List<StateIdentifier>();
                    // The language prefix gives each language its own cache file.
                    String checkName = ExpressSettings.Language + "statecodes";
                    StateCodeCache cache = new StateCodeCache();
                    CacheFileTool tool = new CacheFileTool(CacheFileTool.CalcDataFileName(checkName));
                    tool.Load(cache);
                    // Sort it so that the list looks better in the picker
                    // don't sort in the picker so that we can find it quickly
                    _states.Sort(CompareStateItemsByName);
                }
                return _states;
            }
        }
        /// <summary>
        /// Orders states with String.Compare on the State text. FindState's index refers to this
        /// sorted order.
        /// </summary>
        private static int CompareStateItemsByName(StateIdentifier s1, StateIdentifier s2)
        {
            return String.Compare(s1.State, s2.State);
        }
        /// <summary>
        /// Built on first read from the language's "languagecodes" cache file. Unlike the state and
        /// country lists, it is not sorted.
        /// </summary>
        public static List<LanguageCode> LanguageCodes
        {
            get
            {
                if (_languageCodes == null)
                {
                    _languageCodes = new List<LanguageCode>();
                    String checkName = ExpressSettings.Language + "languagecodes";
                    LanguageCodeCache cache = new LanguageCodeCache();
                    CacheFileTool tool = new CacheFileTool(CacheFileTool.CalcDataFileName(checkName));
                    tool.Load(cache);
                }
                return _languageCodes;                
            }
        }
        /// <summary>
        /// Built on first read from the language's "countrycodes" cache file and sorted by country
        /// name, so FindCountry's index matches the order a picker shows.
        /// </summary>
        public static List<CountryCode> CountryCodes
        {
            get
            {
                if (_countryCodes == null)
                {
                    _countryCodes = new List<CountryCode>();
                    String checkName = ExpressSettings.Language + "countrycodes";
                    CountryCodeCache cache = new CountryCodeCache();
                    CacheFileTool tool = new CacheFileTool(CacheFileTool.CalcDataFileName(checkName));
                    tool.Load(cache);
                    // Sort it so that the list looks better in the picker
                    // don't sort in the picker so that we can find it quickly
                    _countryCodes.Sort(CompareCountryItemsByName);
                }
                return _countryCodes;                
            }
        }
        private static int CompareCountryItemsByName(CountryCode c1, CountryCode c2)
        {
            return String.Compare(c1.Country, c2.Country);
        }
        /// <summary>
        /// Holds Canada then the United States, looked up in CountryCodes. A code that FindCountry
        /// does not find is left out, so the list can hold one entry or none.
        /// </summary>
        public static List <CountryCode> NACountryCodes
        {
            get
            {
                if (_naCountryCodes == null)
                {
                    _naCountryCodes = new List<CountryCode>();
                    CountryCode code = FindCountry("CA");
                    if (code != null)
                    {
                        _naCountryCodes.Add(code);
                    }

                    code = FindCountry("US");
                    if (code != null)
                    {
                        _naCountryCodes.Add(code);
                    }
                }
                return _naCountryCodes;
            }
        }
        /// <summary>
        /// True when any entry of STCountryCodes matches CC through CountryCode.Equals. If the list
        /// is empty, the result is false.
        /// </summary>
        public static bool IsValidStocksCC(string CC)
        {
            foreach (CountryCode code in STCountryCodes)
            {
                if (code.Equals(CC))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Same two countries as NACountryCodes but in the opposite order, United States first.
        /// Missing codes are skipped.
        /// </summary>
        public static List <CountryCode> STCountryCodes
        {
            get
            {
                if (_stCountryCodes == null)
                {
                    _stCountryCodes = new List<CountryCode>();
                    CountryCode code = FindCountry("US");
                    if (code != null)
                    {
                        _stCountryCodes.Add(code);
                    }

                    code = FindCountry("CA");
                    if (code != null)
                    {
                        _stCountryCodes.Add(code);
                    }
                }
                return _stCountryCodes;
            }
        }

		/// <summary>
		/// Reports GSM when the built-in RIL driver key names rilgsm.dll, compared without case. If
		/// the key is missing, the result is false.
		/// </summary>
		public static bool DeviceModeIsGSM()
		{
			RegistryKey HKLM = Registry.LocalMachine;
			RegistryKey key = HKLM.OpenSubKey("Drivers\\BuiltIn\\RIL");
			bool bIsGSM = false;
			if (key != null)
			{
				try
				{
					// A missing value casts to null, and the Equals call then throws. The catch
					// logs this and the result stays false.
					String sValue = (String)key.GetValue("Dll");
					bIsGSM = sValue.Equals("rilgsm.dll", StringComparison.OrdinalIgnoreCase);
				}
				catch
				{
                    Logger.global.warning("DeviceModeIsGSM exception");
				}
				key.Close();
			}
			return bIsGSM;
		}

		/// <summary>
		/// Reads the shell's RockerSupport value. Any value above zero counts as supported. A
		/// missing key or value gives false.
		/// </summary>
		public static bool RockerSupported()
		{
			RegistryKey HKCU = Registry.CurrentUser;
			RegistryKey key = HKCU.OpenSubKey("Software\\Microsoft\\Shell");
			bool rockerSupported = false;
			if (key != null)
			{
				try
				{
					object val = key.GetValue("RockerSupport");
					if (val != null)
					{
						// A value stored as something other than an integer fails this cast, which
						// the catch logs, and the result stays false.
						int rocker = (int)val;
						rockerSupported = (rocker > 0);
					}
				}
				catch
				{
                    Logger.global.warning("RockerSupported exception");
				}
				key.Close();
			}
			return rockerSupported;
		}

		/// <summary>
		/// Each of these notifiers shows its message and also stores it in
		/// ProxyServerBase.LastError. HandleInvalidLogin compares later errors against that field,
		/// so the same text is not shown twice.
		/// </summary>
		public static void NotifyOutOfMemoryException()
		{
			String sOutOfMemoryError = SharedStrings.OutOfMemoryException;
			MessageBox.Show(sOutOfMemoryError, SharedStrings.AppName);
			ProxyServerBase.LastError = sOutOfMemoryError;
		}

		public static void NotifyTimeOutException()
		{
			String sTimeOutError = SharedStrings.TimeOutException;
            MessageBox.Show(sTimeOutError, SharedStrings.AppName);
			ProxyServerBase.LastError = sTimeOutError;
		}

        public static void PhoneException()
        {
            string sPhoneError = SharedStrings.PhoneException;
            // The resource text holds the two characters backslash and n, and they are turned into
            // real line breaks before display.
            sPhoneError = sPhoneError.Replace("\\n", "\n");
            MessageBox.Show(sPhoneError, SharedStrings.AppName);
            ProxyServerBase.LastError = sPhoneError;
        }

        /// <summary>
        /// Directory of the running executable, without a trailing separator. MakeLocalFilename
        /// returns the same directory with a separator and a file name added.
        /// </summary>
        public static String GetInstallLocation()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().ManifestModule.FullyQualifiedName);
        }

		/// <summary>
		/// Moves dt by a random whole number of seconds in the range from -Seconds up to Seconds -
		/// 1, since Random.Next excludes its upper bound. For example, Seconds = 1800 shifts dt by
		/// up to half an hour either way. A new Random is created on each call.
		/// </summary>
		public static DateTime StaggerTime(DateTime dt, int Seconds)
		{
			Random rnd = new Random();
			int Offset = rnd.Next(-Seconds,Seconds);			
			TimeSpan ts = new TimeSpan(Offset * (TimeSpan.TicksPerSecond));
			return dt + ts;
		}

		/// <summary>
		/// Returns true when a next update time was found and scheduled. For fixed intervals it
		/// lines up ticks from ExpressSettings.BeginTime on today's date. For Custom it takes the
		/// earliest future start time within eight days. Any other update type leaves nothing
		/// scheduled and returns false.
		/// </summary>
		public static bool CalcNextAutoUpdateTime(bool bSetNotifyHandler)
		{
			Logger.global.log(Level.CONFIG, "CalcNextAutoUpdateTime({0})", bSetNotifyHandler);
			DateTime dtNow = DateTime.Now;
			DateTime dtNext = DateTime.MinValue;

			// Stays false unless one of the two branches below schedules a time.
			bool bReady = false;

			// set shared notification key regardless
			SetAutoUpdateNotifyHandler(true, DateTime.MinValue);

			int nMinutes = 0;
			// Turns the chosen interval into minutes. An unlisted type leaves 0, which skips the
			// interval branch.
			switch (ExpressSettings.AutoUpdateType)
			{
				case ExpressSettings.AutoUpdateTypes.Every10Minutes:
					nMinutes = 10;
					break;
				case ExpressSettings.AutoUpdateTypes.Every30Minutes:
					nMinutes = 30;
					break;
				case ExpressSettings.AutoUpdateTypes.Every24Hours:
					nMinutes = 1440;
					break;
				case ExpressSettings.AutoUpdateTypes.Every12Hours:
					nMinutes = 720;
					break;
				case ExpressSettings.AutoUpdateTypes.Every6Hours:
					nMinutes = 360;
					break;
				case ExpressSettings.AutoUpdateTypes.Every4Hours:
					nMinutes = 240;
					break;
			}
			if (nMinutes > 0)
			{
				// Find the first tick
				DateTime dtTomorrow = new DateTime(dtNow.Year, dtNow.Month, dtNow.Day);
				// Ticks fall on BeginTime plus or minus whole intervals.
				TimeSpan tsInterval = TimeSpan.FromMinutes((double)nMinutes);
				dtTomorrow = dtTomorrow.Add(ExpressSettings.BeginTime);
				dtNext = dtTomorrow;
				// Example with a 240-minute interval at 14:30. A begin time of 06:00 lies in the
				// past, so the forward loop runs 10:00, 14:00, 18:00 and stops at 18:00. A begin
				// time of 20:00 lies ahead, so the backward loop reaches 12:00 and one interval is
				// added back, giving 16:00.
				if (dtTomorrow > dtNow)
				{
					// begin time is in the future, step back so that the tick is now or before now
					while (dtNext > dtNow)
					{
						// Steps back until the tick is at or before now.
						dtNext = dtNext.Subtract(tsInterval);
					}
					// A tick that lands exactly on now is kept; a tick before now moves one
					// interval forward.
					if (dtNext < dtNow)
					{
						dtNext = dtNext.AddMinutes((double)nMinutes);
					}
				}
				else
				{
					// first tick in past, increment to now
					while (dtNext < dtNow) 
					{
						// Stops at the first tick at or after now.
						dtNext = dtNext.AddMinutes((double)nMinutes);
					}
				}
				// Stagger sync times of intervals longer than an hour
                if (nMinutes > 60 && Configuration.GetProperty("autoupdateexact").Equals("1") == false )
				{
					// Intervals of an hour or less are never staggered. Longer ones shift by up to
					// Constants.AutoUpdateStagger minutes either way unless the autoupdateexact
					// property is "1".
					dtNext = StaggerTime(dtNext, (60 * Constants.AutoUpdateStagger));
				}
				// Writes the time to the registry in every case. The launch itself is scheduled
				// only when bSetNotifyHandler is true.
				SetAutoUpdateNotifyHandler(bSetNotifyHandler, dtNext);
				bReady = true;
			}
			else if (ExpressSettings.AutoUpdateType == ExpressSettings.AutoUpdateTypes.Custom)
			{
                // Collects every future start time found over the next eight days.
                List<DateTime> CustomUpdateSchedule = new List<DateTime>();

                // Starts from now so that today's start times are checked too, and the comparison
                // below drops the ones already past.
                DateTime dayCounter = dtNow;
                // Eight passes, each moving dayCounter forward 24 hours, so the scan covers today
                // plus seven more days.
                for (int Week = 0; Week < 8; Week++)
                {
                    foreach (AutoUpdateCustom Custom in ExpressSettings.CustomAutoUpdates)
                    {
                        // Each custom entry's DayOfWeek array is indexed by the DayOfWeek number
                        // of the day being scanned.
                        if (Custom.DayOfWeek[(int) dayCounter.DayOfWeek] == true)
                        {
                            // Resets to midnight of the scanned day before adding the entry's
                            // start time. Because of this, several entries on the same day each
                            // start from that day.
                            dayCounter = new DateTime(dayCounter.Year, dayCounter.Month, dayCounter.Day);
                            dayCounter = dayCounter.Add(Custom.StartTime);
                            if (dayCounter > dtNow)
                            {
                                CustomUpdateSchedule.Add(dayCounter);
                            }
                        }
                    }
                    // Advances from whatever time dayCounter now holds. Later matches reset to
                    // midnight, so only the date matters.
                    dayCounter = dayCounter.AddHours(24);
                }

                // MaxValue marks "none found". If the schedule is empty it stays, and the method
                // returns false without scheduling.
                dtNext = DateTime.MaxValue;
                foreach (DateTime eachDt in CustomUpdateSchedule)
                {
                    if (eachDt < dtNext)
                    {
                        dtNext = eachDt;
                    }
                }
                // The earliest time is staggered by up to 1800 seconds either way unless
                // autoupdateexact is "1", and then it is scheduled.
                if (dtNext != DateTime.MaxValue)
                {
                    if (Configuration.GetProperty("autoupdateexact").Equals("1") == false)
                    {
                        // stagger if not exact
                        dtNext = StaggerTime(dtNext, 1800);
                    }
                    SetAutoUpdateNotifyHandler(bSetNotifyHandler, dtNext);
                    bReady = true;
				}
			}

            // Logged in every case. When nothing was scheduled, the value shown is MinValue or
            // MaxValue.
            Logger.global.log(Level.CONFIG, "isReady={0} nextTime={1}", bReady, dtNext);
			return bReady;
		}


		/// <summary>
		/// Stores dt as text under NextAutoUpdate so it can be displayed. When bSetHandler is true
		/// it also schedules AutoUpdate.exe, which sits next to this executable. Passing
		/// DateTime.MinValue clears the pending launch, which CalcNextAutoUpdateTime relies on at
		/// its start.
		/// </summary>
		public static void SetAutoUpdateNotifyHandler(bool bSetHandler, DateTime dt)
		{
            Logger.global.log(Level.CONFIG, "SetAutoUpdateNotifyHandler({0}, {1})", bSetHandler, dt);
            try
            {
                RegistryKey HKLM = Registry.LocalMachine;
                // Opened writable. If the key does not exist, the registry write is skipped but
                // scheduling still runs.
                RegistryKey key = HKLM.OpenSubKey(REG_WIRELESSEXPRESS, true);
                if (key != null)
                {
                    // save for display
                    key.SetValue("NextAutoUpdate", dt.ToString());
                    key.Close();
                }

                // The exception RunAppAtTime throws when scheduling fails is caught below and only
                // logged, so callers are not told about the failure.
                if (bSetHandler)
                {
                	Logger.global.log(Level.INFO, "NextAutoUpdate = {0}", dt);
                    String updateApp = Utility.GetInstallLocation() + "\\AutoUpdate.exe";
                    RunAppAtTime(updateApp, dt);
                }
            }
            catch
            {
                Logger.global.warning("SetAutoUpdateNotifyHandler exception");
            }
		} 

        public const string REG_WIRELESSEXPRESS = @"SOFTWARE\Dranerel\Express";
        /// <summary>
        /// Loads properties.dat from the program directory as key=value lines and passes them to
        /// Configuration. It then always sets the device flags from the screen size, even when
        /// reading the file failed.
        /// </summary>
        public static void InitializeApplication(int width, int height)
        {
            try
            {
                Dictionary < String, String > props = new Dictionary<string, string>();
                // The file sits next to the executable. If it is absent,
                // Configuration.InitializeProperties is never called.
                string loc = MakeLocalFilename("properties.dat");
                if (File.Exists(loc) == true)
                {
                    TextReader rdr = File.OpenText(loc);
                    string line = rdr.ReadLine();
                    while (line != null)
                    {
                        // Only the first two parts are used. With "a=b=c" the value becomes "b",
                        // and a line without '=' is skipped.
                        string[] parts = line.Split('=');
                        if (parts.Length >= 2)
                        {
                            Logger.global.log(Level.FINE, "Property \"{0}\"=\"{1}\"", parts[0], parts[1]);
                            // Keys are lowercased, so lookups must use lowercase names. A repeated
                            // key makes Add throw, the catch logs it, and none of the properties
                            // are passed on.
                            props.Add(parts[0].ToLower(), parts[1]);
                        }                        
                        line = rdr.ReadLine();
                    }
                    Configuration.InitializeProperties(props);
                    rdr.Close();
                }
            }
            catch
            {
                Logger.global.warning("InitializeApplication exception");
            }
            InitializeDeviceConfiguration(width, height);
        }
        /// <summary>
        /// Counts OS version 5.2 and above, as well as any major version 6 or higher, as Windows
        /// Mobile 6.
        /// </summary>
        private static bool IsWM6()
        {
            if (Environment.OSVersion.Version.Major == 5 &&
                Environment.OSVersion.Version.Minor >= 2)
            {
                return true;
            }

            if (Environment.OSVersion.Version.Major >= 6)
            {
                return true;
            }
            return false;
        }
        private static bool IsSmartphone()
        {
            return Configuration.PlatformType.Equals("SmartPhone", StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsPocketPC()
        {
            return Configuration.PlatformType.Equals("PocketPC", StringComparison.OrdinalIgnoreCase);
        }
        public static bool IsValidIpAddress(string ipaddress)
        {
            bool isOk = false;
            string[] parts = ipaddress.Split('.');
            if (parts.Length == 4)
            {
                bool isBad = false;
                foreach (String part in parts)
                {
                    int num = ParseInteger(part);
                    if (num <= 0 || num >= 256)
                    {
                        isBad = true;
                        break;
                    }
                }
                isOk = !isBad;
            }
            return isOk;
        }

        /// <summary>
        /// False only when the device has a phone but no phone number is known. A device without a
        /// phone passes. When showMessage is set, the phone error is shown first.
        /// </summary>
        public static bool IsPhoneAvailable(bool showMessage)
        {
            if (Configuration.HasPhone && Configuration.PhoneNumber == string.Empty)
            {
                if (showMessage)
                {
                    PhoneException();
                }
                return false;
            }
            return true;
        }
        /// <summary>
        /// True when any network connection exists. Otherwise the answer comes from
        /// IsPhoneAvailable, so a device with no connections and no phone still reports true.
        /// </summary>
        public static bool IsNetworkAvailable(bool showMessage)
        {
            bool ok = (SystemState.ConnectionsCount > 0);
            if (!ok)
            {
                ok = IsPhoneAvailable(showMessage);
            }
            return ok;
        }
        /// <summary>
        /// Smartphones and square screens always count as portrait. Otherwise any width that is a
        /// multiple of 240 does. Example: 240 and 480 are portrait, while 320 and 640 are
        /// landscape.
        /// </summary>
        public static bool IsPortrait(int screenWidth)
        {
            if (Configuration.IsSmartphone)
            {
                return true;
            }
            if (Configuration.SupportsSquareOrientation)
            {
                return true;
            }

            if (screenWidth % 240 == 0)
            {
                return true;
            }

            return false;
        }
        public static bool IsLandscape(int screenWidth)
        {
            return (!IsPortrait(screenWidth));
        }

        public static bool IsInCradle()
        {
            return SystemState.CradlePresent;
        }

        /// <summary>
        /// Sets Configuration's platform and orientation flags from the screen size. Flags are only
        /// ever set to true here and never cleared. It must run before IsPortrait and the Pocket PC
        /// and Windows Mobile 6 checks elsewhere read them.
        /// </summary>
        public static void InitializeDeviceConfiguration(int screenWidth, int screenHeight)
        {
            Configuration.IsWM6 = IsWM6();
            Configuration.IsPocketPC = IsPocketPC();
            Configuration.IsSmartphone = IsSmartphone();
            // On a smartphone, 176 pixels means the smartphone layout, a multiple of 240 means
            // portrait, and a multiple of 320 means landscape. A width that is a multiple of both
            // 240 and 320, such as 960, takes the portrait branch because it is checked first.
            if (Configuration.IsSmartphone)
            {
                // Smartphone, various
                if (screenWidth == 176)
                {
                    // Smartphone, 176 pixels wide
                    Configuration.SupportsSmartphoneOrientation = true;
                }
                else if (screenWidth % 240 == 0)
                {
                    // Smartphone, 240 pixels wide
                    Configuration.SupportsPortraitOrientation = true;
                }
                else if (screenWidth % 320 == 0)
                {
                    // Smartphone, 320 pixels wide
                    Configuration.SupportsLandscapeOrientation = true;
                }
            }
            else
            {
                // PocketPC, various
                if (screenWidth % 240 == 0)
                {
                    // A width that is a multiple of 240 and a height of at most 240 is treated as
                    // a square screen. A taller screen supports both orientations.
                    if (screenHeight <= 240)
                    {
                        // Square, 240 pixels wide
                        Configuration.SupportsSquareOrientation = true;
                    }
                    else
                    {
                        // PocketPC, 240 pixels wide
                        Configuration.SupportsPortraitOrientation = true;
                        Configuration.SupportsLandscapeOrientation = true;
                    }
                }
                else
                {
                    // PocketPC, could be 320
                    Configuration.SupportsPortraitOrientation = true;
                    Configuration.SupportsLandscapeOrientation = true;
                }
            }
        }

		/// <summary>
		/// Counts the lines text would take at the given pixel width by measuring the growing line
		/// with g. Null or empty text counts as one line. The newline rewriting matches
		/// SegmentStringAcrossLines, so the two agree on where breaks fall.
		/// </summary>
		public static int CalcLinesRequiredForString(Graphics g, Font font, string text, int width)
		{
			int lineCount = 1;
            if (text != null && !text.Equals(String.Empty))
			{
				char [] temp = new char[1];
                temp[0] = ' ';

                // clean up multiple spaces
                text = text.Replace("  ", " ");
                // Converts every line-break style to "\n" and strips spaces around it, so the
                // replacements below see a single form.
                text = text.Replace("\r\n", "\n");
                text = text.Replace("\r", "\n");
				text = text.Replace(" \n", "\n");
				text = text.Replace("\n ", "\n");
				// A blank line becomes three spaces and a single newline becomes two, so splitting
				// on ' ' leaves two empty tokens or one. Example: "a\n\nb" splits into "a", "",
				// "", "b" and counts three lines, while "a\nb" counts two.
				text = text.Replace("\n\n", "   ");
				text = text.Replace("\n", "  ");
				string [] strTemp = text.Split(temp);
				int nLength = 0;
				StringBuilder sb = new StringBuilder();
				for (int i = 0; i < strTemp.Length; i++)
				{
					// An empty token ends the current line, or adds a blank line when the current
					// line is empty, so each break counts one line.
					if (strTemp[i].Equals(String.Empty))
					{
						// A break starts a fresh line buffer.
						sb = new StringBuilder();
						nLength = 0;						
						lineCount++;			// two chr-returns = one blank line
					}
					else
					{
						// The word is added before measuring, so the test covers the line as it
						// would look with this word.
						sb.Append(strTemp[i]);
						// The first word of a line is never measured, so one word wider than width
						// still takes a single line.
						if (nLength > 0)
						{
							// When adding the word overflows, the word moves to a new line and
							// becomes the start of that line's buffer.
							if (g.MeasureString(sb.ToString(), font).Width > width)
							{
								// too big, do new line
								lineCount++;
								nLength = 0;
								sb.Length = 0;
								sb.Append(strTemp[i]);
								sb.Append(" ");
								continue;
							}
						}
						// nLength counts the words placed on the current line.
						sb.Append(" ");
						nLength++;
					}
				}
			}
			return lineCount;
		}
               
        /// <summary>
        /// Splits text into lines that fit the pixel width, using the same newline rewriting as
        /// CalcLinesRequiredForString. Widths are added word by word from g.MeasureString plus one
        /// measured space, truncated to whole pixels. Trailing whitespace is trimmed from each
        /// line, and the final line is always added, even when empty.
        /// </summary>
        public static List<string> SegmentStringAcrossLines(Graphics g, Font font, string text, int width)
        {            
            char[] temp = new char[1];
            temp[0] = ' ';

            // clean up multiple spaces
            text = text.Replace("  ", " ");
            text = text.Replace("\r\n", "\n");
            text = text.Replace("\r", "\n");
            text = text.Replace(" \n", "\n");
            text = text.Replace("\n ", "\n");
            // As in CalcLinesRequiredForString, a blank line yields two empty tokens and a single
            // newline one. Example: "a\n\nb" gives the lines "a", "", "b", and "a\nb" gives "a",
            // "b".
            text = text.Replace("\n\n", "   ");
            text = text.Replace("\n", "  ");
            string[] strTemp = text.Split(temp);
            List<string> liststr = new List<string>();
            // Measured once and added after every word, matching the space appended to the buffer.
            SizeF spaceSize = g.MeasureString(" ", font);
            int spaceWidth = (int) spaceSize.Width;
            int lineWidth = 0;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < strTemp.Length; i++)
            {
                // An empty token ends the current line. If the line is already empty, the token
                // adds a blank line instead.
                if (strTemp[i].Equals(String.Empty))
                {
                    if (sb.Length > 0)
                    {
                        while (sb.Length > 0 && Char.IsWhiteSpace(sb[sb.Length - 1]))
                        {
                            sb.Length--;
                        }
                        liststr.Add(sb.ToString());
                        sb.Length = 0;
                        lineWidth = 0;
                    }
                    else
                    {
                        liststr.Add(String.Empty);
                    }                    
                }
                else
                {                    
                    SizeF strSize = g.MeasureString(strTemp[i], font);                        
                    // If this word would pass the width, the line so far is emitted and the word
                    // starts the next line.
                    if (lineWidth + (int)strSize.Width > width)
                    {
                        // too big, do new line
                        while (sb.Length > 0 && Char.IsWhiteSpace(sb[sb.Length - 1]))
                        {
                            sb.Length--;
                        }
                        liststr.Add(sb.ToString());
                        sb.Length = 0;
                        lineWidth = 0;                        
                    }    
                    sb.Append(strTemp[i]);
                    sb.Append(" ");
                    // Running width includes the trailing space, so the next fit test allows for
                    // it.
                    lineWidth += (int) strSize.Width + spaceWidth;
                }
            }
            // Emits the last line.
            while (sb.Length > 0 && Char.IsWhiteSpace(sb[sb.Length - 1]))
            {
                sb.Length--;
            }
            liststr.Add(sb.ToString());
            return liststr;
        }

        public static int AvailableDeviceMemory()
        {
            return Utility.GlobalMemoryStatus().AvailablePhysical;
        }

        /// <summary>
        /// Fills a MemoryStatus from the native call. AvailableDeviceMemory and FreeProgramMemory
        /// read AvailablePhysical from it.
        /// </summary>
        public static MemoryStatus GlobalMemoryStatus()
        {
            MemoryStatus msce = new MemoryStatus();
            GlobalMemoryStatusCE(out msce);
            return msce;
        }
        /// <summary>
        /// Holds a window handle written as text, as SetSplashFormHwnd received it. Empty means no
        /// splash window is known.
        /// </summary>
        private static string splashForm = String.Empty;
		public static void SetSplashFormHwnd(string splash)
		{
			splashForm = splash;
		}

		/// <summary>
		/// Parses the stored handle and posts message 0x10 to that window without waiting. The
		/// field is then cleared, so later calls do nothing until a new handle is set.
		/// </summary>
		public static void CloseSplashForm()
        {
            try
            {
                if (splashForm.Length > 0)
                {
                    // ParseInteger returns 0 for text it cannot parse, so a bad value posts to a
                    // null handle.
                    IntPtr hwnd = (IntPtr)ParseInteger(splashForm);
                    Message message = Message.Create(hwnd, 0x10, IntPtr.Zero, IntPtr.Zero);
                    MessageWindow.PostMessage(ref message);
                }
            }
            catch
            {
                Logger.global.warning("CloseSplashForm exception");
            }
			splashForm = String.Empty;
		}

        /// <summary>
        /// Deletes the preferences, cache and catalog folders with all their contents, then clears
        /// the channel cache. Folders that do not exist are skipped.
        /// </summary>
        protected static void ClearCaches()
        {
            string prefs = CacheFileTool.GetPreferencesFolder();
            string cache = CacheFileTool.GetCacheFileFolder();
            string catalog = CacheFileTool.GetCatalogFolder();
            if (Directory.Exists(prefs))
            {
                Directory.Delete(prefs, true);
            }
            if (Directory.Exists(cache))
            {
                Directory.Delete(cache, true);
            }
            if (Directory.Exists(catalog))
            {
                Directory.Delete(catalog, true);
            }
            ChannelManagement.ClearCache();
        }
        /// <summary>
        /// Returns 1 when an account was set up or created during this call, and 0 when stored
        /// settings with a ZIP already existed and nothing was forced. It returns -1 when the
        /// network is missing, the user cancels, account creation fails or the upgrade check fails.
        /// HandleInvalidLogin calls it with true to force setup again.
        /// </summary>
        public static int InitializeExpress(bool bForceAccountCreation)
        {
            Logger.global.entering("Utility", "InitializeExpress", bForceAccountCreation);
            int returnValue = 0;

            // Stored settings are loaded first so the device-change and ZIP checks below can see
            // them.
            ExpressSettings.LoadFromCache();
            // A changed phone number or device id resets all settings and caches and forces
            // account creation, keeping the device id and phone number of the current device.
            if (ExpressSettings.CheckForNewMdnOrDeviceUid())
            {
                Logger.global.warning("CheckForNewMdnOrDeviceUid! - Clearing all caches and preferences.");
                ExpressSettings.ResetSettings();
                ExpressSettings.LoadDeviceUid();
                ExpressSettings.Phone = Configuration.PhoneNumber;
                bForceAccountCreation = true;
                ClearCaches();
            }
            else if (bForceAccountCreation == true)
            {
                Logger.global.warning("bForceAccountCreation - Clearing all caches and preferences.");
                ClearCaches();
            }

            // An empty ZIP means no usable account is stored.
            if (ExpressSettings.ZIP == String.Empty || bForceAccountCreation == true)
            {
                bool isGSM = DeviceModeIsGSM();
                // Only non-GSM devices need a connection up front. The GSM flag is also passed to
                // NewAccountForm.
                if (!isGSM && !IsNetworkAvailable(true))
                {
                	Logger.global.warning("IsNetworkAvailable failed. InitializeExpress returned -1");
                    return -1;
                }

                // load native settings (used only for upsell)
                bool loaded = bForceAccountCreation == false ? ExpressSettings.LoadNativeSettings() : false;

                // Without native settings the user fills in the new account form. Forced creation
                // always ends up here, because native settings are not loaded then.
                if (loaded == false)
                {
                    // The splash window is closed first so it does not sit over the modal form.
                    CloseSplashForm();
                    NewAccountForm naf = new NewAccountForm(isGSM);
                    DialogResult dlgResult = naf.ShowDialog();
                    if (dlgResult != DialogResult.OK)
                    {
                    	Logger.global.warning("NewAccountForm returned DialogResult.Cancel. InitializeExpress returned -1");
                        return -1;
                    }
                    // Accepting the form records the current version as the accepted terms
                    // version.
                    ExpressSettings.TermsVersion = Constants.CurrentVersion;

                    // Refetch the Preferences as the user might have chosen a new
                    // Carrier ID, which means a new preferences file.
                    CatalogSettings.Instance.LoadFromCache(false);
                }
                else
                {
                    // We can't complete the carrier conversion until we have valid credentials
                    if (ExpressSettings.CarrierID == "sprint")
                    {
                        // Runs the carrier conversion for this carrier before the server account
                        // call.
                        AccountConversion ac = new AccountConversion();
                        ac.Process(false);
                    }
                    // Creates the account on the server from the native settings. A failed call or
                    // an unaccepted response shows the error and returns -1.
                    SupercallProxyServer supercallProxy = new SupercallProxyServer(true);
                    supercallProxy.Items.Add(new SupercallAccountCreation());
                    supercallProxy.Process(false);
                    if (supercallProxy.Success == false || supercallProxy.ProcessResponse() == false)
                    {
                        string error = SharedStrings.AccountCreationFailed;
                        error = error.Replace("\\n", "\n");
                        Logger.global.warning("SupercallAccountCreation failed. InitializeExpress returned -1");
                        MessageBox.Show(error, SharedStrings.AppName);
                        return -1;
                    }
                    CloseSplashForm();
                }

                // Reloads the device id and saves every settings group to its cache.
                ExpressSettings.LoadDeviceUid();
                ExpressSettings.SaveToCache();
                // The account's preferences were applied to these settings; they are saved for
                // the next program's start.
                NewsSettings.Instance.SetDirty();
                NewsSettings.SaveToCache();
                WeatherCache.Instance.SetDirty();
                WeatherCache.SaveToCache();
                MoneySettings.SaveToCache();
                SportsSettings.SaveToCache();
                ShowbizSettings.SaveToCache();
                returnValue = 1;
            }
            // Runs on every path that got this far, including the one where the account already
            // existed. A false result returns -1 even after a new account was just created.
            if (UpgradeForm.CheckUpgrade() == false)
            {
            	Logger.global.warning("UpgradeForm.CheckUpgrade failed. InitializeExpress returned -1");
    			return -1;
            }

			Logger.global.exiting("Utility", "InitializeExpress", returnValue);
            return returnValue;
        }

        /// <summary>
        /// Index-free form of FindState.
        /// </summary>
        public static StateIdentifier FindState(string state)
        {
            int count = 0;
            return FindState(state, out count);
        }
        /// <summary>
        /// Searches the sorted States list with StateIdentifier.Equals. idx is the position of the
        /// match in that list, or -1 when nothing matches.
        /// </summary>
        public static StateIdentifier FindState(string state, out int idx)
        {
            idx = 0;
            foreach (StateIdentifier si in States)
            {
                if (si.Equals(state))
                {
                    return si;
                }
                idx++;
            }
            idx = -1;
            return null;
        }

		/// <summary>
		/// An empty name returns null without loading the country list.
		/// </summary>
		public static CountryCode FindCountry(string country)
		{
			if (country == String.Empty)
			{
                return null;
            }

            int count = 0;
            return FindCountry(country, out count);
        }

        /// <summary>
        /// Returns the match from the sorted CountryCodes list and its position in idx. No match
        /// sets idx to -1, while an empty name returns null with idx left at 0.
        /// </summary>
        public static CountryCode FindCountry(string country, out int idx)
        {
            idx = 0;
            if (country == String.Empty)
            {
                return null;
            }

            foreach (CountryCode cc in CountryCodes)
            {
                if (cc.Equals(country))
                {
                    return cc;
                }
                idx++;
            }
            idx = -1;
            return null;
        }

		/// <summary>
		/// Empty input or an unknown state gives an empty string. Otherwise the result is the
		/// Country of the matching state entry.
		/// </summary>
		public static string CountryCodeFromState(string state)
		{
			if (state == String.Empty)
			{
				return String.Empty;
			}
			
			string sCountryCode = String.Empty;
			StateIdentifier si = FindState(state);
			if (si != null)
			{
				sCountryCode = si.Country;
			}
			return sCountryCode;
		}

        /// <summary>
        /// Formats d with a dollar sign and two decimals, then pads on the left to width. Example:
        /// 1234.5 gives "$1234.50". Longer text is not cut.
        /// </summary>
        public static string FormatCurrency(double d, int width)
        {
            return d.ToString("$###0.00").PadLeft(width, ' ');
        }
        /// <summary>
        /// Always shows a sign. Example: 3.5 gives "+3.50" and -3.5 gives "-3.50". Zero uses the
        /// first section and gives "+0.00".
        /// </summary>
        public static string FormatSigned(double d, int width)
        {
            return d.ToString("+####0.00;-####0.00").PadLeft(width, ' ');
        }
        /// <summary>
        /// The % format multiplies by 100. Example: 0.1234 gives "12.34%", padded on the left to
        /// width.
        /// </summary>
        public static string FormatPercent(double d, int width)
        {
            return d.ToString("#0.00%").PadLeft(width, ' ');
        }
        /// <summary>
        /// Turns an "MM-DD" or "MM/DD" string into a weekday plus date, choosing the year relative
        /// to today. A scored game is in the past, so a date later than today moves back a year. An
        /// unscored game is upcoming, so a month before the current one moves forward a year.
        /// Malformed input throws, because nothing here catches.
        /// </summary>
        public static string ConvertMMDDDateToLongDateString(string dt, bool has_score)
        {
            // Takes whichever separator is present. The month is always read from the first two
            // characters.
            int index = Math.Max(dt.IndexOf("-"), dt.IndexOf("/"));
            DateTime today = DateTime.Today;
            // The month must be two digits, such as "03".
            short month = Convert.ToInt16(dt.Substring(0, 2));
            short day = Convert.ToInt16(dt.Substring(index + 1));
            short year = Convert.ToInt16(today.Year);
            // Example: in month 3, an input of month 12 with a score is taken as last year's date.
            if (month > today.Month)
            {
                if (has_score)
                {
                    // the game was played last year
                    year--;
                }
            }
            else if (month == today.Month)
            {
                if (day > today.Day)
                {
                    if (has_score)
                    {
                        // the game was played last year
                        year--;
                    }
                }
            }
            else if (month < today.Month && !has_score)
            {
                // Example: in month 11, an input of month 1 without a score is taken as next
                // year's date. A day earlier in the current month without a score stays in this
                // year.
                year++;
            }

            DateTime dtReal = new DateTime(year, month, day);
            return dtReal.ToString("dddd, MM/dd/yy");
        }
        /// <summary>
        /// Parses with ParseDateTime and formats as the short month name plus day. Unparseable text
        /// becomes DateTime.MinValue and prints as "Jan 01".
        /// </summary>
        public static string ConvertMMDDYYYYDate(string dt)
        {
            DateTime dtReal = ParseDateTime(dt);
            return dtReal.ToString("MMM dd");
        }

        /// <summary>
        /// True when no character falls outside 0-9, so an empty string also counts as numeric.
        /// </summary>
        public static bool IsNumeric(string str)
        {
            Regex regex = new Regex("[^0-9]");
            return !regex.IsMatch(str);
        }

		/// <summary>
		/// True when only ASCII letters and digits appear. An empty string passes.
		/// </summary>
		public static bool IsAlphaNumeric(string str)
		{
            Regex regex = new Regex("[^a-zA-Z0-9]");
            return !regex.IsMatch(str);
		}

        /// <summary>
        /// True when no lowercase ASCII letter appears, so digits and punctuation alone count as
        /// upper case.
        /// </summary>
        public static bool IsUpper(string str)
        {
            Regex regex = new Regex("[a-z]");
            return !regex.IsMatch(str);
        }

		/// <summary>
		/// True when no uppercase ASCII letter appears.
		/// </summary>
		public static bool IsLower(string str)
		{
			Regex regex = new Regex("[A-Z]");
            return !regex.IsMatch(str);
		}

		#region parsing utilities
		/// <summary>
		/// These parsers return 0 for empty input without logging, and 0 after logging when parsing
		/// fails, including on overflow and on null. NumberStyles.Any with the invariant culture
		/// accepts signs, thousands commas, a decimal point, currency symbols and exponents.
		/// Example: "40000" overflows a short and gives 0.
		/// </summary>
		public static short ParseShort(string s)
		{
			short retVal = 0;
			try
			{
				if (s != String.Empty)
				{
					retVal = Int16.Parse(s, NumberStyles.Any, CultureInfo.InvariantCulture);
				}
			}
			catch
			{
				Logger.global.log(Level.WARNING, "ParseShort({0}) failed", s);
			}
			return retVal;
		}
		public static int ParseInteger(string s)
		{
            int retVal = 0;
			try
			{
				if (s != String.Empty)
				{
                	retVal = Int32.Parse(s, NumberStyles.Any, CultureInfo.InvariantCulture);
				}
			}
			catch
			{
				Logger.global.log(Level.WARNING, "ParseInteger({0}) failed", s);
			}
			return retVal;
		}
		public static float ParseFloat(string s)
		{
			float retVal = 0.0f;
			try
			{
				if (s != String.Empty)
				{
					retVal = Single.Parse(s, NumberStyles.Any, CultureInfo.InvariantCulture);
				}
			}
			catch
			{
				Logger.global.log(Level.WARNING, "ParseFloat({0}) failed", s);
			}
			return retVal;
		}
		public static double ParseDouble(string s)
		{
			double retVal = 0.0;
			try
			{
				if (s != String.Empty)
				{
					retVal = Double.Parse(s, NumberStyles.Any, CultureInfo.InvariantCulture);
				}
			}
			catch
			{
				Logger.global.log(Level.WARNING, "ParseDouble({0}) failed", s);
			}
			return retVal;
		}
        /// <summary>
        /// Parses with the current culture's rules. Empty input, or input that cannot be parsed,
        /// gives DateTime.MinValue, and a failure is logged.
        /// </summary>
        public static DateTime ParseDateTime(string s)
        {
            DateTime dt = DateTime.MinValue;
            try
            {
            	if (s != String.Empty)
            	{
                	dt = DateTime.Parse(s);
            	}
            }
            catch
            {
                Logger.global.log(Level.WARNING, "ParseDateTime({0}) failed", s);
            }
            return dt;
        }

        /// <summary>
        /// Parses the specified string in the specified format
        /// </summary>
        /// <example>
        /// DateTime.ParseExact(s, "yyyyMMdd", CultureInfo.InvariantCulture)
        /// </example>
        public static DateTime ParseDateTime(string s, string format)
        {
            // Like the one-argument version, but the text must match format exactly under the
            // invariant culture. A mismatch gives MinValue.
            DateTime dt = DateTime.MinValue;
            try
            {
            	if (s != String.Empty)
            	{
					dt = DateTime.ParseExact(s, format, CultureInfo.InvariantCulture);
            	}
            }
            catch
            {
                Logger.global.log(Level.WARNING, "ParseDateTime({0}, {1}) failed", s, format);
            }
            return dt;
        }
        #endregion

        #region phone number formatting
        /// <summary>
        /// Keeps only ASCII digits, in order. Example: "(555) 123-4567" gives "5551234567".
        /// </summary>
        protected static string PrepareWorkingString(string strStart)
        {
            StringBuilder sb = new StringBuilder();
            char ch;

            foreach (char c in strStart)
            {
                ch = (char)c;
                if (ch >= '0' && ch <= '9')
                {
                    sb.Append(ch);
                }
            }
            return sb.ToString();
        }
        /// <summary>
        /// Drops a leading "1", then strips non-digits. Ten digits format as 3-3-4 and seven as
        /// 3-4, and any other count returns the bare digits. Example: "1 (555) 123-4567" gives
        /// "555-123-4567".
        /// </summary>
        public static string FormatPhoneNumberDisplay(string str)
        {
            // Only a "1" at the very start of the raw text is removed. "+15551234567" keeps its
            // country digit and returns "15551234567" unformatted.
            if (str.StartsWith("1"))
            {
                str = str.Substring(1);
            }

            str = PrepareWorkingString(str);
            if (str.Length == 10)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(str.Substring(0, 3));
                sb.Append("-");
                sb.Append(str.Substring(3, 3));
                sb.Append("-");
                sb.Append(str.Substring(6));
                return sb.ToString();
            }
            if (str.Length == 7)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(str.Substring(0, 3));
                sb.Append("-");
                sb.Append(str.Substring(3));
                return sb.ToString();
            }
            return str;
        }
        /// <summary>
        /// Same "1" stripping and digit filtering as FormatPhoneNumberDisplay, without separators.
        /// </summary>
        public static string FormatPhoneNumberRaw(string str)
        {
            if (str.StartsWith("1"))
            {
                str = str.Substring(1);
            }
            return PrepareWorkingString(str);
        }

        #endregion

        /// <summary>
        /// Sends text to the given address with a delivery report requested. It returns false,
        /// after logging, if the send throws.
        /// </summary>
        public static bool SendSMSMessage(string to, string message)
        {
        	Logger.global.log(Level.INFO, "Utility.SendSMSMessage({0}, {1}) length={2}", to, message, message.Length);
			SmsMessage sms = new SmsMessage(to, message);
			bool bRetVal = false;
            try
            {
                sms.RequestDeliveryReport = true;
                sms.Send();
                bRetVal = true;
            }
            catch
            {
                Logger.global.log(Level.WARNING, "SendSMSMessage exception to={0} message={1}", to, message);
            }
            return bRetVal;
        }

		public static void Dial(string number)
		{
			// Empty numbers and the literal "none" are ignored. Letters are turned into keypad
			// digits before the phone dials.
			if (!number.Equals(String.Empty) && !number.Equals("none"))
			{
				string phoneNumber = DecodePhoneNumber(number);
				Logger.global.log(Level.INFO, "Utility.Dial({0})", phoneNumber);
                Phone phone = new Phone();
                phone.Talk(phoneNumber);
			}
		}

        /// <summary>
        /// Decodes any alpha characters in the phone number to the 
        /// member's equivalent digit.
        /// </summary>
        /// <param name="phnNumber">The phone number string to decode</param>
        /// <returns>The phone number with alpha characters decoded</returns>
        protected static string DecodePhoneNumber(string phnNumber)
        {
            // Lowercased first so both cases map. Example: "1-800-FLOWERS" becomes
            // "1-800-3569377". Characters not listed, including q, z, digits and punctuation, pass
            // through unchanged.
            char[] ca = phnNumber.ToLower().ToCharArray();
            string ans = String.Empty;

            foreach (char c in ca)
            {
                char save = c;
                switch (save)
                {
                    case 'a':
                    case 'b':
                    case 'c':
                        save = '2';
                        break;
                    case 'd':
                    case 'e':
                    case 'f':
                        save = '3';
                        break;
                    case 'g':
                    case 'h':
                    case 'i':
                        save = '4';
                        break;
                    case 'j':
                    case 'k':
                    case 'l':
                        save = '5';
                        break;
                    case 'm':
                    case 'n':
                    case 'o':
                        save = '6';
                        break;
                    case 'p':
                    case 'r':
                    case 's':
                        save = '7';
                        break;
                    case 't':
                    case 'u':
                    case 'v':
                        save = '8';
                        break;
                    case 'w':
                    case 'x':
                    case 'y':
                        save = '9';
                        break;
                }
                ans = ans + save;
            }
            return ans;
        }
        /// <summary>
        /// Lists the name and transport of each mail account from the shared Outlook session,
        /// creating that session on first use.
        /// </summary>
        public static List<OutlookAccount> GetEMailAccounts()
        {
            List<OutlookAccount> accounts = new List<OutlookAccount>();
            // The session is shared through the static session field with EMail and AddContact, so
            // only one is created.
            if (session == null)
            {
                session = new OutlookSession();
            }
            OutlookSession outlookSession = session as OutlookSession;
            foreach (EmailAccount eAccount in outlookSession.EmailAccounts)
            {
                OutlookAccount oAccount = new OutlookAccount();
                oAccount.Name = eAccount.Name;
                oAccount.Transport = eAccount.Transport;
                accounts.Add(oAccount);
            }
            return accounts;
        }
        /// <summary>
        /// The attachment is saved in the temp folder under a name with the current tick count, so
        /// repeated sends do not overwrite one another. If the attachment step fails, the message
        /// is rebuilt without it and still sent.
        /// </summary>
        public static void EMail(string account, string to, string subject, string body, Image image)
        {
            EmailMessage message = new EmailMessage();
            if (session == null)
            {
                session = new OutlookSession();
            }
            OutlookSession outlookSession = session as OutlookSession;
			try
			{
				// The image is written as a BMP to the temp folder and attached from there.
				if (image != null)
				{
            		DateTime currentDate = DateTime.Now;
	        		//Use the timestamp since new instances could mean that the file already exists
		        	string attachment = Path.Combine(Path.GetTempPath(), String.Format("{0}_{1}.bmp", "Express", currentDate.Ticks));
		            Bitmap bmp = new Bitmap(image);
	    	        bmp.Save(attachment, System.Drawing.Imaging.ImageFormat.Bmp);
					message.Attachments.Add(new Microsoft.WindowsMobile.PocketOutlook.Attachment(attachment));
				}
			}
			catch
			{
				Logger.global.warning("Utility.EMail message.Attachments.Add catch{}");
				// Starting a new message drops any partly added attachment, so the text part can
				// still be sent.
				message = new EmailMessage();
			}
			try
			{
				message.Subject = subject;
				message.BodyText = body;
				message.To.Add(new Recipient(to));
				// The account is looked up by name in the session's mail accounts. A failed lookup
				// or send shows the cannot-send message instead of throwing.
				message.Send(outlookSession.EmailAccounts[account]);
			}
            catch
            {
				Logger.global.warning("Utility.EMail message.Send catch{}");
                MessageBox.Show(SharedStrings.CannotSendEmail);
            }
        }
        /// <summary>
        /// Adds a new contact through the shared Outlook session. When businessName is empty, the
        /// address and phone go into the home fields; otherwise they go into the business fields.
        /// </summary>
        public static void AddContact(String businessName, String lastName, String firstName,
                String address, String city, String state, String zip, String phone)
        {
            if (session == null)
            {
                session = new OutlookSession();
            }
            OutlookSession outlookSession = session as OutlookSession;
            Contact Hermione = outlookSession.Contacts.Items.AddNew();
		    Hermione.CompanyName = businessName;
    		Hermione.LastName = lastName;
    		Hermione.FirstName = firstName;
    		if (businessName.Length == 0)
    		{
		    	Hermione.HomeAddressStreet = address;
		    	Hermione.HomeAddressCity = city;
		    	Hermione.HomeAddressState = state;
		    	Hermione.HomeAddressPostalCode = zip;
		    	Hermione.HomeTelephoneNumber = phone;
		    }
		    else
		    {
		    	Hermione.BusinessAddressStreet = address;
		    	Hermione.BusinessAddressCity = city;
		    	Hermione.BusinessAddressState = state;
		    	Hermione.BusinessAddressPostalCode = zip;
		    	Hermione.BusinessTelephoneNumber = phone;
    		}
		    // Saves the new contact to the store.
		    Hermione.Update();
		}
		public static int WrapStringWithUrls(Graphics g, String str, Rectangle rc, Font font, Brush brush, Font fontUrl, Brush brushUrl, ref List<UrlInfo> Urls)
		{
			char [] chrSeparators = new char[] {' ', '\r', '\n'};
            int textStart = 0;
            int urlStart = str.IndexOf("http://", 0);
            while (urlStart >= 0)
            {
                String notRelated = str.Substring(textStart, urlStart - textStart);
                // Draws the text before the link and moves rc down to where that text ended.
                rc.Y = Utility.WrapString(g, notRelated, rc, font, brush, 1, 5);
                // A link ends at the first space, CR or LF, or at the end of the string.
                int urlEnded = str.IndexOfAny(chrSeparators, urlStart);
                if (urlEnded < 0)
                {
                    urlEnded = str.Length;
                }
                UrlInfo infoUrl = new UrlInfo();
                infoUrl.Url = str.Substring(urlStart, urlEnded - urlStart);
                // The link's rectangle starts at the current Y with zero height; its height is
                // filled in after drawing.
                infoUrl.rc = new Rectangle(rc.X, rc.Y, rc.Width, 0);
                rc.Y = WrapString(g, infoUrl.Url, rc, fontUrl, brushUrl, 1, 5);
                // Height covers every row the link used, plus the multiplier gap WrapString adds
                // after it.
                infoUrl.rc.Height = rc.Y - infoUrl.rc.Y;
                Urls.Add(infoUrl);
                // Skips the character that ended the link.
                textStart = urlEnded + 1;
                if (textStart < str.Length)
                {
                    urlStart = str.IndexOf("http://", textStart);
                }
                else
                {
                    urlStart = -1;
                }
            }
            // Draws whatever text follows the last link.
            if (textStart < str.Length)
            {
                rc.Y = WrapString(g, str.Substring(textStart), rc, font, brush, 1, 5);
            }
			return rc.Y;
		}
        /// <summary>
        /// Shorter overloads fill in the normal font, a black brush, a paragraph multiplier of 2
        /// and a margin of 5.
        /// </summary>
        public static int WrapString(Graphics g, String str, Rectangle rc)
        {
            return WrapString(g, str, rc, Constants.FontNormal, Constants.BlackBrush);
        }
        public static int WrapString(Graphics g, String str, Rectangle rc, Font font)
        {
            return WrapString(g, str, rc, font, Constants.BlackBrush);
        }
        public static int WrapString(Graphics g, String str, Rectangle rc, Brush brush)
        {
            return WrapString(g, str, rc, Constants.FontNormal, brush);
        }
        public static int WrapString(Graphics g, String str, Rectangle rc, Font font, Brush brush)
        {
            return WrapString(g, str, rc, font, brush, 2, 5);
        }
		/// <summary>
		/// Draws str word by word inside rc's width less Margin on each side, using rc.Height as
		/// the line height. A word that does not fit moves to the next line. Each paragraph ends
		/// with a gap of HeightMultiplier line heights. Returns the Y below the drawn text.
		/// </summary>
		public static int WrapString(Graphics g, String str, Rectangle rc, Font font, Brush brush, int HeightMultiplier, int Margin)
		{
			// Turns the two-character text backslash-r into a real carriage return, so stored
			// strings can mark paragraph breaks.
			str = str.Replace(@"\r", "\r");

			// Only CR separates paragraphs. A LF stays inside its word.
			String[] strs = str.Split('\r');
			int rightEdge = rc.Right - Margin;
			int nextX = rc.Left + Margin;
			foreach (String line in strs)
			{
				String[] words = line.Split(' ');
				foreach (String word in words)
				{
					String newStr = word + " ";
					// The word is measured with its trailing space, which MeasureTrailingSpaces
					// keeps in the width.
					int width = g.MeasureString(newStr, font, PointF.Empty, new StringFormat(StringFormatFlags.MeasureTrailingSpaces)).ToSize().Width;
					// A word wider than the whole line still moves to a new line and is then drawn
					// past the right edge.
					if (width + nextX > rightEdge)
					{                        
						nextX = rc.Left + Margin;
						// A wrap inside a paragraph moves down one line height.
						rc.Y += rc.Height;
					}
					Rectangle rc2 = rc;
					rc2.X = nextX;
					rc2.Width = width;
					g.DrawString(newStr, font, brush, rc2);
					nextX += width;
				}
				nextX = rc.Left + Margin;
				// Example: with a line height of 16 and a multiplier of 2, the next paragraph
				// starts 32 pixels lower.
				rc.Y += HeightMultiplier * rc.Height;
			}
			return rc.Y;
		}

        #region Serializing
        /// <summary>
        /// Writes a 32-bit length and then the bitmap's BMP bytes. A null bitmap writes only a zero
        /// length, which DeserializeBitmap reads back as null.
        /// </summary>
        public static void SerializeBitmap(BinaryWriter writer, Bitmap bmp)
        {
            if (bmp == null)
            {
                writer.Write((Int32)0);
                return;
            }
            MemoryStream ms = new MemoryStream();
            bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
            writer.Write((Int32)ms.Length);
            // GetBuffer can be larger than the data, so only Length bytes are written.
            writer.Write(ms.GetBuffer(), 0, (int)ms.Length);
            ms.Close();
        }
        /// <summary>
        /// Reads the length written by SerializeBitmap. Zero gives null; otherwise that many bytes
        /// are read and decoded as a bitmap.
        /// </summary>
        public static Bitmap DeserializeBitmap(BinaryReader reader)
        {
            Int32 msLength = reader.ReadInt32();
            if (msLength == 0)
            {
                return null;
            }
            byte[] buff = reader.ReadBytes(msLength);
            if (buff != null)
            {
                MemoryStream ms = new MemoryStream(buff);
                Bitmap bmp = new Bitmap(ms);
                ms.Close();
                return bmp;
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Uses the image's top-left pixel as the transparent color. The temporary bitmap copy
        /// exists only to read that pixel and is disposed afterwards.
        /// </summary>
        public static void DrawImageTransparent(Graphics g, Image img, int x, int y)
        {                                
            Bitmap bmp = new Bitmap(img);            
            Color colorTransparent = bmp.GetPixel(0, 0);
            DrawImageTransparent(g, img, x, y, colorTransparent);
            bmp.Dispose();
        }

        /// <summary>
        /// Draws img at its own size. Pixels exactly equal to colorTransparent are skipped, since
        /// the color key's low and high bounds are the same value.
        /// </summary>
        public static void DrawImageTransparent(Graphics g, Image img, int startX, int startY, Color colorTransparent)
        {
            System.Drawing.Imaging.ImageAttributes imageAttributes = new System.Drawing.Imaging.ImageAttributes();
            imageAttributes.SetColorKey(colorTransparent, colorTransparent);  
            g.DrawImage(
                img, 
                new Rectangle(startX, startY, img.Width, img.Height), 
                0, 
                0, 
                img.Width, 
                img.Height, 
                GraphicsUnit.Pixel, 
                imageAttributes
            );                  
        }

        /// <summary>
        /// Returns the executable's directory joined with fileName using a backslash.
        /// InitializeApplication uses it to find properties.dat.
        /// </summary>
        public static string MakeLocalFilename(string fileName)
        {
            string path = String.Empty;                
            path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().ManifestModule.FullyQualifiedName);                
            // Adds the separator only when the directory does not already end with one.
            if ( path.EndsWith( "\\" ) == false )
            {
                path += "\\";
            }
            path += fileName;
            return path;
        }
        /// <summary>
        /// Builds the help address from the lowercased language and the file name, then opens it in
        /// the modal HtmlForm.
        /// </summary>
        public static void ShowHelp(string helpFileNm)
        {
            string strURL = "http://www.vendor.example/downloads/express/help/426/wm/us/<LANG>/".Replace("<LANG>", ExpressSettings.Language.ToLower()) + helpFileNm;
            BrowseToURL(strURL);
        }
        /// <summary>
        /// Opens the license page in the modal HtmlForm.
        /// </summary>
        public static void ShowEULA()
        {
            string strURL = "http://express.vendor.example/eula/eula.html".Replace("<LANG>", ExpressSettings.Language.ToLower());
            BrowseToURL(strURL);
        }

        // BrowseToURL only works on the UI thread - if this method will be called from another thread, it must be changed to
        // either show a MessageBox or post a message to the UI so it can handle this method call
        public static void BrowseToURL(string strURL)
        {
            // ShowDialog blocks until the user closes the page.
            HtmlForm hf = new HtmlForm();
            hf.URL = strURL;
            hf.ShowDialog();
        }
		/// <summary>
		/// Removes the purchase menu item from its parent once the channel with this alias is
		/// marked purchased. An unknown alias leaves the item in place.
		/// </summary>
		public static void ManagePurchaseMenuItem(MenuItem purchaseItem, string alias)
		{
			ChannelItem ci = ChannelManagement.Instance.GetChannel(alias);
			if (ci != null && ci.Purchased == true)
            {
                purchaseItem.Parent.MenuItems.Remove(purchaseItem);
            }
		}
		private static Form MenuHackForm = null;
        /// <summary>
        /// Brings the given form to the front. A null form is ignored.
        /// </summary>
        public static void AddMenuHack(Form form)
        {
            if (form == null)
            {
                return;
            }
            form.Activate();
        }
        /// <summary>
        /// One-shot timer handler that stops and disposes its timer, then assigns MenuHackForm its
        /// own menu again. If the form is null or the assignment throws, the error is logged.
        /// </summary>
        protected static void timer_Tick(object sender, EventArgs e)
        {
            Timer timer = (Timer)sender;
            if (timer != null)
            {
                timer.Enabled = false;
                timer.Dispose();
                try
                {
                    MainMenu cachedMenu = MenuHackForm.Menu;
                    MenuHackForm.Menu = cachedMenu;                    
                }
                catch
                {
                    Logger.global.warning("timer_Tick exception");
                }
            }
        }

        /// <summary>
        /// Returns true only for an invalid-login response. If the proxy is not silent, it shows
        /// the setup message and reruns InitializeExpress with forced account creation; in every
        /// case it then cancels the proxy. Other responses return false, and any "error:" text is
        /// first shown and recorded.
        /// </summary>
        public static bool HandleInvalidLogin(string sError, ProxyServerBase psBase)
        {
        	Logger.global.log(Level.WARNING, "HandleInvalidLogin, {0}", sError);
            // Both phrases must appear after the first character, since an index of 0 fails the
            // greater-than test.
            if (sError.IndexOf("This login") > 0 && sError.IndexOf("is not a valid") > 0)
            {
                if (!psBase.Silent)
                {
                    Cursor.Current = Cursors.Default;
                    string sOut = SharedStrings.SetupAccountMsg;
                    MessageBox.Show(sOut, "Express", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
					ProxyServerBase.LastError = sOut;
                    InitializeExpress(true);
                }
                // Cancels the request even in silent mode, where no message is shown and no new
                // account is set up.
                psBase.Cancel();
                return true;
			}
			else if (sError.IndexOf("error:") >= 0)
			{
				// attempt to pull a friendly reason from the response
				int nStart = sError.IndexOf("error:") + 6;
				// The reason runs up to the next "</" or to the end of the string. Example:
				// "<e>error:Bad ZIP</e>" gives "Bad ZIP".
				int nEnd = sError.IndexOf("</", nStart + 1);
				String sValue = String.Empty;
				if (nEnd != -1)
				{
					sValue = sError.Substring(nStart, nEnd - nStart);
				}
				else
				{
					sValue = sError.Substring(nStart);
				}
				// A reason equal to the last recorded error is not shown again. This also covers
				// errors set by the Notify methods.
				if (sValue != ProxyServerBase.LastError)
				{
					if (!psBase.Silent)
					{
						MessageBox.Show(sValue, "Express", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
					}
					ProxyServerBase.LastError = sValue;
				}
			}
			return false;
		}

		/// <summary>
		/// The idle timer is reset only when InitializeDeviceConfiguration has marked the device as
		/// a Pocket PC.
		/// </summary>
		public static void ResetSleepTimer()
		{
			if (Configuration.IsPocketPC)
			{
				SystemIdleTimerReset();
			}
		}

		/// <summary>
		/// Pocket PC only. Not allowing sleep sends unattended mode 1, and allowing it sends 0.
		/// </summary>
		public static void AllowDeviceSleep(bool bAllow)
		{
			if (Configuration.IsPocketPC)
			{
			    PowerPolicyNotify(Utility.PowerPolicy.PPN_UNATTENDEDMODE, bAllow ? (uint)0 : (uint)1);
			}
		}
        /// <summary>
        /// Shared OutlookSession, stored as object and created on first use by the mail and contact
        /// helpers.
        /// </summary>
        public static object session = null;
        /// <summary>
        /// Loads an embedded image by resource name from the ExpressResources assembly, which is
        /// loaded once and cached. A missing resource makes the Bitmap constructor fail, which is
        /// logged, and null is returned. A failed assembly load is not caught here.
        /// </summary>
        public static Bitmap LoadImage(String imageName)
        {            
            Bitmap bitmap = null;
            if (_resourceAssembly == null)
            {
                _resourceAssembly = Assembly.Load("ExpressResources");
            }
            try
            {
                bitmap = new Bitmap(_resourceAssembly.GetManifestResourceStream(imageName));
            }
            catch 
            {
                Logger.global.log(Level.WARNING, "LoadImage({0}) failed", imageName);
            }
        	return bitmap;	
        }

        /// <summary>
        /// Measures the specified string when drawn with the specified <see cref="Font"/>.
        /// </summary>
        /// <param name="g">This <see cref="Graphics"/> object represents the window to measure.</param>
        /// <param name="text">String to measure.</param>
        /// <param name="font"><see cref="Font"/> defines the text format of the string.</param>
        /// <param name="width">Maximum width of the string.</param>
        /// <returns>This method returns a <b>SizeF</b> structure that represents the size, in the units specified by the
        /// graphics context (typically pixels), of the string specified by the <i>text</i> parameter as drawn with the <i>
        /// font</i> parameter.</returns>
        public static SizeF MeasureString(Graphics g, string text, Font font, int width)
        {
            // DT_CALCRECT makes DrawText only compute the text's rectangle, and DT_WORDBREAK wraps
            // it at the rectangle's right edge.
            const uint DT_CALCRECT = 0x00000400; 
            const uint DT_WORDBREAK = 0x00000010;
            const uint flags = DT_CALCRECT | DT_WORDBREAK;

            // The font is selected into a separate memory DC made from g's DC, so g's own DC is
            // left unchanged.
            IntPtr hdc = g.GetHdc();
            IntPtr hdcMem = GDIPlus.CreateCompatibleDC(hdc);

            IntPtr fonthdl = font.ToHfont();
            IntPtr h = GDIPlus.SelectObject(hdcMem, fonthdl);


            GDIPlus.RECT rectangle = new GDIPlus.RECT();
            rectangle.right = width;
            // Starting rectangle for the measurement. The height comes from DrawText's return
            // value.
            rectangle.bottom = 320;

            // DrawText returns the height the wrapped text needs.
            int iHeight = GDIPlus.DrawText(hdcMem, text, text.Length, ref rectangle, flags);

            // The old font is selected back before the memory DC and the font handle are
            // deleted, and the HDC is released, so g can be used again.
            GDIPlus.SelectObject(hdcMem, h);
            GDIPlus.DeleteDC(hdcMem);
            GDIPlus.DeleteObject(fonthdl);
            g.ReleaseHdc(hdc);

            // The width returned is the width passed in, not a measured one; only the height is
            // computed.
            return new SizeF(width, iHeight);
        }

        /// <summary>
        /// When available physical memory is below the target, asks the shell to close other
        /// applications. Returns false only if that request returns nonzero.
        /// </summary>
        public static bool FreeProgramMemory()
        {
            int desiredKBytes = 5000000;            
            bool ret = true;

            if (GlobalMemoryStatus().AvailablePhysical < desiredKBytes)
            {
                // try to force some memory to free
                if (SHCloseApps(desiredKBytes) != 0)
                {
                    // bad things happen if there's not enough memory
                    // but how can you recover it?  
                    ret = false;
                }
            }

            return ret;
        }

        #region RunAtTime
        
        /// <summary>
        /// Packs dt into the 16-byte SYSTEMTIME layout CeRunAppAtTime expects. Each field is the
        /// low two bytes of BitConverter's four-byte little-endian integer, copied to its offset
        /// constant. Day of week and milliseconds are written as 0.
        /// </summary>
        private static byte[] DateTimeToSystemTime(DateTime dt) 
		{ 
            byte[] st = new byte[16];  // Sets up array for a SYSTEMTIME structure
			byte[] sh;				// to hold bytes of Int16 variable
 
			// copy all bytes to st[]
			sh = BitConverter.GetBytes(dt.Year);
			// Copying two bytes keeps the low half, which on this little-endian layout holds the
			// whole value for every field here.
			Buffer.BlockCopy(sh, 0, st, wYearOffset, 2);

			sh = BitConverter.GetBytes(dt.Month);
			Buffer.BlockCopy(sh, 0, st, wMonthOffset, 2);

			sh = BitConverter.GetBytes(0);
			Buffer.BlockCopy(sh, 0, st, wDayOfWeekOffset, 2);

			sh = BitConverter.GetBytes(dt.Day);
			Buffer.BlockCopy(sh, 0, st, wDayOffset, 2);

			sh = BitConverter.GetBytes(dt.Hour);
			Buffer.BlockCopy(sh, 0, st, wHourOffset, 2);

			sh = BitConverter.GetBytes(dt.Minute);
			Buffer.BlockCopy(sh, 0, st, wMinuteOffset, 2);

			sh = BitConverter.GetBytes(dt.Second);
			Buffer.BlockCopy(sh, 0, st, wSecondOffset, 2);

			sh = BitConverter.GetBytes(0);
			Buffer.BlockCopy(sh, 0, st, wMillisecondsOffset, 2);

            return st;
		}

		/// <summary>
		/// DateTime.MinValue is sent as a null time, which clears any pending launch of appName.
		/// Any other time is converted to SYSTEMTIME. A failed native call throws, and
		/// SetAutoUpdateNotifyHandler catches that.
		/// </summary>
		public static void RunAppAtTime(string appName, DateTime time)
		{
			byte[] systemTimeFormatted;

			if (time == DateTime.MinValue)
			{
				systemTimeFormatted = null;
			}
			else
			{
				systemTimeFormatted = DateTimeToSystemTime(time);
			}
			
			if (!CeRunAppAtTime(appName, systemTimeFormatted)) 
			{
				throw new Exception("Cannot Set Notification Handler");
			}
        }
        #endregion

        /// <summary>
        /// Static holder for a common service object. This class only stores and returns it.
        /// </summary>
        private static IProvideCommonService _IProvideCommonService = null;        
        public static IProvideCommonService CommonService
        {
            get
            {
                return _IProvideCommonService;
            }
            set
            {
                _IProvideCommonService = value;
            }
        }

		/// <summary>
		/// Applies the input mode to the control's window only when Configuration.IsWM6 is set. The
		/// current mode is read first, then replaced.
		/// </summary>
		public static void SetImeMode(Control ctl, SHIME_MODE mode)
		{
			if (Configuration.IsWM6)
			{
        		SHIME_MODE mode1;
				SHGetImeMode(ctl.Handle, out mode1);
				SHSetImeMode(ctl.Handle, mode);
			}
		}

        /// <summary>
        /// Escapes only space, colon, caret, ampersand and question mark. A space becomes '+', and
        /// the others become their %XX codes.
        /// </summary>
        public static string EncodeURL(string URL)
        {
            StringBuilder sbURL = new StringBuilder(URL);
            return EncodeURL(sbURL);
        }
        /// <summary>
        /// Changes the given StringBuilder in place and also returns its text.
        /// </summary>
        public static string EncodeURL(StringBuilder sbURL)
        {
            sbURL.Replace(" ", "+");
            sbURL.Replace(":", "%3A");
            sbURL.Replace("^", "%5E");
            sbURL.Replace("&", "%26");
            sbURL.Replace("?", "%3F");
            
            return sbURL.ToString();
        }

        #endregion
	}
}
