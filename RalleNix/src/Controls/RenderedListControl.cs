/*
 * Draws a list whose item count, heights, selection and drawing all come from an
 * ISupportRenderedList handler, and scrolls it vertically with AutoScroll over a hidden panel
 * whose height is the handler's total height. Each paint lays out the item rectangles from the
 * current scroll offset and hands them to the handler. It draws the items that show into a double
 * buffer and records the first and last visible indexes, which EnsureSelectedItemVisible reads
 * later. Presses and arrow moves change the handler's selection and raise ListItemChanged, and a
 * release on the selected item runs Action. When SupportTapNHold is set, a press held for 500 ms
 * raises ListItemTapNHold instead of selecting.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using RalleNix.Miscellaneous;
using RalleNix.Interfaces;
using RalleNix.util.logging;

namespace RalleNix.Controls
{
	/// <summary>
	/// Summary description for RenderedListControl.
	/// </summary>
	public class RenderedListControl : System.Windows.Forms.UserControl, ISupportTabbing, ISupportControlEx
	{
		#region variables
		/// <summary>
		/// Fills even-indexed rows behind the item drawing while AlternateLineColor is set.
		/// </summary>
		private SolidBrush AlternateColor = new SolidBrush(Color.FromArgb(232 , 235 , 255));
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// A 1-pixel-wide child that only gives AutoScroll a scroll range; RecalcPanelHeight sets
		/// its height to the handler's total height.
		/// </summary>
		private Panel hiddenPanel = new Panel();
		/// <summary>
		/// Both indexes are -1 from construction or Reset until the next OnPaint;
		/// EnsureSelectedItemVisible reads that pair as "no item has been laid out by a paint yet".
		/// </summary>
		private int FirstVisibleIndex = -1;
		private int LastVisibleIndex = -1;
		private DBGraphics memGraphics = new DBGraphics();
		private int XPageAdjust = 25;
		/// <summary>
		/// Set by SetFocus and LoseFocus and passed to every DrawItem call; a press while it is
		/// false first raises CustomFormChangeFocus.
		/// </summary>
		private bool ControlHasFocus;
		/// <summary>
		/// When true, losing focus or MouseDown_NC raises ListItemSelected with a null item and
		/// index -1.
		/// </summary>
		private bool _MenuControl;
        private Size thisSize = new Size(0, 0);
		/// <summary>
		/// Where the press that started the tap-and-hold timer landed; it is passed along in the
		/// tap-and-hold event.
		/// </summary>
		private Point ptTapNHold = Point.Empty;
		private Point origPoint = Point.Empty;
		private Point prevPoint = Point.Empty;
		/// <summary>
		/// Horizontal offset added to the X of every item rectangle; it is reset to 0 when the
		/// handler changes and on Reset.
		/// </summary>
		private int XScrollPos;
		private ISupportRenderedList supportRenderedListHandler;
		/// <summary>
		/// Created anew on each press when SupportTapNHold is set. At release, a timer that is
		/// still referenced but disabled means Tick has already fired.
		/// </summary>
		private System.Windows.Forms.Timer tapNHoldTimer;
		public bool SupportTapNHold;
		/// <summary>
		/// True from a press until its release or the tap-and-hold tick; while true, further
		/// presses are ignored, and a release only runs Action when it is set.
		/// </summary>
		private bool inMouseDown;
		#endregion variables
		
		#region events
		/// <summary>
		/// Every raiser in this region catches exceptions thrown by subscribers and logs only the
		/// message, so a failing subscriber does not break out of the mouse or key routine that
		/// raised it.
		/// </summary>
		public event ListItemSelected ListItemSelected;
		protected virtual void OnListItemSelected(RenderedListEventArgs e)
		{
            try
            {
			    if(ListItemSelected != null)
			    {
				    ListItemSelected(this, e);
			    }
            }
            catch (Exception ex)
            {
                Logger.global.severe(ex.Message);
            }
		}

		public event ListItemChanged ListItemChanged;
		protected virtual void OnListItemChanged(RenderedListEventArgs e)
		{
            try
            {
			    if(ListItemChanged != null)
			    {
				    ListItemChanged(this, e);
			    }
            }
            catch (Exception ex)
            {
                Logger.global.severe(ex.Message);
            }
		}

		public event ListItemTapNHold ListItemTapNHold;
		protected virtual void OnListItemTapNHold(RenderedListEventArgs e)
		{
            try
            {
			    if(ListItemTapNHold != null)
			    {
				    ListItemTapNHold(this, e);
			    }
            }
            catch (Exception ex)
            {
                Logger.global.severe(ex.Message);
            }
		}

		public event CustomFormChangeFocus CustomFormChangeFocus;
		protected virtual void OnCustomFormChangeFocus(CustomFormChangeFocusArgs e)
		{
            try
            {
			    if(CustomFormChangeFocus != null)
			    {
				    CustomFormChangeFocus(this, e);
			    }
            }
            catch (Exception ex)
            {
                Logger.global.severe(ex.Message);
            }
		}

		public event CustomFormClickedNC CustomFormClickedNC;
		protected virtual void OnCustomFormClickedNC()
		{
            try
            {
                if (CustomFormClickedNC != null)
                {
                    CustomFormClickedNC(this);
                }
            }
            catch (Exception e)
            {
                Logger.global.severe(e.Message);
            }
		}

		/// <summary>
		/// pageDir is 1 for the next page and 0 for the previous one, as sent by HandleKey.
		/// </summary>
		public event NextListPage NextListPage;

		protected virtual void OnNextListPage(int pageDir)
		{
            try
            {
			    if(NextListPage != null)
			    {
				    NextListPage(this, pageDir);
			    }
            }
            catch (Exception e)
            {
                Logger.global.severe(e.Message);
            }
		}
		#endregion events

		#region construction
		public RenderedListControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
            hiddenPanel.Location = new Point(0,0);
            hiddenPanel.Size = new Size(1,1);
            this.Controls.Add(hiddenPanel);
            // AutoScroll takes its range from the child controls, so the hidden panel's height
            // sets how far the list can scroll.
            this.AutoScroll = true;
        }

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The double buffer is released whatever the disposing flag is; setting it to null
			// makes a second Dispose skip it.
			if(memGraphics != null)
			{
				memGraphics.Dispose();
				memGraphics = null;
			}
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion construction

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// RenderedListControl
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.Name = "RenderedListControl";
			this.ResumeLayout(false);
		}
		#endregion Component Designer generated code

		#region properties
		/// <summary>
		/// Write-only. Turning it on also turns off row shading, and turning it off later does not
		/// turn the shading back on.
		/// </summary>
		public bool MenuControl
		{
			set
			{ 
				_MenuControl = value; 
				if(_MenuControl)
				{
					AlternateLineColor = false;
				}
			}
		}

		public ISupportRenderedList SupportRenderedListHandler
		{
			get { return supportRenderedListHandler; }
			// The setter returns the horizontal offset to 0. With scrolling, the panel is resized
			// now only when the control is visible; otherwise the next EnsureSelectedItemVisible
			// resizes it. Without scrolling, the panel shrinks and AutoScroll is switched off.
			set 
			{
                Logger.global.log(Level.FINER, "RenderedListControl.SupportRenderedListHandler.set({0})", value);
				supportRenderedListHandler = value;
				XScrollPos = 0;
				if(SupportScrolling)
				{
					if(this.Visible)
					{
						RecalcPanelHeight();
					}
				}
				else
				{
                    hiddenPanel.Size = new Size(1,1);
                    this.AutoScroll = false;
				}
			}
		}
		public bool SupportScrolling = true;
		public bool AlternateLineColor = true;
        public bool SupportPaging;
        public bool CanPageBack;
        public bool CanPageForward;
        #endregion properties

		#region methods
		/// <summary>
		/// Clears the handler's state and the visible range, so the next EnsureSelectedItemVisible
		/// takes its estimating branch, and scrolls back to the top.
		/// </summary>
		public void Reset()
		{
            Logger.global.log(Level.FINE, "RenderedListControl.Reset");
            if (SupportRenderedListHandler != null)
            {
                SupportRenderedListHandler.Reset();
            }
			FirstVisibleIndex = -1;
			LastVisibleIndex = -1;
			XScrollPos = 0;
			this.AutoScrollPosition = new Point(0, 0);
		}

		#region resize
        /// <summary>
        /// In menu mode, a focus loss is reported as a selection of nothing (null item, index -1).
        /// </summary>
        protected override void OnLostFocus(EventArgs e)
        {
            if (_MenuControl)
            {
                OnListItemSelected(new RenderedListEventArgs(null, -1));
            }
        }
		/// <summary>
		/// A resize only re-runs EnsureSelectedItemVisible, which resizes the panel, relays out the
		/// rectangles and scrolls or repaints.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
            Logger.global.log(Level.FINE, "RenderedListControl.OnResize({0})", supportRenderedListHandler);

			if(this.Visible)
			{
				EnsureSelectedItemVisible();
			}
		}
		#endregion resize
		
		#region mouse
		protected override void OnMouseDown(MouseEventArgs e)
		{
			if(SupportRenderedListHandler == null)
			{
				return;
			}
			// A second press before the release is ignored.
			if (inMouseDown)
			{
				return;
			}
			Point ptHit = new Point(e.X, e.Y);
			origPoint = ptHit;
			prevPoint = ptHit;

			if(!ControlHasFocus)
			{
				CustomFormChangeFocusArgs ev = new CustomFormChangeFocusArgs(this);
				OnCustomFormChangeFocus(ev);
			}

			// The selection is taken before the handler sees the press, so a change it makes can
			// be detected and reported.
			int iSelIndex = SupportRenderedListHandler.GetSelectedIndex();
			inMouseDown = true;
			// A hit of -1 means the press missed every item: CustomFormClickedNC is raised and
			// selection and the timer are skipped, though inMouseDown stays set.
			if(SupportRenderedListHandler.HitTarget(ptHit) == -1)
			{
				OnCustomFormClickedNC();
				return;
			}

			SupportRenderedListHandler.MouseDown(this, e);

			int iSelIndex2 = SupportRenderedListHandler.GetSelectedIndex();
			if(iSelIndex != iSelIndex2)
			{
				OnListItemChanged(new RenderedListEventArgs(SupportRenderedListHandler.GetSelectedItem(), iSelIndex2));
				this.Invalidate();
			}
			
			// Starts a 500 ms timer; if the finger is still down when it ticks, the press becomes
			// a tap-and-hold.
			if(SupportTapNHold)
			{
				tapNHoldTimer = new System.Windows.Forms.Timer();
				tapNHoldTimer.Tick += new EventHandler(tapNHoldTimer_Tick);
				tapNHoldTimer.Interval = 500;
				tapNHoldTimer.Enabled = true;
				ptTapNHold = new Point(e.X, e.Y);
			}
		}

		/// <summary>
		/// A release whose tap-and-hold already fired does nothing else. Otherwise Action runs only
		/// if the release lands on the selected item. For example, pressing item 3 selects it, and
		/// releasing over item 4 gives HitTarget 4, which is not 3, so no Action.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			if(SupportRenderedListHandler == null)
			{
				return;
			}
			origPoint = Point.Empty;
			prevPoint = Point.Empty;
			if(tapNHoldTimer != null)
			{
				bool bTapNHold = !tapNHoldTimer.Enabled;
				tapNHoldTimer.Enabled = false;
				tapNHoldTimer = null;
				if(bTapNHold)
				{
					inMouseDown = false;
					return;
				}
			}

			if(inMouseDown)
			{
				int iSelIndex = SupportRenderedListHandler.GetSelectedIndex();

				inMouseDown = false;
				Point pt = new Point(e.X, e.Y);
				if(iSelIndex == SupportRenderedListHandler.HitTarget(pt))
				{
					Action();
				}
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if(prevPoint != Point.Empty)
			{
				Point ptHit = new Point(e.X, e.Y);
			}
		}
		#endregion mouse

		#region paint
		/// <summary>
		/// Left empty because OnPaint fills the whole client area itself.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

        /// <summary>
        /// Stacks every item's rectangle from the current scroll offset without drawing, so
        /// GetItemRect is current before a paint. Example: scroll Y of -40 and heights 20 and 30
        /// give tops of -40 and -20.
        /// </summary>
        private void RecalcItemRects()
        {
            Logger.global.finer("RenderedListControl.RecalcItemRects");
            // AutoScrollPosition.Y is zero or negative, so once scrolled, item 0 starts above the
            // visible top.
            Rectangle rcItem = new Rectangle(XScrollPos, this.AutoScrollPosition.Y, this.ClientRectangle.Width, 0);
            int nItems = SupportRenderedListHandler.GetNumItems();
            for (int i = 0; i < nItems; i++)
            {
                int iItemHeight = SupportRenderedListHandler.GetItemSize(i);
                rcItem.Height = iItemHeight;
                SupportRenderedListHandler.SetItemRect(i, rcItem);
                rcItem.Y += iItemHeight;
            }
        }

		protected override void OnPaint(PaintEventArgs e)
		{
            Logger.global.log(Level.FINE, "RenderedListControl.OnPaint({0}) AutoScrollPosition.Y={1}",
                SupportRenderedListHandler, this.AutoScrollPosition.Y);

            // Drawing goes to the off-screen buffer when one could be made, else straight to the
            // screen, and the buffer is copied out at the end.
            memGraphics.CreateDoubleBuffer(e.Graphics, 
                this.ClientRectangle.Width, this.ClientRectangle.Height);

            Graphics g = e.Graphics;
            if (memGraphics.CanDoubleBuffer())
            {
                g = memGraphics.g;
            }

            g.FillRectangle(Constants.WhiteBrush, 0, 0, this.ClientRectangle.Width, this.ClientRectangle.Height);
			
            if(SupportRenderedListHandler != null)
			{
                Rectangle rcItem = new Rectangle(XScrollPos, this.AutoScrollPosition.Y, this.ClientRectangle.Width, 0);

                int nItems = SupportRenderedListHandler.GetNumItems();
                bool bSeenFirst = false;
                FirstVisibleIndex = 0;
                LastVisibleIndex = 0;
                for (int i = 0; i < nItems; i++)
                {
                    int iItemHeight = SupportRenderedListHandler.GetItemSize(i);
                    rcItem.Height = iItemHeight;
                    SupportRenderedListHandler.SetItemRect(i, rcItem);
                    // Items wholly above the top (bottom at or above 0) still get a rectangle but
                    // are not drawn.
                    if (rcItem.Bottom > 0)
                    {
                        if (!bSeenFirst)
                        {
                            bSeenFirst = true;
                            FirstVisibleIndex = i;
                        }
                        // Rows 0, 2, 4 and so on get the shaded background.
                        if (AlternateLineColor && ((i % 2) == 0))
                        {
                            g.FillRectangle(AlternateColor, rcItem);
                        }

                        SupportRenderedListHandler.DrawItem(g, rcItem, i, ControlHasFocus);
                    }
                    rcItem.Y += iItemHeight;
                    // The loop stops at the first item that reaches past the bottom edge, and
                    // items after it keep their old rectangles. Example: client height 100 and
                    // rows of 30 from Y 0: after i = 3, Y is 120 > 100, so LastVisibleIndex = 3.
                    if (rcItem.Top > this.ClientRectangle.Bottom)
                    {
                        LastVisibleIndex = i;
                        break;
                    }
                }
                // A loop that never broke leaves 0 here, so the last item is taken; an empty list
                // gives -1.
                if (LastVisibleIndex == 0)
                {
                    LastVisibleIndex = nItems - 1;
                }
            }

            if (memGraphics.CanDoubleBuffer())
            {
                memGraphics.Render(e.Graphics);
            }
        }
		#endregion paint

		#region scroll
		/// <summary>
		/// Returns true when it decided a scroll was needed. It scrolls when the target differs
		/// from the current position and otherwise repaints.
		/// </summary>
		public bool EnsureSelectedItemVisible()
		{
            Logger.global.finer("RenderedListControl.EnsureSelectedItemVisible");
			if(SupportRenderedListHandler == null)
			{
				return false;
			}

			// Refreshes the panel height and the rectangles so GetItemRect below matches the
			// current scroll position.
			if(SupportScrolling && (SupportRenderedListHandler.GetNumItems() > 0))
			{
				RecalcPanelHeight();
                RecalcItemRects();
			}

            int nIndex;
            bool bEnsured;
            int nItemHeight;

            // Starts from the current scroll distance as a positive number.
            nIndex = Math.Abs(this.AutoScrollPosition.Y);
            bEnsured = false;

            int nSel = SupportRenderedListHandler.GetSelectedIndex();
            nItemHeight = SupportRenderedListHandler.GetItemSize(nSel);
            // The selected item is at least as tall as the view, so the target is its index times
            // its height, which treats every earlier row as that tall. Example: index 4, height
            // 200, client 150 gives 800.
            if (nItemHeight >= this.ClientRectangle.Height)
            {
                nIndex = (nSel * nItemHeight);
                bEnsured = true;
            }
            else if (FirstVisibleIndex == -1 && LastVisibleIndex == -1)
            {
                nIndex = nSel * nItemHeight;
                if (nIndex > this.ClientRectangle.Height)
                {
                    bEnsured = true;
                }
            }
            else
            {
                Rectangle rcSel = SupportRenderedListHandler.GetItemRect(nSel);
                // Selecting the first item while scrolled returns to the top.
                if (nSel == 0 && nIndex != 0)
                {
                    nIndex = 0;
                    bEnsured = true;
                }
                else if (rcSel.Top < this.ClientRectangle.Top)
                {
                    nIndex += rcSel.Top;
                    bEnsured = true;
                }
                else if (rcSel.Bottom > this.ClientRectangle.Bottom)
                {
                    nIndex += (rcSel.Bottom - this.ClientRectangle.Bottom);
                    bEnsured = true;
                }
            }

            if (bEnsured && nIndex != this.AutoScrollPosition.Y)
            {
                this.AutoScrollPosition = new Point(this.AutoScrollPosition.X, nIndex);
            }
            else
            {
                this.Invalidate();
            }

			return bEnsured;
		}
		#endregion scroll

		#region ISupportControlEx Members

		/// <summary>
		/// In menu mode it reports a selection of nothing; it returns true in every case.
		/// </summary>
		public bool MouseDown_NC(object sender, MouseEventArgs e)
		{
			if(_MenuControl)
			{
				OnListItemSelected(new RenderedListEventArgs(null, -1));
			}
			return true;
		}

        #endregion ISupportControlEx Members

        #endregion methods

        #region ISupportTabbing Members

        /// <summary>
        /// The handler moves the selection; on success the new item is scrolled into view before
        /// listeners hear of the change. With no handler it returns false.
        /// </summary>
        public bool MoveDown()
        {
            bool moved = false;
            if (SupportRenderedListHandler != null)
            {
                moved = SupportRenderedListHandler.MoveDown();
            }
            if (moved)
            {
                EnsureSelectedItemVisible();
                OnListItemChanged(new RenderedListEventArgs(
                    SupportRenderedListHandler.GetSelectedItem(),
                    SupportRenderedListHandler.GetSelectedIndex()));
            }
            return moved;
        }

        public bool MoveUp()
        {
            bool moved = false;
            if (SupportRenderedListHandler != null)
            {
                moved = SupportRenderedListHandler.MoveUp();
            }
            if (moved)
            {
                EnsureSelectedItemVisible();
                OnListItemChanged(new RenderedListEventArgs(
                    SupportRenderedListHandler.GetSelectedItem(),
                    SupportRenderedListHandler.GetSelectedIndex()));
            }
            return moved;
        }

        /// <summary>
        /// Left and right moves only repaint; they neither scroll nor raise events.
        /// </summary>
        public bool MoveLeft(bool bRocker)
        {
            bool moved = false;
            if (SupportRenderedListHandler != null)
            {
                moved = SupportRenderedListHandler.MoveLeft(bRocker);
                if (moved)
                {
                    this.Invalidate();
                }
            }

            return moved;
        }

        public bool MoveRight(bool bRocker)
        {
            bool moved = false;
            if (SupportRenderedListHandler != null)
            {
                moved = SupportRenderedListHandler.MoveRight(bRocker);
                if (moved)
                {
                    this.Invalidate();
                }
            }

            return moved;
        }
        /// <summary>
        /// If the handler's Action returns true it has handled the action and the list is only
        /// repainted; if it returns false, ListItemSelected reports the current item. It returns
        /// true whenever a handler is set.
        /// </summary>
        public bool Action()
        {
            if (SupportRenderedListHandler != null)
            {
                if (SupportRenderedListHandler.Action())
                {
                    this.Invalidate();
                }
                else
                {
                    OnListItemSelected(new RenderedListEventArgs(
                        SupportRenderedListHandler.GetSelectedItem(),
                        SupportRenderedListHandler.GetSelectedIndex()));
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Also brings the selection into view, which scrolls or repaints so the item is drawn with
        /// focus.
        /// </summary>
        public bool SetFocus()
        {
            Logger.global.log(Level.FINER, "RenderedListControl.SetFocus({0})", supportRenderedListHandler);
            ControlHasFocus = true;
            EnsureSelectedItemVisible();
            return true;
        }

        /// <summary>
        /// Repaints only when visible, so the item is drawn without focus.
        /// </summary>
        public bool LoseFocus()
        {
            Logger.global.log(Level.FINER, "RenderedListControl.LoseFocus({0})", supportRenderedListHandler);
            ControlHasFocus = false;
            if (this.Visible)
            {
                this.Invalidate();
            }
            return true;
        }

        /// <summary>
        /// P asks for the next page (1) and Q for the previous (0). Both keys count as handled even
        /// when paging that way is not allowed; other keys return false.
        /// </summary>
        public bool HandleKey(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.P)
            {
                if (CanPageForward)
                {
                    OnNextListPage(1);
                }
                return true;
            }
            if (e.KeyCode == Keys.Q)
            {
                if (CanPageBack)
                {
                    OnNextListPage(0);
                }
                return true;
            }
            return false;
        }

        #endregion

        #region private

        /// <summary>
        /// With an empty list, the panel keeps its previous height.
        /// </summary>
        private void RecalcPanelHeight()
        {
            Logger.global.finer("RenderedListControl.RecalcPanelHeight");
            if (SupportRenderedListHandler != null)
            {
                if (SupportRenderedListHandler.GetNumItems() > 0)
                {
                    hiddenPanel.Size = new Size(1, SupportRenderedListHandler.GetTotalHeight());
                }
            }
        }
        #endregion

        #region timer for tap n hold
		/// <summary>
		/// The timer is disabled but kept, which is how OnMouseUp tells that the hold fired.
		/// Clearing inMouseDown stops that release from running Action.
		/// </summary>
		private void tapNHoldTimer_Tick(object sender, EventArgs e)
		{
			tapNHoldTimer.Enabled = false;
			inMouseDown = false;
			if(supportRenderedListHandler != null)
			{
				OnListItemTapNHold(new RenderedListEventArgs(supportRenderedListHandler.GetSelectedItem(), 
														    supportRenderedListHandler.GetSelectedIndex(), ptTapNHold));
			}
		}
        #endregion timer for tap n hold
	}
}
