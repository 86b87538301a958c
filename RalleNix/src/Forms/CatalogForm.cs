/*
 * Shows the catalog in one form that switches between views: a category list for each of three
 * tile groups, an item list, an item detail view and an image view. SetViewType hides everything,
 * swaps the main menu, rebuilds the command bar and shows one control, then records the result in
 * ViewType, while EntryType keeps the view the form opened with. Selecting a category fills the
 * item list and selecting an item opens the detail view. The Closing handler turns a close into a
 * step back to the previous view and closes the form only from the entry view. Catalog updates and
 * image downloads run through one ProxyControl at a time, and its completion handlers process the
 * response and rebuild the view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using RalleNix.Controls;
using RalleNix.Miscellaneous;
using RalleNix.Handler_Support;
using RalleNix.Interfaces;
using RalleNix.Server;
using RalleNix.Data;

namespace RalleNix.Forms
{
    internal class CatalogForm : BaseForm
    {
        public enum ViewTypes
        {
            Tile1,
            Tile2,
            Tile3,
            Catalog,
            Detail,
            Image,
            DraroDor,
            Extras
        };

        /// <summary>
        /// The view currently shown; SetViewType writes it last, and the Closing handler,
        /// ReturnType and the proxy completion handlers read it.
        /// </summary>
        public ViewTypes ViewType;
        /// <summary>
        /// The view the form was opened with; the Closing handler steps back toward it and lets the
        /// form close only when the current view matches it.
        /// </summary>
        public ViewTypes EntryType;
        /// <summary>
        /// Set on first activation after the form reports itself to the common service; it also
        /// gates the closing notification, so the service hears of a close only when it was told of
        /// the ready state.
        /// </summary>
        protected bool bChannelReady;

        private CatalogCategoryHandler catalogCategoryHandler = new CatalogCategoryHandler();
        private CatalogItemHandler catalogItemHandler;
        private string CategoryTitle = string.Empty;
        /// <summary>
        /// Becomes true once the purchase dialog returns OK in menuBuy_Click.
        /// </summary>
        public bool Purchased = false;

        #region Designer
        /// <summary>
        /// IDs of the command bar buttons; CommandBar_CommandBarItemClicked maps each one to the
        /// matching menu handler, so buttons and menus share behavior.
        /// </summary>
        private const int CMDBAR_BACK = 1;
        private const int CMDBAR_UPDATE = 2;
        private const int CMDBAR_BUY = 3;
        private const int CMDBAR_IMAGE = 4;
        private const int CMDBAR_EXTRAS = 5;

        private System.ComponentModel.IContainer components;

        MainMenu mainMenuCatalog;
        MenuItem menuBuy;
        MenuItem menuItem1;
        MenuItem menuBack;
        MenuItem menuUpdate;

        MainMenu mainMenuDetail;
        MenuItem menuBuyDetail;
        MenuItem menuItem3;
        MenuItem menuItem4;
        MenuItem menuImage;
        MenuItem menuExtras;

        MainMenu mainMenuImage;
        MenuItem menuBuyImage;
        MenuItem menuItem6;
        MenuItem menuItem7;
        MenuItem menuItem9;

        MainMenu mainMenuTiles;
        MenuItem menuItem2;
        MenuItem menuItem5;
        MenuItem menuItem8;
        MenuItem menuItem10;

        MenuItem menuItem11;
        MenuItem menuItemBack;
        RenderedListControl rlCatalog;

        MenuItem menuItem13;
        MenuItem menuItem14;
        MenuItem menuItem_Help;
        MenuItem menuItem_HelpDetails;
        TuxedoCommandBar CommandBar;

        RenderedListControl rlCategories;
        TitleBar TitleBar;
        private CatalogItemViewerControl viewerDetail;
        CatalogImageViewer viewerImage;

        /// <summary>
        /// Tells the caller where to go after this form closes; only DraroDor and Extras map to a
        /// specific view, and every other view type gives Default.
        /// </summary>
        public override CommonViewType ReturnType
        {
            get
            {
                CommonViewType ret = CommonViewType.Default;
                switch (this.ViewType)
                {
                    case ViewTypes.DraroDor:
                        ret = CommonViewType.DraroDor;
                        break;
                    case ViewTypes.Extras:
                        ret = CommonViewType.Extras;
                        break;
                }

                return ret;
            }
        }
        #endregion    // Designer


        /// <summary>
        /// Chains to the main constructor with no item, so viewerDetail.Item stays null until a
        /// list selection sets it.
        /// </summary>
        public CatalogForm(ViewTypes viewType)
            : this(viewType, null)
        {
            this.HelpURL = "catalog.htm";
        }

        /// <summary>
        /// The chained constructor has already created catalogItemHandler, so the category ID can
        /// be assigned here; the item list then shows that category's items.
        /// </summary>
        public CatalogForm(CatalogCategory category)
            : this(ViewTypes.Catalog, null)
        {
            if (category != null)
            {
                catalogItemHandler.Category = category.ID;
                TitleBar.Title = category.Description;
                EntryType = ViewTypes.Catalog;
            }
        }

        public CatalogForm(ViewTypes viewType, CatalogItem item)
        {
            InitializeComponent();
            LocalizeForm();

            // Created here rather than at the field so it exists before rlCatalog is bound to it
            // and before the category constructor's body runs.
            catalogItemHandler = new CatalogItemHandler();

            rlCategories.SupportRenderedListHandler = catalogCategoryHandler;
            rlCategories.ListItemSelected += new ListItemSelected(rlCategories_ListItemSelected);

            rlCatalog.SupportRenderedListHandler = catalogItemHandler;
            rlCatalog.ListItemSelected += new ListItemSelected(rlCatalog_ListItemSelected);
            rlCatalog.ListItemChanged += new ListItemChanged(rlCatalog_ListItemChanged);

            viewerDetail.Item = item;
            TitleBar.Height = Constants.FontTallHeight + Configuration.ScaleY(2);

            CommandBar.CommandBarItemClicked += new CommandBarItemClicked(CommandBar_CommandBarItemClicked);

            this.InitializeTitleBarCommandBar(this.CommandBar);

            // Only stored here; the first view is shown in CatalogForm_Load through
            // SetViewType(EntryType).
            EntryType = viewType;            
        }

        private void CatalogForm_Activated(object sender, EventArgs e)
        {
            Configuration.IsAppActive = true;

            // Runs once, on the first activation only; later activations only update the
            // app-active flag.
            if (!this.bChannelReady)
            {
                this.bChannelReady = true;
                IProvideCommonService service = Utility.CommonService;
                if (service != null)
                {
                    service.ChannelFormReady("CATALOG", this);
                }
            }
        }

        private void CatalogForm_Deactivate(object sender, EventArgs e)
        {
            Configuration.IsAppActive = false;
        }

        protected override void OnResize(EventArgs e)
        {
            Text = BaseForm.ApplicationName;
            base.OnResize(e);
        }

        private void CatalogForm_Load(object sender, EventArgs e)
        {
            List<CatalogCategory> catalogCategories = null;

            // Only the three tile entries load categories; for Catalog or Detail entry the list
            // stays null and the checks below are skipped.
            switch (this.EntryType)
            {
                case ViewTypes.Tile1:
                    catalogCategories = CatalogSettings.Instance.GetTile1Categories();
                    CategoryTitle = "Extras - GAMES";
                    break;
                case ViewTypes.Tile2:
                    catalogCategories = CatalogSettings.Instance.GetTile2Categories();
                    CategoryTitle = "Extras - RINGTONES";
                    break;
                case ViewTypes.Tile3:
                    catalogCategories = CatalogSettings.Instance.GetTile3Categories();
                    CategoryTitle = "Extras - MORE";
                    break;
            }

            if (catalogCategories != null)
            {
                for (int i = 0; i < catalogCategories.Count; i++)
                {
                    catalogCategoryHandler.AddItem(catalogCategories[i]);
                }

                // An empty catalog triggers an update request first; otherwise a tile with no
                // categories closes the form.
                if (CatalogSettings.Instance.Categories.Count == 0)
                    this.menuUpdate_Click(this, null);
                else if (catalogCategoryHandler.GetNumItems() == 0)
                {
                    // No categories found for this channel so we just close
                    //
                    System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
                    // The close is deferred to a timer tick so that it runs from the message loop
                    // after Load has returned, instead of inside Load.
                    t.Interval = 1;
                    t.Tick += new EventHandler(tmCloseForm_Tick);
                    t.Enabled = true;
                }
            }

            SetViewType(EntryType);
            Utility.AddMenuHack(this);
        }

        private void tmCloseForm_Tick(object sender, System.EventArgs e)
        {
            System.Windows.Forms.Timer t = sender as System.Windows.Forms.Timer;
            if (t != null)
            {
                // Disabled before the message box, so further ticks cannot fire while the modal
                // box is open.
                t.Enabled = false;
                MessageBox.Show("No titles available for this device.");
                // With a tile ViewType, the Closing handler lets this close through unless an
                // update request is running.
                this.Close();
            }
        }

        public override void CloseEx()
        {
            // Resets ViewType to the entry view, so ReturnType and the Closing handler see the
            // view the form was opened with.
            ViewType = EntryType;
            base.CloseEx();
        }

        private void CatalogForm_Closing(object sender, CancelEventArgs e)
        {
            // Starts cancelled; only the branches below that reach the entry view, or a tile,
            // DraroDor or Extras view with no request running, let the form close. Example:
            // entered at Tile2, then category, item and image opened; closes step Image to Detail,
            // Detail to Catalog and Catalog to Tile2, and a fourth close ends the form.
            e.Cancel = true;
            switch (ViewType)
            {
                case ViewTypes.DraroDor:
                case ViewTypes.Extras:
                    // A running proxy request keeps the form open.
                    if (this.ProxyControl != null)
                        e.Cancel = true;
                    else
                        e.Cancel = false;
                    break;

                case ViewTypes.Tile1:
                case ViewTypes.Tile2:
                case ViewTypes.Tile3:
                    if (this.ProxyControl != null)
                    {
                        e.Cancel = true;
                    }
                    else
                    {
                        e.Cancel = false;
                    }
                    break;

                case ViewTypes.Catalog:
                    // These things are only possible if catalog was accessed directly from MyExpress.

                    if (EntryType == ViewTypes.Catalog)
                        e.Cancel = false;
                    else
                        SetViewType(EntryType);

                    break;

                case ViewTypes.Detail:
                    // These things are only possible if catalog was accessed directly from MyExpress.

                    if (EntryType == ViewTypes.Detail)
                        e.Cancel = false;
                    else
                        SetViewType(ViewTypes.Catalog);

                    break;

                // The image view always steps back to detail and never closes the form.
                case ViewTypes.Image:
                    SetViewType(ViewTypes.Detail);
                    break;
            }

            if (e.Cancel == false)
            {
                IProvideCommonService service = Utility.CommonService;
                if (service != null && this.bChannelReady)
                    service.ChannelFormClosing(this);
            }
        }

        private void CatalogForm_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview is on, so the form sees arrow keys first; each arrow tries to move within
            // the active control, and only when it cannot move further does focus pass between the
            // content control and the command bar.
            if (e.KeyCode == Keys.Up)
            {
                if (!ActiveControl.MoveUp())
                {
                    // If the command bar is active, and up is pressed, give 
                    //  the focus back to the ViewType control.
                    if (ActiveControl == CommandBar)
                        SetActiveControlByViewType();
                }
            }
            else if (e.KeyCode == Keys.Down)
            {
                if (!ActiveControl.MoveDown())
                {
                    // If the ViewType control is active and down is pressed,
                    //  set the focus to the Command Bar.
                    if (ActiveControl != CommandBar)
                        ActiveControl = CommandBar;
                }
            }
            else if (e.KeyCode == Keys.Left)
            {
                if (!ActiveControl.MoveLeft(false))
                {
                    // If the command bar is active, and left is pressed, give 
                    //  the focus back to the ViewType control.
                    if (ActiveControl == CommandBar)
                        SetActiveControlByViewType();
                }
            }
            else if (e.KeyCode == Keys.Right)
            {
                if (!ActiveControl.MoveRight(false))
                {
                    // If the ViewType control is active and right is pressed,
                    //  set the focus to the Command Bar.
                    //
                    if (ActiveControl != CommandBar)
                        ActiveControl = CommandBar;
                }
            }
            else if (e.KeyCode == Keys.Enter)
            {
                // Enter runs the active control's own action, such as selecting a list item or
                // pressing a command bar button.
                ActiveControl.Action();
            }

        }

        #region Internal Functions

        //
        // Private
        //
        private void LocalizeForm()
        {
            menuBuy.Text = SharedStrings.Buy;
            menuItem1.Text = SharedStrings.Menu;
            menuItemBack.Text = SharedStrings.Back;
            // menuBack carries the Extras label and InitializeComponent wires it to
            // menuExtras_Click; menuItemBack is the Back entry of this menu.
            menuBack.Text = SharedStrings.Extras;
            menuUpdate.Text = SharedStrings.Update;
            menuItem_Help.Text = SharedStrings.Help;

            menuBuyDetail.Text = SharedStrings.Buy;
            menuItem3.Text = SharedStrings.Menu;
            menuItem4.Text = SharedStrings.Back;
            menuImage.Text = SharedStrings.Image;
            menuExtras.Text = SharedStrings.Extras;
            menuItem_HelpDetails.Text = SharedStrings.Help;

            menuBuyImage.Text = SharedStrings.Buy;
            menuItem6.Text = SharedStrings.Menu;
            menuItem7.Text = SharedStrings.Back;
            menuItem9.Text = SharedStrings.Extras;

            menuItem2.Text = SharedStrings.Back;
            menuItem5.Text = SharedStrings.Menu;
            menuItem8.Text = SharedStrings.Extras;
            menuItem10.Text = SharedStrings.Update;
            menuItem11.Text = SharedStrings.Help;
        }

        /// <summary>
        /// HideAll runs first and clears the command bar, so each case rebuilds its buttons from
        /// scratch; the Buy label becomes Download when the relevant item is free.
        /// </summary>
        private void SetViewType(ViewTypes viewType)
        {
            string buyText = SharedStrings.Buy;

            HideAll();

            switch (viewType)
            {
                case ViewTypes.Tile1:
                case ViewTypes.Tile2:
                case ViewTypes.Tile3:
                    this.SetMainMenu(this.mainMenuTiles);
                    CommandBar.AddItem(new TuxedoCommandBarItem(SharedStrings.Back, CMDBAR_BACK));
                    CommandBar.AddItem(new TuxedoCommandBarItem(SharedStrings.Update, CMDBAR_UPDATE));
                    CommandBar.Visible = ExpressSettings.ShowToolbar;

                    TitleBar.Title = this.CategoryTitle;

                    ActiveControl = rlCategories;
                    TitleBar.Visible = true;
                    rlCategories.Visible = true;
                    break;

                case ViewTypes.Catalog:
                    // The label follows the item selected at switch time; later selection changes
                    // are handled by rlCatalog_ListItemChanged.
                    CatalogItem Current = catalogItemHandler.GetSelectedItem() as CatalogItem;
                    this.SetMainMenu(this.mainMenuCatalog);

                    if (Current != null && Current.IsFree)
                        buyText = SharedStrings.Download;

                    CommandBar.AddItem(new TuxedoCommandBarItem(SharedStrings.Back, CMDBAR_BACK));
                    CommandBar.AddItem(new TuxedoCommandBarItem(buyText, CMDBAR_BUY));
                    CommandBar.AddItem(new TuxedoCommandBarItem(SharedStrings.Extras, CMDBAR_EXTRAS));
                    CommandBar.Visible = ExpressSettings.ShowToolbar;
                    menuBuy.Text = buyText;  // Replicated for menu since it is stored separately.

                    ActiveControl = rlCatalog;
                    TitleBar.Visible = true;
                    rlCatalog.Visible = true;
                    break;

                // viewerDetail.Item must be set before this case runs, since its IsFree and
                // HasImage values are read here.
                case ViewTypes.Detail:
                    this.SetMainMenu(this.mainMenuDetail);

                    if (viewerDetail.Item.IsFree)
                        buyText = SharedStrings.Download;

                    // When the form was opened straight at the detail view there is no earlier
                    // view to return to, so no Back button is added.
                    if (this.EntryType != ViewTypes.Detail)
                        CommandBar.AddItem(new TuxedoCommandBarItem(SharedStrings.Back, CMDBAR_BACK));
                        
                    CommandBar.AddItem(new TuxedoCommandBarItem(buyText, CMDBAR_BUY));
                    // The Image button appears only when HasImage is exactly "Y".
                    if (viewerDetail.Item.HasImage.Equals("Y"))
                        CommandBar.AddItem(new TuxedoCommandBarItem(SharedStrings.Image, CMDBAR_IMAGE));
                    CommandBar.AddItem(new TuxedoCommandBarItem(SharedStrings.Extras, CMDBAR_EXTRAS));
                    CommandBar.Visible = ExpressSettings.ShowToolbar;
                    menuBuyDetail.Text = buyText;  // Replicated for menu since it is stored separately.

                    // The detail and image views take focus on the command bar, as they have no
                    // list to navigate.
                    ActiveControl = CommandBar;
                    viewerDetail.Visible = true;
                    break;

                case ViewTypes.Image:
                    this.SetMainMenu(this.mainMenuImage);

                    if (viewerDetail.Item.IsFree)
                        buyText = SharedStrings.Download;

                    CommandBar.AddItem(new TuxedoCommandBarItem(SharedStrings.Back, CMDBAR_BACK));
                    CommandBar.AddItem(new TuxedoCommandBarItem(buyText, CMDBAR_BUY));
                    CommandBar.AddItem(new TuxedoCommandBarItem(SharedStrings.Extras, CMDBAR_EXTRAS));
                    CommandBar.Visible = ExpressSettings.ShowToolbar;
                    menuBuyImage.Text = buyText;  // Replicated for menu since it is stored separately.

                    ActiveControl = CommandBar;
                    viewerImage.Visible = true;
                    break;
            }
            // Assigned after the switch, so ViewType still holds the previous view while the cases
            // run.
            ViewType = viewType;
        }

        /// <summary>
        /// Only list views get focus back; in detail and image views the command bar keeps focus.
        /// </summary>
        private void SetActiveControlByViewType()
        {
            switch (this.ViewType)
            {
                case ViewTypes.Tile1:
                case ViewTypes.Tile2:
                case ViewTypes.Tile3:
                    this.ActiveControl = rlCategories;
                    break;

                case ViewTypes.Catalog:
                    this.ActiveControl = rlCatalog;
                    break;
            }
        }

        /// <summary>
        /// Run on a background thread from ProxyControl_ProxyRequestCompleted so saving the updated
        /// catalog does not block the UI.
        /// </summary>
        private void SaveToCache()
        {
            CatalogSettings.SaveToCache();
        }
 
        private void HideAll()
        {
            rlCategories.Visible = false;
            rlCatalog.Visible = false;
            viewerDetail.Visible = false;
            viewerImage.Visible = false;
            TitleBar.Visible = false;
            CommandBar.Visible = false;
            // Callers follow this with SetViewType, which adds the buttons back.
            CommandBar.Clear();
        }

        /// <summary>
        /// Repaints whichever view is visible; for a tile view it also refills the category
        /// handler, since an update may have changed that tile's categories.
        /// </summary>
        private void InvalidateAll()
        {
            if (rlCategories.Visible)
            {
                List<CatalogCategory> catalogCategories = null;

                switch (this.ViewType)
                {
                    case ViewTypes.Tile1:
                        catalogCategories = CatalogSettings.Instance.GetTile1Categories();
                        break;
                    case ViewTypes.Tile2:
                        catalogCategories = CatalogSettings.Instance.GetTile2Categories();
                        break;
                    case ViewTypes.Tile3:
                        catalogCategories = CatalogSettings.Instance.GetTile3Categories();
                        break;
                }

                if (catalogCategories != null)
                {
                    // Cleared before refilling so categories already loaded in CatalogForm_Load
                    // are not listed twice.
                    catalogCategoryHandler.Clear();
                    for (int i = 0; i < catalogCategories.Count; i++)
                    {
                        catalogCategoryHandler.AddItem(catalogCategories[i]);
                    }
                }
                rlCategories.Invalidate();
            }

            if (rlCatalog.Visible)
                rlCatalog.Invalidate();

            if (viewerDetail.Visible)
                viewerDetail.Invalidate();

            if (viewerImage.Visible)
                viewerImage.Invalidate();
        }

        #endregion    // Internal Functions
                
        #region Menu Events

        private void menuExtras_Click(object sender, EventArgs e)
        {
            // Closing with ViewType Extras lets the form close unless a request is running, and
            // ReturnType then reports Extras.
            ViewType = ViewTypes.Extras;
            Close();
        }

        private void menuItem_Help_Click(object sender, EventArgs e)
        {
            Utility.ShowHelp("catalog.htm");
        }

        private void menuBack_Click(object sender, EventArgs e)
        {
            // Close goes through CatalogForm_Closing, which usually steps back one view instead of
            // closing.
            Close();
        }

        private void menuUpdate_Click(object sender, EventArgs e)
        {
            // ProxyControl also serves as the busy flag: a second request is ignored while one is
            // running.
            if (this.ProxyControl != null)
                return;
            // No control is added when no update request is created, so nothing happens.
            ProxyServerBase server = CatalogSettings.CreateUpdateRequest();
            if (server != null)
            {
                this.ProxyControl = new ProxyServerProgressControl(this, server, false);
                if (this.ProxyControl != null)
                {
                    this.ProxyControl.Dock = DockStyle.Bottom;
                    this.ProxyControl.ProxyRequestCompleted +=new ProxyRequestCompleted(ProxyControl_ProxyRequestCompleted);
                    this.Controls.Add(this.ProxyControl);
                }
            }
        }

        private void menuBuy_Click(object sender, EventArgs e)
        {
            // The selected list item is used, except when the form was opened at the detail view,
            // where the viewer's item is taken.
            CatalogItem item = catalogItemHandler.GetSelectedItem() as CatalogItem;
            if (this.EntryType == ViewTypes.Detail)
            {
                item = viewerDetail.Item;
            }

            if (item == null)
                return;

            // An item with a non-empty PUrl is opened in the browser instead of the purchase form.
            if (item.PUrl != "")
            {
                Utility.BrowseToURL(item.PUrl);
                return;
            }

            // Example: opened at Catalog, in the detail view, purchase confirmed; the first Close
            // steps back to the catalog view, then the EntryType check below closes the form.
            if (Helper.ShowFenbenixPurchaseForm(null, item) == DialogResult.OK)
            {
                if (ViewType == ViewTypes.Detail)
                    Close();
                Purchased = true;
            }

            if (EntryType == ViewTypes.Catalog)
                Close();
            else
                Activate();
        }

        private void menuImage_Click(object sender, EventArgs e)
        {
            // Same busy guard as menuUpdate_Click; one request at a time.
            if (this.ProxyControl != null)
                return;
            this.ProxyControl = new ProxyServerProgressControl(this, viewerDetail.Item.CreateImageRequest());
            if (this.ProxyControl != null)
            {
                this.ProxyControl.Dock = DockStyle.Bottom;
                this.ProxyControl.ProxyRequestCompleted += new ProxyRequestCompleted(ProxyControl_ProxyRequestCompleted_GetImage);
                this.Controls.Add(this.ProxyControl);
            }
        }

        #endregion    // Menu Events

        #region Event Handlers

        private void CommandBar_CommandBarItemClicked(object sender, TuxedoCommandBarEventArgs e)
        {
            // Focus moves to the bar first, so arrow keys continue from it after the action.
            if (ActiveControl != CommandBar)
                ActiveControl = CommandBar;

            switch (e.Item.ID)
            {
                case CMDBAR_BACK:
                    menuBack_Click(this, null);
                    break;
                case CMDBAR_BUY:
                    menuBuy_Click(this, null);
                    break;
                case CMDBAR_UPDATE:
                    menuUpdate_Click(this, null);
                    break;
                case CMDBAR_IMAGE:
                    menuImage_Click(this, null);
                    break;
                case CMDBAR_EXTRAS:
                    menuExtras_Click(this, null);
                    break;
            }
        }

        private void rlCategories_ListItemSelected(object sender, RenderedListEventArgs e)
        {
            CatalogCategory cc = e.Item as CatalogCategory;
            if (cc != null)
            {
                // The handler's category is set before switching so the item list shows this
                // category; the title set here stays, because the Catalog case of SetViewType
                // leaves it alone.
                catalogItemHandler.Category = cc.ID;
                ChannelManagement.TrackAction("EXTRAS", "OPEN_CATEGORY_" + cc.ID);
                TitleBar.Title = cc.Description;
                SetViewType(ViewTypes.Catalog);
            }
        }

        private void rlCatalog_ListItemSelected(object sender, RenderedListEventArgs e)
        {
            ChannelManagement.TrackAction("EXTRAS", "OPEN_CATEGORYITEM_" + catalogItemHandler.Category);
            CatalogItem ci = e.Item as CatalogItem;
            if (ci != null)
            {
                // The item is stored before SetViewType, whose Detail case reads it.
                viewerDetail.Item = ci;
                SetViewType(ViewTypes.Detail);
            }
        }

        private void rlCatalog_ListItemChanged(object sender, RenderedListEventArgs e)
        {
            CatalogItem ci = e.Item as CatalogItem;
            if (ci != null)
            {
                // Only the first Buy button is relabelled; if the bar has none, nothing changes.
                for (int i = 0; i < CommandBar.Count; i++)
                {
                    TuxedoCommandBarItem item = CommandBar.GetItem(i);
                    if (item.ID == CMDBAR_BUY)
                    {
                        item.Text = ci.IsFree ? SharedStrings.Download : SharedStrings.Buy;
                        menuBuy.Text = item.Text;
                        CommandBar.Invalidate();
                        return;
                    }
                }
            }
        }

        private void ProxyControl_ProxyRequestCompleted(object sender)
        {
            // The response is processed before the control is disposed, since the server is
            // reached through it.
            bool Updated = this.ProxyControl.ProxyServer.ProcessResponse();
            this.HideAll();
            this.Controls.Remove(this.ProxyControl);
            this.ProxyControl.Dispose();
            // Clearing the field ends the busy state, so new requests are allowed and the Closing
            // handler no longer cancels for this reason.
            this.ProxyControl = null;

            if (Updated)
            {
                Thread t = new Thread(new ThreadStart(this.SaveToCache));
                t.Start();
            }

            // Rebuilds the view that was shown before the request, restoring what HideAll removed.
            SetViewType(ViewType);
            // The tiles are filled anew from the catalog just fetched.
            InvalidateAll();
        }

        private void ProxyControl_ProxyRequestCompleted_GetImage(object sender)
        {
            bool Updated = this.ProxyControl.ProxyServer.ProcessResponse();
            this.HideAll();
            this.Controls.Remove(this.ProxyControl);
            this.ProxyControl.Dispose();
            this.ProxyControl = null;

            // Only a processed response switches to the image view; otherwise the previous view is
            // restored.
            if (Updated)
            {
                viewerImage.Image = viewerDetail.Item.Image;
                viewerImage.Item = viewerDetail.Item;
                SetViewType(ViewTypes.Image);
                Utility.AddMenuHack(this);
            }
            else
                SetViewType(ViewType);
        }

        #endregion    // Event Handlers

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds four main menus, one each for the tile, catalog, detail and image views, which
        /// SetViewType picks with SetMainMenu; all content controls start hidden until SetViewType
        /// shows one.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenuCatalog = new System.Windows.Forms.MainMenu();
            this.menuBuy = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItemBack = new System.Windows.Forms.MenuItem();
            this.menuItem13 = new System.Windows.Forms.MenuItem();
            this.menuBack = new System.Windows.Forms.MenuItem();
            this.menuUpdate = new System.Windows.Forms.MenuItem();
            this.menuItem_Help = new System.Windows.Forms.MenuItem();
            this.rlCategories = new RalleNix.Controls.RenderedListControl();
            this.viewerImage = new RalleNix.Forms.CatalogImageViewer();
            this.viewerDetail = new RalleNix.Forms.CatalogItemViewerControl();
            this.rlCatalog = new RalleNix.Controls.RenderedListControl();
            this.TitleBar = new RalleNix.Controls.TitleBar();
            this.CommandBar = new RalleNix.Controls.TuxedoCommandBar();
            this.mainMenuDetail = new System.Windows.Forms.MainMenu();
            this.menuBuyDetail = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.menuItem14 = new System.Windows.Forms.MenuItem();
            this.menuImage = new System.Windows.Forms.MenuItem();
            this.menuExtras = new System.Windows.Forms.MenuItem();
            this.menuItem_HelpDetails = new System.Windows.Forms.MenuItem();
            this.mainMenuImage = new System.Windows.Forms.MainMenu();
            this.menuBuyImage = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.menuItem7 = new System.Windows.Forms.MenuItem();
            this.menuItem9 = new System.Windows.Forms.MenuItem();
            this.mainMenuTiles = new System.Windows.Forms.MainMenu();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.menuItem8 = new System.Windows.Forms.MenuItem();
            this.menuItem10 = new System.Windows.Forms.MenuItem();
            this.menuItem11 = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // mainMenuCatalog
            // 
            this.mainMenuCatalog.MenuItems.Add(this.menuBuy);
            this.mainMenuCatalog.MenuItems.Add(this.menuItem1);
            // 
            // menuBuy
            // 
            this.menuBuy.Click += new System.EventHandler(this.menuBuy_Click);
            // 
            // menuItem1
            // 
            this.menuItem1.MenuItems.Add(this.menuItemBack);
            this.menuItem1.MenuItems.Add(this.menuItem13);
            this.menuItem1.MenuItems.Add(this.menuBack);
            this.menuItem1.MenuItems.Add(this.menuUpdate);
            this.menuItem1.MenuItems.Add(this.menuItem_Help);
            // 
            // menuItemBack
            // 
            this.menuItemBack.Click += new System.EventHandler(this.menuBack_Click);
            // 
            // menuItem13
            // 
            this.menuItem13.Text = "-";
            // 
            // menuBack
            // 
            this.menuBack.Click += new System.EventHandler(this.menuExtras_Click);
            // 
            // menuUpdate
            // 
            this.menuUpdate.Click += new System.EventHandler(this.menuUpdate_Click);
            // 
            // menuItem_Help
            // 
            this.menuItem_Help.Click += new System.EventHandler(this.menuItem_Help_Click);
            // 
            // rlCategories
            // 
            this.rlCategories.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rlCategories.Name = "rlCategories";
            this.rlCategories.TabIndex = 5;
            this.rlCategories.Visible = false;
            // 
            // viewerImage
            // 
            this.viewerImage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.viewerImage.Name = "viewerImage";
            this.viewerImage.TabIndex = 4;
            this.viewerImage.Visible = false;
            // 
            // viewerDetail
            // 
            this.viewerDetail.Dock = System.Windows.Forms.DockStyle.Fill;
            this.viewerDetail.Name = "viewerDetail";
            this.viewerDetail.TabIndex = 3;
            this.viewerDetail.Visible = false;
            // 
            // rlCatalog
            // 
            this.rlCatalog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rlCatalog.Name = "rlCatalog";
            this.rlCatalog.TabIndex = 1;
            this.rlCatalog.Visible = false;
            // 
            // TitleBar
            // 
            this.TitleBar.Dock = System.Windows.Forms.DockStyle.Top;
            this.TitleBar.Name = "TitleBar";
            this.TitleBar.TabIndex = 6;
            this.TitleBar.Visible = false;
            // 
            // CommandBar
            // 
            this.CommandBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.CommandBar.Name = "CommandBar";
            this.CommandBar.TabIndex = 1;
            this.CommandBar.Visible = false;
            // 
            // mainMenuDetail
            // 
            this.mainMenuDetail.MenuItems.Add(this.menuBuyDetail);
            this.mainMenuDetail.MenuItems.Add(this.menuItem3);
            // 
            // menuBuyDetail
            // 
            this.menuBuyDetail.Click += new System.EventHandler(this.menuBuy_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.MenuItems.Add(this.menuItem4);
            this.menuItem3.MenuItems.Add(this.menuItem14);
            this.menuItem3.MenuItems.Add(this.menuImage);
            this.menuItem3.MenuItems.Add(this.menuExtras);
            this.menuItem3.MenuItems.Add(this.menuItem_HelpDetails);
            // 
            // menuItem4
            // 
            this.menuItem4.Click += new System.EventHandler(this.menuBack_Click);
            // 
            // menuItem14
            // 
            this.menuItem14.Text = "-";
            // 
            // menuImage
            // 
            this.menuImage.Click += new System.EventHandler(this.menuImage_Click);
            // 
            // menuExtras
            // 
            this.menuExtras.Text = "Extras";
            this.menuExtras.Click += new System.EventHandler(this.menuExtras_Click);
            // 
            // menuItem_HelpDetails
            // 
            this.menuItem_HelpDetails.Click += new System.EventHandler(this.menuItem_Help_Click);
            // 
            // mainMenuImage
            // 
            this.mainMenuImage.MenuItems.Add(this.menuBuyImage);
            this.mainMenuImage.MenuItems.Add(this.menuItem6);
            // 
            // menuBuyImage
            // 
            this.menuBuyImage.Click += new System.EventHandler(this.menuBuy_Click);
            // 
            // menuItem6
            // 
            this.menuItem6.MenuItems.Add(this.menuItem7);
            this.menuItem6.MenuItems.Add(this.menuItem9);
            // 
            // menuItem7
            // 
            this.menuItem7.Click += new System.EventHandler(this.menuBack_Click);
            // 
            // menuItem9
            // 
            this.menuItem9.Click += new System.EventHandler(this.menuExtras_Click);
            // 
            // mainMenuTiles
            // 
            this.mainMenuTiles.MenuItems.Add(this.menuItem2);
            this.mainMenuTiles.MenuItems.Add(this.menuItem5);
            // 
            // menuItem2
            // 
            this.menuItem2.Click += new System.EventHandler(this.menuBack_Click);
            // 
            // menuItem5
            // 
            this.menuItem5.MenuItems.Add(this.menuItem8);
            this.menuItem5.MenuItems.Add(this.menuItem10);
            this.menuItem5.MenuItems.Add(this.menuItem11);
            // 
            // menuItem8
            // 
            this.menuItem8.Click += new System.EventHandler(this.menuExtras_Click);
            // 
            // menuItem10
            // 
            this.menuItem10.Click += new System.EventHandler(this.menuUpdate_Click);
            // 
            // menuItem11
            // 
            this.menuItem11.Click += new System.EventHandler(this.menuItem_Help_Click);
            // 
            // CatalogForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.Controls.Add(this.rlCategories);
            this.Controls.Add(this.viewerImage);
            this.Controls.Add(this.viewerDetail);
            this.Controls.Add(this.rlCatalog);
            this.Controls.Add(this.TitleBar);
            this.Controls.Add(this.CommandBar);
            this.KeyPreview = true;
            this.Location = new System.Drawing.Point(0, 0);
            this.MinimizeBox = false;
            this.Name = "CatalogForm";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Activated += new System.EventHandler(this.CatalogForm_Activated);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.CatalogForm_KeyDown);
            this.Load += new System.EventHandler(this.CatalogForm_Load);
            this.Deactivate += new System.EventHandler(this.CatalogForm_Deactivate);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.CatalogForm_Closing);
            this.ResumeLayout(false);

        }
    }
}
