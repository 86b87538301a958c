/*
 * A row of seven day cells that the user turns on or off, one cell per day from Sunday to
 * Saturday, kept in the seven public bool fields. OnPaint rebuilds the RectDays cell rectangles on
 * every paint. The mouse handler tests clicks against those rectangles, so clicks only register
 * after the control has been painted once. Index is the cell with the keyboard cursor and is
 * shared by the mouse handler, the key handler and ToggleSelectedDay. Up and Down are passed to
 * RCParent when it is set.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using RalleNix.Miscellaneous;
using RalleNix.Data;

namespace RalleNix.Controls.DataEntry
{
    public class DaySelectorControl : UserControl
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Static, so every instance shares these letters, and LocalizeControl changes them for all
        /// controls at once. The index order matches IsDaySelected: 0 is Sunday and 6 is Saturday.
        /// </summary>
        public static string[] Days = { "S", "M", "T", "W", "T", "F", "S" };
        /// <summary>
        /// While this is null, the Up and Down keys do nothing.
        /// </summary>
        public RenderedControl RCParent = null;

        // trailers day filters: 
        public bool Sunday = false;
        public bool Monday = false;
        public bool Tuesday = false;
        public bool Wednesday = false;
        public bool Thursday = false;
        public bool Friday = false;
        public bool Saturday = false;
        
        /// <summary>
        /// Cell rectangles for the days, filled in by OnPaint. Before the first paint they are all
        /// empty, so MouseDown matches no cell.
        /// </summary>
        protected Rectangle[] RectDays = new Rectangle[7];
        /// <summary>
        /// The cell with the keyboard cursor, kept in the range 0..6 by the key handler and by
        /// MouseDown.
        /// </summary>
        protected int Index = 0;
        protected DBGraphics memGraphics = new DBGraphics();

        public DaySelectorControl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        public static void LocalizeControl()
        {
            // Keeps only the first character of each abbreviation. An empty abbreviation would
            // throw IndexOutOfRangeException here.
            Days[0] = SharedStrings.SundayAbbr[0].ToString();
            Days[1] = SharedStrings.MondayAbbr[0].ToString();
            Days[2] = SharedStrings.TuesdayAbbr[0].ToString();
            Days[3] = SharedStrings.WednesdayAbbr[0].ToString();
            Days[4] = SharedStrings.ThursdayAbbr[0].ToString();
            Days[5] = SharedStrings.FridayAbbr[0].ToString();
            Days[6] = SharedStrings.SaturdayAbbr[0].ToString();
        }

        /// <summary>
        /// Left empty because OnPaint fills the whole client area white itself, so the background
        /// is not painted twice.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Drawing goes to the off-screen buffer when one is available, otherwise straight onto
            // the screen Graphics.
            memGraphics.CreateDoubleBuffer(e.Graphics, this.ClientRectangle.Width, this.ClientRectangle.Height);
            Graphics g = e.Graphics;
            if (memGraphics.CanDoubleBuffer())
            {
                g = memGraphics.g;
            }

            // Make sure entire control is white
            g.FillRectangle(Constants.WhiteBrush, 0, 0, this.ClientRectangle.Width, this.ClientRectangle.Height);

            // See how wide an "S" is in spite of which font we're using
            Font fontToUse = Constants.FontNormal;
            Size szChar = g.MeasureString("S", fontToUse).ToSize();
            // Every cell has the width of "S" plus 10 pixels. For example, an "S" 8 pixels wide
            // gives cellWidth 18.
            int cellWidth = szChar.Width + 10;

            // Draw the big rectangle around all of the days
            int nHeight = this.ClientRectangle.Height - 1;
            int nNumDays = 7;
            // The width allows for seven cells plus one pixel for each of the eight borders: 7*18
            // + 8 = 134 when cellWidth is 18.
            g.DrawRectangle(Constants.BlackPen, new Rectangle(this.ClientRectangle.X, this.ClientRectangle.Y, (nNumDays * cellWidth) + (nNumDays + 1), nHeight));

            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
            sf.LineAlignment = StringAlignment.Center;

            for (int i = 0; i < nNumDays; i++)
            {
                // Make the rectangle for the day
                int x = (i * cellWidth) + (i + 1);
                // Cell i starts after i cells and i+1 border pixels. With cellWidth 18 the cells
                // start at x = 1, 20, 39 and so on, and each is 19 wide, so their Contains ranges
                // do not overlap.
                RectDays[i] = new Rectangle(x, this.ClientRectangle.Y + 1, cellWidth + 1, nHeight - 1);
                
                if (IsDaySelected(i))
                {
                    g.FillRectangle(Constants.BlueBrush,  RectDays[i]);
                    g.DrawString(Days[i], fontToUse, Constants.WhiteBrush, RectDays[i], sf);
                }
                else
                {
                    g.DrawString(Days[i], fontToUse, Constants.BlackBrush, RectDays[i], sf);
                }
            }

            // Draw the lines separating the days
            for (int i = 0; i < (nNumDays - 1); i++)
            {
                // Separator i sits at the left edge of cell i+1. With cellWidth 18 the first
                // separator is at x = 20.
                int x = ((i + 1) * cellWidth) + (i + 2);
                g.DrawLine(Constants.BlackPen, x, this.ClientRectangle.Top, x, nHeight);
            }

            // The focus box is drawn only while the control has focus. It is inset inside the
            // current cell and drawn white on a selected (blue) cell, black otherwise, so it stays
            // visible.
            if (this.Focused)
            {
                Rectangle rc = RectDays[Index];
                rc.Y += 1;
                rc.X += 2;
                rc.Width -= 4;
                rc.Height -= 3;

                if (IsDaySelected(Index))
                {
                    g.DrawRectangle(Constants.WhitePen, rc);
                }
                else
                {
                    g.DrawRectangle(Constants.BlackPen, rc);
                }
            }

            // Copies the buffered image to the screen. Without double buffering everything was
            // already drawn directly.
            if (memGraphics.CanDoubleBuffer())
            {
                memGraphics.Render(e.Graphics);
            }
        }

        /// <summary>
        /// Moves the cursor to the clicked cell and toggles that day. A click outside all cells
        /// leaves the selection unchanged.
        /// </summary>
        private void DaySelectorControl_MouseDown(object sender, MouseEventArgs e)
        {
            for (int i = 0; i < RectDays.Length; i++)
            {
                if (RectDays[i].Contains(e.X, e.Y))
                {
                    Index = i;
                    ToggleSelectedDay();
                    Invalidate();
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
            // Modifier bits push keyData above Keys.Down, so Shift+arrow and similar combinations
            // fall through to the base rule.
            return (keyData >= Keys.Left && keyData <= Keys.Down) || base.IsInputKey(keyData);
        }

        private void DaySelectorControl_KeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = false;
            switch (e.KeyCode)
            {
                case Keys.Space:
                case Keys.Return:
                    ToggleSelectedDay();
                    this.Invalidate();
                    e.Handled = true;
                    break;

                case Keys.Right:
                    Index++;
                    // Right wraps from Saturday back to Sunday.
                    if (Index > 6) Index = 0;
                    this.Invalidate();
                    e.Handled = true;
                    break;

                case Keys.Left:
                    Index--;
                    // Left stops at Sunday instead of wrapping.
                    if (Index < 0) Index = 0;
                    this.Invalidate();
                    e.Handled = true;
                    break;

                case Keys.Up:
                    // Up and Down leave e.Handled false and only ask the parent to move.
                    if (RCParent != null)
                        RCParent.MoveUp();
                    break;

                case Keys.Down:
                    if (RCParent != null)
                        RCParent.MoveDown();
                    break;
            }
        }

        /// <summary>
        /// Any value outside 0..6 counts as not selected.
        /// </summary>
        private bool IsDaySelected(int day)
        {
            switch (day)
            {
                case 0: return Sunday;
                case 1: return Monday;
                case 2: return Tuesday;
                case 3: return Wednesday;
                case 4: return Thursday;
                case 5: return Friday;
                case 6: return Saturday;
            }

            return false;
        }

        /// <summary>
        /// Flips the day under Index. An Index outside 0..6 changes nothing.
        /// </summary>
        private void ToggleSelectedDay()
        {
            switch (Index)
            {
                case 0: Sunday = !Sunday; break;
                case 1: Monday = !Monday; break;
                case 2: Tuesday = !Tuesday; break;
                case 3: Wednesday = !Wednesday; break;
                case 4: Thursday = !Thursday; break;
                case 5: Friday = !Friday; break;
                case 6: Saturday = !Saturday; break;
            }
        }
        
        #region Component Designer generated code


        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The buffer is released whatever the value of disposing, and the field is set to null
            // so a second Dispose call skips it.
            if (memGraphics != null)
            {
                memGraphics.Dispose();
                memGraphics = null;
            }
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // DaySelectorControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Name = "DaySelectorControl";
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DaySelectorControl_MouseDown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DaySelectorControl_KeyDown);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
