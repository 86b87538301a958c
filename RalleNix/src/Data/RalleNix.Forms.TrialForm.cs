/*
 * Shows one trial or subscription state for a channel and records the user's choice in Action,
 * which the caller reads after the form closes. The caller sets Alias and EntryType before showing
 * the form, and Load passes EntryType to SetViewType. StartTrial runs a proxy request that
 * activates the trial and closes the form when it completes. The other views fill the command bar
 * and message window. Command bar clicks, the two menu items and the Closing handler set _Action.
 * Info is a sub-view that goes back to EntryType on Back or on close.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Microsoft.Win32;

using RalleNix.Controls;
using RalleNix.Controls.DataEntry;
using RalleNix.Forms;
using RalleNix.Interfaces;
using RalleNix.Server;
using RalleNix.Server.Supercall;

namespace RalleNix.Data
{
	class TrialForm : BaseForm
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MainMenu mainMenu1;
        private string _ChannelAlias = string.Empty;
        private string _ChannelDesc = string.Empty;

        /// <summary>
        /// These IDs are both the command bar item IDs and the values stored in Action. Zero means
        /// no choice has been made yet.
        /// </summary>
        public const int CMDBAR_BACK = 1;
        public const int CMDBAR_RENEW = 2;
        public const int CMDBAR_PURCHASE = 3;
        public const int CMDBAR_OPTIONS = 4;
        public const int CMDBAR_CONTINUE = 5;
        public const int CMDBAR_INFO = 6;
        
        public enum ViewTypes { None, StartTrial, TrialExpired, TrialWarning, PurchaseExpired, Info};
        /// <summary>
        /// Must be set before Load. The Info view also reads it to pick its message and to know
        /// which view to return to.
        /// </summary>
        public ViewTypes EntryType;
        public string Alias
        {
            // An unrecognised alias leaves _ChannelDesc as it was, which is empty at first. For
            // example, "MAPS" maps to SharedStrings.MapsAndDirections.
            set
            {
                _ChannelAlias = value;
                switch (_ChannelAlias)
                { 
                    case "TVGUIDE":
                        _ChannelDesc = SharedStrings.TVGuide;
                        break;
                    case "MOVIES":
                        _ChannelDesc = SharedStrings.Movies;
                        break;
                    case "411":
                        _ChannelDesc = SharedStrings.Directories411;
                        break;
                    case "NOAD":
                        _ChannelDesc = SharedStrings.Dictionary;
                        break;
                    case "MAPS":
                        _ChannelDesc = SharedStrings.MapsAndDirections;
                        break;
                    case "MONEY":
                        _ChannelDesc = SharedStrings.PortfolioManager;
                        break;
                    case "FLIGHT":
                        _ChannelDesc = SharedStrings.FlightStatus;
                        break;
                    default:
                        break;
                }
            }
        }

        private int _Action;
        /// <summary>
        /// Stays 0 until a command, menu item, proxy completion or the Closing handler assigns one
        /// of the CMDBAR_ values.
        /// </summary>
        public int Action
        {
            get { return _Action; }
        }

        /// <summary>
        /// The view currently shown. It differs from EntryType only while Info is displayed.
        /// </summary>
        private ViewTypes ViewType = ViewTypes.None;
		private System.Windows.Forms.Label label1;
        private RenderedControl rcTrialForm;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem2;
        private MessageWindowControl mwControl;
        private TuxedoCommandBar CommandBar;

        /// <summary>
        /// InitializeComponent must run first, because LocalizeForm and the event subscription use
        /// the controls it creates.
        /// </summary>
        public TrialForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            LocalizeForm();
            CommandBar.CommandBarItemClicked += new CommandBarItemClicked(CommandBar_CommandBarItemClicked);
            InitializeTitleBarCommandBar(CommandBar);
		}

        private void LocalizeForm()
        {
            menuItem1.Text = SharedStrings.Purchase;
            menuItem2.Text = SharedStrings.Continue;

            label1.Text = SharedStrings.StartingTrial;
        }

        private void TrialForm_Load(object sender, System.EventArgs e)
        {
            // Focus goes to the command bar so that TrialForm_KeyDown acts on it first.
            ActiveControl = CommandBar;
            SetViewType(EntryType);
        }

        /// <summary>
        /// Hides the controls and clears the command bar before building the view. It runs again
        /// when returning from Info, so without Clear the items would pile up.
        /// </summary>
        private void SetViewType(ViewTypes vt)
		{
            mwControl.Visible = false;
            label1.Visible = false;

            CommandBar.Clear();
            CommandBar.Visible = false;

			ViewType = vt;
            switch (ViewType)
            {
                case ViewTypes.StartTrial:
                    label1.Visible = true;
                    // Removing the menu during activation leaves no soft-key choice while the
                    // request runs.
                    Menu = null;

                    // Three requests are queued in this order: trial activation for the alias,
                    // channel status, then default preferences for the same alias.
                    SupercallProxyServer ps = new SupercallProxyServer(true);
                    if (ps != null)
                    {
                        string alias = _ChannelAlias;
                        ps.Items.Add(new SupercallTrialActivation(_ChannelAlias));
                        ps.Items.Add(new SupercallChannelStatus());
                        ps.Items.Add(new SupercallDefaultPreferences(alias, false));
                        // The progress control is docked at the bottom. Its completion event is
                        // the only path that closes the StartTrial view.
                        ProxyControl = new ProxyServerProgressControl(null, ps);
                        if (ProxyControl != null)
                        {
                            ProxyControl.ProxyRequestCompleted += ProxyControl_ProxyRequestCompleted;
                            ProxyControl.Dock = DockStyle.Bottom;
                            Controls.Add(ProxyControl);
                        }
                    }
                    break;
                case ViewTypes.TrialWarning:
                    CommandBar.AddItem(new TuxedoCommandBarItem(SharedStrings.Back, CMDBAR_BACK));
                    CommandBar.AddItem(new TuxedoCommandBarItem(SharedStrings.Purchase, CMDBAR_PURCHASE));
                    CommandBar.AddItem(new TuxedoCommandBarItem(SharedStrings.Options, CMDBAR_OPTIONS));
                    CommandBar.AddItem(new TuxedoCommandBarItem(SharedStrings.Continue, CMDBAR_CONTINUE));
                    CommandBar.Visible = true;

                    // The first string joins the short app name and the channel description, for
                    // example app name + " " + Maps description. MessageID selects which message
                    // the window shows.
                    mwControl.Strings.Add(SharedStrings.AppNameShort + " " + _ChannelDesc);
                    mwControl.Strings.Add(SharedStrings.AppNameShort);
                    mwControl.MessageID = 5;
                    mwControl.Visible = true;

                    menuItem1.Text = SharedStrings.Purchase;
                    menuItem2.Text = SharedStrings.Continue;
                    break;
                case ViewTypes.TrialExpired:
                    CommandBar.AddItem(new TuxedoCommandBarItem(SharedStrings.Back, CMDBAR_BACK));
                    CommandBar.AddItem(new TuxedoCommandBarItem(SharedStrings.Purchase, CMDBAR_PURCHASE));
                    CommandBar.AddItem(new TuxedoCommandBarItem(SharedStrings.Options, CMDBAR_OPTIONS));
                    menuItem1.Text = SharedStrings.Purchase;
                    menuItem2.Text = SharedStrings.Back;
                    CommandBar.Visible = true;

                    mwControl.Strings.Add(SharedStrings.AppNameShort + " " + _ChannelDesc);
                    mwControl.Strings.Add(SharedStrings.AppNameShort);
                    mwControl.MessageID = 6;
                    mwControl.Visible = true;
                    break;
                case ViewTypes.PurchaseExpired:
                    CommandBar.AddItem(new TuxedoCommandBarItem(SharedStrings.Back, CMDBAR_BACK));
                    CommandBar.AddItem(new TuxedoCommandBarItem(SharedStrings.Renew, CMDBAR_RENEW));
                    CommandBar.AddItem(new TuxedoCommandBarItem(SharedStrings.Options, CMDBAR_OPTIONS));
                    CommandBar.Visible = true;

                    mwControl.Strings.Add(SharedStrings.AppName);
                    mwControl.Strings.Add(SharedStrings.AppNameShort);
                    // The purchase-expired message uses the full app name rather than a channel
                    // description, and offers Renew instead of Purchase.
                    mwControl.MessageID = 7;
                    mwControl.Visible = true;

                    menuItem1.Text = SharedStrings.Renew;
                    menuItem2.Text = SharedStrings.Back;
                    break;
                case ViewTypes.Info:
                    // Info reuses the message window. Its message depends on EntryType, and any
                    // other entry type leaves MessageID unchanged.
                    CommandBar.AddItem(new TuxedoCommandBarItem(SharedStrings.Purchase, CMDBAR_PURCHASE));
                    CommandBar.AddItem(new TuxedoCommandBarItem(SharedStrings.Back, CMDBAR_BACK));
                    CommandBar.Visible = true;

                    if (EntryType == ViewTypes.TrialWarning)
                    {
                        mwControl.MessageID = 11;
                    }
                    else if (EntryType == ViewTypes.TrialExpired)
                    {
                        mwControl.MessageID = 12;
                    }                     
                    menuItem2.Text = SharedStrings.Back;
                    mwControl.Visible = true;
                    break;
                default: break;
            }
		}

        /// <summary>
        /// Runs only when no choice was recorded, for example after a close started elsewhere. Info
        /// cancels the close and rebuilds the entry view. The warning and expired views get a
        /// default action. StartTrial and None keep _Action at 0.
        /// </summary>
        private void TrialForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (_Action == 0)
            {
                switch (ViewType)
                {
                    case ViewTypes.Info:
                        e.Cancel = true;
                        SetViewType(EntryType);
                        break;
                    case ViewTypes.TrialWarning:
                        _Action = CMDBAR_CONTINUE;
                        break;
                    case ViewTypes.TrialExpired:
                        _Action = CMDBAR_BACK;
                        break;
                    case ViewTypes.PurchaseExpired:
                        _Action = CMDBAR_BACK;
                        break;
                }
            }
        }

        /// <summary>
        /// The arrow keys first try to move inside the active control. When that control cannot
        /// move any further, Up and Left move focus to the message window, but only if it is
        /// visible. Down and Right move focus back to the command bar.
        /// </summary>
        private void TrialForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == System.Windows.Forms.Keys.Up)
			{
				if (!ActiveControl.MoveUp())
				{
					if (ActiveControl == CommandBar && mwControl.Visible)
					{
						ActiveControl = mwControl;
						return;
					}
				}
			}
			else if (e.KeyCode == System.Windows.Forms.Keys.Down)
			{
				if (!ActiveControl.MoveDown())
				{
					if (ActiveControl == mwControl)
					{
						ActiveControl = CommandBar;
						return;
					}
				}
			}
			else if (e.KeyCode == System.Windows.Forms.Keys.Left)
			{
				if (!ActiveControl.MoveLeft(false))
				{
					if (ActiveControl == CommandBar && mwControl.Visible)
					{
						ActiveControl = mwControl;
						return;
					}
				}
			}
			else if (e.KeyCode == System.Windows.Forms.Keys.Right)
			{
				if (!ActiveControl.MoveRight(false))
				{
					if (ActiveControl == mwControl)
					{
						ActiveControl = CommandBar;
						return;
					}
				}
			}
			else if (e.KeyCode == System.Windows.Forms.Keys.Return)
			{
				// Return activates the focused control. Any key not handled above is passed to
				// that control.
				ActiveControl.Action();
			}
			else ActiveControl.HandleKey(e);
        }

        /// <summary>
        /// An Info click swaps views without closing. Back while in Info returns to the entry view.
        /// Any other click stores the item ID as the result and closes the form.
        /// </summary>
        private void CommandBar_CommandBarItemClicked(object sender, TuxedoCommandBarEventArgs e)
        {
            if ((e.Item.ID == CMDBAR_INFO))
            {
                SetViewType(ViewTypes.Info);
                return;
            }
            if ((ViewType == ViewTypes.Info) && (e.Item.ID == CMDBAR_BACK))
            {
                SetViewType(EntryType);
                return;
            }

            _Action = e.Item.ID;
            this.Close();
        }

        /// <summary>
        /// Reads the proxy server from ProxyControl before that control is disposed and cleared.
        /// </summary>
        private void ProxyControl_ProxyRequestCompleted(object sender)
        {
            SupercallProxyServer ps = (SupercallProxyServer)ProxyControl.ProxyServer;

            this.Controls.Remove(ProxyControl);
            ProxyControl.Dispose();
            ProxyControl = null;

            // The response is processed only when data arrived. The cache save then keeps the
            // stored channel activation status in step with it.
            if (ps.dataStream != null)
            {
                ps.ProcessResponse();
                //Make sure we update the file containing the channel activation status
                ChannelManagement.SaveToCache();
            }

            // The form closes with Continue whether or not a response was received.
            _Action = CMDBAR_CONTINUE;
            this.Close();
        }

        /// <summary>
        /// In Info or StartTrial no case matches, so _Action stays 0. The Closing handler then
        /// decides the outcome; in Info that means cancelling the close and returning to the entry
        /// view.
        /// </summary>
        private void menuItem1_Click(object sender, System.EventArgs e)
        {
            switch (ViewType)
            {
                case ViewTypes.TrialExpired:
                case ViewTypes.TrialWarning:
                    _Action = CMDBAR_PURCHASE;
                    break;
                case ViewTypes.PurchaseExpired:
                    _Action = CMDBAR_RENEW;
                    break;
            }
            this.Close();
        }

        /// <summary>
        /// In Info, where this item reads Back, no case matches and _Action stays 0. The Closing
        /// handler then cancels the close and restores the entry view.
        /// </summary>
        private void menuItem2_Click(object sender, System.EventArgs e)
        {
            switch (ViewType)
            {
                case ViewTypes.TrialWarning:
                    _Action = CMDBAR_CONTINUE;
                    break;
                case ViewTypes.TrialExpired:
                case ViewTypes.PurchaseExpired:
                    _Action = CMDBAR_BACK;
                    break;
            }
            this.Close();
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only on an explicit dispose, not during
			// finalization.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.label1 = new System.Windows.Forms.Label();
            this.rcTrialForm = new RalleNix.Controls.DataEntry.RenderedControl();
            this.mwControl = new RalleNix.Controls.MessageWindowControl();
            this.CommandBar = new RalleNix.Controls.TuxedoCommandBar();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            this.mainMenu1.MenuItems.Add(this.menuItem2);
            // 
            // menuItem1
            // 
            this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Regular);
            this.label1.Location = new System.Drawing.Point(0, 81);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(240, 61);
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.label1.Visible = false;
            // 
            // rcTrialForm
            // 
            this.rcTrialForm.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rcTrialForm.Location = new System.Drawing.Point(0, 30);
            this.rcTrialForm.Name = "rcTrialForm";
            this.rcTrialForm.Size = new System.Drawing.Size(240, 244);
            this.rcTrialForm.TabIndex = 4;
            this.rcTrialForm.Visible = false;
            // 
            // mwControl
            // 
            this.mwControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mwControl.Location = new System.Drawing.Point(0, 30);
            this.mwControl.Name = "mwControl";
            this.mwControl.Size = new System.Drawing.Size(240, 244);
            this.mwControl.TabIndex = 6;
            this.mwControl.Visible = false;
            // 
            // CommandBar
            // 
            this.CommandBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.CommandBar.Location = new System.Drawing.Point(0, 274);
            this.CommandBar.Name = "CommandBar";
            this.CommandBar.Size = new System.Drawing.Size(240, 20);
            this.CommandBar.TabIndex = 8;
            this.CommandBar.Visible = false;
            // 
            // TrialForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.Controls.Add(this.mwControl);
            this.Controls.Add(this.rcTrialForm);
            this.Controls.Add(this.CommandBar);
            this.Controls.Add(this.label1);
            this.KeyPreview = true;
            this.Location = new System.Drawing.Point(0, 0);
            this.Menu = this.mainMenu1;
            this.Name = "TrialForm";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TrialForm_KeyDown);
            this.Load += new System.EventHandler(this.TrialForm_Load);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.TrialForm_Closing);
            this.ResumeLayout(false);

		}
		#endregion
	}
}
