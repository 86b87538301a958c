using System;
using System.Drawing;
using System.Windows.Forms;

using RalleNix.Miscellaneous;
using RalleNix.Interfaces;

namespace RalleNix.Controls.DataEntry
{
	/// <summary>
	/// RenderedBase is the virtual base class for all rendered controls.
	/// </summary>
	public abstract class RenderedBase : ISupportTabbing
	{
		/// <summary>
		/// Kind of item a RenderedControl lays out.
		/// </summary>
		public enum RenderedType
		{
			typeField,
			typeStatic,
			typeButton,
			typeSeparator,
			typeGroup,
			typeLinkLabel
		};
		/// <summary>
		/// Kind of value editor a field uses; several fields change their key handling by this
		/// value.
		/// </summary>
		public enum FieldType
		{
			typeNone,
			typeEdit,
			typeList,
			typeDate,
			typeTime,
			typeButton,
			typeDaySelector,
			typeCheckbox,
			typeRadioButton,
			typeEditList
		};
		public FieldType Type;
		public bool Hidden;
		public bool Bold;
		public int Index;
		public object Container;
		/// <summary>
		/// Bounds recorded by the last Draw; hit tests and editor placement read it, so it is stale
		/// until first drawn.
		/// </summary>
		protected Rectangle RCBounds = new Rectangle();
		/// <summary>
		/// -1 means use the shared FieldStart offset instead of a per-item one.
		/// </summary>
		public int OverrideFieldStart = -1;
		public string Name = string.Empty;
		public string GroupName = string.Empty;
		/// <summary>
		/// -1 means no explicit height has been set.
		/// </summary>
		public int Height = -1;
		/// <summary>
		/// Shared across all items, so every field without an override starts its value column at
		/// the same x.
		/// </summary>
		public static int FieldStart;

		public RenderedBase()
		{
		}

		/// <summary>
		/// GetItemRect - returns the bounds rectangle of the control that was last
		/// rendered.
		/// </summary>
		/// <returns></returns>
		public abstract Rectangle GetItemRect();

		/// <summary>
		/// HitTest - returns if the given point was hit inside this control
		/// </summary>
		/// <param name="pt">Point to test hit</param>
		/// <returns>True if hit, otherwise False.</returns>
		public abstract bool HitTest(Point pt);

		/// <summary>
		/// OnMouseDown - handles a mouse down event
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public abstract void OnMouseDown(object sender, MouseEventArgs e);

		/// <summary>
		/// OnMouseUp - handles a mouse up event
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public abstract void OnMouseUp(object sender, MouseEventArgs e);
		/// <summary>
		/// Draw - renders this rendered control.
		/// </summary>
		/// <param name="g">Graphics object to draw on.</param>
		/// <param name="rcBounds">Rectangle of the allocated space where this control must draw.</param>
		/// <param name="selected">True if this control is the currently selected control.</param>
		public abstract void Draw(Graphics g, Rectangle rcBounds, bool selected, bool formHasFocus);

		#region Override Base Class Methods []
		public abstract bool MoveDown();
		public abstract bool MoveUp();
		public abstract bool MoveLeft(bool bRocker);
		public abstract bool MoveRight(bool bRocker);
		public abstract bool Action();
		public abstract bool SetFocus();
		public abstract bool LoseFocus();
		public abstract bool HandleKey(KeyEventArgs e);
		#endregion Override Base Class Methods []
	}
}
