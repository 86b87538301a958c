/*
 * Draws a labelled text field and swaps in a real text box while it is being edited. Draw computes
 * the value area from the row bounds and the shared or overridden field start, stores it for hit
 * testing and editor placement, then paints label, value, selection shading and a dashed
 * underline. Action, usually reached by a mouse down followed by a mouse up, toggles edit mode
 * through the container RenderedControl; CreateControl builds the ExpressTextBox over the stored
 * value area and ReleaseControl reads its trimmed text back. Draw has to run before CreateControl,
 * because the value area is only set there.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using RalleNix.Miscellaneous;

namespace RalleNix.Controls.DataEntry
{
	/// <summary>
	/// RenderedField 
	/// </summary>
	public class RenderedField : RenderedBase
	{
		#region Inner Class/Enums []
		/// <summary>
		/// The enum values are cast to uint and passed as the lParam of the input mode message, so
		/// their declaration order fixes the values sent.
		/// </summary>
		enum InputMode
		{
			Spell,
			T9,
			Numbers,
			Text
		};
		#endregion
		#region Member Variables [public int LimitText, etc.]
		public string StrFieldValue = String.Empty;
		public string StrFieldLabel = String.Empty;
		public int LimitText = -1;
		public int IntFieldValue = 0;
		public bool Numeric = false;
		public bool WordCompleteEnabled = true;
		public bool CacheField = true;
		public bool Required = false;
		public bool ReadOnly = false;
		public bool EditMode = false;
		public StringAlignment AlignLabel;
		protected Control control = null;
		protected bool inMouseDown = false;
		protected Rectangle rcValue = Rectangle.Empty;
		#endregion Member Variables
		#region Constructors [protected RenderedField(), RenderedField(), RenderedField()]
		protected RenderedField()
		{
		}
		public RenderedField(string fieldName, string strFieldValue, int nFieldValue, string strFieldLabel)
		{
			Intitialize(FieldType.typeEdit, fieldName, 
				strFieldValue, nFieldValue, strFieldLabel, StringAlignment.Near);
		}
		public RenderedField(string fieldName, string strFieldValue, int nFieldValue, string strFieldLabel, StringAlignment alignLabel)
		{
			Intitialize(FieldType.typeEdit, fieldName, 
				strFieldValue, nFieldValue, strFieldLabel, alignLabel);
		}
		/// <summary>
		/// Resets the limits and flags as well as storing the values, so every constructor starts
		/// from the same state.
		/// </summary>
		protected void Intitialize(RenderedBase.FieldType type, string fieldName, string strFieldValue, int nFieldValue, string strFieldLabel, StringAlignment alignLabel)
		{
			Type = type;
			Name = fieldName;
			StrFieldValue = strFieldValue;
			StrFieldLabel = strFieldLabel;
			IntFieldValue = nFieldValue;
			AlignLabel = alignLabel;
			LimitText = -1;
			Numeric = false;
			Required = false;
			ReadOnly = false;
			EditMode = false;
			Height = Constants.FontNormalHeight;
		}
		#endregion Constructors [protected RenderedField(), RenderedField(), RenderedField()]
		/// <summary>
		/// Gets the control's native handle by briefly capturing the mouse and reading the capture
		/// window, then sends the mode message to that window's first child.
		/// </summary>
		private void SetInputMode(Control ctrl, InputMode mode)
		{ 
			const uint EM_SETINPUTMODE = 222; 
			const int GW_CHILD = 5; 

			ctrl.Capture = true; 
			IntPtr h1 = GetCapture(); 
			ctrl.Capture = false; 
			IntPtr h2 = GetWindow(h1, GW_CHILD); 
			SendMessage(h2, EM_SETINPUTMODE, 0, (uint)mode);
		}
		[DllImport("coredll.dll")] 
		private static extern int SendMessage(IntPtr hWnd, uint Message, uint wParam, uint lParam); 

		[DllImport("coredll.dll")]
		private static extern IntPtr GetCapture();

		[DllImport("coredll.dll")]
		static extern IntPtr GetWindow(IntPtr hWnd, int uCmd);
		#region Hook Functions []
		/// <summary>
		/// Only asks the container to end editing; the EditMode flag itself is cleared by
		/// ReleaseControl or LoseFocus.
		/// </summary>
		protected void EndEditMode()
		{
			RenderedControl rc = Container as RenderedControl;
			if (rc != null)
				rc.EndEditMode();
		}
		/// <summary>
		/// The flag is set and a repaint queued before the container begins editing, and nothing
		/// happens at all when the container is not a RenderedControl.
		/// </summary>
		protected void BeginEditMode()
		{
			RenderedControl rc = Container as RenderedControl;
			if (rc != null)
			{
				EditMode = true;
				InvalidateContainer();
				rc.BeginEditMode(0);
			}
		}
		protected void InvalidateContainer()
		{
			RenderedControl rc = Container as RenderedControl;
			if (rc != null)
				rc.Invalidate();
		}
		#endregion Hook Functions []

		#region Local Functions []
		/// <summary>
		/// An empty value shows the stored text fully selected; any other value replaces the text
		/// with the caret after its first character, so typing into the editor overwrites the old
		/// value.
		/// </summary>
		public virtual Control CreateControl(int posVScroll, string value)
		{
			Rectangle rcValue = GetValueRect();
			rcValue.Y -= posVScroll;

			ExpressTextBox control = new ExpressTextBox();
			control.RCParent = Container as RenderedControl;
			this.control = control;
			this.control.Location = new Point(rcValue.X, rcValue.Y);
			this.control.Size = new Size(rcValue.Width, rcValue.Height);
			this.control.Font = Constants.FontNormalEdit;
			this.control.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			control.BorderStyle = BorderStyle.None;
			control.WordCompleteEnabled = WordCompleteEnabled;
			// The -1 default leaves MaxLength at the text box's own default.
			if (LimitText != -1)
				control.MaxLength = LimitText;
			// Numeric fields switch the device input mode to numbers and turn off word completion,
			// overriding WordCompleteEnabled.
			if (Numeric)
			{
				SetInputMode(control, InputMode.Numbers);
				control.Numeric = Numeric;
				control.WordCompleteEnabled = false;
			}
			if (value.Equals(String.Empty))
			{
				control.Text = StrFieldValue;
				control.SelectionStart = 0;
				control.SelectionLength = control.Text.Length;
			}
			else
			{
				control.Text = value;
				control.SelectionStart = 1;
			}
			return this.control;
		}
		/// <summary>
		/// Returns false when no ExpressTextBox is held; otherwise the stored value becomes the
		/// text box text with outer white space trimmed.
		/// </summary>
		public virtual bool ReleaseControl()
		{
			ExpressTextBox et = control as ExpressTextBox;
			if (et != null)
			{
				EditMode = false;
				StrFieldValue = et.Text.Trim();
				control = null;
				return true;
			}
			return false;
		}
		/// <summary>
		/// Rectangle.Empty until the first Draw.
		/// </summary>
		public virtual Rectangle GetValueRect()
		{
			return rcValue;
		}
		#endregion Local Functions []
		#region Overrides [public override Rectangle GetItemRect(), HitTest(), LocalizeControl()]
		/// <summary>
		/// GetItemRect - returns the bounds rectangle of the control that was last
		/// rendered.
		/// </summary>
		/// <returns></returns>
		public override Rectangle GetItemRect()
		{
			// Draw stores the value area here, so the label column is not part of the item or hit
			// rectangle.
			return RCBounds;
		}
		/// <summary>
		/// HitTest - returns if the given point was hit inside this control
		/// </summary>
		/// <param name="pt">Point to test hit</param>
		/// <returns>True if hit, otherwise False.</returns>
		public override bool HitTest(Point pt)
		{
			return RCBounds.Contains(pt);
		}

		public virtual void LocalizeControl()
		{
		}
		/// <summary>
		/// Draw - renders this rendered control.
		/// </summary>
		/// <param name="g">Graphics object to draw on.</param>
		/// <param name="rcBounds">Rectangle of the allocated space where this control must draw.</param>
		/// <param name="selected">True if this control is the currently selected control.</param>
		public override void Draw(Graphics g, Rectangle rcBounds, bool selected, bool formHasFocus)
		{
			SolidBrush brush = Required == false ? Constants.BlackBrush : Constants.RedBrush;
			rcValue = rcBounds;
			if (OverrideFieldStart != -1)
				rcValue.X += OverrideFieldStart;
			else
				rcValue.X += RenderedBase.FieldStart;
			// Leaves a 5-pixel right margin; for example bounds from X 0 with width 240 and a
			// field start of 80 give a value area at X 80 that is 155 wide.
			rcValue.Width = rcBounds.Right - rcValue.X - 5;
			if (LimitText > 0)
			{
				SizeF szf = g.MeasureString("A", Constants.FontNormal);
				// The measured width of "A" is truncated before multiplying; a width of 8.6 and
				// LimitText 10 give 80, which replaces 155 because it is smaller.
				int width = (int)szf.Width * LimitText;
				if (width < rcValue.Width)
					rcValue.Width = width;
			}
			this.RCBounds = rcValue;

			if (this.StrFieldLabel.Length > 0)
			{
				Rectangle rcLabel = rcBounds;
				StringFormat sf = new StringFormat();
				sf.Alignment = AlignLabel;
				// The label gets the span from the row's left edge to the value area, 80 pixels in
				// the example above.
				rcLabel.Width = rcValue.Left - rcBounds.Left;
				g.DrawString(StrFieldLabel, Constants.FontBold, brush, rcLabel, sf);
			}

			// Draw shaded background if Selected
			if (selected == true && EditMode == false && ReadOnly == false)
			{
				SolidBrush shadow = formHasFocus == true ? Constants.ShadingBrush : Constants.InactiveShadingBrush;
				g.FillRectangle(shadow, rcValue);
			}

			if (this.StrFieldValue.Length > 0)
				g.DrawString(StrFieldValue, Constants.FontNormal, brush, rcValue);

			// Draw lower dashed line
			if (ReadOnly == false)
			{
				Pen pen = new Pen(Color.Black);
				pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
				g.DrawLine(pen, rcValue.X, rcValue.Bottom - 1, rcValue.Right - 1, rcValue.Bottom - 1);
				pen.Dispose();
			}
		}

		#endregion Overrides [public override Rectangle GetItemRect(), HitTest(), LocalizeControl()]
		#region Mouse Handling Routines []
		/// <summary>
		/// The flag pairs this press with the next release so that Action fires once per click, and
		/// a release with no press before it does nothing.
		/// </summary>
		public override void OnMouseDown(object sender, MouseEventArgs e)
		{
			if (inMouseDown)
				return;
			inMouseDown = true;
		}
		public override void OnMouseUp(object sender, MouseEventArgs e)
		{
			if (inMouseDown)
			{
				inMouseDown = false;
				Action();
			}
		}
		#endregion // Mouse Handling Routines []
		#region Overrides [[public override bool MoveDown, .. HandleKey]]
		public override bool MoveDown()
		{
			if (EditMode)
			{
				// Up and down are consumed only by date and time fields in edit mode; otherwise
				// returning false lets the container move to another item.
				if (Type == RenderedBase.FieldType.typeTime || Type == RenderedBase.FieldType.typeDate)
					return true;
			}
			return false;
		}

		public override bool MoveUp()
		{
			if (EditMode)
			{
				if (Type == RenderedBase.FieldType.typeTime || Type == RenderedBase.FieldType.typeDate)
					return true;
			}
			return false;
		}

		/// <summary>
		/// In edit mode left and right are always consumed, so they stay inside the editor.
		/// </summary>
		public override bool MoveLeft(bool bRocker)
		{
			if (EditMode)
				return true;
			return false;
		}

		public override bool MoveRight(bool bRocker)
		{
			if (EditMode)
				return true;
			return false;
		}

		public override bool Action()
		{
			if (EditMode)
				EndEditMode();
			else
				BeginEditMode();
			return true;
		}

		public override bool SetFocus()
		{
			InvalidateContainer();
			return false;
		}

		public override bool LoseFocus()
		{
			// Clears the flag without asking the container to end editing.
			EditMode = false;

			InvalidateContainer();
			return false;
		}

		public override bool HandleKey(KeyEventArgs e)
		{
			return false;
		}
		#endregion // Overrides
	}


}
