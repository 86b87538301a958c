using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;
using RalleNix.Miscellaneous;
using RalleNix.util.logging;

namespace RalleNix.Controls.DataEntry
{
    /// <summary>
    /// A custom control to display a scrollable, panned form. It can be used to display a
    /// list of "rendered fields" in rows on the screen. The actual fields displayed are
    /// dependent upon the subclass.
    /// </summary>
    public partial class RenderedControl : UserControl, Interfaces.ISupportTabbing
    {
        /// <summary> Height to add to control </summary>
        public int AddToHeight = 0;
        /// <summary> Selected index of control. </summary>
        public int SelectedNdx = 0;
        /// <summary> Footer Text.</summary>
        public string StrFooter = string.Empty;
        /// <summary> Footer text color</summary>
        public Color FooterColor = Color.Red;
        /// <summary> Footer text font</summary>
        public Font FooterFont = Constants.FontBold;
        /// <summary> Footer text format</summary>
        public StringFormat FooterFormat = null;
        /// <summary> Boolean whether or not to show footer</summary>
        public bool ShowFooter = true;

        /// <summary> Boolean whether or not to show scrollbar</summary>
        public bool ShowScrollbars = true;

        /// <summary> Rendered items to render</summary>
        private List<RenderedFormItem> ArrItems = new List<RenderedFormItem>();
        /// <summary> Static Control instance</summary>
        protected static Control control = null;

        /// <summary> Boolean whether or not we are in edit mode</summary>
        protected bool EditMode=false;
        /// <summary> Boolean whether or not control has focus</summary>
        protected bool ControlHasFocus;
        /// <summary> Control Group</summary>
        protected RenderedBase ctrlGroup=null;
        /// <summary> Current control </summary>
        protected RenderedBase curControl=null;

        /// <summary>Current field control </summary>
        protected int FieldNdx = 0;

        protected DBGraphics memGraphics = new DBGraphics();

        /// <summary> Text typed before edit mode was entered</summary>
        protected string TypedBeforeEdit = string.Empty;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public RenderedControl()
        {
            InitializeComponent();

            hiddenPanel.Location = new System.Drawing.Point(0, 0);
            hiddenPanel.Size = new System.Drawing.Size(1, 1);
            this.AutoScroll = true;

            this.MouseDown += new MouseEventHandler(RenderedControl_MouseDown);
            this.MouseUp += new MouseEventHandler(RenderedControl_MouseUp);

        }
        /// <summary>Boolean determines if cache is enabled </summary>
        protected bool _CacheEnabled = true;
        /// <summary>Boolean determines if cache is enabled. 
        /// True means that we should attempt to save field values to the field cache. True by default.
        /// </summary>
        public bool CacheEnabled
        {
            get
            {
                return _CacheEnabled;
            }
            set
            {
                _CacheEnabled = value;
            }
        }
        /// <summary>
        /// Saves cache values -- this should be called before the application is terminated.
        /// </summary>
        public static void SaveCache()
        {
            ControlCache.SaveToCache();
        }
        /// <summary>
        /// Refreshes all values for this instance of the render control from cache
        /// </summary>
        public void RefreshAllFields()
        {
            if (CacheEnabled)
            {
                EndEditMode();
                ControlCache.Instance.RefreshControls(this.Name);
                this.Invalidate();
            }
        }
        /// <summary>
        /// Saves all control values for this render control instance to the cache
        /// </summary>
        public void SaveControlValues()
        {
            EndEditMode();
            if (!CacheEnabled)
                return;
            for (int i = 0; i < ArrItems.Count; i++)
            {
                RenderedFormItem rfi = ArrItems[i];
                if (rfi.Type == RenderedBase.RenderedType.typeField)
                {
                    RenderedField rf = rfi.Item as RenderedField;
                    if (rf != null && rf.CacheField)
                        ControlCache.Instance.UpdateControl(ref rf, this.Name);
                }
            }
        }
        /// <summary>
        /// Localizes control according to the installed language
        /// </summary>
        public void LocalizeControl()
        {
            for (int i = 0; i < ArrItems.Count; i++)
            {
                RenderedFormItem rfi = ArrItems[i];
                if (rfi.Type == RenderedBase.RenderedType.typeField)
                {
                    RenderedField rf = rfi.Item as RenderedField;
                    if (rf != null)
                        rf.LocalizeControl();
                }
            }
        }

        #region control overrides

        /// <summary>
        /// This method is called when this control is resized. This method
        /// asserts that if the item that has focus disappears when the form is resized
        /// the control scrolls so that the item with focus is visible.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            if (Visible)
            {
                //check that the control that has focus is visible
                //if it is not we must re-render the form so that the
                //control is visible
                EnsureSelectedItemVisible();
            }
        }
        /// <summary>
        /// This method is called when the mouse is pressed on this control
        /// </summary>
        protected void RenderedControl_MouseDown(object sender, MouseEventArgs e)
        {
            int ndx = -1;

            Point pt = new Point(e.X, e.Y);
            RenderedBase b = HitTest(pt, ref ndx);

            // If an item was clicked
            if (b != null)
            {
                // End edit mode
                EndEditMode();

                // Set the selected item's index to the new ctrl's index
                SelectedNdx = ndx;
                //
                // Edit for PocketPC form navigation. When we were originally clicked our FocusHandler was never invoked. This was true for the first RenderedControl.
                // When in this event, we need to invoke our own focus method.
                //
                if (curControl == null)
                {
                    if (CustomFormChangeFocus != null)
                        OnCustomFormChangeFocus(new CustomFormChangeFocusArgs(this));
                }

                // If the current control isn't null and it's not the control that's hit
                if (curControl != null && curControl != b)
                {
                    // Tell the control to lose focus
                    curControl.LoseFocus();

                    // Make the hit control the new control and have it set focus
                    curControl = b;
                    b.SetFocus();
                }

                // Invoke the hit test ctrl's MouseDown method
                b.OnMouseDown(sender, e);
            }
            // A nonclient area was clicked
            else
            {
                // If the supporting control is not null, delegate mouse handling to that control
                if (RenderedControl.control != null)
                {
                    Interfaces.ISupportControlEx supportCtrl = RenderedControl.control as Interfaces.ISupportControlEx;
                    if (supportCtrl != null)
                        supportCtrl.MouseDown_NC(sender, e);
                }

                // If the current control isn't null
                if (curControl != null)
                {
                    // Have the current control lose it's focus
                    curControl.LoseFocus();
                }
                OnCustomFormClickedNC();
            }

            EnsureSelectedItemVisible();
        }
        /// <summary>
        /// This method is called when the mouse is released from the control
        /// </summary>
        protected void RenderedControl_MouseUp(object sender, MouseEventArgs e)
        {
            int ndx = -1;

            Point pt = new Point(e.X, e.Y);
            RenderedBase b = HitTest(pt, ref ndx);

            if (b != null && curControl != null && b == curControl)
            {
                b.OnMouseUp(sender, e);
            }
        }

        #region OnPaint
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // do nothing
        }
        protected override void OnPaint(PaintEventArgs args)
        {
            try
            {
                memGraphics.CreateDoubleBuffer(args.Graphics, ClientRectangle.Width, ClientRectangle.Height);

                Graphics g = args.Graphics;
                if (memGraphics.CanDoubleBuffer())
                    g = memGraphics.g;

                g.FillRectangle(Constants.WhiteBrush, this.ClientRectangle);
                RenderItems(g, this.ClientRectangle);

                // if we have a control do not turn that into bitmap, draw the currently selected control over the bitmap.
                if (RenderedControl.control != null && RenderedControl.control.Parent == this)
                {
                    RenderedField field = GetSelectedItem() as RenderedField;
                    if (field != null)
                    {
                        Rectangle rc = field.GetValueRect();

                        Point pt = new Point(rc.X, rc.Y);
                        if (!control.Location.Equals(pt))
                        {
                            control.Location = pt;
                            control.Size = new Size(rc.Width, rc.Height);
                        }
                    }
                }

                if (memGraphics.CanDoubleBuffer())
                    memGraphics.Render(args.Graphics);
            }
            catch (Exception ex)
            {
                Logger.global.severe(ex.Message);
            }
        }
        #endregion

        #endregion

        #region form item functions

        /// <summary>
        /// This method is called when a button is clicked
        /// </summary>
        /// <param name="button">Rendered button to click</param>
        public void ClickButton(RenderedButton button)
        {
            SetControlGroupState(button);

            Invalidate();

            // Send the event to the custom form
            OnCustomFormButtonClicked(new CustomFormEventArgs(button, null));
        }
        /// <summary>
        /// This method is called when a static is clicked (will send static Rendered control to CustomForm).
        /// Typical applications might be a static control that says "This is the home page, click number 1 to start!"
        /// </summary>
        /// <param name="label">Rendered static that was clicked</param>
        public void ClickLabel(RenderedStatic label)
        {
            // Send the event to the custom form
            OnCustomFormButtonClicked(new CustomFormEventArgs(label, null));
        }
        /// <summary>
        /// This method is called to begin a group box
        /// </summary>
        /// <param name="group">Rendered group box to begin</param>
        public void BeginGroup(RenderedGroupBox group)
        {
            RenderedFormItem fi = new RenderedFormItem(RenderedBase.RenderedType.typeGroup, group);
            ArrItems.Add(fi);
            group.Container = this;
            ctrlGroup = group;
        }
        /// <summary>
        /// This method is called to end a group box
        /// </summary>
        public void EndGroup()
        {
            AddHalfLine();
            ctrlGroup = null;
        }
        /// <summary>
        /// This method is called to remove all fields from this control
        /// </summary>
        public void RemoveAllFields()
        {
            ArrItems.Clear();
            FieldNdx = 0;
        }
        /// <summary>
        /// This method is called to add a field to this control
        /// </summary>
        /// <param name="field">Rendered Field to add to the control</param>
        public void AddField(RenderedField field)
        {
            field.Index = FieldNdx++;
            RenderedFormItem fi = new RenderedFormItem(RenderedBase.RenderedType.typeField, field);
            ArrItems.Add(fi);

            // If we are auto scrolling, recalculate height of form
            if (ShowScrollbars)
                hiddenPanel.Size = new Size(1, CalcFormHeight());

            // If a group is active, then set the field's group name
            if (ctrlGroup != null)
                field.GroupName = ctrlGroup.GroupName;

            // Now try to load the field value from the field cache
            if (this.CacheEnabled && field.CacheField && !field.ReadOnly)
                ControlCache.Instance.AddControl(ref field, Name);

            field.Container = this;
        }
        /// <summary>
        /// This method is called to add a button to this control
        /// </summary>
        /// <param name="button">Rendered button to add to the control</param>
        public void AddButton(RenderedButton button)
        {
            button.Index = FieldNdx++;
            RenderedFormItem fi = new RenderedFormItem(RenderedBase.RenderedType.typeButton, button);
            ArrItems.Add(fi);

            // If we are auto scrolling, recalculate height of form
            if (ShowScrollbars)
                hiddenPanel.Size = new Size(1, CalcFormHeight());

            // If a group is active, then set the button's group name
            if (ctrlGroup != null)
                button.GroupName = ctrlGroup.GroupName;

            button.Container = this;
        }
        /// <summary>
        /// This method is called to add a static field to this control
        /// </summary>
        /// <param name="field">Rendered field to add to control</param>
        public void AddStatic(RenderedStatic field)
        {
            RenderedFormItem fi = new RenderedFormItem(RenderedBase.RenderedType.typeStatic, field);
            ArrItems.Add(fi);

            // If we are auto scrolling, recalculate height of form
            if (ShowScrollbars)
                hiddenPanel.Size = new Size(1, CalcFormHeight());

            // If a group is active, then set the field's group name
            if (ctrlGroup != null)
                field.GroupName = ctrlGroup.GroupName;

            field.Container = this;
        }
        public void AddStaticCentered(string text)
        {
            AddStatic(text, false, false, true, Color.Black, 0);
        }
        public void AddStaticCentered(string text, bool bold)
        {
            AddStatic(text, bold, false, true, Color.Black, 0);
        }
        public void AddStaticCentered(string text, bool bold, bool italics)
        {
            AddStatic(text, bold, italics, true, Color.Black, 0);
        }
        public void AddStaticCentered(string text, bool bold, Color clr)
        {
            AddStatic(text, bold, false, true, clr, 0);
        }
        public void AddStatic(string text)
        {
            AddStatic(text, false, false, false, Color.Black, 0);
        }
        public void AddStatic(string text, bool bold)
        {
            AddStatic(text, bold, false, false, Color.Black, 0);
        }
        public void AddStatic(string text, bool bold, bool italics)
        {
            AddStatic(text, bold, italics, false, Color.Black, 0);
        }
        public void AddStatic(string text, bool bold, Color clr)
        {
            AddStatic(text, bold, false, false, clr, 0);
        }
        public void AddStatic(string text, bool bold, bool italics, bool centered, Color clr, int width)
        {
            if (width == 0)
            {
                if (this.Parent != null)
                    width = this.Parent.ClientRectangle.Width;
                if (this.AutoScroll)
                    width -= Constants.CXVSCROLL;
            }

            Font f = bold ? Constants.FontBold : Constants.FontNormal;
            Graphics g = this.CreateGraphics();
            List<string> arrStrings = Utility.SegmentStringAcrossLines(g, f, text, width);

            StringFormat szFormat = new StringFormat();
            if (centered)
                szFormat.Alignment = StringAlignment.Center;

            foreach (string str in arrStrings)
            {
                AddStatic(new RenderedStatic(str, szFormat, bold, italics, clr));
            }
            g.Dispose();
        }
        /// <summary>
        /// This method is called to add a link label to this control
        /// </summary>
        /// <param name="field">Rendered field to add to control</param>
        public void AddLinkLabel(RenderedLinkLabel field)
        {
            field.Index = FieldNdx++;
            RenderedFormItem fi = new RenderedFormItem(RenderedBase.RenderedType.typeLinkLabel, field);
            ArrItems.Add(fi);

            // If a group is active, then set the field's group name
            if (ctrlGroup != null)
                field.GroupName = ctrlGroup.GroupName;

            field.Container = this;
        }
        /// <summary>
        /// This method is called to add a separator to this control
        /// </summary>
        public void AddSeparator()
        {
            RenderedSeparator sep = new RenderedSeparator();
            RenderedFormItem fi = new RenderedFormItem(RenderedBase.RenderedType.typeSeparator, sep);
            ArrItems.Add(fi);

            if (ctrlGroup != null)
                sep.GroupName = ctrlGroup.GroupName;

            sep.Container = this;
        }
        /// <summary>
        /// This method is called to add a half blank line to this control
        /// </summary>
        public void AddHalfLine()
        {
            RenderedStatic field = new RenderedStatic(string.Empty, null, false, Color.Black);
            field.HalfLine = true;
            AddStatic(field);
        }
        public void AddBlankLine()
        {
            RenderedStatic field = new RenderedStatic(string.Empty, null, false, Color.Black);
            AddStatic(field);
        }

        #endregion

        #region form item helpers

        /// <summary>
        /// This method is called to calculate the start position of the fields in this control
        /// </summary>
        /// <param name="g">Graphics object used to measure string</param>
        /// <param name="indent">Indent spaces to add</param>
        protected void CalculateFieldStart(Graphics g, int indent)
        {
            int width = 0;

            // First determine the longest string length
            for (int i = 0; i < ArrItems.Count; i++)
            {
                RenderedFormItem fi = ArrItems[i];
                if (fi == null)
                    break;

                bool hasLabel = fi.Type == RenderedBase.RenderedType.typeField && fi.Item.Type != RenderedBase.FieldType.typeButton;
                // Make sure if we are handling groups that were in the right one
                if (ctrlGroup != null)
                {
                    if (!fi.Item.GroupName.Equals(ctrlGroup.GroupName))
                        hasLabel = false;
                }

                if (hasLabel)
                {
                    RenderedField field = (RenderedField)fi.Item;
                    SizeF szf = g.MeasureString(field.StrFieldLabel, Constants.FontBold);
                    if ((int)szf.Width > width)
                        width = (int)szf.Width;
                }
            }

            RenderedBase.FieldStart = width + indent + Configuration.ScaleX(2);
        }
        /// <summary>
        /// This method is called to recalculate the height of the form
        /// </summary>
        public int RecalcFormHeight()
        {
            hiddenPanel.Size = new Size(1, CalcFormHeight());
            return hiddenPanel.Size.Height;
        }
        /// <summary>
        /// This method is called to calculate the form height
        /// </summary>
        protected int CalcFormHeight()
        {
            int height = Configuration.ScaleY(2);
            int ndx = GetItemIndex(SelectedNdx);

            for (int i = 0; i < ArrItems.Count; i++)
            {
                RenderedFormItem fi = ArrItems[i];
                if (fi != null && !fi.Item.Hidden)
                {
                    height += fi.Item.Height + Configuration.ScaleY(2);
                }
            }
            return height + AddToHeight;
        }
        /// <summary>
        /// Calculates a group's height
        /// <param name="start">Index to start</param>
        /// <param name="grpName">Group name</param>
        /// </summary>
        protected int CalculateGroupHeight(int start, string grpName)
        {
            int height = 0;
            for (int i = start; i < ArrItems.Count; i++)
            {
                RenderedFormItem fi = ArrItems[i];
                if (fi == null)
                    break;

                if (!fi.Item.GroupName.Equals(grpName))
                    break;

                if (!fi.Item.Hidden)
                    height += fi.Item.Height;
            }
            return height;
        }
        /// <summary>
        /// This method is called to set a button's state.
        /// In particular, this method is called to update the state of radio buttons
        /// </summary>
        /// <param name="button">Button whose state we should determine</param>
        protected void SetControlGroupState(RenderedButton button)
        {
            RenderedRadioButton rButton = button as RenderedRadioButton;
            if (rButton == null)
                return;

            string grpName = button.GroupName;
            int ndx = button.Index;
            for (int i = 0; i < ArrItems.Count; i++)
            {
                RenderedFormItem fi = ArrItems[i];
                if (fi == null)
                    return;

                RenderedRadioButton tIFI = fi.Item as RenderedRadioButton;
                if (tIFI != null)
                {
                    if (tIFI.GroupName.Equals(grpName) && button.Type == tIFI.Type)
                    {
                        tIFI.SetChecked((tIFI.Index == ndx) ? true : false);
                    }
                }
            }
        }
        /// <summary>
        /// This method is called to layout the controls 
        /// </summary>
        protected void LayoutControls()
        {
            using (Control c = new Control())
            {
                Graphics g = c.CreateGraphics();
                RenderItems(g, ClientRectangle);
                g.Dispose();
            }
        }
        /// <summary>
        /// This method is called to render the items how they need to be displayed
        /// </summary>
        /// <param name="g">Graphics object to render the items</param>
        /// <param name="rcClient">Client area</param>
        protected void RenderItems(Graphics g, Rectangle rcClient)
        {
            Rectangle rcItem = rcClient;
            rcItem.Y = AutoScrollPosition.Y;

            // Calculate scroll area
            int height = CalcFormHeight();
            if (height < rcItem.Height)
                height = rcItem.Height;

            rcClient.Height = height;
            rcItem.X += Configuration.ScaleX(2);
            rcItem.Y += Configuration.ScaleY(2);
            rcItem.Width = rcClient.Width - rcItem.X;
            rcItem.Height -= Configuration.ScaleY(4);  

            CalculateFieldStart(g, rcItem.X);

            int ndx = GetItemIndex(SelectedNdx);
            Stack grpFields = new Stack();
            int pivot = rcItem.X;
            for (int i = 0; i < ArrItems.Count; i++)
            {
                RenderedFormItem fi = ArrItems[i];
                if (fi == null)
                    break;

                if (ctrlGroup != null)
                {
                    if (!fi.Item.GroupName.Equals(ctrlGroup.GroupName))
                    {
                        RenderedBase.FieldStart = (int)grpFields.Pop();
                        ctrlGroup = null;
                        rcItem.X -= pivot;
                        rcItem.Width += pivot * 2;
                        pivot -= Configuration.ScaleX(8);
                        CalculateFieldStart(g, pivot);
                    }
                }

                bool isSelected = false;
                if (!fi.Item.Hidden)
                {
                    if (i == ndx)
                        isSelected = true;

                    if (fi.Type == RenderedBase.RenderedType.typeGroup)
                        rcItem.Height = CalculateGroupHeight(i, fi.Item.GroupName);
                    else
                        rcItem.Height = fi.Item.Height;

                    fi.Draw(g, rcItem, isSelected, ControlHasFocus);

                    if (fi.Type == RenderedBase.RenderedType.typeGroup)
                    {
                        ctrlGroup = (RenderedBase)fi.Item;
                        grpFields.Push(RenderedBase.FieldStart);
                        pivot += Configuration.ScaleX(8);
                        CalculateFieldStart(g, pivot);
                        rcItem.X += pivot;
                        rcItem.Width -= pivot * 2;
                    }
                }

                bool bMoveDown = true;
                if (fi.Type == RenderedBase.RenderedType.typeStatic)
                {
                    RenderedStatic rs = (RenderedStatic)fi.Item;
                    if (rs.HalfLine)
                    {
                        rcItem.Y += (rcItem.Height / 2) + 1;
                        bMoveDown = false;
                    }
                }
                else if (fi.Type == RenderedBase.RenderedType.typeGroup)
                {
                    rcItem.Y += fi.Item.Height + Configuration.ScaleY(2);
                    bMoveDown = false;
                }

                if (bMoveDown && !fi.Item.Hidden)
                {
                    rcItem.Y = rcItem.Bottom + Configuration.ScaleY(2);
                }
            }

            ctrlGroup = null;

            // See if we need to display a footer
            if (StrFooter.Length > 0 && ShowFooter)
            {
                StringFormat strFormat = null;
                if (FooterFormat != null)
                {
                    strFormat = FooterFormat;
                }
                else
                {
                    strFormat = new StringFormat();
                    strFormat.Alignment = StringAlignment.Far;
                    strFormat.LineAlignment = StringAlignment.Far;
                }

                Rectangle rcRight = rcClient;
                rcRight.Height -= Configuration.ScaleY(2);

                // Draw footer string
                SolidBrush brush = new SolidBrush(FooterColor);
                g.DrawString(StrFooter, FooterFont, brush, rcRight, strFormat);
                brush.Dispose();
            }
        }
        /// <summary>
        /// This method is called to get the number of fields that can receive focus
        /// </summary>
        protected int GetNumFields()
        {
            int numFields = 0;
            for (int i = 0; i < ArrItems.Count; i++)
            {
                RenderedFormItem fi = ArrItems[i];
                if (fi == null)
                    break;

                if (fi.CanReceiveFocus)
                    numFields++;
            }

            return numFields;
        }
        /// <summary>
        /// This method is called to get the index of an item
        /// </summary>
        /// <param name="selectedField">Field to get the index of</param>
        protected int GetItemIndex(int selectedField)
        {
            int ndx = -1;

            for (int i = 0; i < ArrItems.Count; i++)
            {
                RenderedFormItem fi = ArrItems[i];

                if (!fi.Item.Hidden && fi.CanReceiveFocus)
                {
                    ndx++;
                    if (ndx == selectedField)
                    {
                        return i;
                    }
                }
            }

            return -1;
        }
        /// <summary>
        /// This method is called to move down in the control
        /// </summary>
        /// <returns>true if we've moved down</returns>
        protected bool ControlMoveDown()
        {
            if (EditMode == true)
                EndEditMode();

            bool bRet = false;

            if (SelectedNdx < GetNumFields() - 1)
            {
                int start = GetItemIndex(SelectedNdx) + 1;
                for (; start < ArrItems.Count; start++)
                {
                    RenderedFormItem item = ArrItems[start];

                    if (item == null)
                        break;

                    if (!item.Item.Hidden && item.CanReceiveFocus)
                        break;
                }

                if (start < ArrItems.Count)
                {
                    if (curControl != null)
                        curControl.LoseFocus();

                    SelectedNdx++;

                    curControl = GetSelectedItem();
                    curControl.SetFocus();

                    Invalidate();
                    bRet = true;
                }
            }

            return bRet;
        }
        /// <summary>
        /// This method is called to move up in the control
        /// </summary>
        /// <returns>true if we've moved up</returns>
        protected bool ControlMoveUp()
        {
            if (EditMode == true)
                EndEditMode();

            bool bRet = false;

            if (SelectedNdx > 0)
            {
                int start = GetItemIndex(SelectedNdx) - 1;
                for (; start >= 0; start--)
                {
                    RenderedFormItem item = ArrItems[start];

                    if (item == null)
                        break;

                    if (!item.Item.Hidden && item.CanReceiveFocus)
                        break;
                }

                if (start >= 0)
                {
                    if (curControl != null)
                        curControl.LoseFocus();

                    SelectedNdx--;

                    curControl = GetSelectedItem();
                    curControl.SetFocus();

                    Invalidate();
                    bRet = true;
                }
            }

            return bRet;
        }
        /// <summary>
        /// This method is called to do a hit test on the positions of our controls when the mouse is moved/pressed
        /// </summary>
        /// <param name="pt">Point where control was pressed</param>
        /// <param name="ndx">Index of hit item</param>
        /// <returns>returns hit test item or null if it didn't hit anything</returns>
        protected RenderedBase HitTest(Point pt, ref int ndx)
        {
            int ndx2 = -1;
            ndx = ndx2;

            // Look for the hit test in the list of items
            for (int i = 0; i < ArrItems.Count; i++)
            {
                RenderedFormItem fi = ArrItems[i];
                if (fi == null)
                    break;

                if (!fi.Item.Hidden && fi.CanReceiveFocus)
                {
                    ndx2++;
                    if (fi.Item != null && fi.Item.HitTest(pt))
                    {
                        ndx = ndx2;
                        return fi.Item;
                    }
                }
            }

            return null;
        }
        /// <summary>
        /// This method is called to get the current item.
        /// If the ctrl is not found, a null value is returned
        /// </summary>
        protected RenderedBase GetSelectedItem()
        {
            int ndx = -1;
            for (int i = 0; i < ArrItems.Count; i++)
            {
                RenderedFormItem fi = ArrItems[i];
                if (fi == null)
                    break;

                if (!fi.Item.Hidden && fi.CanReceiveFocus)
                {
                    ndx++;
                    if (SelectedNdx == ndx)
                    {
                        return fi.Item;
                    }
                }
            }

            return null;
        }
        /// <summary>
        /// This method is called to begin edit mode in the control.
        /// A floating control is created based upon the type that allows
        /// the user to enter information.
        /// </summary>
        /// <param name="posVScroll">Vertical scroll position</param>
        public Control BeginEditMode(int posVScroll)
        {
            EndEditMode();

            RenderedField field = GetSelectedItem() as RenderedField;
            if (field != null && !field.ReadOnly)
            {
                Form f = GetParentForm();
                if (f != null && Configuration.IsPocketPC)
                {
                    // For some reason, the textboxes don't work with the
                    // keyboard if we have the keypreview set to True.  Some event is being
                    // cancelled because of it.  Toggle it to false
                    f.KeyPreview = false;
                }

                if (field.GetValueRect().IsEmpty)
                    LayoutControls();

                if (control != null && control.Parent != this)
                {
                    RenderedControl owner = control.Parent as RenderedControl;
                    if (owner != null)
                        owner.EndEditMode();
                }

                control = field.CreateControl(posVScroll, TypedBeforeEdit);
                if (control != null)
                {
                    Controls.Add(control);
                    control.Focus();

                    EditMode = true;
                }
                TypedBeforeEdit = string.Empty;

                CustomFormEventArgs args = new CustomFormEventArgs((RenderedField)field, control);
                OnCustomFormActivateItem(args);
            }

            return control;
        }
        /// <summary>
        /// This method is called to end edit mode in the control.
        /// A floating control is destroyed and we inform the field whether or not
        /// it needs to forget its values.
        /// </summary>
        public void EndEditMode()
        {
            Form f = GetParentForm();
            if (f != null && Configuration.IsPocketPC)
            {
                // toggle it back to true
                f.KeyPreview = true;
            }
            if (EditMode == true)
            {
                RenderedField item = GetSelectedItem() as RenderedField;
                if (item != null && item.ReleaseControl() && CustomFormDeactivateItem != null)
                    OnCustomFormDeactivateItem(new CustomFormEventArgs(item, control));

                if (control != null)
                {
                    Controls.Remove(control);
                    control = null;
                }

                EditMode = false;
                Invalidate();
                if (f != null)
                {
                    if (Configuration.IsSmartphone)
                    {
                        f.Activate();
                        Focus(); // Focus on control.
                    }
                    else
                        (f as Form).Focus();
                }
            }
        }
        /// <summary>
        /// This method is called to get the parent form for this control
        /// </summary>
        public Form GetParentForm()
        {
            try
            {
                Control ctrl = this.Parent;
                Form f = null;
                while (ctrl != null)
                {
                    f = ctrl as Form;
                    if (f != null) return f;

                    ctrl = ctrl.Parent;
                }
            }
            catch
            {
                Logger.global.warning("RenderedControl.GetParentForm exception");
            }

            return null;
        }
        /// <summary>
        /// This method is called to check whether or not the selected item is visible
        /// </summary>
        /// <returns>True if the item is visible</returns>
        protected bool SelectedItemVisible()
        {
            bool bRet = false;

            RenderedBase item = GetSelectedItem();
            if (item != null)
            {
                Rectangle rcItem = item.GetItemRect();
                int width = rcItem.Y + Math.Abs(AutoScrollPosition.Y);
                rcItem = new Rectangle(ClientRectangle.Left, width, ClientRectangle.Width, rcItem.Height);

                Rectangle rc = ClientRectangle;
                rc.Y = Math.Abs(AutoScrollPosition.Y);
                bRet = rc.Contains(rcItem);
            }

            return bRet;
        }
        /// <summary>
        /// This method is called to make sure that the current item
        /// is visible in the client area
        /// </summary>
        protected void EnsureSelectedItemVisible()
        {
            if (!SelectedItemVisible())
            {
                RenderedBase item = GetSelectedItem();
                if (item != null)
                {
                    if (item.GetItemRect().Y < Math.Abs(AutoScrollPosition.Y))
                        MoveUpEnsureSelectedItemVisible();
                    else
                        MoveDownEnsureSelectedItemVisible();
                }
            }
        }
        protected void MoveUpEnsureSelectedItemVisible()
        {
            if (!SelectedItemVisible())
            {
                RenderedBase item = GetSelectedItem();
                if (item != null)
                {
                    Rectangle rcItem = item.GetItemRect();
                    int posy = rcItem.Y - AutoScrollPosition.Y;
                    int scrollPt = posy - ClientRectangle.Height + item.Height + Configuration.ScaleY(8);

                    AutoScrollPosition = new Point(AutoScrollPosition.X, scrollPt);
                }
            }
        }
        protected void MoveDownEnsureSelectedItemVisible()
        {
            if (!SelectedItemVisible())
            {
                RenderedBase item = GetSelectedItem();
                if (item != null)
                {
                    Rectangle rcItem = item.GetItemRect();
                    int posy = rcItem.Y - AutoScrollPosition.Y;
                    int scrollPt = posy - Configuration.ScaleY(8);

                    AutoScrollPosition = new Point(AutoScrollPosition.X, scrollPt);
                }
            }
        }
        /// <summary>
        /// This method is called when the key is moved down
        /// </summary>
        public bool MoveDown()
        {
            bool bRet = false;

            RenderedBase gsi = GetSelectedItem();
            if (gsi != null)
                bRet = gsi.MoveDown();

            if (!bRet)
            {
                bRet = ControlMoveDown();
                MoveDownEnsureSelectedItemVisible();
            }

            return bRet;
        }
        /// <summary>
        /// This method is called when the key is moved up
        /// </summary>
        public bool MoveUp()
        {
            bool bRet = false;

            RenderedBase gsi = GetSelectedItem();
            if (gsi != null)
                bRet = gsi.MoveUp();

            if (!bRet)
            {
                bRet = ControlMoveUp();
                if (!bRet)
                {
                    // Always scroll back to the top if there's nothing to navigate to above
                    Point pt = AutoScrollPosition;
                    if (pt.Y != 0)
                    {
                        AutoScrollPosition = new Point(AutoScrollPosition.X, 0);
                        Invalidate();
                    }
                }
                else
                {
                    MoveUpEnsureSelectedItemVisible();
                }
            }

            return bRet;
        }
        /// <summary>
        /// This method is called when the key is moved left
        /// Reference to bRocker is for if the user is scrolling by shifting, or if 
        /// key events are firing (IE, if the rocker button is held down the, events are firing)
        /// 
        /// </summary>
        public bool MoveLeft(bool bRocker)
        {
            bool bRet = false;

            RenderedBase gsi = GetSelectedItem();
            if (gsi != null)
                bRet = gsi.MoveLeft(bRocker);

            if (!bRet)
            {
                bRet = ControlMoveUp();
                if (!bRet)
                {
                    // Always scroll back to the top if there's nothing to navigate to above
                    Point pt = AutoScrollPosition;
                    if (pt.Y != 0)
                    {
                        AutoScrollPosition = new Point(AutoScrollPosition.X, 0);
                        Invalidate();
                    }
                }
                else
                {
                    MoveUpEnsureSelectedItemVisible();
                }
            }

            return bRet;
        }
        /// <summary>
        /// This method is called when the key is moved right
        /// Reference to bRocker is for if the user is scrolling by shifting, or if 
        /// key events are firing (IE, if the rocker button is held down the, events are firing)
        /// 
        /// </summary>
        public bool MoveRight(bool bRocker)
        {
            bool bRet = false;

            RenderedBase gsi = GetSelectedItem();
            if (gsi != null)
                bRet = gsi.MoveRight(bRocker);

            if (!bRet)
            {
                bRet = ControlMoveDown();
                if (bRet)
                    MoveDownEnsureSelectedItemVisible();
            }

            return bRet;
        }
        /// <summary>
        /// This method is called when the action button is pressed
        /// </summary>
        /// <returns>true if action performed</returns>
        public bool Action()
        {
            bool bRet = false;

            if (curControl != null)
                bRet = curControl.Action();

            return bRet;
        }
        /// <summary>
        /// This method is called to set focus of this control
        /// </summary>
        public bool SetFocus()
        {
            ControlHasFocus = true;

            bool bRet = false;
            RenderedBase gsi = GetSelectedItem();
            if (gsi != null)
            {
                curControl = gsi;
                bRet = gsi.SetFocus();
            }

            Invalidate();
            return bRet;
        }
        /// <summary>
        /// This method is called to make this form lose focus
        /// </summary>
        public bool LoseFocus()
        {
            if (EditMode == true)
                EndEditMode();

            ControlHasFocus = false;

            bool bRet = false;
            if (curControl != null)
            {
                bRet = curControl.LoseFocus();
                curControl = null;
            }
            Invalidate();

            return bRet;
        }
        /// <summary>
        /// This method is called before any keys are performed
        /// </summary>
        /// <param name="e">Key action</param>
        /// <returns>True if we've performed some action that requires subsequent processing (don't process rocker button)</returns>
        public bool HandleKey(KeyEventArgs e)
        {
            bool bRet = false;

            RenderedBase curItem = GetSelectedItem();
            if (curItem != null)
                bRet = curItem.HandleKey(e);

            if (!bRet)
            {
                char theKey = (char)e.KeyValue;
                string strText = theKey.ToString();
                if (e.KeyCode == Keys.ProcessKey || Utility.IsAlphaNumeric(strText))
                {
                    if (!EditMode)
                    {
                        if (e.KeyCode == Keys.ProcessKey)
                            strText = string.Empty;

                        TypedBeforeEdit = strText;
                        BeginEditMode(0);
                    }
                }
            }
            return bRet;
        }
        #endregion
    }
}
