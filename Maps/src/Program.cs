using System;
using System.Windows.Forms;
using RalleNix.util.logging;
using RalleNix.Miscellaneous;

namespace Maps
{
	/// <summary>
	/// Starts maps and driving directions (Maps.Forms.MapRouteForm) the way AutoUpdate starts:
	/// properties and device, then the suite's own start (account set-up on a first run, upgrade
	/// check), then the form if CanLaunch, the channel's trial check, lets it. Given an address,
	/// Maps opens on it the way the shell did: Maps.exe "address" [country] maps it (MapAddress),
	/// Maps.exe -route "address" [country] opens the directions to it (RouteAddress); both make
	/// the trial check themselves.
	/// </summary>
	class Program
	{
        [STAThread]
        static void Main(string[] args)
        {
            Utility.InitializeApplication(Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height);
            // The library's common service stands in for the shell that handed one in.
            Utility.CommonService = new CommonService();

            // InitializeExpress loads the settings; below 0 the set-up was cancelled or failed.
            if (Utility.InitializeExpress(false) >= 0)
            {
                Maps.Forms.MapRouteForm form = new Maps.Forms.MapRouteForm();
                if (args.Length > 0)
                {
                    Open(form, args);
                }
                else if (form.CanLaunch())
                {
                    Application.Run(form);
                }
            }

            RalleNix.Controls.DataEntry.RenderedControl.SaveCache();
            TaskManager.Stop();
            LogManager.getLogManager().Stop();
        }

        /// <summary>
        /// [-route] address [country code]; the country defaults as the form's own default does.
        /// </summary>
        static void Open(Maps.Forms.MapRouteForm form, string[] args)
        {
            bool route = args[0] == "-route";
            int at = route ? 1 : 0;
            string address = args.Length > at ? args[at] : String.Empty;
            string country = args.Length > at + 1 ? args[at + 1] : String.Empty;

            if (route)
                form.RouteAddress(address, country, true);
            else
                form.MapAddress(address, country);
        }
	}
}
