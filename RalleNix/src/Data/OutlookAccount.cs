/*
 * Plain holder for an account's name, outgoing server and transport.
 */
namespace RalleNix.Data
{
	public class OutlookAccount
	{
		public string Name = string.Empty;
		public string OutgoingServer = string.Empty;
		public string Transport = string.Empty;

		public OutlookAccount()
		{
		}
	}
}
