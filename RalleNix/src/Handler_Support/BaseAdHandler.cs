/*
 * Renders an advertising item as a list row: the background is shaded according to focus, the ad
 * image is centered horizontally when one is present, and a separator line closes the row. Reset
 * only rewinds the selection index.
 */
using System.Drawing;
using System.Windows.Forms;
using RalleNix.Data;
using RalleNix.Miscellaneous;

namespace RalleNix.Handler_Support
{
	public class BaseAdHandler : BaseListHandler
	{
	    public BaseAdHandler(AdvertisingItem ad) : base()
	    {
	        AdItem = ad;
	        _ItemSize = 0;
	    }

	    public override void Reset()
	    {
	        _Index = 0;
	    }

	    public override void DrawItem(Graphics g, Rectangle rc, int ndx, bool controlHasFocus)
		{
                if (controlHasFocus)
                    g.FillRectangle(ActiveShadingBrush, rc);
                else
                    g.FillRectangle(InactiveShadingBrush, rc);

		    if (AdItem.Image != null)
		    {
		        // Centers the image horizontally; for example, with rc.Left 0, width 240 and an
		        // image 100 wide, x = 0 + 120 - 50 = 70.
		        int x = rc.Left + rc.Width / 2 - AdItem.Image.Width / 2;
                g.DrawImage(AdItem.Image, x, 1);
		    }
		    
		    g.DrawLine(RalleNix.Miscellaneous.Constants.SeparatorLinePen, 0, rc.Bottom - 1, rc.Right, rc.Bottom - 1);
		}
	}
}
