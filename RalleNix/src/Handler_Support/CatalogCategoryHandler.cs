/*
 * Draws one row of a catalog category list: the description in bold at the left and the item count
 * in parentheses at the right. Both are centred vertically in the row, inset horizontally by a
 * scaled 5 pixels, and a separator line is drawn along the row's bottom edge.
 */
using System.Drawing;
using RalleNix.Data;
using RalleNix.Miscellaneous;

namespace RalleNix.Handler_Support
{
    public class CatalogCategoryHandler : BaseListHandler
    {
        public CatalogCategoryHandler()
        {
        }

        public override string ToString()
        {
            return "CatalogCategoryHandler";
        }

        protected override void OnDrawItem(Graphics g, Rectangle rc, int ndx, int OrigNdx)
        {
            CatalogCategory item = _Items[ndx] as CatalogCategory;
            // A row whose item is not a CatalogCategory is left blank.
            if (item == null)
            {
                return;
            }

            Rectangle rcD = rc;
            rcD.Inflate(-Configuration.ScaleX(5), 0); 

            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Near;
            format.LineAlignment = StringAlignment.Center;

            g.DrawString(item.Description, Constants.FontBold, Constants.BlackBrush, rcD, format);

            format.Alignment = StringAlignment.Far;
            g.DrawString(string.Format("({0})", item.NumItems), Constants.FontNormal, Constants.BlackBrush, rcD, format);
			g.DrawLine(RalleNix.Miscellaneous.Constants.SeparatorLinePen, 0, rc.Bottom - 1, rc.Right, rc.Bottom - 1);            
        }
    }
}
