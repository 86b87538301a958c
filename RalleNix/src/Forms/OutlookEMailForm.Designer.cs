using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using Microsoft.WindowsMobile.Forms;
using Microsoft.WindowsMobile.Status;
using Microsoft.WindowsMobile.Telephony;
using Microsoft.WindowsMobile.PocketOutlook;
using System.ComponentModel;

using RalleNix.Miscellaneous;
using RalleNix.Data;
using RalleNix.Controls;
using RalleNix.Handler_Support;

namespace RalleNix.Forms
{
    public class OutlookEMailForm : BaseForm
    {
        private System.ComponentModel.IContainer components;
        private MainMenu mainMenu1;
        private MenuItem menuSend;
        private MenuItem menuItem2;
        private MenuItem menuCancel;
        private MenuItem menuItem4;
        private MenuItem menuFromContacts;
        private Panel panel1;
        private TitleBar titleBar1;
        private RalleNix.Controls.DataEntry.RenderedControl rcForm;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuSend = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuCancel = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.menuFromContacts = new System.Windows.Forms.MenuItem();
            this.panel1 = new System.Windows.Forms.Panel();
            this.rcForm = new RalleNix.Controls.DataEntry.RenderedControl();
            this.titleBar1 = new RalleNix.Controls.TitleBar();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuSend);
            this.mainMenu1.MenuItems.Add(this.menuItem2);
            // 
            // menuSend
            // 
            this.menuSend.Click += new System.EventHandler(this.menuSend_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.MenuItems.Add(this.menuCancel);
            this.menuItem2.MenuItems.Add(this.menuItem4);
            this.menuItem2.MenuItems.Add(this.menuFromContacts);
            // 
            // menuCancel
            // 
            this.menuCancel.Click += new System.EventHandler(this.menuCancel_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.Text = "-";
            // 
            // menuFromContacts
            // 
            this.menuFromContacts.Click += new System.EventHandler(this.menuFromContacts_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.rcForm);
            this.panel1.Controls.Add(this.titleBar1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 30);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(240, 264);
            // 
            // rcForm
            // 
            this.rcForm.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rcForm.Location = new System.Drawing.Point(0, 24);
            this.rcForm.Name = "rcForm";
            this.rcForm.Size = new System.Drawing.Size(240, 240);
            this.rcForm.TabIndex = 1;
            // 
            // titleBar1
            // 
            this.titleBar1.Dock = System.Windows.Forms.DockStyle.Top;
            this.titleBar1.Location = new System.Drawing.Point(0, 0);
            this.titleBar1.Name = "titleBar1";
            this.titleBar1.Size = new System.Drawing.Size(240, 24);
            this.titleBar1.TabIndex = 0;
            // 
            // OutlookEMailForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.Controls.Add(this.panel1);
            this.KeyPreview = true;
            this.Location = new System.Drawing.Point(0, 0);
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "OutlookEMailForm";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Closing += new System.ComponentModel.CancelEventHandler(this.OutlookEMailForm_Closing);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OutlookEMailForm_KeyDown);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
        #region Variable Declarations
        public RalleNix.Controls.DataEntry.RenderedField rfTo = new RalleNix.Controls.DataEntry.RenderedField("email", ExpressSettings.DefaultEMail, 0,
            string.Format("{0}:", SharedStrings.To));

        public OutlookEMailForm()
        {
            Initialize(string.Empty);
        }

        public OutlookEMailForm(string title)
        {
            Initialize(title);
        }

        private void Initialize(string title)
        {
            InitializeComponent();
            LocalizeForm();

            rfTo.Required = true;
            rcForm.AddField(rfTo);

            if (title != string.Empty)
                titleBar1.Title = title;
            titleBar1.Height = Constants.FontTallHeight + Configuration.ScaleY(2);
            InitializeTitleBarCommandBar(null, SharedStrings.EMail);

            ActiveControl = rcForm;
        }
        #endregion

		#region Form Events & Core Methods
		private void LocalizeForm()
		{
			#region titleBar1
			titleBar1.Title = SharedStrings.EMailStory;
			#endregion
			#region menuSend
			menuSend.Text = SharedStrings.Done;
			#endregion
			#region menuItem2
			menuItem2.Text = SharedStrings.Menu;
			#endregion
			#region menuCancel
			menuCancel.Text = SharedStrings.Cancel;
			#endregion
			#region menuFromContacts
			menuFromContacts.Text = SharedStrings.FromContacts;
			#endregion
		}

        private void menuSend_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

        private void menuCancel_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }


        public override void CloseEx()
        {
            DialogResult = DialogResult.Cancel;
            base.CloseEx();
        }

        #endregion

        private void OutlookEMailForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            rcForm.EndEditMode();

            // we need to ensure that we have a recipients
            if (DialogResult == DialogResult.OK)
            {
                // if we do not have a recipient, display an error
                if (rfTo.StrFieldValue.Trim().Length == 0)
                {
                    MessageBox.Show(SharedStrings.RecipientMsg, "Express");
                    e.Cancel = true;
                }
            }
        }

        private void OutlookEMailForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Up) ActiveControl.MoveUp();
            if (e.KeyCode == Keys.Down) ActiveControl.MoveDown();
            if (e.KeyCode == Keys.Left) ActiveControl.MoveLeft(false);
            if (e.KeyCode == Keys.Right) ActiveControl.MoveRight(false);
            if (e.KeyCode == Keys.Enter) ActiveControl.Action();
        }

        private void menuFromContacts_Click(object sender, System.EventArgs e)
        {
            rcForm.EndEditMode();

            ChooseContactDialog ccd = new ChooseContactDialog();
            ccd.Title = SharedStrings.SelectRecipient;
            ccd.RequiredProperties = new ContactProperty[] { ContactProperty.Email1Address };

            if (ccd.ShowDialog() == DialogResult.OK)
            {
                if (ccd.SelectedContact != null)
                {
                    if (rfTo.StrFieldValue.Length > 0)
                        rfTo.StrFieldValue += ";" + ccd.SelectedPropertyValue;
                    else
                        rfTo.StrFieldValue += ccd.SelectedPropertyValue;

                    rcForm.Invalidate();
                }
            }
            this.Activate();
        }
    }
}
