/*
 * Checkbox-style list with scaled 24-pixel rows that loads its selected and unselected check
 * images by resource name. Each action toggles only the current row's checked flag.
 */
using System.Windows.Forms;
using RalleNix.Miscellaneous;

namespace RalleNix.Handler_Support
{
	public class CheckBoxControlHandler : BaseControlListHandler
	{
        public CheckBoxControlHandler() : base()
        {
            _ItemSize = Configuration.ScaleY(24);
        }

        protected override bool OnLoadImages()
        {
            if (ImageOn == null)
                ImageOn = Utility.LoadImage("ExpressResources.Shared.check-sel.png");
            if (ImageOff == null)
                ImageOff = Utility.LoadImage("ExpressResources.Shared.check-unsel.png");

            // Success requires both images, so DrawItem retries the missing one on later draws.
            return (ImageOn != null) && (ImageOff != null);
        }

        protected override bool OnAction()
        {
            SetItemChecked(_Index, !IsChecked(_Index));
            return true;
        }

	}
}
