/*
 * Requests results for one Formula race and stores them in the shared sports cache. ConstructURL
 * adds three numbered "SPO" elements through SupercallProxyServer.SupercallURLElement, followed by
 * "results", the race name and an empty third value. ProcessResponse reads "~"-delimited tokens.
 * An "error" first token goes to the invalid-login handler and returns false. On "start", a new
 * FormulaRaceResult for this race reads the remaining stream, is handed to the cache, and the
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
	public class SuperCallSportsFormulaRaceResults : ISupportSupercall
	{
		private string Delimiter = "~";
	
		private string ProductID = "SPO";
		private string FeedID = "bs_f1";
		
		/// <summary>
		/// The name goes into the URL and the result object; the code is only passed to the
		/// FormulaRaceResult built from the reply.
		/// </summary>
		private string _RaceName = string.Empty;
		private string _RaceCode = string.Empty;

		public SuperCallSportsFormulaRaceResults(string raceName, string raceCode)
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
			return "Sports Formula Race Results";
		}

		public string GetCommand()
		{
			// Gives "SPO_bs_f1", the same command as the other Formula requests.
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
				// A new result object is built for each reply and reaches CacheFormulaRaceResult
				// only after it has read its rows.
				FormulaRaceResult rr = new FormulaRaceResult(_RaceName, _RaceCode);
				rr.LoadResults(dataStream, psBase);
				SportsCache.Instance.CacheFormulaRaceResult(rr);	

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
