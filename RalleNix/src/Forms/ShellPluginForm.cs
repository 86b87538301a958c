/*
 * A two-step prompt that first asks whether to turn on a home shell screen with news, stocks and
 * weather, and then whether to switch automatic updates to every four hours. Two rendered panels
 * share the form; SetViewType shows the one for the current step and records it in ViewType, which
 * both menu handlers read to decide what Yes or No means. Load fills both panels with Pocket PC or
 * other-platform text before showing the starting step. The result reaches the caller through
 * DialogResult: OK after the last accepted step, Cancel on No.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RalleNix.Data;
using RalleNix.Miscellaneous;
using RalleNix.Controls.DataEntry;

namespace RalleNix.Forms
{
    internal class ShellPluginForm : BaseForm
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MainMenu mainMenu1;
        private MenuItem menuItemYes;
        private MenuItem menuItemNo;
        private RenderedControl ctrlShellScreen;
        private RenderedControl ctrlAutoUpdate;

        public enum ViewTypes
        {
            ShellScreen,
            AutoUpdate,
        }

        /// <summary>
        /// Current step of the prompt; set by the constructor, applied to the panels in Load, and
        /// changed only through SetViewType afterwards.
        /// </summary>
        private ViewTypes ViewType;

	    protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if( components != null )
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

		#region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItemYes = new System.Windows.Forms.MenuItem();
            this.menuItemNo = new System.Windows.Forms.MenuItem();
            this.ctrlShellScreen = new RalleNix.Controls.DataEntry.RenderedControl();
            this.ctrlAutoUpdate = new RalleNix.Controls.DataEntry.RenderedControl();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItemYes);
            this.mainMenu1.MenuItems.Add(this.menuItemNo);
            // 
            // menuItemYes
            // 
            this.menuItemYes.Click += new System.EventHandler(this.menuItemYes_Click);
            // 
            // menuItemNo
            // 
            this.menuItemNo.Click += new System.EventHandler(this.menuItemNo_Click);
            // 
            // ctrlShellScreen
            // 
            this.ctrlShellScreen.Location = new System.Drawing.Point(0, 59);
            this.ctrlShellScreen.Name = "ctrlShellScreen";
            this.ctrlShellScreen.Size = new System.Drawing.Size(105, 109);
            this.ctrlShellScreen.TabIndex = 2;
            this.ctrlShellScreen.Location = new System.Drawing.Point(108, 59);
            this.ctrlShellScreen.Name = "ctrlAutoUpdate";
            this.ctrlShellScreen.Size = new System.Drawing.Size(105, 109);
            this.ctrlShellScreen.TabIndex = 3;
            // 
            // ShellPluginForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.Controls.Add(this.ctrlShellScreen);
            this.Controls.Add(this.ctrlAutoUpdate);
            this.KeyPreview = true;
            this.Location = new System.Drawing.Point(0, 0);
            this.Menu = this.mainMenu1;
            this.Name = "ShellPluginForm";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.ShellPluginForm_Load);
            this.ResumeLayout(false);

        }
		#endregion

        /// <summary>
        /// Starts at the shell screen question.
        /// </summary>
        public ShellPluginForm() : this(ViewTypes.ShellScreen)
        {
        }

        public ShellPluginForm(ViewTypes vt)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            LocalizeForm();
            // Only stored here; the panels become visible in Load, once their text has been added.
            ViewType = vt;
        }

        private void LocalizeForm()
        {
            this.menuItemYes.Text = SharedStrings.Yes;
            this.menuItemNo.Text = SharedStrings.No;
        }

        private void ShellPluginForm_Load(object sender, System.EventArgs e)
        {
            this.ctrlShellScreen.Dock = DockStyle.Fill;
            this.ctrlShellScreen.AutoScroll = false;
            this.ctrlAutoUpdate.Dock = DockStyle.Fill;
            this.ctrlAutoUpdate.AutoScroll = false;

            string sTitle = string.Empty;
            string lText = string.Empty;
            // Each platform gets its own title and body text; the same check picks the auto-update
            // text further down.
            if(Configuration.IsPocketPC)
            {
                sTitle = SharedStrings.ShellScreenStatic1;
                lText = SharedStrings.ShellScreenStatic3;
            }
            else
            {
                sTitle = SharedStrings.ShellScreenStatic2;
                lText = SharedStrings.ShellScreenStatic4;
            }
            this.ctrlShellScreen.AddStatic(sTitle, true, System.Drawing.Color.Blue);
            this.ctrlShellScreen.AddHalfLine();
            this.ctrlShellScreen.AddStatic(lText, false, System.Drawing.Color.Black);

            if (Configuration.IsPocketPC)
            {
                ctrlAutoUpdate.AddStatic(SharedStrings.ShellAUStatic1);
            }
            else
            {
                ctrlAutoUpdate.AddStatic(SharedStrings.ShellAUStatic2);
            }
            ctrlAutoUpdate.AddHalfLine();
            ctrlAutoUpdate.AddStatic(SharedStrings.ShellAUStatic3, true, Color.Blue);

            // Applied last, so the panel being shown already holds its content.
            SetViewType(this.ViewType);
        }

        /// <summary>
        /// Yes on the shell screen enables the shell and then either moves to the auto-update
        /// question or closes; Yes on the auto-update question sets the four-hour interval and
        /// closes with OK.
        /// </summary>
        private void menuItemYes_Click(object sender, System.EventArgs e)
        {
            switch (this.ViewType)
            {
                case ViewTypes.ShellScreen:
                    {
                        HomeSettings.ShowNews = true;
                        HomeSettings.ShowStocks = true;
                        HomeSettings.ShowWeather = true;
                        // An existing location is kept; otherwise the first non-null, cached
                        // weather-forecast item is used, and if none qualifies the location stays
                        // empty.
                        if (HomeSettings.WeatherLocation.Length == 0)
                        {
                            for (int i = 0; i < WeatherCache.Instance.Items.Count; i++)
                            {
                                LocationItem lt = WeatherCache.Instance.Items[i];
                                if (lt != null && lt.CacheAvailable &&
                                    lt.LocType == LocationItem.LocationTypeEnum.WeatherForecast)
                                {
                                    HomeSettings.WeatherLocation = lt.LocationDesc;
                                    break;
                                }
                            }
                        }
                        HomeSettings.CheckChannelStatus();
                        HomeSettings.SaveToCache();
                        HomeSettings.EnableShellScreen(true);

                        // The second question is skipped when the interval is already every four
                        // hours, e.g. a user already on that setting gets OK straight after the
                        // shell is enabled.
                        if (ExpressSettings.AutoUpdateType != ExpressSettings.AutoUpdateTypes.Every4Hours)
                        {
                            SetViewType(ViewTypes.AutoUpdate);
                        }
                        else
                        {
                            this.DialogResult = DialogResult.OK;
                        }

                        break;
                    }
                case ViewTypes.AutoUpdate:
                    {
                        ExpressSettings.AutoUpdateType = ExpressSettings.AutoUpdateTypes.Every4Hours;
                        // Runs after the type change so the next update is scheduled for the
                        // new setting.
                        Utility.CalcNextAutoUpdateTime(true);
                        this.DialogResult = DialogResult.OK;
                        break;
                    }
            }
        }

        /// <summary>
        /// On the auto-update step No leaves the update setting alone, but the form still closes
        /// with Cancel even though the shell screen was enabled on the step before.
        /// </summary>
        private void menuItemNo_Click(object sender, System.EventArgs e)
        {
            if (this.ViewType == ViewTypes.ShellScreen)
            {
                HomeSettings.ShowNews = false;
                HomeSettings.ShowStocks = false;
                HomeSettings.ShowWeather = false;
                HomeSettings.SaveToCache();
                HomeSettings.EnableShellScreen(false);
            }
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Both panels are hidden first so that only the matching one ends up visible; ViewType is
        /// updated last, so the next menu click acts on the new step.
        /// </summary>
        protected void SetViewType(ViewTypes type)
        {
            this.ctrlShellScreen.Visible = false;
            this.ctrlAutoUpdate.Visible = false;

            switch (type)
            {
                case ViewTypes.ShellScreen:
                    this.ctrlShellScreen.Visible = true;
                    break;
                case ViewTypes.AutoUpdate:
                    this.ctrlAutoUpdate.Visible = true;
                    break;
            }

            this.ViewType = type;
        }
    }
}
