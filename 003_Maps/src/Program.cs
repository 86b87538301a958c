using System;
using System.Windows.Forms;
using RalleNix.util.logging;
using RalleNix.Miscellaneous;

namespace Maps
{
	/// <summary>
	/// Starts maps and driving directions (Maps.Forms.MapRouteForm) the way AutoUpdate starts:
	/// properties and device, then the suite's own start (account set-up on a first run, upgrade
	/// check), then the form if CanLaunch, the channel's trial check, lets it.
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
                if (form.CanLaunch())
                {
                    Application.Run(form);
                }
            }

            TaskManager.Stop();
            LogManager.getLogManager().Stop();
        }
	}
}
