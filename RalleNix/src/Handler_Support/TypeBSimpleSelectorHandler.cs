/*
 * Draws a horizontal bar from left, middle and right images and lays the item labels along it from
 * left to right, separated by '|' marks. The current Index is drawn bold, and the SelectedIndex
 * gets a white box when the control has focus. Render records each label's rectangle in Rects, and
 * HitTest searches those rectangles. Hit testing therefore reflects the latest render, and it
 * returns -1 before the first render or when no label contains the point. Initialize must run
 * before Render so that the control and the images are set.
 */
using System;
using System.Collections.Generic;
using RalleNix.Interfaces;
using System.Drawing;
using RalleNix.Miscellaneous;
using System.Windows.Forms;

namespace RalleNix.Handler_Support
{
    /// <summary>
    /// This class handles drawing and hit testing for the Type B simple selector.
    /// 
    /// This is used in the Sport Teams event selector.
    /// </summary>
    public class TypeBSimpleSelectorHandler : ISupportSimpleSelector
    {
        /// <summary>
        /// These images are static, so they are loaded once and shared by every instance.
        /// </summary>
        private static Image BarLeft;
        private static Image BarRight;
        private static Image BarMiddle;
        /// <summary>
        /// Label bounds from the last Render, indexed the same way as the items.
        /// </summary>
        List<Rectangle> Rects = new List<Rectangle>();
        private static bool imagesLoaded = false;
        protected IExposeSimpleSelector Control;

        private void LoadImages()
        {
            if (!imagesLoaded)
            {
                BarLeft = Utility.LoadImage("ExpressResources.Weather.wbar_left.png");
                BarRight = Utility.LoadImage("ExpressResources.Weather.wbar_right.png");
                BarMiddle = Utility.LoadImage("ExpressResources.Weather.wbar_middle.png");

                imagesLoaded = true;
            }
        }

        public void Initialize(IExposeSimpleSelector control)
        {
            Control = control;
            LoadImages();
        }

        public int HitTest(Point pt)
        {
            for (int i = 0; i < Rects.Count; ++i )
            {
                Rectangle rc = Rects[i];
                if(rc.Contains(pt))
                {
                    return i;
                }
            }

            return -1;
        }

        public void OnMouseUp(MouseEventArgs e)
        {
        }

        public void OnMouseDn(MouseEventArgs e)
        {
        }

        public void Render(Graphics g, Rectangle rc)
        {
            // Draw the beginning bar
            int x = rc.X;
            // Centres the bar images vertically in rc.
            int y = rc.Y + rc.Height / 2 - BarLeft.Height / 2;
            // maxX is where the right cap starts. The middle image is tiled from the end of the
            // left cap until x reaches it.
            int maxX = rc.Right - BarRight.Width;

            g.DrawImage(BarLeft, x, y);
            g.DrawImage(BarRight, rc.Right - BarRight.Width, y);
            x += BarLeft.Width;

            // Next draw the bar in the middle of it
            while ( x < maxX )
            {
                g.DrawImage(BarMiddle, x, y);
                x += BarMiddle.Width;
            }

            Rectangle rcItem = rc;
            rcItem.X += BarLeft.Width;
            // The label row is one normal-font height tall and centred vertically, then moved up
            // one pixel.
            rcItem.Y = rc.Y + rc.Height / 2 - Constants.FontNormalHeight / 2 - 1;
            rcItem.Height = Constants.FontNormalHeight;
            int itemCount = Control.ItemCount;
            // Rects is rebuilt on every render, which drops bounds from an earlier layout.
            Rects.Clear();

            for (int i = 0; i < itemCount; ++i)
            {
                if (i != 0)
                {
                    // Each label after the first is preceded by a '|' drawn at the current x. Then
                    // x moves past the mark's measured width plus a scaled 4-pixel gap.
                    SizeF sf = g.MeasureString("|", Constants.FontNormal);

                    g.DrawString("|", Constants.FontNormal, Constants.WhiteBrush, rcItem);
                    rcItem.X += (int)sf.Width + Configuration.ScaleX(4);
                }

                Font font = Constants.FontNormal;

                if (i == Control.Index)
                {
                    font = Constants.FontBold;
                }

                String str = Control.GetItem(i).ToString();
                // The width is measured in the chosen font, so the bold current item gets a wider
                // rectangle and pushes later labels right.
                rcItem.Width = (int)g.MeasureString(str, font).Width;
                
                // Draw the item
                g.DrawString(str, font, Constants.WhiteBrush, rcItem);
                Rects.Add(rcItem);

                // If this item is the "row/col" then draw a rectangle around it
                if (Control.HasFocus && i == Control.SelectedIndex)
                {
                    Rectangle rcHighlight = rcItem;
                    // Widened by a scaled 2 pixels on each side so the box does not touch the
                    // text.
                    rcHighlight.Inflate(Configuration.ScaleX(2), 0);

                    g.DrawRectangle(Constants.WhitePen, rcHighlight);
                }

                rcItem.X += rcItem.Width + Configuration.ScaleX(4);
            }
        }
    }
}
