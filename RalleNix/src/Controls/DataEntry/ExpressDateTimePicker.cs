/*
 * A date/time editor that splits a format string at separators into parts and lets the user change
 * one part at a time with the keyboard or mouse. Each part holds its own text, kind and on-screen
 * rectangle. Setting Format or CustomFormat assigns a CursorLocation kind to each part by
 * position. Setting Value then fills each part's text from the formatted date and lays out
 * rectangles from character widths that are measured once and shared by all pickers. KeyDown
 * changes only the active part's text, so Text and the Value getter rebuild the date by joining
 * part texts. The format must be set before Value, so that token i and the kind of part i line up.
 * Return hands control back to the owning RenderedControl through EndEditMode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

using RalleNix.Miscellaneous;

namespace RalleNix.Controls.DataEntry
{
    public class ExpressDateTimePicker : UserControl
    {
        /// <summary>
        /// Kinds a part can have. The single-digit and two-digit variants are handled alike
        /// everywhere except in PartFormat, which pads the two-digit ones with a leading zero.
        /// </summary>
        public enum CursorLocation
        {
            ///<summary>No cursor</summary>
            NONE,
            ///<summary>Month (single digit value)</summary>
            Month_m,
            ///<summary>Month (2 digit value)</summary>
            Month_mm,
            ///<summary>Day (single digit value)</summary>
            Day_d,
            ///<summary>Day (2 digit value)</summary>
            Day_dd,
            ///<summary>Year (2-digit value)</summary>
            Year2,
            ///<summary>Year (4-digit value</summary>
            Year4,
            ///<summary>Hour (12-hour clock, single digit value)</summary>
            Hour_12_h,
            ///<summary>Hour (12-hour clock, 2 digit value)</summary>
            Hour_12_hh,
            ///<summary>Hour (24-hour clock, single digit value)</summary>
            Hour_24_h,
            ///<summary>Hour (24-hour clock, 2 digit value)</summary>
            Hour_24_hh,
            ///<summary>Minute (2-digit value)</summary>
            Minute,
            ///<summary>Second (2-digit value)</summary>
            Second,
            ///<summary>AM/PM</summary>
            AMPM
        };

        /// <summary>
        /// One editable segment of the shown value. FirstEdit tells KeyDown whether the next typed
        /// digit starts a new value or is appended to the digit already typed.
        /// </summary>
        class DTPickerPart
        {
            public bool FirstEdit = true;
            public CursorLocation type;
            /// <summary>
            /// Set by the Value setter. MouseDown uses it for hit testing and OnPaint uses it as
            /// the drawing and shading box.
            /// </summary>
            public Rectangle rect = Rectangle.Empty;
            public string _text = string.Empty;
            public string text
            {
                get
                {
                    return _text;
                }
                set
                {
                    // While a two-digit entry is in progress (FirstEdit false), a new text that
                    // does not start with '0' ends the entry. Example: typing 1 into a Month_mm
                    // part gives "01", so FirstEdit stays false; typing 2 next gives "12", which
                    // starts with '1', so FirstEdit turns true and the next digit starts a fresh
                    // value. Year4 parts never reset here.
                    _text = value;
                    if (_text != string.Empty && !FirstEdit)
                    {
                        if (type == CursorLocation.Year4)
                            return;

                        if (_text[0] != '0')
                            FirstEdit = true;
                    }
                }
            }

            /// <summary>
            /// Checks only an upper bound for the part's kind, so 0 passes for day and month.
            /// Year2, AMPM and NONE accept any value. KeyDown uses the result to decide whether a
            /// typed digit is kept or appended.
            /// </summary>
            public bool Validate(int val)
            {
                switch (type)
                {
                    case CursorLocation.Day_d:
                    case CursorLocation.Day_dd:
                        if (val > 31) return false;
                        break;
                    case CursorLocation.Hour_12_h:
                    case CursorLocation.Hour_12_hh:
                        if (val > 12) return false;
                        break;
                    case CursorLocation.Hour_24_h:
                    case CursorLocation.Hour_24_hh:
                        if (val > 23) return false;
                        break;
                    case CursorLocation.Minute:
                        if (val > 59) return false;
                        break;
                    case CursorLocation.Month_m:
                    case CursorLocation.Month_mm:
                        if (val > 12) return false;
                        break;
                    case CursorLocation.Second:
                        if (val > 59) return false;
                        break;
                    case CursorLocation.Year4:
                        if (val > 4444) return false; ;
                        break;
                }
                return true;
            }
        }

        /// <summary>
        /// Owner that is told to end editing when Return is pressed. When it is null, Return has no
        /// effect.
        /// </summary>
        private RenderedControl RCParent;

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Part kinds are not set until Format or CustomFormat is assigned. Until then, parts is
        /// empty even though this default and InternalCustomFormat describe a time format.
        /// </summary>
        private DateTimePickerFormat _Format = DateTimePickerFormat.Time;
        
        private DateTime _Value = DateTime.Now;
        
        private string _CustomFormat = string.Empty;
        
        /// <summary>
        /// Format actually used by the Value setter. It is empty when CustomFormat met a token it
        /// does not recognise, and DateTime.ToString with an empty format falls back to the general
        /// date/time pattern.
        /// </summary>
        private string InternalCustomFormat = "hh:mm tt";
        
        private bool _ShowUpDown = false;

        /// <summary>
        /// Chooses how 12-hour parts wrap on Up and Down. When set, values cycle from 1 to 12; when
        /// clear, they run up to 23.
        /// </summary>
        private bool bUsesAMPM = false;

        /// <summary>
        /// Parts are matched to tokens by index and are only ever appended, never removed. A switch
        /// to a format with fewer tokens keeps the trailing parts from the earlier format.
        /// </summary>
        private List<DTPickerPart> parts = new List<DTPickerPart>();

        /// <summary>
        /// Index of the active part, which OnPaint shades and KeyDown edits. KeyDown indexes parts
        /// with it directly, so parts must hold at least one entry before a key arrives.
        /// </summary>
        private int partNdx = 0;

        /// <summary>
        /// Off-screen buffer for OnPaint. Dispose releases it and sets it to null.
        /// </summary>
        private DBGraphics memGraphics = new DBGraphics();

        /// <summary>
        /// Pixel widths measured with Constants.FontNormal and shared by every instance. w1Char is
        /// the gap left for a separator, w2Char is two characters plus 4 pixels, and w4Char fits a
        /// four-digit year. A zero w1Char means the widths have not been measured yet.
        /// </summary>
        static private int w1Char = 0;
        static private int w2Char = 0;
        static private int w4Char = 0;

        /// <summary>
        /// This constructor runs neither InitializeComponent nor the width measurement, so the key
        /// and mouse handlers are not attached.
        /// </summary>
        private ExpressDateTimePicker()
            : base()
        {
        }

        public bool ShowUpDown
        {
            get
            {
                return _ShowUpDown;
            }
            set
            {
                _ShowUpDown = value;
            }
        }

        /// <summary>
        /// Changing the format rebuilds the part kinds, but part texts and rectangles are only
        /// refreshed when Value is set again.
        /// </summary>
        public DateTimePickerFormat Format
        {
            get
            {
                return _Format;
            }
            set
            {
                _Format = value;

                // AM/PM is re-enabled only for Time or a custom format containing tt. Long keeps the
                // previous internal format.
                bUsesAMPM = false;

                switch (_Format)
                {
                    // Re-applies the stored custom format, if one exists, so the part kinds follow
                    // it. With none stored, InternalCustomFormat stays empty.
                    case DateTimePickerFormat.Custom:
                        InternalCustomFormat = string.Empty;
                        if (_CustomFormat != string.Empty)
                            CustomFormat = _CustomFormat;
                        break;
                    case DateTimePickerFormat.Short:
                        InternalCustomFormat = "MM/dd/yy";
                        // ApplyPartTypes sets the part kinds from the built-in pattern without
                        // overwriting the user's CustomFormat.
                        ApplyPartTypes(InternalCustomFormat);
                        break;
                    case DateTimePickerFormat.Time:
                        InternalCustomFormat = "hh:mm tt";
                        bUsesAMPM = true;
                        ApplyPartTypes(InternalCustomFormat);
                        break;
                    case DateTimePickerFormat.Long:
                        break;
                }
            }
        }

        public DateTime Value
        {
            get
            {
                // Read back from the parts, so edits made in the control are included.
                return Utility.ParseDateTime(Text);
            }
            set
            {
                _Value = value;

                // Splits on the same separator set that CustomFormat uses, so token i lands in
                // part i. Example: 2:05 PM with "hh:mm tt" under AM/PM designators gives "02",
                // "05" and "PM".
                string strTime = _Value.ToString(this.InternalCustomFormat);

                char[] separators = { ' ', ':', '.', '/', '-' };

                string[] tokens = strTime.Split(separators);

                for (int i = 0; i <= tokens.GetUpperBound(0); i++)
                {
                    DTPickerPart dtp = null;
                    // A part created for an extra token keeps kind NONE, which gives it
                    // two-character width and no separator.
                    if (i >= parts.Count)
                    {
                        dtp = new DTPickerPart();
                        parts.Add(dtp);
                    }
                    else
                    {
                        dtp = parts[i];
                    }

                    dtp.text = tokens[i];
                }

                // Rectangles run left to right, starting 2 pixels inside the client area. Every
                // part after the first is preceded by a w1Char gap, where OnPaint draws the
                // separator. Example with w1Char 7 and w2Char 18: three two-digit parts start at x
                // 2, 27 and 52.
                int x = this.ClientRectangle.X + 2;

                // set bounding rects (based on pre-computed widths from text fonts)
                for (int i = 0; i < parts.Count; i++)
                {
                    DTPickerPart dtp = parts[i];

                    if (i > 0)
                        x += w1Char;

                    // Only Year4 gets the four-character width; every other kind, AMPM included,
                    // gets the two-character width.
                    int w = dtp.type == CursorLocation.Year4 ? w4Char : w2Char;
                    Rectangle rc = new Rectangle(x, this.ClientRectangle.Y, w, this.ClientRectangle.Height);
                    dtp.rect = rc;
                    x += rc.Width;
                }
            }
        }

        /// <summary>
        /// Puts the culture's date or time separator before each part after the first, and a space
        /// before AMPM. Second and NONE parts get no separator. Example: parts "02", "05" and "PM"
        /// with ':' as the time separator give "02:05 PM".
        /// </summary>
        public override string Text
        {
            get
            {
                string result = string.Empty;

                for (int i = 0; i < parts.Count; i++)
                {
                    DTPickerPart part = parts[i];

                    string sep = string.Empty;

                    // string separator
                    if (i > 0)
                    {
                        switch (part.type)
                        {
                            case CursorLocation.AMPM:
                                sep = " ";
                                break;
                            case CursorLocation.Day_d:
                            case CursorLocation.Day_dd:
                            case CursorLocation.Month_m:
                            case CursorLocation.Month_mm:
                            case CursorLocation.Year2:
                            case CursorLocation.Year4:
                                sep = CultureInfo.CurrentCulture.DateTimeFormat.DateSeparator;
                                break;
                            case CursorLocation.Hour_12_h:
                            case CursorLocation.Hour_12_hh:
                            case CursorLocation.Hour_24_h:
                            case CursorLocation.Hour_24_hh:
                            case CursorLocation.Minute:
                                sep = CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator;
                                break;
                        }
                    }
                    if (sep != string.Empty)
                        result += sep;

                    result += part.text;
                }

                return result;
            }
        }

        /// <summary>
        /// Parses the format into part kinds by position. Only h, hh, H, HH, mm, tt, M, MM, d, dd,
        /// yy and yyyy are recognised. The first other token, such as "ss", stops parsing, leaves
        /// that part as NONE and keeps InternalCustomFormat empty. Parts parsed before that token
        /// keep their new kinds.
        /// </summary>
        public string CustomFormat
        {
            get
            {
                return _CustomFormat;
            }
            set
            {
                _CustomFormat = value;
                InternalCustomFormat = string.Empty;
                // Only a "tt" token sets the flag back to true. Because H and HH clear it, the
                // result depends on the last of those tokens, and "HH:mm tt" still ends with it
                // true.
                bUsesAMPM = false;

                char[] separators = { ' ', ':', '.', '/', '-' };
                string[] tokens = _CustomFormat.Split(separators);

                bool bNoFormat = false;

                for (int i = 0; i <= tokens.GetUpperBound(0); i++)
                {
                    string tok = tokens[i];

                    DTPickerPart dtp = null;
                    if (i >= this.parts.Count)
                    {
                        dtp = new DTPickerPart();
                        this.parts.Add(dtp);
                    }
                    else
                    {
                        dtp = this.parts[i];
                    }

                    // The kind is reset before matching so that an unmatched token can be detected
                    // below.
                    dtp.type = CursorLocation.NONE;

                    switch (tok)
                    {
                        case "h":
                            dtp.type = CursorLocation.Hour_12_h;
                            break;
                        case "hh":
                            dtp.type = CursorLocation.Hour_12_hh;
                            break;
                        case "H":
                            dtp.type = CursorLocation.Hour_24_h;
                            bUsesAMPM = false;
                            break;
                        case "HH":
                            dtp.type = CursorLocation.Hour_24_hh;
                            bUsesAMPM = false;
                            break;
                        case "mm":
                            dtp.type = CursorLocation.Minute;
                            break;
                        case "tt":
                            dtp.type = CursorLocation.AMPM;
                            bUsesAMPM = true;
                            break;
                        case "M":
                            dtp.type = CursorLocation.Month_m;
                            break;
                        case "MM":
                            dtp.type = CursorLocation.Month_mm;
                            break;
                        case "d":
                            dtp.type = CursorLocation.Day_d;
                            break;
                        case "dd":
                            dtp.type = CursorLocation.Day_dd;
                            break;
                        case "yy":
                            dtp.type = CursorLocation.Year2;
                            break;
                        case "yyyy":
                            dtp.type = CursorLocation.Year4;
                            break;
                    }

                    if (dtp.type == CursorLocation.NONE)
                    {
                        bNoFormat = true;
                        break;
                    }
                }

                if (!bNoFormat)
                    InternalCustomFormat = _CustomFormat;
            }
        }

        /// <summary>
        /// Widths are measured only while w1Char is still zero, that is, on the first construction.
        /// </summary>
        public ExpressDateTimePicker(RenderedControl parent)
        {
            InitializeComponent();

            // initialize part dimensions
            if (w1Char == 0)
                GetPartWidths();

            this.BorderStyle = BorderStyle.FixedSingle;
            this.RCParent = parent;
        }

        /// <summary>
        /// A throwaway Control exists only to obtain a Graphics for MeasureString. The measured
        /// widths are truncated to whole pixels.
        /// </summary>
        private void GetPartWidths()
        {
            using (Control control = new Control())
            {
                SizeF s;

                Graphics g = control.CreateGraphics();
                s = g.MeasureString("X", Constants.FontNormal);
                w1Char = (int)s.Width;
                s = g.MeasureString("XX", Constants.FontNormal);
                w2Char = (int)s.Width + 4;
                s = g.MeasureString("XXXX", Constants.FontNormal);
                w4Char = (int)s.Width;
                g.Dispose();
            }
        }

        /// <summary>
        /// OnPaint fills the whole client area itself, so the base background erase is not needed.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // ignore
        }

        /// <summary>
        /// Draws into the off-screen buffer when DBGraphics reports that it can; otherwise it draws
        /// straight onto the screen. The buffer is copied to the screen at the end.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            memGraphics.CreateDoubleBuffer(e.Graphics, this.ClientRectangle.Width, this.ClientRectangle.Height);

            Graphics graphics = e.Graphics;
            if (memGraphics.CanDoubleBuffer())
            {
                graphics = memGraphics.g;
            }

            graphics.FillRectangle(Constants.WhiteBrush, 0, 0, this.ClientRectangle.Width, this.ClientRectangle.Height);

            SizeF s = graphics.MeasureString(":",this.Font);
            SizeF s1 = graphics.MeasureString(" ", this.Font);

            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
            sf.LineAlignment = StringAlignment.Center;

            for (int i = 0; i < parts.Count; i++)
            {
                DTPickerPart dtp = parts[i];

                if (i > 0)
                {
                    // draw separators between parts
                    Rectangle r = new Rectangle(dtp.rect.X - (int)s.Width, this.ClientRectangle.Y, (int)s.Width, this.ClientRectangle.Height);

                    string sep = string.Empty;
                    // Unlike Text, AMPM and Second get no drawn character here; the layout gap
                    // stands in their place.
                    switch (dtp.type)
                    {
                        case CursorLocation.Day_d:
                        case CursorLocation.Day_dd:
                        case CursorLocation.Month_m:
                        case CursorLocation.Month_mm:
                        case CursorLocation.Year2:
                        case CursorLocation.Year4:
                            sep = CultureInfo.CurrentCulture.DateTimeFormat.DateSeparator;
                            break;
                        case CursorLocation.Hour_12_h:
                        case CursorLocation.Hour_12_hh:
                        case CursorLocation.Hour_24_h:
                        case CursorLocation.Hour_24_hh:
                        case CursorLocation.Minute:
                            sep = CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator;
                            break;
                    }

                    if (sep != string.Empty)
                        graphics.DrawString(sep, this.Font, Constants.BlackBrush, r, sf);
                }

                // shade active part
                if (partNdx == i)
                    graphics.FillRectangle(Constants.ShadingBrush, dtp.rect);

                // draw part
                graphics.DrawString(dtp.text, this.Font, Constants.BlackBrush, dtp.rect, sf);

            }

            if (memGraphics.CanDoubleBuffer())
            {
                memGraphics.Render(e.Graphics);
            }
        }

        /// <summary>
        /// Activates the first part whose rectangle contains the click, and leaves the active part
        /// unchanged when the click misses every part. Unlike Left and Right, it does not reset
        /// FirstEdit.
        /// </summary>
        private void ExpressDateTimePicker_MouseDown(object sender, MouseEventArgs e)
        {
            Point pt = new Point(e.X, e.Y);

            for (int i = 0; i < parts.Count; i++)
            {
                ExpressDateTimePicker.DTPickerPart dtp = parts[i];

                if (dtp.rect.Contains(pt))
                {
                    partNdx = i;
                    this.Invalidate();
                    break;
                }
            }
        }

        /// <summary>
        /// The arrow keys (Left, Up, Right, Down) are input keys, so they reach KeyDown rather than
        /// moving the focus.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            return (keyData >= Keys.Left && keyData <= Keys.Down) || base.IsInputKey(keyData);
        }

        /// <summary>
        /// Edits the active part. Up and Down step and wrap its value, Left and Right move between
        /// parts, Return ends editing through the owner, and digit keys type a value. On an AMPM
        /// part, any other key sets or toggles the designator.
        /// </summary>
        private void ExpressDateTimePicker_KeyDown(object sender, KeyEventArgs e)
        {
            DTPickerPart dtp = parts[partNdx];

            // The format pads two-digit kinds, so a rewritten value keeps its width; for example,
            // 5 becomes "05".
            string format = PartFormat(dtp.type);

            if (e.KeyCode == Keys.Down)
            {
                if (dtp.type != CursorLocation.AMPM)
                {
                    // decrement value
                    int nVal = Utility.ParseInteger(dtp.text);

                    switch (dtp.type)
                    {
                        case CursorLocation.Hour_12_h:
                        case CursorLocation.Hour_12_hh:
                            // Values of 1 or less wrap to 12 when AM/PM is used, otherwise to 23.
                            if (nVal > 1)
                                nVal--;
                            else if (bUsesAMPM)
                                nVal = 12;
                            else
                                nVal = 23;
                            break;
                        case CursorLocation.Hour_24_h:
                        case CursorLocation.Hour_24_hh:
                            if (nVal > 0)
                                nVal--;
                            else
                                nVal = 23;
                            break;
                        case CursorLocation.Second:
                        case CursorLocation.Minute:
                            if (nVal > 0)
                                nVal--;
                            else
                                nVal = 59;
                            break;
                        case CursorLocation.Month_m:
                        case CursorLocation.Month_mm:
                            if (nVal > 1)
                                nVal--;
                            else
                                nVal = 12;
                            break;
                        case CursorLocation.Day_d:
                        case CursorLocation.Day_dd:
                            // Wraps below 1 to MaxDayOfMonth, which reads the month and year
                            // parts. Example: in month 2 with a year part divisible by 4, Down
                            // from 1 gives 29.
                            if (nVal > 1)
                                nVal--;
                            else
                                nVal = MaxDayOfMonth;
                            break;
                        case CursorLocation.Year2:
                            if (nVal > 0)
                                nVal--;
                            else
                                nVal = 99;
                            break;
                        // A four-digit year stops at 0 instead of wrapping.
                        case CursorLocation.Year4:
                            if (nVal > 0)
                                nVal--;
                            break;
                    }
                    // Writing through the text setter may reset FirstEdit, so the next digit typed
                    // after an Up or Down starts a new value.
                    dtp.text = string.Format(format, nVal);
                }
                else
                {
                    // toggle AM and PM
                    if (dtp.text == "AM")
                        dtp.text = "PM";
                    else
                        dtp.text = "AM";
                }

                this.Invalidate();
            }
            else if (e.KeyCode == Keys.Up)
            {
                if (dtp.type != CursorLocation.AMPM)
                {
                    // increment value
                    int nVal = Utility.ParseInteger(dtp.text);

                    switch (dtp.type)
                    {
                        case CursorLocation.Hour_12_h:
                        case CursorLocation.Hour_12_hh:
                            // With AM/PM, 12 wraps to 1. Without it, the 12-hour part counts on
                            // through 13 to 23 and then returns to 1, which mirrors Down's wrap
                            // from 1 to 23.
                            if (nVal == 12)
                            {
                                if (bUsesAMPM)
                                    nVal = 1;
                                else
                                    nVal++;
                            }
                            else if (nVal < 23)
                                nVal++;
                            else
                                nVal = 1;
                            break;
                        case CursorLocation.Hour_24_h:
                        case CursorLocation.Hour_24_hh:
                            if (nVal < 23)
                                nVal++;
                            else
                                nVal = 0;
                            break;
                        case CursorLocation.Second:
                        case CursorLocation.Minute:
                            if (nVal < 59)
                                nVal++;
                            else
                                nVal = 0;
                            break;
                        case CursorLocation.Month_m:
                        case CursorLocation.Month_mm:
                            if (nVal < 12)
                                nVal++;
                            else
                                nVal = 1;
                            break;
                        case CursorLocation.Day_d:
                        case CursorLocation.Day_dd:
                            // Example: in month 4, MaxDayOfMonth is 30, so Up from 30 gives 1.
                            if (nVal < this.MaxDayOfMonth)
                                nVal++;
                            else
                                nVal = 1;
                            break;
                        case CursorLocation.Year2:
                            if (nVal < 99)
                                nVal++;
                            else
                                nVal = 0;
                            break;
                        case CursorLocation.Year4:
                            // A four-digit year stops at 4444, the same ceiling Validate uses,
                            // instead of wrapping.
                            if (nVal < 4444)
                                nVal++;
                            break;
                    }
                    dtp.text = string.Format(format, nVal);
                }
                else
                {
                    // toggle AM and PM
                    if (dtp.text == CultureInfo.CurrentCulture.DateTimeFormat.AMDesignator)
                        dtp.text = CultureInfo.CurrentCulture.DateTimeFormat.PMDesignator;
                    else
                        dtp.text = CultureInfo.CurrentCulture.DateTimeFormat.AMDesignator;
                }

                this.Invalidate();
            }
            else if (e.KeyCode == Keys.Left)
            {
                // FirstEdit is set on the newly active part, so the first digit typed replaces its
                // value rather than extending it.
                if (partNdx > 0)
                {
                    partNdx--;
                    parts[partNdx].FirstEdit = true;
                    this.Invalidate();
                }
            }
            else if (e.KeyCode == Keys.Right)
            {
                if (partNdx < parts.Count - 1)
                {
                    partNdx++;
                    parts[partNdx].FirstEdit = true;
                    this.Invalidate();
                }
            }
            else if (e.KeyCode == Keys.Return)
            {
                // end editing
                if (RCParent != null)
                    RCParent.EndEditMode();
            }
            else if (dtp.type != CursorLocation.AMPM)
            {
                // Four-digit years can only be changed with Up and Down; typed keys are ignored.
                if (dtp.type == CursorLocation.Year4)
                    return;

                // KeyValues 48 to 57 are the top-row digit keys '0' to '9', so subtracting 48
                // gives the digit. Numeric keypad codes fall outside this range.
                if (e.KeyValue >= 48 && e.KeyValue <= 57)
                {
                    int nVal = e.KeyValue - 48;

                    string str = string.Format(format, nVal);

                    // The first digit replaces the value only if Validate accepts it. Otherwise
                    // the key is dropped and FirstEdit stays true.
                    if (dtp.FirstEdit)
                    {
                        if (dtp.Validate(nVal))
                        {
                            dtp.FirstEdit = false;
                            dtp.text = str;
                        }
                    }
                    else
                    {
                        // On the second digit, the last digit already shown becomes the tens
                        // digit. Example: a Minute part showing "05" becomes "57" after typing 7.
                        // An Hour_24_hh part showing "05" would give 57, which fails Validate, so
                        // it shows "07" instead.
                        if (dtp.text.Length == 1)
                            nVal += Utility.ParseInteger(dtp.text) * 10;
                        else
                            nVal += Utility.ParseInteger(dtp.text[1].ToString()) * 10;

                        if (dtp.Validate(nVal))
                            dtp.text = string.Format(format, nVal);
                        else
                            dtp.text = str;
                    }

                    this.Invalidate();
                }
            }
            else
            {
                // AM and PM

                if (e.KeyCode == Keys.A)
                    dtp.text = "AM";
                else if (e.KeyCode == Keys.P)
                    dtp.text = "PM";
                else if (dtp.text == "AM")
                    dtp.text = "PM";
                else
                    dtp.text = "AM";

                this.Invalidate();
            }

            // When Configuration.IsSmartphone is set, the key is marked handled, which stops
            // further default processing of it.
            if (Configuration.IsSmartphone)
                e.Handled = true;
        }

        /// <summary>
        /// Sets the part types for a built-in format while keeping the stored CustomFormat.
        /// </summary>
        private void ApplyPartTypes(string format)
        {
            // Goes through the CustomFormat setter, which also sets InternalCustomFormat and
            // bUsesAMPM. Only the stored CustomFormat string is restored afterwards.
            string saved = _CustomFormat;
            CustomFormat = format;
            _CustomFormat = saved;
        }

        private string PartFormat(CursorLocation loc)
        {
            // "{0,2:00}" pads to two digits with a leading zero, so 7 becomes "07". The
            // single-digit kinds, Year4, AMPM and NONE use plain "{0}".
            string format = "{0}";
            switch (loc)
            {
                case CursorLocation.Month_mm:
                case CursorLocation.Day_dd:
                case CursorLocation.Year2:
                case CursorLocation.Hour_12_hh:
                case CursorLocation.Hour_24_hh:
                case CursorLocation.Minute:
                case CursorLocation.Second:
                    format = "{0,2:00}";
                    break;
            }

            return format;
        }

        /// <summary>
        /// Reads the first month part only. February asks IsLeapYear; any other month outside 4, 6,
        /// 9 and 11, or a format with no month part, gives 31.
        /// </summary>
        private int MaxDayOfMonth
        {
            get
            {
                int i = 0;
                for (i = 0; i < this.parts.Count; i++)
                {
                    DTPickerPart dtp = parts[i];
                    if (dtp.type == CursorLocation.Month_m || dtp.type == CursorLocation.Month_mm)
                    {
                        int monthVal = Utility.ParseInteger(dtp.text);
                        switch (monthVal)
                        {
                            case 4:
                            case 6:
                            case 9:
                            case 11:
                                return 30;
                            case 2:
                                // is this a leap year?
                                if (IsLeapYear())
                                    return 29;
                                else
                                    return 28;
                            default:
                                return 31;
                        }
                    }
                }

                return 31;
            }
        }

        /// <summary>
        /// Reads the first year part and counts any value divisible by 4, 0 included, as a leap
        /// year. With no year part it returns false, so February then has 28 days.
        /// </summary>
        private bool IsLeapYear()
        {
            int i = 0;
            for (i = 0; i < this.parts.Count; i++)
            {
                DTPickerPart dtp = parts[i];
                if (dtp.type == CursorLocation.Year2 || dtp.type == CursorLocation.Year4)
                {
                    int n = Utility.ParseInteger(dtp.text);
                    if (n == 0)
                        return true;
                    else if ((n % 4) == 0)
                        return true;
                    else
                        return false;
                }
            }

            return false;
        }

        /// <summary>
        /// The buffer is released whatever the value of disposing, and set to null so that a second
        /// call skips it.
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

        /// <summary>
        /// Wires the mouse and key handlers. Only the public constructor calls it.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();

            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Name = "ExpressDateTimePicker";

            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ExpressDateTimePicker_MouseDown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ExpressDateTimePicker_KeyDown);

            this.ResumeLayout(false);
        }

    }
}
