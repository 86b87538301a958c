/*
 * Text items drawn straight onto a Graphics inside a rendered form rather than as child controls.
 * RenderedStatic paints one string in one colour, picks a font from its Bold and Italics flags,
 * and takes no input. It stores the rectangle it was last drawn in, and HitTest and GetItemRect
 * answer from that rectangle. RenderedStaticImage adds an optional icon beside the text and an
 * explicit font. It keeps Height in step with both and asks a containing RenderedControl to
 * recompute the form height when that changes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RalleNix.Miscellaneous;

namespace RalleNix.Controls.DataEntry
{
    public class RenderedStatic : RenderedBase
    {
        #region members
        public String StrText = String.Empty;
        public Color ColorText = Color.Black;
        /// <summary>
        /// Null is allowed; Draw then uses the DrawString overload without a format.
        /// </summary>
        public StringFormat FormatText = new StringFormat();
        public bool HalfLine = false;
        public bool Italics = false;
        #endregion

        #region vanillaapi
        /// <summary>
        /// Both constructors start at one normal line of height. The StringFormat reference is
        /// stored as given, so later changes the caller makes to it show at the next Draw.
        /// </summary>
        public RenderedStatic(String strText, StringFormat sf, Boolean bold, Color color)
        {
            StrText = strText;
            FormatText = sf;
            Bold = bold;
            ColorText = color;
            Height = Constants.FontNormalHeight;
        }

        public RenderedStatic(String strText, StringFormat sf, Boolean bold, Boolean italics, Color color)
        {
            StrText = strText;
            FormatText = sf;
            Bold = bold;
            Italics = italics;
            ColorText = color;
            Height = Constants.FontNormalHeight;
        }

        #endregion
        #region mousehandling

        /// <summary>
        /// Tests against the bounds saved by the last Draw, including any OverrideFieldStart shift.
        /// </summary>
        public override bool HitTest(System.Drawing.Point pt)
        {
            return RCBounds.Contains(pt);
        }

        #endregion
        #region drawing

        public override Rectangle GetItemRect()
        {
            return RCBounds;
        }

        public override void Draw(Graphics g, Rectangle rcBounds, Boolean selected, Boolean formHasFocus)
        {
            RCBounds = rcBounds;
            // -1 means no override. Any other value shifts the text right by that many pixels
            // while the width stays the same.
            if (OverrideFieldStart != -1)
            {
                RCBounds.X += OverrideFieldStart;
            }
            // Four-way choice: neither flag gives FontNormal, each flag alone gives its own font,
            // and both give FontBoldItalic.
            Font f = Constants.FontNormal;
            if (Bold && !Italics)
            {
                f = Constants.FontBold;
            }
            else if (!Bold && Italics)
            {
                f = Constants.FontItalic;
            }
            else if (Bold && Italics)
            {
                f = Constants.FontBoldItalic;
            }
            // A brush is created and disposed on every draw call.
            SolidBrush br = new SolidBrush(ColorText);
            if (FormatText != null)
            {
                g.DrawString(StrText, f, br, RCBounds, FormatText);
            }
            else
            {
                g.DrawString(StrText, f, br, RCBounds);
            }
            br.Dispose();
        }

        #endregion

        #region inputdevices

        public override void OnMouseDown(object sender, MouseEventArgs e)
        {
            //nothing
        }

        public override void OnMouseUp(object sender, MouseEventArgs e)
        {
            //nothing
        }

        /// <summary>
        /// Static text takes no navigation, action, focus or key input, so each of these overrides
        /// returns false.
        /// </summary>
        public override Boolean MoveDown()
        {
            return false;
        }

        public override Boolean MoveUp()
        {
            return false;
        }

        public override Boolean MoveLeft(Boolean bRocker)
        {
            return false;
        }

        public override Boolean MoveRight(Boolean bRocker)
        {
            return false;
        }

        public override Boolean Action()
        {
            return false;
        }

        public override Boolean SetFocus()
        {
            return false;
        }

        public override Boolean LoseFocus()
        {
            return false;
        }

        public override Boolean HandleKey(KeyEventArgs e)
        {
            return false;
        }

        #endregion
    }

    public class RenderedStaticImage : RenderedStatic
    {
        /// <summary>
        /// Backing fields. Outside the constructor they are set through the properties, which keep
        /// Height in step.
        /// </summary>
        protected Image iconImage;
        protected Font textFont;

        /// <summary>
        /// Gap in scaled pixels kept before the icon and between the icon and the text.
        /// </summary>
        public int ImageBorder = Configuration.ScaleX(2);

        public Image IconImage
        {
            get
            {
                return iconImage;
            }
            set
            {
                // Height is compared before and after, so the form is reflowed only when the item
                // actually grew or shrank.
                int oldHeight = Height;
                iconImage = value;
                CalcHeight();

                int newHeight = Height;
                if (oldHeight != newHeight)
                {
                    // Only a RenderedControl container is told; with any other container, or none,
                    // no reflow happens.
                    RenderedControl c = (Container as RenderedControl);
                    if (c != null)
                    {
                        c.RecalcFormHeight();
                    }
                }
            }
        }

        public Font TextFont
        {
            get
            {
                // An explicit font wins; otherwise the same Bold/Italics mapping as
                // RenderedStatic.Draw applies.
                Font f = Constants.FontNormal;
                if (textFont != null)
                {
                    f = textFont;
                }
                else if (Bold && !Italics)
                {
                    f = Constants.FontBold;
                }
                else if (!Bold && Italics)
                {
                    f = Constants.FontItalic;
                }
                else if (Bold && Italics)
                {
                    f = Constants.FontBoldItalic;
                }

                return f;
            }

            set
            {
                int oldHeight = Height;
                textFont = value;
                CalcHeight();

                int newHeight = Height;
                if (oldHeight != newHeight)
                {
                    RenderedControl c = (Container as RenderedControl);
                    if (c != null)
                    {
                        c.RecalcFormHeight();
                    }
                }
            }
        }

        /// <summary>
        /// This starts from -1 and uses only an explicit textFont and the icon. With neither set,
        /// Height falls back to the base class's one-line height.
        /// </summary>
        protected void CalcHeight()
        {
            // Starting at -1 lets each candidate raise Height by a simple comparison. For example,
            // text measuring 14 px and a 20 px icon give 20.
            Height = -1;
            if (textFont != null)
            {
                // A throwaway Control supplies a Graphics to measure with. "Xy" has both a capital
                // and a descender, so its height spans a full line of the font.
                using (Control c = new Control())
                {
                    using (Graphics g = c.CreateGraphics())
                    {
                        SizeF sz = g.MeasureString("Xy", textFont);
                        if (sz.Height > Height)
                        {
                            Height = (int)sz.Height;
                        }
                        g.Dispose();
                    }
                }
            }

            if (IconImage != null)
            {
                if (IconImage.Height > Height)
                {
                    Height = IconImage.Height;
                }
            }

            if (Height == -1)
            {
                Height = Constants.FontNormalHeight;
            }
        }

        /// <summary>
        /// bold is passed as false, so without fnt TextFont is FontNormal unless Italics is set
        /// later. Height is recalculated only when img is non-null; with only fnt given it stays at
        /// FontNormalHeight.
        /// </summary>
        public RenderedStaticImage(string strText, StringFormat sf, Font fnt, Color color, Image img)
            : base(strText, sf, false, color)
        {
            textFont = fnt;
            iconImage = img;
            if (img != null)
            {
                CalcHeight();
            }
        }

        public override void Draw(Graphics g, Rectangle rcBounds, bool selected, bool formHasFocus)
        {
            RCBounds = rcBounds;

            Rectangle rcText = rcBounds;

            if (IconImage != null)
            {
                // Default placement for Near alignment, or when there is no format: at the left
                // edge plus one gap.
                int imgX = rcBounds.X + ImageBorder;
                int imgY = rcBounds.Y;

                // StringAlignment test
                if (FormatText != null)
                {
                    if (FormatText.Alignment != StringAlignment.Near)
                    {
                        // The text width is needed so that the icon and the text can be placed
                        // together as one block.
                        SizeF szFirstArea = g.MeasureString(StrText, TextFont);
                        switch (FormatText.Alignment)
                        {
                            case StringAlignment.Center:
                                // Centres the icon, gap and text within Width. For example, Width
                                // 200, icon 16, ImageBorder 2 and text 60 give 100 - 39 = 61.
                                imgX = (rcBounds.Width / 2) - (int)((IconImage.Width + ImageBorder + szFirstArea.Width) / 2);
                                break;
                            case StringAlignment.Far:
                                // Right-aligns the block: with the same numbers, 200 - 78 = 122.
                                // Both cases use Width alone, not rcBounds.X.
                                imgX = rcBounds.Width - (int)(szFirstArea.Width + ImageBorder + IconImage.Width);
                                break;
                        }
                        // A block wider than the area can push imgX left of the edge, so it is
                        // clamped back.
                        if (imgX < (rcBounds.X + ImageBorder))
                        {
                            // snap to front of rect
                            imgX = rcBounds.X + ImageBorder;
                        }
                    }
                }

                // A shorter icon is centred vertically; height 24 with a 16 px icon places it 4 px
                // down. A taller icon is drawn from the top.
                if (IconImage.Height < rcBounds.Height)
                {
                    imgY = rcBounds.Y + (rcBounds.Height - IconImage.Height) / 2;
                }
                g.DrawImage(IconImage, imgX, imgY);
                // Text starts after the icon and one gap; the rectangle keeps its full width.
                rcText.X = imgX + IconImage.Width + ImageBorder;
            }

            StringFormat sf;
            if (FormatText != null)
            {
                // Copied so that forcing Near/Center below leaves the shared FormatText untouched.
                // Horizontal alignment has already been applied through the icon position, and the
                // text is always centred vertically.
                sf = new StringFormat(FormatText);
            }
            else
            {
                sf = new StringFormat();
            }
            sf.Alignment = StringAlignment.Near;
            sf.LineAlignment = StringAlignment.Center;

            SolidBrush br = new SolidBrush(ColorText);
            g.DrawString(StrText, TextFont, br, rcText, sf);
            br.Dispose();
        }
    }
}
