/*
 * A TextBox used as an in-place editor inside rendered forms. It can restrict typing to digits and
 * the dot, and it turns arrow and Enter keys into navigation calls on whichever parent it was
 * given: RCParent, a RenderedControl, or RCParent2, an ISupportTabbing. Platform checks in
 * Configuration decide which parent handles Up, Down and Enter, and on Smartphone those keys are
 * marked handled. When WordCompleteEnabled is false, the focus handlers turn word completion off
 * on gaining focus and back on when focus is lost.
 */
using System;
using System.Windows.Forms;
using RalleNix.Interfaces;
using RalleNix.Miscellaneous;

namespace RalleNix.Controls.DataEntry
{
    public class ExpressTextBox : TextBox
    {
        #region members
        /// <summary>
        /// On Pocket PC this parent takes Up, Down and Enter; at the text edges, Left and Right try
        /// it first on any platform.
        /// </summary>
        public RenderedControl RCParent;
        /// <summary>
        /// Fallback target, used when RCParent is null or, for Up, Down and Enter, when not running
        /// on Pocket PC.
        /// </summary>
        public ISupportTabbing RCParent2;
        /// <summary>
        /// When true, OnKeyPress drops printable characters other than digits and '.'.
        /// </summary>
        public bool Numeric;
        public bool WordCompleteEnabled = true;

        #endregion
        public ExpressTextBox()
        {
            GotFocus += ExpressTextBox_GotFocus;
            LostFocus += ExpressTextBox_LostFocus;

        }

        /// <summary>
        /// Both focus handlers test the same flag, so this enable pairs with the earlier disable
        /// only if WordCompleteEnabled is unchanged in between.
        /// </summary>
        void ExpressTextBox_LostFocus(object sender, EventArgs e)
        {
            
            if (!WordCompleteEnabled)
            {
                Utility.EnableWordCompletion(true);
            }
        }

        void ExpressTextBox_GotFocus(object sender, EventArgs e)
        {
            
            if (!WordCompleteEnabled)
            {
                Utility.EnableWordCompletion(false);
            }
        }

        #region events
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Characters below 0x20, such as Backspace, and '.' always pass. In numeric mode any
            // other character outside '0'..'9' is swallowed, so 'a' or '-' never reaches the text
            // while '7' does.
            if (e.KeyChar >= ((char)0x0020) && 
                Numeric && 
                e.KeyChar != '.')
            {
                if (e.KeyChar < '0' || e.KeyChar > '9')
                {
                    e.Handled = true;
                    return;
                }
            }

            base.OnKeyPress(e);
        }
        
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // For Up, Down, Left, Right and Return, base.OnKeyDown is never reached, so KeyDown
            // subscribers only see other keys.
            if (e.KeyCode == Keys.Down)
            {
                // Pocket PC prefers RCParent; otherwise, or when RCParent is null, RCParent2 moves
                // instead.
                if (Configuration.IsPocketPC && RCParent != null)
                {
                    RCParent.MoveDown();
                }
                else if (RCParent2 != null)
                {
                    RCParent2.MoveDown();
                }
                // On Smartphone the key is marked handled after the move.
                if (Configuration.IsSmartphone)
                {
                    e.Handled = true;
                    return;
                }
            }
            else if (e.KeyCode == Keys.Up)
            {
                if (Configuration.IsPocketPC && RCParent != null)
                {
                    RCParent.MoveUp();
                }
                else if (RCParent2 != null)
                {
                    RCParent2.MoveUp();
                }
                if (Configuration.IsSmartphone)
                {
                    e.Handled = true;
                    return;
                }
            }
            else if (e.KeyCode == Keys.Left)
            {
                // Left leaves the box only when the caret is at 0 with no selection, and here
                // RCParent wins over RCParent2 whatever the platform.
                if ((base.SelectionStart == 0) && (base.SelectionLength == 0))
                {
                    if (RCParent != null)
                    {
                        RCParent.MoveUp();
                        return;
                    }
                    if (RCParent2 != null)
                    {
                        RCParent2.MoveUp();
                        return;
                    }
                }
            }
            else if (e.KeyCode == Keys.Right)
            {
                // Mirror of Left: the caret must be at TextLength with no selection, so Right
                // inside the text is not intercepted.
                if ((base.SelectionStart == base.TextLength) && (base.SelectionLength == 0))
                {
                    if (RCParent != null)
                    {
                        RCParent.MoveDown();
                        return;
                    }
                    if (RCParent2 != null)
                    {
                        RCParent2.MoveDown();
                        return;
                    }
                }
            }
            else if (e.KeyCode == Keys.Return)
            {
                // On Pocket PC, Enter ends edit mode and hands focus back to RCParent; elsewhere
                // it triggers RCParent2.Action().
                if (Configuration.IsPocketPC && RCParent != null)
                {
                    RCParent.EndEditMode();
                    RCParent.Focus();
                }
                else if (RCParent2 != null)
                {
                    RCParent2.Action();
                }
                if (Configuration.IsSmartphone)
                {
                    e.Handled = true;
                    return;
                }
            }
            else
            {
                base.OnKeyDown(e);
            }
        }
        #endregion

    }
}
