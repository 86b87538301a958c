/*
 * Requests results for one NASCAR race and stores them in the shared sports cache. ConstructURL
 * adds three numbered "SPO" elements through SupercallProxyServer.SupercallURLElement, followed by
 * "results", the race name and an empty third value. ProcessResponse reads "~"-delimited tokens.
 * An "error" first token is passed to the invalid-login handler and returns false. On "start", a
 * new NASCARRaceResult for this race reads the remaining stream, goes to CacheRaceResult, and the
 * sports update time is stamped.
 */
using System;
using System.Text;
using System.IO;
using RalleNix.Miscellaneous;
using RalleNix.Data;
using RalleNix.Interfaces;

namespace RalleNix.Server.Supercall
{
	public class SuperCallSportsNASCARRaceResults : ISupportSupercall
	{
		private string Delimiter = "~";

		private string ProductID = "SPO";
		private string FeedID = "bs_nascar";
		
		/// <summary>
		/// The name goes into the URL and the result object; the code is only passed to the
		/// NASCARRaceResult built from the reply.
		/// </summary>
		private string _RaceName = string.Empty;
		private string _RaceCode = string.Empty;
	
		public SuperCallSportsNASCARRaceResults(string raceName, string raceCode)
		{
			_RaceCode = raceCode;
			_RaceName = raceName;
		}

		protected void ConstructP1(StringBuilder sbURL)
		{
			sbURL.Append("results");
		}

		protected void ConstructP2(StringBuilder sbURL)
		{
			sbURL.Append(_RaceName);
		}

		/// <summary>
		/// Appends nothing, so the third element is sent with an empty value.
		/// </summary>
		protected void ConstructP3(StringBuilder sbURL)
		{
		}

		#region ISupportSupercall Members

		public string GetDesc()
		{
			return "Sports NASCAR Race Results";
		}

		public string GetCommand()
		{
			// Gives "SPO_bs_nascar", the same command as the other NASCAR requests.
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
				// A new result object is built for each reply and reaches CacheRaceResult only
				// after it has read its rows.
				NASCARRaceResult rr = new NASCARRaceResult(_RaceName, _RaceCode);
				rr.LoadResults(dataStream, psBase);
				SportsCache.Instance.CacheRaceResult(rr);	

				// Update the Date Updated
				SportsSettings.Instance.DateLastUpdated = System.DateTime.Now;
			}
			// A first token with neither "error" nor "start" is ignored and still reported as
			// success.
			return true;
		}
		#endregion
	}
}
