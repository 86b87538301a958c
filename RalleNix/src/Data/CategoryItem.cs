/*
 * Holds one category's ID, title, icon names and visibility, and exposes the ID and title through
 * ISupportCategoriesControl. Equality and hashing use only CategoryID, so two items with the same
 * ID but different titles count as the same in sets and lookups. ToString adds a prefix for two
 * special IDs.
 */
using System;
using System.Drawing;

using RalleNix.Interfaces;
using RalleNix.Data;

namespace RalleNix.Data
{
	public class CategoryItem : ISupportCategoriesControl
	{
		public string LargeIconName = string.Empty;
		public string SmallIconName = string.Empty;
		public string CategoryID = string.Empty;
		public string CategoryTitle = string.Empty;
		public bool Visible = true;
		
		public CategoryItem()
		{
		}

		public CategoryItem(
			string displayName,
			string largeIconName,
			string smallIconName,
			string categoryID
			)
		{
			this.CategoryTitle = displayName;
			this.LargeIconName = largeIconName;
			this.SmallIconName = smallIconName;
			this.CategoryID = categoryID;
		}

		#region ISupportCategoriesControl Members

		public override bool Equals(object obj)
		{
			CategoryItem item = obj as CategoryItem;
			bool x = false;
			if (item != null)
				x = item.CategoryID == this.CategoryID;

			return x;
		}

		public override int GetHashCode()
		{
			return this.CategoryID == null ? 0 : this.CategoryID.GetHashCode();
		}

		string ISupportCategoriesControl.CategoryID
		{
			get { return this.CategoryID; }
		}

		string ISupportCategoriesControl.CategoryTitle
		{
			get { return this.CategoryTitle; }
		}

		Image ISupportCategoriesControl.CategoryImage
		{
			// No image is supplied, so CategoryImage is always null for this type.
			get { return null; }
		}

		public override string ToString()
		{

			// CategoryID must not be null here, or the call throws. For example, ID "FEATURES"
			// with title "News" displays "Featured (News)".
			if (CategoryID.Equals("FEATURES"))
				return String.Format("Featured ({0})", CategoryTitle);
			if (CategoryID.Equals("REDNEWS"))
				return String.Format("Red ({0})", CategoryTitle);

			return CategoryTitle;
		}
		#endregion
	}
}
