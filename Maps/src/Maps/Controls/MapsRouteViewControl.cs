using System;
using System.Drawing;
using System.Windows.Forms;

using RalleNix.Interfaces;
using RalleNix.Miscellaneous;
using RalleNix.Server;
using RalleNix.Data;
using Maps.Data;

namespace Maps.Controls
{
	/// <summary>
	/// Summary description for MapsRouteViewControl.
	/// </summary>
	public class MapsRouteViewControl : System.Windows.Forms.UserControl , ISupportTabbing
	{
		private System.ComponentModel.IContainer components;
		private MapsProxyServer proxy;

		protected override void Dispose( bool disposing )
		{
			// Clean up any resources being used.
			if (memGraphics != null)
			{
				memGraphics.Dispose();
				memGraphics = null;
			}
			
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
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

		public MapsProxyServer MapsProxy 
		{ 
			set 
			{ 
				proxy = value; 
				// The hidden panel's height sets how far the control can scroll, so it is
				// recalculated whenever a new route arrives. CalcHeight reads proxy.RouteResult,
				// so a null value throws here.
				hiddenPanel.Size = new Size(1, CalcHeight());
				this.AutoScrollPosition = new Point(0, 0); 
			} 
		} 

		public string DirectionsText
		{
			get
			{
				// Initialize the strings we will use to place holders in (for short/long measuring units)
				string shortFormat = Strings.MapsRouteFormat1_EN;
				string shortFormat2 = Strings.MapsRouteFormat2_EN;

				string directionsText = string.Empty;

				int legsCount = proxy.RouteResult.Legs.Count;
				double totalLength = 0;
				double totalDuration = 0;

				// Choose bettwen miles/kilometers strings
				if(proxy.RouteResult.Units.Equals("ME"))
				{
					shortFormat = Strings.MapsRouteFormat1_M;
					shortFormat2 = Strings.MapsRouteFormat2_M;
				}

				for(int i=0 ; i<legsCount ; i++)
				{
					MapsRouteResultLeg leg = (MapsRouteResultLeg) proxy.RouteResult.Legs[i];
					// A null leg ends the list, and the totals cover only the legs before it.
					if(leg == null)
						break;

					totalLength += Utility.ParseDouble(leg.Length);
					totalDuration += Utility.ParseDouble(leg.Duration);

					string text = string.Format(shortFormat, leg.Text, leg.Length, leg.Duration);
					// The resource format strings carry escape sequences as literal text, which
					// are turned into real control characters here.
					text = text.Replace("\\r", "\r");
					text = text.Replace("\\n", "\n");
					text = text.Replace("\\t", "\t");

					directionsText += text;
				}

				directionsText += string.Format(shortFormat2, totalLength, totalDuration);

				return directionsText;
			}
		}

		#region IMPLEMENTATION

		Panel hiddenPanel = new Panel();
		DBGraphics memGraphics = new DBGraphics();

		public MapsRouteViewControl()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Hidden panel that will stay invisible on the control and will be used to automatically 
			// scroll the contents of the Control
			hiddenPanel.Location = new Point(0, 0);
			hiddenPanel.Size = new Size(1, 1);
			this.Controls.Add(hiddenPanel);

			// Turn on the AutoScroll
			this.AutoScroll = true;
		}

		/// <summary>
		/// This method will calculate the requried Width and Height for the Control
		/// to display the whole list of directions.
		/// </summary>
		protected int CalcHeight()
		{
			// Calculate the size for each list item
			Graphics graphics = this.CreateGraphics(); 

			string shortFormat = Strings.MapsRouteFormat3_EN;
	
			int legsCount = proxy.RouteResult.Legs.Count;
			// DisplayRectangle leaves out the scroll bar (Mono's ClientRectangle includes it).
			int iWidth = DisplayRectangle.Width;
			int iHeight = 0;

			// Choose bettwen miles/kilometers strings
			if(proxy.RouteResult.Units.Equals("ME"))
			{
				shortFormat = Strings.MapsRouteFormat3_M;
			}

			// Substract the image size and the margins used when rendering from available width
			if(legsCount > 0 && proxy.RouteResult.Legs[0].Image != null)
				iWidth -= proxy.RouteResult.Legs[0].Image.Width;
			iWidth -= Configuration.ScaleX(6) + 2;

			// Calculate the required height for each leg and the height of the control
			// based on the available width
			for(int i=0 ; i<legsCount ; i++)
			{
				MapsRouteResultLeg leg = (MapsRouteResultLeg) proxy.RouteResult.Legs[i];
				if(leg == null)
					break;

				SizeF textSize = graphics.MeasureString(string.Format(shortFormat, leg.Length, leg.Duration), 
														Constants.FontBold);
				int measuredTextWidth = (int)  textSize.Width;	
				int measuredFirstLineWidth = (int) graphics.MeasureString(leg.Text, Constants.FontNormal).Width;

				// The cached height is what RenderControl uses to lay out each row, so CalcHeight
				// must run before painting. The base row is one normal line of directions plus one
				// bold line of distance and time.
				leg.Height = Constants.FontBoldHeight + Constants.FontNormalHeight;

				// A third line is added only when the directions overflow the width and the
				// overflow does not fit beside the bold text. For example, a width of 200, directions
				// of 250 and bold text of 160 give -10, which adds a line.
				if(measuredFirstLineWidth > iWidth)
				{
					// Add the space for the text in the second line
					int leftWidth = iWidth - (measuredFirstLineWidth - iWidth) - measuredTextWidth;

					if(leftWidth < 0)
						leg.Height += Constants.FontNormalHeight;
				}

				iHeight += leg.Height;
			}
			
			// Make place for the Total line
			iHeight += Constants.FontBoldHeight;

			graphics.Dispose();

			// Calculate map is a aditional item
			if(proxy.RouteImage != null)
				iHeight += proxy.RouteImage.Height;

			return iHeight;
		}

		protected void RenderControl(Graphics g)
		{
			if(proxy == null)
				return;

			int iOffset;
			int legsCount = proxy.RouteResult.Legs.Count;

			// We draw the directions arrows offseted by the arrow image size
			if(legsCount > 0)
			{
				Image leftImage = proxy.RouteResult.Legs[0].Image;
				
				if(leftImage != null)
					iOffset = leftImage.Width;
				else
					iOffset = 0;
			}
			else
				iOffset = 0;

			// We leave 6pix empty area between the arrow and the description
			iOffset += Configuration.ScaleX(6);

			// The first row starts at AutoScrollPosition.Y, which is zero or negative once
			// scrolled, so rows above the view get a negative Top.
			Rectangle rr = this.ClientRectangle, rectangle = new Rectangle(
				rr.Left + iOffset, 
				this.AutoScrollPosition.Y,
				this.DisplayRectangle.Width - iOffset - 2, 
				0);
			StringFormat format = new StringFormat();

			// Initialize the strings we will use to place holders in (for short/long measuring units)
			string shortFormat = Strings.MapsRouteFormat3_EN;
			bool bNormalClipping = true;

			double totalLength = 0;
			double totalDuration = 0;

			// Choose bettwen miles/kilometers strings
			if(proxy.RouteResult.Units.Equals("ME"))
			{
				shortFormat = Strings.MapsRouteFormat3_M;
			}

			// Draw routing instructions
			for(int i=0 ; i<legsCount ; i++)
			{
				MapsRouteResultLeg leg = (MapsRouteResultLeg) proxy.RouteResult.Legs[i];
				if(leg == null)
					break;

				totalLength += Utility.ParseDouble(leg.Length);
				totalDuration += Utility.ParseDouble(leg.Duration);

				rectangle.Height = leg.Height;

				// Stop at the first row that starts below the view. The total line and map then
				// lie further down and are skipped as well.
				if(rectangle.Top > this.ClientRectangle.Bottom)
				{
					bNormalClipping = false;
					break;
				}

				// Rows wholly above the view are not drawn, but their lengths still count toward
				// the totals and the row offset.
				if(rectangle.Bottom > 0)
				{
					// Check if there is image for the leg and draw it to the left
					Image image = (Image) leg.Image;
					if(image != null)
					{
						// Centres the arrow vertically within the row's height.
						int verticalOffset = rectangle.Top + rectangle.Height / 2 - image.Height / 2;
						g.DrawImage(image, Configuration.ScaleX(2), verticalOffset);
					}
					
					// DRAW DIRECTIONS
					format.Alignment = StringAlignment.Near;
					format.LineAlignment = StringAlignment.Near;
					g.DrawString(leg.Text, Constants.FontNormal, Constants.BlackBrush, rectangle, format);

					// Draw meters and time
					format.Alignment = StringAlignment.Far;
					format.LineAlignment = StringAlignment.Far;
					g.DrawString(string.Format(shortFormat, leg.Length, leg.Duration), Constants.FontBold, Constants.BlackBrush, rectangle, format);

					// DRAW SEPARATOR
					g.DrawLine(Constants.SeparatorLinePen, 0, rectangle.Bottom, rectangle.Right, rectangle.Bottom);
				}

				rectangle.Y += rectangle.Height;
			}

			if(bNormalClipping)
			{
				// DRAW TOTAL
				format.Alignment = StringAlignment.Near;
				format.LineAlignment = StringAlignment.Near;
				g.DrawString(SharedStrings.Total, Constants.FontNormal, Constants.BlackBrush, rectangle, format);

				// Draw meters and time
				format.Alignment = StringAlignment.Far;
				g.DrawString(string.Format(shortFormat, totalLength, totalDuration), Constants.FontBold, Constants.BlackBrush, rectangle, format);

				// DRAW SEPARATOR
				g.DrawLine(Constants.BlackPen, 0, rectangle.Bottom-1, rectangle.Right, rectangle.Bottom-1);

				// Draw the map as an additional item
				if(proxy.RouteImage != null)
					g.DrawImage(proxy.RouteImage, 0, rectangle.Bottom);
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
			// Create the memory graphics object if it already doesn't exist
			memGraphics.CreateDoubleBuffer(e.Graphics, this.ClientRectangle.Width, this.ClientRectangle.Height);

			Graphics g = e.Graphics;

			// Fall back to drawing straight on screen when no buffer could be made.
			if(memGraphics.CanDoubleBuffer())
				g = memGraphics.g;

			// Fill in the background
			g.FillRectangle(Constants.WhiteBrush, 0, 0, this.ClientRectangle.Width, this.ClientRectangle.Height);

			RenderControl(g);

			if(memGraphics.CanDoubleBuffer())
				memGraphics.Render(e.Graphics);
		}

		#endregion

		#region ISupportTabbing Members

		public bool MoveDown()
		{
			int oldTop = this.AutoScrollPosition.Y;
			// AutoScrollPosition reads back as negative but is set with a positive offset. For
			// example, a reading of -40 with a step of 30 sets 70.
			int top = Math.Abs(this.AutoScrollPosition.Y);

			top += Constants.FontBoldHeight + Constants.FontNormalHeight;

			this.AutoScrollPosition = new Point(this.AutoScrollPosition.X, top);

			// Returns false when the position did not change, meaning the bottom was already
			// reached.
			return !(this.AutoScrollPosition.Y == oldTop);
		}

		public bool MoveUp()
		{
			// Reports true for any step taken from a non-zero position.
			if(this.AutoScrollPosition.Y != 0)
			{
				int top = Math.Abs(this.AutoScrollPosition.Y);
			
				top -= Constants.FontBoldHeight + Constants.FontNormalHeight;
				
				this.AutoScrollPosition = new Point(this.AutoScrollPosition.X, top);


				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Only vertical scrolling is handled, so these report false.
		/// </summary>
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


		#endregion

		#region Implementation of ISupportTabbing

		public bool HandleKey(KeyEventArgs e)
		{
			return false;
		}

		#endregion
	}

}
