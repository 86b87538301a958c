/*
 * Holds process-wide static settings and device facts: platform flags, screen shape tests, DPI
 * scale factors, device identifiers and configuration properties. Identifiers come from native
 * calls into sms.dll, NAIHelper.dll and coredll.dll. ID and ESN cache their first non-empty result
 * in static fields, ESN falls back to a registry value, and NAI caches its first result even when
 * that result is empty. InitializeDPI sets the factors that ScaleX and ScaleY apply, and
 * InitializeProperties stores the dictionary that GetProperty reads. Until each of these runs,
 * scaling is 1:1 and every property is empty.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using RalleNix.util.logging;

namespace RalleNix.Miscellaneous
{
    public class Configuration
    {
        public static bool IsAppActive = true;
        public static bool IsWM6 = false;
        public static bool IsPocketPC = false;
        public static bool IsSmartphone = false;
        public static bool SupportsSmartphoneOrientation = false;
        public static bool SupportsPortraitOrientation = false;
        public static bool SupportsLandscapeOrientation = false;
        public static bool SupportsSquareOrientation = false;
        public static bool UseMultipartUpdateAll = false;
        public static bool SupportsLBS = false;

        // Win32 API Constants
        public const uint SPI_GETPLATFORMTYPE = 257;
        /// <summary>
        /// Passed to SystemParametersInfo by OEMInfo; SPI_GETPLATFORMTYPE is used the same way by
        /// PlatformType.
        /// </summary>
        public const uint SPI_GETOEMINFO = 258;

        /// <summary>
        /// Both factors stay 1 until InitializeDPI changes them.
        /// </summary>
        protected static float _ScaleX = 1.0f;
        protected static float _ScaleY = 1.0f;
        /// <summary>
        /// A value of -1 marks DPI as not yet set; InitializeDPI only acts while it is -1.
        /// </summary>
        public static float DPIx = -1;
        public static float DPIy = -1;

        /// <summary>
        /// An empty value means not yet computed. ID fills it, and ID recomputes it whenever it is
        /// still empty.
        /// </summary>
        protected static string _id = System.String.Empty;

        /// <summary>
        /// An empty value means not fetched. If every lookup yields empty, ESN tries again on its
        /// next read.
        /// </summary>
        private static string _ESN = System.String.Empty;
        /// <summary>
        /// Null means not fetched. A failed fetch stores an empty string, so NAI does not try
        /// again.
        /// </summary>
        protected static string _NAI = null;
        /// <summary>
        /// Null until InitializeProperties runs, and GetProperty returns empty in that state.
        /// </summary>
        protected static System.Collections.Generic.Dictionary<string, string> config_properties = null;

        [DllImport("sms.dll")]
        private static extern int SmsGetPhoneNumber(byte[] psmsaAddress);

        [DllImport("naihelper.dll")]
        protected static extern void GetESN(StringBuilder esn, int size);

        [DllImport("NAIHelper.dll", SetLastError = true)]
        public static extern void InitializeNAI();

        [DllImport("NAIHelper.dll", SetLastError = true)]
        public static extern void GetNAI(StringBuilder nai, int size);

        [DllImport("coredll.dll", SetLastError = true)]
        private static extern int SystemParametersInfo(uint uiAction, uint uiParam, StringBuilder pvParam, int fWinIni);

        [DllImport("coredll.dll")]
        private static extern int GetDeviceUniqueID([In, Out] byte[] appdata, int cbApplictionData, int dwDeviceIDVersion, [In, Out] byte[] deviceIDOuput, out UInt32 pcbDeviceIDOutput);

        /// <summary>
        /// Deletes whichever of these fixed paths exist and skips the rest.
        /// </summary>
        public static void CleanupExpressCabFile()
        {
            String[] cabs = new String[7] {
                "\\My Documents\\express_wm5.arm.CAB",
                "\\My Documents\\express_2003.arm.CAB",
                "\\My Documents\\express_wm5.CAB",
                "\\My Documents\\Express.cab",
                "\\My Documents\\OnDemand.cab",
                "\\Express.cab",
                "\\OnDemand.cab"
            };

            foreach (String cab in cabs)
            {
                if (System.IO.File.Exists(cab))
                {
                    System.IO.File.Delete(cab);
                }
            }
        }

        public static string ID
        {
            get
            {
                if (_id.Length == 0)
                {
                    // Uses the phone number when a phone radio is present and the hashed device ID
                    // otherwise. If the phone number comes back empty, nothing is cached.
                    if (HasPhone)
                    {
                        _id = PhoneNumber;
                    }
                    else
                    {
                        _id = GetDeviceID();
                    }
                }

                return _id;
            }
        }

        public static string PhoneNumber
        {
            get
            {
                String PhoneNum = String.Empty;
                try
                {
                    // The text is read as UTF-16 from byte 4 for 512 bytes, which is up to 256
                    // characters.
                    byte[] buffer = new byte[518];

                    int sms = SmsGetPhoneNumber(buffer);
                    // Only a zero return is treated as success; anything else leaves the result
                    // empty.
                    if (sms == 0)
                    {
                        // Get the valid bytes from the buffer
                        String fullNumber = System.Text.Encoding.Unicode.GetString(buffer, 4, 512);

                        // Find the end of the string by looking for the first \0 char
                        int end = fullNumber.IndexOf('\0');

                        // Cuts the text at the first null character. If there is none, all 256
                        // characters are kept.
                        if (end > -1)
                        {
                            fullNumber = fullNumber.Substring(0, end);
                        }
                        PhoneNum = Utility.FormatPhoneNumberRaw(fullNumber);
                    }
                }
                catch
                {
                    // Any exception, including one from loading the native library, is logged and
                    // the result stays empty.
                    RalleNix.util.logging.Logger.global.warning("Configuration.PhoneNumber exception");
                }
                return PhoneNum;
            }
        }

        public static string ESN
        {
            get
            {
                if (_ESN == System.String.Empty)
                {
                    try
                    {
                        StringBuilder esn = new StringBuilder(256);
                        Configuration.GetESN(esn, esn.Capacity);
                        _ESN = esn.ToString();
                        // Only results longer than 10 characters have every "0x" removed; a result
                        // of 10 characters or fewer keeps it.
                        if (_ESN.Length > 10)
                        {
                            _ESN = _ESN.Replace("0x", "");
                        }
                        if (_ESN.Equals(System.String.Empty))
                        {
                            // When the native call gives nothing, the ESN falls back to the
                            // ExpressESN value under this HKLM key. If the key is missing, the ESN
                            // stays empty.
                            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine;
                            Microsoft.Win32.RegistryKey subkey = key.OpenSubKey("Software\\Dranerel\\Express\\Preferences");
                            if (subkey != null)
                            {
                                _ESN = (String)subkey.GetValue("ExpressESN", System.String.Empty);
                                subkey.Close();
                            }
                        }
                        Logger.global.log(Level.INFO, "ESN = {0}", new Object[] { _ESN });
                    }
                    catch
                    {
                        RalleNix.util.logging.Logger.global.warning("Configuration.ESN exception");
                    }
                }

                return _ESN;
            }
        }

        public static string NAI
        {
            get
            {
                if (_NAI == null)
                {
                    try
                    {
                        // InitializeNAI runs before GetNAI on the first read, and again on a later
                        // read only if the earlier attempt was never stored.
                        InitializeNAI();
                        StringBuilder nai = new StringBuilder(256);
                        Configuration.GetNAI(nai, nai.Capacity);
                        _NAI = nai.ToString();
                        Logger.global.log(Level.INFO, "NAI = {0}", new Object[] { _NAI });
                    }
                    catch
                    {
                        RalleNix.util.logging.Logger.global.warning("Configuration.NAI exception");
                        _NAI = String.Empty;
                    }
                }
                return _NAI;
            }
        }

        public static String OEMInfo
        {
            get
            {
                StringBuilder buf = new StringBuilder();
                if (IsPocketPC)
                {
                    // The prefix depends only on IsPocketPC, so smartphones and any other platform
                    // get "wmmsp-".
                    buf.Append("wmppc-");
                }
                else
                {
                    buf.Append("wmmsp-");
                }

                StringBuilder param = new StringBuilder(128);

                // The size is passed as capacity * 2, which is 256 for a 128-character buffer. The
                // OEM text is appended only when the call returns non-zero, so a failed call
                // leaves just the prefix.
                int result = SystemParametersInfo(SPI_GETOEMINFO, (uint)(param.Capacity * 2), param, 0);
                if (result != 0)
                {
                    buf.Append(param.ToString());
                }

                return buf.ToString();
            }
        }

        public static bool UseMotoQLogic
        {
            get
            {
                // True only for an exact 320 by 240 screen.
                return Screen.PrimaryScreen.Bounds.Width == 320 && Screen.PrimaryScreen.Bounds.Height == 240;
            }
        }

        public static bool IsHiResScreen
        {
            get
            {
                // A portrait screen counts as high resolution above 240 pixels wide, and a
                // landscape screen above 320 wide. For example, 480x640 is true and 320x240 is
                // false. A square screen is always false here.
                if (IsPortraitScreen)
                {
                    if (Screen.PrimaryScreen.Bounds.Width > 240)
                    {
                        return true;
                    }
                }

                if (IsLandscapeScreen)
                {
                    if (Screen.PrimaryScreen.Bounds.Width > 320)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public static bool IsSquareScreen
        {
            get
            {
                return Screen.PrimaryScreen.Bounds.Width == Screen.PrimaryScreen.Bounds.Height;
            }
        }

        public static bool IsSquareScreenEx
        {
            get
            {
                if (Screen.PrimaryScreen.Bounds.Width == Screen.PrimaryScreen.Bounds.Height)
                {
                    // Square and wider than 240, so 480x480 is true and 240x240 is false.
                    return Screen.PrimaryScreen.Bounds.Width > 240;
                }

                return false;
            }
        }

        public static bool IsPortraitScreen
        {
            get
            {
                return Screen.PrimaryScreen.Bounds.Width < Screen.PrimaryScreen.Bounds.Height;
            }
        }

        public static bool IsLandscapeScreen
        {
            get
            {
                return Screen.PrimaryScreen.Bounds.Width > Screen.PrimaryScreen.Bounds.Height;
            }
        }

        public static string PlatformType
        {
            get
            {
                StringBuilder param = new StringBuilder(128);
                // Unlike OEMInfo, the call's return value is not checked; whatever the buffer
                // holds is returned.
                SystemParametersInfo(SPI_GETPLATFORMTYPE, (uint)(param.Capacity * 2), param, 0);

                return param.ToString();
            }
        }

        public static bool SupportsPortLand
        {
            get
            {
                return SupportsLandscapeOrientation && SupportsPortraitOrientation;
            }
        }

        public static bool HasPhone
        {
            get
            {
                return Microsoft.WindowsMobile.Status.SystemState.PhoneRadioPresent;
            }
        }

        public static int ScaleX(int val)
        {
            // The product is truncated. For example, ScaleX(5) gives 10 at a factor of 2 and 12 at
            // a factor of 2.5.
            return (int)(val * _ScaleX);
        }

        public static int ScaleY(int val)
        {
            return (int)(val * _ScaleY);
        }

        public static void InitializeDPI(float dpiX, float dpiY)
        {
            // Only the first call takes effect; later calls with other values are ignored.
            if (DPIx == -1)
            {
                DPIx = dpiX;
                DPIy = dpiY;

                _ScaleX = DPIx / 96.0f;
                _ScaleY = dpiY / 96.0f;

                // Factors below 2 snap to 1, so scaling starts only at 192 DPI or more. For
                // example, 96 gives 1, 144 gives 1.5 which becomes 1, and 192 gives 2.
                if (_ScaleX < 2)
                    _ScaleX = 1;

                if (_ScaleY < 2)
                    _ScaleY = 1;
            }
        }

        public static string ToHexString(byte[] data)
        {
            StringBuilder buf = new StringBuilder();

            for (int pos = 0; pos < data.Length; ++pos)
            {
                int i = (int)data[pos];
                // Each byte is written in hex without zero padding, so 10 becomes "A" and 255
                // becomes "FF", and the output length varies with the data.
                buf.Append(i.ToString("X"));
            }

            return buf.ToString();
        }

        public static string GetDeviceID()
        {
            int appDataLength = "Pocket Express".Length;
            byte[] appData = new byte[appDataLength];
            int pos = 0;

            for (pos = 0; pos < appDataLength; ++pos)
            {
                // Each character of "Pocket Express" is cast to a byte, which gives the 14 bytes
                // of application data passed to GetDeviceUniqueID.
                appData[pos] = (byte)"Pocket Express"[pos];
            }

            byte[] deviceIDOutput = new byte[20];
            UInt32 cbDeviceIDOutput = 20;
            int fCache = GetDeviceUniqueID(appData, appDataLength, 1, deviceIDOutput, out cbDeviceIDOutput);

            // All 20 bytes of the output buffer are converted to hex, whatever length
            // GetDeviceUniqueID reports in cbDeviceIDOutput.
            return ToHexString(deviceIDOutput);
        }

        public static void InitializeProperties(System.Collections.Generic.Dictionary<string, string> properties)
        {
            // Each key that is present with a non-empty value overrides its Constants field;
            // missing or empty keys leave the existing value in place.
            config_properties = properties;
            String prop = String.Empty;

            prop = GetProperty("refid");
            if (prop != String.Empty)
            {
                Constants.Ref_Id = prop;
            }

            prop = GetProperty("sn");
            if (prop != String.Empty)
            {
                Constants.SN = prop;
            }

            prop = GetProperty("displaypremiuminfo");
            if (prop != String.Empty)
            {
                // The displaypremiuminfo and test values are converted with Utility.ParseInteger
                // before being stored.
                Constants.DisplayPremiumInfo = Utility.ParseInteger(prop);
            }

            prop = GetProperty("test");
            if (prop != String.Empty)
            {
                Constants.SupportTestFlag = Utility.ParseInteger(prop);
            }

            prop = GetProperty("appendurl");
            if (prop != String.Empty)
            {
                // Every "&eq;" in the stored value is turned into "=".
                Constants.AppendURL = prop.Replace("&eq;", "=");
            }

            prop = GetProperty("contentserver");
            if (prop != String.Empty)
            {
                Constants.ContentServer = prop;
            }
        }

        public static string GetProperty(string key)
        {
            // Returns empty both when the key is missing and when no dictionary is set, so callers
            // cannot tell these apart from an empty stored value.
            String prop = String.Empty;

            if (config_properties != null)
            {
                if (config_properties.ContainsKey(key))
                {
                    prop = config_properties[key];
                }
            }

            return prop;
        }
    }
}
