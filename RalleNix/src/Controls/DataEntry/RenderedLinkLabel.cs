/*
 * Draws a text label as an underlined link and passes clicks and the action key to its container.
 * Draw builds a 10-point font from the Bold and Italics flags on every call and draws the text.
 * When the label is selected, it also draws a centred focus box. OnMouseUp and Action both end in
 * the container's ClickLabel.
 */
#region References
using System;
using System.Drawing;
using RalleNix.Data;
using RalleNix.Miscellaneous;
using Microsoft.WindowsCE.Forms;
using System.Windows.Forms;
#endregion

namespace RalleNix.Controls.DataEntry
{
    public class RenderedLinkLabel : RenderedStatic
    {
        public RenderedLinkLabel(String strText, StringFormat sf, bool bold, Color color) :
            base(strText, sf, bold, color) { }

        public RenderedLinkLabel(String strText, StringFormat sf, bool bold, bool italics, Color color) :
            base(strText, sf, bold, italics, color) { }

        public override void Draw(Graphics g, Rectangle rcBounds, bool selected, bool formHasFocus)		
		{
			FontStyle fs = FontStyle.Underline;

			RCBounds = rcBounds;
			// -1 means no override; any other value shifts the drawn text right by that many
			// pixels, while rcBounds stays as passed in.
			if (OverrideFieldStart != -1)
				RCBounds.X += OverrideFieldStart;
			
			if (Bold)
				fs |= FontStyle.Bold;
						
			if (Italics)
				fs |= FontStyle.Italic;

			Font f = new Font("Arial",10,fs);
			SolidBrush sb = new SolidBrush(ColorText);

			if (FormatText != null)
				g.DrawString(StrText,f,sb,RCBounds,FormatText);
			else
				g.DrawString(StrText,f,sb,RCBounds);

			if (selected)
			{
				// draw focus rectangle
				SizeF size = g.MeasureString(StrText,f);
				Rectangle rcFocus = rcBounds;
				// Centres the box on rcBounds with 2 pixels of padding on each side: bounds X 0
				// and width 240 with text 100 wide give X 68 and width 104.
				rcFocus.X = rcBounds.X + ((rcBounds.Width/2) - ((int)size.Width / 2) - 2);
				rcFocus.Width = (int)size.Width + 4;

				g.DrawRectangle(Constants.BlackPen,rcFocus);				
			}
				
			sb.Dispose();
			f.Dispose();
		}

		public override void OnMouseUp(object sender, MouseEventArgs e) 
		{
		    Action () ;
		}
		
        public override bool Action () 
        {
            bool handled = false ;

	        // Returns true only when the container is a RenderedControl; a label outside one
	        // reports the action as unhandled.
	        RenderedControl rc = Container as RenderedControl;
	        if (rc != null) 
	        {
		        rc.ClickLabel(this);
		        handled = true ;
	        }
	        return handled ;
        }
	}
}
