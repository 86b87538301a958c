/*
 * Runs a multi-step purchase wizard inside one form. The caller assigns an item through CatItem,
 * PremItem or Alias, which records price and requirements and may pick a starting view;
 * PurchaseForm_Load then builds the entry fields and shows that view. SetViewType hides every
 * child control, shows the one for the chosen ViewTypes value, and sets its menu and command bar
 * items. Menu items move forward by setting DialogResult to OK; PurchaseForm_Closing cancels that
 * close and advances to the next view, letting an OK close go through only from TxFailed,
 * TxSucceeded or DownloadApp, while a Cancel result closes from any view. Server calls run
 * synchronously through SupercallProxyServer, and downloads run through a
 * ProxyServerProgressControl whose completion handlers start the installer.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Text;
using RalleNix.Data;
using RalleNix.Controls;
using RalleNix.Controls.DataEntry;
using RalleNix.Server.Supercall;
using RalleNix.Miscellaneous;
using RalleNix.Server;
using RalleNix.util.logging;

namespace RalleNix.Forms
{
	/// <summary>
	/// ViewType is the state every step reads and writes; ViewTypeReturn and
	/// ViewTypeMissingInfoReturn remember where a side trip (info change, promo entry,
	/// missing-field notice) should come back to.
	/// </summary>
	internal class SyrafenPurchaseForm : BaseForm
	{
		#region CommandBar Constants
		/// <summary>
		/// IDs given to TuxedoCommandBarItem entries and matched in
		/// CommandBar_CommandBarItemClicked; they only need to be distinct, so the jump to 7
		/// changes nothing.
		/// </summary>
		private const int CMDBAR_CANCEL		= 0;
		private const int CMDBAR_TRYAGAIN	= 1;
		private const int CMDBAR_CONTINUE	= 2;
		private const int CMDBAR_CHANGEINFO	= 3;
		private const int CMDBAR_PROMO		= 7;
		#endregion

		#region Public Enumerations
		/// <summary>
		/// Decides how a successful purchase ends: Channels shows OK and saves the channel cache on
		/// close, while Extras offers a Download menu that enters DownloadApp.
		/// </summary>
		public enum PurchaseMode
		{
			Channels = 0,
			Extras = 1
		};

		/// <summary>
		/// One value per wizard step; NONE marks an empty ViewTypeReturn, which makes the verify
		/// steps fall back to Review.
		/// </summary>
		public enum ViewTypes
		{
			NONE				= 0,
			InfoCorrect			= 1,
			MissingInfo			= 2,
			EmailEntry			= 3,
			EmailVerify			= 4,
			PromoCodeEntry		= 5,
			ShippingEntry		= 6,
			ShippingVerify		= 7,
			Review				= 8,
			Confirm				= 9,
			ProcessingTx		= 10,

			TxFailed			= 11,
			TxSucceeded			= 12,

			DownloadApp			= 13
		};
		#endregion

		#region Public Fields
		/// <summary>
		/// Starts at Review; the item setters may change it before Load, which shows whatever value
		/// it holds at that point.
		/// </summary>
		public ViewTypes ViewType = ViewTypes.Review;
		/// <summary>
		/// View to reopen after the MissingInfo notice; set by the validation in
		/// PurchaseForm_Closing and also read by menuItem_No_Click.
		/// </summary>
		public ViewTypes ViewTypeMissingInfoReturn;
		/// <summary>
		/// View that ShippingVerify, EmailVerify and PromoCodeEntry go back to; set to the current
		/// view before the ChangeInfo and PromoCode side trips and reset to NONE once consumed.
		/// </summary>
		public ViewTypes ViewTypeReturn;
		/// <summary>
		/// Set by the caller; read only in the TxSucceeded view and its closing case.
		/// </summary>
		public PurchaseMode FormPurchaseMode;
		#endregion

		#region Protected Fields
		protected static Logger logger = LogManager.getLogManager().getLogger("SyrafenPurchaseForm");

		/// <summary>
		/// Sent with both the validation and the purchase calls.
		/// </summary>
		protected string ProductID = string.Empty;
		/// <summary>
		/// Total and OrderNum come from a successful SupercallPurchase and are shown in
		/// TxSucceeded.
		/// </summary>
		protected string Total = string.Empty;
		protected string OrderNum = string.Empty;
		/// <summary>
		/// Copied after every purchase attempt and shown in TxFailed.
		/// </summary>
		protected string ErrorMsg = string.Empty;
		/// <summary>
		/// Download link returned by a successful purchase; in DownloadApp a value ending in .cab
		/// is saved to the fixed installer path, and anything else is saved to My Documents.
		/// </summary>
		public string DownloadURL = string.Empty;
		/// <summary>
		/// Kept so ActivateInstall can bring the installer's window back up.
		/// </summary>
		protected Process InstallProcess;

		/// <summary>
		/// Products indicating that the user's registration must possess email address.
		/// </summary>
		protected bool ProductRequiresEmail;

		/// <summary>
		/// Products indicating that the user's registration must possess shipping info.
		/// </summary>
		protected bool ProductRequiresShipping;

		/// <summary>
		/// Allows carrier to bill user via phone for content.
		/// </summary>
		protected bool CanPayWithPhoneBill;
		/// <summary>
		/// The payment choice actually sent to the server; the item setters set it to true whenever
		/// carrier billing is allowed.
		/// </summary>
		protected bool PayWithPhoneBill;
		/// <summary>
		/// Chooses the free-download branch in DownloadApp.
		/// </summary>
		protected bool ProductIsFree;

		/// <summary>
		/// Only CatItem sets it, and DownloadApp needs it non-null to build a free download
		/// request.
		/// </summary>
		protected CatalogItem CatalogItem;	// for usage on free items
		#endregion

		#region Private Fields
		/// <summary>
		/// Entry fields for the shipping step. The verify fields below are read-only copies with
		/// the same names, filled from these in SetViewType.
		/// </summary>
		private RenderedField rfShipFirstName = new RenderedField( "shipFirst",	string.Empty,	0,	SharedStrings.FirstName			+ ":" );
		private RenderedField rfShipLastName  = new RenderedField( "shipLast",	string.Empty,	0,	SharedStrings.LastName			+ ":" );		
		private RenderedField rfShipAddress1  = new RenderedField( "shipAddress1", string.Empty,0,	SharedStrings.Address			+ " 1:" );
		private RenderedField rfShipAddress2  = new RenderedField( "shipAddress2", string.Empty,0,	SharedStrings.Address			+ " 2:" );
		private RenderedField rfShipCity	  = new RenderedField( "shipCity",	string.Empty,		0,	SharedStrings.City				+ ":" );
		/// <summary>
		/// Holds the chosen index into Utility.States; -1 means nothing chosen, and validation
		/// reports it as missing.
		/// </summary>
		private RenderedComboBox rfShipState  = new RenderedComboBox(
												"shipState", SharedStrings.State, -1,						SharedStrings.State				+ ":");
		private RenderedField rfShipZip		  = new RenderedField( "shipZip",	string.Empty,	0,	SharedStrings.ZIPPostalCode		+ ":" );
		private RenderedField rfShipEmail	  = new RenderedField( "shipEmail", string.Empty,	-1,					SharedStrings.EMail				+ ":" );

		private RenderedField rfVerifyShipFirstName = new RenderedField( "shipFirst",	string.Empty,	0,	SharedStrings.FirstName + ":" );
		private RenderedField rfVerifyShipLastName  = new RenderedField( "shipLast",	string.Empty,	0,	SharedStrings.LastName	+ ":" );		
		private RenderedField rfVerifyShipAddress1  = new RenderedField( "shipAddress1", string.Empty,0,	SharedStrings.Address	+ " 1:"	);
		private RenderedField rfVerifyShipAddress2  = new RenderedField( "shipAddress2", string.Empty,0,	SharedStrings.Address	+ " 2:"	);
		private RenderedField rfVerifyShipCity		= new RenderedField( "shipCity",	string.Empty,	0,	SharedStrings.City		+ ":" );
		private RenderedField rfVerifyShipState		= new RenderedField( "shipState",	string.Empty,	0,	SharedStrings.State		+ ":" );
		private RenderedField rfVerifyShipZip		= new RenderedField( "shipZip",		string.Empty,	0,	SharedStrings.ZIPPostalCode	+ ":" );
		private RenderedField rfVerifyShipEmail		= new RenderedField( "shipEmail",	string.Empty,	-1,					SharedStrings.EMail			+ ":" );

		/// <summary>
		/// Kept across views and sent as the last pipe-separated argument of both server calls.
		/// </summary>
		private RenderedField rfPromoCode	  = new RenderedField( "promocode",	string.Empty,		0,	SharedStrings.PromoCode	+ ":" );

		/// <summary>
		/// Entry field and read-only verify copy for the email-only step.
		/// </summary>
		private RenderedField rfEMailAddress  = new RenderedField( "email",		string.Empty,		0,	SharedStrings.EMail	+ ":" );	// EMail address
		private RenderedField rfVerifyEMail	  = new RenderedField( "email",		string.Empty,		0,	SharedStrings.EMail	+ ":" );	// EMail address

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel panel1;
		private RalleNix.Controls.DataEntry.RenderedControl rcCCEntry;
		private RalleNix.Controls.DataEntry.RenderedControl rcChoosePayByMethod;
		private RalleNix.Controls.DataEntry.RenderedControl rcEMailEntry;
		private RalleNix.Controls.DataEntry.RenderedControl rcEMailVerify;
		private RalleNix.Controls.DataEntry.RenderedControl rcPromoCodeEntry;
		private RalleNix.Controls.DataEntry.RenderedControl rcShippingEntry;
		private RalleNix.Controls.DataEntry.RenderedControl rcShippingVerify;
		private RalleNix.Controls.DataEntry.RenderedControl rcVerify;
		private RalleNix.Controls.TuxedoCommandBar CommandBar;
		private RalleNix.Controls.MessageWindowControl msgProcessingTx;
		private System.Windows.Forms.MainMenu menu_Continue_Cancel;
		private System.Windows.Forms.MainMenu menu_TryAgain_Cancel;
		private System.Windows.Forms.MainMenu menu_Yes_No;
		private System.Windows.Forms.MainMenu menu_OK;
		private System.Windows.Forms.MainMenu menu_Download;
		private System.Windows.Forms.MainMenu menu_Cancel;
		private System.Windows.Forms.MenuItem menuItem_Cancel;
		private System.Windows.Forms.MenuItem menuItem_Cancel1;
		private System.Windows.Forms.MenuItem menuItem_Cancel2;
		private System.Windows.Forms.MenuItem menuItem_Cancel3;
		private System.Windows.Forms.MenuItem menuItem_Cancel4;
		private System.Windows.Forms.MenuItem menuItem_Cancel5;
		private System.Windows.Forms.MenuItem menuItem_Cancel6;
		private System.Windows.Forms.MenuItem menuItem_Continue;
		private System.Windows.Forms.MenuItem menuItem_Yes;
		private System.Windows.Forms.MenuItem menuItem_No;
		private System.Windows.Forms.MenuItem menuItem_OK;
		private System.Windows.Forms.MenuItem menuItem_Download;
		private System.Windows.Forms.MenuItem menuItem_dash;
		private System.Windows.Forms.MenuItem menuItem_TryAgain;
		private PurchaseReviewConfirmControl ctrlReviewConfirmation;
		private MissingFieldControl ctrlMissingFields;

		
		private int _Action = 0;
		/// <summary>
		/// Set by the cancel paths and cleared when DownloadApp starts; both download completion
		/// handlers skip installing while it is true.
		/// </summary>
		private bool Cancelled;
		#endregion

		#region Overrides
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Native call used by ActivateInstall to show the installer's main window again.
		/// </summary>
		[DllImport("coredll.dll")]
		private static extern bool ShowWindow(IntPtr hWin, int nShow);
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.panel1 = new System.Windows.Forms.Panel();
			this.rcVerify = new RalleNix.Controls.DataEntry.RenderedControl();
			this.msgProcessingTx = new RalleNix.Controls.MessageWindowControl();
			this.ctrlReviewConfirmation = new PurchaseReviewConfirmControl();
			this.ctrlMissingFields = new MissingFieldControl();
			this.rcCCEntry = new RalleNix.Controls.DataEntry.RenderedControl();
			this.rcShippingEntry = new RalleNix.Controls.DataEntry.RenderedControl();
			this.rcShippingVerify = new RalleNix.Controls.DataEntry.RenderedControl();
			this.rcChoosePayByMethod = new RalleNix.Controls.DataEntry.RenderedControl();
			this.rcEMailEntry = new RalleNix.Controls.DataEntry.RenderedControl();
			this.rcEMailVerify = new RalleNix.Controls.DataEntry.RenderedControl();
			this.rcPromoCodeEntry = new RalleNix.Controls.DataEntry.RenderedControl();
			this.CommandBar = new RalleNix.Controls.TuxedoCommandBar();
			this.menuItem_Cancel = new System.Windows.Forms.MenuItem();
			this.menu_Continue_Cancel = new System.Windows.Forms.MainMenu();
			this.menuItem_Continue = new System.Windows.Forms.MenuItem();
			this.menuItem_Cancel1 = new System.Windows.Forms.MenuItem();
			this.menu_Yes_No = new System.Windows.Forms.MainMenu();
			this.menuItem_Yes = new System.Windows.Forms.MenuItem();
			this.menuItem_No = new System.Windows.Forms.MenuItem();
			this.menu_OK = new System.Windows.Forms.MainMenu();
			this.menuItem_OK = new System.Windows.Forms.MenuItem();
			this.menu_Download = new System.Windows.Forms.MainMenu();
			this.menuItem_Download = new System.Windows.Forms.MenuItem();
			this.menu_Cancel = new System.Windows.Forms.MainMenu();
			this.menuItem_Cancel5 = new System.Windows.Forms.MenuItem();
			this.menuItem_Cancel2 = new System.Windows.Forms.MenuItem();
			this.menuItem_Cancel3 = new System.Windows.Forms.MenuItem();
			this.menuItem_Cancel4 = new System.Windows.Forms.MenuItem();
			this.menuItem_Cancel6 = new System.Windows.Forms.MenuItem();
			this.menuItem_dash = new System.Windows.Forms.MenuItem();
			this.menu_TryAgain_Cancel = new System.Windows.Forms.MainMenu();
			this.menuItem_TryAgain = new System.Windows.Forms.MenuItem();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.rcVerify);
			this.panel1.Controls.Add(this.msgProcessingTx);
			this.panel1.Controls.Add(this.ctrlReviewConfirmation);
			this.panel1.Controls.Add(this.ctrlMissingFields);
			this.panel1.Controls.Add(this.rcCCEntry);
			this.panel1.Controls.Add(this.rcShippingEntry);
			this.panel1.Controls.Add(this.rcShippingVerify);
			this.panel1.Controls.Add(this.rcChoosePayByMethod);
			this.panel1.Controls.Add(this.rcEMailEntry);
			this.panel1.Controls.Add(this.rcEMailVerify);
			this.panel1.Controls.Add(this.rcPromoCodeEntry);
			this.panel1.Controls.Add(this.CommandBar);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(240, 294);
			// 
			// rcVerify
			// 
			this.rcVerify.Location = new System.Drawing.Point(143, 6);
			this.rcVerify.Name = "rcVerify";
			this.rcVerify.Size = new System.Drawing.Size(48, 52);
			this.rcVerify.TabIndex = 7;
			this.rcVerify.Visible = false;
			// 
			// msgProcessingTx
			// 
			this.msgProcessingTx.Location = new System.Drawing.Point(143, 64);
			this.msgProcessingTx.Name = "msgProcessingTx";
			this.msgProcessingTx.Size = new System.Drawing.Size(48, 46);
			this.msgProcessingTx.TabIndex = 6;
			// 
			// ctrlReviewConfirmation
			// 
			this.ctrlReviewConfirmation.Location = new System.Drawing.Point(84, 64);
			this.ctrlReviewConfirmation.Name = "ctrlReviewConfirmation";
			this.ctrlReviewConfirmation.Size = new System.Drawing.Size(47, 46);
			this.ctrlReviewConfirmation.TabIndex = 4;
			// 
			// ctrlMissingFields
			// 
			this.ctrlMissingFields.Location = new System.Drawing.Point(27, 64);
			this.ctrlMissingFields.Name = "ctrlMissingFields";
			this.ctrlMissingFields.Size = new System.Drawing.Size(50, 46);
			this.ctrlMissingFields.TabIndex = 3;
			this.ctrlMissingFields.Click += new System.EventHandler(this.ctrlMissingFields_Click);
			// 
			// rcCCEntry
			// 
			this.rcCCEntry.Location = new System.Drawing.Point(27, 116);
			this.rcCCEntry.Name = "rcCCEntry";
			this.rcCCEntry.Size = new System.Drawing.Size(47, 52);
			this.rcCCEntry.TabIndex = 2;
			// 
			// rcShippingEntry
			// 
			this.rcShippingEntry.Location = new System.Drawing.Point(84, 116);
			this.rcShippingEntry.Name = "rcShippingEntry";
			this.rcShippingEntry.Size = new System.Drawing.Size(47, 52);
			this.rcShippingEntry.TabIndex = 2;
			// 
			// rcShippingVerify
			// 
			this.rcShippingVerify.Location = new System.Drawing.Point(143, 116);
			this.rcShippingVerify.Name = "rcShippingVerify";
			this.rcShippingVerify.Size = new System.Drawing.Size(47, 52);
			this.rcShippingVerify.TabIndex = 2;
			// 
			// rcChoosePayByMethod
			// 
			this.rcChoosePayByMethod.Location = new System.Drawing.Point(27, 174);
			this.rcChoosePayByMethod.Name = "rcChoosePayByMethod";
			this.rcChoosePayByMethod.Size = new System.Drawing.Size(47, 52);
			this.rcChoosePayByMethod.TabIndex = 2;
			// 
			// rcEMailEntry
			// 
			this.rcEMailEntry.Location = new System.Drawing.Point(84, 6);
			this.rcEMailEntry.Name = "rcEMailEntry";
			this.rcEMailEntry.Size = new System.Drawing.Size(47, 52);
			this.rcEMailEntry.TabIndex = 2;
			// 
			// rcEMailVerify
			// 
			this.rcEMailVerify.Location = new System.Drawing.Point(84, 6);
			this.rcEMailVerify.Name = "rcEMailVerify";
			this.rcEMailVerify.Size = new System.Drawing.Size(47, 52);
			this.rcEMailVerify.TabIndex = 2;
			// 
			// rcPromoCodeEntry
			// 
			this.rcPromoCodeEntry.Location = new System.Drawing.Point(84, 6);
			this.rcPromoCodeEntry.Name = "rcPromoCodeEntry";
			this.rcPromoCodeEntry.Size = new System.Drawing.Size(47, 52);
			this.rcPromoCodeEntry.TabIndex = 2;
			// 
			// CommandBar
			// 
			this.CommandBar.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.CommandBar.Location = new System.Drawing.Point(0, 274);
			this.CommandBar.Name = "CommandBar";
			this.CommandBar.Size = new System.Drawing.Size(240, 20);
			this.CommandBar.TabIndex = 5;
			// 
			// menuItem_Cancel
			// 
			this.menuItem_Cancel.Text = "";
			this.menuItem_Cancel.Click += new System.EventHandler(this.menuItem_Cancel_Click);
			// 
			// menu_Continue_Cancel
			// 
			this.menu_Continue_Cancel.MenuItems.Add(this.menuItem_Continue);
			this.menu_Continue_Cancel.MenuItems.Add(this.menuItem_Cancel1);
			// 
			// menuItem_Continue
			// 
			this.menuItem_Continue.Text = "";
			this.menuItem_Continue.Click += new System.EventHandler(this.menuItem_Continue_Click);
			// 
			// menuItem_Cancel1
			// 
			this.menuItem_Cancel1.Text = "";
			this.menuItem_Cancel1.Click += new System.EventHandler(this.menuItem_Cancel_Click);
			// 
			// menu_Yes_No
			// 
			this.menu_Yes_No.MenuItems.Add(this.menuItem_Yes);
			this.menu_Yes_No.MenuItems.Add(this.menuItem_No);
			// 
			// menuItem_Yes
			// 
			this.menuItem_Yes.Text = "";
			this.menuItem_Yes.Click += new System.EventHandler(this.menuItem_Yes_Click);
			// 
			// menuItem_No
			// 
			this.menuItem_No.Text = "";
			this.menuItem_No.Click += new System.EventHandler(this.menuItem_No_Click);
			// 
			// menu_OK
			// 
			this.menu_OK.MenuItems.Add(this.menuItem_OK);
			// 
			// menuItem_OK
			// 
			this.menuItem_OK.Text = "";
			this.menuItem_OK.Click += new System.EventHandler(this.menuItem_OK_Click);
			// 
			// menu_Download
			// 
			this.menu_Download.MenuItems.Add(this.menuItem_Download);
			// 
			// menuItem_Download
			// 
			this.menuItem_Download.Text = "";
			this.menuItem_Download.Click += new System.EventHandler(this.menuItem_Download_Click);
			// 
			// menu_Cancel
			// 
			this.menu_Cancel.MenuItems.Add(this.menuItem_Cancel5);
			// 
			// menuItem_Cancel5
			// 
			this.menuItem_Cancel5.Text = "";
			this.menuItem_Cancel5.Click += new System.EventHandler(this.menuItem_Cancel_Click);
			// 
			// menuItem_Cancel2
			// 
			this.menuItem_Cancel2.Text = "";
			this.menuItem_Cancel2.Click += new System.EventHandler(this.menuItem_Cancel_Click);
			// 
			// menuItem_Cancel3
			// 
			this.menuItem_Cancel3.Text = "";
			this.menuItem_Cancel3.Click += new System.EventHandler(this.menuItem_Cancel_Click);
			// 
			// menuItem_Cancel4
			// 
			this.menuItem_Cancel4.Text = "";
			this.menuItem_Cancel4.Click += new System.EventHandler(this.menuItem_Cancel_Click);
			// 
			// menuItem_Cancel6
			// 
			this.menuItem_Cancel6.Text = "";
			this.menuItem_Cancel6.Click += new System.EventHandler(this.menuItem_Cancel_Click);
			// 
			// menuItem_dash
			// 
			this.menuItem_dash.Text = "-";
			// 
			// menu_TryAgain_Cancel
			// 
			this.menu_TryAgain_Cancel.MenuItems.Add(this.menuItem_TryAgain);
			this.menu_TryAgain_Cancel.MenuItems.Add(this.menuItem_Cancel6);
			// 
			// menuItem_TryAgain
			// 
			this.menuItem_TryAgain.Text = "";
			this.menuItem_TryAgain.Click += new System.EventHandler(this.menuItem_TryAgain_Click);
			// 
			// SyrafenPurchaseForm
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 294);
			this.Controls.Add(this.panel1);
			this.KeyPreview = true;
			this.Location = new System.Drawing.Point(0, 0);
			this.Name = "SyrafenPurchaseForm";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.PurchaseForm_KeyDown);
			this.Load += new System.EventHandler(this.PurchaseForm_Load);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.PurchaseForm_Closing);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		#region Properties
		/// <summary>
		/// Copies name, price and requirements from a catalog item and picks the first view. When
		/// email or shipping is required, it refreshes account status with a blocking server call,
		/// then sends the user to ShippingEntry before EmailEntry, with Review as the return view.
		/// The free check runs last and overrides any earlier choice: a free item that requires
		/// shipping, with no shipping on file, still starts at DownloadApp.
		/// </summary>
		public CatalogItem CatItem
		{
			set
			{
				this.CatalogItem = value;
				this.ProductID = value.ID;
				ProductIsFree = value.IsFree;
				ctrlReviewConfirmation.Product = value.Name;
				ctrlReviewConfirmation.Price = value.Price;
				ProductRequiresEmail = value.RequireEmail;
				ProductRequiresShipping = value.RequireShipping;
				CanPayWithPhoneBill = value.AllowCarrierBillPurchase;

				if( ProductRequiresEmail || ProductRequiresShipping)
				{
					// Make sure the account settings are up to date.
					Cursor.Current = Cursors.WaitCursor;
					// Process runs before ProcessResponse, and both finish before AccountSettings
					// is queried, so the checks below follow the account-status round trip.
					SupercallProxyServer spServer	= new SupercallProxyServer( true );
					spServer.Items.Add( new SupercallAccountStatus() );
					spServer.Process( false );
					spServer.ProcessResponse( );
					Cursor.Current = Cursors.Default;
					if( ProductRequiresShipping && !AccountSettings.HaveShippingInfo() )
					{
						this.ViewType = ViewTypes.ShippingEntry;
						this.ViewTypeReturn = ViewTypes.Review;
					}
					else
					if( ProductRequiresEmail && !AccountSettings.HaveEmailInfo() )
					{
						this.ViewType = ViewTypes.EmailEntry;
						this.ViewTypeReturn = ViewTypes.Review;
					}
				}

				// Carrier billing is switched on by default whenever it is allowed, and the review
				// control is told the same.
				if( CanPayWithPhoneBill )
				{
					this.ctrlReviewConfirmation.PayWithPhoneBill = true;
					this.PayWithPhoneBill = true;
				}

				if (CatalogItem.IsFree)
				{
					this.ViewType = ViewTypes.DownloadApp;
				}
			}
		}
		/// <summary>
		/// Works like CatItem for premium items, but it does not assign ProductRequiresEmail or
		/// ProductRequiresShipping, so the account check below uses whatever those fields already
		/// hold (false on a new form). It also never chooses DownloadApp.
		/// </summary>
		public PremiumItem PremItem
		{
			set
			{
				this.ProductID	= value.ID;
				ProductIsFree	= value.IsFree;
				CanPayWithPhoneBill = value.AllowCarrierBillPurchase;
				ctrlReviewConfirmation.Product = value.Name;
				ctrlReviewConfirmation.Price = value.Price;
				if( ProductRequiresEmail || ProductRequiresShipping)
				{
					// Make sure the account settings are up to date.
					Cursor.Current = Cursors.WaitCursor;
					SupercallProxyServer spServer	= new SupercallProxyServer( true );
					// Premium purchase info is requested in the same batch as the account status.
					spServer.Items.Add( new SupercallPremiumPurchaseInfo() );
					spServer.Items.Add( new SupercallAccountStatus() );
					spServer.Process( false );
					spServer.ProcessResponse( );
					Cursor.Current = Cursors.Default;
					if( ProductRequiresShipping && !AccountSettings.HaveShippingInfo() )
					{
						this.ViewType = ViewTypes.ShippingEntry;
						this.ViewTypeReturn = ViewTypes.Review;
					}
					else
					if( ProductRequiresEmail && !AccountSettings.HaveEmailInfo() )
					{
						this.ViewType = ViewTypes.EmailEntry;
						this.ViewTypeReturn = ViewTypes.Review;
					}
				}

				if( CanPayWithPhoneBill )
				{
					this.ctrlReviewConfirmation.PayWithPhoneBill = true;
					this.PayWithPhoneBill = true;
				}
			}
		}
		/// <summary>
		/// Resolves a premium item by alias through PremiumSettings and applies it as PremItem
		/// does; an unknown alias throws before any server call.
		/// </summary>
		public string Alias
		{
			set
			{
				PremiumItem pi = PremiumSettings.Instance.FindPremiumItemFromAlias( value );
				if( pi != null )
				{
					this.ProductID	= pi.ID;
					ProductIsFree	= pi.IsFree;
					CanPayWithPhoneBill = pi.AllowCarrierBillPurchase;
					ctrlReviewConfirmation.Product = pi.Name;
					ctrlReviewConfirmation.Price = pi.Price;
				}
				else
					throw new Exception( string.Format( "Unable to access Premium Channel({0})", value ) );

				if( ProductRequiresEmail || ProductRequiresShipping)
				{
					// Make sure the account settings are up to date.
					Cursor.Current = Cursors.WaitCursor;
					SupercallProxyServer spServer	= new SupercallProxyServer( true );
					spServer.Items.Add( new SupercallPremiumPurchaseInfo() );
					spServer.Items.Add( new SupercallAccountStatus() );
					spServer.Process( false );
					spServer.ProcessResponse( );
					Cursor.Current = Cursors.Default;

					if( ProductRequiresShipping && !AccountSettings.HaveShippingInfo() )
					{
						this.ViewType = ViewTypes.ShippingEntry;
						this.ViewTypeReturn = ViewTypes.Review;
					}
					else
					if( ProductRequiresEmail && !AccountSettings.HaveEmailInfo() )
					{
						this.ViewType = ViewTypes.EmailEntry;
						this.ViewTypeReturn = ViewTypes.Review;
					}
				}

				if( CanPayWithPhoneBill )
				{
					this.ctrlReviewConfirmation.PayWithPhoneBill = true;
					this.PayWithPhoneBill = true;
				}
			}
		}
		public int Action
		{
			get{ return _Action; }
		}
		#endregion
		#region Constructor, Localization
		/// <summary>
		/// InitializeComponent must run first so LocalizeForm can set texts on the menu items it
		/// creates. Every view control is docked to fill the panel, so visibility alone decides
		/// which one shows.
		/// </summary>
		public SyrafenPurchaseForm()
		{
			InitializeComponent();

			this.LocalizeForm();

			this.Activated += new EventHandler( this.SyrafenPurchaseForm_Activated );
			this.Deactivate +=new EventHandler(SyrafenPurchaseForm_Deactivate);
			rcVerify.Dock = DockStyle.Fill;
			rcShippingEntry.Dock = DockStyle.Fill;
			rcShippingVerify.Dock = DockStyle.Fill;
			rcEMailEntry.Dock = DockStyle.Fill;
			rcEMailVerify.Dock = DockStyle.Fill;
			rcPromoCodeEntry.Dock = DockStyle.Fill;
			rcChoosePayByMethod.Dock = DockStyle.Fill;
			ctrlMissingFields.Dock = DockStyle.Fill;
			ctrlReviewConfirmation.Dock = DockStyle.Fill;
			
			CommandBar.CommandBarItemClicked +=new CommandBarItemClicked(CommandBar_CommandBarItemClicked);
			InitializeTitleBarCommandBar(CommandBar);
		}
		/// <summary>
		/// Tracks foreground state in the shared Configuration flag.
		/// </summary>
		private void SyrafenPurchaseForm_Activated(object sender, EventArgs e)
		{
			Miscellaneous.Configuration.IsAppActive = true;
		}
		/// <summary>
		/// Besides clearing the flag, it ends edit mode on the active rendered control so no edit
		/// stays open while the form is in the background.
		/// </summary>
		void SyrafenPurchaseForm_Deactivate(object sender, EventArgs e)
		{
			Configuration.IsAppActive = false;
			RenderedControl rcc = ActiveControl as RenderedControl;
			if( rcc != null )
				rcc.EndEditMode();
		}
		/// <summary>
		/// Replaces the empty designer texts; every cancel item gets the same label because each
		/// one is wired to menuItem_Cancel_Click.
		/// </summary>
		private void LocalizeForm()
		{
			menuItem_Continue.Text	= SharedStrings.Continue;
			menuItem_Yes.Text		= SharedStrings.Yes;
			menuItem_No.Text		= SharedStrings.No;
			menuItem_OK.Text		= SharedStrings.OK;
			menuItem_Download.Text	= SharedStrings.Download;
			menuItem_Cancel.Text	= SharedStrings.Cancel;
			menuItem_Cancel1.Text	= SharedStrings.Cancel;
			menuItem_Cancel2.Text	= SharedStrings.Cancel;
			menuItem_Cancel3.Text	= SharedStrings.Cancel;
			menuItem_Cancel4.Text	= SharedStrings.Cancel;
			menuItem_Cancel5.Text	= SharedStrings.Cancel;
			menuItem_Cancel6.Text	= SharedStrings.Cancel;
			menuItem_TryAgain.Text	= SharedStrings.TryAgain;
		}
		#endregion
		#region View Type Management
		/// <summary>
		/// Builds the field layouts once, after the item setters have run, then shows the view they
		/// chose. On the shipping entry step only the name fields are read-only; on the verify
		/// steps every field is read-only because those views only display copies.
		/// </summary>
		private void PurchaseForm_Load(object sender, EventArgs e)
		{
			StringFormat sf = new StringFormat();

			sf.Alignment = StringAlignment.Near;

			rcShippingEntry.AddStatic( new RenderedStatic(SharedStrings.ShippingStatic1, sf, true, Color.Black ) );
			rcShippingEntry.AddField( rfShipFirstName );
			rcShippingEntry.AddField( rfShipLastName );
			rcShippingEntry.AddField( rfShipAddress1 );
			rcShippingEntry.AddField( rfShipAddress2 );
			rcShippingEntry.AddField( rfShipCity );
			rcShippingEntry.AddField( rfShipState );
			rcShippingEntry.AddField( rfShipZip );
			rcShippingEntry.AddField( rfShipEmail );
			rcShippingEntry.CustomFormActivateItem +=new CustomFormActivateItem(rcShippingEntry_CustomFormActivateItem);
			rfShipFirstName.ReadOnly = true;	// These do not
			rfShipLastName.ReadOnly = true;		// change

			rcShippingVerify.AddStatic( new RenderedStatic(SharedStrings.ShippingStatic2, sf, true, Color.Black ) );
			rcShippingVerify.AddHalfLine();
			rcShippingVerify.AddStatic( new RenderedStatic(SharedStrings.ShippingStatic3, sf, true, Color.Black ) );
			rcShippingVerify.AddField( rfVerifyShipFirstName );
			rcShippingVerify.AddField( rfVerifyShipLastName );
			rcShippingVerify.AddField( rfVerifyShipAddress1 );
			rcShippingVerify.AddField( rfVerifyShipAddress2 );
			rcShippingVerify.AddField( rfVerifyShipCity );
			rcShippingVerify.AddField( rfVerifyShipState );
			rcShippingVerify.AddField( rfVerifyShipZip );
			rcShippingVerify.AddField( rfVerifyShipEmail );
			rfVerifyShipFirstName.ReadOnly = true;
			rfVerifyShipLastName.ReadOnly	= true;
			rfVerifyShipAddress1.ReadOnly = true;
			rfVerifyShipAddress2.ReadOnly = true;
			rfVerifyShipCity.ReadOnly = true;
			rfVerifyShipState.ReadOnly = true;
			rfVerifyShipZip.ReadOnly = true;
			rfVerifyShipEmail.ReadOnly = true;

			rcEMailEntry.AddStatic( new RenderedStatic( SharedStrings.EMailEntryStatic1, sf, true, Color.Black ) );
			rcEMailEntry.AddHalfLine();
			rfEMailAddress.CacheField = false;
			rcEMailEntry.AddField( rfEMailAddress );

			rcEMailVerify.AddStatic( new RenderedStatic( SharedStrings.EMailVerifyStatic1, sf, true, Color.Black ) );
			rcEMailVerify.AddHalfLine();
			rcEMailVerify.AddStatic( new RenderedStatic( SharedStrings.VerifyStatic2, sf, true, Color.Black ) );
			rcEMailVerify.AddHalfLine();
			rfVerifyEMail.CacheField = false;
			rcEMailVerify.AddField( rfVerifyEMail );
			rfVerifyEMail.ReadOnly = true;

			rcPromoCodeEntry.AddStatic( SharedStrings.PromoCodeStatic, true );
			rcPromoCodeEntry.AddHalfLine();
			rfPromoCode.CacheField = false;
			rcPromoCodeEntry.AddField( rfPromoCode );

			msgProcessingTx.Dock = DockStyle.Fill;
			// Message 1 is the processing notice, as the ProcessingTx branch notes.
			msgProcessingTx.MessageID = 1;

			// Must come after the fields are added, because views such as ShippingVerify copy
			// field values.
			SetViewType( this.ViewType );
		}

		/// <summary>
		/// Fills the state combo each time the State field is opened for editing and selects the
		/// stored index. A stored -1 is first changed to 0, so opening the combo always leaves some
		/// entry chosen.
		/// </summary>
		private void rcShippingEntry_CustomFormActivateItem(object sender, CustomFormEventArgs e)
		{
			if( e.Item.Name == "shipState" )
			{
				ExpressComboBox ec = e.EditableControl as ExpressComboBox;
				foreach( StateIdentifier si in Utility.States )
				{
					ec.Items.Add(si);
				}
				// Always default to NA
				if( rfShipState.IntFieldValue == -1 )
				{
					rfShipState.IntFieldValue = 0;
				}
				ec.SelectedIndex = rfShipState.IntFieldValue;
			}
		}
		/// <summary>
		/// Returns focus from the command bar to the current view's control, for the arrow-key
		/// handling. InfoCorrect maps to rcVerify, and the four message views share
		/// msgProcessingTx.
		/// </summary>
		private void SetActiveControlByViewType()
		{
			switch( ViewType )
			{
				case ViewTypes.InfoCorrect:
					ActiveControl = rcVerify;
					break;

				case ViewTypes.ShippingEntry:
					ActiveControl = rcShippingEntry;
					break;

				case ViewTypes.ShippingVerify:
					ActiveControl = rcShippingVerify;
					break;

				case ViewTypes.MissingInfo:
					ActiveControl = ctrlMissingFields;
					break;

				case ViewTypes.Confirm:
					ActiveControl = ctrlReviewConfirmation;
					break;

				case ViewTypes.PromoCodeEntry:
					ActiveControl = rcPromoCodeEntry;
					break;

				case ViewTypes.EmailEntry:
					ActiveControl = rcEMailEntry;
					break;

				case ViewTypes.EmailVerify:
					ActiveControl = rcEMailVerify;
					break;

				case ViewTypes.Review:
					ActiveControl = ctrlReviewConfirmation;
					break;

				case ViewTypes.ProcessingTx:
					ActiveControl = msgProcessingTx;
					break;

				case ViewTypes.TxSucceeded:
					ActiveControl = msgProcessingTx;
					break;

				case ViewTypes.TxFailed:
					ActiveControl = msgProcessingTx;
					break;

				case ViewTypes.DownloadApp:
					ActiveControl = msgProcessingTx;
					break;
			}
		}
		/// <summary>
		/// Central view switch. It hides every child and clears the command bar first so no earlier
		/// step's items survive, records the new ViewType, then configures only the matching
		/// branch. ProcessingTx performs the purchase itself and recurses into TxSucceeded or
		/// TxFailed, and DownloadApp starts the download.
		/// </summary>
		private void SetViewType( ViewTypes viewType )
		{
			rcCCEntry.Visible = false;
			rcVerify.Visible = false;
			rcShippingEntry.Visible = false;
			rcShippingVerify.Visible = false;
			rcChoosePayByMethod.Visible = false;
			rcEMailEntry.Visible = false;
			rcEMailVerify.Visible = false;
			rcPromoCodeEntry.Visible = false;
			ctrlMissingFields.Visible = false;
			ctrlReviewConfirmation.Visible = false;
			msgProcessingTx.Visible = false;
			CommandBar.Visible = false;
			CommandBar.Clear();

			this.ViewType = viewType;

			if( viewType == ViewTypes.ShippingEntry )
			{
				SetMainMenu( menu_Continue_Cancel );
				ActiveControl = rcShippingEntry;
				rcShippingEntry.Visible = true;
			}
			else
			if( viewType == ViewTypes.ShippingVerify )
			{
				// Yes raises an OK close that PurchaseForm_Closing turns into the next step; No
				// calls menuItem_No_Click.
				SetMainMenu( menu_Yes_No );
				rfVerifyShipFirstName.StrFieldValue = rfShipFirstName.StrFieldValue;
				rfVerifyShipLastName.StrFieldValue = rfShipLastName.StrFieldValue;
				rfVerifyShipAddress1.StrFieldValue = rfShipAddress1.StrFieldValue;
				rfVerifyShipAddress2.StrFieldValue = rfShipAddress2.StrFieldValue;
				rfVerifyShipCity.StrFieldValue = rfShipCity.StrFieldValue;
				rfVerifyShipState.StrFieldValue = rfShipState.StrFieldValue;
				rfVerifyShipZip.StrFieldValue = rfShipZip.StrFieldValue;
				rfVerifyShipEmail.StrFieldValue = rfShipEmail.StrFieldValue;
				ActiveControl = rcShippingVerify;
				rcShippingVerify.Visible = true;
			}
			else
			if( viewType == ViewTypes.EmailEntry )
			{
				SetMainMenu( menu_Continue_Cancel );
				ActiveControl = rcEMailEntry;
				rcEMailEntry.Visible = true;
			}
		    else
			if( viewType == ViewTypes.EmailVerify )
		    {
				SetMainMenu( menu_Yes_No );
				rfVerifyEMail.StrFieldValue = rfEMailAddress.StrFieldValue;
				ActiveControl = rcEMailVerify;
				rcEMailVerify.Visible = true;
			}
			else
			if( viewType == ViewTypes.MissingInfo )
			{
				SetMainMenu( menu_OK );
				ActiveControl = ctrlMissingFields;
				ctrlMissingFields.Visible = true;
			}
			else
			if( viewType == ViewTypes.Review )
			{
				// Review and Confirm share ctrlReviewConfirmation, with Review set to true here
				// and to false in Confirm. ChangeInfo is offered only when email or shipping is
				// required, the only cases its handler acts on.
				SetMainMenu( menu_Continue_Cancel );
				CommandBar.AddItem( new TuxedoCommandBarItem( SharedStrings.Continue,	CMDBAR_CONTINUE) );
				CommandBar.AddItem( new TuxedoCommandBarItem( SharedStrings.PromoCode,	CMDBAR_PROMO) );
				if( ProductRequiresEmail || ProductRequiresShipping )
					CommandBar.AddItem( new TuxedoCommandBarItem( SharedStrings.ChangeInfo,		CMDBAR_CHANGEINFO) );
				CommandBar.AddItem( new TuxedoCommandBarItem( SharedStrings.Cancel,		CMDBAR_CANCEL) );
				CommandBar.Visible = true;

				ActiveControl = ctrlReviewConfirmation;
				ctrlReviewConfirmation.PayWithPhoneBill = PayWithPhoneBill;
				// Pushes the current promo code so the review shows what will be validated.
				ctrlReviewConfirmation.PromoCode = rfPromoCode.StrFieldValue;
				ctrlReviewConfirmation.Visible = true;
				ctrlReviewConfirmation.Review = true;
			}
			else
			if( viewType == ViewTypes.PromoCodeEntry )
			{
				// OK raises an OK close, and PurchaseForm_Closing returns to ViewTypeReturn
				// without validating the code.
				SetMainMenu( menu_OK );
				CommandBar.AddItem( new TuxedoCommandBarItem( SharedStrings.Continue,	CMDBAR_CONTINUE) );
				CommandBar.Visible = true;

				ActiveControl = rcPromoCodeEntry;
				rcPromoCodeEntry.Visible = true;
			}
			else
			if( viewType == ViewTypes.Confirm )
			{
				SetMainMenu( menu_Continue_Cancel );
				// The continue ID is reused under a Confirm label, so the click follows the same
				// path as in Review.
				CommandBar.AddItem( new TuxedoCommandBarItem( SharedStrings.Confirm,	CMDBAR_CONTINUE) );
				CommandBar.AddItem( new TuxedoCommandBarItem( SharedStrings.PromoCode,	CMDBAR_PROMO) );
				if( ProductRequiresEmail || ProductRequiresShipping )
					CommandBar.AddItem( new TuxedoCommandBarItem( SharedStrings.ChangeInfo,		CMDBAR_CHANGEINFO) );
				CommandBar.AddItem( new TuxedoCommandBarItem( SharedStrings.Cancel,		CMDBAR_CANCEL) );
				CommandBar.Visible = true;

				ActiveControl = ctrlReviewConfirmation;
				ctrlReviewConfirmation.PayWithPhoneBill = PayWithPhoneBill;
				ctrlReviewConfirmation.Visible = true;
				ctrlReviewConfirmation.Review = false;
			}
			else
			if( viewType == ViewTypes.ProcessingTx )
			{
				logger.info( "ProcessingTx..." );
				Menu = null;	// the next and final view will set something
				ActiveControl = msgProcessingTx;
				msgProcessingTx.MessageID = 1;	// "Processing transaction. Please wait..."
				msgProcessingTx.Visible = true;
				// Paints the wait message now, because the server call below blocks the UI thread
				// until it returns.
				msgProcessingTx.Update();

				SupercallProxyServer spServer	= new SupercallProxyServer( true );
				StringBuilder psArgs = new StringBuilder();

				// The purchase goes over the secure connection.
				spServer.UseSecureConnection = true;

				logger.info( "Making SupercallPurchase call..." );
				logger.log( Level.FINE, "\tEmail={0}\tShipAddress1={1}\tShipAddress2={2}\tShipCity={3}\tShipState={4}\tShipZip={5}\tShipPhone={6}\tPromoCode={7}",
					AccountSettings.Email,
					AccountSettings.ShipAddress1,
					AccountSettings.ShipAddress2,
					AccountSettings.ShipCity,
					AccountSettings.ShipState,
					AccountSettings.ShipZip,
					AccountSettings.ShipPhone,
					rfPromoCode.StrFieldValue );

				// Arguments are joined as Email|Addr1|Addr2|City|State|Zip|Phone|Promo: eight
				// values and seven bars. With no second address and no promo code, values
				// a,b,c,d,e,f give a|b||c|d|e|f| with a trailing bar.
				psArgs.Append( AccountSettings.Email );
				psArgs.Append( "|" );
				psArgs.Append( AccountSettings.ShipAddress1 );
				psArgs.Append( "|" );
				psArgs.Append( AccountSettings.ShipAddress2 );
				psArgs.Append( "|" );
				psArgs.Append( AccountSettings.ShipCity );
				psArgs.Append( "|" );
				psArgs.Append( AccountSettings.ShipState );
				psArgs.Append( "|" );
				psArgs.Append( AccountSettings.ShipZip );
				psArgs.Append( "|" );
				psArgs.Append( AccountSettings.ShipPhone );
				psArgs.Append( "|" );
				psArgs.Append( rfPromoCode.StrFieldValue );

				// The account password and the payment choice go with the product ID.
				SupercallPurchase scPItem = new SupercallPurchase( psArgs.ToString(), this.ProductID, AccountSettings.Password, PayWithPhoneBill );
				spServer.Items.Add( scPItem );
				// Uh-oh; we might have new channels...
				spServer.Items.Add( new SupercallChannelStatus() );

				Cursor.Current = Cursors.WaitCursor;
				// Defaults to failure; success needs both a good response and an empty ErrorMsg on
				// the purchase item.
				ViewTypes vt = ViewTypes.TxFailed;
				spServer.Process( false );

				if( spServer.ProcessResponse() && (scPItem.ErrorMsg.Length == 0) )
				{
					this.Total = scPItem.Total;
					this.OrderNum = scPItem.Order;
					DownloadURL = scPItem.DLink;
					vt = ViewTypes.TxSucceeded;
				}
				Cursor.Current = Cursors.Default;

				// Copied on every attempt, so TxFailed shows the latest message; it is empty when
				// only ProcessResponse failed.
				ErrorMsg = scPItem.ErrorMsg;
				// The recursive call replaces this view with the result view.
				SetViewType( vt );
			}
			else
			if( viewType == ViewTypes.TxSucceeded )
			{
				// Passes three strings to the message in this order: total, billing type in lower
				// case, order number.
				logger.info( "TxSucceeded..." );
				msgProcessingTx.Visible = true;
				msgProcessingTx.MessageID = 3;
				msgProcessingTx.Strings.Clear();
				msgProcessingTx.Strings.Add( this.Total );
				msgProcessingTx.Strings.Add( PayWithPhoneBill ? SharedStrings.PhoneBill.ToLower() : SharedStrings.CreditCardBill.ToLower() );
				msgProcessingTx.Strings.Add( OrderNum );
				ActiveControl = msgProcessingTx;
				// Channel purchases finish with OK, which closes the form and saves the channel
				// cache; other purchases offer Download, which enters DownloadApp.
				if( FormPurchaseMode == PurchaseMode.Channels )
				{
					SetMainMenu( menu_OK );
				}
				else
				{
					SetMainMenu( menu_Download );
				}
			}
			else
			if( viewType == ViewTypes.TxFailed )
			{
				// TryAgain reruns ProcessingTx with the values currently stored; an OK close
				// received in this view is allowed to close the form.
				logger.warning( "TxFailed..." );
				msgProcessingTx.Visible = true;
				msgProcessingTx.MessageID = 2;
				msgProcessingTx.Strings.Clear();
				msgProcessingTx.Strings.Add( this.ErrorMsg );
				ActiveControl = msgProcessingTx;
				SetMainMenu( menu_TryAgain_Cancel );
				CommandBar.AddItem( new TuxedoCommandBarItem( SharedStrings.TryAgain,	CMDBAR_TRYAGAIN) );
				if( ProductRequiresEmail || ProductRequiresShipping )
					CommandBar.AddItem( new TuxedoCommandBarItem( SharedStrings.ChangeInfo,		CMDBAR_CHANGEINFO) );
				CommandBar.AddItem( new TuxedoCommandBarItem( SharedStrings.Cancel,		CMDBAR_CANCEL) );
				CommandBar.Visible = true;
			}
			else
			if( viewType == ViewTypes.DownloadApp )
			{
				// Both branches download through a ProxyServerProgressControl docked at the
				// bottom, and each finishes in a completion handler that installs the file. The
				// fixed cab path is deleted first so an older file there is not launched; a failed
				// delete is only logged.
				logger.info("DownloadApp...");

				msgProcessingTx.Visible = true;
				msgProcessingTx.MessageID = 4;
				msgProcessingTx.Strings.Clear();
				msgProcessingTx.Strings.Add( ctrlReviewConfirmation.Product );
				ActiveControl = msgProcessingTx;
				SetMainMenu( menu_Cancel );

				Cancelled = false;
				try
				{
					if( File.Exists( @"\hmarkinst.cab" ) )
						File.Delete( @"\hmarkinst.cab" );
				}
				catch
				{
					logger.warning( "Delete(hmarkinst.cab) exception" );
				}

				// Free items ask the CatalogItem for their download request; with no CatalogItem,
				// or when no request comes back, no progress control is created.
				if( ProductIsFree )
				{
					logger.log(Level.INFO, "ProductIsFree... calling FreeDownloadProxyServer(ProdID={0})", this.ProductID);
					string localFile = @"\hmarkinst.cab";
					ProxyServerBase server = null;
					if( CatalogItem != null )
						server = CatalogItem.CreateFreeDownloadRequest(localFile);
					if( server != null )
					{
						ProxyControl = new ProxyServerProgressControl( this, server);
						if( ProxyControl != null )
						{
							ProxyControl.LocalFile = localFile;
							ProxyControl.ProxyRequestCompleted +=new ProxyRequestCompleted(ProxyControl_FreeDownloadRequestCompleted);
							ProxyControl.Dock = DockStyle.Bottom;
							this.Controls.Add( ProxyControl );
						}
					}
				}
				else
				{
					logger.log(Level.INFO, "DownloadFile... url={0}", this.DownloadURL );
					ProxyServerBase server = new ProxyServerBase();
					ProxyControl = new ProxyServerProgressControl( this, server, false, ProxyServerProgressControl.ProxyTypes.DownloadFile );		// false = use secure
					if( ProxyControl != null )
					{
						// A .cab link goes to the fixed installer path; anything else keeps its
						// file name under My Documents, so a link ending in /files/song.mp3
						// becomes \My Documents\song.mp3. With no slash, LastIndexOf gives -1, and
						// +1 makes the whole URL the file name.
						if( DownloadURL.EndsWith( ".cab" ) )
						{
							ProxyControl.LocalFile = @"\hmarkinst.cab";
						}
						else
						{
							ProxyControl.LocalFile = @"\My Documents\";
							ProxyControl.LocalFile += DownloadURL.Substring( DownloadURL.LastIndexOf('/')+1 );
						}
						ProxyControl.RemoteFile = DownloadURL;
						ProxyControl.Dock = DockStyle.Bottom;
						ProxyControl.ProxyRequestCompleted +=new ProxyRequestCompleted(ProxyControl_ProxyRequestCompleted_DownloadApp);
						ProxyControl.StartThread();
						this.Controls.Add( ProxyControl );
					}
				}
			}
		}
		/// <summary>
		/// Reads the server and file from the progress control, then removes and disposes it before
		/// acting. When not cancelled and data arrived, it parses the response and starts the
		/// installer if parsing succeeded, then closes with OK, which PurchaseForm_Closing allows
		/// from DownloadApp.
		/// </summary>
		private void ProxyControl_FreeDownloadRequestCompleted(object sender)
		{
			logger.entering("SyrafenPurchaseForm", "ProxyControl_FreeDownloadRequestCompleted");
			ProxyServerBase proxyServer = ProxyControl.ProxyServer;
			string localFile = ProxyControl.LocalFile;
			this.Controls.Remove( ProxyControl );
			ProxyControl.Dispose();
			ProxyControl = null;

			if( !Cancelled && proxyServer.dataStream != null )
			{
				bool ok = false;

				Cursor.Current = Cursors.WaitCursor;
				ok = proxyServer.ProcessResponse();
				Cursor.Current = Cursors.Default;
				if( ok )
				{
					StartInstall( localFile );
				}
				DialogResult = DialogResult.OK;			// close the dang app
			}
			else
				logger.warning("\tdownload cancelled");
		}
		/// <summary>
		/// Same cleanup for the paid download; here the installer starts whenever the download was
		/// not cancelled, with no check of the received data.
		/// </summary>
		private void ProxyControl_ProxyRequestCompleted_DownloadApp(object sender)
		{
			logger.entering("SyrafenPurchaseForm", "ProxyControl_ProxyRequestCompleted_DownloadApp");
			string localFile = ProxyControl.LocalFile;
			this.Controls.Remove( ProxyControl );
			ProxyControl.Dispose();
			ProxyControl = null;

			if( !Cancelled )
			{
				StartInstall( localFile );
				DialogResult = DialogResult.OK;			// close the dang app
			}
			else
				logger.warning("\tdownload cancelled");
		}
		/// <summary>
		/// Completion handler for a server request run through the progress control: it casts the
		/// control's server, cleans up, processes the response and returns to Review through
		/// DoTransaction.
		/// </summary>
		private void ProxyControl_ProxyRequestCompleted(object sender)
		{
			SupercallProxyServer proxyServer = (SupercallProxyServer)(object)ProxyControl.ProxyServer;

			// Cleanup.
			this.Controls.Remove( ProxyControl );
			ProxyControl.Dispose();
			ProxyControl = null;

			// Collect response from our server.
			proxyServer.ProcessResponse();

			// Do the Transaction!
			DoTransaction();
			// This routine will call subsequent dialogs.
		}

		/// <summary>
		/// Only .cab files are launched, and other downloads stay where they were saved. A launch
		/// failure is logged and leaves InstallProcess unchanged.
		/// </summary>
		private void StartInstall( string filename )
		{
			logger.entering("SyrafenPurchaseForm", "StartInstall", filename);

			if( filename.EndsWith( ".cab" ) )
			{
				try
				{
					InstallProcess = Process.Start( filename, string.Empty );
				}
				catch
				{
					logger.severe( "Process.Start exception" );
				}
			}
		}
		
		/// <summary>
		/// Shows the installer's main window again while its process is still running; does nothing
		/// before an install has started or after it has exited.
		/// </summary>
		public void ActivateInstall()
		{
			if( InstallProcess != null )
				if( !InstallProcess.HasExited )
					ShowWindow( InstallProcess.MainWindowHandle, 1 );
		}
	
		/// <summary>
		/// Reenters Review, then applies Utility.AddMenuHack to this form.
		/// </summary>
		private void DoTransaction()
		{
			SetViewType( ViewTypes.Review );
			Utility.AddMenuHack( this );
		}
		#endregion
		#region Overrides Command Bar Event, Form Close
		/// <summary>
		/// Moves focus to the command bar, then maps the clicked item's ID. Continue, TryAgain and
		/// Cancel reuse the menu handlers. ChangeInfo and PromoCode store the current view in
		/// ViewTypeReturn so the side trip comes back here, and ChangeInfo prefers shipping over
		/// email.
		/// </summary>
		private void CommandBar_CommandBarItemClicked(object sender, TuxedoCommandBarEventArgs e)
		{
			if( this.ActiveControl != this.CommandBar )
				ActiveControl = CommandBar;
			switch( e.Item.ID )
			{
				case CMDBAR_CONTINUE:
					menuItem_Continue_Click( null, null );
					break;

				case CMDBAR_TRYAGAIN:
					menuItem_TryAgain_Click( null, null );
					break;
			
				case CMDBAR_CANCEL:
					menuItem_Cancel_Click( null, null );
					break;

				case CMDBAR_CHANGEINFO:
					ViewTypeReturn = ViewType;
					if( ProductRequiresShipping )
					{
						SetViewType( ViewTypes.ShippingEntry );
					}
					else
					if( ProductRequiresEmail )
					{
						SetViewType( ViewTypes.EmailEntry );
					}
					break;

				case CMDBAR_PROMO:
					ViewTypeReturn = ViewType;
					SetViewType( ViewTypes.PromoCodeEntry );
					break;
			}
		}
		/// <summary>
		/// Closes with Cancel, which PurchaseForm_Closing does not intercept, so the wizard does
		/// not step.
		/// </summary>
		public override void CloseEx()
		{
			this.DialogResult = DialogResult.Cancel;
			base.CloseEx();
		}
		/// <summary>
		/// The wizard's forward engine: an OK result never closes the form by itself. Closing is
		/// cancelled first, and the current view chooses the next one; only TxFailed, TxSucceeded
		/// and DownloadApp clear the cancel. Any other DialogResult passes through and the form
		/// closes.
		/// </summary>
		private void PurchaseForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if( this.DialogResult == DialogResult.OK )
			{
				SupercallProxyServer spServer = null;
				e.Cancel = true;

				StringBuilder sb = null;
				switch( this.ViewType )
				{
					// Returns to ViewTypeReturn and clears it.
					case ViewTypes.InfoCorrect:
						// Must let "No"
						SetViewType( this.ViewTypeReturn );
						this.ViewTypeReturn = ViewTypes.NONE;
						break;

					case ViewTypes.ShippingEntry:
						// Must perform validation on required fields, except for shipAddress2
						rcShippingEntry.EndEditMode();
						// Every field except Address2 is required. Missing labels are joined with
						// semicolons; with city and zip empty, the text is the City string, ";",
						// the ZIPPostalCode string, ";". Any entry leads to MissingInfo, which
						// returns here.
						sb = new StringBuilder();
						if( rfShipFirstName.StrFieldValue.Trim().Length == 0 )
							sb.Append( SharedStrings.FirstName + ";");
						if( rfShipLastName.StrFieldValue.Trim().Length == 0 )
							sb.Append( SharedStrings.LastName + ";");
						if( rfShipAddress1.StrFieldValue.Trim().Length == 0 )
							sb.Append( SharedStrings.Address + ";");
						if( rfShipCity.StrFieldValue.Trim().Length == 0 )
							sb.Append( SharedStrings.City + ";");
						if( rfShipState.IntFieldValue == -1 )
							sb.Append( SharedStrings.State + ";");
						if( rfShipZip.StrFieldValue.Trim().Length == 0 )
							sb.Append( SharedStrings.ZIPPostalCode + ";");
						if( rfShipEmail.StrFieldValue.Trim().Length == 0 )
							sb.Append( SharedStrings.EMail + ";");
						if( sb.Length > 0 )
						{
							ViewTypeMissingInfoReturn = ViewTypes.ShippingEntry;
							ctrlMissingFields.MissingFields = sb.ToString();
							SetViewType( ViewTypes.MissingInfo );
						}
						else
						{
							// Account settings are written only after every check passes. The
							// verify view copies from the entry fields, so switching to it before
							// these assignments does not change what it shows.
							SetViewType( ViewTypes.ShippingVerify );	// move along
							AccountSettings.Email = rfShipEmail.StrFieldValue;
							AccountSettings.ShipAddress1 = rfShipAddress1.StrFieldValue;
							AccountSettings.ShipAddress2 = rfShipAddress2.StrFieldValue;
							AccountSettings.ShipCity = rfShipCity.StrFieldValue;
							AccountSettings.ShipState = rfShipState.StrFieldValue;
							AccountSettings.ShipZip = rfShipZip.StrFieldValue;
						}
						break;

					case ViewTypes.ShippingVerify:
						if( ViewTypeReturn != ViewTypes.NONE )
						{
							// Yes on the verify step returns to the saved view, or to Review when
							// none was saved.
							SetViewType( this.ViewTypeReturn );
							this.ViewTypeReturn = ViewTypes.NONE;
						}
						else
							SetViewType( ViewTypes.Review );	// cross fingers...
						break;

					case ViewTypes.EmailEntry:
						rcEMailEntry.EndEditMode();
						// Only the address must be non-empty; the verify step follows and the
						// address is stored at once.
						sb = new StringBuilder();
						if( rfEMailAddress.StrFieldValue.Trim().Length == 0 )
							sb.Append( SharedStrings.EMail + ";" );
						if( sb.Length > 0 )
						{
							ViewTypeMissingInfoReturn = ViewTypes.EmailEntry;
							ctrlMissingFields.MissingFields = sb.ToString();
							SetViewType( ViewTypes.MissingInfo );
						}
						else
						{
							SetViewType( ViewTypes.EmailVerify );		// move along
							AccountSettings.Email = rfEMailAddress.StrFieldValue;
						}
						break;

					case ViewTypes.EmailVerify:
						if( ViewTypeReturn != ViewTypes.NONE )
						{
							SetViewType( this.ViewTypeReturn );
							this.ViewTypeReturn = ViewTypes.NONE;
						}
						else
							SetViewType( ViewTypes.Review );	// cross fingers...
						break;

					case ViewTypes.PromoCodeEntry:
						rcPromoCodeEntry.EndEditMode();
						SetViewType( this.ViewTypeReturn );		// do not validate
						this.ViewTypeReturn = ViewTypes.NONE;
						break;

					// Goes back to the step whose validation failed.
					case ViewTypes.MissingInfo:
						SetViewType( this.ViewTypeMissingInfoReturn );
						break;

					case ViewTypes.Review:
						// Validates with the server only when there is something to check:
						// required email or shipping, or a promo code; otherwise the purchase
						// starts at once. On success the returned subtotal, tax, total and
						// discount replace the shown figures and Confirm opens; on an error a
						// message box appears and the view stays on Review.
						if( ProductRequiresEmail || ProductRequiresShipping || rfPromoCode.StrFieldValue != string.Empty )
						{
							spServer = new SupercallProxyServer( true );
							sb = new StringBuilder();
							logger.info( "Making SupercallValidatePurchase call..." );
							logger.log( Level.FINE, "\tEmail={0}\tShipAddress1={1}\tShipAddress2={2}\tShipCity={3}\tShipState={4}\tShipZip={5}\tShipPhone={6}\tPromoCode={7}",
								AccountSettings.Email,
								AccountSettings.ShipAddress1,
								AccountSettings.ShipAddress2,
								AccountSettings.ShipCity,
								AccountSettings.ShipState,
								AccountSettings.ShipZip,
								AccountSettings.ShipPhone,
								rfPromoCode.StrFieldValue );
							// Same pipe-joined layout as the purchase call in SetViewType.
							sb.Append( AccountSettings.Email );
							sb.Append( "|" );
							sb.Append( AccountSettings.ShipAddress1 );
							sb.Append( "|" );
							sb.Append( AccountSettings.ShipAddress2 );
							sb.Append( "|" );
							sb.Append( AccountSettings.ShipCity );
							sb.Append( "|" );
							sb.Append( AccountSettings.ShipState );
							sb.Append( "|" );
							sb.Append( AccountSettings.ShipZip );
							sb.Append( "|" );
							sb.Append( AccountSettings.ShipPhone );
							sb.Append( "|" );
							sb.Append( rfPromoCode.StrFieldValue );
							SupercallValidatePurchase scItem = new SupercallValidatePurchase( sb.ToString(), this.ProductID, PayWithPhoneBill );
							spServer.UseSecureConnection = true;
							spServer.Items.Add( scItem );
							Cursor.Current = Cursors.WaitCursor;
							// vt starts as the current view, so a failed validation leaves the
							// form where it is; when ProcessResponse fails with no message,
							// nothing is shown.
							ViewTypes vt = this.ViewType;
							spServer.Process( false );
							if( spServer.ProcessResponse() )
							{
								if( scItem.ErrorMsg == string.Empty )
								{
									ctrlReviewConfirmation.Price = scItem.SubTotal;
									ctrlReviewConfirmation.Tax = scItem.Tax;
									ctrlReviewConfirmation.Total = scItem.Total;
									ctrlReviewConfirmation.PromoDiscount = scItem.Discount;
									vt = ViewTypes.Confirm;
								}
							}
							Cursor.Current = Cursors.Default;
							if( scItem.ErrorMsg != string.Empty )
							{
								MessageBox.Show( scItem.ErrorMsg );
							}
							if( vt != this.ViewType )
							{
								SetViewType( vt );
							}
						}
						else
							SetViewType( ViewTypes.ProcessingTx );
						break;

					case ViewTypes.Confirm:
						// Confirm has already been priced, so it goes straight to the purchase.
						SetViewType( ViewTypes.ProcessingTx );
						break;

					case ViewTypes.TxFailed:
						e.Cancel = false;			// close the dang app
						break;

					case ViewTypes.TxSucceeded:
						// Channel purchases save the channel cache before the form closes.
						if( FormPurchaseMode == PurchaseMode.Channels )
						{
							ChannelManagement.SaveToCache();
						}
						e.Cancel = false;			// close the dang app
						break;

					case ViewTypes.DownloadApp:
						e.Cancel = false;			// close the dang app
						break;
				}
			}
		}

		/// <summary>
		/// KeyPreview lets the form see keys first. Arrow keys move inside the active control; when
		/// it cannot move, focus jumps between the view and the command bar: Down at the bottom
		/// goes to the bar, Up from the bar returns to the view, and Left or Right switch between
		/// them. Return triggers the control's action; other keys go to HandleKey.
		/// </summary>
		private void PurchaseForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if( e.KeyCode == Keys.Up )
			{
				bool result = ActiveControl.MoveUp();
				if( result == false && this.ActiveControl == this.CommandBar )
				{
					SetActiveControlByViewType();
				}
			}
			else
			if( e.KeyCode == Keys.Down )
			{
				bool result = ActiveControl.MoveDown();
				if( result == false && this.ActiveControl != this.CommandBar )
					ActiveControl = CommandBar;
			}
			else
			if( e.KeyCode == Keys.Left )
			{
				if( !ActiveControl.MoveLeft(false) )
				{
					if( this.ActiveControl != this.CommandBar )
						ActiveControl = CommandBar;
					else
						SetActiveControlByViewType();
				}
			}
			else
			if( e.KeyCode == Keys.Right )
			{
				if( !ActiveControl.MoveRight(false) )
				{
					if( this.ActiveControl != this.CommandBar )
						ActiveControl = CommandBar;
					else
						SetActiveControlByViewType();
				}
			}
			else
			if( e.KeyCode == Keys.Return )
			{
				ActiveControl.Action();
			}
			else
				ActiveControl.HandleKey( e );
		}
		#endregion
		#region Menu Item Event Handlers
		private void menuItem_Download_Click(object sender, EventArgs e)
		{
			SetViewType( ViewTypes.DownloadApp );
		}
		/// <summary>
		/// Stops any running download without asking and closes with OK, which PurchaseForm_Closing
		/// then handles for the current view.
		/// </summary>
		private void menuItemClose_Click(object sender, System.EventArgs e)
		{
			Cancelled = true;
			if( ProxyControl != null )
			{
				ProxyControl.CancelRequest();
			}
			DialogResult = DialogResult.OK;			// close the dang app
		}
		/// <summary>
		/// Continue, OK, Yes and Purchase only raise an OK close; PurchaseForm_Closing decides what
		/// that means for the current view.
		/// </summary>
		private void menuItem_Continue_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.OK;			// close the dang app
		}
		private void menuItem_OK_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.OK;			// close the dang app
		}
		/// <summary>
		/// Asks for confirmation; on Yes it marks the form cancelled, stops any running download
		/// and closes with Cancel, which Closing does not intercept.
		/// </summary>
		private void menuItem_Cancel_Click(object sender, System.EventArgs e)
		{
			DialogResult response = MessageBox.Show( SharedStrings.CancelThisOrder, SharedStrings.ConfirmCancel, MessageBoxButtons.YesNo,
				MessageBoxIcon.Question,MessageBoxDefaultButton.Button1);
			if( response == DialogResult.Yes )
			{
				Cancelled = true;
				if( ProxyControl != null )
				{
					ProxyControl.CancelRequest();
				}
				DialogResult = DialogResult.Cancel;			// close the dang app
			}
		}
		/// <summary>
		/// Reruns the purchase with the values currently stored.
		/// </summary>
		private void menuItem_TryAgain_Click(object sender, System.EventArgs e)
		{
			SetViewType( ViewTypes.ProcessingTx );
		}
		private void menuItem_Purchase_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.OK;			// close the dang app
		}
		private void menuItem_No_Click(object sender, System.EventArgs e)
		{
			// Goes to the view saved in ViewTypeMissingInfoReturn, which only the
			// failed-validation paths in PurchaseForm_Closing set.
			SetViewType( ViewTypeMissingInfoReturn );
		}
		private void menuItem_Yes_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.OK;			// close the dang app
		}
		#endregion
		private void ctrlMissingFields_Click(object sender, EventArgs e)
		{

		}
	}
}
