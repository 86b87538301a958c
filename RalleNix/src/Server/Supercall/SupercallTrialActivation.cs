/*
 * Activates a trial for one channel alias and stores the expiration the server returns.
 * ConstructURL writes URL element 1 with the alias, element 2 with Constants.SN, and then a zip
 * parameter from ExpressSettings.ZIP. On an error reply the server's message is shown in an
 * exclamation message box. On success the expiration is parsed and saved through
 * ChannelManagement.UpdateChannelTrialExpiration.
 */
using System;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;

using RalleNix.Miscellaneous;
using RalleNix.Data;

namespace RalleNix.Server.Supercall {
	public class SupercallTrialActivation : Interfaces.ISupportSupercall {
		protected static util.logging.Logger logger = util.logging.LogManager.getLogManager().getLogger("AccountMgmt");

		/// <summary>
		/// Set once by the constructor; used both in the URL and as the key for the stored
		/// expiration.
		/// </summary>
		protected string Alias = String.Empty;

		protected string Delimiter = "!@~";

		protected string ProductID = "TRI";
		protected string FeedID = "activate";

		public SupercallTrialActivation(string alias) {
			Alias = alias;
		}

		public String GetDesc() { return "Trial Activation"; }

		public String GetCommand() { return String.Format("{0}_{1}", ProductID, FeedID); }

		public void ConstructURL(int id, System.Text.StringBuilder sbURL) {
			SupercallProxyServer.AccountMgmtURLElement(id, GetCommand(), 1, (StringBuilder) sbURL);
			sbURL.Append(Alias);
			SupercallProxyServer.AccountMgmtURLElement(id, GetCommand(), 2, (StringBuilder) sbURL);
			sbURL.Append(Constants.SN);
			// Only the zip is passed through Utility.EncodeURL; the alias and Constants.SN are
			// appended as they are.
			sbURL.Append("&zip=");
			sbURL.Append(Utility.EncodeURL(ExpressSettings.ZIP));
		}

		public bool ProcessResponse(Stream dataStream, ProxyServerBase psBase) {
			logger.entering("SupercallTrialActivation", "ProcessResponse");

			psBase.delimiter = Delimiter;

			//There could be an error message to show to the user
			string token = psBase.ParseToken(dataStream);

			bool bSuccess = false;
			
			string[] tokens = Regex.Split(token, ":=");
			// Any status other than error or success returns false without reading further.
			if (tokens[1] == "error") {
				// The message is the third token after the status; the two before it are read only
				// to skip them.
				token = psBase.ParseToken(dataStream); //StatusNode
				token = psBase.ParseToken(dataStream);	//NodeStart
				token = psBase.ParseToken(dataStream);

				tokens = Regex.Split(token, ":=");
				System.Windows.Forms.MessageBox.Show(
					tokens[1],
					String.Empty,
					System.Windows.Forms.MessageBoxButtons.OK,
					System.Windows.Forms.MessageBoxIcon.Exclamation,
					System.Windows.Forms.MessageBoxDefaultButton.Button1);
			} 
			else if (tokens[1] == "success") {
				bSuccess = true;

				// On success the expiration is the value of the third token after the status,
				// parsed by Utility.ParseDateTime.
				token = psBase.ParseToken(dataStream); //Status Node
				token = psBase.ParseToken(dataStream); //Pref Value

				tokens = Regex.Split(psBase.ParseToken(dataStream), ":=");
				System.DateTime expiration = Utility.ParseDateTime(tokens[1]);

				// Stored as the ticks of the parsed DateTime, under the alias given to the
				// constructor.
				ChannelManagement.UpdateChannelTrialExpiration(Alias, expiration.Ticks);
			}

			logger.exiting("SupercallTrialActivation", "ProcessResponse", bSuccess);
			return bSuccess;
		}
	}
}
