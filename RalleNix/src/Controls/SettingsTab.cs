/*
 * A tab-like control that shows the current entry of Items inside a frame of border images, with a
 * small filled triangle after the text. The choice itself is made elsewhere: a list or menu
 * reports the new index through menuControl_ListItemSelected or menuhandler_MenuItemClicked, which
 * set Index and raise SettingsTabChanged. A click or Action raises SettingsTabClicked with the
 * current Index. Tab navigation calls SetFocus and LoseFocus, which set ControlHasFocus and so
 * switch between the normal and selected image sets. The images are static, loaded on the first
 * paint of any instance and shared by all of them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using RalleNix.Handler_Support;
using RalleNix.Interfaces;
using RalleNix.Miscellaneous;
using RalleNix.Data;

namespace RalleNix.Controls
{
    #region Event Definitions
    public delegate void SettingsTabClicked(object sender, SettingsTabEventArgs e);

    public delegate void SettingsTabChanged(object sender, SettingsTabEventArgs e);
    #endregion // Event Definitions

    public class SettingsTab : UserControl, ISupportTabbing
    {
        #region properties
        /// <summary>
        /// Position in Items of the entry shown. OnPaint reads Items[Index] whenever Items is not
        /// empty, so Index must stay below Items.Count.
        /// </summary>
        public int Index;
        public List<String> Items = new List<String>();
        #endregion

        #region clickedhandler
        public event SettingsTabClicked SettingsTabClicked;
        
        public virtual void OnSettingsTabClicked(SettingsTabEventArgs e)
        {
        	SettingsTabClicked eventListeners = SettingsTabClicked;
        	if (eventListeners != null)
        		eventListeners(this, e);
        }

        public event SettingsTabChanged SettingsTabChanged;

        public virtual void OnSettingsTabChanged(SettingsTabEventArgs e)
        {
            SettingsTabChanged eventListeners = SettingsTabChanged;
            if (eventListeners != null)
                eventListeners(this, e);
        }
        #endregion

        #region members
        protected bool ControlHasFocus;
        
        /// <summary>
        /// Static, so the load in OnPaint happens once for all tabs.
        /// </summary>
        protected static Boolean bLoadedImages;
        protected Boolean bLoadedMenuItems;

        protected static Image imgNorth = null;
        protected static Image imgNorthSel = null;
        protected static Image imgNorthEast = null;
        protected static Image imgNorthEastSel = null;
        protected static Image imgEast = null;
        protected static Image imgEastSel = null;
        protected static Image imgSouthEast = null;
        protected static Image imgSouthEastSel = null;
        protected static Image imgSouth = null;
        protected static Image imgSouthSel = null;
        protected static Image imgSouthWest = null;
        protected static Image imgSouthWestSel = null;
        protected static Image imgWest = null;
        protected static Image imgWestSel = null;
        protected static Image imgNorthWest = null;
        protected static Image imgNorthWestSel = null;

        /// <summary>
        /// Per-instance offscreen buffer, released in Dispose.
        /// </summary>
        protected DBGraphics memGraphics = new DBGraphics();

        #endregion

        #region vanillaapi
        public SettingsTab()
			{
            InitializeComponent();
			}
			
        #endregion
        #region images_menu

        /// <summary>
        /// Loads sixteen images from resources into the static fields: a normal and a selected
        /// version for each edge and corner.
        /// </summary>
        protected void LoadImages()
        {
            imgNorth = Utility.LoadImage("ExpressResources.Shared.N.png");
            imgNorthSel = Utility.LoadImage("ExpressResources.Shared.N_sel.png");
            imgNorthEast = Utility.LoadImage("ExpressResources.Shared.NE.png");
            imgNorthEastSel = Utility.LoadImage("ExpressResources.Shared.NE_sel.png");
            imgEast = Utility.LoadImage("ExpressResources.Shared.E.png");
            imgEastSel = Utility.LoadImage("ExpressResources.Shared.E_sel.png");
            imgSouthEast = Utility.LoadImage("ExpressResources.Shared.SE.png");
            imgSouthEastSel = Utility.LoadImage("ExpressResources.Shared.SE_sel.png");
            imgSouth = Utility.LoadImage("ExpressResources.Shared.S.png");
            imgSouthSel = Utility.LoadImage("ExpressResources.Shared.S_sel.png");
            imgSouthWest = Utility.LoadImage("ExpressResources.Shared.SW.png");
            imgSouthWestSel = Utility.LoadImage("ExpressResources.Shared.SW_sel.png");
            imgWest = Utility.LoadImage("ExpressResources.Shared.W.png");
            imgWestSel = Utility.LoadImage("ExpressResources.Shared.W_sel.png");
            imgNorthWest = Utility.LoadImage("ExpressResources.Shared.NW.png");
            imgNorthWestSel = Utility.LoadImage("ExpressResources.Shared.NW_sel.png");
        }
        public void Clear()
        {
            // Index is reset together with the list, so a later OnPaint never reads past an
            // emptied Items.
            Items.Clear();
            Index = 0;
        }
        #endregion
        #region events

        /// <summary>
        /// Left empty because OnPaint fills the whole client area itself.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Images load lazily on first paint, so DrawButton can rely on them being set.
            if (!bLoadedImages)
            {
                LoadImages();
                bLoadedImages = true;
            }

            // The buffer is sized to the client area on every paint. When double buffering is
            // unavailable, drawing goes straight to the screen Graphics.
            memGraphics.CreateDoubleBuffer(e.Graphics, ClientRectangle.Width, ClientRectangle.Height);
            Graphics g = e.Graphics;
            if (memGraphics.CanDoubleBuffer())
            {
                g = memGraphics.g;
            }

            g.FillRectangle(Constants.WhiteBrush, 0, 0, ClientRectangle.Width, ClientRectangle.Height);
            String text;
            // With no items, only the white background is drawn.
            if (Items.Count > 0)
            {
                text = Items[Index];
                DrawButton(g, ClientRectangle, text, ControlHasFocus);
            }

            if (memGraphics.CanDoubleBuffer())
            {
                memGraphics.Render(e.Graphics);
            }
        }
        protected void DrawButton(Graphics g, Rectangle rcTile, String text, Boolean bSelected)
        {
            Image img = (bSelected ? imgNorthSel : imgNorth);
            Image imgNE = (bSelected ? imgNorthEastSel : imgNorthEast);
            Image imgE = (bSelected ? imgEastSel : imgEast);
            Image imgSE = (bSelected ? imgSouthEastSel : imgSouthEast);
            Image imgS = (bSelected ? imgSouthSel : imgSouth);
            Image imgSW = (bSelected ? imgSouthWestSel : imgSouthWest);
            Image imgW = (bSelected ? imgWestSel : imgWest);
            Image imgNW = (bSelected ? imgNorthWestSel : imgNorthWest);
            // Text and triangle share one brush, whose colour depends on the selected state.
            SolidBrush textBrush = new SolidBrush(bSelected ? Color.FromArgb(11, 28, 112) : Color.FromArgb(88, 89, 91));

            // Top edge: tiles run from the end of the NW corner to the start of the NE corner, and
            // a tile that would cross Right is pulled back to end exactly at Right. For example,
            // width 229, corners 10 wide and tiles 20 wide put tiles at 10, 30, ..., 190, then 210
            // is pulled back to 209.
            Int32 x = rcTile.X + imgNW.Width;
            while (x < rcTile.Right - imgNE.Width)
            {
                if (x + img.Width > rcTile.Right)
                    x = rcTile.Right - img.Width;
                g.DrawImage(img, x, rcTile.Top);
                x += img.Width;
            }
            // The bottom edge follows the same rule, aligned to Bottom.
            x = rcTile.X + imgNW.Width;
            while (x < rcTile.Right - imgNE.Width)
            {
                if (x + imgS.Width > rcTile.Right)
                    x = rcTile.Right - imgS.Width;
                g.DrawImage(imgS, x, rcTile.Bottom - imgS.Height);
                x += imgS.Width;
            }
            // The left and right edges tile vertically from below the NW corner to above the SW
            // corner, with the same pull-back at Bottom.
            Int32 y = rcTile.Top + imgNW.Height;
            while (y < rcTile.Bottom - imgSW.Height)
            {
                if (y + imgW.Height > rcTile.Bottom)
                    y = rcTile.Bottom - imgW.Height;
                g.DrawImage(imgW, rcTile.Left, y);
                y += imgW.Height;
            }
            y = rcTile.Top + imgNW.Height;
            while (y < rcTile.Bottom - imgSW.Height)
            {
                if (y + imgE.Height > rcTile.Bottom)
                    y = rcTile.Bottom - imgE.Height;
                g.DrawImage(imgE, rcTile.Right - imgE.Width, y);
                y += imgE.Height;
            }
            // Corners are drawn last, covering any edge tiles that overlap them.
            g.DrawImage(imgNW, rcTile.Left, rcTile.Top);
            g.DrawImage(imgNE, rcTile.Right - imgNE.Width, rcTile.Top);
            g.DrawImage(imgSW, rcTile.Left, rcTile.Bottom - imgSW.Height);
            g.DrawImage(imgSE, rcTile.Right - imgSE.Width, rcTile.Bottom - imgSE.Height);
            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Near;
            sf.LineAlignment = StringAlignment.Center;
            // rcTile.X is set outright, not offset from its old value, to the left edge image
            // width plus a scaled 2 px. OnPaint passes ClientRectangle, whose X is 0.
            rcTile.X = imgW.Width + Configuration.ScaleX(2);
            g.DrawString(text, Constants.FontSmallBold, textBrush, rcTile, sf);
            Int32 NUMWIDTH = 14;
            Int32 NUMHEIGHT = 7;
            // Measured with two trailing spaces, so the triangle sits a little after the text.
            Size szText = g.MeasureString(text + "  ", Constants.FontSmallBold).ToSize();
            if (bSelected)
            {
                Pen p = new Pen(Color.FromArgb(11, 28, 112));
                // The selection frame runs from just before the text to past the triangle, inset 5
                // px at top and bottom.
                Rectangle rcSelect = new Rectangle(rcTile.X - Configuration.ScaleX(2), rcTile.Top + 5,
                                               szText.Width + NUMWIDTH + Configuration.ScaleX(4), rcTile.Height - 10);
                g.DrawRectangle(p, rcSelect);
                p.Dispose();
            }
            Point[] pts = new Point[4];
            // ny is the triangle's left x and xy its top y. rcTile.Left is now the text start, so
            // the triangle follows the text. The 14 by 7 downward triangle is centred vertically;
            // height 38 gives xy = Top + 19 - 3.
            Int32 ny = rcTile.Left + szText.Width;
            Int32 xy = rcTile.Top + (rcTile.Height / 2 - NUMHEIGHT / 2);
            pts[0] = new Point(ny, xy);
            pts[1] = new Point(ny + NUMWIDTH, xy);
            pts[2] = new Point(ny + NUMWIDTH / 2, xy + NUMHEIGHT);
            // pts[3] repeats pts[0] to close the outline.
            pts[3] = pts[0];
            g.FillPolygon(textBrush, pts);
            textBrush.Dispose();
        }

        #endregion

        #region ISupportTabbing
        /// <summary>
        /// Real keyboard focus only repaints. The selected look follows ControlHasFocus, which only
        /// SetFocus and LoseFocus change.
        /// </summary>
        private void SettingsTab_GotFocus(object sender, EventArgs e)
        {
            Invalidate();
        }

        private void SettingsTab_LostFocus(object sender, EventArgs e)
        {
            Invalidate();
        }

        /// <summary>
        /// The tab takes no directional input, so the move methods return false.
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
            return false;
        }
        
        public bool MoveRight(bool bRocker)
        {
            return false;
        }

        /// <summary>
        /// Activating the tab through navigation acts like a click: it raises SettingsTabClicked
        /// with the current Index and returns true.
        /// </summary>
        public bool Action()
        {
            OnSettingsTabClicked(new SettingsTabEventArgs(Index));
            return true;
        }

        public bool SetFocus()
        {
            ControlHasFocus = true;
            Invalidate();
            return true;
        }

        public bool LoseFocus()
        {
            ControlHasFocus = false;
            Invalidate();
            return true;
        }

        /// <summary>
        /// Keys are not consumed here.
        /// </summary>
        public bool HandleKey(KeyEventArgs e)
        {
            return false;
        }

        #endregion

        private void SettingsTab_Click(object sender, EventArgs e)
        {
            OnSettingsTabClicked(new SettingsTabEventArgs(Index));
        }

        public void menuControl_ListItemSelected(object sender, RenderedListEventArgs e)
        {
            // -1 keeps the old Index, but the change event and the repaint still happen.
            if (e.SelectedIndex != -1)
                Index = e.SelectedIndex;
            OnSettingsTabChanged(new SettingsTabEventArgs(Index));
            Invalidate();
        }

        public void menuhandler_MenuItemClicked(object sender, MenuEventArgs e)
        {
            // Takes e.Index as it is and raises the change event; unlike the list handler, it does
            // not invalidate.
            Index = e.Index;
            OnSettingsTabChanged(new SettingsTabEventArgs(Index));
        }

        protected override void Dispose(bool disposing)
        {
            // The buffer is released for either value of disposing, then nulled so a second call
            // skips it.
            if (memGraphics != null)
            {
                memGraphics.Dispose();
                memGraphics = null;
            }
			
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Hooks Click, GotFocus and LostFocus to the handlers above and sets the designer size of
        /// 229 by 38.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            //
            // SettingsTab
            //
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Name = "SettingsTab";
            this.Size = new System.Drawing.Size(229, 38);
            this.LostFocus += new System.EventHandler(this.SettingsTab_LostFocus);
            this.Click += new System.EventHandler(this.SettingsTab_Click);
            this.GotFocus += new System.EventHandler(this.SettingsTab_GotFocus);
            this.ResumeLayout(false);

        }
        #endregion

    }

    public class SettingsTabEventArgs : EventArgs
    {
        /// <summary>
        /// The default -1 is replaced by the constructor argument.
        /// </summary>
        public Int32 Index = -1;
        public SettingsTabEventArgs(int index)
        {
            Index = index;
        }
    }
}
