/*
 * A list handler that shows the catalog items of one category. Each row is two bold-font line
 * heights tall, with the item name drawn at the top left and its price at the bottom right.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using RalleNix.Miscellaneous;
using RalleNix.Data;

namespace RalleNix.Handler_Support {
    public class CatalogItemHandler : BaseListHandler {
        private String _Category = String.Empty;

        /// <summary>
        /// Setting a value empties the list and refills it from CatalogSettings.Instance. Reading
        /// it does not reload anything.
        /// </summary>
        public String Category {
            get { return _Category; }
            set {
                _Category = value;
                Clear();
                List<CatalogItem> items = CatalogSettings.Instance.GetItemsByCategory (_Category);
                for (int i = 0; i < items.Count; i++)
                    _Items.Add (items[i]);
            }
        }

        public CatalogItemHandler()
            : base() {
            _ItemSize = Constants.FontBoldHeight * 2;
        }

        public override string ToString() {
            return "CatalogItemHandler";
        }

        /// <summary>
        /// Rows whose item is not a CatalogItem are skipped. A free item shows the shared FREE
        /// text. Otherwise the parsed price is formatted, and "/monthly" or "/yearly" is added for
        /// those price types. The text is inset 5 pixels on each side and 2 pixels top and bottom.
        /// The separator is drawn on the row's last pixel line.
        /// </summary>
        protected override void OnDrawItem (Graphics g, Rectangle rc, int ndx, int OrigNdx) {
            CatalogItem item = _Items[ndx] as CatalogItem;
            if (item == null) return;

            String sPrice = String.Empty;
            if (item.IsFree) {
                sPrice = SharedStrings.FREE;
            }
            else {
                sPrice = Utility.FormatCurrency (Utility.ParseDouble (item.Price), 0);
                if (item.PType.Equals ("monthly") || item.PType.Equals ("yearly"))
                    sPrice = sPrice + "/" + item.PType;
            }

            Rectangle itemRect = rc;
            itemRect.Inflate (-5, -2);

            StringFormat sfLeftTop = new StringFormat();
            g.DrawString (item.Name, Constants.FontNormal, Constants.BlackBrush, itemRect, sfLeftTop);

            sfLeftTop.Alignment = StringAlignment.Far;
            sfLeftTop.LineAlignment = StringAlignment.Far;
            g.DrawString (sPrice, Constants.FontBold, Constants.BlackBrush, itemRect, sfLeftTop);

            g.DrawLine (Constants.SeparatorLinePen, rc.X, rc.Bottom - 1, rc.Right, rc.Bottom - 1);
        }
    }
}
