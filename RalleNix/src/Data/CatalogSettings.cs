/*
 * Keeps the product catalog (items and categories) in one lazily created instance that loads from
 * a cache file on first access and refreshes itself on a timer. LoadFromCache reads the file once,
 * then either queues an immediate UpdateNow through RefreshContent or schedules UpdateNow for the
 * stored next-run time. UpdateNow fetches through a CatalogProxyServer, moves the next run to the
 * start of the following day, saves when the response is processed and schedules itself again. The
 * bUpdatingNow flag keeps NeedsUpdating false and stops RefreshContent from queuing a second
 * update while one is pending. Items, the next-run ticks and categories are written in a fixed
 * order, and readers skip fields that the version string says are absent.
 */
using System;
using System.Collections.Generic;
using RalleNix.Miscellaneous;
using System.IO;
using RalleNix.Interfaces;
using RalleNix.Server;
using RalleNix.util.logging;

namespace RalleNix.Data
{
	/// <summary>
	/// Category entry whose ID is matched against CatalogItem.Category. Only ID, Description and
	/// NumItems are persisted.
	/// </summary>
	public class CatalogCategory : ISerializable
	{
		public String Description = string.Empty;
		public String ID = string.Empty;
		public int NumItems;
		/// <summary>
		/// Cached result for ProductsVerified. Once it is true the getter stops rescanning, but
		/// while it is false every read scans the catalog's items again.
		/// </summary>
		public bool _ProductsVerified;
		public bool ProductsVerified
		{
			get
			{
				if (!_ProductsVerified)
				{
					// Goes through CatalogSettings.Instance, so reading this property can create
					// and load the catalog if it does not exist yet.
					List<CatalogItem> items = CatalogSettings.Instance.GetItemsByCategory(ID);
					if (items.Count > 0)
					{
						_ProductsVerified = true;
					}
				}
				return _ProductsVerified;
			}
		}

		#region ISerializable Members
		/// <summary>
		/// Field order must match Deserialize. The verification flag is not written, so it starts
		/// false after loading.
		/// </summary>
		public bool Serialize(BinaryWriter writer)
		{
			writer.Write(ID);
			writer.Write(Description);
			writer.Write(NumItems);
			return true;
		}

		public bool Deserialize(BinaryReader reader, string version)
		{
			ID = reader.ReadString();
			Description = reader.ReadString();
			NumItems = reader.ReadInt32();
			return true;
		}
		#endregion
	}

	/// <summary>
	/// Catalog product whose price and flags are stored as text. The Y/N fields and the
	/// comma-separated POptions are interpreted by the properties below.
	/// </summary>
	public class CatalogItem : ISerializable
	{
		public String ID = string.Empty;
        public String Name = string.Empty;
		public String Description = string.Empty;
        public String Category = string.Empty;
		public String Price = string.Empty;
		public String PType = string.Empty;
		public String POptions = string.Empty;
		public String HasImage = string.Empty;
		public String Featured = string.Empty;
		public string ShortName = string.Empty;
		public string _RequireEmail = string.Empty;
		public string _RequireShipping = string.Empty;
		public string PUrl = string.Empty;
		public System.Drawing.Bitmap Icon;
		/// <summary>
		/// Image request created by CreateImageRequest and then reused; the Image property reads
		/// its picture from it.
		/// </summary>
		private CatalogProxyServer ps = null;

		/// <summary>
		/// Every call after the first returns the same proxy. Its ProductID is copied from ID at
		/// creation, so a later change to ID is not seen.
		/// </summary>
		public ProxyServerBase CreateImageRequest()
		{
			if (ps == null)
			{
				ps = new CatalogProxyServer();
				ps.ProductID = ID;
				ps.Command = "image";
			}
			return ps;
		}

		/// <summary>
		/// Unlike the image request, this builds a new proxy on each call.
		/// </summary>
		public ProxyServerBase CreateFreeDownloadRequest(string filename)
		{
			return new FreeDownloadProxyServer(ID, filename);
		}

		/// <summary>
		/// Null until CreateImageRequest has been called.
		/// </summary>
		public System.Drawing.Image Image
		{
			get
			{
				if (ps != null)
				{
					return ps.Image;
				}
				return null;
			}
		}

		public bool RequireEmail
		{
			get
			{
				// The comparison ignores case, so "y" and "Y" both count; empty or any other value
				// means false.
				return _RequireEmail.Equals("Y", StringComparison.OrdinalIgnoreCase);
			}
		}

		public bool RequireShipping
		{
			get
			{
				return _RequireShipping.Equals("Y", StringComparison.OrdinalIgnoreCase);
			}
		}

		public bool IsFree
		{
			get
			{
				// Price is text and is parsed here; for example "0.00" parses to 0, so the item
				// counts as free.
				float fPrice = Utility.ParseFloat(Price);
				return fPrice == 0;
			}
		}

		//CC
		public bool AllowCreditCardPurchase
		{
			get
			{
				bool ret = false;
				string[] sParts;

				// Tokens are matched exactly and with case, so "CC,CB" enables both options, while
				// "cc" or " CC" (with a leading space) does not.
				sParts = this.POptions.Split(new char[] { ',' });
				foreach (string sPart in sParts)
				{
					if (sPart.Equals("CC"))
					{
						ret = true;
						break;
					}
				}
				return ret;
			}
		}

		public bool AllowCarrierBillPurchase
		{
			get
			{
				bool ret = false;
				string[] sParts;

				// Same exact token scan as AllowCreditCardPurchase, looking for CB.
				sParts = this.POptions.Split(new char[] { ',' });
				foreach (string sPart in sParts)
				{
					if (sPart.Equals("CB"))
					{
						ret = true;
						break;
					}
				}
				return ret;
			}
		}

		#region ISerializable Members
		/// <summary>
		/// Must stay in the order Deserialize reads. The two require flags and PUrl come last
		/// because older files lack them.
		/// </summary>
		public bool Serialize(BinaryWriter writer)
		{
			writer.Write(ID);
			writer.Write(Name);
			writer.Write(Description);
			writer.Write(Category);
			writer.Write(Price);
			writer.Write(PType);
			writer.Write(POptions);
			writer.Write(HasImage);
			writer.Write(Featured);
			Utility.SerializeBitmap(writer, Icon);
			writer.Write(ShortName);
			writer.Write(_RequireEmail);
			writer.Write(_RequireShipping);
			writer.Write(PUrl);
			return true;
		}

		public bool Deserialize(BinaryReader reader, string version)
		{
			float fVer = Utility.ParseFloat(version);

			ID = reader.ReadString();
            Name = reader.ReadString();
			Description = reader.ReadString();
            Category = reader.ReadString();
			Price = reader.ReadString();
			PType = reader.ReadString();
			POptions = reader.ReadString();
			HasImage = reader.ReadString();
			Featured = reader.ReadString();
			Icon = Utility.DeserializeBitmap(reader);
			ShortName = reader.ReadString();
			// Files below version 3.2 end the item after ShortName, so both require flags keep
			// their empty defaults and read as false. For example, "3.1" skips these reads, and
			// "4" reads them and also PUrl.
			if (fVer >= 3.2)
			{
				_RequireEmail = reader.ReadString();
				_RequireShipping = reader.ReadString();
			}
			if (fVer >= 4)
			{
				PUrl = reader.ReadString();
			}
			return true;
		}
		#endregion
	}

	public class CatalogSettings : ISerializable
	{
		/// <summary>
		/// Set only when cft.Load does not throw. InternalSaveToCache writes nothing while it is
		/// false.
		/// </summary>
		private bool LoadedFromCache = false;
		public List<CatalogItem> Items = new List<CatalogItem>();
		public List<CatalogCategory> Categories = new List<CatalogCategory>();

		/// <summary>
		/// NeedsUpdating compares the current time against this value; MinValue makes the next
		/// check due at once.
		/// </summary>
		private DateTime dtNextRun = DateTime.MinValue;
		private static CatalogSettings _SingleInstance;
		/// <summary>
		/// First access also loads the cache, which can queue an update task.
		/// </summary>
		public static CatalogSettings Instance
		{
			get
			{
				if (_SingleInstance == null)
				{
					_SingleInstance = new CatalogSettings();
					_SingleInstance.LoadFromCache(false);
				}
				return _SingleInstance;
			}
		}

		protected CatalogSettings()
		{
		}

		/// <summary>
		/// Saves the catalog, then drops the instance so the next Instance access reloads from the
		/// cache file.
		/// </summary>
		public static void Unload()
		{
			if (_SingleInstance != null)
			{
				_SingleInstance.InternalSaveToCache();
				_SingleInstance = null;
			}
		}

		public static ProxyServerBase CreateUpdateRequest()
		{
			return new CatalogProxyServer();
		}

		/// <summary>
		/// Exact, case-sensitive match on Category; an unknown category gives 0.
		/// </summary>
		public int GetCategoryItemCount(string category)
		{
			int iRet = 0;
			for (int i = 0; i < Items.Count; i++)
			{
				CatalogItem item = Items[i];
				if (item.Category.Equals(category))
				{
					iRet++;
				}
			}
			return iRet;
		}

		private bool bUpdatingNow = false;

		/// <summary>
		/// Only the numeric references for ! and ' are turned into plain characters. No check is
		/// made for an existing item with the same ID, and GetItemByID returns the first match.
		/// </summary>
		public void AddItem(CatalogItem item)
		{
			//set the item name
			item.Name = item.Name.Replace("&#33;", "!");
			item.Name = item.Name.Replace("&#39;", "'");

			item.Description = item.Description.Replace("&#33;", "!");
			item.Description = item.Description.Replace("&#39;", "'");
		
			Items.Add(item);
		}

		public CatalogItem GetItemByID(string catID)
		{
			for (int i = 0; i < Items.Count; i++)
			{
				CatalogItem item = Items[i];
				if (item.ID.Equals(catID))
				{
					return item;
				}
			}
			return null;
		}

		public List<CatalogItem> GetItemsByCategory(string category)
		{
			List<CatalogItem> ret = new List<CatalogItem>(20);
			for (int i = 0; i < Items.Count; i++)
			{
				CatalogItem item = Items[i];
				if (item.Category.Equals(category))
				{
					ret.Add(item);
				}
			}
			return ret;
		}

		/// <summary>
		/// Featured must be exactly "Y" (case matters, unlike RequireEmail), and an item without an
		/// icon is left out.
		/// </summary>
		public List<CatalogItem> GetFeaturedItems()
		{
			List<CatalogItem> ret = new List<CatalogItem>(6);
			for (int i = 0; i < Items.Count; i++)
			{
				CatalogItem item = Items[i];
				if (item.Featured.Equals("Y")
					&& item.Icon != null)
				{
					ret.Add(item);
				}
			}
			return ret;
		}

		/// <summary>
		/// Takes categories whose ID parses to 1 through 8; tiles 2 and 3 use 9–16 and 17–24. For
		/// example, ID "12" falls in tile 2 and "25" in no tile.
		/// </summary>
		public List<CatalogCategory> GetTile1Categories()
		{
			List<CatalogCategory> ret = new List<CatalogCategory>(8);
			int iNum = Categories.Count;
			for (int i = 0; i < iNum; i++)
			{
				CatalogCategory cc = Categories[i];
				int ID = Utility.ParseInteger(cc.ID);
				if (ID >= 1 && ID <= 8)
				{
					// A category with no items yet is skipped here and checked again on the next
					// call.
					if (cc.ProductsVerified)
					{
						ret.Add(cc);
					}
				}
			}
			return ret;
		}

		public List<CatalogCategory> GetTile2Categories()
		{
			List<CatalogCategory> ret = new List<CatalogCategory>(8);
			int iNum = Categories.Count;
			for (int i = 0; i < iNum; i++)
			{
				CatalogCategory cc = Categories[i];
				int ID = Utility.ParseInteger(cc.ID);
				if (ID >= 9 && ID <= 16)
				{
					if (cc.ProductsVerified)
					{
						ret.Add(cc);
					}
				}
			}
			return ret;
		}

		public List<CatalogCategory> GetTile3Categories()
		{
			List<CatalogCategory> ret = new List<CatalogCategory>(8);
			int iNum = Categories.Count;
			for (int i = 0; i < iNum; i++)
			{
				CatalogCategory cc = Categories[i];
				int ID = Utility.ParseInteger(cc.ID);
				if (ID >= 17 && ID <= 24)
				{
					if (cc.ProductsVerified)
					{
						ret.Add(cc);
					}
				}
			}
			return ret;
		}

		public CatalogCategory GetCategoryByID(string ID)
		{
			int iNum = Categories.Count;
			for (int i = 0; i < iNum; i++)
			{
				CatalogCategory cc = Categories[i];
				if (cc.ID.Equals(ID))
				{
					return cc;
				}
			}
			return null;
		}

		public bool LoadFromCache(bool bForceUpdate)
		{
			bool ret = true;
			// Runs only once per instance; later calls just return true.
			if (!LoadedFromCache)
			{
				CacheFileTool cft = new CacheFileTool(CacheFileTool.CalcCatalogFileName("catalog"));
				try
				{
					ret = cft.Load(this);
					LoadedFromCache = true;
				}
				catch
				{
					// A load that throws leaves LoadedFromCache false and clears the next-run
					// time, so an update is queued right away.
					Logger.global.warning("CatalogSettings.LoadFromCache catch{}");
					dtNextRun = DateTime.MinValue;
				}
				// Forcing resets the next-run time so that NeedsUpdating turns true.
				if (bForceUpdate)
				{
					dtNextRun = DateTime.MinValue;
				}
				if (NeedsUpdating)
				{
					RefreshContent(false);
				}
				else
				{
					// Otherwise schedules the update after the time left until dtNextRun; for
					// example, 6 hours left gives a delay of 21,600,000 ms.
					TimeSpan ts = dtNextRun - DateTime.Now;
					TaskManager.AddTask(new TaskManager.TaskCallback(UpdateNow), ts.TotalMilliseconds, true, "CatalogSettings.UpdateNow");
				}
			}
			return ret;
		}

		/// <summary>
		/// LocaleChanged is not read. The flag is set after queuing, so repeat calls before
		/// UpdateNow finishes do nothing.
		/// </summary>
		public void RefreshContent(bool LocaleChanged)
		{
			if (!bUpdatingNow)
			{
				TaskManager.AddTask(new TaskManager.TaskCallback(UpdateNow), 0, true, "CatalogSettings.UpdateNow");
				bUpdatingNow = true;
			}
		}

		/// <summary>
		/// Returns false when there is no instance instead of creating one.
		/// </summary>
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
				CacheFileTool cft = new CacheFileTool(CacheFileTool.CalcCatalogFileName("catalog"));
				ret = cft.Save(this);
			}
			return ret;
		}

		/// <summary>
		/// Stays false while an update is pending, even if dtNextRun has passed.
		/// </summary>
		public bool NeedsUpdating
		{
			get
			{
				if (bUpdatingNow)
				{
					return false;
				}
				return (DateTime.Now > dtNextRun);
			}
		}

		public void UpdateNow()
		{
			CatalogProxyServer ps = new CatalogProxyServer();
			if (ps != null)
			{
				bUpdatingNow = true;
                ps.Silent = true;
				ps.Process(false);
				// Midnight after today: a run at 15:30 sets the next run to 00:00 the following
				// day, so the rescheduled delay is 8.5 hours.
				dtNextRun = DateTime.Now.Date.Add(TimeSpan.FromHours(24));
				// The cache is saved only when the response is processed successfully, but the
				// next run is scheduled either way.
				if (ps.ProcessResponse())
				{
					SaveToCache();
				}
				TimeSpan ts = dtNextRun - DateTime.Now;
				TaskManager.AddTask(new TaskManager.TaskCallback(UpdateNow), ts.TotalMilliseconds, true, "CatalogSettings.UpdateNow");
				bUpdatingNow = false;
			}
		}

		#region ISerializable Members
		/// <summary>
		/// Layout: item count and items, then next-run ticks, then category count and categories.
		/// Only version 4 readers read the category block.
		/// </summary>
		public bool Serialize(BinaryWriter writer)
		{
			writer.Write(Items.Count);
			for (int i = 0; i < Items.Count; i++)
			{
				Items[i].Serialize(writer);
			}
			writer.Write(dtNextRun.Ticks);

			//v4
			writer.Write(Categories.Count);
			for (int i = 0; i < Categories.Count; i++)
			{
				Categories[i].Serialize(writer);
			}
			return true;
		}

		public bool Deserialize(BinaryReader reader, string version)
		{
			float fVer = Utility.ParseFloat(version);
			// Items are replaced on load, while categories are appended to the existing list.
			Items.Clear();
			int iNum = reader.ReadInt32();
			Items.Capacity = iNum;
			for (int i = 0; i < iNum; i++)
			{
				CatalogItem item = new CatalogItem();
				item.Deserialize(reader, version);
				Items.Add(item);
			}
			long lTicks = reader.ReadInt64();
			// Restores the persisted next-run time, so a restart before that time schedules the
			// update rather than running it.
			dtNextRun = new DateTime(lTicks);

			//v4
			if (fVer >= 4)
			{
				iNum = reader.ReadInt32();
				Categories.Capacity = iNum;
				for (int i = 0; i < iNum; i++)
				{
					CatalogCategory cc = new CatalogCategory();
					cc.Deserialize(reader, version);
					Categories.Add(cc);
				}
			}
			return true;
		}
		#endregion
	}
}
