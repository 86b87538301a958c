/*
 * Either fetches or saves per-channel preference lists; the constructor's bSave flag sets FeedID
 * to save or get. For get, the URL carries the comma-separated alias string. For save, it carries
 * every stored preference of each alias, each followed by the delimiter. After a successful get,
 * ProcessResponse groups the tokens that follow each pref:=alias token and passes each group to
 * ChannelManagement.UpdateChannelPreferences. An error reply shows its message in a message box.
 */
using System;
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using RalleNix.Miscellaneous;
using RalleNix.Data;

namespace RalleNix.Server.Supercall {
	public class SupercallDefaultPreferences : Interfaces.ISupportSupercall {
		protected static util.logging.Logger logger = util.logging.LogManager.getLogManager().getLogger("AccountMgmt");

		protected string Delimiter = "!@~";

		protected string ProductID = "PREF";
		protected string FeedID = "get";

		/// <summary>
		/// The raw comma-separated string, sent unchanged on a get.
		/// </summary>
		protected string ChannelAliases = String.Empty;
		protected List<String> AliasList = new List<String>();

		public SupercallDefaultPreferences(String aliases, bool bSave) {
			ChannelAliases = aliases;
			
			if (bSave)
				FeedID = "save";
			else
				FeedID = "get";

			// For example, a,b gives AliasList [a, b]. An empty string leaves the list empty, so a
			// save sends no preferences.
			if (aliases != String.Empty) {
				String[] tokens = aliases.Split(',');
				foreach (String token in tokens)
					AliasList.Add(token);
			}		
		}

		public String GetDesc() { return "Default Preferences"; }

		public String GetCommand() { return String.Format("{0}_{1}", ProductID, FeedID); }

		protected void ConstructP1(System.Text.StringBuilder sbURL) {
			if (FeedID == "get") {
				sbURL.Append(ChannelAliases);
			}
			else {
				// Aliases with no stored preferences, or a null list, add nothing to the URL.
				foreach (String alias in AliasList) {
					List<String> rgPref = ChannelManagement.GetChannelPreferences(alias);
					if (rgPref != null && rgPref.Count > 0) {
						foreach (string pref in rgPref) {
							// Every preference is followed by the delimiter, the last one
							// included, so two preferences look like p1!@~p2!@~.
							sbURL.Append(pref);
							sbURL.Append(Delimiter);
						}
					}
				}
			}
		}

		public void ConstructURL(int id, System.Text.StringBuilder sbURL) {
			SupercallProxyServer.AccountMgmtURLElement(id, GetCommand(), 1, sbURL);
			ConstructP1(sbURL);
		}

		public bool ProcessResponse(System.IO.Stream dataStream, ProxyServerBase psBase) {
			logger.entering("SupercallDefaultPreferences", "ProcessResponse");

			psBase.delimiter = Delimiter;

			String token = psBase.ParseToken(dataStream);

			bool bSuccess = false;

			String[] tokens = Regex.Split(token, ":=");
			if (tokens[1] == "success") {
				bSuccess = true;

				// A successful save returns true without reading past the status token.
				if (FeedID == "get") {
					List<string> rgPref = new List<string>();
					string alias = string.Empty;
					
					tokens = Regex.Split(psBase.ParseToken(dataStream), ":=");
					int nRecords = Utility.ParseInteger(tokens[1]);

					// Only the first NodeStart is read here. The inner loop stops on each later
					// NodeStart, so each pass of the for loop finds token already holding it.
					token = psBase.ParseToken(dataStream); //NodeStart
					for (int i = 0; i < nRecords; i++) {
						// Flushes the previous pass's group under its alias before a new one is
						// collected; the last group is flushed after the loop.
						if (rgPref.Count > 0) {
							ChannelManagement.UpdateChannelPreferences(alias, rgPref);
							rgPref.Clear();
						}

						if (token.Equals("NodeStart")) {
							token = psBase.ParseToken(dataStream);
							logger.info(token);

							tokens = Regex.Split(token, ":=");
							if (tokens[0].Equals("pref")) {
								// The position just after the pref token. If a token starting with
								// </ appears, the stream is rewound to here and the group
								// collected so far is kept.
								long lastOutputtedPosition = dataStream.Position;
								alias = tokens[1];
								while (true) {
									token = psBase.ParseToken(dataStream);
									if (token.Equals("NodeStart")) {
										break;
									}
									else if (token.IndexOf("</") == 0) {
										dataStream.Position = lastOutputtedPosition;
										break;
									}
									else
										rgPref.Add(token);
								}
							}
						}
						else
							logger.warning("NodeStart not found");

					}

					// Flushes the final group; an alias whose group is empty never reaches
					// UpdateChannelPreferences.
					if (rgPref.Count > 0) {
						ChannelManagement.UpdateChannelPreferences(alias, rgPref);
						rgPref.Clear();
					}
				}
				
			}
			else if (tokens[1] == "error") {
				// The error text is the value of the third token after the status; the status node
				// and NodeStart before it are read only to skip them.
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
				logger.warning(token);
			}

			logger.exiting("SupercallDefaultPreferences", "ProcessResponse", bSuccess);
			return bSuccess;
		}
	}
}
