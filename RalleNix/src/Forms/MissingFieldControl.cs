/*
 * Scrollable panel that paints a wrapped shared heading, then one centered bold line per missing
 * field name taken from a semicolon-separated string. Painting goes to an off-screen buffer when
 * one can be made and is copied to the screen at the end. After each paint, a 1-pixel hidden child
 * panel is resized to the content height so AutoScroll has something to scroll. Of the tabbing
 * interface, only MoveDown and MoveUp do anything, paging the view. MissingFields must be set
 * before the first paint, because OnPaint walks missingFields directly.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RalleNix.Interfaces;
using RalleNix.Miscellaneous;
using System.Drawing;

namespace RalleNix.Forms
{
    class MissingFieldControl : UserControl, ISupportTabbing 
    {
        protected string[] missingFields = null;
        private System.ComponentModel.IContainer components = null;
        public string MissingFields
        {
            // Split keeps empty entries, so "a;;b" paints three lines with a blank one in the
            // middle.
            set { missingFields = value.Split(';'); }
        }
        /// <summary>
        /// Its height is set in OnPaint to the bottom of the painted text, which gives AutoScroll a
        /// scrollable extent.
        /// </summary>
        Panel hiddenPanel = new Panel();
        public DBGraphics memGraphics = new DBGraphics();
   
        public MissingFieldControl()
        {
            InitializeComponent();
            this.hiddenPanel.Location = new Point(0, 0);
            this.hiddenPanel.Size = new Size(1, 1);
            this.Controls.Add(hiddenPanel);
            this.AutoScroll = true;
        }

        /// <summary>
        /// Left empty because OnPaint fills the whole client area itself.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            memGraphics.CreateDoubleBuffer(e.Graphics,
                this.ClientRectangle.Width, this.ClientRectangle.Height);
            
            Graphics g = e.Graphics;
            // Drawing goes to the buffer when it exists and straight to the screen otherwise;
            // Render below copies the buffer out.
            if (memGraphics.CanDoubleBuffer())
                g = memGraphics.g;
            g.FillRectangle(Constants.WhiteBrush, 0, 0,
                this.ClientRectangle.Width, this.ClientRectangle.Height);
            // AutoScrollPosition.Y is zero or negative, so after scrolling the first lines start
            // above the visible area.
            Rectangle rc = this.ClientRectangle; rc.Y = this.AutoScrollPosition.Y;
            StringFormat columnFormat = new StringFormat(); columnFormat.Alignment = StringAlignment.Center;
            rc.Height = Constants.FontBoldHeight;

            List<string> strings = Utility.SegmentStringAcrossLines(g, Constants.FontBold,
                    Data.SharedStrings.MissingField, rc.Width);
            foreach (string S in strings)
            {
                g.DrawString(S, Constants.FontBold, Constants.BlackBrush, rc, columnFormat);
                rc.Y += rc.Height;
            }


            foreach (string S in missingFields)
            {
                g.DrawString(S, Constants.FontBold, Constants.BlackBrush, rc, columnFormat);
                rc.Y += rc.Height;
            }

            // rc.Y is relative to the scrolled view, so the scroll offset is added back: scrolled
            // to -40 with rc.Y ending at 160 gives a 200-pixel panel.
            hiddenPanel.Size = new Size(1, rc.Y + Math.Abs(this.AutoScrollPosition.Y));

            if (memGraphics.CanDoubleBuffer())
                memGraphics.Render(e.Graphics);
        }

        #region ISupportTabbing Members

        /// <summary>
        /// Pages down by the client height less 20 so a little of the old view stays visible. The
        /// position is set as a positive value but read back as negative. With a 300-pixel client
        /// at the top, it asks for 280. Returns false when the position did not move, which happens
        /// at the bottom.
        /// </summary>
        public bool MoveDown()
        {
            int old = this.AutoScrollPosition.Y;
            int step = Math.Abs(this.AutoScrollPosition.Y);
            step += this.ClientRectangle.Height - 20;
            this.AutoScrollPosition = new Point(this.AutoScrollPosition.X, step);
            return (this.AutoScrollPosition.Y != old);
        }

        /// <summary>
        /// Pages up by the client height plus 10: scrolled to 500 with a 300-pixel client, it asks
        /// for 190. Returns true whenever the view was not already at the top.
        /// </summary>
        public bool MoveUp()
        {
            if (this.AutoScrollPosition.Y != 0)
            {
                int step = Math.Abs(this.AutoScrollPosition.Y);
                step -= this.ClientRectangle.Height + 10;
                this.AutoScrollPosition = new Point(this.AutoScrollPosition.X, step);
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

        public bool SetFocus()
        {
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

        #endregion

        /// <summary>
        /// memGraphics is released even when disposing is false, and it is nulled so a second
        /// Dispose skips it.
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

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Inherit;
        }
    }
}
