/*
 * Scrollable, owner-drawn view of an AdvertisingItem. About mode shows the item's info image
 * followed by its short description, and Info mode shows the long description alone. Setting Item
 * or resizing runs CalcTotalHeight, which fills the shared Image and Lines fields and sets the
 * height of a 1-pixel-wide hidden panel so AutoScroll has a range. OnPaint then draws only from
 * those fields, shifted by the scroll offset. Mode is read only during that calculation, so it
 * must be set before Item to take effect.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using RalleNix.Data;
using RalleNix.Miscellaneous;
using RalleNix.Interfaces;

namespace RalleNix.Controls
{
    public class AdInfoControl : UserControl, ISupportTabbing
    {
        public enum ControlMode { About, Info };
        public ControlMode Mode;

        /// <summary>
        /// Disposes the off-screen buffer on every call, even when disposing is false. Nulling it
        /// makes a repeated call skip it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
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

        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
        }

        Image Image;

        AdvertisingItem _Item;
        /// <summary>
        /// Assigning an item rebuilds Lines, Image and the scroll height for the current Mode. It
        /// then returns the view to the top and repaints.
        /// </summary>
        public AdvertisingItem Item 
        {
            get {
                return _Item;
            }
            set {
                _Item = value;
                hiddenPanel.Size = new Size(1, CalcTotalHeight());
                AutoScrollPosition = new Point(0, 0);
                Invalidate();
            }
        }

        List<string> Lines = new List<string>();

        /// <summary>
        /// AutoScroll takes its range from child controls, so this panel's height is the scrollable
        /// content height.
        /// </summary>
        private Panel hiddenPanel = new Panel();
        DBGraphics memGraphics = new DBGraphics();

        public AdInfoControl()
        {
            InitializeComponent();

            hiddenPanel.Location = new Point(0, 0);
            hiddenPanel.Size = new Size(1, 1);
            Controls.Add(hiddenPanel);

            this.AutoScroll = true;
        }

        /// <summary>
        /// Returns the image height plus one FontNormalHeight per wrapped line, and fills Image and
        /// Lines as a side effect. For example, a 40-pixel image and three lines at 14 pixels give
        /// 40 + 3 × 14 = 82. A null Item clears both fields and returns 0.
        /// </summary>
        private int CalcTotalHeight()
        {
            int calculatedHeight = 0;
            Image = null;
            Lines.Clear();
            if (Item == null)
                return 0;

            // A temporary control supplies a Graphics for measuring text, independent of this
            // control's paint cycle.
            using (Control c = new Control())
            {
                Graphics g = c.CreateGraphics();

                int fontHeight = Constants.FontNormalHeight;
                string data = string.Empty;

                if (Mode == ControlMode.About)
                {
                    Image = Item.InfoImage;
                    data = Item.ShortDesc;
                }
                else if (Mode == ControlMode.Info)
                {
                    data = Item.LongDesc;
                }

                if (Image != null)
                    calculatedHeight += Image.Height;

                if (data != string.Empty)
                {
                    // The wrap width is the client width less 4, matching the 2-pixel margin on
                    // each side that OnPaint uses.
                    Lines = Utility.SegmentStringAcrossLines(g, Constants.FontNormal, data, ClientRectangle.Width - 4);
                    calculatedHeight += fontHeight * Lines.Count;
                }

                g.Dispose();
            }

            return calculatedHeight;
        }

        protected override void OnResize(EventArgs e)
        {
            hiddenPanel.Size = new Size(1, CalcTotalHeight());
            AutoScrollPosition = new Point(0, 0);
        }

        /// <summary>
        /// Left empty so no separate background erase happens; OnPaint fills the whole client area
        /// white itself.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (_Item == null)
                return;

            // When the buffer is usable, drawing goes to its Graphics and Render copies it to the
            // screen at the end. Otherwise drawing goes straight to e.Graphics.
            memGraphics.CreateDoubleBuffer(e.Graphics, ClientRectangle.Width, ClientRectangle.Height);

            Graphics g = e.Graphics;
            if (memGraphics.CanDoubleBuffer())
                g = memGraphics.g;

            //--------------------------------------------------
            // fill control "white"
            g.FillRectangle(Constants.WhiteBrush, 0, 0, ClientRectangle.Width, ClientRectangle.Height);

            //--------------------------------------------------
            // set page size
            Rectangle rect = ClientRectangle;
            // AutoScrollPosition.Y is zero or negative, so starting at it shifts the content up by
            // the scrolled amount.
            rect.Y = AutoScrollPosition.Y;

            if (Image != null)
            {
                Utility.DrawImageTransparent(g, Image, 0, rect.Y);
                rect.Y += Image.Height;
            }

            //--------------------------------------------------
            if (Lines.Count > 0)
            {
                // Zero height makes the first loop step place line one exactly at rect.Y.
                Rectangle rect2 = new Rectangle(ClientRectangle.Left + 2, rect.Y, ClientRectangle.Width - 4, 0);

                StringFormat strfmt = new StringFormat();
                strfmt.Alignment = StringAlignment.Near;

                int fontHeight = Constants.FontNormalHeight;

                foreach (string s in Lines)
                {
                    rect2 = new Rectangle(rect2.Left, rect2.Bottom, rect2.Width, fontHeight);

                    // Lines starting below the client area end the loop. Lines ending at or above
                    // the top are skipped but still advance the position.
                    if (rect2.Top > ClientRectangle.Bottom)
                        break;

                    if (rect2.Bottom > 0)
                        g.DrawString(s, Constants.FontNormal, Constants.BlackBrush, rect2);
                }
            }

            // render next to screen
            if (memGraphics.CanDoubleBuffer())
                memGraphics.Render(e.Graphics);
        }

        /// <summary>
        /// Pages down by one client height less 20 pixels of overlap. The getter is negative and
        /// the setter takes a positive offset, hence Math.Abs. For example, at the top with a
        /// 300-pixel client the target is 280. Returns false when the position did not change, as
        /// at the bottom.
        /// </summary>
        public bool MoveDown()
        {
            int start = AutoScrollPosition.Y;
            int pos = System.Math.Abs(AutoScrollPosition.Y);
            pos += ClientRectangle.Height - 20;
            AutoScrollPosition = new Point(AutoScrollPosition.X, pos);
            return AutoScrollPosition.Y != start;

        }

        /// <summary>
        /// Pages up by one client height plus 10; for example, scrolled 500 with a 300-pixel client
        /// gives 190. Returns true whenever the view was not at the top.
        /// </summary>
        public bool MoveUp()
        {
            if (AutoScrollPosition.Y != 0)
            {
                int pos = System.Math.Abs(AutoScrollPosition.Y);
                pos -= ClientRectangle.Height + 10;
                AutoScrollPosition = new Point(AutoScrollPosition.X, pos);
                return true;
            }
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

        public bool Action()
        {
            return false;
        }

        /// <summary>
        /// Takes input focus only on smartphone configurations; always reports success.
        /// </summary>
        public bool SetFocus()
        {
            if (Configuration.IsSmartphone)
                Focus();

            return true;
        }

        public bool LoseFocus()
        {
            return true;
        }

        public bool HandleKey(KeyEventArgs e)
        {
            return false;
        }
    }
}
