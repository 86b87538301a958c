using RalleNix.Controls;

namespace RalleNix.Forms
{
    partial class UpgradeForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
            this.menuOK = new System.Windows.Forms.MenuItem();
            this.menuItemExit = new System.Windows.Forms.MenuItem();
            this.rcCarrier = new RalleNix.Controls.DataEntry.RenderedControl();
            this.rcTermsAndConditions = new RalleNix.Controls.DataEntry.RenderedControl();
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
            // rcCarrier
            // 
            this.rcCarrier.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rcCarrier.Location = new System.Drawing.Point(0, 30);
            this.rcCarrier.Name = "rcCarrier";
            this.rcCarrier.Size = new System.Drawing.Size(240, 264);
            this.rcCarrier.TabIndex = 2;
            // 
            // rcTermsAndConditions
            // 
            this.rcTermsAndConditions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rcTermsAndConditions.Location = new System.Drawing.Point(0, 30);
            this.rcTermsAndConditions.Name = "rcTermsAndConditions";
            this.rcTermsAndConditions.Size = new System.Drawing.Size(240, 264);
            this.rcTermsAndConditions.TabIndex = 1;
            // 
            // UpgradeForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.Controls.Add(this.rcCarrier);
            this.Controls.Add(this.rcTermsAndConditions);
            this.KeyPreview = true;
            this.Location = new System.Drawing.Point(0, 0);
            this.Menu = this.mainMenu1;
            this.Name = "UpgradeForm";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.TermsConditionsForm_Load);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.UpgradeForm_Closing);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TermsConditionsForm_KeyDown);
            this.ResumeLayout(false);

        }
        #endregion

        private System.Windows.Forms.MainMenu mainMenu1;
        private RalleNix.Controls.DataEntry.RenderedControl rcTermsAndConditions;
        private RalleNix.Controls.DataEntry.RenderedControl rcCarrier;
        private System.Windows.Forms.MenuItem menuOK;
        private System.Windows.Forms.MenuItem menuItemExit;
        private RalleNix.Controls.DataEntry.RenderedComboBox rfCarrier;
    }
}
