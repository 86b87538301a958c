/*
 * Draws a check box by hand: a checked or unchecked bitmap, then the Message text, with a black
 * rectangle around the text when CtrlFocused is set. Painting goes through a DBGraphics off-screen
 * buffer when one is available. Both bitmaps are loaded from disk on the first paint and freed in
 * Dispose.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using RalleNix.Miscellaneous;

namespace RalleNix.Controls.DataEntry
{
	public class ExpressCheckBox : UserControl
	{
		protected Image imgOn;
		protected Image imgOff;
		protected bool bImagesLoaded = false;
		protected bool _Checked = false;
		public bool _Focused = false;

		/// <summary>
		/// Both setters call Invalidate so a change of state is repainted.
		/// </summary>
		public bool Checked { get { return _Checked; } set { _Checked = value; Invalidate(); } }
		public bool CtrlFocused { get { return _Focused; } set { _Focused = value; Invalidate(); } }



		protected DBGraphics memGraphics = new DBGraphics();

		public string Message = String.Empty;

		public ExpressCheckBox()
		{
		}

		public void Focus()
		{
			CtrlFocused = true;
			base.Focus();
		}

		public void KillFocus()
		{
			CtrlFocused = false;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (imgOn != null)
				{
					imgOn.Dispose();
					imgOn = null;
				}
				if (imgOff != null)
				{
					imgOff.Dispose();
					imgOff = null;
				}
				bImagesLoaded = false;
				memGraphics.Dispose();
			}
			base.Dispose(disposing);
		}

		protected void LoadImages()
		{
			imgOn = new Bitmap(Utility.MakeLocalFilename("Images\\check_on.bmp"));
			imgOff = new Bitmap(Utility.MakeLocalFilename("Images\\check_off.bmp"));
			bImagesLoaded = true;
		}

		/// <summary>
		/// Left empty; OnPaint fills the whole client area white itself.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (!bImagesLoaded)
			{
				LoadImages();
			}

		 	memGraphics.CreateDoubleBuffer(e.Graphics, ClientRectangle.Width, ClientRectangle.Height);
		
			Graphics g = e.Graphics;

			if (memGraphics.CanDoubleBuffer()) // Draw to off-screen first
			{
				g = memGraphics.g;
			}

			g.FillRectangle(Constants.WhiteBrush, 0, 0, ClientRectangle.Width, ClientRectangle.Height);

			Image img = ((Checked) ? imgOn : imgOff);

			int x, y;
			Rectangle rc;
			StringFormat sf;

			rc = this.ClientRectangle;
			// The image is centred vertically at x = 2. The text rectangle starts 5 pixels past it
			// and runs to the right edge, so a 13-pixel image puts the text at x = 20.
			y = rc.Top + (this.ClientRectangle.Height / 2 - img.Height / 2);

			g.DrawImage(img, ClientRectangle.Left + 2, y) ;
			rc = this.ClientRectangle;

			rc.X = ClientRectangle.Left + 2 + img.Width + 5;
			rc.Width -= rc.X;

			sf = new StringFormat();
			sf.Alignment = StringAlignment.Near;
			sf.LineAlignment = StringAlignment.Center;

			g.DrawString(Message, Constants.FontNormal, Constants.BlackBrush, rc, sf);
			if (CtrlFocused)
			{
				// The focus rectangle is sized to the measured text, starting 2 pixels left of it
				// and 4 pixels wider, not to the full text rectangle.
				rc.X -= 2;
				int width = g.MeasureString(Message, Constants.FontNormal).ToSize().Width;

				rc.Width = width+4;
				rc.Height -= 1;
				g.DrawRectangle(Constants.BlackPen, rc);
			}

		 	if ( memGraphics.CanDoubleBuffer()) // Render to our context from off-screen context
		 		memGraphics.Render(e.Graphics);
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// ExpressCheckBox
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.Name = "ExpressCheckBox";
			this.ResumeLayout(false);
		}
	}
}
