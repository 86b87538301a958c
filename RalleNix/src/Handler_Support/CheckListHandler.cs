/*
 * Draws a list in which each row carries a check box, using check images loaded at construction.
 * The check state of each row is kept in CheckStateItems, indexed like the base list's items. Each
 * item's text is split on Delimiter. Several parts draw as a bold first line with normal lines
 * below it; a single part draws as one vertically centred line.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using System.Windows.Forms;
using RalleNix.util.logging;
using RalleNix.Miscellaneous;
using System.Drawing;

namespace RalleNix.Handler_Support
{
    public class CheckListHandler : BaseListHandler
    {
        public override string ToString()
        {
            return "CheckListHandler";
        }
        /// <summary>
        /// Must hold an entry for every drawn row, since OnDrawItem indexes it without a bounds
        /// check.
        /// </summary>
        public List<bool> CheckStateItems = new List<bool>();
        /// <summary>
        /// A delimiter longer than one character goes to Regex.Split as a pattern. "!@~" holds no
        /// pattern characters, so it matches literally.
        /// </summary>
        public string Delimiter = "!@~";
        public List<string> RightItems;


        public CheckListHandler()
        {
            imgCheckOn = Utility.LoadImage("ExpressResources.Shared.check_on.png");
            imgCheckOff = Utility.LoadImage("ExpressResources.Shared.check_off.png");
        }

        public const int ItemHeightDefault = 20;
        protected Image imgCheckOn;
        protected Image imgCheckOff;

        public void ToggleItemCheck(int ndx)
        {
            // Indexes outside the list are ignored.
            if ((ndx >= 0) && (ndx < CheckStateItems.Count))
            {
                CheckStateItems[ndx] = !CheckStateItems[ndx];
            }
        }
        public void UncheckAllItems()
        {
            for (int i = 0; i < CheckStateItems.Count;i++)
            {
                CheckStateItems[i] = false;
            }
        }

        protected override void OnDrawItem(Graphics g, Rectangle rc, int ndx, int OrigNdx)
        {
            string data = _Items[ndx].ToString();
            string[] strings = null;
            if (Delimiter.Length == 1)
                strings = data.Split(Delimiter[0]);
            else
                strings = Regex.Split(data, Delimiter);

            bool bChecked = CheckStateItems[ndx];
            StringFormat new_sf = new StringFormat();
            bool bMultiLine = (strings.GetUpperBound(0) > 0);
            int iTopMargin = 0;
            // Multi-part rows put the box near the top, while single rows centre it. For example,
            // a 20-pixel row with a 16-pixel image places the box 2 pixels down.
            if (bMultiLine)
                iTopMargin = rc.Y + 2;
            else
                iTopMargin = rc.Y + (rc.Height / 2 - imgCheckOff.Height / 2);
            rc.X += 2;
            g.DrawImage(bChecked ? imgCheckOn : imgCheckOff, rc.X, iTopMargin);

            new_sf.Alignment = StringAlignment.Near;
            new_sf.LineAlignment = StringAlignment.Center;
            // Text starts 5 pixels past the check image, after the 2-pixel left margin.
            rc.X += imgCheckOff.Width + 5;

            // Zero height makes the first line start at rc.Y, since each line is placed at the
            // previous rectangle's bottom.
            Rectangle rect = new Rectangle(rc.X,rc.Y,rc.Width, 0);
            Font new_font = Constants.FontNormal;

            int height = rc.Height;
            if(bMultiLine)
            {
                // In multi-part rows each line is one font height tall, and only the first is
                // bold; "Title!@~Detail" draws "Title" in bold above "Detail".
                height = Constants.FontNormalHeight;
                new_font = Constants.FontBold;
            }
            for (int i = 0; i <= strings.GetUpperBound(0); i++)
            {
                rect = new Rectangle(rect.Left, rect.Bottom, rect.Width, height);
                g.DrawString(strings[i], new_font, Constants.BlackBrush, rect, new_sf);
                new_font = Constants.FontNormal;
            }
            // A separator is drawn along the bottom pixel row of every item.
            g.DrawLine(Constants.SeparatorLinePen, 0, rc.Bottom - 1, rc.Right, rc.Bottom - 1);
        }

    }
}
