/*
 * Shows a catalog item as a scrollable page: the name with its price or the free label in bold,
 * then the wrapped description. Painting uses a double buffer when one is available, and a hidden
 * one-pixel panel sized to the text height gives AutoScroll its range. MoveDown and MoveUp page
 * through that range.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using RalleNix.Miscellaneous;
using RalleNix.Interfaces;
using RalleNix.Data;


namespace RalleNix.Forms 
{
	internal class CatalogItemViewerControl : System.Windows.Forms.UserControl, ISupportTabbing
	{
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Its height, reset at the end of every paint, is the only child extent AutoScroll can
		/// measure.
		/// </summary>
		private System.Windows.Forms.Panel hiddenPanel = new System.Windows.Forms.Panel();
		private DBGraphics memGraphics = new DBGraphics();

		private CatalogItem _Item;
		public CatalogItem Item 
		{
			get 
			{
				return _Item;
			}

			set 
			{
				// A newly assigned item starts at the top instead of keeping the old scroll
				// offset.
				AutoScrollPosition = new Point(0, 0);
				_Item = value;
			}
		}

		public CatalogItemViewerControl()
		{
			InitializeComponent();

			hiddenPanel.Location = new Point(0, 0);
			hiddenPanel.Size = new Size(1, 1);
			this.Controls.Add(hiddenPanel);

			this.AutoScroll = true;
		}
		
		/// <summary>
		/// Left empty because OnPaint fills the whole client area itself.
		/// </summary>
		protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs e)
		{
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			if (Item == null)
				return;

			memGraphics.CreateDoubleBuffer(e.Graphics, ClientRectangle.Width, ClientRectangle.Height);
			Graphics g = e.Graphics;
			if (memGraphics.CanDoubleBuffer())
				g = memGraphics.g;

			g.FillRectangle(Constants.WhiteBrush, 0, 0, this.ClientRectangle.Width, this.ClientRectangle.Height);
			Rectangle rc = this.ClientRectangle;
			// AutoScrollPosition.Y is zero or negative, so scrolled content starts above the
			// visible area.
			rc.Y = this.AutoScrollPosition.Y;

			string sPrice = String.Empty;
			if (Item.IsFree)
				sPrice = SharedStrings.FREE;
			else
				sPrice = Utility.FormatCurrency(Utility.ParseDouble(Item.Price), 0);

			string s = Item.Name + " (" + sPrice + ")";
			rc.Height = g.MeasureString("aAgGzZ", Constants.FontBold).ToSize().Height;
			rc.Y = Utility.WrapString(g, s, rc, Constants.FontBold);

			rc.Height = g.MeasureString("aAgGzZ", Constants.FontNormal).ToSize().Height;
			rc.Y = Utility.WrapString(g, Item.Description, rc, Constants.FontNormal);
			
			// Adding back the scroll offset turns the on-screen bottom into content height:
			// scrolled by 100 with text ending at 150, the panel becomes 250 high.
			hiddenPanel.Size = new Size(1, rc.Y + Math.Abs(this.AutoScrollPosition.Y));

			if (memGraphics.CanDoubleBuffer())
				memGraphics.Render(e.Graphics);
		}

		public bool MoveDown()
		{
			int iScr = AutoScrollPosition.Y, oldPos = Math.Abs(AutoScrollPosition.Y);
			// Pages by the client height less 20 pixels of overlap, so height 200 at the top moves
			// to 180; false means the position did not change.
			oldPos += ClientRectangle.Height - 20;
			AutoScrollPosition = new Point(AutoScrollPosition.X, oldPos);
			return AutoScrollPosition.Y != iScr;
		}

		public bool MoveUp()
		{
			int oldPos;
			if (AutoScrollPosition.Y != 0)
			{
				oldPos = Math.Abs(AutoScrollPosition.Y);
				// Steps back by the client height plus 10, and returns true whenever it was not
				// already at the top.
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
			// The buffer is released whether or not disposing is true.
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
