/*
 * Holds a list of text items, each with a checked flag, and draws each one as an on or off image
 * followed by its text. DrawItem loads the images lazily through OnLoadImages, retrying on every
 * draw until it returns true, then hands over to OnDrawItem. OnDrawItem measures all strings after
 * an AddString and uses the widest one to center the image-and-text block. Subclasses supply the
 * images and the effect of Action through OnLoadImages and OnAction, whose base versions return
 * false. Accessors that take an index ignore out-of-range values.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RalleNix.Handler_Support
{
	public class BaseControlListHandler : BaseListHandler
	{
        /// <summary>
        /// Per-row state held in the base _Items list and cast back with as on each access.
        /// </summary>
        protected class ControlItem
        {
            public bool selected;
            public string text = string.Empty;
        }

        public enum RenderFocusType { None, Rectangle, Fill };

        /// <summary>
        /// Set by AddString and cleared by RecalcMaxStringWidth; while true, the next OnDrawItem
        /// re-measures every string before drawing.
        /// </summary>
        protected bool RecalcMaxString = true;
        protected Image ImageOn;
        protected Image ImageOff;
        /// <summary>
        /// Stays false until OnLoadImages reports both images loaded, so DrawItem keeps calling it
        /// on each draw until then.
        /// </summary>
        protected bool ImagesLoaded;

        /// <summary>
        /// Widest measured item text in pixels; only centered alignment reads it.
        /// </summary>
        protected int _MaxStringWidth;
        protected int _ItemOffset = 0;
        /// <summary>
        /// Extra vertical shift added to the image's centered y position only, not to the text.
        /// </summary>
        protected int _ImageYOffset = 0;
        protected StringAlignment _AlignItems = StringAlignment.Center;
        protected bool _DrawSeparator;
        protected RenderFocusType _RenderFocusAs = RenderFocusType.Rectangle;

        protected Font _Font = RalleNix.Miscellaneous.Constants.FontBold;

        public int ItemOffset
        {
            get { return _ItemOffset; }
            set { _ItemOffset = value; }
        }

        public StringAlignment AlignItems
        {
            get { return _AlignItems; }
            set 
            {
                // Choosing Near while the offset is 0 sets a 2-pixel offset; a nonzero offset that
                // was set earlier is kept.
                if (value == StringAlignment.Near && _ItemOffset == 0) _ItemOffset = 2;
                _AlignItems = value;
            }
        }

        public Font Font
        {
            get { return _Font; }
            set { _Font = value; }
        }

        public bool DrawSeparator
        {
            get { return _DrawSeparator; }
            set { _DrawSeparator = value; }
        }

        public RenderFocusType RenderFocusAs
        {
            get { return _RenderFocusAs; }
            set { _RenderFocusAs = value; }
        }

        protected virtual bool OnLoadImages()
        {
            return false;
        }

        protected virtual bool OnAction()
        {
            return false;
        }

        protected virtual void OnMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Rows are treated as equal height, so the row under the pointer is y divided by item
            // 0's size; with size 24 and y 50, ndx is 2.
            int ndx = e.Y / GetItemSize(0);

            //if the mouse is in an area not containing an item, return
            if (ndx >= GetNumItems()) return;

            //if not the same index, reset the index
            if (ndx != _Index) _Index = ndx;
        }

        protected virtual void OnDrawItem(Graphics g, Rectangle rc, int ndx, bool controlHasFocus)
        {
            if (RecalcMaxString)
                RecalcMaxStringWidth(g);
            // If the image this row needs is missing, the method returns before drawing anything,
            // including the focus and the separator.
            Image img = IsChecked(ndx) ? ImageOn : ImageOff;
            ControlItem control = this._Items[ndx] as ControlItem;

            if (img == null) 
                return;

            SizeF sz = g.MeasureString(control.text, _Font);

            int x = rc.X;
            int y = rc.Y + (rc.Height / 2 - img.Height / 2) + _ImageYOffset;

            if (AlignItems == StringAlignment.Center)
            {
                // Centering uses the widest string rather than this item's, so every image lands
                // in the same column; with row width 240, image 16 and max string 100, the block
                // is 120 wide and x = 60.
                int Width = img.Width + _MaxStringWidth + 4;
                x = (rc.Width / 2 - Width / 2);
            }

            /************************/
            /** Focus Rendering
             *  ---------------
             *  Fill shades the background, Rectangle draws a border
             *  this could be turned off all-together
             * **********************/
            if (ndx == _Index && _RenderFocusAs == RenderFocusType.Fill)
            {
                if (controlHasFocus)
                {
                    g.FillRectangle(RalleNix.Miscellaneous.Constants.ShadingBrush, rc);
                }
                else
                {
                    g.FillRectangle(RalleNix.Miscellaneous.Constants.InactiveShadingBrush, rc);
                }
            }

            // The offset is applied on top of either alignment, so centered rows shift right as
            // well.
            if (_ItemOffset > 0)
                x += _ItemOffset;

            g.DrawImage(img, x, y);


            // Text starts 4 pixels after the image, the same gap counted in the centered block
            // width.
            x += img.Width + 4;
            // Text is centered vertically on its own measured height, independent of the image
            // position.
            y = rc.Y + (rc.Height / 2 - (int) sz.Height / 2);
            

            // Sized to the measured text so that the focus border below wraps exactly around it.
            Rectangle rect = new Rectangle(x, y, (int) sz.Width, (int) sz.Height);

            g.DrawString(control.text, _Font, RalleNix.Miscellaneous.Constants.BlackBrush, rect);

            if (controlHasFocus && ndx == _Index && _RenderFocusAs == RenderFocusType.Rectangle)
            {
                // Grows the border 2 pixels beyond the text on every side.
                rect.Inflate(2, 2);
                Pen pen = new Pen(RalleNix.Miscellaneous.Constants.ColorPalmControlFocus);
                g.DrawRectangle(pen, rect);
                pen.Dispose();
            }

            if (_DrawSeparator)
                g.DrawLine(RalleNix.Miscellaneous.Constants.SeparatorLinePen, 0, rc.Bottom - 1, rc.Right, rc.Bottom - 1);
        }

        public void RecalcMaxStringWidth(Graphics g)
        {
            // Starts from the current maximum rather than zero, so the stored width only ever
            // grows, even when text becomes shorter.
            int nCount = _Items.Count;
            for (int i = 0; i < nCount; i++)
            {
                ControlItem control = this._Items[i] as ControlItem;
                int width = (int) g.MeasureString(control.text, _Font).Width;
                if (width > _MaxStringWidth)
                    _MaxStringWidth = width;
            }

            RecalcMaxString = false;
        }

        public int AddString(string text)
        {
            ControlItem control = new ControlItem();
            control.text = text;
            control.selected = false;

            _Items.Add(control);

            // Forces the next draw to re-measure every string; the return value is the new item's
            // index.
            RecalcMaxString = true;
            return _Items.Count - 1;
        }

        /// <summary>
        /// Out-of-range indices are ignored; RadioButtonControlHandler overrides this method to
        /// keep a single row checked.
        /// </summary>
        public virtual void SetItemChecked(int ndx, bool bChecked)
        {
            if (ndx >= 0 && ndx < _Items.Count)
            {
                ControlItem control = this._Items[ndx] as ControlItem;
                control.selected = bChecked;
            }
            
        }

        public virtual void SetItemText(int ndx, string text)
        {
            if (ndx >= 0 && ndx < _Items.Count)
            {
                ControlItem control = this._Items[ndx] as ControlItem;
                control.text = text;
            }
        }

        public virtual string GetItemText(int ndx)
        {
            // An out-of-range index yields an empty string rather than an exception.
            string stringValue = string.Empty;

            if (ndx >= 0 && ndx < _Items.Count)
            {
                ControlItem control = this._Items[ndx] as ControlItem;
                stringValue = control.text;
            }

            return stringValue;
        }

        public bool IsChecked(int ndx)
        {
            // Unchecked is reported for any out-of-range index.
            bool b = false;

            if (ndx >= 0 && ndx < _Items.Count)
            {
                ControlItem control = this._Items[ndx] as ControlItem;
                b = control.selected;
            }

            return b;
        }

        public override object GetSelectedItem()
        {
            // Returns the current row's text, not its ControlItem, or null when _Index lies
            // outside the list.
            if (_Index >= 0 && _Index < this._Items.Count)
            {
                ControlItem control = this._Items[_Index] as ControlItem;
                return control.text;
            }

            return null;
        }

        public override void DrawItem(Graphics g, Rectangle rc, int ndx, bool controlHasFocus)
        {
            // With the base OnLoadImages this flag never becomes true, and OnDrawItem then draws
            // nothing unless the images are set some other way.
            if (!ImagesLoaded)
                ImagesLoaded = OnLoadImages();

            OnDrawItem(g, rc, ndx, controlHasFocus);
        }

        public override bool Action()
        {
            // Whatever OnAction returns is passed back unchanged; the subclasses here change the
            // current row's checked flag and return true.
            return OnAction();
        }

	}
}
