/*
 * Draws a row of equal-width cells, one per item of the stored control, and maps a point back to a
 * cell index. Initialize must run first, because HitTest and Render read ItemCount, Index,
 * SelectedIndex and HasFocus from that control. The mouse handlers do nothing.
 */
using System;
using RalleNix.Miscellaneous;
using RalleNix.Interfaces;
using System.Drawing;
using System.Windows.Forms;

namespace RalleNix.Handler_Support
{
    /// <summary>
    /// This class handles a simple selector in which the items are divided equally
    /// across the width of the control and if one is selected it gets reverse colored.
    /// 
    /// This is used in the RssNews and Markets control
    /// </summary>
    public class TypeASimpleSelectorHandler : ISupportSimpleSelector
    {
        /// <summary>
        /// Set by Initialize; read on every render and hit test.
        /// </summary>
        private IExposeSimpleSelector Control;

        public void Initialize(IExposeSimpleSelector control)
        {
            Control = control;
        }

        public void OnMouseUp(MouseEventArgs e)
        {
        }

        public void OnMouseDn(MouseEventArgs e)
        {
        }

        public int HitTest(Point pt)
        {
            // The cell index is the x offset divided by the cell width. For example, a 240-pixel
            // client with 3 items gives 80-pixel cells, so x = 170 maps to 2. An ItemCount of zero
            // makes this division throw.
            int width = Control.GetClientRect().Width / Control.ItemCount;
            return pt.X / width;
        }

        public void Render(Graphics g, Rectangle rc)
        {
            int itemCount = Control.ItemCount;
            int index = Control.Index;

            g.FillRectangle(Constants.WhiteBrush, 0, 0, rc.Width, rc.Height);

            // Pixels lost to integer division go to the last cell, so 242 pixels with 3 items
            // gives widths of 80, 80 and 82.
            int leftover = rc.Width % itemCount;
            int w = rc.Width / itemCount;
            Rectangle rcItem = new Rectangle(index * w, rc.Top, w, rc.Height);
            if (index == itemCount - 1)
                rcItem.Width += leftover;

            // The current Index cell is filled dark blue before the loop draws the labels, so its
            // white bold text shows over it.
            g.FillRectangle(Constants.DkBlueBrush, rcItem);

            for (int i = 0; i < itemCount; ++i)
            {
                rcItem = new Rectangle(i * w, rc.Top, w, rc.Height);
                if (i == itemCount - 1)
                    rcItem.Width += leftover;

                g.DrawRectangle(Constants.BlackPen, rcItem);

                SolidBrush brs = Constants.BlackBrush;
                Font font = Constants.FontNormal;

                if (i == index)
                {
                    brs = Constants.WhiteBrush;
                    font = Constants.FontBold;
                }

                StringFormat strfmt = new StringFormat();
                strfmt.Alignment = StringAlignment.Center;
                strfmt.LineAlignment = StringAlignment.Center;

                String str = Control.GetItem(i).ToString();
                g.DrawString(str, font, brs, rcItem, strfmt);

                if (Control.HasFocus && i == Control.SelectedIndex)
                {
                    Pen pen;

                    // The focus border is white over the dark blue current cell and black over the
                    // white cells.
                    if (Control.SelectedIndex == Control.Index)
                    {
                        pen = Constants.WhitePen;
                    }
                    else
                    {
                        pen = Constants.BlackPen;
                    }

                    DrawSelectedBorder(g, pen, str, font, rcItem);
                }
            }

            rcItem = rc;
            // DrawRectangle covers width + 1 pixels, so shrinking by one keeps the outer border
            // inside rc.
            rcItem.Width -= 1;
            rcItem.Height -= 1;
            g.DrawRectangle(Constants.BlackPen, rcItem);
        }

        /// <summary>
        /// Outlines the text's measured size plus a scaled 10-pixel padding, centred in the cell.
        /// It is virtual so a subclass can draw the focus mark differently.
        /// </summary>
        protected virtual void DrawSelectedBorder(Graphics g, Pen pen, String text, Font font, Rectangle rcItem)
        {
            Size size = g.MeasureString(text, font).ToSize();
            size.Width += Configuration.ScaleX(10);

            int x = rcItem.Left + ((rcItem.Width / 2) - (size.Width / 2));
            int y = rcItem.Top + ((rcItem.Height / 2) - (size.Height / 2));

            g.DrawRectangle(pen, new Rectangle(x, y, size.Width, size.Height));
        }
    }
}
