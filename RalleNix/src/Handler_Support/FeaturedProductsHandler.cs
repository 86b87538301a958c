/*
 * Lists catalog items for one category in a RenderedListControl, with an optional map
 * advertisement as the first row. Setting Category refills the item list. GetTotalHeight then
 * measures every row and stores per-row heights that GetItemSize returns, so it must run after the
 * items or the selection change for the sizes to match. The selected row expands to show the icon,
 * the name and price wrapped across lines, and the description. Other rows show name and price at
 * a fixed height. Measuring and drawing use the same available width: the list width less 10, and
 * less 20 more when the list scrolls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using RalleNix.Data;
using RalleNix.Server;
using RalleNix.Miscellaneous;
using RalleNix.Controls;

namespace RalleNix.Handler_Support
{
    public class FeaturedProductsHandler : BaseListHandler
    {
        /// <summary>
        /// Used to measure text and read the list width. It is set only by the public constructor.
        /// </summary>
        protected RenderedListControl RenderedList;
        /// <summary>
        /// Filled by GetTotalHeight: the ad row first when it is shown, then one entry per catalog
        /// item.
        /// </summary>
        protected List<int> ItemHeights = new List<int>();

        private FeaturedProductsHandler()
        {
        }

        public override string ToString()
        {
            return "FeaturedProductsHandler";
        }

        protected string _Category=string.Empty;
        public string Category
        {
            get
            {
                return _Category;
            }
            set
            {
                _Category=value;
                // Every assignment rebuilds the list from CatalogSettings, even when the value is
                // unchanged.
                Clear();

                if (_Category.Equals("FEATURED"))
                {
                    List<CatalogItem> items = CatalogSettings.Instance.GetFeaturedItems();
                    for (int i = 0; i < items.Count; i++)
                    {
                        _Items.Add(items[i]);
                    }

                    // add to Featured page display to handle the case when there are no
                    // free items.  It should bring user to the Store.
                    CatalogItem catItem = new CatalogItem();
                    catItem.Name = SharedStrings.GoToStore;
                    catItem.ID = "STORE";
                    AddItem(catItem);
                }
                else
                {
                    List<CatalogItem> items = CatalogSettings.Instance.GetItemsByCategory(_Category);
                    for (int i = 0; i < items.Count; i++)
                    {
                        _Items.Add(items[i]);
                    }
                }
            }
        }

        public FeaturedProductsHandler(Control rlControl)
        {
            // Fetches an ad before the list is shown. AdItem stays unchanged when map ads are
            // turned off.
            GetNextAd();
            RenderedList = rlControl as RenderedListControl;
        }

        protected override void GetNextAd()
        {
            if (ExpressSettings.ShowMapAds)
            {
                AdItem = AdvertisingCache.GetNextMapsAd();
            }
        }

        public override int GetItemSize(int ndx)
        {
            // Falls back to the base item size for indexes outside the heights measured by the
            // last GetTotalHeight.
            if (ndx >= 0 && ndx < ItemHeights.Count)
            {
                return ItemHeights[ndx];
            }

            return _ItemSize;
        }

        public override int GetTotalHeight()
        {
            ItemHeights.Clear();

            int height = 0;

            // handle the ad here
            if (ShowAd())
            {
                // The ad row is one bold line plus 8 pixels tall, or the image's own height when
                // the ad has one.
                int ah = Constants.FontBoldHeight + 8;
                if (AdItem.Image != null)
                {
                    ah = AdItem.Image.Height;
                }

                ItemHeights.Add(ah);

                height += ah;
            }

            Graphics g = RenderedList.CreateGraphics();

            int totalWidth = RenderedList.Width - 10;
            if (RenderedList.SupportScrolling)
            {
                totalWidth -= 20;
            }

            // The ad occupies row 0, so _Index is shifted down by one to match positions in
            // _Items.
            int selectedNdx = _Index - ((ShowAd()) ? 1 : 0);
            for (int i = 0; i < _Items.Count; ++i)
            {
                CatalogItem item = _Items[i] as CatalogItem;
                if (item != null)
                {
                    string itemPrice = string.Empty;

                    if (item.IsFree)
                    {
                        itemPrice =SharedStrings.FREE;
                    }
                    else
                    {
                        itemPrice = Utility.FormatCurrency(Utility.ParseDouble(item.Price), 0);
                        // Recurring prices get the period appended, so price text p with PType
                        // monthly becomes p/monthly.
                        if (item.PType.Equals("monthly") || item.PType.Equals("yearly"))
                        {
                            itemPrice = itemPrice + "/" + item.PType;
                        }
                    }

                    string itemData = string.Format("{0} - {1}", item.Name, itemPrice);

                    int ih = 0;

                    // Only the selected item is measured by wrapping. With 2 wrapped lines and
                    // without MotoQ logic, its height is 2×FontBoldHeight + 3×FontSmallHeight + 4.
                    if (i == selectedNdx)
                    {
                        int fw = totalWidth;
                        fw -= (item.Icon!=null) ? item.Icon.Width + 4 : 0;

                        int fl = Utility.CalcLinesRequiredForString(g, Constants.FontBold, itemData, fw);
                        ih = Constants.FontBoldHeight * fl;
                        if (Configuration.UseMotoQLogic)
                        {
                            ih += Constants.FontSmallHeight * 2 + 2;
                        }
                        else
                        {
                            ih += Constants.FontSmallHeight * 3 + 4;
                        }
                    }
                    else
                    {
                        // Unselected rows are always two bold lines plus a small gap, whatever the
                        // text length.
                        if (Configuration.UseMotoQLogic)
                        {
                            ih += Constants.FontBoldHeight * 2 + 2;
                        }
                        else
                        {
                            ih += Constants.FontBoldHeight * 2 + 4;
                        }
                    }

                    ItemHeights.Add(ih);

                    height += ih;
                }
            }

            // The Graphics from CreateGraphics is disposed once measuring is done.
            g.Dispose();

            return height;
        }

        protected override void OnDrawItem(Graphics g, Rectangle rc, int ndx, int OrigNdx)
        {
            CatalogItem item = _Items[ndx] as CatalogItem;
            if (item == null)
            {
                return;
            }

            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Near;
            format.LineAlignment = StringAlignment.Near;

            string cost = string.Empty;
            if (item.IsFree)
            {
                // The STORE entry shows no price text, so in the selected layout its name is drawn
                // alone.
                if (item.ID != "STORE")
                {
                    cost = SharedStrings.FREE;
                }
            }
            else
            {
                cost = Utility.FormatCurrency(Utility.ParseDouble(item.Price), 0);
                if (item.PType.Equals("monthly") || item.PType.Equals("yearly"))
                {
                    cost = cost + "/" + item.PType;
                }
            }

            // Selection is tested with OrigNdx, while ndx indexes _Items, matching the ad offset
            // applied in GetTotalHeight.
            if (OrigNdx == _Index)
            {
                int startIcon = 0;
                if (item.Icon != null)
                {
                    startIcon = item.Icon.Width + 4;
                    g.DrawImage(item.Icon, rc.Left + 2, rc.Top + 4);
                }

                int totalWidth = RenderedList.Width - 10;
                if (RenderedList.SupportScrolling)
                {
                    totalWidth -= 20;
                }
                // The width matches the one used in GetTotalHeight, so the wrapped lines fit the
                // measured row height.
                int fw = totalWidth - startIcon;

                string data = string.Empty;
                if (cost == string.Empty)
                {
                    data = item.Name;
                }
                else
                {
                    data = string.Format("{0} - {1}", item.Name, cost);
                }
                Rectangle rcD = new Rectangle(rc.Left + startIcon + 4, rc.Top + 2, fw, Constants.FontBoldHeight);
                // Each wrapped line is drawn one bold line height below the previous one. The
                // description then fills whatever height remains below the last line.
                List<string> lines = Utility.SegmentStringAcrossLines(g, Constants.FontBold, data, fw);
                foreach (string l in lines)
                {
                    g.DrawString(l, Constants.FontBold, Constants.BlackBrush, rcD, format);

                    rcD.Y += rcD.Height;
                }

                rcD.Height = rc.Bottom - rcD.Top;
                g.DrawString(item.Description, Constants.FontSmall, Constants.BlackBrush, rcD, format);
                g.DrawLine(RalleNix.Miscellaneous.Constants.SeparatorLinePen, rc.X, rc.Bottom - 1, rc.Right, rc.Bottom - 1);
            }
            else
            {
                Rectangle rcD = rc;

                // The name sits at the top left, and the cost is aligned to the bottom right of
                // the same inset rectangle.
                rcD.Inflate(-5, -2);

                g.DrawString(item.Name, Constants.FontBold, Constants.BlackBrush, rcD, format);

                format.Alignment = StringAlignment.Far;
                format.LineAlignment = StringAlignment.Far;
                g.DrawString(cost, Constants.FontBold, Constants.BlackBrush, rcD, format);
                g.DrawLine(RalleNix.Miscellaneous.Constants.SeparatorLinePen, rc.X, rc.Bottom - 1, rc.Right, rc.Bottom - 1);
            }
        }
    }
}
