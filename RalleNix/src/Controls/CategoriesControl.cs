/*
 * Shows a horizontal strip of category icons that the user moves through with the mouse or left
 * and right moves, and draws a highlight over the selected one. OnPaint rebuilds CategoryRects and
 * FirstVisibleIndex/LastVisibleIndex on every paint; the mouse handlers and MoveLeft/MoveRight
 * then read them, so hit-testing and scrolling follow the last painted layout. SelectedIndex is
 * the highlighted slot and Index is the choice committed by Action. SetFocus and LoseFocus copy
 * Index back into SelectedIndex and save or restore the scroll offset. Action raises CategoryMore
 * for the item whose ID is "MORE" and CategorySelected for any other item.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using RalleNix.Interfaces;
using RalleNix.Miscellaneous;
using System.Collections.Generic;

namespace RalleNix.Controls
{
    public class CategoriesControl : System.Windows.Forms.UserControl, ISupportTabbing
    {
        #region Events

        public event CategoryChanged CategoryChanged;
        /// <summary>
        /// Each raiser checks for subscribers first, because invoking an event with no handlers
        /// would throw.
        /// </summary>
        protected virtual void OnCategoryChanged(object category)
        {
            if (CategoryChanged != null)
                CategoryChanged(this, category);
        }

        public event CategorySelected CategorySelected;
        protected virtual void OnCategorySelected(object category)
        {
            if (CategorySelected != null)
                CategorySelected(this, category);
        }

        public event CategoryMore CategoryMore;
        protected virtual void OnCategoryMore()
        {
            if (CategoryMore != null)
                CategoryMore(this);
        }
        #endregion

        #region - -                  Data Members

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// List order is display order, and the same index is used by SelectedIndex, Index and
        /// CategoryRects; SetFocus may append the MORE item at the end.
        /// </summary>
        private List<ISupportCategoriesControl> Items = new List<ISupportCategoriesControl>();
        /// <summary>
        /// Cleared and refilled on each paint with one rectangle per laid-out slot, starting at
        /// item 0 even when it is scrolled off the left, so rectangle i always lines up with item
        /// i.
        /// </summary>
        private List<Rectangle> CategoryRects = new List<Rectangle>();
        private DBGraphics memGraphics = new DBGraphics();
        /// <summary>
        /// Key colour passed to DrawImageTransparent for the bar and highlight images; category
        /// icons are drawn without it.
        /// </summary>
        private Color clrTransparent = Color.FromArgb(255, 0, 255);
        private SolidBrush BkgndBrush = Constants.WhiteBrush;

        private bool ControlHasFocus = false;

        /// <summary>
        /// Added to the first slot's x. MoveRight lowers it and MoveLeft raises it by one slot
        /// pitch (CatBkgnd width plus 4) at a time.
        /// </summary>
        private int HScrollPos = 0;
        /// <summary>
        /// Scroll offset captured by SetFocus and by Action while focused, put back by LoseFocus.
        /// </summary>
        private int HScrollPosSave = 0;
        /// <summary>
        /// Written by OnPaint and read by the mouse handlers and the move methods, so they describe
        /// the last painted layout.
        /// </summary>
        private int FirstVisibleIndex = 0;
        private int LastVisibleIndex = 0;
        private int SelectedIndex = 0;
        /// <summary>
        /// Committed choice, set only by Action and reset by Clear; GetSelectedIndex and
        /// GetSelectedItem report this value, not the highlight.
        /// </summary>
        private int Index = 0;

        /// <summary>
        /// Keeps SetFocus from appending the MORE item more than once until Clear resets it.
        /// </summary>
        private bool bMoreAdded = false;
        public bool SupportsMoreCategories = false;

        #region - -                  Images

        /// <summary>
        /// The images are static and shared by all instances; LoadImages fills them on the first
        /// paint of any instance.
        /// </summary>
        private static bool imagesLoaded = false;
        private static Image CatBkgnd;
        private static Image CatMore; 
        private static Image BarLeft;
        private static Image BarRight;
        private static Image BarMiddle;
        private static Image BarLeftSel;
        private static Image BarMiddleSel;
        private static Image SelectLeft;
        private static Image SelectRight;
        private static Image SelectBoth;

        #endregion

        #endregion

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null)
                {
                    components.Dispose ();
                }
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // NewsCategoriesControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Name = "NewsCategoriesControl";
            this.ResumeLayout(false);

        }

        public CategoriesControl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }
        #region Event Handlers
        /// <summary>
        /// Drops all items and resets selection and scroll; clearing bMoreAdded lets the next
        /// SetFocus append the MORE item again.
        /// </summary>
        public void Clear()
        {
            FirstVisibleIndex = 0;
            LastVisibleIndex = 0;
            HScrollPos = 0;
            Index = 0;
            SelectedIndex = 0;

            CategoryRects.Clear();
            Items.Clear();

            bMoreAdded = false;
        }

        #region - -                  Items

        public void AddItem(ISupportCategoriesControl item)
        {
            // The empty rectangle only holds the slot until the next paint clears and rebuilds
            // CategoryRects.
            CategoryRects.Add(new Rectangle());
            Items.Add(item);
        }

        public int GetSelectedIndex()
        {
            // Returns the index committed by Action, which can differ from the highlighted slot
            // while the user is moving.
            return Index;
        }
        public int GetNumItems()
        {
            return Items.Count;
        }
        public object GetSelectedItem()
        {
            if (Index < Items.Count)
                return Items[Index];

            return null;
        }
        #endregion

        #region - -                  Overrides

        /// <summary>
        /// A press on a visible slot selects it at once and raises CategoryChanged; a press on the
        /// already selected slot or on empty space changes nothing.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            Point pt = new Point(e.X, e.Y);
            for (int i = FirstVisibleIndex; i <= LastVisibleIndex && i < CategoryRects.Count; i++)
            {
                if (CategoryRects[i].Contains(pt))
                {
                    if (i != SelectedIndex)
                    {
                        SelectedIndex = i;
                        OnCategoryChanged(Items[i]);
                        this.Invalidate();
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// A release commits through Action only when it is over the selected slot. Because
        /// OnMouseDown has already selected the pressed slot, one tap both selects and commits, but
        /// releasing over a different slot does not.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            Point pt = new Point(e.X, e.Y);
            for (int i = FirstVisibleIndex; i <= LastVisibleIndex && i < CategoryRects.Count; i++)
            {
                if (CategoryRects[i].Contains(pt))
                {
                    if (i == SelectedIndex)
                    {
                        Action();
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Left empty because OnPaint fills the whole client area itself.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e) { }
        protected override void OnPaint(PaintEventArgs e)
        {
            // Drawing goes to memGraphics.g when CanDoubleBuffer is true and is passed to Render
            // with the screen Graphics at the end; otherwise it goes straight to e.Graphics.
            memGraphics.CreateDoubleBuffer(e.Graphics, this.ClientRectangle.Width, this.ClientRectangle.Height);
            // Must run before any image width below is read.
            LoadImages();

            Graphics g = e.Graphics;
            if (memGraphics.CanDoubleBuffer())
                g = memGraphics.g;

            // When focused, the strip uses the shading brush and skips the bar images.
            g.FillRectangle((ControlHasFocus) ? RalleNix.Miscellaneous.Constants.ShadingBrush : BkgndBrush, 
                                                        0, 0, ClientRectangle.Width, ClientRectangle.Height);

            Rectangle rc = ClientRectangle;
            // Shrinks 5 pixels on each side, so rc.X is 5; slot 0 starts there before scrolling.
            rc.Inflate(-5, 0);

            //		Draw the wide bar holding the category images
            int barWidth = BarMiddle.Width;
            int xRight = rc.Right - BarRight.Width;
            int xPos = rc.X;

            if (ControlHasFocus == false)
            {
                Utility.DrawImageTransparent(g, BarLeft, xPos, rc.Y, clrTransparent);
                Utility.DrawImageTransparent(g, BarRight, rc.Right - BarRight.Width, rc.Y, clrTransparent);

                xPos += BarLeft.Width;
                while (xPos < xRight)
                {
                    g.DrawImage(BarMiddle, xPos, rc.Y);
                    xPos += barWidth;
                }
            }

            // Adjust for extra width and select circle
            xPos = rc.X + HScrollPos;
            int iconWidth = CatBkgnd.Width;
            int yPos = rc.Y + BarMiddle.Height;
            int iHelperPos = 0;

            // The slot pitch is the icon background width plus a 4-pixel gap, the same step that
            // the move methods apply to HScrollPos.
            barWidth = CatBkgnd.Width + 4;
            int selPos = 0;
            bool bSetFirst = false;
            CategoryRects.Clear();
            // Lays out slots until the next one would not fit. Example: with a 40-pixel background
            // (pitch 44) and HScrollPos -88, item 0 sits at x -83, item 1 at -39 and item 2 at 5.
            // FirstVisibleIndex becomes 2, and the off-left slots get rectangles but no icon.
            while(xPos + iconWidth < this.ClientRectangle.Right)
            {
                Rectangle rcCategory = new Rectangle(xPos, yPos, CatBkgnd.Width, CatBkgnd.Height);
                CategoryRects.Add(rcCategory);

                if (bSetFirst == false)
                {
                    if (xPos > 0)
                    {
                        FirstVisibleIndex = iHelperPos;
                        bSetFirst = true;
                    }
                }

                if (bSetFirst == true)
                {
                    // selPos stays 0 if the selected item lies left of the first visible slot.
                    if (iHelperPos == SelectedIndex)
                        selPos = xPos;

                    // Stops one slot past the last item, after that slot's rectangle is added.
                    // With no items and no scroll, this breaks at once, so LastVisibleIndex
                    // becomes -1 and the mouse loops run zero times.
                    if (iHelperPos >= Items.Count)
                        break;

                    ISupportCategoriesControl ni = Items[iHelperPos];
                    if (ni != null && ni.CategoryImage != null)
                    {
                        Image Icon = ni.CategoryImage;

                        int imageCenterX = xPos + CatBkgnd.Width / 2 - Icon.Width / 2;
                        int imageCenterY = yPos + CatBkgnd.Height / 2 - Icon.Height / 2;

                        Utility.DrawImageTransparent(g, Icon, imageCenterX, imageCenterY);
                    }
                }

                xPos += barWidth;
                iHelperPos++;
            }

            g.DrawLine(Constants.SeparatorLinePen, 
                this.ClientRectangle.X, this.ClientRectangle.Bottom - 1,
                this.ClientRectangle.Right, this.ClientRectangle.Bottom - 1);

            //		Do the selected Item/Category as it is drawn over the top
            DrawSelectedCategory(g, rc, selPos);

            // If the loop ended on width, iHelperPos is one past the last drawn slot; if it ended
            // on the item count, this gives Items.Count - 1.
            LastVisibleIndex = iHelperPos - 1;

            if (memGraphics.CanDoubleBuffer())
                memGraphics.Render(e.Graphics);
        }

        /// <summary>
        /// Draws the highlight image, the numbered title and the selected icon over the strip at
        /// xPos, the selected slot's x from OnPaint; nothing is drawn when SelectedIndex is past
        /// the end of Items.
        /// </summary>
        private void DrawSelectedCategory(Graphics g, Rectangle rc, int xPos)
        {
            ISupportCategoriesControl ni = (SelectedIndex < Items.Count) ? Items[SelectedIndex] : null;
            if (ni == null)
                return;

            Image SelBar = null;
            Image CatImage = null;

            Rectangle rcText = rc;
            SolidBrush brText = Constants.WhiteBrush;
            StringFormat StrF = new StringFormat();
            string catText = String.Empty;

            rcText.Height = Constants.FontSmallHeight;

            int barX = xPos;               // Scrolling bar
            int barY = rc.Y;

            if (ControlHasFocus)
            {
                // When focused, item 0 gets the right-side highlight pinned at x 0, the MORE item
                // gets the left one, and others get the two-sided one centred on the slot and
                // clamped at 0. Each is centred vertically on the icon row.
                if (SelectedIndex == 0)
                {
                    SelBar = SelectRight;
                	barX = 0;
                }
                else {
                    if (ni.CategoryID == "MORE")
                        SelBar = SelectLeft;
                    else
                        SelBar = SelectBoth;
                    barX = barX + CatBkgnd.Width / 2 - SelBar.Width / 2;
                    if (barX < 0)
                        barX = 0;
                }
                barY = rc.Y + BarMiddle.Height + (CatBkgnd.Height / 2 - SelBar.Height / 2);

                brText = Constants.BlackBrush;
            }
            else
            {
                // First entry is anchored left
                if (SelectedIndex == FirstVisibleIndex)
                {
                    SelBar = BarLeftSel;
                    barX = 2;
                }
                else
                {
                    // This highlight is centred on the slot, and barY stays rc.Y, so it lies in
                    // the bar row.
                    SelBar = BarMiddleSel;
                    barX = barX + CatBkgnd.Width / 2 - SelBar.Width / 2;
                }
            }

            // The title starts 4 pixels in for item 0 and at the slot's x otherwise; it sits in
            // the top row, one small-font line high.
            if (SelectedIndex == 0)
                rcText.X += 4;
            else 
                rcText.X = xPos;
            // Regular titles get a 1-based number, so SelectedIndex 2 with title X shows "3. X";
            // the MORE item shows its title alone.
            if (ni.CategoryID == "MORE")
                catText = ni.CategoryTitle;
            else
                catText = String.Format("{0}. {1}", SelectedIndex+1, ni.CategoryTitle);
            CatImage = ni.CategoryImage;

            // See if the Text fits or not and adjust
            SizeF tSize = g.MeasureString(catText, Constants.FontSmall);
            // Text that would run past the strip width is right-aligned across the whole strip
            // instead. Example: rc.Width 230, slot x 180 and text width 80 give 260 > 230.
            if (rcText.X + (int)tSize.Width > rc.Width)
            {
                StrF.Alignment = StringAlignment.Far;
                rcText.X = rc.X;
            }

            Utility.DrawImageTransparent(g, SelBar, barX, barY, clrTransparent);
            g.DrawString(catText, Constants.FontSmall, brText, rcText, StrF);

            if (CatImage != null)
            {
                // Centres the icon horizontally on the highlight image and vertically on the icon
                // row.
                int imageCenterX = barX + SelBar.Width / 2 - CatImage.Width / 2;
                int imageCenterY = rc.Y + BarMiddle.Height + (CatBkgnd.Height / 2 - CatImage.Height / 2);

                Utility.DrawImageTransparent(g, CatImage, imageCenterX, imageCenterY);
            }
        }

        #endregion

        #region - -                  Load bitmaps

        /// <summary>
        /// The static flag makes every later call return at once.
        /// </summary>
        private void LoadImages()
        {
            if (imagesLoaded == true)
                return;

            CatBkgnd = Utility.LoadImage("ExpressResources.News.cbar_cbkgnd.png");
            CatMore = Utility.LoadImage("ExpressResources.News.cbar_more.png");
            BarLeft = Utility.LoadImage("ExpressResources.News.cbar_left.png");
            BarLeftSel = Utility.LoadImage("ExpressResources.News.cbar_left_sel.png");
            BarRight = Utility.LoadImage("ExpressResources.News.cbar_right.png");
            BarMiddle = Utility.LoadImage("ExpressResources.News.cbar_middle.png");
            BarMiddleSel = Utility.LoadImage("ExpressResources.News.cbar_middle_sel.png");
            SelectLeft = Utility.LoadImage("ExpressResources.News.cbar_sel_left.png");
            SelectRight = Utility.LoadImage("ExpressResources.News.cbar_sel_right.png");
            SelectBoth = Utility.LoadImage("ExpressResources.News.cbar_sel_both.png");

            imagesLoaded = true;
        }

        #endregion

        #endregion

        #region ISupportTabbing Members

        public bool MoveDown()
        {
            return false;
        }

        public bool MoveUp()
        {
            return false;
        }

        /// <summary>
        /// Moves the highlight one slot left and scrolls right by one pitch when it passes
        /// FirstVisibleIndex; at item 0 it stays put but still repaints.
        /// </summary>
        public bool MoveLeft(bool bRocker)
        {
            if (SelectedIndex > 0)
            {
                SelectedIndex--;
                if (SelectedIndex < FirstVisibleIndex)
                    HScrollPos += (CatBkgnd.Width + 4);
            }

            this.Invalidate();

            return true;
        }

        /// <summary>
        /// Moves one slot right and scrolls left by one pitch when it passes LastVisibleIndex. From
        /// the last item it wraps to item 0 and resets the scroll; for example, with 5 items,
        /// SelectedIndex 4 becomes 0.
        /// </summary>
        public bool MoveRight(bool bRocker)
        {
            if (SelectedIndex < Items.Count-1)
            {
                SelectedIndex++;
                if (SelectedIndex > LastVisibleIndex)
                    HScrollPos -= (CatBkgnd.Width + 4);
            }
            else
            {
                SelectedIndex = 0;
                HScrollPos = 0;
            }

            this.Invalidate();
            return true;
        }

        /// <summary>
        /// Commits the highlight as Index and raises the matching event with that item. The scroll
        /// is saved only while focused, so LoseFocus returns to this position.
        /// </summary>
        public bool Action()
        {
            if (ControlHasFocus == true)
                HScrollPosSave = HScrollPos;

            Index = SelectedIndex;
            if (Index < Items.Count)
                if (Items[Index].CategoryID.Equals("MORE"))
                    OnCategoryMore();
                else
                    OnCategorySelected(Items[Index]);

            return true;
        }

        /// <summary>
        /// Starts from the committed item and remembers the scroll. With SupportsMoreCategories
        /// set, a MORE item with the CatMore image is appended once, after the items added so far.
        /// </summary>
        public bool SetFocus()
        {
            ControlHasFocus = true;
            SelectedIndex = Index;
            HScrollPosSave = HScrollPos;

            if (SupportsMoreCategories == true && bMoreAdded == false)
            {
                CategoryControlItem mci = new CategoryControlItem("MORE", "More Categories...", CatMore);
                Items.Add(mci);
                bMoreAdded = true;
            }

            this.Invalidate();

            return true;
        }

        /// <summary>
        /// Throws away any uncommitted highlight by going back to Index and the saved scroll.
        /// </summary>
        public bool LoseFocus()
        {
            ControlHasFocus = false;
            SelectedIndex = Index;
            HScrollPos = HScrollPosSave;

            this.Invalidate();

            return true;
        }

        public bool HandleKey(KeyEventArgs e)
        {
            return false;
        }

        #endregion
    }
}
