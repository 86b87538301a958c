using System;
using System.Drawing;
using System.Windows.Forms;

namespace RalleNix.Forms
{
	/// <summary>
	/// Full-screen view of one picture with its caption above and its credit below, scrolled with
	/// Up and Down. The parent form is hidden while this one is active and shown again when it
	/// closes; Back closes it.
	/// </summary>
	public class ImageViewerForm : BaseForm
	{
		protected BaseForm ParentForm;
		/// <summary>
		/// The catalog's scrolling picture view; with no catalog item set it draws Caption in
		/// place of the item's name.
		/// </summary>
		private CatalogImageViewer viewerImage;

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuBack;

		public ImageViewerForm(BaseForm parent)
		{
			InitializeComponent();
			LocalizeForm();

			ParentForm = parent;
			this.ActiveControl = this.viewerImage;
		}

		public Image Image
		{
			get { return viewerImage.Image; }
			set { viewerImage.Image = value; }
		}

		public string Caption
		{
			get { return viewerImage.Caption; }
			set { viewerImage.Caption = value; }
		}

		public string Credit
		{
			get { return viewerImage.Credit; }
			set { viewerImage.Credit = value; }
		}

		private void LocalizeForm()
		{
			this.menuBack.Text = Data.SharedStrings.Back;
		}

		private void ImageViewerForm_Activated(object sender, EventArgs e)
		{
			Miscellaneous.Configuration.IsAppActive = true;
			if (ParentForm != null)
				ParentForm.Visible = false;
		}

		private void ImageViewerForm_Deactivate(object sender, EventArgs e)
		{
			Miscellaneous.Configuration.IsAppActive = false;
		}

		private void ImageViewerForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (ParentForm != null)
				ParentForm.Visible = true;
		}

		private void ImageViewerForm_KeyDown(object sender, KeyEventArgs e)
		{
			// KeyPreview lets the form see Up and Down first and pass them to the viewer.
			if (e.KeyCode == Keys.Up)
				ActiveControl.MoveUp();

			if (e.KeyCode == Keys.Down)
				ActiveControl.MoveDown();
		}

		private void menuBack_Click(object sender, EventArgs e)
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
			this.menuBack = new System.Windows.Forms.MenuItem();
			this.viewerImage = new RalleNix.Forms.CatalogImageViewer();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuBack);
			// 
			// menuBack
			// 
			this.menuBack.Text = "";
			this.menuBack.Click += new System.EventHandler(this.menuBack_Click);
			// 
			// viewerImage
			// 
			this.viewerImage.Dock = System.Windows.Forms.DockStyle.Fill;
			this.viewerImage.Location = new System.Drawing.Point(0, 0);
			this.viewerImage.Name = "viewerImage";
			this.viewerImage.Size = new System.Drawing.Size(240, 294);
			// 
			// ImageViewerForm
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(240, 294);
			this.Controls.Add(this.viewerImage);
			this.KeyPreview = true;
			this.Location = new System.Drawing.Point(0, 0);
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Name = "ImageViewerForm";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ImageViewerForm_KeyDown);
			this.Activated += new System.EventHandler(this.ImageViewerForm_Activated);
			this.Deactivate += new System.EventHandler(this.ImageViewerForm_Deactivate);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.ImageViewerForm_Closing);
			this.ResumeLayout(false);
		}
	}
}
