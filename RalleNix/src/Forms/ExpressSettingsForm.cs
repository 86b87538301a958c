/*
 * Runs a tabbed settings dialog. Each tab's fields are built the first time the tab is shown,
 * through SetViewType and CreateControls, and each built screen is added once to ScreensVisited.
 * When the dialog closes with OK, the Closing handler commits open editors and calls the Save
 * method of each visited screen, then writes ExpressSettings to its cache. Auto-update schedules
 * are edited in a local buffer, CustomAutoUpdates, one slot at a time, with AutoUpdateNumber
 * selecting the slot. Arrow keys move focus between the tab strip, a pop-up list of tab names and
 * the current screen.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using RalleNix.Controls;
using RalleNix.Controls.DataEntry;
using RalleNix.Data;
using RalleNix.Handler_Support;
using RalleNix.Interfaces;
using RalleNix.Miscellaneous;
using RalleNix.Server.Supercall;
using Constants = RalleNix.Miscellaneous.Constants;
using RalleNix.util.logging;

namespace RalleNix.Forms
{
    /// <summary>
    /// Summary description for ExpressSettingsForm.
    /// </summary>
    internal class ExpressSettingsForm : BaseForm
    {
        /// <summary>
        /// Setting this property stores the result and closes the form right away. The Closing
        /// handler then reads the stored value to decide whether to save. Inside this class this
        /// property is used instead of Form.DialogResult.
        /// </summary>
        public DialogResult DialogResult { get { return _DialogResult; } set { _DialogResult = value; Close(); } }
        /// <summary>
        /// Defaults to Cancel, so closing the form any other way than through menuSave_Click skips
        /// every save.
        /// </summary>
        private DialogResult _DialogResult = DialogResult.Cancel;

        /// <summary>
        /// Each Create method adds its screen here only once, because of its null guard. Closing
        /// therefore saves only screens whose field objects exist. Channels and Purchases are never
        /// added.
        /// </summary>
        private List<ViewTypes> ScreensVisited = new List<ViewTypes>();
        /// <summary>
        /// Holds the tab names shown in the pop-up menuControl. It is cleared and refilled on every
        /// tab-strip click.
        /// </summary>
        private PopupMenuHandler menuHandler = new PopupMenuHandler();

        #region AutoUpdate Members
        /// <summary>
        /// Working copy of the frequency, loaded from the stored value. The frequency combo edits
        /// it, and SaveAutoUpdatesInfo writes it back.
        /// </summary>
        private ExpressSettings.AutoUpdateTypes AutoUpdateType = ExpressSettings.AutoUpdateType;
        /// <summary>
        /// Editing buffer with MAX_UPDATETIMES slots. Every slot stays null until
        /// CreateAutoUpdatesControls copies the stored schedules into it.
        /// </summary>
        private AutoUpdateCustom[] CustomAutoUpdates = new AutoUpdateCustom[ExpressSettings.MAX_UPDATETIMES];
        #endregion

        #region ViewTypes enum
        /// <summary>
        /// The member order differs from the tab order, so settingsTab_SettingsTabChanged maps each
        /// tab index to a member explicitly.
        /// </summary>
        private enum ViewTypes
        {

            /// <summary>
            /// Account
            /// </summary>
            Account,
            /// <summary>
            /// Location
            /// </summary>
            Location,
            /// <summary>
            /// Channels
            /// </summary>
            Channels,
            /// <summary>
            /// EMail
            /// </summary>
            EMail,
            /// <summary>
            /// AutoUpdates
            /// </summary>
            AutoUpdates,
            /// <summary>
            /// Toolbar
            /// </summary>
            Toolbar,
            /// <summary>
            /// Purchases
            /// </summary>
            Purchases,
            /// <summary>
            /// HomeScreen
            /// </summary>
            HomeScreen,
        }
        #endregion
		#region Controls
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MainMenu mainMenu1;
        private RalleNix.Controls.DataEntry.RenderedControl rcLocation;
		private RalleNix.Controls.DataEntry.RenderedControl rcAccount;
        private RenderedControl rcEMail;
        private RenderedControl rcAutoUpdates;
        private RenderedControl rcToolbar;
        private RenderedControl rcHomeScreen;
        private RenderedListControl rcPurchases;
        /// <summary>
        /// Pop-up list of tab names placed under the tab strip. It is shown by
        /// settingsTab_SettingsTabClicked and hidden whenever focus leaves it.
        /// </summary>
        private RenderedListControl menuControl;
        private SettingsTab settingsTab;
        private System.Windows.Forms.Panel panel1;
        /// <summary>
        /// Alternate menu, with Save plus a submenu holding Cancel, Download and Cancel
        /// Subscription. SetViewType installs it only on the Purchases screen when purchases exist.
        /// </summary>
        private System.Windows.Forms.MainMenu mainMenuDownloadCancelSub;
        private System.Windows.Forms.MenuItem menuSave;
        private System.Windows.Forms.MenuItem menuCancel;
        private System.Windows.Forms.MenuItem menuItem10;
        private System.Windows.Forms.MenuItem menuItem11;
        private System.Windows.Forms.MenuItem menuItem12;
        private System.Windows.Forms.MenuItem menuItem13;
        private System.Windows.Forms.MenuItem menuItemDownload;
        private System.Windows.Forms.MenuItem menuItemCancelSub;
        private ExpressSettingsChannels rcChannels;
        /// <summary>
        /// The screen shown last. It is assigned at the end of SetViewType, and SetViewByViewType
        /// uses it to move focus back into that screen.
        /// </summary>
        private ViewTypes ViewType;
        /// <summary>
        /// The form hidden while this one is active, and shown again when this one closes without
        /// being cancelled.
        /// </summary>
        private BaseForm ParentForm;
		#endregion
		#region Private Member Variables - Account
		/// <summary>
		/// Each field object in these regions stays null until its screen is first built. The
		/// Create methods use that null as their "already built" test.
		/// </summary>
		private RalleNix.Controls.DataEntry.RenderedField rfPhoneNumber;
		#endregion
		#region Private Member Variables - Location
		private RalleNix.Controls.DataEntry.RenderedComboBox rfLocationCountry;
		private RalleNix.Controls.DataEntry.RenderedComboBox rfLocationDefaultUnits;
		private RalleNix.Controls.DataEntry.RenderedCheckBox rfAlphaNumericZip;
		#endregion
		#region Private Member Variables - EMail
		private RalleNix.Controls.DataEntry.RenderedField rfDefaultEMail;
		#endregion
		#region Private Member Variables - Auto Updates
		private RalleNix.Controls.DataEntry.RenderedComboBox rfFrequency;
		private RalleNix.Controls.DataEntry.RenderedField rfAutoUpdateNumber;
		private RalleNix.Controls.DataEntry.RenderedTimeControl rfBeginTime;
		private RalleNix.Controls.DataEntry.RenderedTimeControl rfDaysTime;
		private RalleNix.Controls.DataEntry.RenderedDaySelector rfDaysOfWeek;
		private RalleNix.Controls.DataEntry.RenderedStatic rfDaysStatic;
		/// <summary>
		/// Index into CustomAutoUpdates of the slot whose days and time are shown now. It starts at
		/// 0, matching the slot loaded in CreateAutoUpdatesControls.
		/// </summary>
		private int AutoUpdateNumber = 0;
        /// <summary>
        /// Declared in this region but used by the Toolbar screen.
        /// </summary>
        private RalleNix.Controls.DataEntry.RenderedComboBox rfToolbar;
		#endregion
		#region Private Member Variables - Home Screen
		private RalleNix.Controls.DataEntry.RenderedComboBox rfHomeNews;
		private RalleNix.Controls.DataEntry.RenderedComboBox rfHomeStocks;
		private RalleNix.Controls.DataEntry.RenderedComboBox rfHomeWeather;
		private RalleNix.Controls.DataEntry.RenderedComboBox rfHomeWeatherLocation;
		private RalleNix.Controls.DataEntry.RenderedComboBox rfHomePriority;
		#endregion
		#region ExpressSettings Form ctor & Dispose
		/// <summary>
		/// Constructor of Form
		/// </summary>
		/// <param name="parent">Give parent Form reference</param>
		public ExpressSettingsForm(BaseForm parent) {
            // InitializeComponent must run before LocalizeForm, which sets texts on menu items
            // created there.
            Logger.@global.entering("ExpressSettingsForm", "ctor");
            InitializeComponent();

			LocalizeForm();
            ParentForm = parent;

			// Activation hides the parent form, and the Closing handler shows it again.
			Activated += new EventHandler(ExpressSettingsForm_Activated);
			Deactivate += new EventHandler(ExpressSettingsForm_Deactivate);

			// The tabs are added in this order, giving indexes 0 to 7.
			// settingsTab_SettingsTabChanged relies on these exact positions, so the two must
			// change together.
			settingsTab.Items.Add(SharedStrings.Account);
			settingsTab.Items.Add(SharedStrings.AutoUpdates);
			settingsTab.Items.Add(SharedStrings.Channels);
			settingsTab.Items.Add(SharedStrings.EMail);
			settingsTab.Items.Add(SharedStrings.Location);
			settingsTab.Items.Add(SharedStrings.Purchases);

			// Only the label depends on the platform. This tab keeps index 6 either way.
			settingsTab.Items.Add( Configuration.IsSmartphone ? SharedStrings.HomeScreen : SharedStrings.TodayScreen );

			settingsTab.Items.Add(SharedStrings.Toolbar);
			settingsTab.SettingsTabClicked += new SettingsTabClicked(settingsTab_SettingsTabClicked);
			settingsTab.SettingsTabChanged += new SettingsTabChanged(settingsTab_SettingsTabChanged);
			// The height is scaled before menuControl is positioned, because the next line places
			// the pop-up at the tab strip's Bottom.
			settingsTab.Height = Configuration.ScaleY( settingsTab.Height );

			menuControl.Location = new Point( 0, settingsTab.Bottom );
			menuControl.AutoScroll = false;
			menuControl.SupportScrolling = false;
			menuControl.SupportRenderedListHandler = this.menuHandler;
			menuControl.Visible = false;
			menuControl.MenuControl = true;
			menuControl.BorderStyle = BorderStyle.FixedSingle;
			// A selection in the pop-up goes to settingsTab's own handler, not to this form.
			menuControl.ListItemSelected += new ListItemSelected(settingsTab.menuControl_ListItemSelected);

            Logger.@global.exiting("ExpressSettingsForm", "ctor");
        }
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			// Frees the designer container only on an explicit Dispose, then always defers to the
			// base class.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion
		#region Windows Designer Code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuSave = new System.Windows.Forms.MenuItem();
            this.menuCancel = new System.Windows.Forms.MenuItem();
            this.panel1 = new System.Windows.Forms.Panel();
            this.rcHomeScreen = new RenderedControl();
            this.rcPurchases = new RenderedListControl();
            this.rcToolbar = new RenderedControl();
            this.rcAutoUpdates = new RenderedControl();
            this.rcEMail = new RenderedControl();
            this.rcChannels = new ExpressSettingsChannels();
            this.rcLocation = new RenderedControl();
            this.rcAccount = new RenderedControl();
            this.settingsTab = new RalleNix.Controls.SettingsTab();
            this.mainMenuDownloadCancelSub = new System.Windows.Forms.MainMenu();
            this.menuItem10 = new System.Windows.Forms.MenuItem();
            this.menuItem11 = new System.Windows.Forms.MenuItem();
            this.menuItem12 = new System.Windows.Forms.MenuItem();
            this.menuItem13 = new System.Windows.Forms.MenuItem();
            this.menuItemDownload = new System.Windows.Forms.MenuItem();
            this.menuItemCancelSub = new System.Windows.Forms.MenuItem();
            this.menuControl = new RenderedListControl();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuSave);
            this.mainMenu1.MenuItems.Add(this.menuCancel);
            // 
            // menuSave
            // 
            this.menuSave.Text = "";
            this.menuSave.Click += new System.EventHandler(this.menuSave_Click);
            // 
            // menuCancel
            // 
            this.menuCancel.Text = "";
            this.menuCancel.Click += new System.EventHandler(this.menuCancel_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.menuControl);
            this.panel1.Controls.Add(this.rcHomeScreen);
            this.panel1.Controls.Add(this.rcPurchases);
            this.panel1.Controls.Add(this.rcToolbar);
            this.panel1.Controls.Add(this.rcAutoUpdates);
            this.panel1.Controls.Add(this.rcEMail);
            this.panel1.Controls.Add(this.rcChannels);
            this.panel1.Controls.Add(this.rcLocation);
            this.panel1.Controls.Add(this.rcAccount);
            this.panel1.Controls.Add(this.settingsTab);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Name = "panel1";
            // 
            // rcHomeScreen
            // 
            this.rcHomeScreen.Visible = false;
            this.rcHomeScreen.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rcHomeScreen.Name = "rcHomeScreen";
            this.rcHomeScreen.TabIndex = 8;
            // 
            // rcPurchases
            // 
            this.rcPurchases.Visible = false;
            this.rcPurchases.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rcPurchases.Name = "rcPurchases";
            this.rcPurchases.TabIndex = 8;
            // 
            // rcToolbar
            // 
            this.rcToolbar.Visible = false;
            this.rcToolbar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rcToolbar.Name = "rcToolbar";
            this.rcToolbar.TabIndex = 7;
            // 
            // rcAutoUpdates
            // 
            this.rcAutoUpdates.Visible = false;
            this.rcAutoUpdates.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rcAutoUpdates.Name = "rcAutoUpdates";
            this.rcAutoUpdates.TabIndex = 6;
            // 
            // rcEMail
            // 
            this.rcEMail.Visible = false;
            this.rcEMail.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rcEMail.Name = "rcEMail";
            this.rcEMail.TabIndex = 5;
            // 
            // rcChannels
            // 
            this.rcChannels.Visible = false;
            this.rcChannels.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rcChannels.Name = "rcChannels";
            this.rcChannels.TabIndex = 4;
            // 
            // rcLocation
            // 
            this.rcLocation.Visible = false;
            this.rcLocation.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rcLocation.Name = "rcLocation";
            this.rcLocation.TabIndex = 2;
            // 
            // rcAccount
            // 
            this.rcAccount.Visible = false;
            this.rcAccount.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rcAccount.Name = "rcAccount";
            this.rcAccount.TabIndex = 1;
            // 
            // settingsTab
            // 
            this.settingsTab.Dock = System.Windows.Forms.DockStyle.Top;
            this.settingsTab.Location = new System.Drawing.Point(0, 0);
            this.settingsTab.Name = "settingsTab";
            this.settingsTab.Size = new System.Drawing.Size(240, 28);
            this.settingsTab.TabIndex = 0;
            // 
            // mainMenuDownloadCancelSub
            // 
            this.mainMenuDownloadCancelSub.MenuItems.Add(this.menuItem10);
            this.mainMenuDownloadCancelSub.MenuItems.Add(this.menuItem11);
            // 
            // menuItem10
            // 
            this.menuItem10.Text = "";
            this.menuItem10.Click += new System.EventHandler(this.menuSave_Click);
            // 
            // menuItem11
            // 
            this.menuItem11.MenuItems.Add(this.menuItem12);
            this.menuItem11.MenuItems.Add(this.menuItem13);
            this.menuItem11.MenuItems.Add(this.menuItemDownload);
            this.menuItem11.MenuItems.Add(this.menuItemCancelSub);
            this.menuItem11.Text = "";
            // 
            // menuItem12
            // 
            this.menuItem12.Text = "";
            this.menuItem12.Click += new System.EventHandler(this.menuCancel_Click);
            // 
            // menuItem13
            // 
            this.menuItem13.Text = "-";
            // 
            // menuItemDownload
            // 
            this.menuItemDownload.Text = "";
            this.menuItemDownload.Click += new System.EventHandler(this.menuDownload_Click);
            // 
            // menuItemCancelSub
            // 
            this.menuItemCancelSub.Text = "";
            this.menuItemCancelSub.Click += new System.EventHandler(this.menuCancelSubscription_Click);
            // 
            // menuControl
            // 
            this.menuControl.Location = new System.Drawing.Point(90, 236);
            this.menuControl.Name = "menuControl";
            this.menuControl.Size = new System.Drawing.Size(54, 55);
            this.menuControl.TabIndex = 10;
            // 
            // ExpressSettingsForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.Controls.Add(this.panel1);
            this.KeyPreview = true;
            this.Location = new System.Drawing.Point(0, 0);
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "ExpressSettingsForm";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ExpressSettingsForm_KeyDown);
            this.Load += new System.EventHandler(this.ExpressSettingsForm_Load);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.ExpressSettingsForm_Closing);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion
		#region Form Load event
        /// <summary>
        /// The designer leaves every menu text empty, and this fills them from SharedStrings.
        /// menuItem13 keeps "-" as its text.
        /// </summary>
        private void LocalizeForm()
        {
            this.menuSave.Text = SharedStrings.Done;
    		this.menuCancel.Text = SharedStrings.Cancel;

			this.menuItem10.Text = SharedStrings.Save;
			this.menuItem11.Text = SharedStrings.Menu;
			this.menuItem12.Text = SharedStrings.Cancel;
			this.menuItemDownload.Text = SharedStrings.Download;
			this.menuItemCancelSub.Text = SharedStrings.CancelSubscription;

            this.Text = SharedStrings.ExpressSettings;
        }
		/// <summary>
		/// ExpressSettings Form Load Event
		/// </summary>
		/// <param name="sender">Object that is responsible for event firing ("The Form")</param>
		/// <param name="e">Event Arguments</param>
		private void ExpressSettingsForm_Load(object sender, EventArgs e) {
            // Builds and shows the Account screen first. Focus then goes to the tab strip, so the
            // first arrow key acts on the tabs.
            Logger.@global.info( "ExpressSettingsForm_Load" );

			SetViewType(ViewTypes.Account);
			ActiveControl = settingsTab;
			Cursor.Current = Cursors.Default;

			//  Form has been properly loaded, hack in the menu control..
			Utility.AddMenuHack(this);
		}
		#endregion
		#region Form Activated & Deactivated events
		/// <summary>
		/// ExpressSettings Form Activated Event
		/// </summary>
		/// <param name="sender">Object that is responsible for event firing ("The Form")</param>
		/// <param name="e">Event Arguments</param>
		private void ExpressSettingsForm_Activated(object sender, EventArgs e) {
			// Keeps the global active flag in step with activation. The Deactivate handler clears
			// it again.
			Configuration.IsAppActive = true;

			if(ParentForm != null)
				ParentForm.Visible = false;
		}
		/// <summary>
		/// ExpressSettings Form Deactivated Event
		/// </summary>
		/// <param name="sender">Object that is responsible for event firing ("The Form")</param>
		/// <param name="e">Event Arguments</param>
		private void ExpressSettingsForm_Deactivate(object sender, EventArgs e) {
			Configuration.IsAppActive = false;
		}
		#endregion
		#region Form Closing event
		/// <summary>
		/// ExpressSettings Form Closing Event
		/// </summary>
		/// <param name="sender">Object that is responsible for event firing ("The Form")</param>
		/// <param name="e">Event Arguments</param>
		private void ExpressSettingsForm_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
			// This reads the stored value set by menuSave_Click or menuCancel_Click, so only Save
			// leads into the saving branch.
			if(this.DialogResult == DialogResult.OK)
			{
				// going to save everything, make sure any renderedfields are saved..
				rcAccount.EndEditMode();
				// EndEditMode on each screen commits any editor still open into its rendered
				// field, so the Save methods below read the last typed values.
				rcLocation.EndEditMode();
				rcAutoUpdates.EndEditMode();
				rcHomeScreen.EndEditMode();
				rcEMail.EndEditMode();
				rcToolbar.EndEditMode();
				// Channels applies its own changes here for every OK close, whether or not the tab
				// was opened, because Channels never enters ScreensVisited.
				rcChannels.ApplyChanges();

				// Only screens that were built get saved, so a Save method never reads a field
				// that is still null. Screen types with no case here are skipped.
				foreach(ViewTypes vtType in ScreensVisited)
				{
					switch(vtType)
					{
						case ViewTypes.Account:
							SaveAccountInfo();
							break;
						case ViewTypes.Location:
							SaveLocationInfo();
							break;
						case ViewTypes.AutoUpdates:
							SaveAutoUpdatesInfo();
							break;
						case ViewTypes.EMail:
							SaveEMailInfo();
							break;
						case ViewTypes.Toolbar:
							SaveToolbarInfo();
							break;
						case ViewTypes.HomeScreen:
							SaveHomeScreenInfo();
							break;					
					}
				}
				
				// ExpressSettings is written once, after every visited screen has updated it.
				// HomeSettings is saved separately inside SaveHomeScreenInfo.
				ExpressSettings.SaveToCache();
			}
			// The parent is shown again only when the close goes ahead.
			if(e.Cancel == false)
			{
				if(ParentForm != null)
					ParentForm.Visible = true;
			}
		}
		#endregion
		#region HandleKey event
		/// <summary>
		/// KeyPreview is set in InitializeComponent, so the form sees every key before the focused
		/// control and routes it here.
		/// </summary>
		private void ExpressSettingsForm_KeyDown(object sender, KeyEventArgs e)
		{
			if(e.KeyCode == Keys.Up)
			{
				// The move calls return false when the focused control cannot move further.
				// Pressing Up at the top of a screen therefore puts focus back on the tab strip.
				bool bRes = ActiveControl.MoveUp();
				if(!bRes && ActiveControl != settingsTab)
				{
					ActiveControl = settingsTab;
				}
			}
			else if(e.KeyCode == Keys.Down)
			{
				// Down is handed to the current screen only when the tab strip itself cannot move
				// down. The screen is not rebuilt.
				bool bRes = ActiveControl.MoveDown();
				if(!bRes && ActiveControl == settingsTab)
				{
					SetViewByViewType();
				}
			}
			else if(e.KeyCode == Keys.Left)
			{
				// At the left edge the pop-up, if focused, is closed, and focus returns to the tab
				// strip.
				bool bRes = ActiveControl.MoveLeft(false);
				if(!bRes)
				{
					if(ActiveControl == menuControl)
						menuControl.Visible = false;

					if(ActiveControl != settingsTab)
						this.ActiveControl = settingsTab;
				}
			}
			else if(e.KeyCode == Keys.Right)
			{
				// Right on the tab strip enters the current screen. Right in the pop-up closes it
				// and refocuses the tab strip.
				bool bRes = ActiveControl.MoveRight( false );
				if(!bRes)
				{
					if(this.ActiveControl == settingsTab)
					{
						SetViewByViewType();
					}
					else if(ActiveControl == menuControl)
					{
						menuControl.Visible = false;
						ActiveControl = settingsTab;
					}
				}
			}
			else if(e.KeyCode == Keys.Enter)
			{
				// Enter runs the focused control's action, for example opening the editor of the
				// highlighted field.
				this.ActiveControl.Action();
			}
			else
			{
				// Every other key goes straight to the focused control.
				this.ActiveControl.HandleKey( e );
			}
		}
		#endregion
		#region CreateControls method
		/// <summary>
		/// Dispatches to the builder for one screen. Each builder has its own guard except
		/// CreateChannelsControls, so calling this again for a screen already built does no
		/// rebuilding.
		/// </summary>
		private void CreateControls(ViewTypes vt)
		{
			switch(vt)
			{
				case ViewTypes.Account:
					CreateAccountControls();
					break;
				case ViewTypes.Location:
					CreateLocationControls();
					break;
				case ViewTypes.Channels:
					CreateChannelsControls();
					break;
				case ViewTypes.Purchases:
					CreatePurchasessControls();
					break;
				case ViewTypes.EMail:
					CreateEMailControls();
					break;
				case ViewTypes.AutoUpdates:
					CreateAutoUpdatesControls();
					break;
				case ViewTypes.Toolbar:
					CreateToolbarControls();
					break;
				case ViewTypes.HomeScreen:
					CreateHomeScreenControls();
					break;
			}
		}
		#endregion
		#region Account Screen Region

		#region Create Account Controls
		private void CreateAccountControls()
		{
			// The phone field doubles as the "built" flag for this screen.
			if(rfPhoneNumber != null)
				return;

			ScreensVisited.Add(ViewTypes.Account);			
			// The stored number is formatted for display. SaveAccountInfo never reads it back.
			rfPhoneNumber = new RenderedField("phone", Utility.FormatPhoneNumberDisplay(ExpressSettings.Phone), 0, SharedStrings.PhoneNumber + ":");
			
			this.rcAccount.CacheEnabled = false;
			this.rcAccount.CustomFormActivateItem += new CustomFormActivateItem(rcAccount_CustomFormActivateItem);

			// On a device without a phone the field is created but not added, so the screen shows
			// no fields. The guard above still sees the screen as built.
			if(Configuration.HasPhone)
			{
				rfPhoneNumber.ReadOnly = true;
				rcAccount.AddField(rfPhoneNumber);
			}
			
			this.rcAccount.CustomFormChangeFocus += new CustomFormChangeFocus(OnCustomFormChangeFocus);
			this.rcAccount.CustomFormClickedNC += new CustomFormClickedNC(OnCustomFormClickedNC);

			rcAccount.LocalizeControl();
		}
		#endregion

		#region Save Account Info
		/// <summary>
		/// Kept for symmetry with the other screens. Account stays in ScreensVisited but writes
		/// nothing.
		/// </summary>
		private void SaveAccountInfo()
		{
			// no updatable fields..
		}
		#endregion

		#endregion

		#region Auto Updates Screen Region

		#region Create Auto Update Controls
		private void CreateAutoUpdatesControls()
		{
			// The frequency field marks this screen as built.
			if(rfFrequency != null)
				return;

			// build all Custom Auto Update Info
			ScreensVisited.Add(ViewTypes.AutoUpdates);			
			// The combo starts with the text and index of the stored frequency. The index is the
			// enum's numeric value, the same mapping rcAutoUpdates_CustomFormActivateItem uses.
			rfFrequency = new RenderedComboBox("frequency", GetAutoUpdateTypeText(ExpressSettings.AutoUpdateType), (int)ExpressSettings.AutoUpdateType, SharedStrings.Frequency + ":");
			// Starts on slot 1, which is index 0, matching the initial AutoUpdateNumber.
			rfAutoUpdateNumber = new RenderedComboBox("updatenumber", SharedStrings.AutoUpdate1, 0, SharedStrings.Number + ":");
			// The "12:00 AM" values are placeholders that are replaced further down from the
			// stored times.
			rfBeginTime = new RalleNix.Controls.DataEntry.RenderedTimeControl("begintime", "12:00 AM", -1, SharedStrings.BeginTime + ":");

			rfDaysTime = new RalleNix.Controls.DataEntry.RenderedTimeControl("daystime", "12:00 AM", -1, SharedStrings.AtThisTime + ":");
			rfDaysOfWeek = new RalleNix.Controls.DataEntry.RenderedDaySelector("daysofweek", string.Empty, -1, SharedStrings.DaysOfWeek + ":");
			rfDaysStatic = new RenderedStatic(SharedStrings.UpdateDaysLabel, new StringFormat(), true, Color.Black);

			this.rcAutoUpdates.CacheEnabled = false;
			this.rcAutoUpdates.CustomFormActivateItem += new CustomFormActivateItem(rcAutoUpdates_CustomFormActivateItem);

			this.rcAutoUpdates.CustomFormChangeFocus += new CustomFormChangeFocus(OnCustomFormChangeFocus);
			this.rcAutoUpdates.CustomFormClickedNC += new CustomFormClickedNC(OnCustomFormClickedNC);

			rcAutoUpdates.AddStatic(SharedStrings.AutoUpdateStatic1, true, Color.Blue);
			rcAutoUpdates.AddStatic(SharedStrings.AutoUpdateStatic2, false, Color.Blue);
			rcAutoUpdates.AddHalfLine();

			rcAutoUpdates.AddField(rfFrequency);
			// The half line under the frequency is left out when UseMotoQLogic is set.
			if(!Configuration.UseMotoQLogic)
				rcAutoUpdates.AddHalfLine();

			rcAutoUpdates.AddField(rfAutoUpdateNumber);
			rcAutoUpdates.AddHalfLine();

			rcAutoUpdates.AddField(rfBeginTime);
			rcAutoUpdates.AddStatic(rfDaysStatic);
			rcAutoUpdates.AddField(rfDaysOfWeek);
			rcAutoUpdates.AddField(rfDaysTime);

			// Copies every stored schedule into the local buffer. Edits then touch only the buffer
			// until SaveAutoUpdatesInfo copies it back.
			for(int a = 0; a < ExpressSettings.MAX_UPDATETIMES; a++)
			{
				CustomAutoUpdates[a] = new AutoUpdateCustom();
				if(CustomAutoUpdates[a] != null)
				{
					CustomAutoUpdates[a].StartTime = ExpressSettings.CustomAutoUpdates[a].StartTime;
					// Seven day flags per slot, index 0 being Sunday through index 6 being
					// Saturday, as the assignments below show.
					for(int b = 0; b < 7; b++)
					{
						CustomAutoUpdates[a].DayOfWeek[b] = ExpressSettings.CustomAutoUpdates[a].DayOfWeek[b];
					}
				}
			}

			// The day selector and time show slot 0, the slot AutoUpdateNumber points at
			// initially.
			rfDaysOfWeek.Sunday = ExpressSettings.CustomAutoUpdates[0].DayOfWeek[0];
			rfDaysOfWeek.Monday = ExpressSettings.CustomAutoUpdates[0].DayOfWeek[1];
			rfDaysOfWeek.Tuesday = ExpressSettings.CustomAutoUpdates[0].DayOfWeek[2];
			rfDaysOfWeek.Wednesday = ExpressSettings.CustomAutoUpdates[0].DayOfWeek[3];
			rfDaysOfWeek.Thursday = ExpressSettings.CustomAutoUpdates[0].DayOfWeek[4];
			rfDaysOfWeek.Friday = ExpressSettings.CustomAutoUpdates[0].DayOfWeek[5];
			rfDaysOfWeek.Saturday = ExpressSettings.CustomAutoUpdates[0].DayOfWeek[6];

			// TimeSpan.ToString gives "hh:mm:ss", for example "14:30:00", which ParseTimeToDisplay
			// turns into "02:30 PM".
			rfDaysTime.StrFieldValue = ParseTimeToDisplay(ExpressSettings.CustomAutoUpdates[0].StartTime.ToString());
			rfBeginTime.StrFieldValue = ParseTimeToDisplay(ExpressSettings.BeginTime.ToString());

			// The fields shown follow the working frequency: for example, begin time only for
			// interval types, and the slot editors only for Custom.
			ShowAutoUpdateControls(this.AutoUpdateType);
			rcAutoUpdates.LocalizeControl();
		}
		#endregion

		#region Save Auto Updates Info
		private void SaveAutoUpdatesInfo()
		{
			// Pushes the slot still on screen into the buffer first, otherwise the last edits to
			// that slot would be lost.
			SaveCurrentCustomAutoUpdate();

			// Save Settings to Cache
			ExpressSettings.AutoUpdateType = this.AutoUpdateType;
			// The begin time is converted back from its "hh:mm AM/PM" display form.
			ExpressSettings.BeginTime = ParseTimeToTimeSpan(rfBeginTime.StrFieldValue);
			
			// Copies every buffered slot back into ExpressSettings. A null slot, one never loaded,
			// leaves the stored value untouched.
			for(int a = 0; a < ExpressSettings.MAX_UPDATETIMES; a++) {
				if(CustomAutoUpdates[a] != null)
				{
					ExpressSettings.CustomAutoUpdates[a].StartTime = CustomAutoUpdates[a].StartTime;
					for(int b = 0; b < 7; b++) {
						ExpressSettings.CustomAutoUpdates[a].DayOfWeek[b] = CustomAutoUpdates[a].DayOfWeek[b];
					}
				}
			}

			// The next run is scheduled anew. The message appears only when no next update time
			// can be calculated and the Custom type is selected.
			if(Utility.CalcNextAutoUpdateTime(true) == false)
				if(ExpressSettings.AutoUpdateType == ExpressSettings.AutoUpdateTypes.Custom )
					MessageBox.Show( SharedStrings.NoCustomAutoUpdatesMsg );
		}
		#endregion

		#region Time Parsing
		/// <summary>
		/// Converts a 24-hour "H:mm[:ss]" string to a 12-hour display. Only the first two colon
		/// parts are read. Examples: "00:15:00" gives hour 0, then 12, so "12:15 AM"; "12:05:00"
		/// stays 12 with PM, so "12:05 PM"; "18:30:00" gives "06:30 PM".
		/// </summary>
		private string ParseTimeToDisplay(string value)
		{
			string[] parts = value.Split(new char[] { ':' });
			bool bPM = false;
			int hour = Utility.ParseInteger(parts[0]);
			int minute = Utility.ParseInteger(parts[1]);

			if(hour >= 12)
			{
				if(hour != 12)
					hour -= 12;
				bPM = true;
			}
			else if(hour == 0)
			{
				hour = 12;
			}

			// The "00" format pads hour and minute to two digits, which ParseTimeToTimeSpan can
			// read back.
			return string.Format("{0,2:00}:{1,2:00} {2}", hour, minute, bPM ? "PM" : "AM");
		}

		/// <summary>
		/// Reverses ParseTimeToDisplay. It splits on colon and space into hour, minute and marker,
		/// for example "06:30 PM" into "06", "30" and "PM", giving hour 18 and TimeSpan 18:30:00.
		/// "12:15 AM" gives hour 0. The marker is compared case-sensitively, and the string needs
		/// all three parts.
		/// </summary>
		private TimeSpan ParseTimeToTimeSpan(string value)
		{
			string[] parts = value.Split(new char[] { ':', ' ' });
			int hour = Utility.ParseInteger(parts[0]);
			int minute = Utility.ParseInteger(parts[1]);
			string strAmPm = parts[2];

			if(strAmPm.Equals("PM") && hour != 12)
				hour += 12;
			else if(strAmPm.Equals("AM") && hour == 12)
				hour = 0;

			// The string built is "H:m:0", for example "18:30:0", which TimeSpan.Parse accepts as
			// hours, minutes and seconds.
			return TimeSpan.Parse(string.Format("{0}:{1}:0", hour, minute));
		}
		#endregion

		#region Auto Update Control Helpers
		/// <summary>
		/// Sets only the Hidden flag. ShowAutoUpdateControls invalidates the screen once after all
		/// changes.
		/// </summary>
		private void hide_control(RenderedBase control, bool bHide)
		{
			control.Hidden = bHide;
		}

		/// <summary>
		/// Writes the day selector and time field into the slot AutoUpdateNumber points at. It must
		/// run before AutoUpdateNumber changes, and it does nothing while the screen has not been
		/// built.
		/// </summary>
		private void SaveCurrentCustomAutoUpdate()
		{
			if(rfDaysOfWeek == null || rfDaysTime == null)
				return;

			CustomAutoUpdates[this.AutoUpdateNumber].DayOfWeek[0] = rfDaysOfWeek.Sunday;
			CustomAutoUpdates[this.AutoUpdateNumber].DayOfWeek[1] = rfDaysOfWeek.Monday;
			CustomAutoUpdates[this.AutoUpdateNumber].DayOfWeek[2] = rfDaysOfWeek.Tuesday;
			CustomAutoUpdates[this.AutoUpdateNumber].DayOfWeek[3] = rfDaysOfWeek.Wednesday;
			CustomAutoUpdates[this.AutoUpdateNumber].DayOfWeek[4] = rfDaysOfWeek.Thursday;
			CustomAutoUpdates[this.AutoUpdateNumber].DayOfWeek[5] = rfDaysOfWeek.Friday;
			CustomAutoUpdates[this.AutoUpdateNumber].DayOfWeek[6] = rfDaysOfWeek.Saturday;
			CustomAutoUpdates[this.AutoUpdateNumber].StartTime = ParseTimeToTimeSpan(rfDaysTime.StrFieldValue);
		}

		/// <summary>
		/// None hides every field but the frequency. Custom shows the slot selector, days label,
		/// days and time, and hides the begin time. Interval types show only the begin time.
		/// </summary>
		private void ShowAutoUpdateControls(ExpressSettings.AutoUpdateTypes type)
		{
			switch(type)
			{
				case ExpressSettings.AutoUpdateTypes.None:
					hide_control(rfAutoUpdateNumber, true);
					hide_control(rfBeginTime, true);
					hide_control(rfDaysStatic, true);
					hide_control(rfDaysOfWeek, true);
					hide_control(rfDaysTime, true);
					rcAutoUpdates.AutoScroll = false;
					break;
				case ExpressSettings.AutoUpdateTypes.Custom:
					hide_control(rfAutoUpdateNumber, false);
					hide_control(rfBeginTime, true);
					hide_control(rfDaysStatic, false);
					hide_control(rfDaysOfWeek, false);
					hide_control(rfDaysTime, false);
					rcAutoUpdates.AutoScroll = true;
					break;
				case ExpressSettings.AutoUpdateTypes.Every4Hours:
				case ExpressSettings.AutoUpdateTypes.Every6Hours:
				case ExpressSettings.AutoUpdateTypes.Every12Hours:
				case ExpressSettings.AutoUpdateTypes.Every24Hours:
				case ExpressSettings.AutoUpdateTypes.Every10Minutes:
				case ExpressSettings.AutoUpdateTypes.Every30Minutes:
					hide_control(rfAutoUpdateNumber, true);
					hide_control(rfBeginTime, false);
					hide_control(rfDaysStatic, true);
					hide_control(rfDaysOfWeek, true);
					hide_control(rfDaysTime, true);
					// For interval types, scrolling is turned off on Pocket PC and on elsewhere.
					if(Configuration.IsPocketPC)
						rcAutoUpdates.AutoScroll = false;
					else
						rcAutoUpdates.AutoScroll = true;
					break;
			}
			rcAutoUpdates.Invalidate();
		}
		#endregion

		#endregion

		#region Channels Screen Region

		#region Create Channels Controls
		/// <summary>
		/// Has no guard and no ScreensVisited entry, so it localizes again on every visit. Channel
		/// changes are committed through ApplyChanges in the Closing handler.
		/// </summary>
		private void CreateChannelsControls()
		{
			rcChannels.LocalizeControl();
		}
		#endregion

		#endregion

		#region EMail Screen Region

		#region Create EMail Controls
		private void CreateEMailControls()
		{
			// The email field marks this screen as built.
			if(rfDefaultEMail != null)
				return;

			ScreensVisited.Add(ViewTypes.EMail);
			rfDefaultEMail = new RalleNix.Controls.DataEntry.RenderedField("email", ExpressSettings.DefaultEMail, 0, SharedStrings.DefaultEMail + ":");

			this.rcEMail.CacheEnabled = false;

			rcEMail.AddField(rfDefaultEMail);
			rcEMail.AddHalfLine();

			rcEMail.AddStatic(SharedStrings.EMailStatic, false, Color.Blue);
			this.rcEMail.CustomFormChangeFocus += new CustomFormChangeFocus(OnCustomFormChangeFocus);
			this.rcEMail.CustomFormClickedNC += new CustomFormClickedNC(OnCustomFormClickedNC);
			rcEMail.LocalizeControl();
		}
		#endregion

		#region Save EMail Info
		/// <summary>
		/// Stores the field text as typed, with no further checks here.
		/// </summary>
		private void SaveEMailInfo()
		{
			ExpressSettings.DefaultEMail = this.rfDefaultEMail.StrFieldValue;
		}
		#endregion

		#endregion

		#region Location Screen Region

		#region Create Location Controls
		private void CreateLocationControls()
		{
			// The country field marks this screen as built.
			if(rfLocationCountry != null)
				return;

			ScreensVisited.Add(ViewTypes.Location);
			
			rfLocationCountry = new RalleNix.Controls.DataEntry.RenderedComboBox("country", ExpressSettings.Country, 0, SharedStrings.Country + ":");
			// The units field starts empty and is filled just below from the stored code.
			rfLocationDefaultUnits = new RalleNix.Controls.DataEntry.RenderedComboBox("defaultunits", string.Empty, 0, SharedStrings.DefaultUnits + ":");
			rfAlphaNumericZip = new RalleNix.Controls.DataEntry.RenderedCheckBox("alphazip", SharedStrings.AlphaNumericPostalCodes, RalleNix.Controls.DataEntry.RenderedButton.ButtonAlignment.Left, 0);

			this.rcLocation.CacheEnabled = false;
			rcLocation.AddField(rfLocationCountry);
			rcLocation.AddField(rfLocationDefaultUnits);
			rcLocation.AddBlankLine();
			rcLocation.AddButton(rfAlphaNumericZip );

			// The stored code "ME" shows as Metric; any other code shows as English.
			if(ExpressSettings.DefaultUnits.Equals("ME"))
				rfLocationDefaultUnits.StrFieldValue = SharedStrings.Metric;
			else
				rfLocationDefaultUnits.StrFieldValue = SharedStrings.English;

			// An IntFieldValue of 1 means checked, which SaveLocationInfo reads back the same way.
			if(ExpressSettings.AllowAlphaNumericPostalCodes)
				rfAlphaNumericZip.IntFieldValue = 1;

			this.rcLocation.CustomFormActivateItem += new CustomFormActivateItem(rcLocation_CustomFormActivateItem);

			this.rcLocation.CustomFormChangeFocus += new CustomFormChangeFocus(OnCustomFormChangeFocus);
			this.rcLocation.CustomFormClickedNC += new CustomFormClickedNC(OnCustomFormClickedNC);
			rcLocation.LocalizeControl();
		}
		#endregion

		#region Save Location Info
		/// <summary>
		/// Any units text other than Metric is stored as "EN", so the two codes round-trip with the
		/// mapping in CreateLocationControls.
		/// </summary>
		private void SaveLocationInfo()
		{
			ExpressSettings.Country = rfLocationCountry.StrFieldValue;
			ExpressSettings.AllowAlphaNumericPostalCodes = (rfAlphaNumericZip.IntFieldValue == 1);

			if(rfLocationDefaultUnits.StrFieldValue.Equals(SharedStrings.Metric))
				ExpressSettings.DefaultUnits = "ME";
			else
				ExpressSettings.DefaultUnits = "EN";
		}
		#endregion

		#endregion

		#region Purchases Screen Region

		#region Create Purchases Controls
		/// <summary>
		/// Shared by the purchases list, rcPurchases_ListItemChanged and both purchase menu
		/// handlers, which all read its SelectedItem.
		/// </summary>
		PurchasesListHandler purchasesHandler = new PurchasesListHandler();
		private void CreatePurchasessControls()
		{
			// A handler already attached marks the list as built. Purchases has no ScreensVisited
			// entry and no Save method.
			if(rcPurchases.SupportRenderedListHandler != null)
				return;

			rcPurchases.SupportRenderedListHandler = purchasesHandler;

			this.rcPurchases.ListItemChanged += new ListItemChanged(rcPurchases_ListItemChanged);

			this.rcPurchases.CustomFormChangeFocus += new CustomFormChangeFocus(OnCustomFormChangeFocus);
			this.rcPurchases.CustomFormClickedNC += new CustomFormClickedNC(OnCustomFormClickedNC);
		}

		/// <summary>
		/// Enables the purchase menu items for the selected item. It is also called directly with
		/// null arguments, which it never reads. Example: with a download link, an expiry date and
		/// AutoBill "N", Download is enabled and the second item reads Renew and is enabled. With
		/// no expiry date that item is disabled, and with no selection both are.
		/// </summary>
		private void rcPurchases_ListItemChanged(object sender, RenderedListEventArgs e)
		{
			bool bCanDL = false;
			bool bCanCancel = false;
			PurchasedItem item = purchasesHandler.SelectedItem;

			if(null != item)
			{
				// The text is reset to Cancel for each item, so a Renew label from an earlier item
				// does not carry over.
				this.menuItemCancelSub.Text = SharedStrings.CancelSubscription;

				if(item.DownloadLink.Length > 0)
					bCanDL = true;

				if(item.ExpDate.Length > 0)
				{
					if(item.AutoBill.Equals("N"))
					{
						this.menuItemCancelSub.Text = SharedStrings.RenewSubscription;
					}
					bCanCancel = true;
				}
			}

			this.menuItemCancelSub.Enabled = bCanCancel;
			this.menuItemDownload.Enabled = bCanDL;
		}

		#endregion

		#endregion

		#region Toolbar Screen Region

		#region Create Toolbar Controls
		private void CreateToolbarControls()
		{
			// The toolbar field marks this screen as built.
			if(rfToolbar != null)
				return;

			ScreensVisited.Add(ViewTypes.Toolbar);
			// Index 0 means Yes and index 1 means No, matching the item order added in
			// rcToolbar_CustomFormActivateItem.
			rfToolbar = new RalleNix.Controls.DataEntry.RenderedComboBox("toolbar", ExpressSettings.ShowToolbar ? SharedStrings.Yes : SharedStrings.No, ExpressSettings.ShowToolbar ? 0 : 1, SharedStrings.DisplayToolbar + ":");
			
			this.rcToolbar.CacheEnabled = false;
			rcToolbar.AddStatic(SharedStrings.ToolbarStatic, false, Color.Blue);
			rcToolbar.AddHalfLine();
			rcToolbar.AddField(rfToolbar);

			this.rcToolbar.CustomFormActivateItem += new CustomFormActivateItem(rcToolbar_CustomFormActivateItem);

			this.rcToolbar.CustomFormChangeFocus += new CustomFormChangeFocus(OnCustomFormChangeFocus);
			this.rcToolbar.CustomFormClickedNC += new CustomFormClickedNC(OnCustomFormClickedNC);
			rcToolbar.LocalizeControl();
		}
		#endregion

		#region Save Toolbar Info
		private void SaveToolbarInfo()
		{
			// Index 0, Yes, turns the toolbar on; any other index turns it off.
			ExpressSettings.ShowToolbar = rfToolbar.IntFieldValue == 0;
		}
		#endregion

		#endregion

		#region HomeScreen Screen Region

		#region Create HomeScreen Controls
		private void CreateHomeScreenControls()
		{
			// The news field marks this screen as built.
			if(rfHomeNews != null)
				return;

			ScreensVisited.Add(ViewTypes.HomeScreen);

			rfHomeNews = new RalleNix.Controls.DataEntry.RenderedComboBox("shownews", HomeSettings.ShowNews ? SharedStrings.Yes : SharedStrings.No, HomeSettings.ShowNews ? 0 : 1, SharedStrings.News + ":");
			rfHomeStocks = new RalleNix.Controls.DataEntry.RenderedComboBox("showstocks", HomeSettings.ShowStocks ? SharedStrings.Yes : SharedStrings.No, HomeSettings.ShowStocks ? 0 : 1, SharedStrings.Stocks + ":");
			rfHomeWeather = new RalleNix.Controls.DataEntry.RenderedComboBox("showweather", HomeSettings.ShowWeather ? SharedStrings.Yes : SharedStrings.No, HomeSettings.ShowWeather ? 0 : 1, SharedStrings.Weather + ":");
			rfHomeWeatherLocation = new RalleNix.Controls.DataEntry.RenderedComboBox("weatherlocation", string.Empty, 0, SharedStrings.WeatherLocation + ":");

			// Text and index are the same number, because the priority combo lists "0" to "19" in
			// order.
			rfHomePriority = new RalleNix.Controls.DataEntry.RenderedComboBox("priority", HomeSettings.Priority.ToString(), HomeSettings.Priority, SharedStrings.Priority + ":");

			this.rcHomeScreen.CacheEnabled = false;
			rcHomeScreen.AddStatic(SharedStrings.HomeScreenStatic1, false, Color.Blue);
			rcHomeScreen.AddHalfLine();
			rcHomeScreen.AddStatic(SharedStrings.HomeScreenStatic2, true, Color.Blue);
			rcHomeScreen.AddField(rfHomeNews);
			rcHomeScreen.AddField(rfHomeStocks);
			rcHomeScreen.AddField(rfHomeWeather);
			rcHomeScreen.AddField(rfHomeWeatherLocation);
			
			// The priority field is shown only on Smartphone. Elsewhere it still exists, so
			// SaveHomeScreenInfo writes back its unchanged initial value.
			if( Configuration.IsSmartphone )
			{
				rcHomeScreen.AddHalfLine();
				rcHomeScreen.AddField(rfHomePriority);
			}

			this.rcHomeScreen.CustomFormActivateItem += new CustomFormActivateItem(rcHomeScreen_CustomFormActivateItem);

			this.rcHomeScreen.CustomFormChangeFocus += new CustomFormChangeFocus(OnCustomFormChangeFocus);
			this.rcHomeScreen.CustomFormClickedNC += new CustomFormClickedNC(OnCustomFormClickedNC);
			rcHomeScreen.LocalizeControl();
			rcHomeScreen.AutoScroll = true;

			// weather location..
			rfHomeWeatherLocation.StrFieldValue = string.Empty;
			// Remembers the first forecast location seen, as a fallback when the saved location is
			// not among the cached forecasts.
			string strFirstLocationDesc = string.Empty;
			for(int a=0; a<WeatherCache.Instance.Items.Count; a++)
			{
				LocationItem li = WeatherCache.Instance.Items[a];
				// Only WeatherForecast entries count, the same filter
				// rcHomeScreen_CustomFormActivateItem uses when filling the combo.
				if(null != li && li.LocType == LocationItem.LocationTypeEnum.WeatherForecast )
				{
					if( strFirstLocationDesc == string.Empty )
						strFirstLocationDesc = li.LocationDesc;

					if(li.LocationDesc == HomeSettings.WeatherLocation)
					{
						rfHomeWeatherLocation.StrFieldValue = li.LocationDesc;
						break;
					}
				}
			}
			// With no match the first forecast location is used. The field stays empty if the
			// cache holds no forecast entries.
			if( rfHomeWeatherLocation.StrFieldValue == string.Empty )
				rfHomeWeatherLocation.StrFieldValue = strFirstLocationDesc;

			// Display text and index are set again from HomeSettings before each field's read-only
			// state is applied.
			rfHomeNews.StrFieldValue = HomeSettings.ShowNews ? SharedStrings.Yes : SharedStrings.No;
			rfHomeNews.IntFieldValue = HomeSettings.ShowNews ? 0 : 1;
			// A disabled channel makes its field read-only and appends a suffix to the text.
			// Saving reads IntFieldValue, so the suffix does not affect the saved value.
			rfHomeNews.ReadOnly = !HomeSettings.IsNewsEnabled();
			if(rfHomeNews.ReadOnly)
				rfHomeNews.StrFieldValue += " - " + SharedStrings.UpdateAllTurnedOff;

			rfHomeStocks.StrFieldValue = HomeSettings.ShowStocks ? SharedStrings.Yes : SharedStrings.No;
			rfHomeStocks.IntFieldValue = HomeSettings.ShowStocks ? 0 : 1;
			rfHomeStocks.ReadOnly = !HomeSettings.IsStocksEnabled();
			if(rfHomeStocks.ReadOnly)
				rfHomeStocks.StrFieldValue += " - " + SharedStrings.UpdateAllTurnedOff;

			rfHomeWeather.StrFieldValue = HomeSettings.ShowWeather ? SharedStrings.Yes : SharedStrings.No;
			rfHomeWeather.IntFieldValue = HomeSettings.ShowWeather ? 0 : 1;
			rfHomeWeather.ReadOnly = !HomeSettings.IsWeatherEnabled();
			if(rfHomeWeather.ReadOnly)
				rfHomeWeather.StrFieldValue += " - " + SharedStrings.UpdateAllTurnedOff;
		}
		#endregion

		#region Save HomeScreen Info
		/// <summary>
		/// Applies the home-screen choices and notifies the shell. Old values are captured first so
		/// a change can be detected afterwards.
		/// </summary>
		private void SaveHomeScreenInfo()
		{
			bool bOldNews = HomeSettings.ShowNews;
			bool bOldStocks = HomeSettings.ShowStocks;
			bool bOldWeather = HomeSettings.ShowWeather;
			int iOldPriority = HomeSettings.Priority;

			// Combo index 0 means Yes, so an index of 0 turns the item on.
			HomeSettings.ShowNews = rfHomeNews.IntFieldValue == 0;
			HomeSettings.ShowStocks = rfHomeStocks.IntFieldValue == 0;
			HomeSettings.ShowWeather = rfHomeWeather.IntFieldValue == 0;
			HomeSettings.WeatherLocation = rfHomeWeatherLocation.StrFieldValue;
			HomeSettings.Priority = rfHomePriority.IntFieldValue;
			
			// The change test below runs after ProcessChanges, so it compares against the values
			// as ProcessChanges leaves them.
			HomeSettings.ProcessChanges();

			// The weather location is not part of this test, so changing only the location does
			// not call EnableShellScreen.
			bool bHasChanged = (bOldNews != HomeSettings.ShowNews || 
				bOldStocks != HomeSettings.ShowStocks || 
				bOldWeather != HomeSettings.ShowWeather ||
				iOldPriority != HomeSettings.Priority );
			// The home screen counts as active when any of the three items is shown.
			bool bHomeScreen = (HomeSettings.ShowNews || HomeSettings.ShowStocks || HomeSettings.ShowWeather);

			HomeSettings.CheckChannelStatus();
			HomeSettings.SaveToCache();

			if(bHasChanged)
			{
				// The shell screen is switched only on a real change, for example when all three
				// items are turned off.
				HomeSettings.EnableShellScreen( bHomeScreen );
			}

			if( bHomeScreen && Configuration.IsSmartphone )
			{
				// Reload data for each channel...
				Utility.SHOnPluginDataChange( ref Constants.guidHomeNews );
				Utility.SHOnPluginDataChange( ref Constants.guidHomeStocks );				
				Utility.SHOnPluginDataChange( ref Constants.guidHomeWeather );
			}
		}
		#endregion

		#endregion

		#region Custom Control Events
		#region OnCustomControl Clicked NC
		/// <summary>
		/// A non-client click on a screen while the pop-up has focus closes the pop-up and returns
		/// focus to the current screen.
		/// </summary>
		private void OnCustomFormClickedNC(object sender)
		{
			if(this.ActiveControl == this.menuControl)
			{
				this.menuControl.Visible = false;
				this.SetViewByViewType();
			}
		}
		#endregion

		#region OnCustomControl Change Focus
		/// <summary>
		/// Any screen reporting a focus change closes the pop-up first, then gives focus to the
		/// item named in the event.
		/// </summary>
		private void OnCustomFormChangeFocus(object sender, CustomFormChangeFocusArgs e)
		{
			if(this.ActiveControl == menuControl)
				menuControl.Visible = false;
			this.ActiveControl = e.Item;
		}
		#endregion

        #region Account - RenderedControl Activate Item
		/// <summary>
		/// Fills the combo editor of a field when it opens, matched by the field's name. The GPS
		/// selection is the numeric GpsStatus value, so the item order must follow that enum's
		/// numbering.
		/// </summary>
		private void rcAccount_CustomFormActivateItem(object sender, CustomFormEventArgs e)
		{
			RalleNix.Controls.DataEntry.ExpressComboBox erc = e.EditableControl as RalleNix.Controls.DataEntry.ExpressComboBox;

			switch(e.Item.Name)
			{
				case "lbs" :
					if(erc != null)
					{
						erc.Items.Add(ExpressSettings.GPS_Status.On.ToString());
						erc.Items.Add(ExpressSettings.GPS_Status.Off.ToString());
						erc.Items.Add(ExpressSettings.GPS_Status.AutoDetect.ToString());
						erc.SelectedIndex = (int)ExpressSettings.Instance.GpsStatus;
					}
					break;
				case "toolbar" :
					if(erc != null)
					{
						erc.Items.Add(SharedStrings.Yes);
						erc.Items.Add(SharedStrings.No);
						erc.SelectedIndex = rfToolbar.IntFieldValue;
					}
					break;
			}

		}
        #endregion

		#region Auto Updates - RenderedControl Activate Item
		/// <summary>
		/// handles child control load events!
		/// </summary>
		/// <param name="sender">Object that is responsible for event firing ("The Form")</param>
		/// <param name="e">Event Arguments</param>
		private void rcAutoUpdates_CustomFormActivateItem(object sender, CustomFormEventArgs e)
		{
			// Fills the frequency and slot editors when they open. Frequency items are added as
			// None, 4, 6, 12 and 24 hours, then Custom, and both the initial selection and
			// Frequency_SelectedIndexChanged treat the list position as the enum value.
			RalleNix.Controls.DataEntry.ExpressComboBox erc = null;
			switch(e.Item.Name)
			{
				case "frequency" :
					erc = e.EditableControl as RalleNix.Controls.DataEntry.ExpressComboBox;
					if(erc != null)
					{
						erc.Items.Add(GetAutoUpdateTypeText( ExpressSettings.AutoUpdateTypes.None ));
						erc.Items.Add(GetAutoUpdateTypeText( ExpressSettings.AutoUpdateTypes.Every4Hours ));
						erc.Items.Add(GetAutoUpdateTypeText( ExpressSettings.AutoUpdateTypes.Every6Hours ));
						erc.Items.Add(GetAutoUpdateTypeText( ExpressSettings.AutoUpdateTypes.Every12Hours ));
						erc.Items.Add(GetAutoUpdateTypeText( ExpressSettings.AutoUpdateTypes.Every24Hours ));
						erc.Items.Add(GetAutoUpdateTypeText( ExpressSettings.AutoUpdateTypes.Custom ));
						erc.SelectedIndex = (int)this.AutoUpdateType;
						// The handler is attached only after the initial selection is set.
						erc.SelectedIndexChanged+= new EventHandler(Frequency_SelectedIndexChanged);
					}
					break;
				case "updatenumber" :
					erc = e.EditableControl as RalleNix.Controls.DataEntry.ExpressComboBox;
					if(erc != null)
					{
						// The seven slot labels are picked by position, and AutoUpdateNumber takes
						// the selected index as its slot.
						erc.Items.Add(SharedStrings.AutoUpdate1);
						erc.Items.Add(SharedStrings.AutoUpdate2);
						erc.Items.Add(SharedStrings.AutoUpdate3);
						erc.Items.Add(SharedStrings.AutoUpdate4);
						erc.Items.Add(SharedStrings.AutoUpdate5);
						erc.Items.Add(SharedStrings.AutoUpdate6);
						erc.Items.Add(SharedStrings.AutoUpdate7);
						erc.SelectedIndex = this.AutoUpdateNumber;
						erc.SelectedIndexChanged += new EventHandler(AutoUpdate_SelectedIndexChanged);
					}
					break;

			}
		}

		/// <summary>
		/// Frequency Selected Item Changed Event
		/// </summary>
		/// <param name="sender">Object that is responsible for event firing Rendered Combo Box</param>
		/// <param name="e">Event Arguments</param>
		void Frequency_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Updates only the working frequency and which fields are shown. ExpressSettings
			// changes only in SaveAutoUpdatesInfo.
			ExpressComboBox erc = sender as ExpressComboBox;
			if(erc != null)
			{
				this.AutoUpdateType = (ExpressSettings.AutoUpdateTypes)erc.SelectedIndex;
			}

			ShowAutoUpdateControls(this.AutoUpdateType);

		}

		/// <summary>
		/// Auto Update #  Item Changed Event
		/// </summary>
		/// <param name="sender">Object that is responsible for event firing ("The Form")</param>
		/// <param name="e">Event Arguments</param>
		void AutoUpdate_SelectedIndexChanged(object sender, EventArgs e)
		{			
			// Saves the slot being left before AutoUpdateNumber moves. Example: editing slot 1 and
			// choosing slot 3 stores slot 1's days and time, then loads slot 3's into the fields.
			SaveCurrentCustomAutoUpdate();

			ExpressComboBox erc = sender as ExpressComboBox;
			if(erc != null)
			{
				this.AutoUpdateNumber = erc.SelectedIndex;
			}
			rfDaysOfWeek.Sunday = CustomAutoUpdates[this.AutoUpdateNumber].DayOfWeek[0];
			rfDaysOfWeek.Monday = CustomAutoUpdates[this.AutoUpdateNumber].DayOfWeek[1];
			rfDaysOfWeek.Tuesday = CustomAutoUpdates[this.AutoUpdateNumber].DayOfWeek[2];
			rfDaysOfWeek.Wednesday = CustomAutoUpdates[this.AutoUpdateNumber].DayOfWeek[3];
			rfDaysOfWeek.Thursday = CustomAutoUpdates[this.AutoUpdateNumber].DayOfWeek[4];
			rfDaysOfWeek.Friday = CustomAutoUpdates[this.AutoUpdateNumber].DayOfWeek[5];
			rfDaysOfWeek.Saturday = CustomAutoUpdates[this.AutoUpdateNumber].DayOfWeek[6];
			// The slot's TimeSpan goes through ToString and ParseTimeToDisplay, the same path as
			// the initial load.
			rfDaysTime.StrFieldValue = ParseTimeToDisplay(CustomAutoUpdates[this.AutoUpdateNumber].StartTime.ToString());
		}
		#endregion

		#region Toolbar - RenderedControl Activate Item
		/// <summary>
		/// Matches on the item's Index rather than its name. Index 0 gets the Yes/No list, selected
		/// from the field's current index.
		/// </summary>
		private void rcToolbar_CustomFormActivateItem(object sender, CustomFormEventArgs e)
		{
			RalleNix.Controls.DataEntry.ExpressComboBox erc = null;
			switch(e.Item.Index)
			{
				case 0:
					erc = e.EditableControl as RalleNix.Controls.DataEntry.ExpressComboBox;
					if(erc != null)
					{
						erc.Items.Add(SharedStrings.Yes);
						erc.Items.Add(SharedStrings.No);
						erc.SelectedIndex = rfToolbar.IntFieldValue;
					}
					break;
			}
		}
		#endregion

		#region Location - RenderedControl Activate Item
		/// <summary>
		/// Fills the location editors when they open, matched by field name. The language codes are
		/// compared without regard to case.
		/// </summary>
		private void rcLocation_CustomFormActivateItem(object sender, CustomFormEventArgs e)
		{
			RalleNix.Controls.DataEntry.ExpressComboBox erc = e.EditableControl as RalleNix.Controls.DataEntry.ExpressComboBox;

			switch(e.Item.Name)
			{
				case "language" :
					if(erc != null)
					{
						erc.Items.Add(SharedStrings.PhoneDefault);
						erc.Items.Add(SharedStrings.English);
						erc.Items.Add(SharedStrings.French);

						if(ExpressSettings.Language.Equals("en", StringComparison.OrdinalIgnoreCase))
							erc.SelectedIndex = 1;
						else if(ExpressSettings.Language.Equals("fr", StringComparison.OrdinalIgnoreCase))
							erc.SelectedIndex = 2;
						else
							erc.SelectedIndex = 0;
					}
					break;
				case "country" :
					if(erc != null)
					{
						int iSelected = -1;
						int iIndex = 0;
						foreach(CountryCode cc in Utility.CountryCodes)
						{
							erc.Items.Add(cc.Country);
							// Selects the first country equal to the field text. The selection
							// stays -1 when none matches.
							if(iSelected == -1 && cc.Country.Equals(rfLocationCountry.StrFieldValue))
								iSelected = iIndex;
							iIndex++;
						}

						erc.SelectedIndex = iSelected;
					}
					break;
				case "defaultunits" :
					if(erc != null)
					{
						erc.Items.Add(SharedStrings.English);
						erc.Items.Add(SharedStrings.Metric);

						// Only the exact English text selects index 0; anything else selects
						// Metric.
						if(rfLocationDefaultUnits.StrFieldValue.Equals(SharedStrings.English))
							erc.SelectedIndex = 0;
						else
							erc.SelectedIndex = 1;
					}
					break;
			}
		}
		#endregion

		#region Home Screen - RenderedControl Activate Item
		/// <summary>
		/// Fills the home-screen editors when they open. Names other than weather location and
		/// priority fall to the Yes/No case, which picks the field by its Index, 0 to 2.
		/// </summary>
		private void rcHomeScreen_CustomFormActivateItem(object sender, CustomFormEventArgs e)
		{
			RalleNix.Controls.DataEntry.ExpressComboBox erc = null;
			int iSelected = -1;
			switch(e.Item.Name)
			{
				case "weatherlocation" :
					erc = e.EditableControl as RalleNix.Controls.DataEntry.ExpressComboBox;
					if(erc != null)
					{
						for(int a=0; a<WeatherCache.Instance.Items.Count; a++)
						{
							LocationItem li = WeatherCache.Instance.Items[a];
							if(null != li && li.LocType == LocationItem.LocationTypeEnum.WeatherForecast )
							{
								erc.Items.Add(li.LocationDesc);
								// iSelected is overwritten on each match, so the last matching
								// entry is selected. It is compared with the stored location, not
								// the field's current text.
								if(li.LocationDesc == HomeSettings.WeatherLocation)
								{
									iSelected = erc.Items.Count - 1;
								}
							}
						}

						erc.SelectedIndex = iSelected;
					}

					break;
				case "priority" :
					erc = e.EditableControl as RalleNix.Controls.DataEntry.ExpressComboBox;
					if(erc != null)
					{
						// Items "0" to "19" are listed, so the priority value doubles as the list
						// index.
						for( int a = 0; a <= 19; a++ ) {
							erc.Items.Add( a.ToString() );
						}

						erc.SelectedIndex = HomeSettings.Priority;
					}
					break;
				default:
					erc = e.EditableControl as RalleNix.Controls.DataEntry.ExpressComboBox;
					if(erc != null)
					{
						erc.Items.Add(SharedStrings.Yes);
						erc.Items.Add(SharedStrings.No);

						switch(e.Item.Index)
						{
							case 0:
								erc.SelectedIndex = rfHomeNews.IntFieldValue;
								break;
							case 1:
								erc.SelectedIndex = rfHomeStocks.IntFieldValue;
								break;
							case 2:
								erc.SelectedIndex = rfHomeWeather.IntFieldValue;
								break;
						}
					}
					break;
			}
		}
		#endregion

		#region HideAll
		/// <summary>
		/// Hides all eight screens. SetViewType then shows exactly one.
		/// </summary>
		private void HideAll()
		{
			rcAccount.Visible				= false;
			rcLocation.Visible				= false;
			rcChannels.Visible				= false;
			rcEMail.Visible					= false;
			rcAutoUpdates.Visible			= false;
			rcToolbar.Visible				= false;
			rcPurchases.Visible				= false;
			rcHomeScreen.Visible			= false;
		}
		#endregion

		#region SetViewByViewType
		/// <summary>
		/// Moves focus into the current screen without rebuilding or showing it. Channels focuses
		/// its inner list.
		/// </summary>
		private void SetViewByViewType()
		{
			switch(ViewType)
			{
				case ViewTypes.Account:
					this.ActiveControl = rcAccount;
					break;
				case ViewTypes.Location:
					this.ActiveControl = rcLocation;
					break;
				case ViewTypes.Channels:
					this.ActiveControl = rcChannels.rlChannels;
					break;
				case ViewTypes.EMail:
					this.ActiveControl = rcEMail;
					break;
				case ViewTypes.AutoUpdates:
					this.ActiveControl = rcAutoUpdates;
					break;
				case ViewTypes.Toolbar:
					this.ActiveControl = rcToolbar;
					break;
				case ViewTypes.Purchases:
					this.ActiveControl = rcPurchases;
					break;
				case ViewTypes.HomeScreen:
					this.ActiveControl = rcHomeScreen;
					break;
			}
		}
		#endregion

		#region SetViewType
		/// <summary>
		/// Runs on every tab change: it hides all screens, restores the default menu, builds the
		/// screen if needed, shows and focuses it, and finally records it in ViewType.
		/// </summary>
		private void SetViewType(ViewTypes type)
		{
			HideAll();

			SetMainMenu( this.mainMenu1 );

			CreateControls(type);

			switch(type)
			{
				case ViewTypes.Account:
					this.ActiveControl = rcAccount;
					rcAccount.Visible = true;
					break;
				case ViewTypes.Location:
					this.ActiveControl = rcLocation;
					rcLocation.Visible = true;
					break;
				case ViewTypes.Channels:
					this.ActiveControl = rcChannels.rlChannels;
					rcChannels.Visible = true;
					break;
				case ViewTypes.EMail:
					this.ActiveControl = rcEMail;
					rcEMail.Visible = true;
					break;
				case ViewTypes.AutoUpdates:
					this.ActiveControl = rcAutoUpdates;
					rcAutoUpdates.Visible = true;
					break;
				case ViewTypes.Toolbar:
					this.ActiveControl = rcToolbar;
					rcToolbar.Visible = true;
					break;
				case ViewTypes.Purchases:
				{
					Cursor.Current = Cursors.WaitCursor;

					// Refresh the list everytime the user taps on the 'Purchases' tab.
					SupercallProxyServer proxyServer = new SupercallProxyServer( true );
					SupercallPurchaseStatus supercallPurchaseStatus = new SupercallPurchaseStatus();
					proxyServer.Items.Add( supercallPurchaseStatus );
					proxyServer.Process();
					proxyServer.ProcessResponse();
					
					PurchasedItemsCache.SaveToCache();

					Cursor.Current = Cursors.Default;
					rcPurchases.Invalidate();
					
					this.ActiveControl = rcPurchases;

					// Sets the menu item states for the current selection before the list is
					// shown.
					this.rcPurchases_ListItemChanged(this, null);

					rcPurchases.Visible = true;

					// With no purchases a message is shown and the default menu is kept. Otherwise
					// the Download/Cancel menu is assigned to Menu and installed, and the item
					// states are refreshed for that menu.
					if( PurchasedItemsCache.Instance.GetNumItems() == 0 )
					{
						MessageBox.Show( SharedStrings.NoPurchaseMsg );
						SetMainMenu( this.mainMenu1 );
					}
					else
					{
						SetMainMenu( this.Menu = this.mainMenuDownloadCancelSub );
						this.rcPurchases_ListItemChanged(this, null);
					}
					break;
				}
				case ViewTypes.HomeScreen:
					this.ActiveControl = rcHomeScreen;
					rcHomeScreen.Visible = true;
					break;
			}
			ViewType = type;
		}
		#endregion

		#region settingsTab Change & Clicked Events
		/// <summary>
		/// Maps tab indexes to screens in the order the constructor added them. Any index outside 0
		/// to 7 only hides the pop-up.
		/// </summary>
		private void settingsTab_SettingsTabChanged(object sender, SettingsTabEventArgs e)
		{
			menuControl.Visible = false;
			switch(e.Index)
			{
				case 0:
					SetViewType(ViewTypes.Account);	// Account
					break;
				case 1:
					SetViewType(ViewTypes.AutoUpdates);	// Auto Updates
					break;
				case 2:
					SetViewType(ViewTypes.Channels);	// Channels
					break;
				case 3:
					SetViewType(ViewTypes.EMail);	// EMail
					break;
				case 4:
					SetViewType(ViewTypes.Location);	// Location
					break;
				case 5:
					SetViewType(ViewTypes.Purchases);	// Purchases
					break;
				case 6:
					SetViewType(ViewTypes.HomeScreen);	// HomeScreen/Today
					break;
				case 7:
					SetViewType(ViewTypes.Toolbar);	// Toolbar
					break;
			}
		}

		/// <summary>
		/// Rebuilds the pop-up from the tab names each time. Its width is the widest name plus
		/// ScaleX(8). For example, names measuring 60 and 85 pixels with a padding of 8 give a
		/// width of 93.
		/// </summary>
		private void settingsTab_SettingsTabClicked(object sender, SettingsTabEventArgs e)
		{
			menuHandler.Clear();

			int items = 0;
			Graphics g = CreateGraphics();
			
			for(int i=0; i<settingsTab.Items.Count; i++)
			{
				string strName = settingsTab.Items[i];
				menuHandler.AddItem(strName);
				Size size = g.MeasureString(strName, Constants.FontNormal).ToSize();

				items = System.Math.Max(items, size.Width + Configuration.ScaleX(8));
			}
			// The Graphics object is used only for measuring and is released before the size is
			// applied.
			g.Dispose();

			int height = menuHandler.GetTotalHeight() + Configuration.ScaleY(2);
			menuControl.Size = new Size(items, height);

			// A list taller than the space below the tab strip is cut to that space and switched
			// to scrolling.
			if(height > this.ClientRectangle.Height - settingsTab.Height)
			{
				menuControl.Height = this.ClientRectangle.Height - settingsTab.Height;
				menuControl.AutoScroll = true;
				menuControl.SupportScrolling = true;
			}

			menuControl.Visible = true;
			ActiveControl = menuControl;
		}
		#endregion
		#endregion

		/// <summary>
		/// Setting the property closes the form, and the Closing handler then saves the visited
		/// screens.
		/// </summary>
		private void menuSave_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Closes without saving, because the Closing handler saves only on OK.
		/// </summary>
		private void menuCancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}

		/// <summary>
		/// Returns the display text for a frequency. The two minute-based types return fixed
		/// English text, and an unknown value returns an empty string.
		/// </summary>
		private static string GetAutoUpdateTypeText(ExpressSettings.AutoUpdateTypes type)
		{
			switch(type)
			{
				case ExpressSettings.AutoUpdateTypes.Custom:	return SharedStrings.Custom;
				case ExpressSettings.AutoUpdateTypes.Every10Minutes: return "Every 10 Minutes";
				case ExpressSettings.AutoUpdateTypes.Every30Minutes: return "Every 30 Minutes";
				case ExpressSettings.AutoUpdateTypes.Every24Hours:	return SharedStrings.Every24Hours;
				case ExpressSettings.AutoUpdateTypes.Every12Hours:	return SharedStrings.Every12Hours;
				case ExpressSettings.AutoUpdateTypes.Every4Hours:	return SharedStrings.Every4Hours;
				case ExpressSettings.AutoUpdateTypes.Every6Hours:	return SharedStrings.Every6Hours;
				case ExpressSettings.AutoUpdateTypes.None:			return SharedStrings.NoAutoUpdates;
				default: return string.Empty;
			}
		}	

		/// <summary>
		/// Opens the purchase form modally in download mode for the selected item's link. Once it
		/// returns, this form is activated again before ActivateInstall runs.
		/// </summary>
		private void menuDownload_Click(object sender, EventArgs e)
		{
			PurchasedItem item = purchasesHandler.SelectedItem;
			if( null != item )
			{
				SyrafenPurchaseForm frmPurchase = new SyrafenPurchaseForm();
				frmPurchase.ViewType = SyrafenPurchaseForm.ViewTypes.DownloadApp;
				frmPurchase.DownloadURL = item.DownloadLink;
				frmPurchase.ShowDialog();

				Activate();
				frmPurchase.ActivateInstall();
			}
		}

		/// <summary>
		/// AutoBill "Y" sends a cancel request to the server and saves the purchase cache. Any
		/// other value opens the purchase form to renew. The menu states are refreshed in both
		/// cases.
		/// </summary>
		private void menuCancelSubscription_Click(object sender, EventArgs e)
		{
			PurchasedItem item = purchasesHandler.SelectedItem;

			if(null == item)
				return;

			if(item.AutoBill.Equals("Y"))
			{
				// tell server to stop subscription here.
				Cursor.Current = Cursors.WaitCursor;
				SupercallProxyServer proxyServer = new SupercallProxyServer(true);
				SupercallCancelSubscription supercallCancelSubscription = new SupercallCancelSubscription();
				supercallCancelSubscription.SubscriptionID = item.SubscriptionID;
				proxyServer.Items.Add(supercallCancelSubscription);
				proxyServer.Process();
				proxyServer.ProcessResponse();
				PurchasedItemsCache.SaveToCache();

				Cursor.Current = Cursors.Default;
				rcPurchases_ListItemChanged(this, null);
				rcPurchases.Invalidate();
			}
			else
			{
				object oItem = null;
				// The catalog is searched first, then the premium list, so a premium match
				// replaces a catalog match. oItem stays null if neither list has the ID.
				CatalogItem ci = CatalogSettings.Instance.GetItemByID(item.ID);
				if(null != ci)
					oItem = ci;

				PremiumItem pi = PremiumSettings.Instance.GetItemByID(item.ID);
				if(null != pi)
					oItem = pi;

				Helper.ShowFenbenixPurchaseForm(this, oItem);
				rcPurchases_ListItemChanged(this, null);
				rcPurchases.Invalidate();
			}
		}

		/// <summary>
		/// Sends the same purchase-status request as the Purchases branch of SetViewType and saves
		/// the cache. It does not redraw the list.
		/// </summary>
		private void RequestPurchaseData()
		{
			Cursor.Current = Cursors.WaitCursor;
			SupercallProxyServer proxyServer = new SupercallProxyServer( true );
			SupercallPurchaseStatus supercallPurchaseStatus = new SupercallPurchaseStatus();
			proxyServer.Items.Add( supercallPurchaseStatus );
			proxyServer.Process();
			proxyServer.ProcessResponse();
			
			PurchasedItemsCache.SaveToCache();

			Cursor.Current = Cursors.Default;
		}
	}
}
