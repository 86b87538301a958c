// Stand-in for Microsoft.WindowsMobile.Status (SystemState): the device state the programs read.
// A normal device (radio present and on, one network, no cradle, battery 100, no call) unless the
// run sets one of these environment variables:
//   WM_STATUS_RADIOPRESENT=0   no phone radio         WM_STATUS_RADIOOFF=1   radio switched off
//   WM_STATUS_NETWORKS=<n>     network connections    WM_STATUS_CRADLE=1     device in its cradle
//   WM_STATUS_BATTERY=<n>      battery strength 0-100 WM_STATUS_CALL=<n>     calls active (n > 0: talking)
using System;

namespace Microsoft.WindowsMobile.Status
{
    /// <summary>
    /// Each property reads its environment variable on every call.
    /// </summary>
    public static class SystemState
    {
        public static bool PhoneRadioPresent
        {
            get { return Setting("WM_STATUS_RADIOPRESENT", 1) != 0; }
        }

        public static bool PhoneRadioOff
        {
            get { return Setting("WM_STATUS_RADIOOFF", 0) != 0; }
        }

        public static int ConnectionsNetworkCount
        {
            get { return Setting("WM_STATUS_NETWORKS", 1); }
        }

        /// <summary>
        /// All connections: the networks plus the desktop connection a cradle gives.
        /// </summary>
        public static int ConnectionsCount
        {
            get { return ConnectionsNetworkCount + (CradlePresent ? 1 : 0); }
        }

        public static bool CradlePresent
        {
            get { return Setting("WM_STATUS_CRADLE", 0) != 0; }
        }

        public static int PowerBatteryStrength
        {
            get { return Setting("WM_STATUS_BATTERY", 100); }
        }

        public static bool PhoneCallTalking
        {
            get { return PhoneActiveCallCount > 0; }
        }

        public static int PhoneActiveCallCount
        {
            get { return Setting("WM_STATUS_CALL", 0); }
        }

        private static int Setting(string name, int normal)
        {
            int value;
            if (int.TryParse(Environment.GetEnvironmentVariable(name), out value))
            {
                return value;
            }
            return normal;
        }
    }
}
