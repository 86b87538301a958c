/*
 * Sends a cancel request for SubscriptionID and rebuilds the purchased-items cache from the reply.
 * Callers set SubscriptionID before ConstructURL runs. Here the record count is read whatever the
 * status is. On success, each record becomes a PurchasedItem built from eight key:=value tokens.
 * On failure, the value of the first token in a record becomes ErrorMsg.
 */
using System;
using System.Text;
using System.IO;
using System.Collections.Generic;

using RalleNix.Miscellaneous;
using RalleNix.Data;
using System.Text.RegularExpressions;


namespace RalleNix.Server.Supercall {
	public class SupercallCancelSubscription : Interfaces.ISupportSupercall {
		protected static util.logging.Logger logger = util.logging.LogManager.getLogManager().getLogger("AccountMgmt");

		/// <summary>
		/// Reset at the start of each ProcessResponse call. After a failed cancel it holds the
		/// message from the last record read; otherwise it stays empty.
		/// </summary>
		public String ErrorMsg = String.Empty;
		public String SubscriptionID = String.Empty;

		protected string Delimiter = "!@~";

		protected string ProductID = "PUR";
		protected string FeedID = "cancel";
		#region Public Interface - ISupportSupercall 
		public SupercallCancelSubscription() {
		}

		public String GetDesc() { return "Cancel Subscription"; }

		public String GetCommand() { return String.Format("{0}_{1}", ProductID, FeedID); }

		public void ConstructURL(int id, System.Text.StringBuilder sbURL) {
			SupercallProxyServer.AccountMgmtURLElement(id, GetCommand(), 1, (StringBuilder)sbURL);
			// The subscription id is appended as is, right after URL element 1.
			sbURL.Append(SubscriptionID);
		}

		public bool ProcessResponse(Stream dataStream, ProxyServerBase psBase) {
			logger.entering("SupercallCancelSubscription", "ProcessResponse");

			psBase.delimiter = Delimiter;
			ErrorMsg = String.Empty;

			String token = psBase.ParseToken(dataStream);
			bool bSuccess = false;

			String[] tokens = System.Text.RegularExpressions.Regex.Split(token, ":=");
			if (tokens[1] == "success") {
				bSuccess = true;
			}

			// Read on both outcomes, because failure replies also carry records, which hold the
			// error text.
			tokens = System.Text.RegularExpressions.Regex.Split(psBase.ParseToken(dataStream), ":=");
			int nRecords = Utility.ParseInteger(tokens[1]);

			// The cache is cleared before the outcome matters, so after a failed cancel it is left
			// empty.
			RalleNix.Data.PurchasedItemsCache.Instance.ClearCache();
			for (int i = 0; i < nRecords; i++) {
				RalleNix.Data.PurchasedItemsCache pic = RalleNix.Data.PurchasedItemsCache.Instance;

				
				token = psBase.ParseToken(dataStream); //NodeStart
				if (token.Equals("NodeStart")) {
					// On failure each record gives up one token; with several records, each later
					// message overwrites the earlier one.
					if (!bSuccess) {
						token = psBase.ParseToken(dataStream); //Pref Value
						logger.warning(token);

						tokens = Regex.Split(token, ":=");
						ErrorMsg = tokens[1];
					}
					else {
						Dictionary<string,string> rgValues = new Dictionary<string,string>();

						// Eight fields per item, the same shape that SupercallPurchaseStatus reads
						// into this cache.
						for(int j=0; j<8; j++) {
							tokens = Regex.Split(psBase.ParseToken(dataStream), ":=");
							rgValues.Add(tokens[0].ToLower(), tokens[1]);
						}

						PurchasedItem purchasedItem = new PurchasedItem();
						purchasedItem.ProcessServerResults(rgValues);
						pic.AddItem(purchasedItem);
					}
				}
				else
					logger.warning("NodeStart not found");
			}

			logger.exiting("SupercallCancelSubscription", "ProcessResponse", bSuccess);
			
			return bSuccess;
		}
		#endregion //Public Interface - ISupportSupercall 
	}
}
