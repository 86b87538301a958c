using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using RalleNix.Miscellaneous;
using RalleNix.Interfaces;
using RalleNix.Data;
using RalleNix.Server;

namespace RalleNix.Forms 
{
	/// <summary>
	/// Scrolling view that shows a catalog item's name and price above a picture, centered
	/// horizontally.
	/// </summary>
	internal class CatalogImageViewer : System.Windows.Forms.UserControl, ISupportTabbing
	{
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// The 1-pixel-wide panel is stretched to the drawn content height so AutoScroll has
		/// something to size its scroll range from.
		/// </summary>
		private System.Windows.Forms.Panel hiddenPanel = new System.Windows.Forms.Panel();
		private DBGraphics memGraphics = new DBGraphics();
	
		public CatalogItem Item;
		public Image Image;
		/// <summary>
		/// Without an Item, as in ImageViewerForm, the caption is drawn above the picture in the
		/// name line's place; the credit is drawn under the picture.
		/// </summary>
		public string Caption = String.Empty;
		public string Credit = String.Empty;

		public CatalogImageViewer()
		{
			InitializeComponent();

			hiddenPanel.Location = new Point(0, 0);
			hiddenPanel.Size = new Size(1, 1);
			this.Controls.Add(hiddenPanel);

			this.AutoScroll = true;
		}
		
		/// <summary>
		/// Left empty because OnPaint fills the whole client area itself, which avoids a flash of
		/// the background.
		/// </summary>
		protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs e)
		{
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			if (this.Item == null && this.Image == null)
				return;

			memGraphics.CreateDoubleBuffer(e.Graphics, ClientRectangle.Width, ClientRectangle.Height);
			Graphics g = e.Graphics;
			if (memGraphics.CanDoubleBuffer())
				g = memGraphics.g;

			g.FillRectangle(Constants.WhiteBrush, 0, 0, this.ClientRectangle.Width, this.ClientRectangle.Height);

			Rectangle rc = this.ClientRectangle;
			// Content is drawn offset by the scroll position, which is zero or negative, so
			// scrolling moves the text up.
			rc.Y = this.AutoScrollPosition.Y;

			string sPrice = String.Empty;
			if (Item == null)
				sPrice = String.Empty;
			else if (Item.IsFree)
				sPrice = "FREE!";
			else
				sPrice = Utility.FormatCurrency(Utility.ParseDouble(Item.Price), 0);

			string s = (Item == null) ? Caption : Item.Name + " (" + sPrice + ")";
			// Sample text with ascenders and descenders gives one full line height for the bold
			// font.
			rc.Height = g.MeasureString("aAgGzZ", Constants.FontBold).ToSize().Height;
			// WrapString returns the Y where the next line would start, so rc.Y becomes the bottom
			// of the wrapped text. An empty caption takes no room.
			if (s.Length > 0)
				rc.Y = Utility.WrapString(g, s, rc, Constants.FontBold) + rc.Height;
			
			int iTop = rc.Y;
			int left = ClientRectangle.Width / 2 - Image.Width / 2;

			g.DrawImage(Image, left, iTop);

			// The scroll range ends under the picture, or under the credit.
			rc.Y = iTop + Image.Height;
			if (Credit.Length > 0)
				rc.Y = Utility.WrapString(g, Credit, rc, Constants.FontNormal);

			// Adding back the scroll offset turns the on-screen bottom into the total content
			// height, e.g. bottom 150 at scroll -200 gives 350.
			hiddenPanel.Size = new Size(1, rc.Y + Math.Abs(this.AutoScrollPosition.Y));

			if (memGraphics.CanDoubleBuffer())
				memGraphics.Render(e.Graphics);
		}

		public bool MoveDown()
		{
			// iScr keeps the old, non-positive position so the caller learns whether the scroll
			// actually moved.
			int iScr = AutoScrollPosition.Y, oldPos = Math.Abs(AutoScrollPosition.Y);
			// Pages down by the client height minus 20 pixels, leaving a small overlap with the
			// previous page.
			oldPos += ClientRectangle.Height - 20;
			AutoScrollPosition = new Point(AutoScrollPosition.X, oldPos);
			// AutoScrollPosition clamps at the end of the content, so an unchanged value means the
			// bottom was already reached.
			return AutoScrollPosition.Y != iScr;
		}

		public bool MoveUp()
		{
			int oldPos;
			if (AutoScrollPosition.Y != 0)
			{
				oldPos = Math.Abs(AutoScrollPosition.Y);
				// A negative result is clamped to the top by AutoScrollPosition.
				oldPos -= ClientRectangle.Height + 10;
				AutoScrollPosition = new Point(AutoScrollPosition.X, oldPos);
				return true;
			}
			return false;
		}

		public bool MoveLeft(bool bRocker)
		{
			return false;
		}

		public bool MoveRight(bool bRocker)
		{
			return false;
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
