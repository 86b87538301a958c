/*
 * Shows one AdvertisingItem full screen through an AdInfoControl, in one of two views. InfoItem
 * uses About mode and the main menu with Back, More Info and Call. MoreInfo uses Info mode and a
 * smaller menu with Back and Call. Each view change goes through SetViewType, which rebuilds the
 * bottom command bar, swaps the form menu and hands Item to the control. Menu items and command
 * bar items share the same click handlers; bar items are mapped to the handlers by their ID.
 * Closing while in MoreInfo is cancelled and returns to InfoItem, so Back steps back one view
 * before it closes the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using RalleNix.Controls;
using RalleNix.Forms;
using RalleNix.Miscellaneous;

namespace RalleNix.Data
{
    internal class AdInfoForm : BaseForm
    {
        #region ViewTypes

        /// <summary>
        /// SetViewType handles only InfoItem and MoreInfo. Any other value leaves both the bar and
        /// the info control hidden.
        /// </summary>
        public enum ViewTypes
        {
            None = 0,
            DraroDor = 1,
            InfoItem = 2,
            MoreInfo = 3
        }

        #endregion

        #region Private Members

        /// <summary>
        /// IDs attached to TuxedoCommandBarItem instances and matched in
        /// CommandBar_CommandBarItemClicked to reach the menu handlers.
        /// </summary>
        private const int CMDBAR_DRARODOR = 1;
        private const int CMDBAR_BACK = 3;
        private const int CMDBAR_MOREINFO = 4;
        private const int CMDBAR_DIAL = 5;

        #endregion

        /// <summary>
        /// Must be set before the form loads. SetViewType passes it to ctrlAdInfo on every view
        /// change, and Call reads adUrl from it.
        /// </summary>
        public AdvertisingItem Item;

        /// <summary>
        /// Public, so the caller can read the view that was current when the form closed.
        /// </summary>
        public ViewTypes ViewType = ViewTypes.InfoItem;
        private IContainer components;
        private MainMenu mainMenu;

        private MenuItem menuItemBack;
        private MenuItem menuItemCall;
        private MenuItem menuItemMoreInfo;
        private MenuItem menuItem4;
        private MenuItem menuItemDraroDor;

        private MainMenu mainMenuInfo;
        private MenuItem menuItemBack2;
        private MenuItem menuItemCall2;
        private MenuItem menuItemSettings;
        private MenuItem menuItemAbout;
        private TuxedoCommandBar CommandBar;

        private AdInfoControl ctrlAdInfo;
        private MenuItem menuItem2;

        public AdInfoForm()
        {
            InitializeComponent();
            // Runs after InitializeComponent, because the menu items it labels exist only after
            // that call.
            LocalizeForm();
            CommandBar.CommandBarItemClicked += CommandBar_CommandBarItemClicked;
            InitializeTitleBarCommandBar(CommandBar);
        }

        private void LocalizeForm()
        {
            menuItemBack.Text = SharedStrings.Back;
            menuItem2.Text = SharedStrings.Menu;
            menuItemCall.Text = SharedStrings.Call;
            menuItemDraroDor.Text = SharedStrings.DraroDor;
            menuItemSettings.Text = SharedStrings.ExpressSettings;
            menuItemAbout.Text = SharedStrings.AboutExpress;

            menuItemBack2.Text = SharedStrings.Back;
            menuItemCall2.Text = SharedStrings.Call;
            menuItemMoreInfo.Text = SharedStrings.MoreInfo;
        }

        private void AdInfoForm_Load(object sender, EventArgs e)
        {
            SetViewType(ViewTypes.InfoItem);
            Cursor.Current = Cursors.Default;
            Utility.AddMenuHack(this);
        }

        private void AdInfoForm_Closing(object sender, CancelEventArgs e)
        {
            // Only MoreInfo cancels the close. In any other view the close goes ahead, so Back
            // from InfoItem ends the form.
            switch (ViewType)
            {
                case ViewTypes.MoreInfo:
                    SetViewType(ViewTypes.InfoItem);
                    e.Cancel = true;
                    break;
            }
        }

        private void AdInfoForm_KeyDown(object sender, KeyEventArgs e)
        {
            // A false result from a Move call means the focused control could not move further. In
            // that case Up and Left send focus from the bar back to the info control, and Down and
            // Right send it from the info control to the bar.
            if (e.KeyCode == Keys.Up)
            {
                if (!ActiveControl.MoveUp() && ActiveControl == CommandBar)
                {
                    ActiveControl = ctrlAdInfo;
                }
            }
            else if (e.KeyCode == Keys.Down)
            {
                if (!ActiveControl.MoveDown() && ActiveControl != CommandBar)
                {
                    ActiveControl = CommandBar;
                }
            }
            else if (e.KeyCode == Keys.Left)
            {
                if (!ActiveControl.MoveLeft(false) && ActiveControl == CommandBar)
                {
                    ActiveControl = ctrlAdInfo;
                }
            }
            else if (e.KeyCode == Keys.Right)
            {
                if (!ActiveControl.MoveRight(false) && ActiveControl != CommandBar)
                {
                    ActiveControl = CommandBar;
                }
            }
            else if (e.KeyCode == Keys.Return)
            {
                // Return runs the focused control's Action. Every other key is forwarded to that
                // control's HandleKey.
                ActiveControl.Action();
            }
            else
            {
                ActiveControl.HandleKey(e);
            }
        }

        private void SetViewType(ViewTypes vt)
        {
            // The bar is emptied and both controls are hidden first, so each case rebuilds its
            // view from a blank state.
            CommandBar.Clear();
            CommandBar.Visible = false;
            ctrlAdInfo.Visible = false;

            ViewType = vt;

            switch (vt)
            {
                case ViewTypes.InfoItem:
                    SetMainMenu(mainMenu);
                    CommandBar.AddItem(new TuxedoCommandBarItem(SharedStrings.Back, CMDBAR_BACK));
                    CommandBar.AddItem(new TuxedoCommandBarItem(SharedStrings.MoreInfo, CMDBAR_MOREINFO));
                    CommandBar.AddItem(new TuxedoCommandBarItem(SharedStrings.Call, CMDBAR_DIAL));
                    // The items are added either way, but the bar is shown only when the
                    // ShowToolbar setting is on.
                    CommandBar.Visible = ExpressSettings.ShowToolbar;
                    ActiveControl = ctrlAdInfo;
                    ctrlAdInfo.Mode = AdInfoControl.ControlMode.About;
                    ctrlAdInfo.Item = Item;
                    ctrlAdInfo.Visible = true;
                    break;
                case ViewTypes.MoreInfo:
                    SetMainMenu(mainMenuInfo);
                    CommandBar.AddItem(new TuxedoCommandBarItem(SharedStrings.Back, CMDBAR_BACK));
                    CommandBar.AddItem(new TuxedoCommandBarItem(SharedStrings.Call, CMDBAR_DIAL));
                    CommandBar.Visible = ExpressSettings.ShowToolbar;
                    ActiveControl = ctrlAdInfo;
                    ctrlAdInfo.Mode = AdInfoControl.ControlMode.Info;
                    ctrlAdInfo.Item = Item;
                    ctrlAdInfo.Visible = true;
                    break;
            }
        }

        private void CommandBar_CommandBarItemClicked(object sender, TuxedoCommandBarEventArgs e)
        {
            // A click on a bar item gives the bar the focus, even when the info control held it.
            if (ActiveControl != CommandBar)
            {
                ActiveControl = CommandBar;
            }

            switch (e.Item.ID)
            {
                case CMDBAR_DRARODOR:
                    menuItemDraroDor_Click(this, null);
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

        private void menuItemCall_Click(object sender, EventArgs e)
        {
            if (Item != null)
            {
                string adUrl = Item.adUrl;
                adUrl = adUrl.Replace("information://", "");
                Utility.Dial(adUrl);
            }
        }

        private void menuItemMoreInfo_Click(object sender, EventArgs e)
        {
            SetViewType(ViewTypes.MoreInfo);
        }

        private void menuItemBack_Click(object sender, EventArgs e)
        {
            // Goes through the Closing handler, which turns this into a return to InfoItem when
            // the form is in MoreInfo.
            Close();
        }

        private void menuItemDraroDor_Click(object sender, EventArgs e)
        {
            // ViewType is set before Close so the Closing handler does not cancel. The public
            // field is left as DraroDor to show how the form was left.
            ViewType = ViewTypes.DraroDor;
            Close();
        }

        private void menuItemSettings_Click(object sender, EventArgs e)
        {
            Helper.ShowFenbenixSettingsForm(this);
            // Toolbar visibility is read again because the settings form may have changed it;
            // Activate then brings this form back to the front.
            CommandBar.Visible = ExpressSettings.ShowToolbar;
            Activate();
        }

        private void menuItemAbout_Click(object sender, EventArgs e)
        {
            Helper.ShowFenbenixAboutForm(this);
        }

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// KeyPreview lets AdInfoForm_KeyDown see keys before the focused control does. mainMenu is
        /// the form menu at start, and the items in mainMenuInfo reuse the Back and Call handlers.
        /// </summary>
        private void InitializeComponent()
        {
            mainMenu = new MainMenu();
            menuItemBack = new MenuItem();
            menuItem2 = new MenuItem();
            menuItemCall = new MenuItem();
            menuItemMoreInfo = new MenuItem();
            menuItem4 = new MenuItem();
            menuItemDraroDor = new MenuItem();
            menuItemSettings = new MenuItem();
            menuItemAbout = new MenuItem();
            mainMenuInfo = new MainMenu();
            menuItemBack2 = new MenuItem();
            menuItemCall2 = new MenuItem();
            CommandBar = new TuxedoCommandBar();
            ctrlAdInfo = new AdInfoControl();
            SuspendLayout();
            // mainMenu 
            mainMenu.MenuItems.Add(menuItemBack);
            mainMenu.MenuItems.Add(menuItem2);
            // menuItemBack 
            menuItemBack.Click += menuItemBack_Click;
            // menuItem2 
            menuItem2.MenuItems.Add(menuItemCall);
            menuItem2.MenuItems.Add(menuItemMoreInfo);
            menuItem2.MenuItems.Add(menuItem4);
            menuItem2.MenuItems.Add(menuItemDraroDor);
            menuItem2.MenuItems.Add(menuItemSettings);
            menuItem2.MenuItems.Add(menuItemAbout);
            // menuItemCall 
            menuItemCall.Click += menuItemCall_Click;
            // menuItemMoreInfo 
            menuItemMoreInfo.Click += menuItemMoreInfo_Click;
            // menuItem4 
            menuItem4.Text = "-";
            // menuItemDraroDor 
            menuItemDraroDor.Click += menuItemDraroDor_Click;
            // menuItemSettings 
            menuItemSettings.Click += menuItemSettings_Click;
            // menuItemAbout 
            menuItemAbout.Click += menuItemAbout_Click;
            // mainMenuInfo 
            mainMenuInfo.MenuItems.Add(menuItemBack2);
            mainMenuInfo.MenuItems.Add(menuItemCall2);
            // menuItemBack2 
            menuItemBack2.Click += menuItemBack_Click;
            // menuItemCall2 
            menuItemCall2.Click += menuItemCall_Click;
            // CommandBar 
            CommandBar.Dock = DockStyle.Bottom;
            CommandBar.Location = new Point(0, 270);
            CommandBar.Name = "CommandBar";
            CommandBar.Size = new Size(240, 24);
            CommandBar.TabIndex = 4;
            // ctrlAdInfo 
            ctrlAdInfo.Dock = DockStyle.Fill;
            ctrlAdInfo.Location = new Point(0, 0);
            ctrlAdInfo.Name = "ctrlAdInfo";
            ctrlAdInfo.Size = new Size(240, 270);
            ctrlAdInfo.TabIndex = 5;
            // AdInfoForm 
            AutoScaleMode = AutoScaleMode.None;
            AutoScroll = true;
            ClientSize = new Size(240, 294);
            ControlBox = false;
            Controls.Add(ctrlAdInfo);
            Controls.Add(CommandBar);
            KeyPreview = true;
            Location = new Point(0, 0);
            Menu = mainMenu;
            MinimizeBox = false;
            Name = "AdInfoForm";
            WindowState = FormWindowState.Maximized;
            Closing += AdInfoForm_Closing;
            KeyDown += AdInfoForm_KeyDown;
            Load += AdInfoForm_Load;
            ResumeLayout(false);
        }

        #endregion
    }
}
