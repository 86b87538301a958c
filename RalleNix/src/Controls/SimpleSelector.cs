/*
 * Keeps a list of objects and two positions in it: Index, the item last pressed or committed, and
 * IndexSelected, the item highlighted by the arrow moves and confirmed by a click. Drawing and hit
 * testing go to an ISupportSimpleSelector handler, which is given this control through Initialize
 * when assigned and reads state back through IExposeSimpleSelector. A mouse press stores the hit
 * item in Index and asks the form for focus, and a release on the same item commits it to
 * IndexSelected and raises the selected event. Left and right moves change IndexSelected and raise
 * the changed event, wrapping when LoopItems is set, and Action copies IndexSelected into Index
 * and raises the selected event.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using System.Drawing;

using RalleNix.Interfaces;
using RalleNix.Miscellaneous;

namespace RalleNix.Controls
{
    #region Event Definitions
    public delegate void CustomFormChangeFocus(object sender, CustomFormChangeFocusArgs e);
    /// <summary>
    /// The selected callback receives Index, while the changed callback receives IndexSelected; see
    /// the raisers below.
    /// </summary>
    public delegate void SelectorItemSelected(object sender, int newIndex);
    public delegate void SelectorItemChanged(object sender, int newIndex);

    public class SimpleSelector : UserControl, RalleNix.Interfaces.ISupportTabbing, IExposeSimpleSelector
    {
        #region Member Variables
        // Required designer variable.
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Positions in this list are what Index and IndexSelected refer to; entries may be any
        /// object and are matched with Equals.
        /// </summary>
        protected System.Collections.Generic.List<Object> Items = new List<Object>();

        /// <summary>
        /// Set by SetFocus and cleared by LoseFocus; while false, a mouse press first asks the form
        /// to move focus here.
        /// </summary>
        protected bool ControlHasFocus = false;

        /// <summary>
        /// Neither index is range-checked when set through SelectIndex, so readers such as
        /// GetSelectedItem check bounds themselves.
        /// </summary>
        protected int Index = 0;
        protected int IndexSelected = 0;

        /// <summary>
        /// When true, left and right wrap around the ends instead of stopping, and rocker moves are
        /// refused.
        /// </summary>
        public bool LoopItems = false;

        #region Direct-X Members used to load the skin
        /// <summary>
        /// Off-screen buffer reused by every OnPaint and released in Dispose.
        /// </summary>
        protected DBGraphics memGraphics = new DBGraphics();
        #endregion // Direct-X Members used to load the skin
        #endregion
        /// <summary>
        /// The buffer is released on both the disposing and finalizer paths and nulled so a second
        /// call skips it; designer components only when disposing.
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

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // SimpleSelector
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Name = "SimpleSelector";
            this.ResumeLayout(false);
        }
        #endregion

        #region Events
        // this defines the function needed to be called
        public event SelectorItemSelected SelectorItemSelected;
        /// <summary>
        /// Passes Index to handlers; a handler exception is logged by its message and swallowed so
        /// input handling carries on.
        /// </summary>
        protected virtual void OnSelectorItemSelected()
        {
            try
            {
                if (SelectorItemSelected != null)
                {
                    SelectorItemSelected(this, Index);
                }
            }
            catch (Exception ex)
            {
                RalleNix.util.logging.Logger.global.severe(ex.Message);
            }
        }

        public event SelectorItemChanged SelectorItemChanged;
        /// <summary>
        /// Passes IndexSelected to handlers; handler exceptions are logged and swallowed.
        /// </summary>
        protected virtual void OnSelectorItemChanged()
        {
            try
            {
                if (SelectorItemChanged != null)
                {
                    SelectorItemChanged(this, IndexSelected);
                }
            }
            catch (Exception ex)
            {
                RalleNix.util.logging.Logger.global.severe(ex.Message);
            }
        }

        public event CustomFormChangeFocus CustomFormChangeFocus;
        /// <summary>
        /// Lets the owning form move focus to this control; handler exceptions are logged and
        /// swallowed.
        /// </summary>
        protected virtual void OnCustomFormChangeFocus(CustomFormChangeFocusArgs e)
        {
            try
            {
                if (CustomFormChangeFocus != null)
                {
                    CustomFormChangeFocus(this, e);
                }
            }
            catch (Exception ex)
            {
                RalleNix.util.logging.Logger.global.severe(ex.Message);
            }
        }
        #endregion // Events

        #region Member Variables
        protected RalleNix.Interfaces.ISupportSimpleSelector _Handler = null;
        /// <summary>
        /// Setting the handler calls Initialize on it with this control, so the value must be
        /// non-null.
        /// </summary>
        public RalleNix.Interfaces.ISupportSimpleSelector SupportSimpleSelector
        {
            get { return _Handler; }
            set { _Handler = value; _Handler.Initialize(this); }
        }
        #endregion

        #region Constructor
        public SimpleSelector()
        {
            // This call is required by the Windows.Forms Form Designer.
            InitializeComponent();
        }
        #endregion

        #region Member Methods
        /// <summary>
        /// Appends without checking for duplicates; the indexes, events and display are left
        /// unchanged.
        /// </summary>
        public void AddItem(Object item)
        {
            Items.Add(item);
        }

        /// <summary>
        /// Linear search with Equals: the first match sets both indexes, and no match leaves them
        /// as they were. Raises no event and does not repaint; a null entry in Items would throw on
        /// the Equals call.
        /// </summary>
        public void SelectItem(Object item)
        {
            // find the item in our Items
            for (int index = 0; index < Items.Count; index++)
            {
                Object obj = Items[index];
                if (obj.Equals(item))
                {
                    Index = index;
                    IndexSelected = index;
                    return;
                }
            }
        }

        /// <summary>
        /// Sets both indexes without range check, event or repaint; e.g. SelectIndex(5) with three
        /// items makes GetSelectedItem return null.
        /// </summary>
        public void SelectIndex(int ndx)
        {
            this.Index = ndx;
            this.IndexSelected = ndx;
        }

        public int GetSelectedIndex()
        {
            return this.IndexSelected;
        }

        public int GetNumItems()
        {
            return this.Items.Count;
        }

        /// <summary>
        /// Returns null when IndexSelected is out of range, such as on an empty list or after an
        /// out-of-range SelectIndex.
        /// </summary>
        public Object GetSelectedItem()
        {
            if (IndexSelected >= 0 && IndexSelected < Items.Count)
            {
                return this.Items[IndexSelected];
            }

            return null;
        }

        public Object GetItem(int ndx)
        {
            if (ndx >= 0 && ndx < Items.Count)
            {
                return this.Items[ndx];
            }
            return null;
        }

        /// <summary>
        /// Resets both indexes to 0 before emptying, so GetSelectedItem returns null until an item
        /// is added again.
        /// </summary>
        public void Clear()
        {
            this.SelectIndex(0);
            this.Items.Clear();
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Focus is requested before hit testing. The handler maps the point to an item and only
        /// Index is updated, leaving IndexSelected until the release; without a handler only the
        /// repaint happens.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            Point pt = new Point(e.X, e.Y);

            if (!ControlHasFocus)
            {
                CustomFormChangeFocusArgs args = new CustomFormChangeFocusArgs(this);
                OnCustomFormChangeFocus(args);
            }

            if (_Handler != null)
            {
                Index = _Handler.HitTest(pt);
                _Handler.OnMouseDn(e);
            }
            this.Invalidate();
        }

        /// <summary>
        /// A click commits only when the release hits the same item as the press: press and release
        /// on item 2 set IndexSelected to 2 and raise the selected event, while a release on item 3
        /// does nothing more. With no handler ndx stays -1, so nothing commits unless Index is -1.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            Point pt = new Point(e.X, e.Y);

            int ndx = -1;
            if (_Handler != null)
            {
                ndx = _Handler.HitTest(pt);
                _Handler.OnMouseUp(e);
            }

            if (ndx == Index)
            {
                IndexSelected = Index;
                OnSelectorItemSelected();
                this.Invalidate();
            }
        }

        /// <summary>
        /// Left empty so no background is painted separately; all drawing is left to OnPaint.
        /// </summary>
        protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs e)
        {
        }

        /// <summary>
        /// The buffer is sized to the client area on each paint. When it is available, drawing goes
        /// into it and is copied to the screen at the end, otherwise straight onto the screen
        /// graphics. Without a handler nothing is drawn and a warning is logged.
        /// </summary>
        protected override void OnPaint(PaintEventArgs pe)
        {
            memGraphics.CreateDoubleBuffer(pe.Graphics, this.ClientRectangle.Width, this.ClientRectangle.Height);

            System.Drawing.Graphics g = pe.Graphics;
            if (memGraphics.CanDoubleBuffer())
            {
                g = memGraphics.g;
            }

            if (_Handler != null)
            {
                _Handler.Render(g, this.ClientRectangle);
            }
            else
            {
                RalleNix.util.logging.Logger.global.warning("SimpleSelector.OnPaint no UI handler");
            }

            if (memGraphics.CanDoubleBuffer())
            {
                memGraphics.Render(pe.Graphics);
            }
        }
        #endregion

        #region ISupportTabbing Members

        /// <summary>
        /// Vertical moves are never consumed by the selector.
        /// </summary>
        public bool MoveDown()
        {
            return false;
        }

        public bool MoveUp()
        {
            return false;
        }

        /// <summary>
        /// Steps IndexSelected left, raising the changed event and repainting when it moves; Index
        /// is not changed. In loop mode the first item wraps to the last, e.g. with 4 items 0
        /// becomes 3, and with no items it becomes -1. Without looping it stops at 0 and returns
        /// false, and rocker input is refused whenever looping is on.
        /// </summary>
        public bool MoveLeft(bool bRocker)
        {
            // don't let the rocker do any toggling when we're looping
            if (bRocker && this.LoopItems)
            {
                return false;
            }

            if (this.LoopItems)
            {
                if (IndexSelected > 0)
                {
                    IndexSelected--;
                }
                else
                {
                    IndexSelected = Items.Count - 1;
                }
                OnSelectorItemChanged();
                this.Invalidate();
                return true;
            }
            else
            {
                if (IndexSelected > 0)
                {
                    IndexSelected--;
                    OnSelectorItemChanged();
                    this.Invalidate();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Mirror of MoveLeft: with 4 items, 3 wraps to 0 when looping, or returns false when not
        /// looping.
        /// </summary>
        public bool MoveRight(bool bRocker)
        {
            // don't let the rocker do any toggling when were looping
            if (bRocker && this.LoopItems)
            {
                return false;
            }

            if (this.LoopItems)
            {
                if (IndexSelected < Items.Count - 1)
                {
                    IndexSelected++;
                }
                else
                {
                    IndexSelected = 0;
                }
                OnSelectorItemChanged();
                this.Invalidate();
                return true;
            }
            else
            {
                if (IndexSelected < Items.Count - 1)
                {
                    IndexSelected++;
                    OnSelectorItemChanged();
                    this.Invalidate();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Copies IndexSelected into Index, repainting only when they differed, then always raises
        /// the selected event and reports the action as handled.
        /// </summary>
        public bool Action()
        {
            // move to the selected item?
            if (this.Index != this.IndexSelected)
            {
                this.Index = this.IndexSelected;
                this.Invalidate();
            }

            OnSelectorItemSelected();
            return true;
        }

        /// <summary>
        /// Only records focus and repaints; the handler can read it through HasFocus to draw the
        /// focused look.
        /// </summary>
        public bool SetFocus()
        {
            ControlHasFocus = true;
            this.Invalidate();
            return true;
        }

        public bool LoseFocus()
        {
            ControlHasFocus = false;
            this.Invalidate();
            return true;
        }

        /// <summary>
        /// Declines every key by returning false.
        /// </summary>
        public bool HandleKey(KeyEventArgs e)
        {
            return false;
        }
        #endregion



        #region IExposeSimpleSelector Members

        /// <summary>
        /// Read-only view of the selector state for the rendering handler.
        /// </summary>
        int RalleNix.Interfaces.IExposeSimpleSelector.Index
        {
            get { return this.Index; }
        }

        int RalleNix.Interfaces.IExposeSimpleSelector.SelectedIndex
        {
            get { return this.IndexSelected; }
        }

        /// <summary>
        /// Same bound check as GetItem: null for any index outside 0 to Count - 1.
        /// </summary>
        object RalleNix.Interfaces.IExposeSimpleSelector.GetItem(int ndx)
        {
            if (ndx >= 0 && ndx < Items.Count)
            {
                return this.Items[ndx];
            }
            return null;
        }

        int RalleNix.Interfaces.IExposeSimpleSelector.ItemCount
        {
            get { return this.Items.Count; }
        }

        bool RalleNix.Interfaces.IExposeSimpleSelector.HasFocus
        {
            get { return this.ControlHasFocus; }
        }

        Rectangle RalleNix.Interfaces.IExposeSimpleSelector.GetClientRect()
        {
            return this.ClientRectangle;
        }
        #endregion
    }
    #endregion
}
