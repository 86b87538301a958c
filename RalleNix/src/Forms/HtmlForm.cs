/*
 * Shows a web page in a WebBrowser that fills the form, with a single Back menu item that closes
 * the form. Callers set URL, and optionally FormTitle, before the form loads. On Load, a non-empty
 * URL is logged and navigated to. On every resize, the title becomes FormTitle, or the application
 * name if FormTitle is empty. Activation and deactivation toggle the app-wide active flag.
 */
using System;
using System.Windows.Forms;

namespace RalleNix.Forms
{
    public class HtmlForm : BaseForm
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.WebBrowser webBrowser;
        private System.Windows.Forms.MenuItem menuItemBack;

        public string URL = String.Empty;
        public string FormTitle = string.Empty;

        public HtmlForm()
		{
			InitializeComponent();
			LocalizeForm();
		}

		private void LocalizeForm()
		{
			this.menuItemBack.Text = Data.SharedStrings.Back;
		}
		private void HtmlForm_Activated(object sender, EventArgs e)
		{
			Miscellaneous.Configuration.IsAppActive = true;
		}

		private void HtmlForm_Deactivate(object sender, EventArgs e)
		{
			Miscellaneous.Configuration.IsAppActive = false;
		}

		private void HtmlForm_Load(object sender, EventArgs e)
		{
			if (URL != String.Empty)
			{
                util.logging.Logger.global.log(util.logging.Level.INFO, "HtmlForm_Load, url={0}"
                    , URL);				
                // new Uri throws UriFormatException for a relative or malformed string, so URL
                // must be absolute.
                Uri uri = new Uri(URL);
                this.webBrowser.Url = uri;
				return;
			}
			
		}

		private void HtmlForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
 
		}

		private void HtmlForm_KeyDown(object sender, KeyEventArgs e)
		{
			// No case sets Handled, so these keys still reach the browser control after the form
			// previews them.
			switch (e.KeyCode)
			{
				case System.Windows.Forms.Keys.Up:
					break;				

				case System.Windows.Forms.Keys.Down:
					break;

				case System.Windows.Forms.Keys.Enter:
					break;
			}
		}

        protected override void OnResize(EventArgs e)
        {
            // Because the title is set on resize rather than in the constructor, a FormTitle
            // assigned after construction still takes effect.
            if (FormTitle != String.Empty)
            {
                this.Text = FormTitle;
            }
            else
            {
                this.Text = BaseForm.ApplicationName;
            }
            base.OnResize(e);
        }
        private void menuItemBack_Click(object sender, EventArgs e)
        {
            Close();
        }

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
            this.webBrowser = new System.Windows.Forms.WebBrowser();
            this.menuItemBack = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItemBack);
            // 
            // webBrowser
            // 
            this.webBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser.Location = new System.Drawing.Point(0, 0);
            this.webBrowser.Name = "webBrowser";
            this.webBrowser.Size = new System.Drawing.Size(240, 268);
            // 
            // menuItemBack
            // 
            this.menuItemBack.Text = "Back";
            this.menuItemBack.Click += new System.EventHandler(this.menuItemBack_Click);
            // 
            // HtmlForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.webBrowser);
            this.KeyPreview = true;
            this.Menu = this.mainMenu1;
            this.Name = "HtmlForm";
            this.Text = "HtmlForm";
            this.Deactivate += new System.EventHandler(this.HtmlForm_Deactivate);
            this.Load += new System.EventHandler(this.HtmlForm_Load);
            this.Activated += new System.EventHandler(this.HtmlForm_Activated);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.HtmlForm_Closing);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.HtmlForm_KeyDown);
            this.ResumeLayout(false);
        }
	}
}
