/*
 * Shows a time field as text and, while it is being edited, places a date-time picker over the
 * value area. The picker uses a 12-hour "hh:mm tt" format and is loaded from StrFieldValue.
 * ReleaseControl copies the picker's text back into the field and leaves edit mode.
 */
using System.Windows.Forms;
using System.Drawing;
using RalleNix.Miscellaneous;

namespace RalleNix.Controls.DataEntry
{
    public class RenderedTimeControl : RenderedField
    {
        #region constructors
        public RenderedTimeControl(string fieldName, string strFieldValue, int nFieldValue, string strFieldLabel)
            : base() {
            this.Intitialize(FieldType.typeTime, fieldName, strFieldValue, nFieldValue, strFieldLabel, System.Drawing.StringAlignment.Near);
        }

        public RenderedTimeControl(string fieldName, string strFieldValue, int nFieldValue, string strFieldLabel, System.Drawing.StringAlignment alignLabel)
            : base() {
            this.Intitialize(FieldType.typeTime, fieldName, strFieldValue, nFieldValue, strFieldLabel, alignLabel);
        }
        #endregion

        #region control creation / destruction
        /// <summary>
        /// Places the picker on the value rectangle moved up by the current vertical scroll offset,
        /// so it lines up with the scrolled content. The picker is given the container as a
        /// RenderedControl. Its initial time is parsed from the stored field string, not from the
        /// value argument.
        /// </summary>
        public override System.Windows.Forms.Control CreateControl(int posVScroll, string value) {

            Rectangle r = GetValueRect();
            r.Y -= posVScroll;
            // Must subclass DateTimePicker as non of the standard stuff checks
            // 'readonly' property...

            ExpressDateTimePicker edt_time = new ExpressDateTimePicker((Container as RenderedControl));
            edt_time.Format = DateTimePickerFormat.Custom;
            edt_time.CustomFormat = "hh:mm tt";
            this.control = edt_time;

            control.Location = new Point(r.X, r.Y);
            control.Size = new Size(r.Width, r.Height);
            control.Font = Constants.FontNormalEdit;
            control.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            edt_time.Value = Utility.ParseDateTime(this.StrFieldValue);

            return control;
        }

        /// <summary>
        /// Returns false and changes nothing when no picker is active. Otherwise it saves the
        /// picker's formatted text, for example "09:30 AM", leaves edit mode and drops the control
        /// reference.
        /// </summary>
        public override bool ReleaseControl() {
            ExpressDateTimePicker edt_time = control as ExpressDateTimePicker;


            if (edt_time != null) {
                this.EditMode = false;

                this.StrFieldValue = edt_time.Text;

                control = null;
                return true;
            }

            return false;
        }

        #endregion
    }
}
