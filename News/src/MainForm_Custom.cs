/*
 * Runs a news channel form that shows one view at a time: a category list, one category's story
 * list, a story viewer or a video player, with a command bar and a banner ticker around it.
 * SetViewType lays out a view, and the vType setter first pushes the view being left onto
 * CallStack. Back calls Close, and MainForm_Closing pops CallStack and cancels the close until the
 * pop yields DraroDor. Updates, full stories, images and video links are fetched through a
 * ProxyControl progress control; most commands return early while one exists. A real close
 * unsubscribes events and saves the caches.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using RalleNix.Controls;
using RalleNix.Data;
using RalleNix.Forms;
using RalleNix.Handler_Support;
using RalleNix.Interfaces;
using RalleNix.Miscellaneous;
using RalleNix.Server;
using RalleNix.Server.Supercall;
using News.Data;
using News.Handler_Support;

namespace News.Forms
{
    public partial class MainForm : BaseForm
    {
        /// <summary>
        /// Item IDs given to TuxedoCommandBarItem and matched in CommandBar_CommandBarItemClicked;
        /// each must stay distinct, because that switch picks the handler by ID alone.
        /// </summary>
        private const int CMDBAR_DRARODOR      = 1;
        private const int CMDBAR_UPDATE       = 2;
        private const int CMDBAR_SETTINGS     = 3;
        private const int CMDBAR_BACK         = 4;
        private const int CMDBAR_FULLSTORY    = 5;
        private const int CMDBAR_MAILSTORY    = 6;
        private const int CMDBAR_GETIMAGE     = 7;
        private const int CMDBAR_GETVIDEO     = 8;

        /// <summary>
        /// Static, so every MainForm instance shares it; here it only logs ad refreshes and locale
        /// changes.
        /// </summary>
        protected static RalleNix.util.logging.Logger logger = RalleNix.util.logging.LogManager.getLogManager().getLogger("News");

        /// <summary>
        /// Only Entry, Category, Story and Video have layouts in SetViewType. DraroDor and Extras
        /// mark a real close in MainForm_Closing, and ReturnType maps Extras to BROWSER. NONE is
        /// the value until MainForm_Load shows the first view.
        /// </summary>
        public enum ViewTypes
        {
            Entry = 0,
            Category = 1,
            Story = 2,
            Image = 3,
            Video = 4,
            DraroDor = 5,
            Extras = 6,
            NONE = 7,
        }

        #region MainForm
        /// <summary>
        /// Hidden until UpdateAdBanner finds at least one ad beyond its status line; HideAll never
        /// touches it.
        /// </summary>
        private VerticalTickerControl AdsBanner = new VerticalTickerControl();
        /// <summary>
        /// Emptied by every HideAll and refilled per view by SetViewType or ManageStoryViewerMenu.
        /// </summary>
        private TuxedoCommandBar CommandBar = new TuxedoCommandBar();
        /// <summary>
        /// Views to return to on Back; reaching DraroDor means the form closes.
        /// </summary>
        private Stack<ViewTypes> CallStack = new Stack<ViewTypes>();
        private RenderedListControl CategoryList = new RenderedListControl();
        private CategoryListHandler CategoryListHandler = new CategoryListHandler();
        /// <summary>
        /// Built in the constructor rather than here because it needs StoryList.
        /// </summary>
        private StoryListHandler StoryListHandler;
        private RenderedListControl StoryList = new RenderedListControl();
        private StoryViewerControl StoryViewer = new StoryViewerControl();
        /// <summary>
        /// Holds the current story and its category. ManageStoryViewerMenu, the Video layout, the
        /// image and video menus and GetFullStory all read Story from it, so it must be set before
        /// the Story view is shown.
        /// </summary>
        private StoryHandler StoryViewerHandler = new StoryHandler();
        private EmbeddedVideoControl VideoPlayer = new EmbeddedVideoControl();
        /// <summary>
        /// Changed in SetViewType, and set directly only by menuDraroDor_Click and
        /// AdsBanner_EventTickerClicked just before Close, so that MainForm_Closing takes the
        /// real-close path.
        /// </summary>
        public ViewTypes ViewType = ViewTypes.NONE;
        /// <summary>
        /// Set on the first activation whether or not a common service exists. ChannelFormClosing
        /// is sent only when this is true.
        /// </summary>
        protected bool bChannelReady = false;

        /// <summary>
        /// Builds the child controls in code and hooks their events; nothing is shown until
        /// MainForm_Load calls SetViewType.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();
            LocalizeForm();
            HelpURL = "news.htm";

            // Runs before the controls are added and leaves AdsBanner alone, which is hidden
            // separately below.
            HideAll();

            // CategoryList
            CategoryList.Dock = DockStyle.Fill;
            // Other methods read the selected category back from CategoryListHandler through
            // GetSelectedItem, GetSelectedIndex and MoveUp/MoveDown.
            CategoryList.SupportRenderedListHandler = (ISupportRenderedList)CategoryListHandler;
            CategoryList.ListItemSelected += new ListItemSelected(CategoryList_ListItemSelected);
            this.Controls.Add(CategoryList);

            // StoryList
            StoryListHandler = new StoryListHandler(StoryList);
            StoryList.Dock = DockStyle.Fill;
            // Paging raises NextListPage, which StoryList_NextListPage handles by stepping to the
            // neighbouring category.
            StoryList.SupportPaging = true;
            StoryList.SupportRenderedListHandler = (ISupportRenderedList)StoryListHandler;
            StoryList.ListItemSelected += new ListItemSelected(StoryList_ListItemSelected);
            StoryList.NextListPage += new NextListPage(StoryList_NextListPage);
            this.Controls.Add(StoryList);

            // StoryViewer
            StoryViewer.Dock = DockStyle.Fill;
            // NextStoryPage is handled by StoryViewer_NextStoryPage, which steps to the
            // neighbouring story.
            StoryViewer.SupportPaging = true;
            StoryViewer.NextStoryPage += new NextStoryPage(StoryViewer_NextStoryPage);
            this.Controls.Add(StoryViewer);

            // VideoPlayer
            VideoPlayer.Dock = DockStyle.Fill;
            this.Controls.Add(VideoPlayer);

            // CommandBar
            CommandBar.Dock = DockStyle.Bottom;
            this.Controls.Add(CommandBar);

            // AdsBanner
            AdsBanner.Visible = false;
            AdsBanner.EventTickerClicked += new EventTickerClicked(AdsBanner_EventTickerClicked);
            AdsBanner.EventTickerChanged += new EventTickerChanged(AdsBanner_EventTickerChanged);
            AdsBanner.Dock = DockStyle.Top;
            // The width of 240 matches the designer's ClientSize width.
            AdsBanner.Size = new Size(240, VerticalTickerControl.TickerHeight);
            this.Controls.Add(AdsBanner);
       
            CommandBar.CommandBarItemClicked += new CommandBarItemClicked(CommandBar_CommandBarItemClicked);
            InitializeTitleBarCommandBar(CommandBar, Strings.ExpressNews);
        }
        #endregion MainForm

        #region Properties
        /// <summary>
        /// Write-only navigation setter: each assignment adds one Back step. Example: in Entry,
        /// vType = Category pushes Entry and shows Category; Back then pops Entry and shows it
        /// again.
        /// </summary>
        private ViewTypes vType
        {
            set
            {
                CallStack.Push(ViewType);
                SetViewType(value);
            }
        }

        public override CommonViewType ReturnType
        {
            get
            {
                // Every view but Extras, DraroDor included, yields MAIN.
                CommonViewType retType = CommonViewType.MAIN;
                switch (ViewType)
                {
                    case ViewTypes.DraroDor: 
                        retType = CommonViewType.MAIN; 
                        break;
                    case ViewTypes.Extras:  
                        retType = CommonViewType.BROWSER; 
                        break;
                }

                return retType;
            }
        }
        #endregion Properties

        #region Menus
        /// <summary>
        /// Text and command ID pair that ManageStoryViewerMenu collects before it fills the bar.
        /// </summary>
        private class CMDBAREntry
        {
            public int ID = 0;
            public String Text = String.Empty;

            public CMDBAREntry(String text, int id)
            {
                Text = text;
                ID = id;
            }
        }
        #endregion Menus

        #region Events

        #region MainForm
        /// <summary>
        /// Marks the app active on every activation; ChannelFormReady goes out at most once per
        /// form, on the first activation and only if a common service exists then.
        /// </summary>
        private void MainForm_Activated(object sender, EventArgs e)
        {
            Configuration.IsAppActive = true;
            if (!bChannelReady)
            {
                bChannelReady = true;
                IProvideCommonService commonService = Utility.CommonService;
                if (commonService != null)
                {
                    commonService.ChannelFormReady("NEWS", this);
                }
            }
        }

        private void MainForm_Deactivate(object sender, EventArgs e)
        {
            Configuration.IsAppActive = false;
        }

        /// <summary>
        /// Fills menu captions from the string tables, at construction and again on each locale
        /// change. The video menu's captions are literal designer strings and are not set here.
        /// </summary>
        private void LocalizeForm()
        {
            // Menus
            this.menuUpdate.Text = SharedStrings.Update;
            this.menuMainDraroDor.Text = SharedStrings.Menu;
            this.menuNewsSettings.Text = Strings.NewsSettings;
            this.menuMarkAllRead.Text = SharedStrings.MarkAllRead;
            this.menuDraroDor.Text = SharedStrings.DraroDor;
            this.menuExpressSettings.Text = SharedStrings.ExpressSettings;
            this.menuAbout.Text = SharedStrings.AboutExpress;
            this.menuHelp.Text = SharedStrings.Help;
            this.menuBack.Text = SharedStrings.Back;
            this.menuItem7.Text = SharedStrings.Menu;
            this.menuFullStory.Text = SharedStrings.FullStory;
            this.menuNewsImage.Text = SharedStrings.NewsImage;
            this.menuEMailStory.Text = SharedStrings.EMailStory;
            this.menuDraroDor2.Text = SharedStrings.DraroDor;
            this.menuItem1.Text = SharedStrings.Update;
            this.menuItem3.Text = SharedStrings.Menu;
            this.menuItem5.Text = Strings.NewsSettings;
            this.menuItem8.Text = SharedStrings.MarkAllRead;
            this.menuItem11.Text = SharedStrings.DraroDor;
            this.menuExpressSettings1.Text = SharedStrings.ExpressSettings;
            this.menuAbout1.Text = SharedStrings.AboutExpress;
            this.menuItem14.Text = SharedStrings.Help;
            this.menuItem15.Text = SharedStrings.Back;
        }

        /// <summary>
        /// Control.Invoke runs the parameterless overload on the thread that owns the form, so the
        /// list handler and banner are touched only there.
        /// </summary>
        void Instance_AdsRefreshed(object sender)
        {
            logger.info("News.Instance_AdsRefreshed");
            this.Invoke(new Task(Instance_AdsRefreshed));
        }

        /// <summary>
        /// Refreshes the ad on the category list and rebuilds the banner with bShow true, so it
        /// shows whenever ads exist.
        /// </summary>
        private void Instance_AdsRefreshed()
        {
            CategoryListHandler.RefreshAd();
            UpdateAdBanner(true);
        }

        private void BaseStrings_LocaleChanged()
        {
            logger.info("News.BaseStrings_LocaleChanged");
            LocalizeForm();
        }

        /// <summary>
        /// Picks the start view: Entry by default, Category when a TopNewsStory property is passed,
        /// and Story when that item also has story text. The ad and locale subscriptions made here
        /// are undone in MainForm_Closing.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.Default;

            // Default first screen
            ViewTypes id = ViewTypes.Entry;
            

            // Look for incoming Topnews message
            NewsItem topNewsStory = (Properties.ContainsKey("TopNewsStory")) ? Properties["TopNewsStory"] as NewsItem : null;
            // The start view below is set without vType, so CallStack holds only the DraroDor entry
            // pushed later in this method. Back from a category or story opened this way therefore
            // closes the form.
            if (topNewsStory != null)
            {
                // Arrived from TopNews
                CategoryItem category = NewsSettings.Instance.GetTopNewsCategoryItem();
                // Selecting the top-news category in the category handler lets the Category title,
                // update scope and paging work as if the user had chosen it.
                CategoryListHandler.SetSelectedItem(category);
                id = ViewTypes.Category;

                StoryListHandler.CategoryItem = category;

                // An empty Story string stops at the top-news story list instead of opening the
                // viewer.
                if (!topNewsStory.Story.Equals(String.Empty))
                {
                    // - StoryList
                    StoryListHandler.SetSelectedItem(topNewsStory);

                    // - StoryViewer
                    StoryViewerHandler.Story = topNewsStory;
                    // The same handler setup StoryList_ListItemSelected does, so the Story layout
                    // and its menus can read the story.
                    StoryViewerHandler.Category = category;
                    StoryViewer.SupportStoryViewer = StoryViewerHandler;
                    id = ViewTypes.Story;
                }
            }

            // The banner is built before the first view so its status line is ready when the form
            // appears.
            UpdateAdBanner(true);
            ChannelManagement.TrackAction("NEWS", "OPEN_CHANNEL");

            // Get new Ads when the Ad cache is updated
            AdvertisingCache.Instance.AdsRefreshed += new AdsRefreshed(Instance_AdsRefreshed);
            BaseStrings.LocaleChanged += new LocaleChanged(BaseStrings_LocaleChanged);

            // Track Navigation
            CallStack.Push(ViewTypes.DraroDor);

            // Move to starting view
            SetViewType(id);

            Utility.AddMenuHack((Form)this);
        }

        public override void CloseEx()
        {
            // Switching to DraroDor first makes MainForm_Closing take the real-close path instead
            // of popping back. SetViewType has no DraroDor layout, so every view is hidden
            // meanwhile.
            SetViewType(ViewTypes.DraroDor);
            base.CloseEx();
        }

        private void MainForm_Closing(object sender, CancelEventArgs e)
        {
            bool bSaveData = true;
            // Back, and every other Close(), lands here. In DraroDor or Extras the form really
            // closes, unless a proxy request is still running. In any other view the previous view
            // is popped and shown, and the close is cancelled. The close only goes ahead when the
            // pop yields DraroDor or the stack is empty.
            switch (ViewType)
            {
                case ViewTypes.DraroDor:
                case ViewTypes.Extras:
                    if (ProxyControl != null)
                    {
                        // Don't allow closing while a request is running
                        e.Cancel = true;
                        bSaveData = false;
                    }
                    break;
                default:
                    ViewTypes nextScreen = ViewTypes.DraroDor;
                    // Stack.Pop throws on an empty stack, so an empty CallStack is treated as
                    // reaching DraroDor and the form closes.
                    if (CallStack.Count > 0) nextScreen = CallStack.Pop();
                    // Example: Entry, then Category, then Story leaves DraroDor, Entry, Category
                    // on the stack. Back from Story pops Category and cancels, Back again pops
                    // Entry, and Back from Entry pops DraroDor and lets the form close.
                    if (nextScreen != ViewTypes.DraroDor)
                    {
                        SetViewType(nextScreen);
                        e.Cancel = true;
                        bSaveData = false;
                    }
                    break;
            }

            // Reached only when the close goes ahead; a cancelled close, from Back or a running
            // request, keeps subscriptions and saves nothing.
            if (bSaveData)
            {
                IProvideCommonService commonService = Utility.CommonService;
                if (commonService != null && this.bChannelReady)
                {
                    commonService.ChannelFormClosing(this);
                }

                // Keep from getting new Ads...
                AdvertisingCache.Instance.AdsRefreshed -= new AdsRefreshed(Instance_AdsRefreshed);
                BaseStrings.LocaleChanged -= new LocaleChanged(BaseStrings_LocaleChanged);
                AdsBanner.Stop();

                #region Save Data
                // Each of the four caches is written on every real close.
                ChannelManagement.SaveToCache();
                AdvertisingCache.SaveToCache();
                NewsSettings.SaveToCache();
                NewsItemsCache.SaveToCache();
                #endregion Save Data
            }
        }

        /// <summary>
        /// Arrow keys go to the active control first; only when it cannot move further does focus
        /// cycle among the view's control, AdsBanner and CommandBar. Up and Left go view, banner,
        /// bar, view; Down and Right go view, bar, banner, view. A hidden target leaves focus where
        /// it is.
        /// </summary>
        private void MainForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Up)
            {
                if (!ActiveControl.MoveUp())
                {
                    if (ActiveControl == CommandBar)
                    {
                        SetActiveControlByViewType();
                    }
                    else if (ActiveControl == AdsBanner)
                    {
                        if (this.CommandBar.Visible) ActiveControl = this.CommandBar;
                    }
                    else
                    {
                        if (this.AdsBanner.Visible) ActiveControl = this.AdsBanner;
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
                    else if (ActiveControl == CommandBar)
                    {
                        if (this.AdsBanner.Visible) ActiveControl = this.AdsBanner;
                    }
                    else 
                    {
                        if (this.CommandBar.Visible) ActiveControl = this.CommandBar;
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
                    else if (ActiveControl == AdsBanner)
                    {
                        if (this.CommandBar.Visible) ActiveControl = this.CommandBar;
                    }
                    else
                    {
                        if (this.AdsBanner.Visible) ActiveControl = this.AdsBanner;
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
                    else if (ActiveControl == CommandBar)
                    {
                        if (this.AdsBanner.Visible) ActiveControl = this.AdsBanner;
                    }
                    else 
                    {
                        if (this.CommandBar.Visible) ActiveControl = this.CommandBar;
                    }
                }
            }
            else if (e.KeyCode == Keys.Return)
            {
                // The active control gets Return first; when it reports not handled, the form's
                // Action opens the next level.
                if (!ActiveControl.Action()) Action();
            }
            else
            {
                // All other keys are passed to the active control unchanged.
                ActiveControl.HandleKey(e);
            }
        }

        #endregion MainForm

        #region BaseListControl
        /// <summary>
        /// A selected row that is not a CategoryItem only reactivates the form. Action runs either
        /// way, and in Entry it opens stories only when the handler's selection is a category.
        /// </summary>
        private void CategoryList_ListItemSelected(object sender, RenderedListEventArgs e)
        {
            CategoryItem category = e.Item as CategoryItem;
            if (category != null)
            {
                StoryListHandler.CategoryItem = category;
                // The tracked action name ends with the category ID.
                ChannelManagement.TrackAction("NEWS", "OPEN_CATEGORY_" + category.CategoryID);
            }
            else
            {
                this.Activate();
            }
            Action();
        }

        /// <summary>
        /// Loads the chosen story into StoryViewerHandler and sets the viewer's paging limits from
        /// its position. Action then pushes Story from Category, or just lays out the current view
        /// again from any other view.
        /// </summary>
        private void StoryList_ListItemSelected(object sender, RenderedListEventArgs e)
        {
            NewsItem item = e.Item as NewsItem;
            if (item != null)
            {
                // Warm-up the viewer
                CategoryItem category = CategoryListHandler.GetSelectedItem() as CategoryItem;
                // Only stories not yet read are counted; the action name ends with the category
                // ID.
                if ( !item.ReadStory )
                    ChannelManagement.TrackAction("NEWS", "OPEN_UNIQUE_" + category.CategoryID);
                StoryViewerHandler.Story = item;
                StoryViewerHandler.Category = category;
                StoryViewer.SupportStoryViewer = StoryViewerHandler;
                // Example: with 5 stories, index 0 turns back paging off and forward on; index 4
                // turns back on and forward off.
                StoryViewer.CanPageBack = StoryListHandler.GetSelectedIndex() > 0;
                StoryViewer.CanPageForward = StoryListHandler.GetSelectedIndex() < StoryListHandler.GetNumItems() - 1;

                Action();
            }
        }
        #endregion BaseListControl

        #region Messages...
        /// <summary>
        /// Focus moves to the bar, then the ID picks the same handler the menu items use, called
        /// with null EventArgs. An ID not listed does nothing.
        /// </summary>
        private void CommandBar_CommandBarItemClicked(object sender, TuxedoCommandBarEventArgs e)
        {
            if (ActiveControl != CommandBar)
            {
                ActiveControl = this.CommandBar;
            }

            switch (e.Item.ID)
            {
                case CMDBAR_DRARODOR:
                    menuDraroDor_Click(this, null);
                    break;
                case CMDBAR_UPDATE:
                    menuUpdate_Click(this, null);
                    break;
                case CMDBAR_SETTINGS:
                    menuNewsSettings_Click(this, null);
                    break;
                case CMDBAR_BACK:
                    menuBack_Click(this, null);
                    break;
                case CMDBAR_FULLSTORY:
                    menuFullStory_Click(this, null);
                    break;
                case CMDBAR_GETIMAGE:
                    menuNewsImage_Click(this, null);
                    break;
                case CMDBAR_MAILSTORY:
                    menuEMailStory_Click(this, null);
                    break;
                case CMDBAR_GETVIDEO:
                    menuNewsVideo_Click(this, null);
                    break;
            }
        }
        #endregion Messages...

        #region Helpers
        // (private) Actions...
        public void Action()
        {
            // Moves one level deeper: Entry opens the selected category's stories or offers an
            // update, Category pushes Story, and any other view is laid out again in place.
            if (ViewType == ViewTypes.Entry)  // Category List
            {
                ShowStoriesForSelectedCategory();
            }
            else if (ViewType == ViewTypes.Category) // Story List
            {
                vType = ViewTypes.Story;
            }
            else SetViewType(ViewType);
        }
        #endregion Helpers

        #region (public)Actions...
        /// <summary>
        /// Starts a supercall update and returns at once if a request is already running, so at
        /// most one runs. The progress control docks at the bottom, and
        /// control_ProxyRequestCompleted finishes the work.
        /// </summary>
        public void HandleUpdate()
        {
            if (ProxyControl != null) return;
            SupercallProxyServer proxyServer = new SupercallProxyServer();
            if (proxyServer != null)
            {
                SupercallNews supercallNews = new SupercallNews();
                if (this.ViewType == ViewTypes.Entry)
                {
                    // From Entry the update covers all selected categories.
                    supercallNews.Categories = NewsSettings.Instance.SelectedCategories;
                }
                else
                {
                    // Outside Entry it covers only the story list's current category.
                    supercallNews.Categories = StoryListHandler.CategoryID;
                }
                proxyServer.Items.Add(supercallNews);

                // HideAll and then SetViewType(ViewType) lay the same view out again with the
                // progress control added; CallStack is untouched.
                HideAll();
                ProxyControl = new ProxyServerProgressControl(this, proxyServer);
                if (ProxyControl != null)
                {
                    ProxyControl.ProxyRequestCompleted += new ProxyRequestCompleted(control_ProxyRequestCompleted);
                    ProxyControl.Dock = DockStyle.Bottom;
                    this.Controls.Add(ProxyControl);
                }
                SetViewType(ViewType);
            }
        }

        /// <summary>
        /// Nothing happens without a loaded image. The viewer is modal; after it closes, focus
        /// returns to the current view's control.
        /// </summary>
        private void ShowNewsImage(NewsItem item)
        {
            if (item != null && item.NewsImage != null)
            {
                ImageViewerForm imageViewer = new ImageViewerForm(this);
                imageViewer.Image = item.NewsImage;
                imageViewer.Caption = item.ImageCaption;
                imageViewer.Credit = item.ImageCredit;
                imageViewer.ShowDialog();
                SetActiveControlByViewType();
                this.Activate();
            }
        }

        /// <summary>
        /// The progress control is removed, disposed and cleared before the view is laid out again,
        /// which lets new requests start. The image is shown only when the response processes.
        /// </summary>
        private void ProxyControl_ProxyRequestCompleted_NewsImage(object sender)
        {
            NewsProxyServer proxyServer = (NewsProxyServer)ProxyControl.ProxyServer;

            HideAll();
            this.Controls.Remove(ProxyControl);
            ProxyControl.Dispose();
            ProxyControl = null;
            SetViewType(ViewType);

            if (proxyServer.ProcessResponse())
            {
                ShowNewsImage(proxyServer.Item);
            }
        }

        private void ShowNewsVideo(NewsItem item)
        {
            // An empty VideoURL does nothing; otherwise the Video view is pushed and playback
            // starts with the menu caption reset to Pause.
            if (item != null && item.VideoURL.Length > 0)
            {
                // Pushed like the other views, so Back returns to the story.
                vType = ViewTypes.Video;
                VideoPlayer.URL = item.VideoURL;
                VideoPlayer.Play();
                menuItemPauseResume.Text = "Pause";
            }
        }

        /// <summary>
        /// Same teardown as the image handler. ShowNewsVideo runs only after the response
        /// processes, so a failed request leaves the story view showing.
        /// </summary>
        private void ProxyControl_ProxyRequestCompleted_NewsVideo(object sender)
        {
            NewsProxyServer proxyServer = (NewsProxyServer)ProxyControl.ProxyServer;

            HideAll();
            this.Controls.Remove(ProxyControl);
            ProxyControl.Dispose();
            ProxyControl = null;
            SetViewType(ViewType);

            if (proxyServer.ProcessResponse())
            {
                ShowNewsVideo(proxyServer.Item);
            }
        }

        /// <summary>
        /// Unlike the image and video handlers, the view is laid out after processing. On success,
        /// the viewer's handler is reassigned first, so the layout that follows shows the fetched
        /// text.
        /// </summary>
        private void ProxyControl_ProxyRequestCompleted_FullStory(object sender)
        {
            NewsProxyServer proxyServer = (NewsProxyServer)ProxyControl.ProxyServer;

            HideAll();
            this.Controls.Remove(ProxyControl);
            ProxyControl.Dispose();
            ProxyControl = null;

            if (proxyServer.ProcessResponse())
            {
                StoryViewer.SupportStoryViewer = StoryViewerHandler;
            }
            SetViewType(ViewType);
        }

        /// <summary>
        /// After a successful update, only the current view's list is refreshed: categories in
        /// Entry, cached stories in Category; other views are just laid out again.
        /// </summary>
        protected void control_ProxyRequestCompleted(object sender)
        {
            SupercallProxyServer proxyServer = (SupercallProxyServer)ProxyControl.ProxyServer;

            HideAll();
            this.Controls.Remove(ProxyControl);
            ProxyControl.Dispose();
            ProxyControl = null;

            if (proxyServer.ProcessResponse())
            {
                // refresh
                if (ViewType == ViewTypes.Entry)
                {
                    CategoryListHandler.InitializeItems();
                }
                else if (ViewType == ViewTypes.Category)
                {
                    StoryListHandler.RefreshFromCache();
                }
                // Passing the banner's current visibility rebuilds its text, with the new update
                // time, without showing or hiding it.
                UpdateAdBanner(AdsBanner.Visible);
                Utility.AddMenuHack((Form)this);
            }
            SetViewType(ViewType);
        }

        /// <summary>
        /// An empty cache for the selected category brings up a prompt to update instead of opening
        /// the category. Otherwise the story list's paging limits are set and Category is pushed.
        /// </summary>
        protected void ShowStoriesForSelectedCategory()
        {
            CategoryItem category = CategoryListHandler.GetSelectedItem() as CategoryItem;
            if (category != null)
            {
                if (NewsItemsCache.Instance.TotalItems(category.CategoryID) == 0)
                {
                    // A running request suppresses the prompt, so a second update is never offered
                    // while one is in progress.
                    if (ProxyControl != null) return;
                    DialogResult result = MessageBox.Show(Strings.UpdateNowMsg,
                                                          "Express", 
                                                          MessageBoxButtons.YesNo,
                                                          MessageBoxIcon.Question,
                                                          MessageBoxDefaultButton.Button1);
                    if (result == DialogResult.No) return;
                    // After Yes the form stays in Entry; the stories open on a later selection,
                    // once the cache has items.
                    HandleUpdate();
                }
                else
                {
                    // With ShowAd true, back paging needs index 2 or more; without it, index 1 or
                    // more. Example: ShowAd true and index 1 gives CanPageBack false.
                    StoryList.CanPageBack = CategoryListHandler.GetSelectedIndex() > (CategoryListHandler.ShowAd() ? 1 : 0);
                    StoryList.CanPageForward = CategoryListHandler.GetSelectedIndex() < CategoryListHandler.GetNumItems() - 1;
                    vType = ViewTypes.Category;
                }
            }
        }

        /// <summary>
        /// Redraws only visible views, rebuilding the category items first when that list shows.
        /// </summary>
        private void InvalidateAll()
        {
            if (CategoryList.Visible)
            {
                CategoryListHandler.InitializeItems();
                CategoryList.Invalidate();
            }
            if (StoryList.Visible)
            {
                StoryList.Invalidate();
            }
            if (StoryViewer.Visible)
            {
                StoryViewer.Invalidate();
            }
        }

        // Hide all screen elements
        private void HideAll()
        {
            // AdsBanner and ProxyControl are left as they are. The bar is also emptied, so each
            // caller must refill it; SetViewType does so for Entry, Category and Story.
            CategoryList.Visible = false;
            StoryList.Visible = false;
            StoryViewer.Visible = false;
            VideoPlayer.Visible = false;
            CommandBar.Visible = false;
            CommandBar.Clear();
        }

        /// <summary>
        /// Video and the non-layout views leave ActiveControl unchanged.
        /// </summary>
        private void SetActiveControlByViewType()
        {
            switch (ViewType)
            {
                case ViewTypes.Entry: 
                    ActiveControl = CategoryList;
                    break;
                case ViewTypes.Category: 
                    ActiveControl = StoryList;
                    break;
                case ViewTypes.Story: 
                    ActiveControl = StoryViewer;
                    break;
                default: 
                    break;
            }
        }

        /// <summary>
        /// Lays out one view without touching CallStack. Only Entry, Category and Story have
        /// layouts. Any other value, such as DraroDor before closing, leaves all views hidden under
        /// the default title.
        /// </summary>
        private void SetViewType(ViewTypes viewType)
        {
            // Every view but Category and Video keeps this title.
            String title = Strings.ExpressNews;
            // Any view but the video's stops the video.
            if (viewType != ViewTypes.Video) VideoPlayer.Stop();
            HideAll();

            switch (viewType)
            {
                // v-- set menus --v
                case ViewTypes.Entry:
                    // Each view swaps in its own main menu; the four menus are built in the
                    // designer.
                    SetMainMenu(mainMenuNews);

                    // Count view...
                    CategoryListHandler.CountAdImpression();

                    // CommandBar...
                    CommandBar.AddItem(new TuxedoCommandBarItem(SharedStrings.DraroDor, CMDBAR_DRARODOR));
                    CommandBar.AddItem(new TuxedoCommandBarItem(SharedStrings.Update, CMDBAR_UPDATE));
                    CommandBar.AddItem(new TuxedoCommandBarItem(SharedStrings.Settings, CMDBAR_SETTINGS));
                    // The bar is filled even when ShowToolbar hides it, so the setting alone
                    // decides visibility.
                    this.CommandBar.Visible = ExpressSettings.ShowToolbar;
                    ActiveControl = CategoryList;
                    this.CategoryList.Visible = true;
                    break;
                case ViewTypes.Category:
                    // With no selected category the default title stays.
                    CategoryItem item = CategoryListHandler.GetSelectedItem() as CategoryItem;
                    if (item != null) title = item.CategoryTitle;

                    SetMainMenu(mainMenuStoryList);

                    // CommandBar...
                    CommandBar.AddItem(new TuxedoCommandBarItem(SharedStrings.Back, CMDBAR_BACK));
                    CommandBar.AddItem(new TuxedoCommandBarItem(SharedStrings.DraroDor, CMDBAR_DRARODOR));
                    CommandBar.AddItem(new TuxedoCommandBarItem(SharedStrings.Update, CMDBAR_UPDATE));
                    this.CommandBar.Visible = ExpressSettings.ShowToolbar;
                    ActiveControl = StoryList;
                    this.StoryList.Visible = true;
                    break;
                case ViewTypes.Story:
                    SetMainMenu(mainMenuStory);
                    // The Story bar is built from the story's flags in ManageStoryViewerMenu.
                    ManageStoryViewerMenu();

                    ActiveControl = StoryViewer;
                    this.StoryViewer.Visible = true;
                    break;
                case ViewTypes.Video:
                    // The title comes from the viewer's story, so StoryViewerHandler.Story must be
                    // set; this view adds no bar items.
                    title = StoryViewerHandler.Story.Title;
                    SetMainMenu(mainMenuVideo);
                    ActiveControl = VideoPlayer;
                    this.VideoPlayer.Visible = true;
                    break;
            }

            this.Text = title;
            // ViewType changes only here and in the two handlers that set it directly before
            // Close.
            this.ViewType = viewType;
            Activate();
        }
        /// <summary>
        /// Example: a summary story with video and image gets Back, Full, Video, Mail, Image; a
        /// full story with neither gets Back, Mail, DraroDor. The Full and Image menu items are
        /// disabled first and re-enabled together with their buttons.
        /// </summary>
        private void ManageStoryViewerMenu()
        {
            List<CMDBAREntry> list = new List<CMDBAREntry>();

            CommandBar.Clear();
            menuFullStory.Enabled = false;
            menuNewsImage.Enabled = false;

            list.Add(new CMDBAREntry(SharedStrings.Back, CMDBAR_BACK));
            // Full is offered only for summary stories. With an image, Image takes the last slot
            // and DraroDor is left off the bar.
            if (StoryViewerHandler.Story.Summary == true) 
            {
                list.Add(new CMDBAREntry(SharedStrings.Full, CMDBAR_FULLSTORY));
                menuFullStory.Enabled = true;
            }

            // The Video button appears only for a 'Y' flag.
            if (StoryViewerHandler.Story.HasVideo == 'Y')
            {
                list.Add(new CMDBAREntry(SharedStrings.Video, CMDBAR_GETVIDEO));
            }

            if (StoryViewerHandler.Story.HasImage == 'Y')
            {
                list.Add(new CMDBAREntry(SharedStrings.Mail, CMDBAR_MAILSTORY));
                list.Add(new CMDBAREntry(SharedStrings.Image, CMDBAR_GETIMAGE));
                menuNewsImage.Enabled = true;
            }
            else
            {
                list.Add(new CMDBAREntry(SharedStrings.Mail, CMDBAR_MAILSTORY));
                list.Add(new CMDBAREntry(SharedStrings.DraroDor, CMDBAR_DRARODOR));
            }

            if (list.Count > 0)
            {
                foreach (CMDBAREntry entry in list)
                {
                    CommandBar.AddItem(new TuxedoCommandBarItem(entry.Text, entry.ID));
                }
                this.CommandBar.Visible = ExpressSettings.ShowToolbar;
            }
        }

        /// <summary>
        /// Fetches the full text of the viewer's story, unless a request is already running; the
        /// result is handled in ProxyControl_ProxyRequestCompleted_FullStory.
        /// </summary>
        private void GetFullStory()
        {
            if (ProxyControl != null) return;

            NewsProxyServer proxyServer = new NewsProxyServer();
            proxyServer.FullStoryItem = StoryViewerHandler.Story;

            HideAll();
            ProxyControl = new ProxyServerProgressControl(this, proxyServer);
            if (ProxyControl != null)
            {
                ProxyControl.ProxyRequestCompleted += new ProxyRequestCompleted(ProxyControl_ProxyRequestCompleted_FullStory);
                ProxyControl.Dock = DockStyle.Bottom;
                this.Controls.Add(ProxyControl);
            }
            SetViewType(ViewType);
        }

        /// <summary>
        /// Does nothing when banner ads are off, so the banner keeps its state. Otherwise the first
        /// ticker line is a status line, followed by each banner ad the cache yields.
        /// </summary>
        private void UpdateAdBanner(bool bShow)
        {
            if (ExpressSettings.ShowBannerAds)
            {
                List<ISupportGetTickerText> bannerlist = new List<ISupportGetTickerText>();
                AdvertisingItem item = new AdvertisingItem();

                // Reset runs before the loop below, which reads ads one by one with
                // GetNextBannerAd until it returns null.
                AdvertisingCache.ResetBannerAds();
                if (NewsItemsCache.Instance.TotalItems(NewsSettings.Instance.TopNewsCategoryID) == 0)
                {
                    // The status asks for an update when the top-news category has no cached
                    // items.
                    item.adText = Strings.PleaseUpdate;
                }
                else
                {
                    // Shows the last update time as month/day and 12-hour clock time with an AM/PM
                    // marker.
                    item.adText = String.Format(Strings.UpdateFormat, NewsSettings.Instance.DateLastUpdated.ToString("M/d, hh:mm tt"));
                }
                bannerlist.Add(item);

                while ((item = AdvertisingCache.GetNextBannerAd()) != null)
                {
                    bannerlist.Add(item);
                }

                // Is there something to show?
                if (bannerlist.Count > 1)
                {
                    // More than one item means at least one real ad; the status line alone hides
                    // the banner.
                    AdsBanner.LoadMessageList(bannerlist, true);
                    AdsBanner.Start();
                    // bShow decides visibility only when there are ads to show.
                    AdsBanner.Visible = bShow;
                }
                else
                {
                    // Hide Banner all together
                    AdsBanner.Visible = false;
                }
            }
        }

        /// <summary>
        /// The ad reports through its out flag whether to leave for Extras. ViewType is then set
        /// without a push, so MainForm_Closing really closes and ReturnType reports BROWSER.
        /// </summary>
        private void AdsBanner_EventTickerClicked(object sender, Object key)
        {
            AdvertisingItem adItem = key as AdvertisingItem;
            if (adItem != null)
            {
                bool bGotoExtras = false;
                adItem.Action(out bGotoExtras);
                if (bGotoExtras)
                {
                    ViewType = ViewTypes.Extras;
                    this.Close();
                }
                else
                {
                    this.Activate();
                }
            }
        }

        private void AdsBanner_EventTickerChanged(object sender, Object key)
        {
            AdvertisingItem adItem = key as AdvertisingItem;
            if (adItem != null)
            {
                // Counts an impression each time the ticker moves to an AdvertisingItem; the
                // status line item is one too.
                adItem.Impression();
            }
        }

        /// <summary>
        /// pageDir 0 moves to the previous category and 1 to the next. A failed move, or a
        /// selection that is not a category, leaves the story list as it was. SetViewType then lays
        /// out Category without a push, so paging adds no Back steps.
        /// </summary>
        private void StoryList_NextListPage(Object sender, int pageDir)
        {
            CategoryItem item = null;
            if (pageDir == 0)
            {
                if (CategoryListHandler.MoveUp())
                {
                    item = CategoryListHandler.GetSelectedItem() as CategoryItem;
                }
            }
            else if (pageDir == 1)
            {
                if (CategoryListHandler.MoveDown())
                {
                    item = CategoryListHandler.GetSelectedItem() as CategoryItem;
                }
            }

            if (item != null)
            {
                StoryListHandler.CategoryItem = item;
                StoryList.SupportRenderedListHandler = StoryListHandler;
                StoryList.CanPageBack = CategoryListHandler.GetSelectedIndex() > (CategoryListHandler.ShowAd() ? 1 : 0);
                StoryList.CanPageForward = CategoryListHandler.GetSelectedIndex() < CategoryListHandler.GetNumItems() - 1;
                ChannelManagement.TrackAction("NEWS", "OPEN_CATEGORY_" + item.CategoryID);
            }
            SetViewType(ViewTypes.Category);
        }

        private void StoryViewer_NextStoryPage(Object sender, int pageDir)
        {
            if (pageDir == 0)
            {
                // Steps the story list's selection and lets StoryList act on the new item; pageDir
                // values other than 0 and 1 are ignored.
                if (StoryListHandler.MoveUp()) StoryList.Action();
            }
            else if (pageDir == 1)
            {
                if (StoryListHandler.MoveDown()) StoryList.Action();
            }
        }
        #endregion Actions...

        #region MenuEvents

        // MainMenu
        private void menuDraroDor_Click(object sender, EventArgs e)
        {
            // Blocked while a request runs; otherwise ViewType is set without a push, so Close
            // really closes.
            if (ProxyControl != null) return;
            ViewType = ViewTypes.DraroDor;
            this.Close();
        }

        private void menuMarkAllRead_Click(object sender, EventArgs e)
        {
            // Entry marks everything read through NewsSettings and Category marks only its
            // category in the cache; other views do nothing.
            if (ViewType == ViewTypes.Entry)
            {
                NewsSettings.Instance.MarkAllRead();
                CategoryList.Invalidate();
            }
            else if (ViewType == ViewTypes.Category)
            {
                NewsItemsCache.Instance.MarkAllRead(StoryListHandler.CategoryID);
                StoryList.Invalidate();
            }
        }

        private void menuNewsSettings_Click(object sender, System.EventArgs e)
        {
            if (ProxyControl != null) return;
            NewsSettingsForm newsTypesForm = new NewsSettingsForm();
            newsTypesForm.ShowDialog();
            // After the modal settings form, the categories are rebuilt and the handler reassigned
            // to the list, then focus returns to the current view.
            CategoryListHandler.InitializeItems();
            CategoryList.SupportRenderedListHandler = CategoryListHandler;
            SetActiveControlByViewType();
            Activate();
        }

        private void menuNewsImage_Click(object sender, System.EventArgs e)
        {
            if (ProxyControl != null) return;
            // A HasImage of 'N' reports no image; any other value shows a loaded image or fetches
            // it first, with ProxyControl_ProxyRequestCompleted_NewsImage showing it.
            if (StoryViewerHandler.Story.HasImage == 'N')
            {
                MessageBox.Show(SharedStrings.NoStoryImageMsg);
            }
            else
            {
                if (StoryViewerHandler.Story.NewsImage == null)
                {
                    NewsProxyServer proxyServer = new NewsProxyServer();
                    proxyServer.ImageItem = StoryViewerHandler.Story;

                    HideAll();
                    ProxyControl = new ProxyServerProgressControl(this, proxyServer);
                    if (ProxyControl != null)
                    {
                        ProxyControl.ProxyRequestCompleted += new ProxyRequestCompleted(ProxyControl_ProxyRequestCompleted_NewsImage);
                        ProxyControl.Dock = DockStyle.Bottom;
                        this.Controls.Add(ProxyControl);
                    }
                    SetViewType(ViewType);
                }
                else
                {
                    ShowNewsImage(StoryViewerHandler.Story);
                }
            }
        }

        private void menuNewsVideo_Click(object sender, System.EventArgs e)
        {
            if (ProxyControl != null) return;
            // A HasVideo of 'N' reports no video; otherwise a known link plays at once.
            if (StoryViewerHandler.Story.HasVideo == 'N')
            {
                MessageBox.Show(SharedStrings.NoStoryVideoMsg);
            }
            else
            {
                // The video's link is asked for once; ShowNewsVideo plays it.
                if (StoryViewerHandler.Story.VideoURL.Length == 0)
                {
                    NewsProxyServer proxyServer = new NewsProxyServer();
                    proxyServer.VideoItem = StoryViewerHandler.Story;

                    HideAll();
                    ProxyControl = new ProxyServerProgressControl(this, proxyServer);
                    if (ProxyControl != null)
                    {
                        ProxyControl.ProxyRequestCompleted += new ProxyRequestCompleted(ProxyControl_ProxyRequestCompleted_NewsVideo);
                        ProxyControl.Dock = DockStyle.Bottom;
                        this.Controls.Add(ProxyControl);
                    }
                    SetViewType(ViewType);
                }
                else
                {
                    ShowNewsVideo(StoryViewerHandler.Story);
                }
            }
        }

        private void menuAbout_Click(object sender, System.EventArgs e)
        {
            Helper.ShowFenbenixAboutForm(this);
        }

        private void menuExpressSettings_Click(object sender, System.EventArgs e)
        {
            Helper.ShowFenbenixSettingsForm(this);
            // Toolbar visibility is reapplied from ShowToolbar after the settings form closes.
            this.CommandBar.Visible = ExpressSettings.ShowToolbar;
        }

        private void menuUpdate_Click(object sender, System.EventArgs e)
        {
            HandleUpdate();
        }

        private void menuFullStory_Click(object sender, System.EventArgs e)
        {
            GetFullStory();
        }

        private void menuHelp_Click(object sender, System.EventArgs e)
        {
            Utility.ShowHelp("news.htm");
        }

        private void menuBack_Click(object sender, System.EventArgs e)
        {
            // Back is only a Close; MainForm_Closing turns it into a pop of CallStack.
            this.Close();
        }

        private void menuEMailStory_Click(object sender, System.EventArgs e)
        {
            // Mails the story list's selected item, not StoryViewerHandler.Story.
            NewsItem item = StoryListHandler.GetSelectedItem() as NewsItem;
            List<OutlookAccount> list = Utility.GetEMailAccounts();

            // With no accounts a message box ends the command.
            if (list.Count == 0) 
            {
                MessageBox.Show(SharedStrings.NoActiveEmailAcctsMsg, SharedStrings.AppName);
                return;
            }

            string account = String.Empty;
            // A single account is used as is; with several the user picks one, and a cancelled
            // pick leaves account empty so nothing is sent.
            if (list.Count == 1)
            {
                account = list[0].Name;
            }
            else
            {
                OutlookAccountsForm actForm = new OutlookAccountsForm();
                if (actForm.ShowDialog() == DialogResult.OK)
                {
                    account = actForm.AccountName;
                }
                this.Activate();
            }

            // The mail goes out only when the recipient form returns OK; the story text and its
            // image, if loaded, are attached through Utility.EMail.
            if (account != String.Empty)
            {
                OutlookEMailForm emailForm = new OutlookEMailForm();
                if (emailForm.ShowDialog() == DialogResult.OK)
                {
                    // Use Outlook
                    string title = item.Title;
                    Utility.EMail(account, emailForm.rfTo.StrFieldValue, title, item.Story, item.NewsImage);
                }
                this.Activate();
            }
            SetActiveControlByViewType();
        }
        #endregion MenuEvents

        #endregion

        private void menuItemFullScreen_Click(object sender, EventArgs e)
        {
            // Toggles full screen and mirrors the new state in the check mark.
            VideoPlayer.FullScreen = !VideoPlayer.FullScreen;
            menuItemFullScreen.Checked = VideoPlayer.FullScreen;
        }

        private void menuItemShowControls_Click(object sender, EventArgs e)
        {
            // Switches UIMode to none when controls show and to full otherwise; the check then
            // reads ControlsVisible after the switch.
            VideoPlayer.UIMode = VideoPlayer.ControlsVisible ? "none" : "full";
            menuItemShowControls.Checked = VideoPlayer.ControlsVisible;
        }

        private void menuItemPauseResume_Click(object sender, EventArgs e)
        {
            // Pauses a playing video; otherwise plays on from a pause or from the start after Stop.
            if (VideoPlayer.IsPlaying)
            {
                VideoPlayer.Pause();
                menuItemPauseResume.Text = "Resume";
            }
            else
            {
                VideoPlayer.Play();
                menuItemPauseResume.Text = "Pause";
            }
        }

        private void menuItemStop_Click(object sender, EventArgs e)
        {
            VideoPlayer.Stop();
            // After Stop the item reads Resume, so its next click plays again.
            menuItemPauseResume.Text = "Resume";
        }

        /// <summary>
        /// Parameterless delegate that lets Instance_AdsRefreshed pass its overload to Invoke.
        /// </summary>
        private delegate void Task();
    }
}
