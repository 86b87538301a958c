/*
 * Handles a popup menu list. Each item is drawn as a text row, and the selected row is highlighted
 * in the system caption colors. Any item whose text equals Separator is drawn as a horizontal line
 * instead. MoveUp and MoveDown step the selection by one row and step past one separator. Action
 * raises MenuItemClicked with the selected item's text and index. The items, the selected index
 * and the row height are the _Items, _Index and _ItemSize fields of BaseListHandler.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using RalleNix.Miscellaneous;

namespace RalleNix.Handler_Support
{
    #region Event Definitions

    public delegate void MenuItemClicked(object sender, MenuEventArgs e);

    public class MenuEventArgs
    {
        public string ItemName = string.Empty;
        /// <summary>
        /// -1 is only the field default; the constructor always sets both fields.
        /// </summary>
        public int Index = -1;

        public MenuEventArgs(String itemName, int index)
        {
            ItemName = itemName;
            Index = index;
        }
    }

    #endregion

    #region Handler Class

    public class PopupMenuHandler : BaseListHandler
    {
        /// <summary>
        /// Items are compared by their ToString text, so any item whose text equals this value is
        /// treated as a separator.
        /// </summary>
        public static string Separator = "<<SEPARATOR>>";

        #region Events

        private MenuItemClicked menuItemClickedHandlers;

        /// <summary>
        /// Synchronized accessors lock on the instance, so adding and removing handlers from
        /// different threads is serialized.
        /// </summary>
        public event MenuItemClicked MenuItemClicked
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { menuItemClickedHandlers += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { menuItemClickedHandlers -= value; }
        }

        public virtual void OnMenuItemClicked(MenuEventArgs e)
        {
            if (menuItemClickedHandlers != null)
            {
                menuItemClickedHandlers(this, e);
            }
        }

        #endregion

        #region Public Members

        public bool DrawItemSeparators = true;

        #endregion

        #region Constructor

        public PopupMenuHandler()
        {
            // Each row is one normal-font line tall.
            _ItemSize = Constants.FontNormalHeight;
        }

        #endregion

        #region ToString

        public override string ToString()
        {
            return "PopupMenuHandler";
        }

        #endregion

        #region Overrides

        protected override void OnDrawItem(Graphics g, Rectangle rc, int ndx, int OrigNdx)
        {
            string s = _Items[ndx].ToString();
            Color cr = ndx == _Index ? SystemColors.ActiveCaptionText : Color.Black;
            var br = new SolidBrush(cr);
            var fmt = new StringFormat();
            fmt.Alignment = StringAlignment.Near;
            fmt.LineAlignment = StringAlignment.Center;
            Rectangle rcText = rc;

            // Only X is moved, so the text starts four scaled units in while the rectangle's right
            // edge moves out by the same amount.
            rcText.X += Configuration.ScaleX(4);

            if (s.Equals(Separator))
            {
                // The line runs through the vertical middle of the row; for example, Top 40 and
                // Height 16 give y 48. Separator rows are never highlighted.
                g.DrawLine(Constants.SeparatorLinePen, rcText.Left, rc.Top + rc.Height / 2, rcText.Right,
                    rc.Top + rc.Height / 2);
            }
            else
            {
                if (ndx == _Index)
                {
                    var br2 = new SolidBrush(SystemColors.ActiveCaption);
                    g.FillRectangle(br2, rc);
                    br2.Dispose();
                }
                g.DrawString(s, Constants.FontNormal, br, rcText, fmt);
            }
            br.Dispose();
        }

        public override bool MoveDown()
        {
            // Before stepping, the index is checked against the last item. Landing on a separator
            // steps once more; for example, with items [A, Separator, B] the index goes from 0 to
            // 1 and then to 2. The method returns true even at the bottom, so the move always
            // counts as handled.
            if (_Index < GetNumItems() - 1)
            {
                _Index++;
                string s = _Items[_Index].ToString();
                if (s.Equals(Separator))
                {
                    _Index++;
                }
            }
            return true;
        }

        public override bool MoveUp()
        {
            // This is the mirror of MoveDown: with [A, Separator, B] the index goes from 2 to 0,
            // and the method returns true even at the top.
            if (_Index > 0)
            {
                _Index--;
                string s = _Items[_Index].ToString();
                if (s.Equals(Separator))
                {
                    _Index--;
                }
            }
            return true;
        }

        public override bool Action()
        {
            // Passes the selected item's text and index to subscribers, then returns false.
            OnMenuItemClicked(new MenuEventArgs(_Items[_Index].ToString(), _Index));
            return false;
        }

        #endregion
    }

    #endregion
}
