/*
 * Holds the data and navigation for a custom-drawn list: the items, the selected row, and the
 * rectangle recorded for each drawn row so that taps can be matched to rows. While an ad item is
 * present it occupies row 0, and GetItem, DrawItem, GetNumItems and GetItemSize all shift by one,
 * so item k shows as row k+1. Subclasses fetch ads in GetNextAd and draw rows in OnDrawItem, which
 * receives the position in the item list as well as the row number. Up and down moves keep the
 * selection inside the row count, while the other focus and key hooks here only return false.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using RalleNix.Miscellaneous;
using RalleNix.Interfaces;
using RalleNix.Data;

namespace RalleNix.Handler_Support
{
    public class BaseListHandler : ISupportRenderedList, ISupportTabbing
    {
        public override string ToString() { return "BaseListHandler"; }

        protected RalleNix.Data.AdvertisingItem  AdItem = null;        
        protected SolidBrush                      ActiveShadingBrush = Constants.ShadingBrush;
        protected SolidBrush                      InactiveShadingBrush = Constants.InactiveShadingBrush;

        #region Advertising Support

        /// <summary>
        /// The selected row, counted with the ad row included when an ad is shown.
        /// </summary>
        protected int   _Index = 0;        
        protected bool  SupportsAds = false;
       
        protected virtual void GetNextAd()
        {
        }

        public virtual bool ShowAd()
        {
            return (AdItem != null);
        }
        
        public virtual void CountAdImpression()
        {
            if(ShowAd())
            {                
                AdItem.Impression();
            }
        }

        /// <summary>
        /// When a new ad appears where there was none, the selection moves down one row so it stays
        /// on the same item. For example, row 2 becomes row 3.
        /// </summary>
        public virtual void RefreshAd()
        {
            if(!SupportsAds)
                return;

            int tmp = _Index;
            bool wasShown = ShowAd();
            GetNextAd();

            if(ShowAd() && !wasShown)
            {
                _Index = ++tmp;
            }
        }

        public void DisableAd()
        {
            AdItem = null;
        }
        
        #endregion
        
        protected List<Object>                _Items = new List<object>();
        protected Dictionary<int,Rectangle>   _ItemRects = new Dictionary<int,Rectangle>();
        
        // Make the default item size big enough to make the list easily readable on larger screens
        // without the use of font size help.
        protected int _ItemSize = Constants.FontNormalHeight + Configuration.ScaleY(8);
        public int ItemSize
        {
            get { return _ItemSize; }
            set { _ItemSize = value; }
        }

        

        public virtual void AddItem(Object item)
        {
            if(item != null)
                _Items.Add(item);
        }

        public void Clear()
        {
            _ItemRects.Clear();
            _Items.Clear();            
            Reset();
        }

        public virtual void SetSelectedIndex(int ndx) { _Index = ndx; }

        /// <summary>
        /// Returns the first recorded rectangle that contains the point, or -1. A row that has
        /// never been given a rectangle cannot be hit.
        /// </summary>
        public virtual int HitTarget(Point pt)
        {
            foreach(int ndx in _ItemRects.Keys)
            {
                if(this._ItemRects[ndx].Contains(pt))
                    return ndx;
            }

            return -1; // no hit
        }
       
        /// <summary>
        /// The selection starts on the first real item, which skips the ad row when an ad is shown.
        /// </summary>
        public virtual void Reset()
        {
            if(ShowAd())
                _Index = 1;
            else
                _Index = 0;
        }
       
        /// <summary>
        /// A tap outside every recorded row leaves the selection unchanged.
        /// </summary>
        public virtual void MouseDown(object sender, MouseEventArgs e)
        {
            Point pt = new Point(e.X, e.Y);
            int ndx = HitTarget(pt);
            if(ndx != -1) _Index = ndx;
        }


        public virtual void SetItemRect(int ndx, Rectangle rc)
        {
            _ItemRects[ndx] = rc;
        }

        public virtual Rectangle GetItemRect(int ndx)
        {
            if(_ItemRects.ContainsKey(ndx))
                return _ItemRects[ndx];

            return Rectangle.Empty;
        }

        public virtual int GetSelectedIndex()
        {
            return _Index;
        }

        public virtual Object GetSelectedItem()
        {
            return GetItem(_Index);
        }

        /// <summary>
        /// Turns a row number into an item. With an ad shown, row 0 gives null and row 3 gives
        /// _Items[2]. Any row outside the list also gives null.
        /// </summary>
        public virtual object GetItem(int ndx)
        {
            if(ShowAd())
            {
                if(ndx == 0)
                    return null;
                else
                    ndx--;
            }

            if((ndx >= 0) && (ndx < _Items.Count))
                return _Items[ndx];
            else
                return null;
        }

        public virtual int GetNumItems()
        {
            return _Items.Count + (ShowAd()?1:0);
        }

        /// <summary>
        /// Only the ad row can be taller than the others: it grows to the image height plus 1 when
        /// that is larger. For example, with an item size of 20 and an image 30 high, the ad row is
        /// 31.
        /// </summary>
        public virtual int GetItemSize(int ndx)
        {
            int itemSize = _ItemSize;

            if(ndx == 0 && ShowAd() && AdItem.Image != null)
            {
                int adSize = AdItem.Image.Height + 1;

                if(adSize > itemSize)
                    return adSize;
            }

            return itemSize;
        }

        /// <summary>
        /// Adds up each row's height, so a tall ad row is included in the total.
        /// </summary>
        public virtual int GetTotalHeight()
        {
            int numItems = GetNumItems();
            int retVal = 0;

            for(int i=0; i<numItems; i++)
            {
                retVal += GetItemSize(i);
            }

            return retVal;
        }

        /// <summary>
        /// The highlight is filled before the content is drawn, so the text and image appear on top
        /// of it. The brush depends on whether the list control has focus.
        /// </summary>
        public virtual void DrawItem(Graphics g, Rectangle rc, int ndx, bool controlHasFocus)
        {
            int origNdx = ndx;

            if(ndx == _Index)
            {
                if(controlHasFocus)
                    g.FillRectangle(ActiveShadingBrush, rc);
                else
                    g.FillRectangle(this.InactiveShadingBrush, rc);
            }

            if(ShowAd())
            {
                if(ndx == 0)
                {
                    if(AdItem.Image != null)
                    {
                        // Centres the image in the row. For a row of 240 by 40 and an image of 100
                        // by 30, x = 120 - 50 = 70 and y = 20 - 15 = 5.
                        int y = rc.Top + rc.Height/2 - AdItem.Image.Height/2;
                        int x = rc.Left + rc.Width/2 - AdItem.Image.Width/2;
                        g.DrawImage(AdItem.Image, x, y);
                    }
                    else
                    {                        
                        StringFormat sf = new StringFormat();                        

                        sf.Alignment = StringAlignment.Center;
                        sf.LineAlignment = StringAlignment.Center;
                        g.DrawString(AdItem.adText, Constants.FontBold, Constants.BlackBrush, rc, sf);
                    }

                    // The ad row draws its own separator along its bottom pixel row and returns
                    // early, so OnDrawItem is never called for it.
                    g.DrawLine(Constants.SeparatorLinePen, 0, rc.Bottom-1, rc.Right, rc.Bottom-1);

                    return;
                }
                else
                {
                    ndx--;
                }
            }

            // Receives the position in the item list, already shifted past the ad row, along with
            // the original row for comparisons such as the selection.
            OnDrawItem(g, rc, ndx, origNdx);
        }

        protected virtual void OnDrawItem(Graphics g, Rectangle rc, int ndx, int OrigNdx)
        {
        }

        /// <summary>
        /// Only the ad row does anything here: it returns the ad's result. Any other row returns
        /// false.
        /// </summary>
        public virtual bool Action()
        {
            bool bLaunchAd  = false;
            bool bRetVal    = false;

            if(ShowAd() && _Index == 0)
            {
                bRetVal = AdItem.Action(out bLaunchAd);                               
            }

            return bRetVal;
        }

        /// <summary>
        /// The limit includes the ad row. For example, 3 items plus an ad make 4 rows, so the
        /// selection stops at row 3.
        /// </summary>
        public virtual bool MoveDown()
        {
            if(_Index < GetNumItems()-1)
            {
                _Index++; 
                return true;
            }                                            

            return false;
        }

        public virtual bool MoveUp()
        {
            if(_Index > 0)
            {
                _Index--;
                return true;
            }

            return false;
        }

        public virtual bool MoveLeft(bool bRocker)
        {
            return false;
        }

        public virtual bool MoveRight(bool bRocker)
        {
            return false;
        }

        public virtual bool SetFocus()
        {
            return false;
        }

        public virtual bool LoseFocus()
        {
            return false;
        }

        public virtual bool HandleKey(KeyEventArgs e)
        {
            return false;
        }       
    }
}
