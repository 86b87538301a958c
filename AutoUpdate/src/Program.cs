/*
 * Main runs one unattended auto-update pass. If radio, battery or call state rules it out, it
 * reschedules itself a few minutes later. Otherwise it schedules the next regular run and closes
 * the suite's running windows. It then passes one SupercallProxyServer through every enabled
 * channel, sends it and saves the caches. A 15-minute threading timer kills the process if the
 * pass hangs, and both branches disarm it before the normal exit. Device sleep is blocked for the
 * pass and allowed again at the end of Main or in KillProcess.
 */
using System.Diagnostics;
using System.Threading;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RalleNix.util.logging;
using RalleNix.Data;
using RalleNix.Miscellaneous;
using RalleNix.Server.Supercall;
using RalleNix.util;
using Microsoft.Win32;

using Microsoft.WindowsMobile.Status;

namespace AutoUpdate
{
	class Program
	{



        /// <summary>
        /// Armed in Main. Change(-1, -1) disarms it once the pass has finished, so KillProcess no
        /// longer fires.
        /// </summary>
        private static System.Threading.Timer TimeOut = null;
        private static Logger logger = LogManager.getLogManager().getLogger("Autoupdate");

        static void Main(string[] args)
        {
            logger.info("Main()");
            Configuration.IsPocketPC = (Configuration.PlatformType.Equals("PocketPC", StringComparison.OrdinalIgnoreCase)) ? true : false;

            // Both the end of Main and KillProcess turn sleep back on.
            Utility.AllowDeviceSleep(false);

            // Fires KillProcess once after 15 minutes; the negative period keeps it from
            // repeating.
            TimeOut = new System.Threading.Timer(new TimerCallback(KillProcess), null, new TimeSpan(0, 15, 0), new TimeSpan(-1));
            logger.info("KillProcessDelegate set for 15 minutes");

            // ExpressSettings must be loaded here, because the ScheduleUpdate_ methods read their
            // plugins from it.
            Initialize();

            
            // Retry delay in minutes. Later checks overwrite earlier ones, so no connectivity plus
            // low battery gives 360, and a call alone keeps 5.
            int timeouttime = 5;
            // True means the update may run now; any failing check below clears it.
            bool NCP = true;

            if((SystemState.PhoneRadioOff) && SystemState.ConnectionsNetworkCount==0 && (SystemState.CradlePresent == false))
            {
                logger.warning("NO conectivity during autoupdate.");
                timeouttime = 30;
                NCP = false;
            }
            if((int)SystemState.PowerBatteryStrength <=21)
            {
                logger.warning("LOW battery state during autoupdate.");
                timeouttime = 360;
                NCP = false;
            }
            if(SystemState.PhoneCallTalking || SystemState.PhoneActiveCallCount>0)
            {
                logger.warning("OTP state during autoupdate.");

                NCP = false;
            }
            if (NCP == false)
            {
                // The handler is called first with DateTime.MinValue and then with now plus
                // timeouttime, e.g. 10:00 plus 30 gives 10:30.
                DateTime time_now = DateTime.Now;
                Utility.SetAutoUpdateNotifyHandler(true, DateTime.MinValue);
                time_now = time_now.AddMinutes(timeouttime);

                Utility.SetAutoUpdateNotifyHandler(true, time_now);

                if (TimeOut != null)
                {
                    TimeOut.Change(-1, -1);
                }
                logger.log(Level.WARNING, "Try again in {0} minutes.", timeouttime);

            }
            else
            {           
            
            logger.info("Autoupdate - calling Utility.CalcNextAutoUpdateTime(true)");
            // Scheduled before CloseRunningPrograms, so the next run is set whether or not this
            // update goes ahead.
            Utility.CalcNextAutoUpdateTime(true);

            // Cancel on ExpressRunningForm leaves the update to that next run.
            if (CloseRunningPrograms())
            {
                UpdateDraroDorChannles();
            }
            
            if (TimeOut != null)
            {
                TimeOut.Change(-1, -1);


            }
            // Runs whether or not the channels were updated.
            SaveToCache();
            }


            Utility.AllowDeviceSleep(true);
            TaskManager.Stop();
            logger.info("AutoUpdate process exiting");
            // Logging stops last, after the final exit message.
            LogManager.getLogManager().Stop();
        }

        /// <summary>
        /// Timer callback on a pool thread. Main's own cleanup will not run after the kill, so
        /// sleep is re-enabled here first.
        /// </summary>
        private static void KillProcess(object sender)
        {
            logger.info("KillProcess() invoked");
            Utility.AllowDeviceSleep(true);
            Process currentProcess = Process.GetCurrentProcess();

            if (currentProcess != null)
            {
                currentProcess.Kill();
            }

        }

        /// <summary>
        /// The suite's programs list their open channel forms under CommonService.REG_RUNNING. With
        /// one listed, ExpressRunningForm counts down first. Continue or the timeout posts WM_CLOSE
        /// (0x10, as Utility.CloseSplashForm does) to each listed form every half second, for at
        /// most 15 s, until its program has left the list: a form takes WM_CLOSE as Back until it
        /// is at its first view. False when the user cancels.
        /// </summary>
        private static bool CloseRunningPrograms()
        {
            // The registry is reread on every pass. A program that has removed its entry stops
            // receiving messages, and an empty list ends the loop.
            for (int i = 0; i < 30; i++)
            {
                List<string> windows = new List<string>();
                RegistryKey key = Registry.LocalMachine.OpenSubKey(CommonService.REG_RUNNING);
                if (key != null)
                {
                    foreach (string channel in key.GetValueNames())
                    {
                        windows.Add((string)key.GetValue(channel));
                    }
                    key.Close();
                }
                if (windows.Count == 0)
                {
                    break;
                }
                // Asks only on the first pass that finds entries; later passes post without
                // asking. On Cancel, nothing is posted.
                if (i == 0 && new ExpressRunningForm().ShowDialog() != DialogResult.OK)
                {
                    logger.info("Auto-Update cancelled: a program of the suite is running");
                    return false;
                }
                foreach (string window in windows)
                {
                    logger.log(Level.INFO, "Closing window {0}", window);
                    // Each registry value holds a window handle as text, parsed to an integer.
                    Microsoft.WindowsCE.Forms.Message message = Microsoft.WindowsCE.Forms.Message.Create(
                        (IntPtr)Utility.ParseInteger(window), 0x10, IntPtr.Zero, IntPtr.Zero);
                    Microsoft.WindowsCE.Forms.MessageWindow.PostMessage(ref message);
                }
                Thread.Sleep(500);
            }
            // Also true when entries remain after the 30 passes, so the update then runs anyway.
            return true;
        }

        #region Update all content

        /// <summary>
        /// Each ScheduleUpdate_ method passes the shared proxy to its channel's UpdateAll only when
        /// the plugin is registered and its Update flag is set. A missing plugin is skipped.
        /// </summary>
        private static void ScheduleUpdate_Money(SupercallProxyServer ps)
        {
            RegisteredPlugin money = ExpressSettings.Instance.GetPlugin(@"STOCKS");
            if ((money != null) && (money.Update))
            {
                MoneySettings.Instance.UpdateAll(ps);
            }
        }

        private static void ScheduleUpdate_News(SupercallProxyServer ps)
        {
            RegisteredPlugin news = ExpressSettings.Instance.GetPlugin(@"NEWS");
            if ((news != null) && (news.Update))
            {
                NewsSettings.Instance.UpdateAll(ps);
            }
        }

        private static void ScheduleUpdate_Showbiz(SupercallProxyServer ps)
        {
            RegisteredPlugin showbiz = ExpressSettings.Instance.GetPlugin(@"SHOWBIZ");
            if ((showbiz != null) && (showbiz.Update))
            {
                ShowbizSettings.Instance.UpdateAll(ps);
            }
        }

        private static void ScheduleUpdate_Weather(SupercallProxyServer ps)
        {
            RegisteredPlugin weather = ExpressSettings.Instance.GetPlugin(@"WEATHER");
            if ((weather != null) && (weather.Update))
            {
                WeatherCache.Instance.UpdateAll(ps);
            }
        }

        private static void ScheduleUpdate_Sports(SupercallProxyServer ps)
        {
            RegisteredPlugin sports = ExpressSettings.Instance.GetPlugin(@"SPORTS");
            if ((sports != null) && (sports.Update))
            {
                SportsSettings.Instance.UpdateAll(ps);
            }
        }


        private static void ScheduleUpdate_Travel(SupercallProxyServer ps)
        {
            RegisteredPlugin travel = ExpressSettings.Instance.GetPlugin(@"TRAVEL");
            if ((travel != null) && (travel.Update))
            {
                TravelSettings.Instance.UpdateAll(ps);
            }
        }

        private static void UpdateDraroDorChannles()
        {
            logger.entering("Autoupdates", "UpdateDraroDorChannles");

            // This one proxy goes to every channel's UpdateAll and then to HandleProcess.
            SupercallProxyServer superCall = new SupercallProxyServer();
            superCall.AutoUpdate = true;


            ScheduleUpdate_News(superCall);
            ScheduleUpdate_Weather(superCall);
            ScheduleUpdate_Money(superCall);
            ScheduleUpdate_Showbiz(superCall);
            ScheduleUpdate_Travel(superCall);
            ScheduleUpdate_Sports(superCall);
            HandleProcess(superCall);
        }

        /// <summary>
        /// Any exception in Process or ProcessResponse is logged and swallowed, so Main still
        /// disarms the watchdog and saves the caches. ProcessResponse runs only when Process left a
        /// dataStream.
        /// </summary>
        static void HandleProcess(SupercallProxyServer ps)
        {
            logger.entering("Autoupdates", "HandleProcess");

            try
            {
                ps.Silent = true;
                ps.Process();
                if (ps.dataStream != null)
                {
                    logger.info("ps.ProcessResponse()");
                    ps.ProcessResponse();
                }
            }
            catch
            {
                logger.severe("\t caught exception");
            }
        }
#endregion Update all content

        private static void Initialize()
        {
            logger.info("Initialize()");

            Utility.InitializeApplication(0, 0);
            ExpressSettings.LoadFromCache();
        }

        /// <summary>
        /// Called only from the update branch of Main, not when the pass is rescheduled.
        /// </summary>
        private static void SaveToCache()
        {
            logger.entering("Autoupdate", "SaveToCache");

            MoneySettings.SaveToCache();
            NewsSettings.SaveToCache();
            NewsItemsCache.SaveToCache();
            WeatherCache.SaveToCache();
            SportsSettings.SaveToCache();
            SportsCache.SaveToCache();
            ShowbizSettings.SaveToCache();
            TravelSettings.SaveToCache();
            logger.exiting("Autoupdate", "SaveToCache");
        }
    }
}
