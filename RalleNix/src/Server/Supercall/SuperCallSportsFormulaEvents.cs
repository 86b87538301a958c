/*
 * Requests the Formula event list from the supercall server and loads the reply into the shared
 * sports cache. ConstructURL adds three numbered "SPO" elements through
 * SupercallProxyServer.SupercallURLElement, followed by "events", "all" and the literal text
 * "null". ProcessResponse reads "~"-delimited tokens. An "error" first token is passed to the
 * invalid-login handler and returns false. A "start" token lets FormulaEvents read the rest of the
 * stream and stamps the sports update time.
 */
using System;
using System.Text;
using System.IO;
using RalleNix.Miscellaneous;
using RalleNix.Data;
using RalleNix.Interfaces;

namespace RalleNix.Server.Supercall
{
	public class SuperCallSportsFormulaEvents : ISupportSupercall
	{
		private string Delimiter = "~";
		
		private string ProductID = "SPO";
		private string FeedID = "bs_f1";	
	
		public SuperCallSportsFormulaEvents()
		{
		}

		protected void ConstructP1(StringBuilder sbURL)
		{
			sbURL.Append("events");
		}

		protected void ConstructP2(StringBuilder sbURL)
		{
			sbURL.Append("all");
		}

		protected void ConstructP3(StringBuilder sbURL)
		{
			// The four-letter text "null" is sent as the third value, not an empty element.
			sbURL.Append("null");
		}

		#region ISupportSupercall Members

		public string GetDesc()
		{
			return "Sports Formula Events";
		}

		public string GetCommand()
		{
			// Gives "SPO_bs_f1", shared with the other Formula requests.
			return string.Format("{0}_{1}", ProductID, FeedID);
		}

		public void ConstructURL(int id, StringBuilder sbURL)
		{
			SupercallProxyServer.SupercallURLElement(ProductID, id, 1, sbURL);
			ConstructP1(sbURL);

			SupercallProxyServer.SupercallURLElement(ProductID, id, 2, sbURL);
			ConstructP2(sbURL);

			SupercallProxyServer.SupercallURLElement(ProductID, id, 3, sbURL);
			ConstructP3(sbURL);
		}

		public bool ProcessResponse(Stream dataStream, ProxyServerBase psBase)
		{	
			// Set before the first ParseToken so tokens split on "~".
			psBase.delimiter = Delimiter;
			
			// Read the first token
			string tok = psBase.ParseToken(dataStream);

			// Check to see if there was an error 
			if (tok.IndexOf("error") >= 0)
			{
				Utility.HandleInvalidLogin(tok, psBase);

				return false;
			}
			else if (tok.IndexOf("start") >= 0)
			{
				SportsCache.Instance.FormulaEvents.LoadEvents(dataStream, psBase);

				// Update the Date Updated
				SportsSettings.Instance.DateLastUpdated = System.DateTime.Now;

			}
			// Any other first token is ignored and still counts as success, leaving the cache and
			// update time unchanged.
			return true;
		}
		#endregion
	}
}
