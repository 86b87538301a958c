/*
 * Lets a date field be edited in place with a date picker laid over the field's value area. The
 * picker starts from the stored text. When editing ends, the picker's text is copied back into the
 * field value. CreateControl must run before ReleaseControl, because ReleaseControl works only on
 * the picker left in the shared control field.
 */
using System.Drawing;
using System.Windows.Forms;
using RalleNix.Miscellaneous;

namespace RalleNix.Controls.DataEntry
{
	public class RenderedDateControl : RenderedField
	{
        /// <summary>
        /// Both constructors mark the field as a date. This shorter form uses Near for the label
        /// alignment.
        /// </summary>
        public RenderedDateControl(string fieldName, string strFieldValue, int nFieldValue, string strFieldLabel) 
            : base()
        {
            this.Intitialize(RenderedBase.FieldType.typeDate, fieldName, strFieldValue, nFieldValue, strFieldLabel, StringAlignment.Near);
        }

        public RenderedDateControl(string fieldName, string strFieldValue, int nFieldValue, string strFieldLabel, StringAlignment alignLabel) 
            : base()
        {
            this.Intitialize(RenderedBase.FieldType.typeDate, fieldName, strFieldValue, nFieldValue, strFieldLabel, alignLabel);
        }

        public override Control CreateControl(int posVScroll, string value)
        {
            Rectangle rc = this.GetValueRect();
            // The value rectangle is in unscrolled coordinates, so the scroll offset is taken off.
            // For example, Y 300 with a scroll of 120 places the picker at 180.
            rc.Y -= posVScroll;


            ExpressDateTimePicker edt = new ExpressDateTimePicker(this.Container as RenderedControl);
            edt.Format = DateTimePickerFormat.Custom;
            // The culture's short date pattern also sets the form of the Text that ReleaseControl
            // saves.
            edt.CustomFormat = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
            control = edt;

            this.control.Location = new Point(rc.X, rc.Y);
            this.control.Size = new Size(rc.Width, rc.Height);
            this.control.Font = Constants.FontNormalEdit;
            this.control.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            try
            {
                // If the stored text can't be parsed, the picker keeps its default value and only
                // a warning is logged.
                edt.Value = Utility.ParseDateTime(this.StrFieldValue);
            }
            catch
            {
                RalleNix.util.logging.Logger.global.warning("RenderedDateControl.CreateControl exception");
            }
            return this.control;
        }

        public override bool ReleaseControl()
        {
            // Returns false, and changes nothing, when no picker is present, as before
            // CreateControl or after an earlier release.
            ExpressDateTimePicker edt = this.control as ExpressDateTimePicker;
            if (edt != null)
            {
                this.EditMode = false;
                this.StrFieldValue = edt.Text;
                this.control = null;
				return true;
			}
			return false;
		}
    }
}
