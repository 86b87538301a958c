/*
 * Stores the money channel's settings (news category toggles, the user's stock list and market
 * indices) in one instance that loads from a cache file on first access. InternalGetPreferences
 * turns these settings into key:=value lines, and UpdateAll adds stock, index and news requests to
 * a supercall proxy. Serialize writes the date, flags, indices, stocks and the French business
 * news flag in that order. Deserialize reads that layout according to the version, uses a shorter
 * on-demand layout when ExpressSettings.LoadOndemand is set, and falls back to defaults plus a
 * server preference request if reading throws.
 */
using System;
using System.Collections.Generic;
using RalleNix.Server.Supercall;
using RalleNix.Miscellaneous;
using System.IO;
using RalleNix.Interfaces;
using RalleNix.util.logging;

namespace RalleNix.Data
{
	public class MoneySettings : ISerializable
	{
		/// <summary>
		/// Set after the first load attempt, whether or not it succeeded. InternalSaveToCache skips
		/// saving until it is set.
		/// </summary>
		protected bool LoadedFromCache = false;
		public bool MarketNews = true;
		public bool BusinessNews = true;
        public bool BusinessNewsFR = false;
        public bool BurnsNews = true;
		public DateTime DateLastUpdated = DateTime.MinValue;
		public string TickerString
		{
			get
			{
				return _TickerString;
			}
			set
			{
				_TickerString = value;
			}
		}
		public List<StockItem> Indicies
		{
			get
			{
				return _Indicies;
			}
			set
			{
				_Indicies = value;
			}
		}
		public List<StockItem> Items
		{
			get
			{
				return _Items;
			}
			set
			{
				_Items = value;
			}
		}
		public bool AutoUpdatePortfolio = false;
		private string _TickerString = string.Empty;
		private List<StockItem> _Indicies = new List<StockItem>();
		private List<StockItem> _Items = new List<StockItem>();
		private static MoneySettings _SingleInstance;
		public static MoneySettings Instance
		{
			get
			{
				if (_SingleInstance == null)
				{
					_SingleInstance = new MoneySettings();
					_SingleInstance.LoadFromCache();
				}
				return _SingleInstance;
			}
		}

		protected MoneySettings()
		{
		}

		/// <summary>
		/// Only empties the index list. Called when no cache loads, when no indices were read, and
		/// after a failed read.
		/// </summary>
		protected void AddDefaults()
		{
			_Indicies.Clear();
		}

		/// <summary>
		/// A symbol already present (ignoring case) is updated in place through Copy; otherwise the
		/// item is appended.
		/// </summary>
		public void AddIndicie(StockItem item)
		{
			if (IndicieExists(item.Symbol))
			{
				StockItem si = GetIndicieItem(item.Symbol);
				si.Copy(item);
			}
			else
			{
				_Indicies.Add(item);
			}
		}

		/// <summary>
		/// Saves and drops the instance, so the next Instance access reloads from cache.
		/// </summary>
		public static void Unload()
		{
			if (_SingleInstance != null)
			{
				_SingleInstance.InternalSaveToCache();
				_SingleInstance = null;
			}
		}

		public static List<string> GetPreferences()
		{
			return Instance.InternalGetPreferences();
		}

		/// <summary>
		/// Example: stocks AAA and BBB with only MarketNews and BusinessNews on give pref:=MONEY,
		/// symbol:=2, sym:=AAA, sym:=BBB, categories:=2, cat:=BUSINESS, cat:=MARKET.
		/// </summary>
		protected List<string> InternalGetPreferences()
		{
			List<string> ret = new List<string>();
			int iNum = Items.Count;

			ret.Add("pref:=MONEY");
			ret.Add(string.Format("symbol:={0}", iNum));
			for (int i = 0; i < iNum; i++)
			{
				ret.Add(string.Format("sym:={0}", _Items[i].Symbol));
			}

			// The category count is written before the cat lines, so these checks and the ones
			// below must cover the same four flags.
			iNum = 0;
			if (BurnsNews)
            {
                iNum++;
            }
			if (BusinessNews)
			{
				iNum++;
			}
			if (BusinessNewsFR)
			{
				iNum++;
			}
			if (MarketNews)
			{
				iNum++;
			}
			ret.Add(string.Format("categories:={0}", iNum));
			if (BusinessNews)
			{
				ret.Add("cat:=BUSINESS");
			}
			if (BusinessNewsFR)
			{
				ret.Add("cat:=BUSINESS-CA-FR");
			}
			if (BurnsNews)
            {
                ret.Add("cat:=BURNS");
            }
			if (MarketNews)
			{
				ret.Add("cat:=MARKET");
			}
			return ret;
		}

		/// <summary>
		/// Comma-joined with no spaces, for example "AAA,BBB"; empty when there are no stocks.
		/// </summary>
		public string GetSymbolList()
		{
			string ret = string.Empty;
			for (int i = 0; i < Items.Count; i++)
			{
				if (ret.Length > 0)
				{
					ret += ",";
				}
				ret += Items[i].Symbol;
			}
			return ret;
		}

		/// <summary>
		/// Returns true if our stocks need to be updated
		/// </summary>
		public bool StocksNeedUpdate
		{
			get
			{
				if (AutoUpdatePortfolio || ChannelManagement.NewTrialStarted("MONEY"))
				{
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Returns true if the specified stock item exists in our stock items
		/// </summary>
		/// <param name="item">StockItem with the symbol and company name that should be checked.</param>
		/// <returns>true if the specified stock item exists in our stock items</returns>
		public bool StockItemExists(StockItem item)
		{
			// Symbol and company must both match, ignoring case; the string overload checks the
			// symbol only.
			for (int i = 0; i < _Items.Count; i++)
			{
				if (string.Compare(_Items[i].Symbol, item.Symbol, true) == 0 && string.Compare(_Items[i].Company, item.Company, true) == 0)
				{
					return true;
				}
			}
			return false;
		}

		public bool StockItemExists(string Symbol)
		{
			for (int i = 0; i < _Items.Count; i++)
			{
				if (string.Compare(_Items[i].Symbol, Symbol, true) == 0)
				{
					return true;
				}
			}
			return false;
		}

		public bool IndicieExists(string Symbol)
		{
			for (int i = 0; i < _Indicies.Count; i++)
			{
				if (string.Compare(_Indicies[i].Symbol, Symbol, true) == 0)
				{
					return true;
				}
			}
			return false;
		}

		public StockItem GetIndicieItem(string Symbol)
		{
			for (int i = 0; i < _Indicies.Count; i++)
			{
				StockItem fItem = _Indicies[i];
				if (string.Compare(fItem.Symbol, Symbol, true) == 0)
				{
					return fItem;
				}
			}
			return null;
		}

		public StockItem GetStockItem(string Symbol)
		{
			for (int i = 0; i < _Items.Count; i++)
			{
				StockItem fItem = _Items[i];
				if (string.Compare(fItem.Symbol, Symbol, true) == 0)
				{
					return fItem;
				}
			}
			return null;
		}

		public StockItem GetStockItem(StockItem item)
		{
			for (int i = 0; i < _Items.Count; i++)
			{
				StockItem fItem = _Items[i];
				if (string.Compare(fItem.Symbol, item.Symbol, true) == 0
					&& string.Compare(fItem.Company, item.Company, true) == 0)
				{
					return fItem;
				}
			}
			return null;
		}

		protected bool LoadFromCache()
		{
			bool ret = true;
			// The flag is set even when loading fails, so a later save writes this instance's
			// current state to the cache file.
			if (!LoadedFromCache)
			{
				Logger.global.info("MoneySettings.LoadFromCache()");
				CacheFileTool cft = new CacheFileTool(CacheFileTool.CalcCacheFileName("money"));
				ret = cft.Load(this);
				if (!ret)
				{
					AddDefaults();
				}
				LoadedFromCache = true;
			}
			return ret;
		}

		public static bool SaveToCache()
		{
			if (_SingleInstance != null)
			{
				return _SingleInstance.InternalSaveToCache();
			}
			return false;
		}

		protected bool InternalSaveToCache()
		{
			bool ret = false;
			if (LoadedFromCache)
			{
				Logger.global.info("MoneySettings.LoadFromCache()");
				CacheFileTool cft = new CacheFileTool(CacheFileTool.CalcCacheFileName("money"));
				ret = cft.Save(this);
				// On smartphones, saving also passes Constants.guidHomeStocks to
				// Utility.SHOnPluginDataChange.
				if (Configuration.IsSmartphone)
				{
					Utility.SHOnPluginDataChange(ref Constants.guidHomeStocks);
				}
			}
			return ret;
		}

		public void UpdateAll(SupercallProxyServer ps)
		{
			// Stocks are requested only when the channel may update and the list is not empty. The
			// index, news and hot-stock requests are added in every case.
			if (ChannelManagement.CanUpdate("MONEY"))
			{
				//update stocks
				if (Instance.Items.Count > 0)
				{
					ps.Items.Add(new SupercallMoneyStocks());
				}
			}

			ps.Items.Add(new SupercallMoneyIndicies());

            ps.Items.Add(new SupercallMoneyAPNews());
            ps.Items.Add(new SupercallMoneyUClickNews());
			ps.Items.Add(new SupercallMoneyHotStocks());
		}

		/// <summary>
		/// Used to request preferences from the server
		/// </summary>
		void RequestPreferences()
		{
			SupercallProxyServer ps = new SupercallProxyServer(true);
			ps.Items.Add(new SupercallDefaultPreferences("MONEY", false));
			ps.Process(false);
			ps.ProcessResponse();
		}

		#region ISerializable Members

		/// <summary>
		/// Shorter layout: a file-time date, the stock count and stocks, then exactly three
		/// indices; the news flags are not read. An exception returns false and leaves
		/// LoadedFromCache unchanged.
		/// </summary>
		public bool DeserializeOndemand(BinaryReader reader)
		{
			try
			{
				DateLastUpdated = DateTime.FromFileTime(reader.ReadInt64());

				//stock items
				int iSize = reader.ReadInt32();
				for (int i = 0; i < iSize; i++)
				{
					_Items.Add(new StockItem(reader, string.Empty));
				}

				//indicies
				for (int i = 0; i < 3; i++)
				{
					_Indicies.Add(new StockItem(reader, string.Empty));
				}
			}
			catch
			{
				return false;
			}
			LoadedFromCache = true;
			return true;
		}

		/// <summary>
		/// BusinessNewsFR is written last, and Deserialize tolerates its absence.
		/// </summary>
		public bool Serialize(BinaryWriter writer)
		{
			writer.Write(DateLastUpdated.Ticks);
			writer.Write(MarketNews);
			writer.Write(BusinessNews);
			writer.Write(BurnsNews);
			writer.Write(AutoUpdatePortfolio);

			//indicies
			writer.Write(_Indicies.Count);
			for (int i = 0; i < _Indicies.Count; i++)
			{
				_Indicies[i].Serialize(writer);
			}

			//stock items
			writer.Write(_Items.Count);
			for (int i = 0; i < _Items.Count; i++)
			{
				_Items[i].Serialize(writer);
			}

			writer.Write(this.BusinessNewsFR);

			return true;
		}

		public bool Deserialize(BinaryReader reader, string version)
		{
			if (ExpressSettings.LoadOndemand)
			{
				return DeserializeOndemand(reader);
			}

			try
			{
				double dVersion = Utility.ParseDouble(version);
				DateLastUpdated = new DateTime(reader.ReadInt64());
				MarketNews = reader.ReadBoolean();
				BusinessNews = reader.ReadBoolean();
				BurnsNews = reader.ReadBoolean();
				AutoUpdatePortfolio = reader.ReadBoolean();

				// Before version 4.25 the index count is not stored and three are assumed. For
				// example, "4.2" reads three and "4.25" reads the stored count.
				int iIndNum = 3;
				if (dVersion >= 4.25)
				{
					iIndNum = reader.ReadInt32();
				}

				for (int i = 0; i < iIndNum; i++)
				{
					_Indicies.Add(new StockItem(reader, version));
				}

				//stock items
				int iNum = reader.ReadInt32();
				for (int i = 0; i < iNum; i++)
				{
					_Items.Add(new StockItem(reader, version));
				}

				if (_Indicies.Count == 0)
				{
					AddDefaults();
				}
				// If the trailing flag is missing, the exception is ignored and the current value
				// is kept.
				try
				{
					BusinessNewsFR = reader.ReadBoolean();
				}
				catch { }
			}
			catch
			{
				// After any read failure the news flags return to defaults, stocks and indices are
				// emptied, and preferences are requested from the server; the method still returns
				// true.
				Logger.global.warning("MoneySettings.Deserialize exception");
				MarketNews = true;
				BusinessNews = true;
				BurnsNews = true;
				AutoUpdatePortfolio = false;
				Items.Clear();
				AddDefaults();
				RequestPreferences();
			}

			return true;
		}

		#endregion
	}
}
