/*
 * Draws purchased items from the shared PurchasedItemsCache as list rows. Each row shows the name
 * with a price or a free marker on its upper line. When an expiry date exists, a renew or expire
 * line follows below. Both the row count and each row's data are read from the cache at draw time,
 * so the list follows whatever the cache currently holds.
 */
using System;
using RalleNix.Data;
using RalleNix.Miscellaneous;
using System.Drawing;

namespace RalleNix.Handler_Support
{
	public class PurchasesListHandler : BaseListHandler
	{
		public PurchasedItem SelectedItem
		{
			get { return PurchasedItemsCache.Instance.GetItem(_Index); }
		}

		public override string ToString()
		{
			return "PurchasesListHandler";
		}

		public PurchasesListHandler()
		{
			// Scaled by Configuration.ScaleY; OnDrawItem splits each row height into two thirds
			// for the name line and one third for the date line.
			_ItemSize = Configuration.ScaleY(45);
		}

		public override object GetSelectedItem()
		{
			return _Index;
		}

		public override int GetNumItems()
		{
			return PurchasedItemsCache.Instance.GetNumItems();
		}

		protected override void OnDrawItem(Graphics g, Rectangle rc, int ndx, int OrigNdx)
		{
			PurchasedItem pi = PurchasedItemsCache.Instance.GetItem(ndx);
			if (pi == null) return;

			Rectangle rcText = rc;
			rcText.X += 5;
			rcText.Width -= 10;
			// Integer math: if GetItemSize returns 45, 45 / 3 * 2 gives 30 for the name line, and
			// the second line gets 45 / 3 = 15.
			rcText.Height = GetItemSize(ndx) / 3 * 2;

			string s = string.Empty;
			if (pi.IsFree)
			{
				s = string.Format("{0} ({1})", pi.Name, SharedStrings.FREE);
			}
			else
			{
				s = string.Format("{0} (${1})", pi.Name, pi.Price);
			}

			g.DrawString(s, Constants.FontBold, Constants.BlackBrush, rcText);

			if (pi.ExpDate.Length > 0)
			{
				rcText.Y += rcText.Height;
				rcText.Height = GetItemSize(ndx) / 3;

				string exp = string.Empty;
				// Exact, case-sensitive match: only "Y" selects the renew text, and any other
				// value shows the expiry text.
				if (pi.AutoBill.Equals("Y"))
				{
					exp = SharedStrings.RenewsFormat;
				}
				else
				{
					exp = SharedStrings.ExpiresFormat;
				}

				s = string.Format(exp, pi.ExpDate);
				g.DrawString(s, Constants.FontNormal, Constants.BlackBrush, rcText);
			}

			// Draw grey line at bottom for a separator
			g.DrawLine(Constants.SeparatorLinePen, 0, rc.Bottom - 1, rc.Right, rc.Bottom - 1);
		}
	}
}
