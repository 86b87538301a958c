using System;
using System.Drawing;
using System.Windows.Forms;

using RalleNix.Interfaces;
using RalleNix.Miscellaneous;
using RalleNix.Data;

namespace Maps.Controls
{
	/// <summary>
	/// Scrolling view of the map image, drawn from its top left corner. The keypad scrolls it a
	/// page at a time in each direction.
	/// </summary>
	public class ImageViewerControl : System.Windows.Forms.UserControl, ISupportTabbing
	{
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// The 1x1 panel sits at the image's bottom right corner so AutoScroll sizes its scroll
		/// range from it.
		/// </summary>
		private Panel hiddenPanel = new Panel();
		private DBGraphics memGraphics = new DBGraphics();
		private Image image;

		public ImageViewerControl()
		{
			InitializeComponent();

			hiddenPanel.Location = new Point(0, 0);
			hiddenPanel.Size = new Size(1, 1);
			this.Controls.Add(hiddenPanel);

			this.AutoScroll = true;
		}

		/// <summary>
		/// A new image is shown from its top left corner.
		/// </summary>
		public Image Image
		{
			get { return image; }
			set
			{
				image = value;
				this.AutoScrollPosition = new Point(0, 0);
				if (image != null)
					hiddenPanel.Location = new Point(image.Width - 1, image.Height - 1);
				else
					hiddenPanel.Location = new Point(0, 0);
				Invalidate();
			}
		}

		/// <summary>
		/// Left empty because OnPaint fills the whole client area itself.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			memGraphics.CreateDoubleBuffer(e.Graphics, ClientRectangle.Width, ClientRectangle.Height);
			Graphics g = e.Graphics;
			if (memGraphics.CanDoubleBuffer())
				g = memGraphics.g;

			g.FillRectangle(Constants.WhiteBrush, 0, 0, this.ClientRectangle.Width, this.ClientRectangle.Height);

			// The scroll position is zero or negative, so scrolling moves the image up and left.
			if (image != null)
				g.DrawImage(image, this.AutoScrollPosition.X, this.AutoScrollPosition.Y);

			if (memGraphics.CanDoubleBuffer())
				memGraphics.Render(e.Graphics);
		}

		#region ISupportTabbing Members

		/// <summary>
		/// Each move pages by the client size less 20 pixels. AutoScrollPosition reads back
		/// negative, is set positive and clamps at the ends, so an unchanged value means the edge
		/// was already reached and the form may pass focus on.
		/// </summary>
		public bool MoveDown()
		{
			int iScr = AutoScrollPosition.Y;
			AutoScrollPosition = new Point(Math.Abs(AutoScrollPosition.X), Math.Abs(iScr) + ClientRectangle.Height - 20);
			return AutoScrollPosition.Y != iScr;
		}

		public bool MoveUp()
		{
			int iScr = AutoScrollPosition.Y;
			AutoScrollPosition = new Point(Math.Abs(AutoScrollPosition.X), Math.Abs(iScr) - (ClientRectangle.Height - 20));
			return AutoScrollPosition.Y != iScr;
		}

		public bool MoveLeft(bool bRocker)
		{
			int iScr = AutoScrollPosition.X;
			AutoScrollPosition = new Point(Math.Abs(iScr) - (ClientRectangle.Width - 20), Math.Abs(AutoScrollPosition.Y));
			return AutoScrollPosition.X != iScr;
		}

		public bool MoveRight(bool bRocker)
		{
			int iScr = AutoScrollPosition.X;
			AutoScrollPosition = new Point(Math.Abs(iScr) + ClientRectangle.Width - 20, Math.Abs(AutoScrollPosition.Y));
			return AutoScrollPosition.X != iScr;
		}

		public bool Action()
		{
			return false;
		}

		public bool SetFocus()
		{
			return true;
		}

		public bool LoseFocus()
		{
			return true;
		}

		public bool HandleKey(KeyEventArgs e)
		{
			return false;
		}

		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (memGraphics != null)
			{
				memGraphics.Dispose();
				memGraphics = null;
			}

			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
		}
		#endregion
	}
}
