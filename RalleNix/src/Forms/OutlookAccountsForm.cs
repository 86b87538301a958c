using System;
using System.Drawing;
using System.Windows.Forms;

using RalleNix;
using RalleNix.Data;
using RalleNix.Miscellaneous;
using RalleNix.Controls;
using RalleNix.Handler_Support;
using Microsoft.WindowsMobile;
using Microsoft.WindowsMobile.PocketOutlook;
using Microsoft.WindowsMobile.Forms;

#if (!SMARTPHONE)
#else
#endif

namespace RalleNix.Forms
{
	/// <summary>
	/// SmartPhone form containing a <see cref="RenderedListControl"/> to choose an email account.
	/// </summary>
	public class OutlookAccountsForm : RalleNix.Forms.BaseForm
	{
		#region Private Data Members
		
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MainMenu mainMenu1;
		private RalleNix.Controls.TitleBar titleBar1;
		private RalleNix.Controls.RenderedListControl rlEMailAccounts;
		private System.Windows.Forms.MenuItem menuOK;
		private System.Windows.Forms.MenuItem menuCancel;

		#endregion

		#region Public Props

		public string AccountName
		{
			get {return Handler.SelectedItem.Name;}
		}

		#endregion

		#region Public Data Members
		
		/// <summary>
		/// RenderedListControlHandler to supply the Control with the accounts info.
		/// </summary>
		public RalleNix.Handler_Support.OutlookAccountHandler Handler = new RalleNix.Handler_Support.OutlookAccountHandler();

		#endregion

		#region Code

		/// <summary>
		/// Constructor.
		/// </summary>
		public OutlookAccountsForm()
		{
			// Required designer variable.
			InitializeComponent();

			// Set up local stuff.
			LocalizeForm();
			
			// connect handler
			rlEMailAccounts.SupportRenderedListHandler = Handler;
			rlEMailAccounts.SetFocus();
			
			this.ActiveControl = rlEMailAccounts;		
			
			// hook-up events
			rlEMailAccounts.ListItemSelected += new ListItemSelected(rlEMailAccounts_ListItemSelected);

			titleBar1.Height = Constants.FontTallHeight + Configuration.ScaleY(2);

			InitializeTitleBarCommandBar((RalleNix.Controls.TuxedoCommandBar)null, titleBar1.Title);

		} // end constructor

		/// <summary>
		/// Localize the strings on the form.
		/// </summary>
		private void LocalizeForm()
		{
			titleBar1.Title = SharedStrings.EMailAccounts;
			menuOK.Text = SharedStrings.OK;
			menuCancel.Text = SharedStrings.Cancel;
		} // end LocalizeForm

		#endregion

		#region Event Handlers	
		
		/// <summary>
		/// Accept the dialog when an account is selected in the list.
		/// </summary>

		private void rlEMailAccounts_ListItemSelected(object sender, RenderedListEventArgs e)
		{
			DialogResult = DialogResult.OK;			
		} // end rlEMailAccounts_ListItemSelected
		
		private void menuOK_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = System.Windows.Forms.DialogResult.OK;
		}
		
		private void menuCancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		}
		
		private void OutlookAccountsForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if(e.KeyCode == Keys.Up)
			{
				this.ActiveControl.MoveUp();
			}
			if(e.KeyCode == Keys.Down)
			{
				this.ActiveControl.MoveDown();
			}
			if(e.KeyCode == Keys.Left)
			{
				this.ActiveControl.MoveLeft(false);
			}
			if(e.KeyCode == Keys.Right)
			{
				this.ActiveControl.MoveRight(false);
			}
			if(e.KeyCode == Keys.Return)
			{
				this.ActiveControl.Action();
			}			
		}

		#endregion

		#region Component Designer Code
		
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuOK = new System.Windows.Forms.MenuItem();
			this.menuCancel = new System.Windows.Forms.MenuItem();
			this.titleBar1 = new RalleNix.Controls.TitleBar();
			this.rlEMailAccounts = new RalleNix.Controls.RenderedListControl();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuOK);
			this.mainMenu1.MenuItems.Add(this.menuCancel);
			// 
			// menuOK
			// 
			this.menuOK.Click += new System.EventHandler(this.menuOK_Click);
			// 
			// menuCancel
			// 
			this.menuCancel.Click += new System.EventHandler(this.menuCancel_Click);
			// 
			// titleBar1
			// 
			this.titleBar1.Dock = System.Windows.Forms.DockStyle.Top;
			this.titleBar1.Name = "titleBar1";
			this.titleBar1.TabIndex = 0;
			// 
			// rlEMailAccounts
			// 
			this.rlEMailAccounts.Dock = System.Windows.Forms.DockStyle.Fill;
			this.rlEMailAccounts.Name = "rlEMailAccounts";
			this.rlEMailAccounts.TabIndex = 1;
			// 
			// OutlookAccountsForm
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 294);
			this.Controls.Add(this.rlEMailAccounts);
			this.Controls.Add(this.titleBar1);
			this.KeyPreview = true;
			this.Location = new System.Drawing.Point(0, 0);
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Name = "OutlookAccountsForm";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OutlookAccountsForm_KeyDown);
			this.ResumeLayout(false);
		}
		#endregion		
	} // end class
} // end namespace
