/*
 * Draws a status bar made of a two-part vertical gradient, a border line along the top edge, and
 * the DisplayStatus text centred vertically with 5-pixel side margins. Setting DisplayStatus
 * triggers a repaint. GradientFill.Fill passes two corner vertices and one gradient rectangle to
 * GDIPlus.GradientFill through the device context of the Graphics.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using RalleNix.Miscellaneous;

namespace RalleNix.Controls
{
    class VideoStatusControl : UserControl
    {
        #region - -                  Constants

        static float normalSize = 8.0F;
        static Color clrBorder = Color.FromArgb(149, 147, 133);
        static Color clrMiddle = Color.FromArgb(255, 255, 255);
        static Color clrTop = Color.FromArgb(215, 212, 197);

        #endregion

        SolidBrush WhiteBrush = new SolidBrush(Color.White);
        SolidBrush BlackBrush = new SolidBrush(Color.Black);
        Font FontNormal = new System.Drawing.Font("Arial", normalSize, FontStyle.Regular);

        /// <summary>
        /// Painting draws into memGraphics.g when CanDoubleBuffer is true and renders the result to
        /// the screen at the end.
        /// </summary>
        protected DBGraphics memGraphics = new DBGraphics();
        private Pen penBorder;

        private string _DisplayStatus = String.Empty;
        /// <summary>
        /// The setter invalidates the control so each new value is painted; the text is drawn
        /// exactly as given.
        /// </summary>
        public string DisplayStatus {
            get { return _DisplayStatus; }
            set { _DisplayStatus = value; this.Invalidate(); }
        }

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public VideoStatusControl()
        {
            InitializeComponent();
            penBorder = new Pen(clrBorder);
        }

        #region - -                  Overrides

        /// <summary>
        /// Left empty because OnPaint covers the whole client area, starting with a white fill.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e) { }

        protected override void OnResize(EventArgs e) 
        { 
            base.OnResize (e);
            
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            memGraphics.CreateDoubleBuffer(e.Graphics, this.ClientRectangle.Width, this.ClientRectangle.Height);

            Graphics g = e.Graphics;
            if (memGraphics.CanDoubleBuffer()) g = memGraphics.g;

            Rectangle rcTop = this.ClientRectangle;
            // Splits the area into two halves with integer division. A height of 21 gives a top
            // half covering rows 0 to 9 and a bottom half covering rows 10 to 19, so row 20 keeps
            // only the white fill.
            rcTop.Height = rcTop.Height / 2;
            Rectangle rcBottom = rcTop;
            rcBottom.Y = this.ClientRectangle.Height / 2;

            g.FillRectangle(WhiteBrush, this.ClientRectangle);
            // The top half runs from clrTop to clrMiddle and the bottom half back from clrMiddle
            // to clrTop, so the two meet at clrMiddle in the centre.
            GradientFill.Fill(g, rcTop, clrTop, clrMiddle, GradientFill.FillDirection.TopToBottom);
            GradientFill.Fill(g, rcBottom, clrMiddle, clrTop, GradientFill.FillDirection.TopToBottom);
            g.DrawLine(penBorder, 0, 0, ClientRectangle.Right, 0);

            // Display the status
            Rectangle rcDisplay = this.ClientRectangle;
            // With 5-pixel side margins and LineAlignment Center, the text is centred vertically
            // across the full height.
            rcDisplay.Inflate(-5, 0);
            StringFormat SF = new StringFormat();
            SF.LineAlignment = StringAlignment.Center;
            g.DrawString(DisplayStatus, FontNormal, BlackBrush, rcDisplay, SF);

            if (memGraphics.CanDoubleBuffer()) memGraphics.Render(e.Graphics);
        }

        #endregion

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
        #endregion
    }

    class GradientFill
    {
        public enum FillDirection : int
        {
            LeftToRight = 0,
            TopToBottom = 1
        }

        /// <summary>
        /// Vertex 0 is the top-left corner with startColor and vertex 1 is the bottom-right corner
        /// with endColor; GRADIENT_RECT(0, 1) refers to those two vertices. The enum value is
        /// passed as the mode, 0 for LeftToRight and 1 for TopToBottom.
        /// </summary>
        public static bool Fill(Graphics gr, Rectangle rc, Color startColor, Color endColor, FillDirection fillDir)
        {
            RalleNix.Miscellaneous.GDIPlus.TRIVERTEX[] tva = new RalleNix.Miscellaneous.GDIPlus.TRIVERTEX[2];
            tva[0] = new RalleNix.Miscellaneous.GDIPlus.TRIVERTEX(rc.X, rc.Y, startColor);
            tva[1] = new RalleNix.Miscellaneous.GDIPlus.TRIVERTEX(rc.Right, rc.Bottom, endColor);

            RalleNix.Miscellaneous.GDIPlus.GRADIENT_RECT[] gra = new RalleNix.Miscellaneous.GDIPlus.GRADIENT_RECT[1];
            gra[0] = new RalleNix.Miscellaneous.GDIPlus.GRADIENT_RECT(0, 1);
              
            // The device context must be released before the Graphics is drawn on again, so
            // ReleaseHdc runs before the native result is returned.
            IntPtr hdc = gr.GetHdc();
            Boolean ret = RalleNix.Miscellaneous.GDIPlus.GradientFill(hdc, tva, (uint)tva.Length,
                                    gra, (uint)gra.Length, (uint)fillDir);
            gr.ReleaseHdc(hdc);

            return ret;
        } 
    }
}
