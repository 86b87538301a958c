/*
 * Shows the unexpired entries of CallNowCache, and optionally an ad, as list rows. Each row is
 * drawn either as a centred image or as a bold title with an optional right-aligned subtitle. The
 * constructor fetches an ad before calling Reload so that the ad image's height counts toward the
 * shared row height.
 */
using RalleNix.Data;
using RalleNix.Handler_Support;
using RalleNix.Miscellaneous;
using System.Drawing;

namespace Assist.Handler_Support
{
    public class CallNowListHandler : BaseListHandler
    {
        public CallNowListHandler()
        {
            // MainForm calls RefreshAd when the ad cache is refreshed.
            SupportsAds = true;
            GetNextAd();
            Reload();
        }

        public void Reload()
        {
            _Items.Clear();

            if (AdItem != null && AdItem.Image != null)
            {
                _ItemSize = AdItem.Image.Height + 3;
            }

            for (int i = 0; i < CallNowCache.Instance.Items.Count; i++)
            {
                CallNowItem cni = CallNowCache.Instance.Items[i];
                if (cni.IsExpired()) continue;

                if (cni.Image != null)
                {
                    int curSize = cni.Image.Height + 3;
                    // Keeps the tallest image plus 3 pixels as the row height; for example, images
                    // 40 and 50 pixels high give 53.
                    if (curSize > _ItemSize)
                    {
                        _ItemSize = curSize;
                    }
                }
                _Items.Add(cni);
            }
        }

        protected override void GetNextAd()
        {
            // With ads switched off, AdItem keeps its current value.
            if (ExpressSettings.ShowAssistAds)
            {
                AdItem = AdvertisingCache.GetNextAssistAd();
            }
        }

        protected override void OnDrawItem(Graphics g, Rectangle rc, int ndx, int OrigNdx)
        {
            StringFormat sf = new StringFormat();
            CallNowItem cni = _Items[ndx] as CallNowItem;

            sf.Alignment = StringAlignment.Near;

            Rectangle rcText = new Rectangle(rc.X + 4, rc.Y, rc.Width - 8, rc.Height);

            if (cni.Image != null)
            {
                // Centres the image vertically within the item's size and horizontally within rc.
                int y = rc.Y + (GetItemSize(ndx) - cni.Image.Height) / 2;
                int x = rc.X + (rc.Width - cni.Image.Width) / 2;
                Utility.DrawImageTransparent(g, cni.Image, x, y);
            }
            else if (cni.Title != string.Empty)
            {
                g.DrawString(cni.Title, Constants.FontBold, Constants.BlackBrush, rcText, sf);

                if (cni.SubTitle != string.Empty)
                {
                    // The subtitle box covers the lower half of the text area, and Far alignment
                    // pushes the subtitle to its right edge.
                    Rectangle rc2 = new Rectangle(rcText.X, rcText.Y + rcText.Height / 2, rcText.Width, rcText.Height / 2);
                    sf.Alignment = StringAlignment.Far;
                    g.DrawString(cni.SubTitle, Constants.FontBoldItalic, Constants.BlackBrush, rc2, sf);
                }
            }

            // The separator runs along the row's last pixel line, starting at x 0 rather than at
            // rc.X.
            g.DrawLine(Constants.SeparatorLinePen, 0, rc.Bottom - 1, rc.Right, rc.Bottom - 1);
        }
    }
}
