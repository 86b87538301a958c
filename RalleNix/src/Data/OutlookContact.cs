/*
 * Builds a display name from a Pocket Outlook contact: "Last, First" when there is a last name,
 * otherwise "Company (First)", otherwise the first name alone, and an empty string when all three
 * are empty.
 */
using System.Text;
using Microsoft.WindowsMobile.PocketOutlook;

namespace RalleNix.Data
{
	public class OutlookContact
	{
		public static string GetName(Contact contact)
		{
			if (contact.LastName.Length > 0)
			{
				StringBuilder name = new StringBuilder(contact.LastName);
				if (contact.FirstName.Length > 0)
				{
					name.Append(", ");
					name.Append(contact.FirstName);
				}
				return name.ToString();
			}
			else if (contact.CompanyName.Length > 0)
			{
				StringBuilder name = new StringBuilder(contact.CompanyName);
				if (contact.FirstName.Length > 0)
				{
					name.Append(" (");
					name.Append(contact.FirstName);
					name.Append(")");
				}
				return name.ToString();
			}
			else if (contact.FirstName.Length > 0)
			{
				return contact.FirstName;
			}
			return string.Empty;
		}
	}
}
