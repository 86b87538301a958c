/*
 * Radio-button-style list: checking a row through SetItemChecked unchecks every other row, and
 * passing false does nothing, so once a row is chosen only one is ever checked. The action checks
 * the current row, and the images sit 4 pixels lower within each row.
 */
using System.Windows.Forms;
using RalleNix.Miscellaneous;

namespace RalleNix.Handler_Support
{
	public class RadioButtonControlHandler : BaseControlListHandler
	{
	    public RadioButtonControlHandler() : base()
	    {
	        _ImageYOffset = 4;
	    }

		protected override bool OnLoadImages()
		{
		    if (ImageOn == null)
                ImageOn = Utility.LoadImage("ExpressResources.Shared.radio-sel");
            if (ImageOff == null)
                ImageOff = Utility.LoadImage("ExpressResources.Shared.radio-unsel");

			return (ImageOn != null) && (ImageOff != null);
		}

		protected override bool OnAction()
		{
		    SetItemChecked(_Index, true);
			return true;
		}

        public override void SetItemChecked(int ndx, bool bChecked)
        {
            if (bChecked)
            {
                for (int i = 0; i < _Items.Count; i++)
                {
                    ControlItem control = this._Items[i] as ControlItem;
                    // Assigning i == ndx checks only the target row; an out-of-range ndx leaves
                    // every row unchecked.
                    control.selected = i == ndx;
                }
            }
        }
	}
}
