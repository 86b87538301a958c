/*
 * Replaces PremiumSettings.Instance.Items with the premium items from a success reply. Each record
 * is NodeStart followed by nine tokens. Tokens that split into exactly two parts become dictionary
 * entries with lower-cased keys, which PremiumItem.ProcessServerResults turns into an item.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;
using System.Text;

using RalleNix.Miscellaneous;
using RalleNix.Data;


namespace RalleNix.Server.Supercall {
	public class SupercallPremiumPurchaseInfo : Interfaces.ISupportSupercall {
		protected static util.logging.Logger logger = util.logging.LogManager.getLogManager().getLogger("AccountMgmt");

		protected string Delimiter = "!@~";

		protected string ProductID = "CAT";
		protected string FeedID = "premium";

		public SupercallPremiumPurchaseInfo() {
		}

		public String GetDesc() { return "Premium Purchase Info"; }

		public String GetCommand() { return String.Format("{0}_{1}", ProductID, FeedID); }

		public void ConstructURL(int id, System.Text.StringBuilder sbURL) {
			SupercallProxyServer.AccountMgmtURLElement(id, GetCommand(), 1, (StringBuilder) sbURL);
			sbURL.Append("m");

		}

		public bool ProcessResponse(Stream dataStream, ProxyServerBase psBase) {
			logger.entering("SupercallPremiumPurchaseInfo", "ProcessResponse");
			
			psBase.delimiter = Delimiter;

			String token = psBase.ParseToken(dataStream);
			bool bSuccess = false;

			String[] tokens = Regex.Split(token, ":=");
			if (tokens[1] == "success") {
				// Cleared only on success, so a failed reply keeps the previous list.
				PremiumSettings.Instance.Items.Clear();

				tokens = Regex.Split(psBase.ParseToken(dataStream), ":=");
				int nRecords = Utility.ParseInteger(tokens[1]);

				for (int i = 0; i < nRecords; i++) {
					token = psBase.ParseToken(dataStream); //NodeStart

					if (token.Equals("NodeStart")) {
						Dictionary<string,string> rgValues = new Dictionary<string,string>();

						// Nine tokens are always consumed per record, whether or not they are
						// stored.
						for(int j=0; j<9; j++) {
							tokens = Regex.Split(psBase.ParseToken(dataStream), ":=");
							// An upper bound of 1 means exactly two parts. a:=b is kept, while a
							// (one part) or a:=b:=c (three) is dropped but still counts toward the
							// nine.
							if (tokens.GetUpperBound(0) == 1)
								rgValues.Add(tokens[0].ToLower(), tokens[1]);
						}

						PremiumItem pi = new PremiumItem();
						pi.ProcessServerResults(rgValues);
						PremiumSettings.Instance.Items.Add(pi);

						logger.config(pi.ToString());
					}
				}

				// A success with zero records returns true and leaves the list empty.
				bSuccess = true;
			}
			logger.exiting("SupercallPremiumPurchaseInfo", "ProcessResponse", bSuccess);
			return bSuccess;
		}
	}
}
