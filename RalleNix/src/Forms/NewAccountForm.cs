/*
 * Collects what is needed to create an account: phone, postal code, e-mail and carrier, depending
 * on the device type. Load builds the field list on a RenderedControl and picks the starting
 * field. Validation and submission both run in the Closing handler, triggered when a menu item
 * sets DialogResult. On valid input the handler saves the values to ExpressSettings and queues
 * account-creation and channel-status calls on a proxy server. It then keeps the form open behind
 * a progress control. When the request completes, the control is removed and DialogResult is set
 * to OK on success, which closes the form again and passes Closing because accountCreated is now
 * true.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RalleNix.Controls;
using RalleNix.Controls.DataEntry;
using RalleNix.Data;
using RalleNix.Server;
using RalleNix.Server.Supercall;
using RalleNix.Miscellaneous;

namespace RalleNix.Forms
{
    internal class NewAccountForm : BaseForm
    {
        private System.ComponentModel.IContainer components;
        private MainMenu mainMenu1;
        private RalleNix.Controls.TitleBar TitleBar;
        private RenderedControl rcNewAccount;
        private MenuItem menuOK;
        private MenuItem menuItemExit;
        /// <summary>
        /// Once true, Closing skips validation and resubmission, letting the second close after a
        /// successful request go through.
        /// </summary>
        public bool accountCreated = false;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Only the menu items, the title bar and the fill-docked data entry surface are created
        /// here; the data entry fields themselves are added at run time in NewAccountForm_Load.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuOK = new System.Windows.Forms.MenuItem();
            this.menuItemExit = new System.Windows.Forms.MenuItem();
            this.rcNewAccount = new RalleNix.Controls.DataEntry.RenderedControl();
            this.TitleBar = new RalleNix.Controls.TitleBar();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuOK);
            this.mainMenu1.MenuItems.Add(this.menuItemExit);
            // 
            // menuOK
            // 
            this.menuOK.Click += new System.EventHandler(this.menuOK_Click);
            // 
            // menuItemExit
            // 
            this.menuItemExit.Click += new System.EventHandler(this.menuItemExit_Click);
            // 
            // rcNewAccount
            // 
            this.rcNewAccount.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rcNewAccount.Location = new System.Drawing.Point(0, 53);
            this.rcNewAccount.Name = "rcNewAccount";
            this.rcNewAccount.Size = new System.Drawing.Size(240, 241);
            this.rcNewAccount.TabIndex = 2;
            // 
            // TitleBar
            // 
            this.TitleBar.Dock = System.Windows.Forms.DockStyle.Top;
            this.TitleBar.Location = new System.Drawing.Point(0, 30);
            this.TitleBar.Name = "TitleBar";
            this.TitleBar.Size = new System.Drawing.Size(240, 23);
            this.TitleBar.TabIndex = 1;
            // 
            // NewAccountForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.Controls.Add(this.rcNewAccount);
            this.Controls.Add(this.TitleBar);
            this.KeyPreview = true;
            this.Location = new System.Drawing.Point(0, 0);
            this.Menu = this.mainMenu1;
            this.Name = "NewAccountForm";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.NewAccountForm_KeyDown);
            this.Load += new System.EventHandler(this.NewAccountForm_Load);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.NewAccountForm_Closing);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Chains to the parameterless constructor so the designer setup and localization run
        /// before the mode flag is stored.
        /// </summary>
        public NewAccountForm(bool gsmMode) : this()
        {
            bGSMMode = gsmMode;
        }

        /// <summary>
        /// When true, the phone field is editable and Closing requires exactly 10 digits, then
        /// saves the phone; Load also switches it on for a provisioned device with no stored phone.
        /// </summary>
        protected bool bGSMMode = false;
        protected bool bNotifyOfServiceRequired = false;

		#region Fields and Controls
		#region Required Fields
		protected RenderedField phoneField;
        /// <summary>
        /// Pre-filled with the saved ZIP so a returning user sees the earlier value.
        /// </summary>
        protected RenderedField codeField = new RenderedField("postalCode", ExpressSettings.ZIP, -1, SharedStrings.ZIPPostalCode + ":");
        protected RenderedField emailField = new RenderedField("email", "", -1, SharedStrings.EMail + ":");
        /// <summary>
        /// Shown only for non-Wi-Fi accounts with no known carrier; otherwise it holds the stored
        /// carrier description, or stays empty on Wi-Fi, where the carrier check is skipped.
        /// </summary>
        protected RenderedComboBox carrierField = new RenderedComboBox("carrier", string.Empty, -1, SharedStrings.SelectCarrier + ":");
        #endregion //Required Fields
        #region Additional Links and (opt) Controls
        protected RenderedLinkLabel termsLink;
        /// <summary>
        /// Toggling this checkbox switches codeField between 5 numeric characters and 10 free
        /// characters in rcNewAccount_CustomFormButtonClicked.
        /// </summary>
        protected RenderedCheckBox alphaNumericZip = new RenderedCheckBox("alphazip", SharedStrings.AlphaNumericPostalCodes + ":", RenderedButton.ButtonAlignment.Left, 0);
        #endregion //Additional Links and (opt) Controls
        #endregion //Fields and Controls

        public NewAccountForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            LocalizeForm();
            //Hook up events not part of Designer support:
            this.Activated += new System.EventHandler(NewAccountForm_Activated);
            this.Deactivate += new System.EventHandler(NewAccountForm_Deactivate);
            // Sizes the title bar to the tall font plus two scaled pixels rather than keeping the
            // designer's fixed 23.
            TitleBar.Height = Constants.FontTallHeight + Configuration.ScaleY(2);
        }

        /// <summary>
        /// Localized any non-data entry objects.
        /// </summary>
        private void LocalizeForm()
        {
            TitleBar.Title = SharedStrings.WelcomeToExpress;
            menuOK.Text = SharedStrings.IAgree;
            menuItemExit.Text = SharedStrings.Exit;
        }

        private void NewAccountForm_Load(object sender, EventArgs e)
        {
            // The index chosen below sets which entry is selected first; 1 skips past the phone
            // number to the postal code.
            int selectedNdx = -1;
            //Force re-rendering:
            rcNewAccount.CacheEnabled = false;

            rcNewAccount.AddHalfLine();

            //For Wi-Fi only accounts, we won't have a phone, so we don't let them enter it:
            if (ExpressSettings.IsWiFiAccount)
            {
                //Email is required
                rcNewAccount.AddField(emailField);
                selectedNdx = 0;
            }
            else
            {
                // The phone field is built here instead of as a field initializer because its
                // label and read-only state depend on the mode and the stored phone.
                if (bGSMMode)
                {
                    //Unprovisioned WWAN Device (unmanaged mode enabled)
                    phoneField = new RenderedField("phone", string.Empty, -1, SharedStrings.SprintPhoneNumber + ":");
                    if (ExpressSettings.Phone.Equals(string.Empty))
                    {
                        //Start on the phone number field so they can set it
                        selectedNdx = 0;
                    }
                    else
                    {
                        //Start on Postal code - skip past phone number:
                        selectedNdx = 1;
                    }
                    phoneField.ReadOnly = false;
                }
                else
                {
                    //Provisioned WWAN Device
                    phoneField = new RenderedField("phone", string.Empty, -1, SharedStrings.PhoneNumber + ":");
                    if (ExpressSettings.Phone.Equals(string.Empty))
                    {
                        //Start on the phone number field so they can set it
                        phoneField.ReadOnly = false;
                        selectedNdx = 0;
                        // Forces GSM-style handling so Closing checks the newly typed number and
                        // writes it to ExpressSettings.Phone; without this the entry would be
                        // discarded.
                        bGSMMode = true;
                    }
                    else
                    {
                        //Start on Postal code - skip past phone number:
                        phoneField.ReadOnly = true;
                        selectedNdx = 1;
                    }
                }
                phoneField.StrFieldValue = ExpressSettings.Phone;
                rcNewAccount.AddField(phoneField);
                phoneField.LimitText = 10;
                phoneField.Numeric = true;
            }

			// Load always starts in 5-digit numeric mode; the alphanumeric checkbox handler widens
			// it later.
			codeField.LimitText = 5;
			codeField.Numeric = true;

            rcNewAccount.AddHalfLine();
            rcNewAccount.AddField(codeField);

            //Carrier should only show if prior provisioned check failed:
            if (ExpressSettings.CarrierID.Equals(string.Empty))
            {
                //Carrier is not required for Wi-Fi devices:
                if (!ExpressSettings.IsWiFiAccount)
                {
                    rcNewAccount.AddField(carrierField);
                    // The handler fills the carrier combo box when that item is activated, so it
                    // is only hooked when the carrier field is actually shown.
                    rcNewAccount.CustomFormActivateItem += new CustomFormActivateItem(ctrlGeneral_CustomFormActivateItem);
                }
            }
            else
            {
                // Filling in the known carrier lets the carrier-required check in Closing pass
                // without showing the field.
                carrierField.StrFieldValue = ExpressSettings.CarrierDesc;
            }

            rcNewAccount.AddButton(alphaNumericZip);

            // Centers the terms link both horizontally and vertically within its line.
            StringFormat justifyCenterLinks = new StringFormat();
            justifyCenterLinks.Alignment = StringAlignment.Center;
            justifyCenterLinks.LineAlignment = StringAlignment.Center;
            termsLink = new RenderedLinkLabel(SharedStrings.TermsAndConditions, justifyCenterLinks, false, System.Drawing.Color.Blue);
            rcNewAccount.AddBlankLine();
            rcNewAccount.AddLinkLabel(termsLink);

            // One handler serves both the terms link and the alphanumeric postal code checkbox.
            rcNewAccount.CustomFormButtonClicked += new CustomFormButtonClicked(rcNewAccount_CustomFormButtonClicked);

            // Runs after every item is added so the chosen index refers to the finished list.
            rcNewAccount.SelectedNdx = selectedNdx;
            ActiveControl = rcNewAccount;
            // Invokes Action on the selected item, the same call the Return key makes in
            // NewAccountForm_KeyDown.
            ActiveControl.Action();
        }

        #region Activate/Deactivate/KeyDown Events
        private void NewAccountForm_Activated(object sender, EventArgs e)
        {
            Configuration.IsAppActive = true;
        }

        private void NewAccountForm_Deactivate(object sender, EventArgs e)
        {
            // Ends any in-progress edit when the form loses focus.
            Configuration.IsAppActive = false;
            RalleNix.Controls.DataEntry.RenderedControl currentControl;
            if ((currentControl = ActiveControl as RalleNix.Controls.DataEntry.RenderedControl) != null)
                currentControl.EndEditMode();
        }
        #endregion //Activate/Deactivate Events

        #region Control Events
        /// <summary>
        /// Handles the terms link and the Zip code alpha numeric checkbox.
        /// </summary>
        private void rcNewAccount_CustomFormButtonClicked(object sender, CustomFormEventArgs e)
        {
            if (e.Item == termsLink)
            {
                Utility.ShowEULA();
            }
            else if (e.Item == alphaNumericZip)
            {
                // A checked box (1) allows up to 10 non-numeric characters; any other value
                // restores the 5-digit numeric limit.
                if (alphaNumericZip.IntFieldValue == 1)
                {
                    codeField.LimitText = 10;
                    codeField.Numeric = false;
                }
                else
                {
                    codeField.LimitText = 5;
                    codeField.Numeric = true;
                }
                // Repaints so the new limits take effect on screen.
                rcNewAccount.Invalidate();
            }
        }

        private void ctrlGeneral_CustomFormActivateItem(object sender, CustomFormEventArgs e)
        {
            ExpressComboBox cb = null;
            // Only the "carrier" item gets special handling; other activated items fall through
            // the switch unchanged.
            switch (e.Item.Name)
            {
                case "carrier":
                    // The editor is checked by type because e.EditableControl may not be an
                    // ExpressComboBox.
                    cb = e.EditableControl as ExpressComboBox;
                    if (cb != null)
                    {
                        //Use a standard list of carriers:
                        cb.Items.Add(SharedStrings.Alltel);
                        cb.Items.Add(SharedStrings.ATTCingular);
                        cb.Items.Add(SharedStrings.ATTWireless);
                        cb.Items.Add(SharedStrings.BellMobility);
                        cb.Items.Add(SharedStrings.Earthlink);
                        cb.Items.Add(SharedStrings.Nextel);
                        cb.Items.Add(SharedStrings.RogersWireless);
                        cb.Items.Add(SharedStrings.Sprint);
                        cb.Items.Add(SharedStrings.Syrafen);
                        cb.Items.Add(SharedStrings.TMobile);
                        cb.Items.Add(SharedStrings.USCellular);
                        cb.Items.Add(SharedStrings.Verizon);
                        cb.Items.Add(SharedStrings.VirginMobile);
                        cb.Items.Add(SharedStrings.Other);
                    }
                    break;
            }
        }

        private void NewAccountForm_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview is set in InitializeComponent, so the form sees keys first: arrows move
            // the selection, Return acts on the selected item, and every other key is passed to
            // the active control.
            if (e.KeyCode == System.Windows.Forms.Keys.Up) { ActiveControl.MoveUp(); }
            else if (e.KeyCode == System.Windows.Forms.Keys.Down) { ActiveControl.MoveDown(); }
            else if (e.KeyCode == System.Windows.Forms.Keys.Left) { ActiveControl.MoveLeft(false); }
            else if (e.KeyCode == System.Windows.Forms.Keys.Right) { ActiveControl.MoveRight(false); }
            else if (e.KeyCode == System.Windows.Forms.Keys.Return) { ActiveControl.Action(); }
            else ActiveControl.HandleKey(e);
        }
        #endregion //Control Events

        #region Close Events
        public override void CloseEx()
        {
            // Setting Cancel first makes NewAccountForm_Closing skip validation and submission.
            DialogResult = DialogResult.Cancel;
            base.CloseEx();
        }

        private void NewAccountForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // A request is still in flight, so closing is blocked until
            // ProxyControl_ProxyRequestCompleted clears ProxyControl.
            if (ProxyControl != null)
            {
                e.Cancel = true;
                return;
            }
            
            // Validation runs only on an OK-style close before the account exists; Exit and
            // CloseEx set Cancel and close at once.
            if (DialogResult != DialogResult.Cancel && !accountCreated)
            {
                // Ends any in-progress edit before the field values are read below.
                rcNewAccount.EndEditMode();
		        
                //If additional fields are required for other carriers, preface them here:
                if (ExpressSettings.IsWiFiAccount && emailField.StrFieldValue.Length == 0)
                {
                    MessageBox.Show(SharedStrings.EMailRequiredMsg, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                    e.Cancel = true;
                }
		        else if (codeField.StrFieldValue.Length == 0)
                {
                    MessageBox.Show(SharedStrings.PostalCodeRequredMsg, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                    e.Cancel = true;
                }
		        else if (!ExpressSettings.IsWiFiAccount && carrierField.StrFieldValue.Length == 0)
                {
                    MessageBox.Show(SharedStrings.CarrierRequiredMsg, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                    e.Cancel = true;
		        }
                else
                {
                    if (bGSMMode)
                    {
                        //See if we have a phone number
                        if (phoneField.StrFieldValue.Length != 10)
                        {
                            MessageBox.Show(SharedStrings.PhoneNumberMsg, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                            e.Cancel = true;
                            return;
                        }
                        ExpressSettings.Phone = phoneField.StrFieldValue;
                    }

                    ExpressSettings.ZIP = codeField.StrFieldValue;
                    ExpressSettings.EMail = emailField.StrFieldValue;
                    // Stores the checkbox as a boolean: 1 means alphanumeric postal codes are
                    // allowed.
                    ExpressSettings.AllowAlphaNumericPostalCodes = alphaNumericZip.IntFieldValue == 1;
                    // Runs before the "sprint" comparison below so CarrierID reflects the carrier
                    // just chosen.
                    ExpressSettings.ConvertCarrierToID(carrierField.StrFieldValue);
                    //Setup proxy, send the account creation, make current form de-activated.

                    if (ExpressSettings.CarrierID == "sprint")
                    {
                        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                        AccountConversion converter = new AccountConversion();
                        // Runs synchronously on the UI thread, before the proxy requests are
                        // built.
                        converter.Process(false);
                    }

                    SupercallProxyServer proxyServer = new SupercallProxyServer(true);
                    // Account creation is queued first, then the channel status call.
                    proxyServer.Items.Add(new SupercallAccountCreation());

                    proxyServer.Items.Add(new SupercallChannelStatus());

                    // Two items were just added, so this branch is always taken here.
                    if (proxyServer.Items.Count > 0)
                    {
                        ProxyControl = new ProxyServerProgressControl(null, (ProxyServerBase)proxyServer, false);
                        if (ProxyControl != null)
                        {
                            // Completion is routed to ProxyControl_ProxyRequestCompleted, which
                            // decides whether the form finally closes.
                            ProxyControl.ProxyRequestCompleted += new ProxyRequestCompleted(ProxyControl_ProxyRequestCompleted);
                            this.ProxyControl.Dock = System.Windows.Forms.DockStyle.Bottom;
                            this.Controls.Add(this.ProxyControl);
                        }
                    }

                    // The form stays open while the request runs; the completion handler closes it
                    // by setting DialogResult.
                    e.Cancel = true;
                }		        
            }
        }

        private void ProxyControl_ProxyRequestCompleted(object sender)
        {
            // The server is captured before the control is disposed, because its result is read
            // afterwards.
            ProxyServerBase proxyServer = ProxyControl.ProxyServer;

            //Dispose of the control
            this.Controls.Remove(this.ProxyControl);
            ProxyControl.Dispose();
            // Clearing this lets the next Closing event proceed instead of being cancelled.
            ProxyControl = null;

            //Process the active response object:
            if (proxyServer.Success && proxyServer.ProcessResponse())
            {
                accountCreated = true;
                // Setting DialogResult closes the form again; Closing now lets it through because
                // accountCreated is true. ProcessResponse runs only when Success is true.
                DialogResult = DialogResult.OK;
            }
            else
            {
                //User has to try this again.
                accountCreated = false;
            }
        }
        #endregion //Close Events

        #region Menu Events
        private void menuItemExit_Click(object sender, System.EventArgs e)
        {
            // Closes without validating, because Closing skips its checks when DialogResult is
            // Cancel.
            DialogResult = DialogResult.Cancel;
        }

        private void menuOK_Click(object sender, System.EventArgs e)
        {
            //Validation happens on the Closing event.
            DialogResult = DialogResult.OK;
        }
        #endregion //Menu Events
    }
}
