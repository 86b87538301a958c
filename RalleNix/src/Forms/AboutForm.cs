/*
 * Shows an about screen that fills the form with an AboutControl and offers Done and License menu
 * items. While the form is active it hides the form that opened it and sets the app-wide active
 * flag, and closing it makes that parent visible again. KeyPreview is on, so the form sees Up and
 * Down first and passes them to the active control.
 */
using System;
using System.Windows.Forms;

namespace RalleNix.Forms
{
	class AboutForm : BaseForm
	{
		protected AboutControl aboutControl;
		protected BaseForm ParentForm;

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuClose;
		private System.Windows.Forms.MenuItem menuLicense;

		public AboutForm(BaseForm parent)
		{
			InitializeComponent();
			LocalizeForm();

			ParentForm = parent;
			// The control is built after InitializeComponent and added here. With Dock set to
			// Fill, the Location and Size below are only starting values.
			this.aboutControl = new AboutControl();
			this.aboutControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.aboutControl.Location = new System.Drawing.Point(0, 30);
			this.aboutControl.Name = "aboutControl1";
			this.aboutControl.Size = new System.Drawing.Size(240, 290);
			this.aboutControl.TabIndex = 1;
			this.Controls.Add(this.aboutControl);
			this.ActiveControl = this.aboutControl;
		}

		private void LocalizeForm()
		{
			// The designer leaves both menu texts empty, so the visible labels come only from the
			// shared strings set here.
			this.menuClose.Text = Data.SharedStrings.Done;
			this.menuLicense.Text = Data.SharedStrings.License;
		}
		private void AboutForm_Activated(object sender, EventArgs e)
		{
			Miscellaneous.Configuration.IsAppActive = true;
			// Activated fires again each time this form returns to the front, so the parent is
			// hidden again every time.
			if (ParentForm != null)
				ParentForm.Visible = false;
		}

		private void AboutForm_Deactivate(object sender, EventArgs e)
		{
			Miscellaneous.Configuration.IsAppActive = false;
		}

		private void AboutForm_Load(object sender, EventArgs e)
		{
			Miscellaneous.Utility.AddMenuHack(this);
		}

		private void AboutForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (ParentForm != null)
				ParentForm.Visible = true;
		}

		private void AboutForm_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Up )
				ActiveControl.MoveUp();

			if ( e.KeyCode == Keys.Down )
				ActiveControl.MoveDown();
		}

		private void menuClose_Click(object sender, EventArgs e)
		{
			Close();
		}

		#region Ressource strings

		private void menuLicense_Click(object sender, System.EventArgs e)
		{
			Miscellaneous.Utility.ShowEULA();
            // Brings this form back to the front once the license display returns.
            this.Activate();
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuClose = new System.Windows.Forms.MenuItem();
			this.menuLicense = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuClose);
			this.mainMenu1.MenuItems.Add(this.menuLicense);
			// 
			// menuClose
			// 
			this.menuClose.Text = "";
			this.menuClose.Click += new System.EventHandler(this.menuClose_Click);
			// 
			// menuLicense
			// 
			this.menuLicense.Text = "";
			this.menuLicense.Click += new System.EventHandler(this.menuLicense_Click);
			// 
			// AboutForm
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 320);
			this.KeyPreview = true;
			this.Location = new System.Drawing.Point(0, 0);
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Name = "AboutForm";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.AboutForm_KeyDown);
			this.Load += new System.EventHandler(this.AboutForm_Load);
			this.Activated += new System.EventHandler(this.AboutForm_Activated);
			this.Deactivate += new System.EventHandler(this.AboutForm_Deactivate);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.AboutForm_Closing);
			this.ResumeLayout(false);
		}
	}
}
