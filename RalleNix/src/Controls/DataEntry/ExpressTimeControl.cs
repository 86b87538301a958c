/*
 * A spin-button time picker that shows hours, minutes and AM/PM, where Return ends the edit mode
 * of an attached RenderedControl.
 */
using System.Windows.Forms;

namespace RalleNix.Controls.DataEntry
{
    class ExpressTimeControl : DateTimePicker
    {
        public RenderedControl RCParent = null;

        public ExpressTimeControl()
            : base()
        {
            this.Format = DateTimePickerFormat.Custom;
            this.CustomFormat = "hh:mm tt";
            this.ShowUpDown = true;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return && RCParent != null)
            {
                RCParent.EndEditMode();
                e.Handled = true;
            }

            // Return is consumed only when RCParent is set, so without a parent it reaches
            // DateTimePicker like every other key.
            if (e.Handled == false)
                base.OnKeyDown(e);
        }
    }
}
