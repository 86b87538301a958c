/*
 * Parses the alerts reply into AlertItem objects and appends them to AlertSettings.Instance.Items.
 * After the success check and the record count, each record is a NodeStart token followed by seven
 * key:=value tokens. These are collected into a dictionary with lower-cased keys, which
 * AlertItem.ProcessServerResults consumes.
 */
using System;
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using RalleNix.Miscellaneous;
using RalleNix.Data;

namespace RalleNix.Server.Supercall {
	public class SupercallAlerts : Interfaces.ISupportSupercall {
		protected static util.logging.Logger logger = util.logging.LogManager.getLogManager().getLogger("AccountMgmt");

		protected string Delimiter = "!@~";

		protected string ProductID = "ALRT";
		protected string FeedID = "alerts";
		#region Public Interface - ISupportSupercall 
		public SupercallAlerts() {
		}

		public String GetDesc() { return "Alerts"; }

		public String GetCommand() { return String.Format("{0}_{1}", ProductID, FeedID); }

		/// <summary>
		/// Nothing is appended here, so the URL holds only what the caller built.
		/// </summary>
		public void ConstructURL(int id, System.Text.StringBuilder sbURL) {}

		public bool ProcessResponse(Stream dataStream, ProxyServerBase psBase) {
			logger.entering("SupercallAlerts", "ProcessResponse");

			psBase.delimiter = Delimiter;

			string token = psBase.ParseToken(dataStream);
			
			bool bSuccess = false;

			string[] tokens = Regex.Split(token, ":=");
			if (tokens[1] == "success") {
				tokens = Regex.Split(psBase.ParseToken(dataStream), ":=");
				int nRecords = Utility.ParseInteger(tokens[1]);

				for (int i = 0; i < nRecords; i++) {
					token = psBase.ParseToken(dataStream); //NodeStart
					// If a record does not start with NodeStart, its seven fields are not read,
					// but the record still counts toward nRecords.
					if (token.Equals("NodeStart")) {
						Dictionary<string,string> rgValues = new Dictionary<string,string>();

						for(int j=0; j<7; j++) {
							tokens = Regex.Split(psBase.ParseToken(dataStream), ":=");
							// Keys are lower-cased, so Id and ID collide, and Dictionary.Add
							// throws on the second one.
							rgValues.Add(tokens[0].ToLower(), tokens[1]);
						}

						AlertItem ai = new AlertItem();
						ai.ProcessServerResults(rgValues);
						// The list is not cleared first, so parsing two replies adds both sets of
						// alerts.
						AlertSettings.Instance.Items.Add(ai);
					}
				}

				// Any success status returns true, even when there are zero records.
				bSuccess = true;
			}
			logger.exiting("SupercallAlerts", "ProcessResponse", bSuccess);
			return bSuccess;
		}
		#endregion //Public Interface - ISupportSupercall 
	}
}
