/*
 * Requests the NASCAR driver standings from the supercall server and loads the reply into the
 * shared sports cache. ConstructURL adds three numbered "SPO" elements through
 * SupercallProxyServer.SupercallURLElement, followed by "standings", "rank" and the requested
 * count. ProcessResponse reads "~"-delimited tokens. An "error" first token is passed to the
 * invalid-login handler and returns false. On "start", the rest of the stream goes to
 * NASCARDriversRank and the sports update time is stamped.
 */
using System;
using System.Text;
using System.IO;
using RalleNix.Miscellaneous;
using RalleNix.Data;
using RalleNix.Interfaces;

namespace RalleNix.Server.Supercall
{
	public class SuperCallSportsNASCARDriverRankings : ISupportSupercall
	{
		private string Delimiter = "~";
		
		private string ProductID = "SPO";
		private string FeedID = "bs_nascar";

		/// <summary>
		/// Appended unchanged as the third URL value; the constructor always replaces the "20"
		/// default.
		/// </summary>
		private string _numberToReturn = "20";
	
		public SuperCallSportsNASCARDriverRankings(string numberToReturn)
		{
			_numberToReturn = numberToReturn;
		}

		protected void ConstructP1(StringBuilder sbURL)
		{
			sbURL.Append("standings");
		}

		protected void ConstructP2(StringBuilder sbURL)
		{
			sbURL.Append("rank");
		}

		protected void ConstructP3(StringBuilder sbURL)
		{
			sbURL.Append(_numberToReturn);
		}

		#region ISupportSupercall Members

		public string GetDesc()
		{
			return "Sports NASCAR Driver Rankings";
		}

		public string GetCommand()
		{
			// Gives "SPO_bs_nascar", the command shared by the NASCAR requests.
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
			// Set before reading so that ParseToken splits this reply on "~".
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
				SportsCache.Instance.NASCARDriversRank.LoadDrivers(dataStream, psBase);
				
				// Update the Date Updated
				SportsSettings.Instance.DateLastUpdated = System.DateTime.Now;		
			}
			// Any other first token is skipped and still reported as success, without touching the
			// cache or the update time.
			return true;
		}
		#endregion
	}
}
