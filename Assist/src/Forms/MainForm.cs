/*
 * Hosts the Assist channel screen: a rendered list of call-now entries, a detail control that
 * shows an item in one of two modes, a ticker of banner ads at the top and a command bar at the
 * bottom. SetViewType switches between the list, item and info views: it hides everything,
 * installs the matching menu and bar items, and shows one control. Detail fetches and list updates
 * run through a progress control held in ProxyControl, and while one exists, Update, drarodor and
 * closing from the top-level views are refused. When the request completes, VtOnReturn picks the
 * next view. Cache and locale events are subscribed on Load and removed only when a close really
 * goes through.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

using RalleNix.Data;
using RalleNix.Server;
using RalleNix.Controls;
using RalleNix.Interfaces;
using RalleNix.Miscellaneous;
using Assist.Controls;
using Assist.Handler_Support;

namespace Assist.Forms
{
	/// <summary>
	/// Summary description for MainForm.
	/// </summary>
	public class MainForm : RalleNix.Forms.BaseForm
	{
        protected static RalleNix.util.logging.Logger logger = RalleNix.util.logging.LogManager.getLogManager().getLogger("Assist");

        /// <summary>
        /// DraroDor and Extras are only exit markers used by ReturnType. None in VtOnReturn means no
        /// request is waiting to return.
        /// </summary>
        public enum ViewTypes { None, DraroDor, CallNowList, CallNowItem, CallNowInfo, Extras };

        /// <summary>
        /// Parameterless callback used with Invoke, so handlers raised by the caches can rerun
        /// their work on the form's UI thread.
        /// </summary>
        private delegate void Task();

        private VerticalTickerControl AdsBanner = new VerticalTickerControl();
        private TuxedoCommandBar CommandBar = new TuxedoCommandBar();

        /// <summary>
        /// Command bar IDs. SetViewType attaches them to bar items, and
        /// CommandBar_CommandBarItemClicked maps each one back to the menu handler that does the
        /// same job.
        /// </summary>
        const int CMDBAR_DRARODOR = 1;
        const int CMDBAR_UPDATE = 2;
        const int CMDBAR_BACK = 3;
        const int CMDBAR_MOREINFO = 4;
        const int CMDBAR_DIAL = 5;

        private System.Windows.Forms.MainMenu mainMenuList;
        private System.Windows.Forms.MenuItem menuItemUpate;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItemDraroDor;
        private System.Windows.Forms.MenuItem menuItemAbout;
        private System.Windows.Forms.MenuItem menuItemSettings;
        private System.Windows.Forms.MainMenu mainMenuItem;
		private System.Windows.Forms.MainMenu mainMenuInfo;
		private System.Windows.Forms.MenuItem menuItemDone;
		private System.Windows.Forms.MenuItem menuItemDone2;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuItemMoreInfo;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.MenuItem menuItemDraroDor1;
		private System.Windows.Forms.MenuItem menuItemSettings1;
		private System.Windows.Forms.MenuItem menuItemAbout1;
        private System.Windows.Forms.MenuItem menuItemCall;
        private System.Windows.Forms.MenuItem menuItemCall2;

        private RenderedListControl rlCallNow = new RenderedListControl();
        private CallNowControl ctrlCallNow = new CallNowControl();
        private CallNowListHandler listHandler = new CallNowListHandler();
        /// <summary>
        /// Public and sometimes set directly just before Close(), so that CallNowForm_Closing and
        /// ReturnType see an exit marker rather than the view on screen.
        /// </summary>
        public MainForm.ViewTypes ViewType = MainForm.ViewTypes.CallNowList;
        /// <summary>
        /// Starts at None, the enum's first value. It is set when a server request is started and
        /// reset to None after ProxyControl_ProxyRequestCompleted has used it.
        /// </summary>
        private MainForm.ViewTypes VtOnReturn;
        /// <summary>
        /// Set on first activation. Closing uses it so that ChannelFormClosing is only reported
        /// after ChannelFormReady was sent.
        /// </summary>
        protected bool bChannelReady;

		/// <summary>
		/// Required designer variable.
		/// </summary>
        private System.ComponentModel.IContainer components = null;

        public MainForm()
		{
			//
			// Required to support the Windows Form Designer
			//
			InitializeComponent();

            // Menu texts come from SharedStrings rather than the designer, so this runs right
            // after InitializeComponent and again whenever the locale changes.
            LocalizeForm();

            // Off
            HideAll();

            // The two Fill views are added before the docked bars. In WinForms the controls added
            // last dock first, so the bars claim their edges and the list or detail view takes the
            // space that remains.
            ctrlCallNow.Dock = DockStyle.Fill;
            Controls.Add(ctrlCallNow);

            rlCallNow.Dock = DockStyle.Fill;
            rlCallNow.SupportRenderedListHandler = listHandler;
            rlCallNow.ListItemSelected += new ListItemSelected(rlCallNow_ListItemSelected);
            Controls.Add(rlCallNow);

            CommandBar.Dock = DockStyle.Bottom;
            CommandBar.CommandBarItemClicked += new CommandBarItemClicked(CommandBar_CommandBarItemClicked);
            Controls.Add(CommandBar);

            AdsBanner.EventTickerClicked += new EventTickerClicked(AdsBanner_EventTickerClicked);
            AdsBanner.EventTickerChanged += new EventTickerChanged(AdsBanner_EventTickerChanged);
            AdsBanner.Dock = DockStyle.Top;
            // The banner width matches the 240-pixel client width set in InitializeComponent, and
            // its height comes from the ticker control itself.
            AdsBanner.Size = new Size(240, VerticalTickerControl.TickerHeight);
            Controls.Add(AdsBanner);

            // Init command bar
            this.InitializeTitleBarCommandBar(CommandBar, SharedStrings.AppNameShort + " " + SharedStrings.Assist);

            // Init Banner Display
            UpdateAdBanner(true);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here. The controls added in the constructor
            // live in Controls and are released with the form.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void LocalizeForm()
        {
            menuItemUpate.Text = SharedStrings.Update;
            menuItem2.Text = SharedStrings.Menu;
            menuItemDraroDor.Text = SharedStrings.DraroDor;
            menuItemSettings.Text = SharedStrings.ExpressSettings;
            menuItemAbout.Text = SharedStrings.AboutExpress;

            menuItemDone.Text = SharedStrings.Back;
            menuItem4.Text = SharedStrings.Menu;
            menuItemCall.Text = SharedStrings.Call;
            menuItemMoreInfo.Text = SharedStrings.MoreInfo;
            menuItemDraroDor1.Text = SharedStrings.DraroDor;
            menuItemSettings1.Text = SharedStrings.ExpressSettings;
            menuItemAbout1.Text = SharedStrings.AboutExpress;

            menuItemDone2.Text = SharedStrings.Back;
            menuItemCall2.Text = SharedStrings.Call;
        }

        /// <summary>
        /// Raised by AdvertisingCache. Invoke is synchronous, so the caching thread waits until the
        /// banner and list ads have been rebuilt on the UI thread.
        /// </summary>
        void Instance_AdsRefreshed(object sender)
        {
            logger.info("Assist.Instance_AdsRefreshed");
            Invoke(new Task(Instance_AdsRefreshed));
        }

        void Instance_AdsRefreshed()
        {
            // The list handler refreshes its own ad entry first, then the top ticker is rebuilt
            // and made visible if ads exist.
            listHandler.RefreshAd();
            UpdateAdBanner(true);
        }

        /// <summary>
        /// Same marshalling pattern as the ads handler, for CallNowCache updates.
        /// </summary>
        void Instance_CallNowRefreshed(object sender)
        {
            logger.info("Assist.Instance_CallNowRefreshed");
            Invoke(new Task(Instance_CallNowRefreshed));
        }

        /// <summary>
        /// A scheduled update refilled the cache, so the list takes the new entries and is redrawn.
        /// </summary>
        void Instance_CallNowRefreshed()
        {
            listHandler.Reload();
            // Reload alone does not repaint the rendered list, so it is invalidated to draw the
            // new entries.
            rlCallNow.Invalidate();
        }

        void BaseStrings_LocaleChanged()
        {
            logger.info("Assist.BaseStrings_LocaleChanged");
            // Only texts are reapplied. Command bar items keep their old captions until the next
            // SetViewType rebuilds them.
            LocalizeForm();
        }

        private void CallNowForm_Activated(object sender, System.EventArgs e)
        {
            // Tracks foreground state for other components. Deactivate clears it again.
            Configuration.IsAppActive = true;

            if (!bChannelReady)
            {
                // The flag is set before the call, so ChannelFormReady is sent at most once per
                // form, even though Activated fires on every return to the form.
                bChannelReady = true;

                IProvideCommonService cs = Utility.CommonService;
                if (cs != null)
                {
                    cs.ChannelFormReady("ASSIST", this);
                }
            }
        }

        private void CallNowForm_Deactivate(object sender, System.EventArgs e)
        {
            Configuration.IsAppActive = false;
        }

        private void CallNowForm_Load(object sender, System.EventArgs e)
        {
            // The first view is built on Load, because the constructor left every control hidden.
            SetViewType(MainForm.ViewTypes.CallNowList);

            ChannelManagement.TrackAction("ASSIST", "OPEN_CHANNEL");

            // These three subscriptions are undone in CallNowForm_Closing. Removing a newly
            // created delegate works because C# delegates compare equal by target and method.
            AdvertisingCache.Instance.AdsRefreshed += new AdsRefreshed(Instance_AdsRefreshed);
            CallNowCache.Instance.CallNowRefreshed += new CallNowRefreshed(Instance_CallNowRefreshed);
            BaseStrings.LocaleChanged += new LocaleChanged(BaseStrings_LocaleChanged);

            // Restore to default cursor
            Cursor.Current = Cursors.Default;

            // Menu Hack!
            Utility.AddMenuHack(this);
        }

        /// <summary>
        /// Close/Go-Back
        /// </summary>
        public override void CloseEx()
        {
            // Resetting the view to the list first makes CallNowForm_Closing treat this as a real
            // close instead of a back step. The close is still refused while a request is running.
            SetViewType(MainForm.ViewTypes.CallNowList);

            base.CloseEx();
        }

        /// <summary>
        /// Close doubles as the back key. From the item view it steps back to the list, from the
        /// info view back to the item, and the form stays open. From the list, drarodor or extras
        /// the form really closes, unless a server request is still in progress.
        /// </summary>
        private void CallNowForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            switch (ViewType)
            {
                case MainForm.ViewTypes.DraroDor:
                case MainForm.ViewTypes.CallNowList:
                case MainForm.ViewTypes.Extras:
                    // A pending request keeps the form open, because its completion handler still
                    // needs ProxyControl and the form.
                    if (ProxyControl != null)
                    {
                        e.Cancel = true;
                    }
                    break;
                case MainForm.ViewTypes.CallNowItem:
                    // From the item view, back means the list. The close is cancelled, so the
                    // cleanup below is skipped.
                    SetViewType(MainForm.ViewTypes.CallNowList);
                    e.Cancel = true;
                    break;
                case MainForm.ViewTypes.CallNowInfo:
                    SetViewType(MainForm.ViewTypes.CallNowItem);
                    e.Cancel = true;
                    break;
            }

            // Only a close that goes through reaches this point. It unhooks the cache and locale
            // events and writes the three caches to storage.
            if (!e.Cancel)
            {
                IProvideCommonService cs = Utility.CommonService;
                if ((cs != null) && bChannelReady)
                {
                    cs.ChannelFormClosing(this);
                }

                AdvertisingCache.Instance.AdsRefreshed -= new AdsRefreshed(Instance_AdsRefreshed);
                CallNowCache.Instance.CallNowRefreshed -= new CallNowRefreshed(Instance_CallNowRefreshed);
                BaseStrings.LocaleChanged -= new LocaleChanged(BaseStrings_LocaleChanged);

                // Save Cached Data
                ChannelManagement.SaveToCache();
                // The caches are saved on every real close, whatever view it comes from.
                AdvertisingCache.SaveToCache();
                CallNowCache.SaveToCache();
            }
        }

        #region Navigation

        private void CommandBar_CommandBarItemClicked(object sender, TuxedoCommandBarEventArgs e)
        {
            // Bar clicks reuse the menu handlers with a null EventArgs, so both input paths behave
            // the same. Unknown IDs are ignored.
            switch (e.Item.ID)
            {
                case CMDBAR_DRARODOR:
                    menuItemDraroDor_Click(this, null);
                    break;
                case CMDBAR_UPDATE:
                    menuItemUpdate_Click(this, null);
                    break;
                case CMDBAR_BACK:
                    menuItemBack_Click(this, null);
                    break;
                case CMDBAR_MOREINFO:
                    menuItemMoreInfo_Click(this, null);
                    break;
                case CMDBAR_DIAL:
                    menuItemCall_Click(this, null);
                    break;
            }
        }

        private void rlCallNow_ListItemSelected(object sender, RenderedListEventArgs e)
        {
            // Entries that are not CallNowItem, such as the ad row the list handler may supply,
            // only reactivate the form.
            CallNowItem cni = e.Item as CallNowItem;
            if (cni != null)
            {
                switch (cni.Action)
                {
                    case CallNowItem.ActionType.Info:
                        // RequestInfo returns true only when the details are already loaded. If it
                        // starts a fetch instead, it returns false, and the completion handler
                        // opens the item view through VtOnReturn. In that case the tracking call
                        // here is skipped.
                        if (RequestInfo())
                        {
                            ChannelManagement.TrackAction("ASSIST", "OPEN_CNINFO_" + cni.ListID);
                            SetViewType(MainForm.ViewTypes.CallNowItem);
                        }
                        break;
                    case CallNowItem.ActionType.Message:
                        IProvideCommonService cs = Utility.CommonService;
                        if (cs != null)
                        {
                            ChannelManagement.TrackAction("ASSIST", "OPEN_CNMESSAGE_" + cni.ListID);
                            cs.DisplayAlert(this, cni.ActionInfo);
                        }
                        break;
                    case CallNowItem.ActionType.Phone:
                        // Phone entries dial the same way as the Call menu item, from the
                        // handler's selected item.
                        menuItemCall_Click(this, null);
                        break;
                    case CallNowItem.ActionType.Product:
                        IProvideCommonService cs2 = Utility.CommonService;
                        if (cs2 != null)
                        {
                            ChannelManagement.TrackAction("ASSIST", "OPEN_CNPRODUCT_" + cni.ListID);
                            // A true return means the product is shown elsewhere. Setting Extras
                            // before Close makes ReturnType report Extras, and the Closing switch
                            // lets the form close.
                            if (cs2.DisplayProduct(this, cni.ActionInfo))
                            {
                                ViewType = ViewTypes.Extras;
                                Close();
                            }
                        }
                        break;
                    case CallNowItem.ActionType.Url:
                        ChannelManagement.TrackAction("ASSIST", "OPEN_CNURL_" + cni.ListID);
                        // Url entries hand ActionInfo to the browser, and the form keeps its
                        // current view.
                        Utility.BrowseToURL(cni.ActionInfo);
                        break;
                    default:
                        // No action
                        break;
                }
            }
            else
            {
                Activate();
            }
        }

        private bool RequestInfo()
        {
            // Only one server request at a time. While ProxyControl exists the tap does nothing
            // and false is returned.
            if (ProxyControl == null)
            {
                CallNowItem cni = listHandler.GetSelectedItem() as CallNowItem;
                if (cni != null)
                {
                    // A HasDetails of "N" means there is nothing to show, so no request is made
                    // and the view stays on the list.
                    if (cni.HasDetails == "N")
                    {
                        return false;
                    }

                    if (cni.Detail != null)
                    {
                        return true;
                    }
                    else
                    {
                        ProxyServerBase psb = cni.CreateDetailRequest();
                        if (psb != null)
                        {
                            // Everything is hidden before the progress control is added.
                            // SetViewType(ViewType) below then rebuilds the current list view
                            // around it, with the progress control docked at the bottom.
                            HideAll();

                            ProxyControl = new ProxyServerProgressControl(this, psb);
                            if (ProxyControl != null)
                            {
                                ProxyControl.Dock = DockStyle.Bottom;
                                ProxyControl.ProxyRequestCompleted += new ProxyRequestCompleted(ProxyControl_ProxyRequestCompleted);
                                Controls.Add(ProxyControl);
                                // Tells the completion handler to open the item view once the
                                // details have arrived.
                                VtOnReturn = ViewTypes.CallNowItem;
                            }
                            
                            SetViewType(ViewType);
                        }
                    }
                }
            }

            // Reached when a fetch was started, no item is selected, a request is already running
            // or no request could be created. In every case the caller must not switch views.
            return false;
        }

        #endregion

        #region Banner Ads

        private void UpdateAdBanner(bool bShow)
        {
            // When banner ads are turned off, nothing here runs and the banner keeps whatever
            // visibility it already had.
            if (ExpressSettings.ShowBannerAds)
            {
                List<ISupportGetTickerText> adList = new List<ISupportGetTickerText>();
                
                AdvertisingItem ai = new AdvertisingItem();
                // The cache is walked like a cursor. Reset rewinds it, and GetNextBannerAd returns
                // null after the last ad, which ends the loop.
                AdvertisingCache.ResetBannerAds();
                while ((ai = AdvertisingCache.GetNextBannerAd()) != null)
                {
                    adList.Add(ai);
                }

                if (adList.Count > 0)
                {
                    AdsBanner.LoadMessageList(adList, true);
                    AdsBanner.Start();
                    // Visibility follows bShow only when there is at least one ad. With none, the
                    // banner is always hidden.
                    AdsBanner.Visible = bShow;
                }
                else
                {
                    AdsBanner.Visible = false;
                }
            }
        }

        private void AdsBanner_EventTickerClicked(object sender, object key)
        {
            AdvertisingItem ai = key as AdvertisingItem;
            if (ai != null)
            {
                bool bGoToMainPage = false;
                // The ad runs its own action and reports through the out flag whether the user
                // should go to the main page.
                ai.Action(out bGoToMainPage);

                if (bGoToMainPage)
                {
                    // Extras makes ReturnType report Extras and lets CallNowForm_Closing accept
                    // the close.
                    ViewType = ViewTypes.Extras;
                    Close();
                }
                else
                {
                    Activate();
                }
            }
        }

        private void AdsBanner_EventTickerChanged(object sender, object key)
        {
            AdvertisingItem ai = key as AdvertisingItem;
            if (ai != null)
            {
                // Fires as the ticker moves to another ad, so each shown ad counts one impression.
                ai.Impression();
            }
        }

        #endregion

        #region Common View Type Controls

        private void HideAll()
        {
            rlCallNow.Visible = false;

            AdsBanner.Visible = false;

            ctrlCallNow.Visible = false;

            // The bar items are cleared as well as hidden, so each SetViewType starts from an
            // empty bar and adds only the items its view needs.
            CommandBar.Clear();
            CommandBar.Visible = false;
        }

        private void SetActiveControlByViewType()
        {
            // Focus goes back to whichever main view is showing. If neither is visible, focus
            // stays where it is.
            if (rlCallNow.Visible)
            {
                ActiveControl = rlCallNow;
            }
            else if (ctrlCallNow.Visible)
            {
                ActiveControl = ctrlCallNow;
            }
        }

        /// <summary>
        /// Only drarodor and extras name a destination. Closing from any other view reports None.
        /// </summary>
        public override CommonViewType ReturnType
        {
            get
            {
                // Only drarodor (reported as ViewOne) and Extras name a destination. List, item,
                // info and None all return None.
                CommonViewType rt = CommonViewType.None;
                switch (ViewType)
                {
                    case MainForm.ViewTypes.DraroDor:
                        rt = CommonViewType.ViewOne;
                        break;
                    case MainForm.ViewTypes.Extras:
                        rt = CommonViewType.Extras;
                        break;
                }

                return rt;
            }
        }

        private void SetViewType(MainForm.ViewTypes vt)
        {
            // Start Clean
            HideAll();

            switch (vt)
            {
                case MainForm.ViewTypes.CallNowList:
                    // Each view has its own MainMenu: the list menu offers Update and drarodor,
                    // the item menu offers Back and call options, and the info menu offers only
                    // Back and Call.
                    SetMainMenu(mainMenuList);

                    CommandBar.AddItem(new TuxedoCommandBarItem(SharedStrings.DraroDor, CMDBAR_DRARODOR));
                    CommandBar.AddItem(new TuxedoCommandBarItem(SharedStrings.Update, CMDBAR_UPDATE));
                    // The bar is filled in every case but only shown if the toolbar setting is on,
                    // so toggling it in settings needs no rebuild.
                    CommandBar.Visible = ExpressSettings.ShowToolbar;

                    // HideAll hid the banner, so it comes back here only if it has messages to
                    // show.
                    AdsBanner.Visible = AdsBanner.MessagesExist;

                    // An ad impression is counted each time the list is shown, including returns
                    // from the item view.
                    listHandler.CountAdImpression();

                    // Turn ON List
                    ActiveControl = rlCallNow;
                    rlCallNow.Visible = true;
                    break;

                case MainForm.ViewTypes.CallNowItem:
                    SetMainMenu(mainMenuItem);

                    CallNowItem cni = listHandler.GetSelectedItem() as CallNowItem;
                    bool bMoreInfo = false;
                    // More Info is offered only when the details are loaded and LongDesc is not
                    // the literal "None". For example, a Detail whose LongDesc is "None" gets a
                    // disabled menu item and no bar button.
                    if ((cni != null) && (cni.Detail != null) && !cni.Detail.LongDesc.Equals("None"))
                    {
                        bMoreInfo = true;
                    }

                    menuItemMoreInfo.Enabled = bMoreInfo;

                    CommandBar.AddItem(new TuxedoCommandBarItem(SharedStrings.Back, CMDBAR_BACK));
                    if (bMoreInfo)
                    {
                        CommandBar.AddItem(new TuxedoCommandBarItem(SharedStrings.MoreInfo, CMDBAR_MOREINFO));
                    }
                    CommandBar.AddItem(new TuxedoCommandBarItem(SharedStrings.Call, CMDBAR_DIAL));
                    CommandBar.Visible = ExpressSettings.ShowToolbar;

                    // Turn ON Controls
                    ActiveControl = ctrlCallNow;
                    ctrlCallNow.Visible = true;
                    // The item and info views share one control. Mode picks the content, and the
                    // item is read again from the handler's current selection.
                    ctrlCallNow.Mode = CallNowControl.ControlMode.About;
                    ctrlCallNow.Item = listHandler.GetSelectedItem() as CallNowItem;
                    break;

                case MainForm.ViewTypes.CallNowInfo:
                    SetMainMenu(mainMenuInfo);

                    CommandBar.AddItem(new TuxedoCommandBarItem(SharedStrings.Back, CMDBAR_BACK));
                    CommandBar.AddItem(new TuxedoCommandBarItem(SharedStrings.Call, CMDBAR_DIAL));
                    CommandBar.Visible = ExpressSettings.ShowToolbar;

                    // Turn ON Controls
                    ActiveControl = ctrlCallNow;
                    ctrlCallNow.Visible = true;
                    ctrlCallNow.Mode = CallNowControl.ControlMode.Info;
                    ctrlCallNow.Item = listHandler.GetSelectedItem() as CallNowItem;
                    break;

                default:
                    break;
            }

            // ViewType is assigned last, so during the switch it still holds the previous view.
            // Callers that pass ViewType simply rebuild the same view.
            ViewType = vt;
        }

        #endregion

        #region Key Handling

        private void CallNowForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Up)
            {
                // Each arrow key first goes to the focused control. Only when it cannot move
                // further does focus jump between regions. For example, Down on the last list row
                // moves focus to the command bar, and Up from the bar returns focus to the list.
                if (!ActiveControl.MoveUp())
                {
                    if (ActiveControl == CommandBar)
                    {
                        SetActiveControlByViewType();
                    }
                    else if (AdsBanner.Visible)
                    {
                        // Up or Left out of a main view reaches the banner only if it is visible.
                        // Otherwise focus stays put.
                        ActiveControl = AdsBanner;
                    }
                }
            }
            else if (e.KeyCode == Keys.Down)
            {
                if (!ActiveControl.MoveDown())
                {
                    if (ActiveControl == AdsBanner)
                    {
                        SetActiveControlByViewType();
                    }
                    else if (ActiveControl != CommandBar)
                    {
                        // Down or Right from a main view moves focus to the command bar. At the
                        // bar's own edge nothing happens.
                        ActiveControl = CommandBar;
                    }
                }
            }
            else if (e.KeyCode == Keys.Left)
            {
                if (!ActiveControl.MoveLeft(false))
                {
                    if (ActiveControl == CommandBar)
                    {
                        SetActiveControlByViewType();
                    }
                    else if (AdsBanner.Visible)
                    {
                        ActiveControl = AdsBanner;
                    }
                }
            }
            else if (e.KeyCode == Keys.Right)
            {
                if (!ActiveControl.MoveRight(false))
                {
                    if (ActiveControl == AdsBanner)
                    {
                        SetActiveControlByViewType();
                    }
                    else if (ActiveControl != CommandBar)
                    {
                        ActiveControl = CommandBar;
                    }
                }
            }
            else if (e.KeyCode == Keys.Return)
            {
                // Return triggers the focused control's action. Any other key is passed on to the
                // control itself.
                ActiveControl.Action();
            }
            else
            {
                ActiveControl.HandleKey(e);
            }
        }

        #endregion

        #region Control1 (CallNow) Control Event Handlers

        private void menuItemCall_Click(object sender, System.EventArgs e)
        {
            // The number comes from ActionInfo of the handler's selected item, whichever view the
            // call comes from. With no selected item, nothing happens.
            CallNowItem cni = listHandler.GetSelectedItem() as CallNowItem;
            if (cni != null)
            {
                ChannelManagement.TrackAction("ASSIST", "OPEN_CNCALL_" + cni.ListID);
                Utility.Dial(cni.ActionInfo);
            }
        }

        private void menuItemMoreInfo_Click(object sender, System.EventArgs e)
        {
            // No fetch is needed here, because the menu item and bar button exist only when the
            // details were already loaded.
            SetViewType(MainForm.ViewTypes.CallNowInfo);
        }

        private void menuItemUpdate_Click(object sender, System.EventArgs e)
        {
            // A request is already running, and its progress control must finish first.
            if (ProxyControl != null)
            {
                return;
            }

            ProxyServerBase psb = CallNowCache.CreateUpdateRequest();
            if (psb != null)
            {
                // Hide All
                HideAll();

                // Setup Display
                ProxyControl = new ProxyServerProgressControl(this, psb);
                if (ProxyControl != null)
                {
                    ProxyControl.Dock = DockStyle.Bottom;
                    ProxyControl.ProxyRequestCompleted += new ProxyRequestCompleted(ProxyControl_ProxyRequestCompleted);
                    Controls.Add(ProxyControl);
                    // The completion handler reloads the list from the refreshed cache and shows
                    // the list view again.
                    VtOnReturn = ViewTypes.CallNowList;
                }
                
                // Start
                SetViewType(ViewType);
            }
        }

        /// <summary>
        /// The response must be processed before ProxyControl is disposed and cleared, because the
        /// server object is reached through it. Afterwards ProxyControl is null again, which lets
        /// Update, drarodor and close work again.
        /// </summary>
        private void ProxyControl_ProxyRequestCompleted(object sender)
        {
            // The response is processed first, while ProxyControl still gives access to the server
            // object. After that the progress control is removed and disposed, and ProxyControl is
            // set to null, which lets Update, drarodor and closing work again.
            HideAll();

            ProxyControl.ProxyServer.ProcessResponse();

            Controls.Remove(ProxyControl);
            ProxyControl.Dispose();
            ProxyControl = null;
            if (VtOnReturn != ViewTypes.None)
            {
                if (VtOnReturn == ViewTypes.CallNowList)
                {
                    // Only an update request needs the list reloaded. A detail fetch stores its
                    // result on the item itself.
                    listHandler.Reload();
                }

                // VtOnReturn is cleared after it has been used, so a later completion without a
                // target falls back to rebuilding the current view.
                SetViewType(VtOnReturn);
                VtOnReturn = ViewTypes.None;
            }
            else
            {
                SetViewType(ViewType);
            }
        }

        private void menuItemBack_Click(object sender, System.EventArgs e)
        {
            // Back is just Close. CallNowForm_Closing turns it into a step back from the item or
            // info view.
            Close();
        }

        private void menuItemDraroDor_Click(object sender, System.EventArgs e)
        {
            // Leaving for drarodor is refused while a request runs, matching the check in
            // CallNowForm_Closing.
            if (ProxyControl != null)
            {
                return;
            }

            // The marker makes ReturnType report ViewOne and lets the Closing switch accept the
            // close.
            ViewType = ViewTypes.DraroDor;
            Close();
        }

        private void menuItemSettings_Click(object sender, EventArgs e)
        {
            RalleNix.Forms.Helper.ShowFenbenixSettingsForm(this);

            // The settings form may change the toolbar option, so the bar's visibility is applied
            // again. Its items stay as the current view built them.
            CommandBar.Visible = ExpressSettings.ShowToolbar;
        }

        private void menuItemAbout_Click(object sender, EventArgs e)
        {
            RalleNix.Forms.Helper.ShowFenbenixAboutForm(this);
        }

        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenuList = new System.Windows.Forms.MainMenu();
            this.menuItemUpate = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuItemDraroDor = new System.Windows.Forms.MenuItem();
            this.menuItemSettings = new System.Windows.Forms.MenuItem();
            this.menuItemAbout = new System.Windows.Forms.MenuItem();
            this.mainMenuItem = new System.Windows.Forms.MainMenu();
            this.menuItemDone = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.menuItemCall = new System.Windows.Forms.MenuItem();
            this.menuItemMoreInfo = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.menuItemDraroDor1 = new System.Windows.Forms.MenuItem();
            this.menuItemSettings1 = new System.Windows.Forms.MenuItem();
            this.menuItemAbout1 = new System.Windows.Forms.MenuItem();
            this.mainMenuInfo = new System.Windows.Forms.MainMenu();
            this.menuItemDone2 = new System.Windows.Forms.MenuItem();
            this.menuItemCall2 = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // mainMenuList
            // 
            this.mainMenuList.MenuItems.Add(this.menuItemUpate);
            this.mainMenuList.MenuItems.Add(this.menuItem2);
            // 
            // menuItemUpate
            // 
            this.menuItemUpate.Click += new System.EventHandler(this.menuItemUpdate_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.MenuItems.Add(this.menuItemDraroDor);
            this.menuItem2.MenuItems.Add(this.menuItemSettings);
            this.menuItem2.MenuItems.Add(this.menuItemAbout);
            // 
            // menuItemDraroDor
            // 
            this.menuItemDraroDor.Click += new EventHandler(menuItemDraroDor_Click);
            // 
            // menuItemSettings
            // 
            this.menuItemSettings.Click += new System.EventHandler(this.menuItemSettings_Click);
            // 
            // menuItemAbout
            // 
            this.menuItemAbout.Click += new System.EventHandler(this.menuItemAbout_Click);
            // 
            // mainMenuItem
            // 
            this.mainMenuItem.MenuItems.Add(this.menuItemDone);
            this.mainMenuItem.MenuItems.Add(this.menuItem4);
            // 
            // menuItemDone
            // 
            this.menuItemDone.Click += new System.EventHandler(this.menuItemBack_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.MenuItems.Add(this.menuItemCall);
            this.menuItem4.MenuItems.Add(this.menuItemMoreInfo);
            this.menuItem4.MenuItems.Add(this.menuItem6);
            this.menuItem4.MenuItems.Add(this.menuItemDraroDor1);
            this.menuItem4.MenuItems.Add(this.menuItemSettings1);
            this.menuItem4.MenuItems.Add(this.menuItemAbout1);
            // 
            // menuItemCall
            // 
            this.menuItemCall.Click += new System.EventHandler(this.menuItemCall_Click);
            // 
            // menuItemMoreInfo
            // 
            this.menuItemMoreInfo.Click += new System.EventHandler(this.menuItemMoreInfo_Click);
            // 
            // menuItem6
            // 
            this.menuItem6.Text = "-";
            // 
            // menuItemDraroDor1
            // 
            this.menuItemDraroDor1.Click += new EventHandler(menuItemDraroDor_Click);
            // 
            // menuItemSettings1
            // 
            this.menuItemSettings1.Click += new System.EventHandler(this.menuItemSettings_Click);
            // 
            // menuItemAbout1
            // 
            this.menuItemAbout1.Click += new System.EventHandler(this.menuItemAbout_Click);
            // 
            // mainMenuInfo
            // 
            this.mainMenuInfo.MenuItems.Add(this.menuItemDone2);
            this.mainMenuInfo.MenuItems.Add(this.menuItemCall2);
            // 
            // menuItemDone2
            // 
            this.menuItemDone2.Click += new System.EventHandler(this.menuItemBack_Click);
            // 
            // menuItemCall2
            // 
            this.menuItemCall2.Click += new System.EventHandler(this.menuItemCall_Click);
            // 
            // MainForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.KeyPreview = true;
            this.Location = new System.Drawing.Point(0, 0);
            this.MinimizeBox = false;
            this.Name = "CallNowForm";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Activated += new EventHandler(CallNowForm_Activated);
            this.KeyDown += new KeyEventHandler(CallNowForm_KeyDown);
            this.Load += new System.EventHandler(this.CallNowForm_Load);
            this.Deactivate += new EventHandler(CallNowForm_Deactivate);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.CallNowForm_Closing);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
