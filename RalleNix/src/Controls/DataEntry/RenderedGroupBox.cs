/*
 * Draws a titled group box for the data-entry form. Unless the border is turned off, a rounded
 * outline is drawn with native GDI calls, starting at the title's vertical middle so the title
 * sits across the top line. The title is then drawn in bold over a white patch inside a rectangle
 * placed by the alignment setting. Draw stores the bounds it was given, and HitTest and
 * GetItemRect report those stored bounds. Every navigation, focus, key and action override returns
 * false, so the box never takes input.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using RalleNix.Miscellaneous;

namespace RalleNix.Controls.DataEntry
{
    public class RenderedGroupBox : RenderedBase
    {
        protected StringAlignment Align = StringAlignment.Center;
        public bool DrawBorder = true;
        protected bool CanCollapse;
        private const int PS_SOLID = 0;
        private const int PS_DASH = 1;

        [DllImport("coredll.dll")]
        private static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);

        [DllImport("coredll.dll")]
        private static extern IntPtr CreatePen(int fnPenStyle, int nWidth, uint crColor);

        [DllImport("coredll.dll")]
        private static extern IntPtr CreateSolidBrush(uint crColor);

        [DllImport("coredll.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        [DllImport("coredll.dll")]
        private static extern System.Int32 ReleaseDC(System.IntPtr hWnd,System.IntPtr hDC);

        [DllImport("coredll.dll")]
        private static extern bool RoundRect(IntPtr hdc, int nLeft, int nTop, int nRight, int nBottom, int nWidth, int nHeight);

        /// <summary>
        /// Packs a color into the GDI COLORREF order 0x00BBGGRR, with red in the low byte. For
        /// example, pure red (255,0,0) gives 0x0000FF.
        /// </summary>
        private uint RGB(Color color)
        {
            return ((uint)(color.R) | (uint)(color.G << 8) | (uint)(color.B << 16));
        }

        /// <summary>
        /// Reverses RGB by taking red from the low byte, green from the next byte and blue from the
        /// third.
        /// </summary>
        private Color UnRGB(int color)
        {
            return Color.FromArgb((color & 0xff),
                       ((color >> 8) & 0xff),
                       ((color >> 16) & 0xff));
        }

        public RenderedGroupBox(string name, string grpName, StringAlignment align, bool drawBorder)
        {
            this.Name = name;
            this.GroupName = grpName;
            this.Align = align;
            this.DrawBorder = drawBorder;
            // Only the height is set here. The bounds come from the rectangle passed to Draw.
            this.Height = Configuration.ScaleY(15);
        }

        #region Base overrides
        public override bool HitTest(Point pt)
        {
            // Uses the bounds from the most recent Draw call.
            return this.RCBounds.Contains(pt);
        }

        public override Rectangle GetItemRect()
        {
            return this.RCBounds;
        }

        public override void Draw(Graphics g, Rectangle rcBounds, bool selected, bool formHasFocus)
        {
            #region Declarations
            // When there is no title, a sample string is measured instead, so the label height and
            // the outline's top offset are still set.
            string display = (this.Name != string.Empty) ? this.Name : "Aj";
            SizeF tSize = g.MeasureString(display, Constants.FontBold);
            int x = rcBounds.X;
            int y=rcBounds.Y;
            // The label rectangle is 8 scaled pixels wider than the text, leaving room for the
            // white patch around it.
            int cx = (int)tSize.Width + Configuration.ScaleX(8);
            int cy = (int)tSize.Height;
            int m_nMargin = Configuration.ScaleX(8);
            this.RCBounds = rcBounds;
            #endregion

            #region Position
            switch (this.Align)
            {
                case StringAlignment.Center:
                    // This centres on half the width without adding rcBounds.X. For example, a
                    // width of 240, text 60 wide and ScaleX(4)=4 give x = 120-30-4 = 86. The label
                    // then spans 86 to 154 and is centred on 120.
                    x = rcBounds.Width / 2 - (int)tSize.Width / 2 - Configuration.ScaleX(4);
                    break;
                case StringAlignment.Near:
                    // Without a border, Near and Far both keep x at rcBounds.X. The inset is
                    // needed only to clear the rounded corner.
                    if (this.DrawBorder) x = rcBounds.X + m_nMargin + Configuration.ScaleX(4);
                    break;
                case StringAlignment.Far:
                    if (this.DrawBorder) x = rcBounds.Right - (int)tSize.Width - (m_nMargin * 2) - Configuration.ScaleX(4);
                    break;
            }

            Rectangle rc = new Rectangle(x, y, cx, cy);
            
            if (this.DrawBorder)
            {
                // The outline's top runs through the middle of the title, so the title sits across
                // the line.
                y = rcBounds.Top + ((int)tSize.Height / 2);
                x = rcBounds.Left + 1;
                // The right edge is the bounds' right minus the left inset. Left 0 and right 240
                // give an outline from 1 to 239.
                int x2 = rcBounds.Right - x;
                int y2 = rcBounds.Bottom;
                IntPtr screenHDC = g.GetHdc();
                IntPtr hbrushold = CreateSolidBrush(this.RGB(Color.White));
                IntPtr holdPen = SelectObject(screenHDC, hbrushold);
                IntPtr newPen1 = CreatePen(PS_SOLID, 1, this.RGB(Color.Black));
                IntPtr pen = SelectObject(screenHDC, newPen1);
                // Each rounded corner uses the margin as its ellipse width and height.
                RoundRect(screenHDC, x, y, x2, y2, m_nMargin, m_nMargin);
                // Earlier selections are restored, in reverse order, before the created objects
                // are deleted. GDI objects should not be deleted while they are still selected
                // into a device context.
                SelectObject(screenHDC, pen);
                DeleteObject(newPen1);
                SelectObject(screenHDC, holdPen);
                DeleteObject(hbrushold);
                // The HDC must be released before the Graphics object can be used again by the
                // FillRectangle and DrawString calls below.
                g.ReleaseHdc(screenHDC);
            }

            #endregion

            #region Draw
            
            if (this.Name != string.Empty)
            {
                //If we don't draw the outline, we should not draw the white background either.
                if (this.DrawBorder) g.FillRectangle(Constants.WhiteBrush, rc);
                StringFormat format = new StringFormat();
                format.Alignment = StringAlignment.Center;
                // The text is centred across the label, and the box's own alignment sets the
                // vertical placement.
                format.LineAlignment = Align;
                g.DrawString(this.Name, Constants.FontBold, Constants.BlackBrush, rc, format);
            }
            #endregion
        }

        public override void OnMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {

        }

        public override void OnMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {

        }



        public override bool MoveDown()
        {
            return false;
        }

        public override bool MoveUp()
        {
            return false;
        }

        public override bool MoveLeft(bool bRocker)
        {
            return false;
        }

        public override bool MoveRight(bool bRocker)
        {
            return false; ;
        }

        public override bool Action()
        {
            return false;
        }

        public override bool SetFocus()
        {
            return false;
        }

        public override bool LoseFocus()
        {
            return false;
        }

        public override bool HandleKey(KeyEventArgs e)
        {
            return false;
        }
        #endregion
    }
}
