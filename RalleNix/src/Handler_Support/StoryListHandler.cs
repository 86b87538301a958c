/*
 * Lays out and draws the stories of one category as list rows, loading the rows from
 * NewsItemsCache and stamping each with the category's icon. Setting CategoryItem loads the icon
 * and refills the items. GetTotalHeight measures every title against the list width and records
 * per-row heights. GetItemSize hands those heights back to the list, and OnDrawItem paints each
 * row. Unread stories are measured and drawn in bold and read ones in the normal font, so both
 * passes pick the same font for a row.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using RalleNix.util.logging;

using RalleNix.Miscellaneous;
using RalleNix.Data;
using RalleNix.Controls;

namespace RalleNix.Handler_Support
{
    public class StoryListHandler : BaseListHandler
	{
        protected static Logger logger = Logger.global;

		protected RenderedListControl RenderedList;
		protected CategoryItem categoryItem;
		protected Image imgCategory;

		/// <summary>
		/// Filled by GetTotalHeight: the advert row's height comes first when an advert is shown,
		/// then one entry per item in _Items order.
		/// </summary>
		protected List<int> ItemHeights = new List<int>();

        private StoryListHandler()
		{
        }


		public override string ToString()
		{
			return string.Format("StoryListHandler({0})", CategoryID);
		}


		public CategoryItem CategoryItem
        {
            get
            {
                return categoryItem;
            }

            set
            {
				// The icon is reloaded only on the first assignment or when the category ID
				// changes, falling back to the small icon when no large one loads; the items are
				// refreshed on every assignment.
				if (categoryItem == null || categoryItem.CategoryID != value.CategoryID)
				{
					categoryItem = value;
					imgCategory = Utility.LoadImage(categoryItem.LargeIconName);
					if (imgCategory == null)
						imgCategory = Utility.LoadImage(categoryItem.SmallIconName);
				}

				RefreshFromCache();
            }
        }


		public string CategoryID
		{
			get
			{
				if (categoryItem != null)
					return categoryItem.CategoryID;
				else
					return string.Empty;
			}
		}


		public void RefreshFromCache()
		{
			Clear();

			List<NewsItem> newsItems = NewsItemsCache.Instance.GetItemsForCategory(CategoryID);
			foreach (NewsItem Item in newsItems)
			{
				_Items.Add(Item);
			}
		}


        public StoryListHandler(Control rlControl)
		{
			RenderedList = rlControl as RenderedListControl;
        }


		/// <summary>
		/// Linear search for the first item that Equals the story; on null or no match, _Index
		/// keeps its previous value.
		/// </summary>
		public void SetSelectedItem(NewsItem story)
		{
			if (story == null)
				return;
			for (int k = 0; k < _Items.Count; ++k)
			{
				NewsItem newsItem = _Items[k] as NewsItem;
				if (newsItem.Equals(story))
				{
					_Index = k;
					break;
				}
			}
		}


		public override int GetItemSize(int ndx)
		{
			// Before GetTotalHeight has run, or past its entries, the default _ItemSize is
			// returned.
			if (ndx >= 0 && ndx < ItemHeights.Count)
				return (ItemHeights[ndx]);
			return _ItemSize;
		}


		public override int GetTotalHeight()
		{
			ItemHeights.Clear();
			int HeightTotal = 0;

			if (ShowAd())
			{
				int AdHeight = Constants.FontBoldHeight + Configuration.ScaleY(8);
				if (AdItem.Image != null)
					AdHeight = AdItem.Image.Height;

				ItemHeights.Add(AdHeight);
				HeightTotal += AdHeight;
			}

			Graphics g = RenderedList.CreateGraphics();
				
			// Wrap width leaves out the scrollbar when the list scrolls, a ScaleX(5) margin and,
			// below, the icon width; OnDrawItem removes the same margin and icon width, so
			// measured and drawn wrapping agree.
			int wrapWidth = RenderedList.Width - (RenderedList.SupportScrolling ? Constants.CXVSCROLL : 0) - Configuration.ScaleX(5);

			ShowAd();

			int minHeight = 0;
			if (imgCategory != null)
			{
				// A row is at least the icon plus a gap: with a 16-pixel icon and ScaleY(2) giving
				// 2, minHeight is 18, so a one-line title 14 pixels tall still gets an 18-pixel
				// row.
				minHeight = imgCategory.Height + Configuration.ScaleY(2);
				wrapWidth -= imgCategory.Width;
			}

			for (int k = 0; k < _Items.Count; ++k)
			{
				NewsItem newsItem = _Items[k] as NewsItem;
				string sTitle = newsItem.Title.Replace("\n", string.Empty);
				sTitle = sTitle.Trim();
			
				int height = 0;
				// Height is lines times font height, e.g. an unread title wrapping to 2 lines in a
				// 14-pixel bold font needs 28.
				if (newsItem.ReadStory)
				{
					int lines = Utility.CalcLinesRequiredForString(g, Constants.FontNormal, sTitle, wrapWidth);
					height = Constants.FontNormalHeight * lines;
				}
				else
				{
					int lines = Utility.CalcLinesRequiredForString(g, Constants.FontBold, sTitle, wrapWidth);
					height = Constants.FontBoldHeight * lines;
				}

				if (minHeight > height)
					height = minHeight;


				ItemHeights.Add(height);
				HeightTotal += height;
			}

			g.Dispose();

			return HeightTotal;
		}

		protected override void OnDrawItem(Graphics g, Rectangle rc, int ndx, int OrigNdx)
		{
			NewsItem item = _Items[ndx] as NewsItem;
			if (item == null)
				return;
			Font StoryFont = null;
			if (item.ReadStory)
				StoryFont = Constants.FontNormal;
			else
				StoryFont = Constants.FontBold;

			int imgWidth = 0;

			if (imgCategory != null)
			{
				imgWidth = imgCategory.Width;

				// Centres the icon vertically: a 28-pixel row and a 16-pixel icon put it 6 pixels
				// below the row top.
				int center = rc.Y + (GetItemSize(ndx) - imgCategory.Height) / 2;

				Utility.DrawImageTransparent(g, imgCategory, Configuration.ScaleY(2), center);
			}

			Rectangle rcClient = rc;
			rcClient.X += imgWidth + Configuration.ScaleX(5);
			rcClient.Width -= imgWidth + Configuration.ScaleX(5);

			string sTitle = item.Title.Trim();
			sTitle = sTitle.Replace("\n", string.Empty);
			g.DrawString(sTitle, StoryFont, Constants.BlackBrush, rcClient);
			g.DrawLine(Constants.SeparatorLinePen, rc.X, rc.Bottom - 1, rc.Right, rc.Bottom - 1);
		}
	}
}
