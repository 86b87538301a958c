/*
 * Supplies two small data-entry building blocks: a separator row and a combo box whose keys drive
 * its parent control. RenderedSeparator draws a two-tone horizontal rule and refuses hit testing,
 * focus, movement and key handling by returning false from every such override. ExpressComboBox
 * reads and sets its drop-down state with Windows CE combo-box messages. Its key handler decides
 * per platform whether Up, Down and Return act on the list itself or go to the owning
 * RenderedControl through RCParent, for moving between fields or ending edit mode.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using RalleNix.Miscellaneous;
using System.Runtime.InteropServices;

namespace RalleNix.Controls.DataEntry
{
	#region class RenderedSeparator
	public class RenderedSeparator : RenderedBase
	{
		/// <summary>
		/// Shared by all separators and created by the first constructor that runs, so every
		/// instance draws with the same two pens.
		/// </summary>
		private static Pen topPen;
		private static Pen botPen;


		public RenderedSeparator()
		{
			if(topPen == null) {
				topPen = new Pen(Color.FromArgb(155, 155, 154));
			}
			if(botPen == null) {
				botPen = new Pen(Color.FromArgb(112, 112, 111));
			}

			// The row is a fixed 8 logical pixels tall, scaled for the screen; Draw centres the
			// rule within whatever bounds it is given.
			this.Height = Configuration.ScaleY(8);
		}

		public override bool HitTest(Point pt) { return false; }
			
		public override Rectangle GetItemRect() {
			return Rectangle.Empty;
		}

		/// <summary>
		/// Draws one line and a second line one pixel below it in the other pen, across the
		/// vertical middle of the bounds. The line starts 8 scaled pixels in from the left edge and
		/// ends at the bounds' width less 16 scaled pixels.
		/// </summary>
		public override void Draw(Graphics g, Rectangle rcBounds, bool selected, bool formHasFocus) {
			int x1 = rcBounds.X + Configuration.ScaleX(8);
			int x2 = rcBounds.Width - Configuration.ScaleX(16);
			int y = rcBounds.Y + (rcBounds.Height / 2);

			g.DrawLine(topPen, x1, y, x2, y);
			g.DrawLine(botPen, x1, y + 1, x2, y + 1);
		}
		public override void OnMouseDown(object sender, MouseEventArgs e) { }
		public override void OnMouseUp(object sender, MouseEventArgs e) { }
		public override bool MoveDown() { return false; }
		public override bool MoveUp() { return false; }
		public override bool MoveLeft(bool bRocker) { return false; }
		public override bool MoveRight(bool bRocker) { return false; }
		public override bool Action() { return false; }
		public override bool SetFocus() { return false; }
		public override bool LoseFocus() { return false; }

        public override bool HandleKey(KeyEventArgs e) { return false; }
    }
    #endregion

    #region class ExpressComboBox
    public class ExpressComboBox : ComboBox
    {
        private const int CB_SHOWDROPDOWN = 0x14F;
        private const int CB_GETDROPPEDSTATE = 0x157;
        private const int WM_LBUTTONDOWN = 0x0201;

        /// <summary>
        /// Owning rendered control that receives navigation and end-of-edit requests; when it is
        /// null, those keys do nothing beyond being marked handled.
        /// </summary>
        public RenderedControl RCParent = null;

        /// <summary>
        /// Reads the open state by sending CB_GETDROPPEDSTATE and treating any nonzero reply as
        /// open; setting sends CB_SHOWDROPDOWN with 1 to open or 0 to close. Both need the window
        /// handle to exist.
        /// </summary>
        protected bool DroppedDown
        {

            get
            {
                return (int)SendMessage(this.Handle, CB_GETDROPPEDSTATE, 0, 0) == 0 ? false : true;
            }

            set
            {
                SendMessage(this.Handle, CB_SHOWDROPDOWN, value ? 1 : 0, 0);
            }

        }

        [System.Runtime.InteropServices.DllImport("coredll.dll", SetLastError = true)]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);

        public ExpressComboBox()
            : base()
        {
        }

        /// <summary>
        /// On Pocket PC with the list open, Up and Down keep their default behaviour so the
        /// selection moves inside the list. In every other case they ask RCParent to move to the
        /// previous or next field. On Smartphone both keys are marked handled so the combo box does
        /// not also change its selection.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Down)
            {
                if (Configuration.IsPocketPC && this.DroppedDown)
                {
                    base.OnKeyDown(e);
                }
                else
                {
                    if (this.RCParent != null)
                    {
                        this.RCParent.MoveDown();
                    }
                }

                if (Configuration.IsSmartphone)
                {
                    e.Handled = true;
                }
            }
            else if (e.KeyCode == Keys.Up)
            {
                if (Configuration.IsPocketPC && this.DroppedDown)
                {
                    base.OnKeyDown(e);
                }
                else
                {
                    if (this.RCParent != null)
                    {
                        this.RCParent.MoveUp();
                    }
                }

                if (Configuration.IsSmartphone)
                {
                    e.Handled = true;
                }
            }
            else if (e.KeyCode == Keys.Return)
            {
                // Return toggles the drop-down on Pocket PC and ends edit mode through the parent
                // elsewhere; it is marked handled on every platform.
                if (Configuration.IsPocketPC)
                {
                    if (this.DroppedDown)
                        this.DroppedDown = false;
                    else
                        this.DroppedDown = true;
                }
                else
                {
                    if (this.RCParent != null)
                    {
                        this.RCParent.EndEditMode();
                    }
                }
                e.Handled = true;
            }
            else
            {
                base.OnKeyDown(e);
            }
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ExpressComboBox
            // 
            this.Size = new System.Drawing.Size(100, 22);
            this.ResumeLayout(false);
        }

        private void ExpressComboBox_GotFocus(object sender, EventArgs e)
        {
            this.Invalidate();
        }

        private void ExpressComboBox_LostFocus(object sender, EventArgs e)
        {
            this.Invalidate();
        }
        public virtual bool MoveDown() { return false; }
        public virtual bool MoveUp() { return false; }
        public virtual bool MoveLeft(bool bRocker) { return true; }
        public virtual bool MoveRight(bool bRocker) { return true; }

    }
    #endregion
}
