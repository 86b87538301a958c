/*
 * List handler whose rows have varying heights. GetTotalHeight rebuilds ItemHeights, putting an
 * optional ad row first and then one row per item, and GetItemSize reads from that list.
 * GetItemSize therefore only gives per-row values after GetTotalHeight has run. OnDrawItem draws
 * an optional vertically centered icon, the item name to its right, and a separator along the
 * bottom of the row.
 */
using System;
using System.Collections.Generic;
using Microsoft.WindowsCE.Forms;
using System.Drawing;
using RalleNix.Miscellaneous;
using RalleNix.Data;


namespace RalleNix.Handler_Support
{
    public class ImageListHandler : BaseListHandler
    {
        protected List<int> ItemHeights = new List<int>();

        public override string ToString()
        {
            return "ImageListHandler";
        }

        /// <summary>
        /// An index outside the cached list, including any index before GetTotalHeight has run,
        /// falls back to _ItemSize. When the ad is shown, index 0 is the ad row.
        /// </summary>
        public override int GetItemSize(int ndx)
        {
            if (ndx >= 0 && ndx < ItemHeights.Count)
                return ItemHeights[ndx];
            else
                return _ItemSize;
        }

        public override int GetTotalHeight()
        {
            ItemHeights.Clear();

            int total = 0;

            if (ShowAd())
            {
                // Determine the proper height for the ad item
                int thisHeight = Constants.FontBoldHeight + Configuration.ScaleY(8);
                if (AdItem.Image != null)
                    thisHeight = AdItem.Image.Height;

                ItemHeights.Add(thisHeight);
                total += thisHeight;
            }

            for (int i = 0; i < _Items.Count; i++)
            {
                // Each entry is cast with 'as' and used without a null check, so every item must
                // be an ImageListHandlerItem here.
                ImageListHandlerItem item = _Items[i] as ImageListHandlerItem;
                int thisHeight = 0;

                // A 32-pixel icon gives a row of 36 pixels if ScaleY(4) returns 4.
                if (item.Icon != null)
                    thisHeight = item.Icon.Height + Configuration.ScaleY(4);
                else
                    thisHeight = Constants.FontNormalHeight + Configuration.ScaleY(4);

                ItemHeights.Add(thisHeight);
                total += thisHeight;
            }

            return total;
        }

        protected override void OnDrawItem(Graphics g, Rectangle rc, int ndx, int OrigNdx)
        {
            // ndx indexes _Items directly; OrigNdx is not used.
            ImageListHandlerItem item = _Items[ndx] as ImageListHandlerItem;

            if (item == null)
                return;

            string name = item.Name;
            Font font = item.Font;
            Image icon = item.Icon;

            int thisImgWidth = 0;

            if (icon != null)
            {
                rc.X += Configuration.ScaleX(2);
                // Centers the icon vertically: a 40-pixel row and a 16-pixel icon give pady = rc.Y
                // + 12.
                int pady = rc.Y + ((rc.Height / 2) - (icon.Height / 2));
                thisImgWidth = icon.Width;
                Utility.DrawImageTransparent(g, icon, rc.X, pady);
            }

            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Near;
            format.LineAlignment = StringAlignment.Center;

            // Text starts after the icon width plus a scaled 5-pixel gap; without an icon, only
            // the gap is added.
            rc.X += thisImgWidth + Configuration.ScaleX(5);
            g.DrawString(name, font, Constants.BlackBrush, rc, format);
            // The separator runs from x 0 to the row's right edge, on its last pixel row.
            g.DrawLine(Constants.SeparatorLinePen, 0, rc.Bottom - 1, rc.Right, rc.Bottom - 1);
        }
    }

    public class ImageListHandlerItem
    {
        public Image Icon = null;
        public string Name = string.Empty;
        public Font Font = Constants.FontNormal;

        public ImageListHandlerItem(string name, Image icon, Font font)
        {
            this.Name = name;
            this.Icon = icon;
            this.Font = font;
        }
    }
}
