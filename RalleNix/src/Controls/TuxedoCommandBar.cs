/*
 * A horizontal bar of buttons in equal-width tiles. Each tile is framed with edge and corner
 * images, in selected or unselected versions, and carries a centred caption. Items are kept in
 * CmdBarItems in the order they were added. SelectedIndex is set by mouse down or by the
 * ISupportTabbing moves, and mouse up or Action raises CommandBarItemClicked with the selected
 * item. Tile sizes are only worked out while painting, and hit-testing uses them, so a mouse press
 * before the first paint selects nothing. The sixteen frame images are static and load on the
 * first paint of any instance.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using RalleNix.Miscellaneous;
using RalleNix.Interfaces;
using System.Runtime.CompilerServices;

namespace RalleNix.Controls
{
    /// <summary>
    /// This control draws a pseudo tuxedo-looking command bar that is used 
    /// as a keystroke shortcut
    /// </summary>
    public class TuxedoCommandBar : System.Windows.Forms.Control, ISupportTabbing
    {
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Backing delegate for CommandBarItemClicked. It is null while no handler is attached.
        /// </summary>
        private CommandBarItemClicked m;
        protected List<TuxedoCommandBarItem> CmdBarItems = new List<TuxedoCommandBarItem>();
        protected DBGraphics memGraphics = new DBGraphics();
        /// <summary>
        /// -1 means no button is selected; otherwise it indexes CmdBarItems.
        /// </summary>
        protected int SelectedIndex = -1;

        /// <summary>
        /// Shared by all instances. It turns true only after all sixteen images have loaded.
        /// </summary>
        protected static bool bLoadedImages;

        // The images that need to be loaded
        protected static  Image imgNorth;
        protected static  Image imgNorthSel;
        protected static  Image imgNorthEast;
        protected static  Image imgNorthEastSel;
        protected static  Image imgEast;
        protected static  Image imgEastSel;
        protected static  Image imgSouthEast;
        protected static  Image imgSouthEastSel;
        protected static  Image imgSouth;
        protected static  Image imgSouthSel;
        protected static  Image imgSouthWest;
        protected static  Image imgSouthWestSel;
        protected static  Image imgWest;
        protected static  Image imgWestSel;
        protected static  Image imgNorthWest;
        protected static  Image imgNorthWestSel;

        // Used for drawing things in a Tuxedo shape
        protected bool ControlHasFocus = false;
        /// <summary>
        /// Set by DrawButtonBar. They stay 0 until the bar has been painted with at least one item,
        /// and UpdateSelectedIndex ignores x while TileWidth is 0.
        /// </summary>
        protected int TileWidth = 0;
        protected int TileHeight = 0;

        /// <summary>
        /// Cached scaled height. 0 means it has not been computed yet.
        /// </summary>
        private static int _CommandBarHeight = 0;

        // Clean up any resources being used.
        protected override void Dispose(bool disposing)
        {
            // The buffer is released whatever the value of disposing, and the field is set to null
            // so a second Dispose call skips it.
            if (memGraphics != null)
            {
                memGraphics.Dispose();
                memGraphics = null;
            }

            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion

        public event CommandBarItemClicked CommandBarItemClicked
        {
            //Add Synchronized attribute.  This attribute will cause this
            //method to have a lock around it that will prevent a thread swap
            //from causing a problem with writing two different values to m simultaneously.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m += value; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m -= value; }
        }
        
        /// <summary>
        /// Calls the subscribers synchronously with this bar as the sender. With no subscribers it
        /// does nothing.
        /// </summary>
        public virtual void OnCommandBarItemClicked(TuxedoCommandBarEventArgs e)
        {
            if (m != null)
            {
                m(this, e);
            }
        }

        public static int CommandBarHeight
        {
            get
            {
                // Scaled from 20 on first use and then reused by every caller. If ScaleY returns
                // 0, it is recomputed on each call.
                if (_CommandBarHeight == 0)
                {
                    _CommandBarHeight = Configuration.ScaleY(20);
                }
                return _CommandBarHeight;
            }
        }

        public TuxedoCommandBar()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        // Load all the images used
        protected static void LoadImages()
        {
            // If any load throws, bLoadedImages stays false. The exception reaches the catch in
            // OnPaint, and the next paint tries again.
            imgNorth = Utility.LoadImage("ExpressResources.Shared.N_button_unsel.png");
            imgNorthSel = Utility.LoadImage("ExpressResources.Shared.N_button_sel.png");
            imgNorthEast = Utility.LoadImage("ExpressResources.Shared.NE_button_unsel.png");
            imgNorthEastSel = Utility.LoadImage("ExpressResources.Shared.NE_button_sel.png");
            imgEast = Utility.LoadImage("ExpressResources.Shared.E_button_unsel.png");
            imgEastSel = Utility.LoadImage("ExpressResources.Shared.E_button_sel.png");
            imgSouthEast = Utility.LoadImage("ExpressResources.Shared.SE_button_unsel.png");
            imgSouthEastSel = Utility.LoadImage("ExpressResources.Shared.SE_button_sel.png");
            imgSouth = Utility.LoadImage("ExpressResources.Shared.S_button_unsel.png");
            imgSouthSel = Utility.LoadImage("ExpressResources.Shared.S_button_sel.png");
            imgSouthWest = Utility.LoadImage("ExpressResources.Shared.SW_button_unsel.png");
            imgSouthWestSel = Utility.LoadImage("ExpressResources.Shared.SW_button_sel.png");
            imgWest = Utility.LoadImage("ExpressResources.Shared.W_button_unsel.png");
            imgWestSel = Utility.LoadImage("ExpressResources.Shared.W_button_sel.png");
            imgNorthWest = Utility.LoadImage("ExpressResources.Shared.NW_button_unsel.png");
            imgNorthWestSel = Utility.LoadImage("ExpressResources.Shared.NW_button_sel.png");

            bLoadedImages = true;
        }

        public TuxedoCommandBarItem GetItem(int index)
        {
            // Uses the List indexer, so an index outside 0..Count-1 throws
            // ArgumentOutOfRangeException.
            return CmdBarItems[index];
        }

        public void AddItem(TuxedoCommandBarItem item)
        {
            // Does not repaint, so the new button appears at the next paint.
            CmdBarItems.Add(item);
        }

        public void Clear()
        {
            CmdBarItems.Clear();
            // Reset so that SelectedIndex cannot point past the end of the now-empty list.
            SelectedIndex = -1;
        }

        public int Count
        {
            get { return CmdBarItems.Count; }
        }

        /// <summary>
        /// Left empty because OnPaint fills the whole client area itself, so the background is not
        /// painted twice.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            // Any exception while painting is logged as a warning and swallowed, so the bar may be
            // left partly drawn.
            try
            {
                if (!bLoadedImages)
                {
                    LoadImages();
                }

                memGraphics.CreateDoubleBuffer(pe.Graphics, this.ClientRectangle.Width, this.ClientRectangle.Height);
                Graphics g = pe.Graphics;
                if (memGraphics.CanDoubleBuffer())
                {
                    g = memGraphics.g;
                }

                // Fill, so we draw on a fresh slate
                g.FillRectangle(Constants.WhiteBrush, 0, 0, this.ClientRectangle.Width, this.ClientRectangle.Height);

                DrawButtonBar(g);

                if (memGraphics.CanDoubleBuffer())
                {
                    memGraphics.Render(pe.Graphics);
                }
            }
            catch 
            {
                RalleNix.util.logging.Logger.global.warning("TuxedoCommandBar.OnPaint exception");
            }
        }

        protected void DrawButtonBar(Graphics g)
        {
            // With no items nothing is drawn and TileWidth keeps its previous value.
            if (Count == 0)
            {
                return;
            }

            Rectangle rcTile = new Rectangle();

            // Integer division. For example, a width of 301 with 3 items gives TileWidth 100.
            TileWidth = this.ClientRectangle.Width / Count;
            TileHeight = this.ClientRectangle.Height;

            for (int i = 0; i < Count; i++)
            {
                TuxedoCommandBarItem item = GetItem(i);

                rcTile.Y = this.ClientRectangle.Top;
                rcTile.Height = TileHeight;
                rcTile.X = this.ClientRectangle.Left + i * TileWidth;
                if (i == (Count - 1))
                {
                    // The last tile takes the leftover pixels: with width 301 and 3 items it is
                    // 100 + 1 = 101 wide.
                    rcTile.Width = TileWidth + this.ClientRectangle.Width % Count;
                }
                else
                {
                    rcTile.Width = TileWidth;
                }

                DrawButton(g, rcTile, item, (SelectedIndex == i) ? true : false);
            }
        }

        protected void DrawButton(Graphics g, Rectangle rcTile, TuxedoCommandBarItem item, bool bSelected)
        {
            // Relies on LoadImages having run; OnPaint makes sure of that before calling
            // DrawButtonBar.
            Image imgN = (bSelected) ? imgNorthSel : imgNorth;
            Image imgNE = (bSelected) ? imgNorthEastSel : imgNorthEast;
            Image imgE = (bSelected) ? imgEastSel : imgEast;
            Image imgSE = (bSelected) ? imgSouthEastSel : imgSouthEast;
            Image imgS = (bSelected) ? imgSouthSel : imgSouth;
            Image imgSW = (bSelected) ? imgSouthWestSel : imgSouthWest;
            Image imgW = (bSelected) ? imgWestSel : imgWest;
            Image imgNW = (bSelected) ? imgNorthWestSel : imgNorthWest;
            SolidBrush sbText = null;

            if (item.UseTextColor)
            {
                // An item can supply its own caption colour. Otherwise the caption uses one fixed
                // colour when selected and another when not.
                sbText = new SolidBrush(item.TextColor);
            }
            else
            {
                sbText = new SolidBrush(bSelected ? Color.FromArgb(11, 28, 112) : Color.FromArgb(88, 89, 91));
            }

            // Draw North border
            for (int x = rcTile.X + imgNW.Width; x < rcTile.Right - imgNE.Width; )
            {
                if (x + imgN.Width > rcTile.Right)
                {
                    x = rcTile.Right - imgN.Width;
                }
                g.DrawImage(imgN, x, rcTile.Top);
                x += imgN.Width;
            }
            // Draw South border
            for (int x = rcTile.X + imgNW.Width; x < rcTile.Right - imgNE.Width; )
            {
                if (x + imgS.Width > rcTile.Right)
                {
                    x = rcTile.Right - imgS.Width;
                }
                g.DrawImage(imgS, x, rcTile.Bottom - imgS.Height);
                x += imgS.Width;
            }
            // Draw West border
            for (int y = rcTile.Top + imgNW.Height; y < rcTile.Bottom - imgSW.Height; )
            {
                if (y + imgW.Height > rcTile.Bottom)
                {
                    y = rcTile.Bottom - imgW.Height;
                }
                g.DrawImage(imgW, rcTile.Left, y);
                y += imgW.Height;
            }
            // Draw East border
            for (int y = rcTile.Top + imgNW.Height; y < rcTile.Bottom - imgSW.Height; )
            {
                if (y + imgE.Height > rcTile.Bottom)
                {
                    y = rcTile.Bottom - imgE.Height;
                }
                g.DrawImage(imgE, rcTile.Right - imgE.Width, y);
                y += imgE.Height;
            }

            // Draw corners
            g.DrawImage(imgNW, rcTile.Left, rcTile.Top);
            g.DrawImage(imgNE, rcTile.Right - imgNE.Width, rcTile.Top);
            g.DrawImage(imgSW, rcTile.Left, rcTile.Bottom - imgSW.Height);
            g.DrawImage(imgSE, rcTile.Right - imgSE.Width, rcTile.Bottom - imgSE.Height);

            // Draw rectangle around selected if control has focus
            if (ControlHasFocus)
            {
                if (bSelected)
                {
                    Size szCaption = g.MeasureString(item.Text + "    ", Constants.FontSmallBold).ToSize();
                    int x = rcTile.Left + (rcTile.Width / 2 - szCaption.Width / 2);
                    Rectangle rcFocus = new Rectangle(x, rcTile.Top + Configuration.ScaleY(2), szCaption.Width, rcTile.Height - Configuration.ScaleY(4));
                    g.DrawRectangle(Constants.BlackPen, rcFocus);
                }
            }

            // Draw the buttons caption
            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
            sf.LineAlignment = StringAlignment.Center;

            g.DrawString(item.Text, Constants.FontSmallBold, sbText, rcTile, sf);

            // A new brush is created for every button on every paint and released here.
            sbText.Dispose();
        }

        /// <summary>
        /// Overriding without calling the base method means the control's MouseDown event is not
        /// raised for subscribers.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            ControlHasFocus = true;
            UpdateSelectedIndex(e.X, e.Y);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Fires for the button chosen at mouse down. Where the button is released is not
            // checked.
            if (SelectedIndex >= 0 && SelectedIndex < Count)
            {
                TuxedoCommandBarItem item = CmdBarItems[SelectedIndex];

                OnCommandBarItemClicked(new TuxedoCommandBarEventArgs(item));
            }
        }

        protected void UpdateSelectedIndex(int x, int y)
        {
            // A y outside 0..TileHeight clears the selection; y equal to TileHeight still counts
            // as inside.
            if (y < 0 || y > TileHeight)
            {
                SelectedIndex = -1;
                Invalidate();
                return;
            }

            if (TileWidth > 0)
            {
                // Math.Min keeps a press in the extra pixels of the wider last tile on that tile.
                // For example, width 301 gives TileWidth 100, and x = 300 gives 3, clamped to 2.
                SelectedIndex = Math.Min(x / TileWidth, Count - 1);
                Invalidate();
            }
        }

        #region ISupportTabbing Members

        /// <summary>
        /// Sets 0 even when the bar is empty, and SetSelectedIndexToEnd sets -1 when empty.
        /// Action's bounds check keeps both of these from firing an item.
        /// </summary>
        public void SetSelectedIndexToStart()
        {
            SelectedIndex = 0;
            Invalidate();
        }

        public void SetSelectedIndexToEnd()
        {
            SelectedIndex = (this.Count - 1);
            Invalidate();
        }

        /// <summary>
        /// Vertical moves are never taken, so they always return false.
        /// </summary>
        public bool MoveDown() 
        { 
            return false; 
        }

        public bool MoveUp() 
        { 
            return false; 
        }

        public bool MoveLeft(bool bRocker)
        {
            // Returns false when the bar is hidden or already on the first button, leaving the
            // move unhandled.
            if (this.Visible && SelectedIndex > 0)
            {
                SelectedIndex--;
                Invalidate();
                return true;
            }
            return false;
        }

        public bool MoveRight(bool bRocker)
        {
            // Returns false when the bar is hidden or already on the last button.
            if (this.Visible && SelectedIndex + 1 < this.Count)
            {
                SelectedIndex++;
                Invalidate();
                return true;
            }
            return false;
        }

        public bool  Action()
        {
            // Fires the same event as a mouse release, but only while the bar is visible and the
            // selection is a valid item.
            if (this.Visible && SelectedIndex >= 0 && SelectedIndex < this.Count)
            {
                TuxedoCommandBarItem item = CmdBarItems[SelectedIndex];

                OnCommandBarItemClicked(new TuxedoCommandBarEventArgs(item));
                return true;
            }
            return false;
        }

        public bool  SetFocus()
        {
            ControlHasFocus = true;
            // Gaining focus with nothing selected selects the first button. Clear resets
            // SelectedIndex to -1, so this also applies after the items are replaced.
            if (SelectedIndex == -1)
            {
                SelectedIndex = 0;
            }
            Invalidate();
            return true;
        }

        public bool  LoseFocus()
        {
            ControlHasFocus = false;
            // Losing focus also drops the selection, so the next SetFocus starts again at the
            // first button.
            SelectedIndex = -1;
            Invalidate();
            return true;
        }

        public bool  HandleKey(KeyEventArgs e)
        {
            return false;
        }

        #endregion
    }
}
