/*
 * Draws a scrollable about page by hand: carrier image if set, logo, version, ID, reference and
 * OEM lines, then two wrapped text blocks with an image between them. OnPaint draws into a double
 * buffer when one can be made. After laying out the page, it resizes a 1-pixel hidden panel to the
 * content height so the AutoScroll range fits the content. MoveDown and MoveUp page the scroll
 * position for key navigation, while the other ISupportTabbing members do nothing and return fixed
 * values.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using RalleNix.Interfaces;
using RalleNix.Miscellaneous;
using RalleNix.Data;

namespace RalleNix.Forms
{
    class AboutControl : System.Windows.Forms.UserControl, ISupportTabbing
    {
        /// <summary>
        /// OnPaint gives this panel the full content height, which sets the control's scroll
        /// extent.
        /// </summary>
        public Panel hiddenPanel = new Panel();
        private DBGraphics memGraphics = new DBGraphics();

        public AboutControl()
        {
            InitializeComponent();
            this.AutoScroll = true;

            imgAboutLogo = Utility.LoadImage( "ExpressResources.Shared.aboutLogo.png" );
            imgAboutWhitePages = Utility.LoadImage( "ExpressResources.Shared.aboutWhitePages.png" );

            hiddenPanel.Location = new Point( 0, 0 );
            hiddenPanel.Size = new Size( 1, 1 );
            this.Controls.Add( hiddenPanel );
        }

        /// <summary>
        /// Left empty because OnPaint fills the whole client area itself, so the default background
        /// erase is not needed.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            memGraphics.CreateDoubleBuffer( e.Graphics, this.ClientRectangle.Width, this.ClientRectangle.Height );
            Graphics g = e.Graphics;
            // Falls back to drawing straight on the screen Graphics when no buffer could be made.
            // The Render call at the end copies the buffer only in the buffered case.
            if ( memGraphics.CanDoubleBuffer() )
                g = memGraphics.g;

            g.FillRectangle( Constants.WhiteBrush, 0, 0, this.ClientRectangle.Width, this.ClientRectangle.Height );

            Rectangle aRect = this.ClientRectangle;
            // AutoScrollPosition.Y is zero or negative, so starting here shifts all content up by
            // the scroll offset; at offset -120 the top image is drawn at y = -120.
            aRect.Y = this.AutoScrollPosition.Y;
            aRect.Height = imgAboutLogo.Height;

            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;

            int left = 0;
            // The carrier image is optional and, when set, is drawn centred above the logo.
            if ( imgCarrier != null )
            {
                left = aRect.Width / 2 - imgCarrier.Width / 2;
                g.DrawImage( imgCarrier, left, aRect.Top );
                aRect.Y = aRect.Y + imgCarrier.Height;
            }

            left = aRect.Width / 2 - imgAboutLogo.Width / 2;
            g.DrawImage( imgAboutLogo, left, aRect.Top );
            aRect.Y = aRect.Y + imgAboutLogo.Height;

            aRect.Height = Constants.FontBoldHeight;
            string txt = "Version " + Utility.Version;
            g.DrawString( txt, Constants.FontBold, Constants.BlackBrush, aRect, format );
            aRect.Y = aRect.Y + aRect.Height;

            txt = "ID: " + Configuration.ID;
            g.DrawString( txt, Constants.FontBold, Constants.BlackBrush, aRect, format );
            aRect.Y = aRect.Y + aRect.Height;

            txt = "Ref: " + Constants.Ref_Id;
            g.DrawString( txt, Constants.FontBold, Constants.BlackBrush, aRect, format );
            aRect.Y = aRect.Y + aRect.Height;

            txt = "OEM Info: " + Configuration.OEMInfo;
            // Long OEM text is split into lines that fit the width, and each line is drawn on its
            // own row.
            List<String> segments = Utility.SegmentStringAcrossLines( g, Constants.FontBold, txt, aRect.Width );
            foreach ( string s in segments )
            {
                g.DrawString( s, Constants.FontBold, Constants.BlackBrush, aRect, format );
                aRect.Y = aRect.Y + aRect.Height;
            }

            aRect.Y = aRect.Y + 2 * aRect.Height;

            aRect.Height = Constants.FontNormalHeight;

            // WrapString draws the text and returns the Y just below it, which becomes the next
            // drawing position.
            aRect.Y = Utility.WrapString( g, Data.SharedStrings.AboutString1, aRect );
            g.DrawImage( imgAboutWhitePages, 0, aRect.Y );
            aRect.Y = aRect.Y + imgAboutWhitePages.Height;

            aRect.Y = aRect.Y + aRect.Height;
            aRect.Y = Utility.WrapString( g, Data.SharedStrings.AboutString2, aRect );

            // Adds the scroll offset back so the panel height equals the full content length.
            // Content ending at y = 300 while scrolled by 100 gives a 400-pixel panel and scroll
            // range.
            hiddenPanel.Size = new Size( 1, aRect.Y + Math.Abs( this.AutoScrollPosition.Y ) );

            if ( memGraphics.CanDoubleBuffer() )
                memGraphics.Render( e.Graphics );
        }

        public bool MoveDown()
        {
            int old = this.AutoScrollPosition.Y;
            int pos = Math.Abs( this.AutoScrollPosition.Y );
            // Pages down by the visible height minus 20 pixels, leaving some overlap. Returns
            // false when the position did not change, as happens when already at the bottom.
            pos = pos + ( this.ClientRectangle.Height - 20 );
            this.AutoScrollPosition = new Point( this.AutoScrollPosition.X, pos );
            return ( !( this.AutoScrollPosition.Y == old ) );
        }

        public bool MoveUp()
        {
            // Already at the top, so there is nothing to scroll.
            if ( this.AutoScrollPosition.Y == 0 )
                return false;

            int pos = Math.Abs( this.AutoScrollPosition.Y );
            // Pages up by the visible height plus 10, a slightly larger step than MoveDown takes.
            pos = pos - ( this.ClientRectangle.Height + 10 );
            this.AutoScrollPosition = new Point( this.AutoScrollPosition.X, pos );
            return true;
        }

        public bool MoveLeft( bool bRocker )
        {
            return false;
        }

        public bool MoveRight( bool bRocker )
        {
            return false;
        }

        public bool Action()
        {
            return false;
        }

        public bool SetFocus()
        {
            return true;
        }

        public bool LoseFocus()
        {
            return true;
        }

        public bool HandleKey( KeyEventArgs e )
        {
            return false;
        }

        protected override void Dispose( bool disposing )
        {
            // The buffer is released whether or not disposing is true, and setting it to null
            // keeps a second call from releasing it again.
            if ( memGraphics != null )
            {
                memGraphics.Dispose();
                memGraphics = null;
            }

            if ( disposing )
            {
                if ( components != null )
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components;

        #region Component Designer generated code
        private Image imgAboutLogo;
        private Image imgAboutWhitePages;
        private Image imgCarrier;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            //   
            // AboutControl
            //   
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
        }
        #endregion
        #endregion
    }
}
