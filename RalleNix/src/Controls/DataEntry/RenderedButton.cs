/*
 * Defines field items drawn inside a RenderedControl: a push button, plus state buttons with check
 * box and radio button variants. Draw places the item by its alignment and stores the result in
 * RCBounds, which HitTest and GetItemRect then use, so hit testing reflects the last paint. A
 * press sets IntFieldValue to 1 and repaints. The release calls Action, which resets or toggles
 * the value and hands the item to the container's ClickButton.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using RalleNix.Miscellaneous;

namespace RalleNix.Controls.DataEntry
{
	public class RenderedButton : RenderedBase
	{
		public int IntFieldValue;
		public Font Font { get { return _Font; } set { _Font = value; } }
		protected Font _Font = Constants.FontBold;

		protected string Label = String.Empty;
		/// <summary>
		/// Button width in pixels; the default is 80 scaled for the display.
		/// </summary>
		protected int Width = Configuration.ScaleX(80);
		protected ButtonAlignment Align = ButtonAlignment.Default;
		public enum ButtonAlignment { Left, Right, Centered, Default };

		public RenderedButton()
			:base()
		{
			Height = Configuration.ScaleY(25);
		}

		public RenderedButton(string name, string label, int width, ButtonAlignment align, int nFieldValue)
			:base()
		{
			Type = FieldType.typeButton;
			IntFieldValue = nFieldValue;
			Align = align;
			Label = label;
			Name = name;
			Width = width;
			Height = Configuration.ScaleY(25);
		}

		public void ToggleState()
		{
			if (IntFieldValue == 0)
				IntFieldValue = 1;
			else
				IntFieldValue = 0;
		}



		public override bool HitTest(Point pt)
		{
			return RCBounds.Contains(pt);
		}

		public override Rectangle GetItemRect()
		{
			return RCBounds;
		}

		/// <summary>
		/// Centered and Right measure from rcBounds.Width alone and ignore rcBounds.X. With a width
		/// of 240 and Width 80, Centered gives X = 80 and Right gives X = 160. Default starts at
		/// FieldStart.
		/// </summary>
		public override void Draw(Graphics g, Rectangle rcBounds, bool selected, bool formHasFocus)
		{
			switch (Align)
			{
				case ButtonAlignment.Centered:
					RCBounds = new Rectangle(rcBounds.Width / 2 - Width / 2, rcBounds.Y, Width, rcBounds.Height);
					break;
				case ButtonAlignment.Left:
					RCBounds = new Rectangle(rcBounds.X, rcBounds.Y, Width, rcBounds.Height);
					break;
				case ButtonAlignment.Right:
					RCBounds = new Rectangle(rcBounds.Width - Width, rcBounds.Y, Width, rcBounds.Height);
					break;
				case ButtonAlignment.Default:
					RCBounds = new Rectangle(FieldStart, rcBounds.Y, Width, rcBounds.Height);
					break;
			}

			DrawButton(g, selected, formHasFocus);
		}


		/// <summary>
		/// An IntFieldValue of 1 draws the button inverted, black with white text. Selection adds a
		/// second frame one pixel inside the border.
		/// </summary>
		protected virtual void DrawButton(Graphics g, bool selected, bool formHasFocus)
		{
			SolidBrush sbControl = new SolidBrush(SystemColors.Control);
			SolidBrush sbText = Constants.BlackBrush;
			SolidBrush sbButton = sbControl;

			// Draw Button
			if (IntFieldValue == 1)
			{
				sbButton = Constants.BlackBrush;
				sbText = Constants.WhiteBrush;
			}

			// Fill button
			g.FillRectangle(sbButton, RCBounds);
			g.DrawRectangle(Constants.BlackPen, RCBounds);

			if (selected)
			{
				Rectangle rc = RCBounds;
				rc.Inflate(-1, -1);
				g.DrawRectangle(Constants.BlackPen, rc);
			}

			StringFormat format = new StringFormat();
			format.Alignment = StringAlignment.Center;
			format.LineAlignment = StringAlignment.Center;
			g.DrawString(Label, _Font, sbText, RCBounds, format);

			sbControl.Dispose();
		}

		/// <summary>
		/// Marks the button pressed only when it sits in a RenderedControl, since that is the
		/// control repainted.
		/// </summary>
		public override void OnMouseDown(object sender, MouseEventArgs e)
		{
			RenderedControl control = Container as RenderedControl;
			if (control != null)
			{
				IntFieldValue = 1;
				control.Invalidate();
			}
		}

		public override void OnMouseUp(object sender, MouseEventArgs e)
		{
			Action();
		}

		/// <summary>
		/// State buttons flip IntFieldValue, while plain buttons return to 0, undoing the pressed
		/// look from OnMouseDown. Returns false without changing anything when the container is not
		/// a RenderedControl.
		/// </summary>
		public override bool Action()
		{
			bool bRetVal = false;

			RenderedControl control = Container as RenderedControl;
			if (control != null)
			{
				if( this is RenderedStateButton )
				{
					ToggleState();
				}
				else
				{
					IntFieldValue = 0;
				}
				
				control.ClickButton(this);
				bRetVal = true;
			}

			return bRetVal;
		}

		/// <summary>
		/// Buttons take no arrow-key movement, focus change or keys; each of these overrides
		/// returns false.
		/// </summary>
		public override bool MoveDown()
		{
			return false;
		}

		public override bool MoveUp()
		{
			return false;
		}

		public override bool MoveLeft(bool bRocker)
		{
			return false;
		}

		public override bool MoveRight(bool bRocker)
		{
			return false;
		}

		public override bool SetFocus()
		{
			return false;
		}

		public override bool LoseFocus()
		{
			return false;
		}

		public override bool HandleKey(KeyEventArgs e)
		{
			return false;
		}
	}


	public class RenderedStateButton : RenderedButton
	{
		protected Image ImageOn;
		protected Image ImageOff;
		protected int _ImageYOffset = 0;
		protected int _ItemOffset = 0;

		public enum RenderFocusType { None, Rectangle, Fill };
		protected RenderFocusType _RenderFocusAs = RenderFocusType.Fill;

		public RenderedStateButton()
			:base()
		{}

		public bool IsChecked()
		{
			return (IntFieldValue == 1);
		}

		public void SetChecked(bool bChecked)
		{
			if (bChecked)
				IntFieldValue = 1;
			else
				IntFieldValue = 0;
		}

		/// <summary>
		/// Left empty so a press does not set IntFieldValue to 1 before Action toggles it.
		/// </summary>
		public override void OnMouseDown(object sender, MouseEventArgs e)
		{
		}

		/// <summary>
		/// Draws nothing when the image for the current state is missing. The image sits at
		/// RCBounds.X plus _ItemOffset, nudged down by _ImageYOffset, with the text 4 pixels to its
		/// right. Fill shading is drawn with or without form focus, using a different brush for
		/// each case. The Rectangle outline appears only when the form has focus.
		/// </summary>
		protected override void DrawButton(Graphics g, bool selected, bool formHasFocus)
		{
			// Draw the image and text. Draw a selection rect around the whole thing.
			// We cant use the parent, sorry.

			Image img = ((IsChecked()) ? ImageOn : ImageOff);

			if (img == null) { return; }

			SizeF txtSize = g.MeasureString(this.Label, _Font);

			Rectangle rc = RCBounds;

			int x = rc.X;
			int y = rc.Y + (rc.Height / 2 - img.Height/2) + _ImageYOffset;

			if (_ItemOffset > 0)
				x += _ItemOffset;

			g.DrawImage( img, x, y );

			x += (img.Width + 4);
			y = rc.Y + (rc.Height / 2 - (int)txtSize.Height / 2);

			Rectangle rcTextBounds = new Rectangle(x, y, (int)txtSize.Width, (int)txtSize.Height);
			
			if (selected && _RenderFocusAs == RenderFocusType.Fill)
			{
				Rectangle rcFocus = rcTextBounds;
				rcFocus.Inflate(2,2);

				if( formHasFocus )
					g.FillRectangle( Constants.ShadingBrush, rcFocus );
				else
					g.FillRectangle( Constants.InactiveShadingBrush, rcFocus );
			}

			StringFormat sf = new StringFormat();
			sf.LineAlignment = StringAlignment.Center;
			g.DrawString(Label, _Font, Constants.BlackBrush, rcTextBounds, sf);

			if (formHasFocus)
			{
				if (selected && _RenderFocusAs == RenderFocusType.Rectangle)
				{
					Pen penSel = new Pen(Constants.ColorPalmControlFocus);
					g.DrawRectangle(penSel, rcTextBounds);
					penSel.Dispose();
				}
			}
		}


	} // end of RenderedStateButton

	public class RenderedCheckBox : RenderedStateButton
	{
		public RenderedCheckBox(string name, string label, ButtonAlignment align, int nFieldValue)
			:base()
		{
			ImageOn  = RalleNix.Miscellaneous.Utility.LoadImage("ExpressResources.Shared.check-sel.png");
			ImageOff = RalleNix.Miscellaneous.Utility.LoadImage("ExpressResources.Shared.check-unsel.png");

			Font = Constants.FontNormal;
			Type = FieldType.typeCheckbox;
			IntFieldValue = nFieldValue;
			Align = align;
			Label = label;
			Name = name;
			// Tall enough for the larger of the check image and the normal font, plus 2 scaled
			// pixels.
			Height = Math.Max( ImageOn.Height, Constants.FontNormalHeight) + Configuration.ScaleY(2);
		}
	}

	public class RenderedRadioButton : RenderedStateButton
	{
		public RenderedRadioButton(string name, string label, ButtonAlignment align, int nFieldValue, string group)
			:base()
		{
			ImageOn  = RalleNix.Miscellaneous.Utility.LoadImage("ExpressResources.Shared.radio-sel.png");
			ImageOff = RalleNix.Miscellaneous.Utility.LoadImage("ExpressResources.Shared.radio-unsel.png");

			Font = Constants.FontNormal;
			Type = FieldType.typeRadioButton;
			IntFieldValue = nFieldValue;
			GroupName = group;
			Align = align;
			Label = label;
			Name = name;
			Height = Math.Max( ImageOn.Height, Constants.FontNormalHeight);
			// Moves the radio image 4 scaled pixels below the vertical centre.
			_ImageYOffset = Configuration.ScaleY(4);
		}

		/// <summary>
		/// Unlike the base Action, IntFieldValue is not changed here; the click is only passed to
		/// the container with the item.
		/// </summary>
		public override bool Action()
		{
			bool bRetVal = false;
			RenderedControl control = Container as RenderedControl;

			if (control != null)
			{
				control.ClickButton(this);
				bRetVal = true;
			}

			return bRetVal;
		}
	} // end of RenderedRadioButton
} // end of RalleNix.Controls.DataEntry namespace
