using System;
using System.Windows.Forms;
using RalleNix.util.logging;
using RalleNix.Miscellaneous;

namespace Assist
{
	/// <summary>
	/// Starts the Call Now list (Assist.Forms.MainForm) the way AutoUpdate starts: properties and
	/// device, then the suite's own start (account set-up on a first run, upgrade check), then the
	/// form if it may be launched.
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
                Assist.Forms.MainForm form = new Assist.Forms.MainForm();
                if (form.CanLaunch())
                {
                    Application.Run(form);
                }
            }

            RalleNix.Controls.DataEntry.RenderedControl.SaveCache();
            TaskManager.Stop();
            LogManager.getLogManager().Stop();
        }
	}
}
