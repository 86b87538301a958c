/*
 * Draws a bar from left, middle and right images and shows only the label of the SelectedIndex
 * item. Arrow caps are used when there is more than one item to step through. HitTest ignores the
 * point and always returns SelectedIndex, and the mouse handlers do nothing. Initialize must run
 * before Render to set the control and load the static images, which all instances share.
 */
using System;
using System.Windows.Forms;
using RalleNix.Miscellaneous;
using RalleNix.Interfaces;
using System.Drawing;

namespace RalleNix.Handler_Support
{
    /// <summary>
    /// This class handles drawing and hit testing for a type C selector.
    /// 
    /// This is used in the PreferredTeams control
    /// </summary>
    public class TypeCSimpleSelectorHandler : ISupportSimpleSelector
    {
        private static Image BarLeft;
        private static Image BarRight;
        private static Image BarMiddle;
        private static Image BarLeftArrow;
        private static Image BarRightArrow;
        private static bool imagesLoaded = false;
        protected IExposeSimpleSelector Control;

        private void LoadImages()
        {
            if (!imagesLoaded)
            {
                BarLeft = Utility.LoadImage("ExpressResources.Weather.wbar_left.png");
                BarRight = Utility.LoadImage("ExpressResources.Weather.wbar_right.png");
                BarMiddle = Utility.LoadImage("ExpressResources.Weather.wbar_middle.png");
                BarLeftArrow = Utility.LoadImage("ExpressResources.Weather.wbar_left_arrow.png");
                BarRightArrow = Utility.LoadImage("ExpressResources.Weather.wbar_right_arrow.png");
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
            // Any point maps to the item already shown; nothing in this method tells the arrows
            // apart.
            return Control.SelectedIndex;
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
            int y = rc.Y + rc.Height / 2 - BarLeft.Height / 2;
            // maxX is the right cap's start. The middle image is tiled from the end of the left
            // cap up to that point.
            int maxX = rc.Right - BarRight.Width;

            // Arrow caps replace the plain caps when ItemCount exceeds one. The right cap is
            // positioned using BarRight's width in both cases.
            if (Control.ItemCount > 1)
            {
                g.DrawImage(BarLeftArrow, x, y);
                g.DrawImage(BarRightArrow, rc.Right - BarRight.Width, y);
            }
            else
            {
                g.DrawImage(BarLeft, x, y);
                g.DrawImage(BarRight, rc.Right - BarRight.Width, y);
            }

            x += BarLeft.Width;

            // Next draw the bar in the middle of it
            while (x < maxX)
            {
                g.DrawImage(BarMiddle, x, y);
                x += BarMiddle.Width;
            }

            // Get the current text
            String str = Control.GetItem(Control.SelectedIndex).ToString();

            // Draw the name in the middle of the bar
            Rectangle rcItem = rc;
            // The label starts after the left cap and is one normal-font height tall, centred
            // vertically and moved up one pixel. Its width is still rc's full width.
            rcItem.X += BarLeft.Width;
            rcItem.Y = rc.Y + rc.Height / 2 - Constants.FontNormalHeight / 2 - 1;
            rcItem.Height = Constants.FontNormalHeight;

            g.DrawString(str, Constants.FontNormal, Constants.WhiteBrush, rcItem);

            if (Control.HasFocus)
            {
                Rectangle rcHighlight = rcItem;
                // The focus box is rc's width less both caps, starting a scaled 2 pixels left of
                // the text.
                rcHighlight.Width -= BarLeft.Width + BarRight.Width;
                rcHighlight.X -= Configuration.ScaleX(2);

                g.DrawRectangle(Constants.WhitePen, rcHighlight);
            }
        }
    }
}
