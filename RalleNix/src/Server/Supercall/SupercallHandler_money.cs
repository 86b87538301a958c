/*
 * Two supercall handlers for money data: one fetches market indices, the other the stored stock
 * list, both reading "~"-delimited tokens through ProxyServerBase into MoneySettings.Instance. A
 * reply whose first token holds "error" goes to HandleInvalidLogin and returns false. One holding
 * "start" stamps the update time and reads a count token followed by that many items. Any other
 * first token returns true with nothing changed.
 */
using System;
using System.IO;
using System.Text;

using RalleNix.Data;
using RalleNix.Miscellaneous;

using RalleNix.Interfaces;

namespace RalleNix.Server.Supercall
{
	public class SupercallMoneyIndicies : ISupportSupercall
	{

		protected string Delimiter = "~";
		protected string ProductID = "STI";
		protected string FeedID = "s_i";
		/// <summary>
		/// Maps known index symbols to display names. Unknown ones return an empty string and keep
		/// the Company name parsed from the feed.
		/// </summary>
		private string GetIndicieDescription(string symb)
		{
			switch (symb)
			{
				case ".DJI":
					return "DOW JONES";
				case ".IXIC":
					return "NASDAQ";
				case ".SPX":
					return "S&P 500";
				case ".SPTSX":
					return "S&P/TSX COMP";
				case ".TSE300":
					return "S&P/TSX COMP";
				case ".1804546":
					return "CAC 40";
				case ".1876534":
					return "DAX";
				case ".FTSE100":
					return "FTSE 100";
				case ".1804610":
					return "NIKKEI 225";
			}
			return String.Empty;
		}

		public string GetDesc()
		{
			return "Money Indicies";
		}

		public string GetCommand()
		{
			return string.Format("{0}_{1}", ProductID, FeedID);
		}
		public void ConstructURL(int id, StringBuilder sbURL)
		{
			// Money indicies doesnt have params
		}

		public bool ProcessResponse(Stream dataStream, ProxyServerBase psBase)
		{
			psBase.delimiter = Delimiter;

			string token = psBase.ParseToken(dataStream);

			if (token.IndexOf("error") >= 0)
			{
				Utility.HandleInvalidLogin(token, psBase);
				return false;
			}

			// Get response from stream
			if (token.IndexOf("start") >= 0)
			{
				MoneySettings.Instance.DateLastUpdated = DateTime.Now;

				token = psBase.ParseToken(dataStream);

				int nSymbolCount = 0;

				if (token.IndexOf("indicies-") == 0)
				{
					// Skips the 9 characters of "indicies-" to read the count; a token without
					// that prefix leaves the count at 0.
					nSymbolCount = Utility.ParseInteger(token.Substring(9, token.Length - 9));
				}

				// The stored indices are cleared only when a positive count arrives, so an empty
				// reply keeps the old list.
				if (nSymbolCount > 0)
				{
					MoneySettings.Instance.Indicies.Clear();
				}

				for (int i = 0; i < nSymbolCount; i++)
				{
					// One token is read and discarded before each item, which StockItem then
					// parses from the stream.
					token = psBase.ParseToken(dataStream);

					StockItem item = new StockItem(dataStream, psBase);

					string s = GetIndicieDescription(item.Symbol);
					if (s != String.Empty)
					{
						item.Company = s;
					}

					MoneySettings.Instance.AddIndicie(item);
				}
			}

			return true;
		}

	}

	public class SupercallMoneyStocks : ISupportSupercall
	{
		protected string Delimiter = "~";
		protected string ProductID = "MON";
		protected string FeedID = "s_bl";

		/// <summary>
		/// Appends the stored symbols comma-separated. A symbol without a colon is prefixed with
		/// its country code when one is set, so "ABC" with "US" becomes "US:ABC".
		/// </summary>
		protected void ConstructP1(StringBuilder sbURL)
		{
			int nSize = MoneySettings.Instance.Items.Count;
			for (int i = 0; i < nSize; i++)
			{
				StockItem item = MoneySettings.Instance.Items[i];
				if (i > 0)
				{
					sbURL.Append(",");
				}				
				string symb = item.Symbol;
				if(symb.IndexOf(':') == -1 && item.CountryCode != String.Empty)
				{
					symb = string.Format("{0}:{1}",item.CountryCode,item.Symbol);
				}
				sbURL.Append(symb);
			}
		}

		public string GetDesc()
		{
			return "Money Stocks";
		}

		public string GetCommand()
		{
			return string.Format("{0}_{1}", ProductID, FeedID);
		}
		public void ConstructURL(int id, StringBuilder sbURL)
		{
			SupercallProxyServer.SupercallURLElement(ProductID, id, 1, sbURL);
			ConstructP1(sbURL);
		}

		public bool ProcessResponse(Stream dataStream, ProxyServerBase psBase)
		{
			psBase.delimiter = Delimiter;

			string token = psBase.ParseToken(dataStream);

			if (token.IndexOf("error") >= 0)
			{
				Utility.HandleInvalidLogin(token, psBase);
				return false;
			}

			// Get response from stream
			if (token.IndexOf("start") >= 0)
			{
				MoneySettings.Instance.DateLastUpdated = DateTime.Now;

				token = psBase.ParseToken(dataStream);

				int nSymbolCount = 0;

				if (token.IndexOf("symbols-") == 0)
				{
					nSymbolCount = Utility.ParseInteger(token.Substring(8, token.Length - 8));
				}

				// Results are copied by position into the existing Items, relying on the reply
				// listing symbols in the order ConstructP1 sent them. Items past the end of that
				// list are parsed and dropped.
				for (int i = 0; i < nSymbolCount; i++)
				{
					token = psBase.ParseToken(dataStream);

					StockItem item = new StockItem(dataStream, psBase);
					if (i < MoneySettings.Instance.Items.Count)
					{
						MoneySettings.Instance.Items[i].Copy(item);
					}
				}
			}

			return true;
		}

	} // end of SupercallMoneyStocks class

}
