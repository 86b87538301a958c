/*
 * Draws an order summary for review or confirmation on a scrollable control, painting everything
 * by hand into a double buffer when one is available. Layout flows top to bottom by advancing a
 * running Y position: header, product and price, then in confirmation mode the shipping, discount,
 * tax and total rows, then contact, billing and payment details, and in review mode a promo code
 * line and closing text. The public string fields and the Review and PayWithPhoneBill flags are
 * read on each paint. A hidden 1-pixel panel is resized to the drawn height so AutoScroll has a
 * range, and MoveUp and MoveDown page through it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using RalleNix.Interfaces;
using RalleNix.Data;
using RalleNix.Miscellaneous;

namespace RalleNix.Forms
{
	internal class PurchaseReviewConfirmControl : System.Windows.Forms.UserControl, ISupportTabbing
	{
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Its height is set in OnPaint to the content height; AutoScroll sizes its range from
		/// child controls, so this panel is what makes the painted text scrollable.
		/// </summary>
		private Panel hiddenPanel = new Panel();

		public DBGraphics memGraphics = new DBGraphics();

		public bool Review = true;
		public bool PayWithPhoneBill;

		public string Product = string.Empty;
		public string Price = string.Empty;
		public string Shipping = string.Empty;
		public string PromoDiscount = string.Empty;
		public string PromoCode = string.Empty;
		public string Tax = string.Empty;
		public string Total = string.Empty;

		public string Email = string.Empty;

		public PurchaseReviewConfirmControl()
		{
			InitializeComponent();

			hiddenPanel.Location = new Point(0, 0);
			hiddenPanel.Size = new Size(1, 1);
			this.Controls.Add(hiddenPanel);
			this.AutoScroll = true;
		}

		/// <summary>
		/// Left empty so the background is not erased separately; OnPaint fills the whole client
		/// area itself.
		/// </summary>
		protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs e)
		{ }

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			memGraphics.CreateDoubleBuffer(e.Graphics, ClientRectangle.Width, ClientRectangle.Height);
			
			Graphics g = e.Graphics;
			// Falls back to drawing straight onto the screen Graphics when no buffer is available.
			if (memGraphics.CanDoubleBuffer())
			{
				g = memGraphics.g;
			}

			// clear the background first
			g.FillRectangle(Constants.WhiteBrush, 0, 0, ClientRectangle.Width, ClientRectangle.Height);

			Rectangle r = ClientRectangle;

			// AutoScrollPosition.Y is zero or negative, so content moves up as the user pages
			// down; scrolled by 100, the header is drawn at Y = -100.
			r.Y = this.AutoScrollPosition.Y;
			r.X = 5;
			r.Width -= 10;

			SolidBrush brush = Constants.DkBlueBrush;

			StringFormat sf = new StringFormat();
			sf.Alignment = StringAlignment.Center;

			r.Height = Constants.FontBoldHeight;
			if (Review)
			{
				g.DrawString(SharedStrings.ReviewOrder, Constants.FontBold, Constants.BlackBrush, r, sf);
			}
			else
			{
				g.DrawString(SharedStrings.ConfirmOrder, Constants.FontBold, Constants.BlackBrush, r, sf);
			}
			
			// Together with the next line, advances one and a half normal line heights below the
			// header.
			r.Y += Constants.FontNormalHeight;
			r.Y += Constants.FontNormalHeight / 2;

			// The price is right-aligned by subtracting its measured width from the right edge,
			// and the product name wraps into the space left of it with a 5-pixel gap; WrapString
			// returns the Y used for the following rows.
			SizeF sizePrice = g.MeasureString(Price, Constants.FontNormal);
			Size szPrice  = sizePrice.ToSize();
			int iPriceWidth = (int)szPrice.Width;
			int iPriceRight = r.Right - iPriceWidth;

			g.DrawString(Price, Constants.FontNormal, brush, new Rectangle(iPriceRight, r.Y, iPriceWidth, r.Height));
			iPriceRight -= 5;

			r.Y = Utility.WrapString(g, Product, new Rectangle(r.X, r.Y, iPriceRight - r.X, Constants.FontNormalHeight), Constants.FontNormal, brush);

			if (!Review)
			{
				// Backs up one normal line from the Y that WrapString returned before drawing the
				// gray rule and the amount rows.
				r.Y -= Constants.FontNormalHeight;
				g.DrawLine(Constants.GrayPen, r.X, r.Y, r.Width, r.Y);

				// Each optional amount row follows one pattern: right-align the value, put its
				// label in the space to its left, advance one line and draw a rule. An empty
				// string skips the row; the discount and tax rows are also skipped when
				// Utility.ParseDouble gives zero.
				if (Shipping != string.Empty)
				{
					SizeF sizeShipping = g.MeasureString(Shipping, Constants.FontNormal);
					Size szShipping = sizeShipping.ToSize();
					int iShippingWidth = szShipping.Width;
					int iShippingRight = r.Right - iShippingWidth;

					g.DrawString(Shipping, Constants.FontNormal, brush, new RectangleF(iShippingRight, r.Y, iShippingWidth, r.Height));
					iShippingRight -= 5;

					g.DrawString(SharedStrings.Shipping, Constants.FontNormal, brush, new Rectangle(r.X + 5, r.Y, iShippingRight - r.X, Constants.FontNormalHeight));
					r.Y += Constants.FontNormalHeight;

					g.DrawLine(Constants.BlackPen, r.X, r.Y, r.Width, r.Y);
				}

				if (PromoDiscount != string.Empty)
				{
					double dPromoDiscount = Utility.ParseDouble(PromoDiscount);
					if (dPromoDiscount != 0)
					{
						SizeF sizePromotionDiscount = g.MeasureString(PromoDiscount, Constants.FontNormal);
						Size szPromotionDiscount = sizePromotionDiscount.ToSize();
						int iPromotionDiscountWidth = szPromotionDiscount.Width;
						int iPromotionDiscountRight = r.Right - iPromotionDiscountWidth;

						g.DrawString(PromoDiscount, Constants.FontNormal, brush, new RectangleF(iPromotionDiscountRight, r.Y, iPromotionDiscountWidth, r.Height));
						iPromotionDiscountRight -= 5;

						g.DrawString(SharedStrings.PromotionDiscount, Constants.FontNormal, brush, new Rectangle(r.X + 5, r.Y, iPromotionDiscountRight - r.X, Constants.FontNormalHeight));
						r.Y += Constants.FontNormalHeight;

						g.DrawLine(Constants.BlackPen, r.X, r.Y, r.Width, r.Y);
					}
				}

				if (Tax != string.Empty)
				{
					double dTax = Utility.ParseDouble(Tax);
					if (dTax != 0)
					{
						SizeF sizeTax = g.MeasureString(Tax, Constants.FontNormal);
						Size szTax = sizeTax.ToSize();
						int iTaxWidth = szTax.Width;
						int iTaxRight = r.Right - iTaxWidth;

						g.DrawString(Tax, Constants.FontNormal, brush, new Rectangle(iTaxRight, r.Y, iTaxWidth, r.Height));
						iTaxRight -= 5;

						g.DrawString(SharedStrings.Tax, Constants.FontNormal, brush, new Rectangle(r.X + 5, r.Y, iTaxRight - r.X, Constants.FontNormalHeight));
						r.Y += Constants.FontNormalHeight;

						g.DrawLine(Constants.BlackPen, r.X, r.Y, r.Width, r.Y);
					}
				}

				if (Total != string.Empty)
				{
					SizeF sizeTotal = g.MeasureString(Total, Constants.FontBold);
					Size szTotal = sizeTotal.ToSize();
					int iTotalWidth = szTotal.Width;
					int iTotalRight = r.Right - iTotalWidth;

					g.DrawString(Total, Constants.FontBold, brush, new Rectangle(iTotalRight, r.Y, iTotalWidth, r.Height));
					iTotalRight -= 5;

					g.DrawString(SharedStrings.Total, Constants.FontBold, brush, new Rectangle(r.X + 5, r.Y, iTotalRight - r.X, Constants.FontNormalHeight));
					// The total uses the bold font and advances by the bold height, with no rule
					// below it.
					r.Y += Constants.FontBoldHeight;

				}

				r.Y += Constants.FontNormalHeight / 2;
			}

			if (Review)
			{
				// Only reached in review mode, so the promo line is not shown on confirmation.
				if (PromoCode != string.Empty)
				{
					string sPromoLine = string.Empty;
					sPromoLine = string.Format(SharedStrings.PromotionCodeFormat, (PromoCode.Length > 0 ? PromoCode : SharedStrings.none));
					g.DrawString(sPromoLine, Constants.FontNormal, Constants.BlackBrush, r);
					r.Y += (int)(Constants.FontNormalHeight * 1.5);
				}
			}

			string sEmail = string.Empty;
			// WiFi accounts show the stored e-mail address; others show the formatted phone
			// number.
			if (ExpressSettings.IsWiFiAccount)
			{
				sEmail = string.Format(SharedStrings.EMailFormat, ExpressSettings.EMail);
			}
			else
			{
				sEmail = string.Format(SharedStrings.PhoneNumberFormat, Utility.FormatPhoneNumberDisplay(ExpressSettings.Phone));
			}
			g.DrawString(sEmail, Constants.FontNormal, Constants.BlackBrush, r);
			r.Y += Constants.FontNormalHeight;

			// The Billing heading appears unless paying by phone bill with neither a last name nor
			// a ZIP stored.
			if (!PayWithPhoneBill || AccountSettings.LastName != string.Empty || AccountSettings.Zip != string.Empty)
			{
				r.Height = Constants.FontBoldHeight;
				g.DrawString(SharedStrings.Billing + ":", Constants.FontBold, Constants.BlackBrush, r);
				r.Y += Constants.FontBoldHeight;
			}

			if (AccountSettings.LastName != string.Empty)
			{
				r.Height = Constants.FontNormalHeight;
				g.DrawString(SharedStrings.Name + ": " + AccountSettings.FirstName + " " + AccountSettings.LastName, Constants.FontNormal, Constants.BlackBrush, r);
				r.Y += Constants.FontNormalHeight;
			}

			if (AccountSettings.Zip != string.Empty)
			{
				g.DrawString(SharedStrings.ZIP + ": " + AccountSettings.Zip, Constants.FontNormal, Constants.BlackBrush, r);
				r.Y += Constants.FontNormalHeight;
			}

			if (PayWithPhoneBill)
			{
				sEmail = SharedStrings.BillTo + ": " + ExpressSettings.CarrierDesc + " " + SharedStrings.PhoneBill.ToLower();
				g.DrawString(sEmail, Constants.FontNormal, Constants.BlackBrush, r);
				r.Y += Constants.FontNormalHeight;
			}
			else
			{
				// Measures the label so the masked card digits on the next line start under the
				// value rather than under the label.
				int iLabelWidth = g.MeasureString(SharedStrings.BillTo + ": ", Constants.FontNormal).ToSize().Width;
				g.DrawString(SharedStrings.BillTo + ": " + AccountSettings.Type, Constants.FontNormal, Constants.BlackBrush, r);
				r.Y += Constants.FontNormalHeight;
				g.DrawString("xxxx-xxxx-xxxx-" + AccountSettings.Last4, Constants.FontNormal, Constants.BlackBrush, new Rectangle(r.Left + iLabelWidth, r.Y, r.Right - iLabelWidth, r.Height));
				r.Y += Constants.FontNormalHeight;
			}

			if (Review)
			{
				r.Y += Constants.FontNormalHeight / 2;
				r.Y = Utility.WrapString(g, SharedStrings.ReviewText, r, Constants.FontItalic);
			}

			// Adds back the scroll offset so the panel spans the full content height, not just the
			// part below the scroll point; content ending at Y = 50 while scrolled by 200 gives a
			// height of 250.
			hiddenPanel.Size = new Size(1, r.Y + Math.Abs(this.AutoScrollPosition.Y));

			// Copies the finished buffer to the screen in one step.
			if (memGraphics.CanDoubleBuffer())
			{
				memGraphics.Render(e.Graphics);
			}
		}

		#region Tabbing Functions
		/// <summary>
		/// Pages down by the client height less 20 pixels, leaving some overlap; returns true only
		/// if the scroll position actually changed, so false means the bottom was already reached.
		/// </summary>
		public bool MoveDown()
		{
			int m1;
			int m2;
			m1 = this.AutoScrollPosition.Y;
			m2 = Math.Abs(this.AutoScrollPosition.Y);
			m2 += this.ClientRectangle.Height - 20;
			this.AutoScrollPosition = new Point(this.AutoScrollPosition.X, m2);
			return (this.AutoScrollPosition.Y != m1);
		}

		/// <summary>
		/// Pages up by the client height plus 10 pixels; at the top it returns false without
		/// scrolling.
		/// </summary>
		public bool MoveUp()
		{
			int m2;
			if (this.AutoScrollPosition.Y != 0)
			{
				m2 = Math.Abs(this.AutoScrollPosition.Y);
				m2 -= this.ClientRectangle.Height + 10;
				this.AutoScrollPosition = new Point(this.AutoScrollPosition.X, m2);
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Horizontal moves, Action and HandleKey are not handled by this control and report false,
		/// while focus changes always report success.
		/// </summary>
		public bool MoveLeft(bool bRocker)
		{
			return false;
		}

		public bool MoveRight(bool bRocker)
		{
			return false;
		}

		public bool Action()
		{
			return false;
		}

		public bool SetFocus()
		{
			return true;
		}

		public bool LoseFocus()
		{
			return true;
		}

		public bool HandleKey(KeyEventArgs e)
		{
			return false;
		}
		#endregion

		/// <summary>
		/// The buffer is disposed even when disposing is false, and the field is cleared so a
		/// second Dispose does not repeat it.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (memGraphics != null)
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

		#region Component Designer generated code
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
		}
		#endregion
	}
}
