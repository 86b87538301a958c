/*
 * Shows the mail accounts that Utility.GetEMailAccounts returns in a BaseListHandler list, drawing
 * each account name in bold with a separator line beneath.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using RalleNix.Data;
using RalleNix.Miscellaneous;

namespace RalleNix.Handler_Support
{
	public class OutlookAccountHandler : BaseListHandler
	{
		public override string ToString()
		{
			return "OutlookAccountHandler";
		}

		public OutlookAccount SelectedItem
		{
			get
			{
                // Returns null when the index is past the end, for example index 0 on an empty
                // account list.
                if (_Index >= Items.Count)
				    return null;
                
                return Items[_Index];
			}
		}

        /// <summary>
        /// Filled once when the handler is constructed, so accounts added later are not seen until
        /// a new handler is created.
        /// </summary>
        private List<OutlookAccount> Items = Utility.GetEMailAccounts();

		public OutlookAccountHandler()
		{
		}

		/// <summary>
		/// Returns the boxed index, not the account; SelectedItem gives the account object.
		/// </summary>
		public override object GetSelectedItem()
		{
			return _Index;
		}

		public override int GetNumItems()
		{
			return Items.Count;
		}

		protected override void OnDrawItem(Graphics g, Rectangle rc, int ndx, int OrigNdx)
		{
			OutlookAccount oa = Items[ndx];
			if (oa == null) return;

			g.DrawString(oa.Name, Constants.FontBold, Constants.BlackBrush, rc);

			// Draw grey line at bottom for a separator
			g.DrawLine(Constants.SeparatorLinePen, 0, rc.Bottom - 1, rc.Right, rc.Bottom - 1);
		}
	}
}
