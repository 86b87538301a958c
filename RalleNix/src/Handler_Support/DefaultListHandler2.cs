/*
 * Draws each row in two columns: the left column shows the item text, and the right column shows
 * the ItemsRight entry at the same position. The left column is narrowed by the widest
 * right-column text so the two columns never overlap.
 */
using System.Collections.Generic;
using System.Drawing;
using Microsoft.WindowsMobile.Forms;
using RalleNix.Miscellaneous;
using RalleNix.Data;

namespace RalleNix.Handler_Support
{
    public class DefaultListHandler2 : BaseListHandler
    {
        public override string ToString() { return "DefaultListHandler2"; }
        public List<string> Items {
            set
            {
                _Items.Clear();
                for(int i=0; i<value.Count; i++)
                    _Items.Add(value[i]);
            }
        }
        public List<string> ItemsRight = new List<string>();

        /// <summary>
        /// Measures every right-column string and returns the widest, or 0 when the list is empty.
        /// </summary>
        public int CalcMaxWidthRight(Graphics g, Font font)
        {
            int nMaxWidth = 0;
            for(int i = 0; i < ItemsRight.Count; ++i)
            {
                int textWidth = g.MeasureString(ItemsRight[i], font).ToSize().Width;
                if( textWidth > nMaxWidth )
                    nMaxWidth = textWidth;
            }
            return nMaxWidth;
        }

        protected override void OnDrawItem(Graphics g, Rectangle rc, int ndx, int OrigNdx)
        {
            string sText = _Items[ndx].ToString();
            string sTextRight = ItemsRight[ndx] as string;
            // A row whose right-column entry is null is not drawn at all, and neither is its
            // separator.
            if (sTextRight != null)
            {
                Font font = null;
                font = Constants.FontNormal;
                Graphics gDevice = g;
                StringFormat sf = new StringFormat();

                Rectangle rect = rc;
                sf.Alignment = StringAlignment.Far;
                sf.LineAlignment = StringAlignment.Center;
                // The right-column text is aligned to the right edge, 5 pixels in.
                rect.Width -= 5;
                gDevice.DrawString(sTextRight, font, Constants.BlackBrush, rect, sf);


                sf.Alignment = StringAlignment.Near;
                sf.LineAlignment = StringAlignment.Center;
                rect.X += 5;
                // For a row 240 wide whose widest right text is 60, the left column starts 5
                // pixels in and is 235 - 70 = 165 wide.
                rect.Width -= 10 + CalcMaxWidthRight(g, font);
                gDevice.DrawString(sText, font, Constants.BlackBrush, rect, sf);
                gDevice.DrawLine(Constants.SeparatorLinePen, 0, rc.Bottom - 1, rc.Right, rc.Bottom - 1);
            }
        }
    }
}
