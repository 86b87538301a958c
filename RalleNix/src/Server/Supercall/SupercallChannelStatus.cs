/*
 * Updates the trial and purchase expirations of known channels from a status reply. After parsing,
 * it has HomeSettings check channel status and saves the channels to the cache. Each record is
 * NodeStart, then productAlias, then five key:=value tokens, of which only currentStatus and
 * expDate are used. The check and the save run after every reply, success or not.
 */
using System;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;

using RalleNix.Miscellaneous;
using RalleNix.Data;


namespace RalleNix.Server.Supercall {
	public class SupercallChannelStatus : Interfaces.ISupportSupercall {
		protected static util.logging.Logger logger = util.logging.LogManager.getLogManager().getLogger("AccountMgmt");

		public String ErrorMsg = String.Empty;

		protected string Delimiter = "!@~";

		protected string ProductID = "PRMS";
		protected string FeedID = "status";
		#region Public Interface - ISupportSupercall 
		public SupercallChannelStatus() {
		}

		public String GetDesc() { return "Channel Status"; }

		public String GetCommand() { return String.Format("{0}_{1}", ProductID, FeedID); }

		public void ConstructURL(int id, System.Text.StringBuilder sbURL) {
			SupercallProxyServer.AccountMgmtURLElement(id, GetCommand(), 1, (StringBuilder) sbURL);
			// ALL is appended as the single parameter after URL element 1.
			sbURL.Append("ALL");
		}
			
		public bool ProcessResponse(Stream dataStream, ProxyServerBase psBase) {
			logger.entering("SupercallChannelStatus", "ProcessResponse");

			psBase.delimiter = Delimiter;

			String token = psBase.ParseToken(dataStream);

			ErrorMsg = String.Empty;

			bool bSuccess = false;
			String[] tokens = Regex.Split(token, ":=");
			if (tokens[1] == "success") {
				tokens = Regex.Split(psBase.ParseToken(dataStream), ":=");
				int nRecords = Utility.ParseInteger(tokens[1]);

				// Success is set as soon as the count is read, before any record is examined.
				bSuccess = true;

				for (int i = 0; i < nRecords; i++) {
					token = psBase.ParseToken(dataStream); //NodeStart

					if (token.Equals("NodeStart")) {
						tokens = Regex.Split(psBase.ParseToken(dataStream), ":=");
						// The alias must be the first field of the record and is looked up among
						// the channels that ChannelManagement knows.
						if (tokens[0].Equals("productAlias")) {
							ChannelItem ci = ChannelManagement.Instance.GetChannel(tokens[1]);
							if (ci != null) {
								String[] statusValues = Regex.Split(psBase.ParseToken(dataStream), ":=");
								String[] expDateValues = Regex.Split(psBase.ParseToken(dataStream), ":=");
								// The three fields after expDate are read only to move the stream
								// forward; their values are discarded.
								Regex.Split(psBase.ParseToken(dataStream), ":=");
								Regex.Split(psBase.ParseToken(dataStream), ":=");
								Regex.Split(psBase.ParseToken(dataStream), ":=");
								bool bTrial = false;
								bool bPurchase = false;
									
								// Matching is case-sensitive. Trial selects TrialExpiration,
								// Purchase selects PurchaseExpiration, and any other status
								// changes neither.
								if (statusValues[0].Equals("currentStatus")) {
									bTrial = statusValues[1].Equals("Trial");
									bPurchase = statusValues[1].Equals("Purchase");
								}

								// For example, status Trial with a valid expDate stores that
								// date's Ticks in TrialExpiration and leaves PurchaseExpiration as
								// it was.
								if ((bTrial || bPurchase) && expDateValues[0].Equals("expDate")) {
									//We need to use ParseDateTime because server returns datetime with am/pm.
									if (bTrial)
										ci.TrialExpiration = Utility.ParseDateTime(expDateValues[1]).Ticks;
									else
										ci.PurchaseExpiration = Utility.ParseDateTime(expDateValues[1]).Ticks;
								}
							}
						}
					}
					else
						logger.warning("NodeStart not found");
				}
			}		
			// Runs whatever the status was, so a failed reply still triggers the status check and
			// the cache save.
			HomeSettings.CheckChannelStatus();
			ChannelManagement.SaveToCache();

			logger.exiting("SupercallChannelStatus", "ProcessResponse", bSuccess);
			return bSuccess;
		}
		#endregion //Public Interface - ISupportSupercall 
	}
}
