/*
 * Owner-drawn, scrollable message screen that picks its text from MessageID and fills it from the
 * public Strings list and SharedStrings templates. OnPaint both draws and measures. Each case
 * moves rect.Y down past what it drew, and the final Y plus the scroll offset becomes the height
 * of a 1-pixel-wide hidden panel that gives AutoScroll its range. The scroll range therefore
 * catches up with new content only after a paint. A MessageID matching no case, including the
 * initial -1, draws only the white background.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using RalleNix.Interfaces;
using RalleNix.Data;
using RalleNix.Miscellaneous;

namespace RalleNix.Controls
{
    public class MessageWindowControl : UserControl, ISupportTabbing
    {
        /// <summary>
        /// Releases the off-screen buffer whether or not disposing is true. The component container
        /// is released only on the disposing path.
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

        /// <summary>
        /// AutoScroll sizes its scroll range from child controls, so this panel's height, set at
        /// the end of OnPaint, is the content height.
        /// </summary>
        private Panel hiddenPanel = new Panel();
        public DBGraphics memGraphics = new DBGraphics();
        public int MessageID = -1;

        /// <summary>
        /// Arguments for the current message. Each case reads a different number of entries, from
        /// none to four.
        /// </summary>
        public List<string> Strings = new List<string>();

        public MessageWindowControl()
        {
            InitializeComponent();

            hiddenPanel.Location = new Point(0, 0);
            hiddenPanel.Size = new Size(1, 1);
            Controls.Add(hiddenPanel);

            this.AutoScroll = true;
        }

        /// <summary>
        /// Left empty so nothing erases the area before OnPaint, which fills it white itself.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // With a usable buffer, everything below draws into memGraphics.g and is copied to
            // e.Graphics at the end; otherwise it draws directly.
            memGraphics.CreateDoubleBuffer(e.Graphics, ClientRectangle.Width, ClientRectangle.Height);

            Graphics g = e.Graphics;
            if (memGraphics.CanDoubleBuffer())
                g = memGraphics.g;

            //--------------------------------------------------
            // fill control "white"
            g.FillRectangle(Constants.WhiteBrush, 0, 0, ClientRectangle.Width, ClientRectangle.Height);

            //--------------------------------------------------
            // get string height for tall font
            SizeF tallSize = g.MeasureString("aAgG", Constants.FontTallBold);
            // The sample text has capitals and descenders, so the measured height covers a full
            // row of the tall bold font. The bold font's height comes from Constants instead.
            int tallFontHeight = tallSize.ToSize().Height;
            int boldFontHeight = Constants.FontBoldHeight;

            //--------------------------------------------------
            // set page size
            Rectangle rect = ClientRectangle;
            // Content starts at the non-positive scroll offset, inset 5 pixels from each side.
            rect.Y = AutoScrollPosition.Y;
            rect.X = 5;
            rect.Width -= 10;

            //--------------------------------------------------
            StringFormat strfmt = new StringFormat();

            string string1 = string.Empty;
            string string2 = string.Empty;
            string string3 = string.Empty;
            switch (MessageID)
            {
                // Draws the no-ads text into the whole client rectangle and leaves rect.Y
                // unchanged.
                case (int)MessageIDType.NoAdsAvailable:
                    {
                        strfmt.Alignment = StringAlignment.Center;
                        strfmt.LineAlignment = StringAlignment.Center;
                        g.DrawString(SharedStrings.Message1, Constants.FontTallBold, Constants.BlackBrush, rect);
                        break;
                    }
                case (int)MessageIDType.PurchaseFailed:
                    {
                        // Both detail strings are optional; missing entries stay empty and are
                        // passed to WrapString as such.
                        if (Strings.Count > 0)
                            string1 = Strings[0];
                        if (Strings.Count > 1)
                            string2 = Strings[1];

                        // The title occupies one centred row a tall-font height high. The two
                        // increments below leave a blank row before the details.
                        rect.Height = tallFontHeight;
                        strfmt.Alignment = StringAlignment.Center;
                        strfmt.LineAlignment = StringAlignment.Center;
                        g.DrawString(SharedStrings.PurchaseFailed, Constants.FontTallBold, Constants.BlackBrush, rect, strfmt);

                        rect.Y += tallFontHeight;
                        rect.Y += tallFontHeight;

                        // WrapString's return value becomes the top of the next block, so each
                        // string starts below the previous one.
                        rect.Y = Utility.WrapString(g, string1, rect, Constants.FontTallBold);
                        rect.Y = Utility.WrapString(g, string2, rect, Constants.FontTallBold);

                        break;
                    }
                case (int)MessageIDType.PurchaseSuccess:
                    {
                        // Entry 0, parsed by Utility.ParseDouble, is formatted with the current
                        // culture's currency format ("C") and followed by Message3A. Entry 1 and a
                        // full stop come next. If ParseDouble yields 12.5, an en-US culture gives
                        // "$12.50" before Message3A. An empty entry 0 leaves only Message3A. Entry
                        // 2 follows Message3B, and entry 3 stands alone.
                        if (Strings.Count > 0)
                        {
                            if (Strings[0].Length > 0)
                                string1 = Utility.ParseDouble(Strings[0]).ToString("C");
                            string1 += SharedStrings.Message3A;
                        }
                        if (Strings.Count > 1)
                            string1 += Strings[1] + ".";
                        if (Strings.Count > 2)
                            string2 = SharedStrings.Message3B + Strings[2];
                        if (Strings.Count > 3)
                            string3 = Strings[3];

                        rect.Height = tallFontHeight;
                        strfmt.Alignment = StringAlignment.Center;
                        strfmt.LineAlignment = StringAlignment.Center;
                        g.DrawString(SharedStrings.PurchaseSuccessful, Constants.FontTallBold, Constants.BlackBrush, rect, strfmt);

                        rect.Y += tallFontHeight;
                        rect.Y += tallFontHeight;

                        rect.Y = Utility.WrapString(g, string1, rect, Constants.FontTallBold);
                        // The detail lines after the first use the smaller bold font.
                        rect.Y = Utility.WrapString(g, string2, rect, Constants.FontBold);
                        rect.Y = Utility.WrapString(g, string3, rect, Constants.FontBold);

                        break;
                    }
                case (int)MessageIDType.Downloading:
                    {
                        // Entry 0, if present, is drawn on one centred bold line under the title.
                        // rect.Y then advances one bold height.
                        if (Strings.Count > 0)
                            string1 = Strings[0];

                        rect.Height = tallFontHeight;
                        strfmt.Alignment = StringAlignment.Center;
                        strfmt.LineAlignment = StringAlignment.Center;
                        g.DrawString(SharedStrings.Downloading, Constants.FontTallBold, Constants.BlackBrush, rect, strfmt);

                        rect.Y += tallFontHeight;
                        rect.Y += tallFontHeight;
                        g.DrawString(string1, Constants.FontBold, Constants.BlackBrush, rect, strfmt);
                        rect.Y += boldFontHeight;
                        break;
                    }
                // Fills the <<STRING0>> and <<STRING1>> placeholders from the first two entries,
                // so Strings must hold at least two or the indexer throws. Literal backslash-n
                // pairs in the template become real line breaks.
                case (int)MessageIDType.MoreInformationNeeded:
                    {
                        string1 = SharedStrings.Message5;
                        string1 = string1.Replace("<<STRING0>>", Strings[0]);
                        string1 = string1.Replace("<<STRING1>>", Strings[1]);
                        string1 = string1.Replace("\\n", "\n");

                        g.DrawString(string1, Constants.FontBold, Constants.BlackBrush, rect);

                        // Height is computed apart from drawing, as wrapped line count times bold
                        // font height; for example, 3 lines at 16 pixels move rect.Y down 48.
                        int lines = Utility.CalcLinesRequiredForString(g, Constants.FontBold, string1, rect.Width);
                        rect.Y += lines * Constants.FontBoldHeight;
                        break;
                    }
                // Same placeholder and line-break handling as the case above, with the Message6
                // template.
                case (int)MessageIDType.EnterDataInstead:
                    {
                        string1 = SharedStrings.Message6;
                        string1 = string1.Replace("<<STRING0>>", Strings[0]);
                        string1 = string1.Replace("<<STRING1>>", Strings[1]);
                        string1 = string1.Replace("\\n", "\n");

                        g.DrawString(string1, Constants.FontBold, Constants.BlackBrush, rect);

                        int lines = Utility.CalcLinesRequiredForString(g, Constants.FontBold, string1, rect.Width);
                        rect.Y += lines * Constants.FontBoldHeight;
                        break;
                    }
                // Same handling again with the Message7 template, also needing two entries.
                case (int)MessageIDType.NoDataFound:
                    {
                        string1 = SharedStrings.Message7;
                        string1 = string1.Replace("<<STRING0>>", Strings[0]);
                        string1 = string1.Replace("<<STRING1>>", Strings[1]);
                        string1 = string1.Replace("\\n", "\n");

                        g.DrawString(string1, Constants.FontBold, Constants.BlackBrush, rect);

                        int lines = Utility.CalcLinesRequiredForString(g, Constants.FontBold, string1, rect.Width);
                        rect.Y += lines * Constants.FontBoldHeight;
                        break;
                    }
                // Message8 is drawn as it stands, with no placeholders and no entries read.
                case (int)MessageIDType.NothingToInstall:
                    {
                        string1 = SharedStrings.Message8;

                        g.DrawString(string1, Constants.FontBold, Constants.BlackBrush, rect);

                        int lines = Utility.CalcLinesRequiredForString(g, Constants.FontBold, string1, rect.Width);
                        rect.Y += lines * Constants.FontBoldHeight;
                        break;
                    }
                case (int)MessageIDType.NewRainChecksNeeded:
                    {
                        // The placeholder here is filled with the short application name, not with
                        // entries from Strings.
                        string1 = SharedStrings.Message9;
                        string1 = string1.Replace("<<APPNAMESHORT>>", SharedStrings.AppNameShort);
                        string1 = string1.Replace("\\n", "\n");

                        g.DrawString(string1, Constants.FontBold, Constants.BlackBrush, rect);

                        int lines = Utility.CalcLinesRequiredForString(g, Constants.FontBold, string1, rect.Width);
                        rect.Y += lines * Constants.FontBoldHeight;
                        break;
                    }
                case (int)MessageIDType.RainCheckClaimNumberNeeded:
                    {
                        string1 = SharedStrings.Message10;
                        string1 = string1.Replace("<<APPNAMESHORT>>", SharedStrings.AppNameShort);
                        string1 = string1.Replace("\\n", "\n");

                        g.DrawString(string1, Constants.FontBold, Constants.BlackBrush, rect);

                        int lines = Utility.CalcLinesRequiredForString(g, Constants.FontBold, string1, rect.Width);
                        rect.Y += lines * Constants.FontBoldHeight;
                        break;
                    }
            }

            // Turns the final screen-relative Y into total content height by adding back the
            // scroll offset. For example, scrolled 50 pixels with rect.Y ending at 250 gives 300.
            // The panel is resized only when that value differs from its current height.
            int calheight = rect.Y + Math.Abs(AutoScrollPosition.Y);
            if (calheight != hiddenPanel.Size.Height)
                hiddenPanel.Size = new Size(1, rect.Y + Math.Abs(AutoScrollPosition.Y));

            // render next to screen
            if (memGraphics.CanDoubleBuffer())
                memGraphics.Render(e.Graphics);
        }

        /// <summary>
        /// Pages down by one client height less 20; Math.Abs converts the negative getter value to
        /// the positive offset the setter expects. Returns false when the position stayed the same.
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
        /// Pages up by one client height plus 10 and returns true whenever the view was not already
        /// at the top.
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
        /// Reports success without taking input focus.
        /// </summary>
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
    }
}
