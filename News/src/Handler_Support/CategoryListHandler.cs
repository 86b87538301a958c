using System;
using System.Drawing;
using System.Collections.Generic;
using RalleNix.Data;
using RalleNix.Handler_Support;
using RalleNix.Miscellaneous;

namespace News.Handler_Support
{
    /// <summary>
    /// Lists the visible news categories, each with its icon and its unread/total story counts.
    /// Row 0 is a news ad while ShowAd() is true.
    /// </summary>
    public class CategoryListHandler : BaseListHandler
    {
        /// <summary>
        /// Small icons by category ID, each loaded once; null when the icon is missing.
        /// </summary>
        protected Dictionary<string, Image> imgCategories = new Dictionary<string, Image>();

        public CategoryListHandler()
        {
            // MainForm calls RefreshAd when the ad cache is refreshed.
            SupportsAds = true;
            GetNextAd();
            InitializeItems();
        }

        /// <summary>
        /// Rebuilds the rows from the visible categories in NewsSettings. The selection stays on
        /// the same category while it is still listed, and otherwise goes to the first one.
        /// </summary>
        public void InitializeItems()
        {
            CategoryItem selected = GetSelectedItem() as CategoryItem;
            Clear();

            foreach (CategoryItem item in NewsSettings.Instance.GetSelectedItems())
            {
                if (!imgCategories.ContainsKey(item.CategoryID))
                    imgCategories[item.CategoryID] = Utility.LoadImage(item.SmallIconName);

                // Every row shares one height, at least the tallest icon plus 2 pixels.
                Image img = imgCategories[item.CategoryID];
                if (img != null && img.Height + Configuration.ScaleY(2) > _ItemSize)
                    _ItemSize = img.Height + Configuration.ScaleY(2);

                _Items.Add(item);
            }

            SetSelectedItem(selected);
        }

        /// <summary>
        /// Selects the category's row, counting the ad row. A category that is not listed leaves
        /// the selection unchanged.
        /// </summary>
        public void SetSelectedItem(CategoryItem category)
        {
            int ndx = _Items.IndexOf(category);
            if (ndx != -1)
                _Index = ndx + (ShowAd() ? 1 : 0);
        }

        protected override void GetNextAd()
        {
            if (ExpressSettings.ShowNewsAds)
            {
                AdItem = AdvertisingCache.GetNextNewsAd();
            }
        }

        /// <summary>
        /// Draws the icon, then the category title with "(unread/total)", bold while any story is
        /// unread, as the story list draws unread stories.
        /// </summary>
        protected override void OnDrawItem(Graphics g, Rectangle rc, int ndx, int OrigNdx)
        {
            CategoryItem item = _Items[ndx] as CategoryItem;
            if (item == null)
                return;

            int unread = NewsItemsCache.Instance.UnreadItems(item.CategoryID);
            int total = NewsItemsCache.Instance.TotalItems(item.CategoryID);

            int x = rc.X + Configuration.ScaleX(2);
            Image img = imgCategories[item.CategoryID];
            if (img != null)
            {
                // The icon is centred vertically in the row.
                Utility.DrawImageTransparent(g, img, x, rc.Y + (rc.Height - img.Height) / 2);
                x += img.Width + Configuration.ScaleX(5);
            }

            StringFormat sf = new StringFormat();
            sf.LineAlignment = StringAlignment.Center;
            Rectangle rcText = new Rectangle(x, rc.Y, rc.Right - x, rc.Height);
            Font font = (unread > 0) ? Constants.FontBold : Constants.FontNormal;
            g.DrawString(String.Format("{0} ({1}/{2})", item.CategoryTitle, unread, total), font, Constants.BlackBrush, rcText, sf);

            g.DrawLine(Constants.SeparatorLinePen, rc.X, rc.Bottom - 1, rc.Right, rc.Bottom - 1);
        }
    }
}
