/*
 * A list-type form field that, while being edited, is backed by a live ExpressComboBox. Action
 * enters edit mode. CreateControl builds the combo box over the field's value rectangle, shifted
 * by the scroll offset. ReleaseControl copies the chosen text and index back into the field and
 * drops the control. While the combo box exists, the Move calls go to it; otherwise they fall back
 * to RenderedField's handling.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RalleNix.Miscellaneous;
using RalleNix.Interfaces;

namespace RalleNix.Controls.DataEntry
{
    public class RenderedComboBox : RenderedField
    {
        /// <summary>
        /// Both constructors register the field as FieldType.typeList. This one aligns the label to
        /// StringAlignment.Near.
        /// </summary>
        public RenderedComboBox(string fieldName, string strFieldValue, int nFieldValue, string strFieldLabel)
        {
            Intitialize(FieldType.typeList, fieldName, strFieldValue, nFieldValue, strFieldLabel, StringAlignment.Near);
        }

        public RenderedComboBox(string fieldName, string strFieldValue, int nFieldValue, string strFieldLabel, StringAlignment alignLabel)
        {
            Intitialize(FieldType.typeList, fieldName, strFieldValue, nFieldValue, strFieldLabel, alignLabel);
        }

        /// <summary>
        /// Perform the default action (tap or enter key)
        /// </summary>
        public override bool Action()
        {
            // Returns true whether or not edit mode was already on.
            if (!EditMode)
            {
                BeginEditMode();
            }

            return true;
        }
        public override bool MoveDown()
        {
            // In this class, control is set by CreateControl and cleared by ReleaseControl, so the
            // cast finds a combo box only during editing.
            ExpressComboBox ecb = control as ExpressComboBox;
            if (ecb != null)
            {
                return ecb.MoveDown();
            }
            return base.MoveDown ();
        }
        public override bool MoveUp()
        {
            ExpressComboBox ecb = control as ExpressComboBox;
            if (ecb != null)
            {
                return ecb.MoveUp();
            }
            return base.MoveUp ();
        }
        public override bool MoveLeft(bool bRocker)
        {
            ExpressComboBox ecb = control as ExpressComboBox;
            if (ecb != null)
            {
                return ecb.MoveLeft(bRocker);
            }
            return base.MoveLeft(bRocker);
        }
        public override bool MoveRight(bool bRocker)
        {
            ExpressComboBox ecb = control as ExpressComboBox;
            if (ecb != null)
            {
                return ecb.MoveRight(bRocker);
            }
            return base.MoveRight(bRocker);
        }

        public override Rectangle GetValueRect()
        {
            // Grows the value rectangle by 2 pixels on every side. Example: 100x20 at (10,10)
            // becomes 104x24 at (8,8).
            Rectangle rect = rcValue;
            rect.Inflate(2, 2);
            return rect;
        }

        public override Control CreateControl(int posVScroll, string value)
        {
            Rectangle rect = GetValueRect();

            // Converts from content coordinates to the scrolled view.
            rect.Y -= posVScroll;

            ExpressComboBox cb = new ExpressComboBox();
            // The owner is null when the container is not a RenderedControl.
            cb.RCParent = this.Container as RenderedControl;
                        
            this.control = cb;
            this.control.Location = new System.Drawing.Point(rect.X, rect.Y);
            this.control.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.control.Size = new System.Drawing.Size(rect.Width, rect.Height);
            this.control.Font = Constants.FontNormal;

            return this.control;
        }

        public override bool ReleaseControl()
        {
            ExpressComboBox cb = this.control as ExpressComboBox;

            if (cb != null)
            {
                this.EditMode = false;
                // The text is stored trimmed, and the selected index becomes the field's integer
                // value.
                this.StrFieldValue = cb.Text.Trim();
                this.IntFieldValue = cb.SelectedIndex;

                // control = null ensures we don't try to release it again later
                this.control = null;
                return true;
            }

            // False means no combo box was active, so nothing was copied back.
            return false;
        }
    }
}
