/*
 * Carries command bar items in event arguments: TuxedoCommandBarItem holds an entry's texts, ID,
 * notify control, large and small images and optional text colour. TuxedoCommandBarEventArgs wraps
 * one item for an event. Neither type checks the values it is given.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace RalleNix.Controls
{
	public class TuxedoCommandBarEventArgs : EventArgs
	{
		public TuxedoCommandBarItem Item;

		public TuxedoCommandBarEventArgs(TuxedoCommandBarItem item)
		{
			Item = item;
		}

		/// <summary>
		/// Returns the item's Text, or an empty string when no item was given, so the args can be
		/// printed without a null check.
		/// </summary>
		public override string ToString()
		{
			if (Item != null) { return Item.ToString(); }

			return string.Empty;
		}
	}

	public class TuxedoCommandBarItem
	{
		public string Text = String.Empty;
		public string LongText1 = String.Empty;
		public string LongText2 = String.Empty;

		public Rectangle RcTile = Rectangle.Empty;

		public int ID;
		public Control WindowNotify;

		public Image BmpImage = null;
		public Image BmpSmall = null;

		public Color TextColor = Color.Black;
		public bool UseTextColor = false;

		/// <summary>
		/// Every constructor funnels into Initialize. The shorter ones pass Color.Black, false and
		/// null for what they lack, so LongText1 and LongText2 end up null there rather than
		/// keeping their empty-string initializers.
		/// </summary>
		public TuxedoCommandBarItem(string text, int id)
		{
			Initialize(text, id, null, null, null, Color.Black, false, null, null);
		}

		public TuxedoCommandBarItem(string text, int id, Control windowNotify)
		{
			Initialize(text, id, windowNotify, null, null, Color.Black, false, null, null);
		}
		public TuxedoCommandBarItem(string text, int id, Control windowNotify, string longText1, string longText2, Image imgLarge, Image imgSmall)
		{
			Initialize(text, id, windowNotify, longText1, longText2, Color.Black, false, imgLarge, imgSmall);
		}
		public TuxedoCommandBarItem(string text, int id, Control windowNotify, string longText1, string longText2, Color txtColor, bool useTxtColor, Image imgLarge, Image imgSmall)
		{
			Initialize(text, id, windowNotify, longText1, longText2, txtColor, useTxtColor, imgLarge, imgSmall);
		}

		/// <summary>
		/// Public, so an existing item can be reset in place; it overwrites every field except
		/// RcTile.
		/// </summary>
		public void Initialize(string text, int id, Control windowNotify, string longText1, string longText2, Color txtColor, bool useTxtColor, Image img, Image imgSmall)
		{
			Text = text;
			TextColor = txtColor;
			UseTextColor = useTxtColor;
			ID = id;
			WindowNotify = windowNotify;
			LongText1 = longText1;
			LongText2 = longText2;
			BmpImage = img;
			BmpSmall = imgSmall;
		}

		public override string ToString()
		{
			return Text;
		}
	}

}
