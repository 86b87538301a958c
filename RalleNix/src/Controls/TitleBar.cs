/*
 * Draws a one-line title strip: a white background, the title in a bold font with a blue brush,
 * and a one-pixel black line along the bottom edge. When the DBGraphics buffer reports it can
 * double buffer, all drawing goes to the off-screen buffer, which is then copied to the screen in
 * one step. Otherwise the drawing goes straight onto the paint Graphics. Setting Title invalidates
 * the control, so the new text appears on the next paint.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using RalleNix.Miscellaneous;

namespace RalleNix.Controls
{
    #region TitleBar UserControl

    public class TitleBar : UserControl
    {
        /// <summary>
        ///     Required designer variable.
        /// </summary>
        private IContainer components;

        protected string title = string.Empty;

        #region Fields

        /// <summary>
        /// Off-screen buffer owned by this control; Dispose releases it and sets it to null.
        /// </summary>
        protected DBGraphics memGraphics = new DBGraphics();

        #endregion

        #region Constructor and Destructor

        public TitleBar()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        /// <summary>
        ///     Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Released whatever the disposing flag is, and nulled so that a second Dispose call
            // skips it.
            if (memGraphics != null)
            {
                memGraphics.Dispose();
                memGraphics = null;
            }

            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        ///     Required method for Designer support - do not modify
        ///     the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            AutoScaleMode = AutoScaleMode.Inherit;
        }

        #endregion

        #region Public Members

        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                Invalidate();
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Background erasing is skipped because OnPaint fills the whole client rectangle itself.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The buffer is requested at the current client size on every paint, before it is
            // drawn into.
            memGraphics.CreateDoubleBuffer(e.Graphics, ClientRectangle.Width, ClientRectangle.Height);
            Graphics g = e.Graphics;
            if (memGraphics.CanDoubleBuffer())
            {
                g = memGraphics.g;
            }

            g.FillRectangle(Constants.WhiteBrush, ClientRectangle);

            Rectangle rcText = ClientRectangle;
            // A negative inflate shrinks both sides, so the text is inset on the left and the
            // right. For example, with a client 240 wide and ScaleX(2) returning 2, the text
            // rectangle gets X 2 and width 236.
            rcText.Inflate(-Configuration.ScaleX(2), 0);

            g.DrawString(title, Constants.FontTallBold, Constants.BlueBrush, rcText);

            // Draw the bottom line
            g.DrawLine(Constants.BlackPen, ClientRectangle.Left, ClientRectangle.Bottom - 1, ClientRectangle.Right,
                ClientRectangle.Bottom - 1);

            // Double Buffering
            if (memGraphics.CanDoubleBuffer())
            {
                // Copies the finished buffer to the screen. This happens only when the buffer was
                // the drawing target.
                memGraphics.Render(e.Graphics);
            }
        }

        #endregion
    }

    #endregion
}
