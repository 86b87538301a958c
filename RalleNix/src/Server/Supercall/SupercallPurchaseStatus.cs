/*
 * Rebuilds the PurchasedItemsCache from a purchase status reply. After a success status, the cache
 * is cleared. Then each record, NodeStart plus eight key:=value tokens, becomes a PurchasedItem
 * added through AddItem. A reply without a success status leaves the cache as it was.
 */
using System;
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using RalleNix.Miscellaneous;
using RalleNix.Data;

namespace RalleNix.Server.Supercall {
	public class SupercallPurchaseStatus : Interfaces.ISupportSupercall {
		protected static util.logging.Logger logger = util.logging.LogManager.getLogManager().getLogger("AccountMgmt");

		public String ErrorMsg = String.Empty;

		protected string Delimiter = "!@~";

		protected string ProductID = "PUR";
		protected string FeedID = "status";
		#region Public Interface - ISupportSupercall 
		public SupercallPurchaseStatus() {
		}

		public String GetDesc() { return "Purchase Status"; }

		public String GetCommand() { return String.Format("{0}_{1}", ProductID, FeedID); }

		/// <summary>
		/// Nothing is appended here, so the URL holds only what the caller built.
		/// </summary>
		public void ConstructURL(int id, System.Text.StringBuilder sbURL) { }
			
		public bool ProcessResponse(Stream dataStream, ProxyServerBase psBase) {
			logger.entering("SupercallPurchaseStatus", "ProcessResponse");

			psBase.delimiter = Delimiter;

			String token = psBase.ParseToken(dataStream);
			String[] tokens = System.Text.RegularExpressions.Regex.Split(token, ":=");

			bool bSuccess = false;
			if (tokens[1] == "success") {
				tokens = System.Text.RegularExpressions.Regex.Split(psBase.ParseToken(dataStream), ":=");
				int nRecords = Utility.ParseInteger(tokens[1]);

				// Cleared only after a success status and the count are read;
				// SupercallCancelSubscription instead clears the cache whatever the status.
				RalleNix.Data.PurchasedItemsCache.Instance.ClearCache();
				for (int i = 0; i < nRecords; i++) {
					RalleNix.Data.PurchasedItemsCache pic = RalleNix.Data.PurchasedItemsCache.Instance;

					token = psBase.ParseToken(dataStream); //NodeStart
					// Without NodeStart the record's fields are not read and a warning is logged,
					// but the record still counts toward nRecords.
					if (token.Equals("NodeStart")) {
						Dictionary<string,string> rgValues = new Dictionary<string,string>();

						for(int j=0; j<8; j++) {
							token = psBase.ParseToken(dataStream);
							// Each raw field is logged at config level before splitting. Keys are
							// lower-cased, and a repeated key makes Dictionary.Add throw.
							logger.config(token);

							tokens = Regex.Split(token, ":=");
							rgValues.Add(tokens[0].ToLower(), tokens[1]);
						}

						PurchasedItem purchasedItem = new PurchasedItem();
						purchasedItem.ProcessServerResults(rgValues);
						pic.AddItem(purchasedItem);
					}
					else
						logger.warning("NodeStart not found");
				}

				// Any success status returns true; zero records leaves the cache empty.
				bSuccess = true;
			}		
			logger.exiting("SupercallPurchaseStatus", "ProcessResponse", bSuccess);
			
			return bSuccess;
		}
		#endregion //Public Interface - ISupportSupercall 
	}
}
