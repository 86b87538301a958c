/*
 * Plainer checkbox list with scaled 20-pixel rows, left-aligned in the normal font, a separator
 * under each row, and focus shown as a filled background instead of a border. Each action toggles
 * only the current row's checked flag.
 */
using System.Drawing;
using System.Windows.Forms;
using RalleNix.Miscellaneous;

namespace RalleNix.Handler_Support
{
	public class SimpleCheckBoxControlHandler : BaseControlListHandler
	{	
		public SimpleCheckBoxControlHandler() : base()
		{
		    _DrawSeparator = true;
		    _RenderFocusAs = RenderFocusType.Fill;
		    // Going through the property rather than the field also applies the 2-pixel default
		    // item offset.
		    AlignItems = StringAlignment.Near;
		    Font = Constants.FontNormal;
		    _ItemSize = Configuration.ScaleY(20);
        }

        protected override bool OnLoadImages()
        {
            if (ImageOn == null)
                ImageOn = Utility.LoadImage("ExpressResources.Shared.check_on.png");
            if (ImageOff == null)
                ImageOff = Utility.LoadImage("ExpressResources.Shared.check_off.png");

            return (ImageOn != null) && (ImageOff != null);
        }

        protected override bool OnAction()
        {
            SetItemChecked(_Index, !IsChecked(_Index));
            return true;
        }

	}
}
