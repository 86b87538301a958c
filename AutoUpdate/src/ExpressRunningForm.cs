/*
 * Shows a modal countdown dialog before an auto update. Continue, or the countdown reaching zero,
 * returns OK, and Cancel returns Cancel. Program.CloseRunningPrograms shows it once and closes the
 * suite's windows only on OK.
 */
using System;
using System.Windows.Forms;


namespace AutoUpdate
{
    public class ExpressRunningForm : Form
    {
        private System.ComponentModel.IContainer components;

        private MainMenu mainMenu1;

        private MenuItem menuItem1;
        private MenuItem menuItem2;
        private Label label1;
        private Label label2;
        private Timer timer1;
        /// <summary>
        /// Starts at the same 15 that label2's designer text shows until the first tick.
        /// </summary>
        int secondsRemaining = 15;


        public ExpressRunningForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs every 1000 ms. The first tick shows 14, and the text turns red at 5. At 0 the timer
        /// stops, and setting DialogResult closes the modal dialog with OK.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            secondsRemaining--;
            
            label2.Text = "Auto-Update automatically launches in " + secondsRemaining.ToString()+" seconds.";

            if (secondsRemaining==5)
            {
                label2.ForeColor = System.Drawing.Color.Red;
            }
            if (secondsRemaining == 0)
            {
                timer1.Enabled = false;
                timer1.Dispose();
                this.DialogResult = DialogResult.OK;
            }
            
        }

        private void menuItem1_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
        }

        private void menuItem2_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        #region Windows Form Designer generated code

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
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            this.mainMenu1.MenuItems.Add(this.menuItem2);
            // 
            // menuItem1
            // 
            this.menuItem1.Text = "Continue";
            this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Text = "Cancel";
            this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
            // 
            // label1
            // 
            this.label1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.label1.Location = new System.Drawing.Point(0, 48);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(240, 220);
            this.label1.Text = "An auto update is scheduled to run at this time. Select Continue to close DraroDor" +
                " and proceed with the Auto-Update.";
            // 
            // label2
            // 
            this.label2.Dock = System.Windows.Forms.DockStyle.Top;
            this.label2.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label2.Location = new System.Drawing.Point(0, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(240, 48);
            this.label2.Text = "Auto-Update automatically launches in 15 seconds.";
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 1000;
            this.timer1.Tick += new EventHandler(timer1_Tick);
            // 
            // ExpressRunningForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Menu = this.mainMenu1;
            this.Name = "ExpressRunningForm";
            this.Text = "Auto-Updates";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
