/*
 * Checks the server for a client upgrade and records the result in ExpressSettings. ConstructURL
 * sends a fixed alias and Utility.Version joined by a comma. ProcessResponse reads only the first
 * record: alias, version, url and upgrade status tokens, in that order, and logs each one. When
 * the alias matches, it stores the URL and sets one upgrade flag. It also reads an optional
 * upgradeMessage token if one comes next.
 */
using System;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;

using RalleNix.Miscellaneous;
using RalleNix.Data;

namespace RalleNix.Server.Supercall {
	public class SupercallUpgradeStatus : Interfaces.ISupportSupercall {
		protected static util.logging.Logger logger = util.logging.LogManager.getLogManager().getLogger("AccountMgmt");

		protected string Delimiter = "!@~";

		protected string ProductID = "UPG";
		protected string FeedID = "check";

		public SupercallUpgradeStatus() {	}

		public String GetDesc() { return "Upgrade Status"; }

		public String GetCommand() { return String.Format("{0}_{1}", ProductID, FeedID); }

		public void ConstructURL(int id, System.Text.StringBuilder sbURL) {
			SupercallProxyServer.AccountMgmtURLElement(id, GetCommand(), 1, (StringBuilder) sbURL);
			// The same literal is compared, ignoring case, against the alias in the reply.
			sbURL.Append("DRARODOR,");
			sbURL.Append(Utility.Version);
		}
			
		public bool ProcessResponse(Stream dataStream, ProxyServerBase psBase) {
			logger.entering("SupercallUpgradeStatus", "ProcessResponse");

			psBase.delimiter = Delimiter;

			string token = psBase.ParseToken(dataStream);

			bool bSuccess = false;
			String[] tokens = Regex.Split(token, ":=");
			if (tokens[1] == "success") {
				//Get number of returned objects
				tokens = Regex.Split(psBase.ParseToken(dataStream), ":=");
				int nRecords = Utility.ParseInteger(tokens[1]);

				// Only the first record is examined; any records after it are left unread.
				if (nRecords > 0) {
					token = psBase.ParseToken(dataStream);

					if (token.Equals("NodeStart")) {
						string alias, version, url, upgStatus;

						alias = psBase.ParseToken(dataStream);
						version = psBase.ParseToken(dataStream);
						url = psBase.ParseToken(dataStream);
						upgStatus = psBase.ParseToken(dataStream);

						String[] aliasT, versionT, urlT, upgStatusT;
						aliasT = Regex.Split(alias, ":=");
						versionT = Regex.Split(version, ":=");
						urlT = Regex.Split(url, ":=");
						upgStatusT = Regex.Split(upgStatus, ":=");

						logger.log(util.logging.Level.INFO, "\talias ----- {0}:={1}", new object[] { aliasT[0], aliasT[1] });
						logger.log(util.logging.Level.INFO, "\tversion --- {0}:={1}", new object[] { versionT[0], versionT[1] });
						logger.log(util.logging.Level.INFO, "\turl ------- {0}:={1}", new object[] { urlT[0], urlT[1] });
						logger.log(util.logging.Level.INFO, "\tupgstatus - {0}:={1}", new object[] { upgStatusT[0], upgStatusT[1] });

						// A reply for any other alias stores nothing, yet the method still returns
						// true.
						if (string.Compare(aliasT[1], "DRARODOR", true) == 0) {
							ExpressSettings.UpgradeURL = urlT[1];

							// Exactly one flag is set per matching reply. CRITICAL and OPTIONAL
							// match case-sensitively, so any other value, for example critical in
							// lower case, sets UpgradeRequired.
							if (upgStatusT[1].Equals("CRITICAL")) {
								ExpressSettings.UpgradeCritical = true;
							}
							else if (upgStatusT[1].Equals("OPTIONAL")) {
								ExpressSettings.UpgradeOptional = true;
							}
							else {
								ExpressSettings.UpgradeRequired = true;
							}

							//Read upgrade message if exists
							long lastOutputtedPosition = dataStream.Position;
							// The next token is peeked: the position saved above is restored when
							// the token does not start with upgradeMessage, so the message is
							// optional.
							string um1 = psBase.ParseToken(dataStream);
							if (um1.IndexOf("upgradeMessage") == 0) {
								String[] um1T = Regex.Split(um1, ":=");
								ExpressSettings.UpgradeMessage = um1T[1];

								logger.log(util.logging.Level.INFO, "\tupgmsg ---- {0}:={1}", new object[] { um1T[0], um1T[1] });
							}
							else {
								dataStream.Position = lastOutputtedPosition;
							}
						}
					}
				}
				// Any success status returns true, including zero records or an alias that does
				// not match.
				bSuccess = true;
			}

			logger.exiting("SupercallUpgradeStatus", "ProcessResponse", bSuccess);
			return bSuccess;
		}
	}
}
