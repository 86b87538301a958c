/*
 * Draws a row of day cells whose highlighted cells mirror seven weekday flags, and hands those
 * flags to a DaySelectorControl for editing. Draw paints the optional label and one cell per entry
 * of DaySelectorControl.Days, filling a cell blue when IsDaySelected reports its flag set.
 * CreateControl copies the flags into a new editor placed over the last drawn value area, and
 * ReleaseControl copies them back and drops the editor, so CreateControl must come first.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RalleNix.Miscellaneous;
namespace RalleNix.Controls.DataEntry
{
	/// <summary>
	/// RenderedDaySelector
	/// </summary>
	public class RenderedDaySelector : RenderedField
	{
		#region Member Variables [public bool Sunday;, Monday, etc.]
		/// <summary>
		/// Cell index 0 maps to Sunday, through index 6 for Saturday, as IsDaySelected switches on
		/// them.
		/// </summary>
		public bool Sunday;
		public bool Monday;
		public bool Tuesday;
		public bool Wednesday;
		public bool Thursday;
		public bool Friday;
		public bool Saturday;
		/// <summary>
		/// Shared by all instances, so the day names are localized once, by the first constructor
		/// that runs.
		/// </summary>
		static protected bool Localized;
		#endregion Member variables
		/// <summary>
		/// Reused on every Draw; its alignments are set again inside the cell loop before each
		/// DrawString.
		/// </summary>
		StringFormat sf = new StringFormat();
		#region Constructors [public RenderedDaySelector(string strFieldName, string strFieldValue, int nFieldValue, string strFieldLabel]
		public RenderedDaySelector(string strFieldName, string strFieldValue, int nFieldValue, string strFieldLabel)
		{
			Intitialize(FieldType.typeDaySelector, strFieldName, 
				strFieldValue, nFieldValue, strFieldLabel, StringAlignment.Near);

			if (Localized == false)
			{
				DaySelectorControl.LocalizeControl();
				Localized = true;
			}
		}
		#endregion Constructors
		#region Overrides [public override void LocalizeControl(), Draw(), GetValueRect(), Action(), CreateControl(), ReleaseControl()]
		/// <summary>
		/// Localizes again on request, whatever the static flag says.
		/// </summary>
		public override void LocalizeControl()
		{
			DaySelectorControl.LocalizeControl();
		}
		public override void Draw(Graphics g, Rectangle rcBounds, bool selected, bool formHasFocus)
		{
			string str=String.Empty;
			Rectangle rcCell = rcBounds;
			Rectangle rcValue = rcBounds;
			// Only the left edge moves by the field start; the width stays that of rcBounds, so
			// the cells begin after the label column.
			if (OverrideFieldStart != -1)
				rcValue.X += OverrideFieldStart;
			else
				rcValue.X += RenderedBase.FieldStart;
			// Kept so GetValueRect, GetItemRect and HitTest use the value area of this draw rather
			// than the whole row.
			RCBounds = rcValue;

			if (!ReadOnly)
				DrawSelected(g, rcValue, selected, formHasFocus);
			Brush brColor = Constants.BlackBrush;
			if (Required)
				brColor = Constants.RedBrush;

			// The label is drawn into the full row bounds in bold, red when Required.
			if (this.StrFieldLabel.Length > 0)
				g.DrawString(this.StrFieldLabel, Constants.FontBold, brColor, rcBounds);

			// Calculate relative day size and start positions
			str = "S";
			Size szCell = g.MeasureString(str, Constants.FontNormal).ToSize();
			// Each cell is the width of a measured "S" plus a scaled margin; for example a 7-pixel
			// "S" and a scale of 1 give 17 pixels per cell.
			int cellWidth = szCell.Width + Configuration.ScaleX(10);

			for (int i = 0; i < DaySelectorControl.Days.GetLength(0); ++i)
			{
				rcCell = rcValue;
				rcCell.Y += 1;
				rcCell.Height -= Configuration.ScaleY(2);
				// Cells are laid out left to right; with 17-pixel cells, cell 2 starts at
				// rcValue.X + 34 + 1 and is 17 - ScaleX(2) wide, leaving a gap between neighbours.
				rcCell.X = rcValue.X + (i*cellWidth) + 1;
				rcCell.Width = cellWidth - Configuration.ScaleX(2);

				if (IsDaySelected(i))
				{
					g.FillRectangle(Constants.BlueBrush, rcCell);
					brColor = Constants.WhiteBrush;
				}
				else
					brColor = Constants.BlackBrush;

				  sf.Alignment = StringAlignment.Center;
			   sf.LineAlignment = StringAlignment.Center;

				g.DrawString(DaySelectorControl.Days[i], Constants.FontNormal, brColor, rcCell, sf);
			}
		}
		private void DrawSelected(Graphics g, Rectangle rc, bool selected, bool formHasFocus)
		{
			if (selected == true)
			{
				SolidBrush shadow = formHasFocus == true ? Constants.ShadingBrush : Constants.InactiveShadingBrush;
				g.FillRectangle(shadow, rc);
			}
		}
		/// <summary>
		/// Any index outside 0 to 6 counts as not selected, so extra entries in Days draw as plain
		/// cells.
		/// </summary>
		private bool IsDaySelected(int day)
		{
			switch (day)
			{
				case 0:
					return Sunday;
				case 1:
					return Monday;
				case 2:
					return Tuesday;
				case 3:
					return Wednesday;
				case 4:
					return Thursday;
				case 5:
					return Friday;
				case 6:
					return Saturday;
				default:
					return false;
			}
		}

		/// <summary>
		/// GetValueRect - returns the bounds rectangle of the control that was last
		/// rendered.
		/// </summary>
		/// <returns></returns>
		public override Rectangle GetValueRect()
		{
			return RCBounds;
		}
		/// <summary>
		/// Unlike the base Action, this never ends edit mode: it only starts it when not already
		/// editing, and reports true whenever the container is a RenderedControl.
		/// </summary>
		public override bool Action()
		{
			bool bRet = false;
			RenderedControl rc = Container as RenderedControl;
			if (rc != null)
			{
				if (!EditMode)
				{
					rc.BeginEditMode(0);
					EditMode = true;
				}
				bRet = true;
			}
			return bRet;
		}
		public override Control CreateControl(int posVScroll, string value)
		{
			Rectangle rcValue = GetValueRect();
			// Shifts the last drawn value area up by the scroll position so the editor lands over
			// the cells as currently shown.
			rcValue.Y -= posVScroll;

			DaySelectorControl control = new DaySelectorControl();
			control.Sunday = Sunday;
			control.Monday = Monday;
			control.Tuesday = Tuesday;
			control.Wednesday = Wednesday;
			control.Thursday = Thursday;
			control.Friday = Friday;
			control.Saturday = Saturday;
			control.RCParent = Container as RenderedControl;
			this.control = control;
			this.control.Location = new Point(rcValue.X, rcValue.Y);
			this.control.Size = new Size(rcValue.Width, rcValue.Height);
			this.control.Font = Constants.FontNormalEdit;
			this.control.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			return this.control;
		}
		/// <summary>
		/// Returns false and keeps the flags unchanged when no DaySelectorControl is held.
		/// </summary>
		public override bool ReleaseControl()
		{
			DaySelectorControl dsc = control as DaySelectorControl;
			if (dsc != null)
			{
				EditMode = false;
				Sunday = dsc.Sunday;
				Monday = dsc.Monday;
				Tuesday = dsc.Tuesday;
				Wednesday = dsc.Wednesday;
				Thursday = dsc.Thursday;
				Friday = dsc.Friday;
				Saturday = dsc.Saturday;
				control = null;
				return true;
			}
			return false;
		}
		#endregion // Base Class Overrides
	}
}
