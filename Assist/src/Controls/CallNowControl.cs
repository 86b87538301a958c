using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using RalleNix.Miscellaneous;
using RalleNix.Interfaces;
using RalleNix.Data;

namespace Assist.Controls
{
	/// <summary>
	/// User control for showing call now info.
	/// </summary>
	public class CallNowControl : System.Windows.Forms.UserControl, ISupportTabbing
	{
		private List<string> Lines = new List<string>();
		private Image Image;
		private Panel hiddenPanel = new Panel();
		private CallNowItem _Item;
		private DBGraphics memGraphics = new DBGraphics();
		public ControlMode Mode;
		private System.ComponentModel.IContainer components;

		public CallNowItem Item
		{
			get{ return _Item; }
			set
			{ 
				_Item  = value;
				// Setting the spacer height also rewraps the text, so Lines and Image match the
				// new item before the next paint.
				hiddenPanel.Size = new Size(1,CalcTotalHeight());
				AutoScrollPosition = new Point(0,0);
			}
		}

		/// <summary>
		/// Starts with a 1x1 spacer; Item and OnResize later grow its height to the wrapped content
		/// height so AutoScroll shows a matching scrollbar.
		/// </summary>
		public CallNowControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Hidden panel allows us to easily set the scrollbar.
			hiddenPanel.Location = new Point(0,0);	
			hiddenPanel.Size = new Size(1,1);
			Controls.Add(hiddenPanel); 
			AutoScroll = true;
		}

		/// <summary>
		/// Work out the real client height by wrapping the 
		/// text we need to display.
		/// </summary>
		/// <returns>Height of control in pixels.</returns>
		private int CalcTotalHeight()
		{
			int nTotalHeight = 0;

			// Clear up.
			Image = null;
			Lines.Clear();
			
			// With no item or detail, Image and Lines stay cleared and the spacer gets zero
			// height.
			if(Item == null || Item.Detail == null)
				return 0;

			// Need to know the size before we can draw the control.
			using(Control ctrl = new Control())
			{
				Graphics graphics = ctrl.CreateGraphics();
				int lineHeight = Constants.FontNormalHeight;
				string strInfo = String.Empty;

				// Get appropriat item
				if( Mode == ControlMode.About )
				{
					Image = Item.Detail.Image;
					strInfo = Item.Detail.ShortDesc;
				}
				else if( Mode == ControlMode.Info )
				{
					strInfo = Item.Detail.LongDesc;
				}

				// Total up the image height.
				if( Image != null )
				{
					nTotalHeight += Image.Height;
				}
			
				// Total up the text height.
				if( strInfo != String.Empty )
				{
					// Wraps to the width less 4 pixels, matching the 2-pixel margin on each side
					// used when drawing.
					Lines = Utility.SegmentStringAcrossLines(graphics,Constants.FontNormal,strInfo,ClientRectangle.Width-4);
					nTotalHeight += lineHeight * Lines.Count;
				}
				graphics.Dispose();
			}

			return nTotalHeight;
		}

		#region Event Handlers
		protected override void OnResize(System.EventArgs e)
		{
			if( Visible && Item != null )
			{
				hiddenPanel.Size = new Size(1,CalcTotalHeight());
				AutoScrollPosition = new Point(0,0);
			}
			base.OnResize (e);
		}
		#endregion
  
		/// <summary>
		/// Left empty because OnPaint fills the whole client area itself; erasing here as well
		/// would make the control flicker.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e){}
  
		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			if( _Item == null )
				return;
			
			memGraphics.CreateDoubleBuffer(e.Graphics,ClientRectangle.Width,ClientRectangle.Height);

			Graphics graphics = e.Graphics;
			if (memGraphics.CanDoubleBuffer())
				graphics = memGraphics.g;

			// Background in case image is transparent
			graphics.FillRectangle(Constants.WhiteBrush,0 , 0, ClientRectangle.Width, ClientRectangle.Height); 
			Rectangle layout = ClientRectangle;
			// AutoScrollPosition.Y is zero or negative, so content starts above the top edge once
			// scrolled down.
			layout.Y = AutoScrollPosition.Y;

			if( Image != null )
			{
				Utility.DrawImageTransparent(graphics,Image,0,layout.Y);
				layout.Y += Image.Height;
			}

			// Draw the text.
			if( Lines.Count > 0 )
			{
				Rectangle rect = new Rectangle(ClientRectangle.Left+2,layout.Y,base.ClientRectangle.Width-4,0);
				StringFormat strFormat = new StringFormat();

				strFormat.Alignment = StringAlignment.Near;
				int lineHeight = Constants.FontNormalHeight;
			
				foreach(string strLine in Lines)
				{
					// Each rectangle starts at the previous one's bottom; the first starts at
					// layout.Y because the seed rectangle has zero height.
					rect = new Rectangle(rect.Left,rect.Bottom,rect.Width,lineHeight);
					
					// Lines below the visible area end the loop, and lines wholly above it are
					// skipped, so only visible lines are drawn.
					if( rect.Top > ClientRectangle.Bottom )
						break;
					if( rect.Bottom > 0 )
						graphics.DrawString(strLine,Constants.FontNormal,Constants.BlackBrush,rect);
				}
			}
			if (memGraphics.CanDoubleBuffer())
				memGraphics.Render(e.Graphics);
		}

		#region ISupportTabbing
		public bool MoveDown()
		{
			int oldPos = this.AutoScrollPosition.Y;
			// Takes the absolute value because the setter expects a positive offset while the
			// getter returns a negative one.
			int y = Math.Abs(this.AutoScrollPosition.Y);
			 
			// Pages by the client height less 20 pixels so some text stays visible across pages;
			// e.g. a 200-pixel view moves 180 pixels.
			y += ClientRectangle.Height-20;
			this.AutoScrollPosition = new Point(this.AutoScrollPosition.X,y);
			// Reports false at the bottom, where the framework clamps the position and it stays
			// unchanged.
			return (AutoScrollPosition.Y != oldPos);
		}

		public bool MoveUp()
		{ 
			if(this.AutoScrollPosition.Y != 0 )
			{
				int y = Math.Abs(this.AutoScrollPosition.Y);
				// Steps back by the client height plus 10 pixels; a negative result is clamped to
				// the top.
				y -= ClientRectangle.Height+10;
				this.AutoScrollPosition = new Point(this.AutoScrollPosition.X,y);
				return true;
			}
			return false;
		}

		public bool MoveLeft(bool bRocker){return false;}

		public bool MoveRight(bool bRocker){return false;}

		public bool Action(){return false;}

		public bool SetFocus()
		{
			if(Configuration.IsSmartphone)
				Focus();
			return true;
		}

		public bool LoseFocus(){return true;}

		public bool HandleKey(System.Windows.Forms.KeyEventArgs e){return false;}
		#endregion

		#region Enumerations
		/// <summary>
		/// Which details the control shows.
		/// </summary>
		public enum ControlMode{ About, Info }
		#endregion

		#region Dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Released even when called from the finalizer, and set to null so a second Dispose
			// does nothing.
			if (memGraphics != null) 
			{
				memGraphics.Dispose();
				memGraphics = null;
			}
			if( disposing )
			{
				if (components != null) 
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion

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
