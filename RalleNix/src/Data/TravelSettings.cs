/*
 * Keeps one shared set of travel reference lists, a short most-recent-first hotel list, a
 * featured-news title and a last-updated time, and persists them to a binary cache file whose name
 * CacheFileTool.CalcCacheFileName builds from "travel". The first read of Instance creates the
 * object and loads that file. Unload or SaveToCache writes it back, but only after a load has been
 * attempted. Serialize and Deserialize define one format and must stay in step: each list is an
 * Int32 count followed by its items, then the title string, then the timestamp as ticks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using RalleNix.Interfaces;
using RalleNix.Miscellaneous;
using RalleNix.Server.Supercall;
using RalleNix.util.logging;

namespace RalleNix.Data
{
	public class TravelSettings : ISerializable
	{
		/// <summary>
		/// Upper bound on RecentHotels, enforced both when a hotel is added and when the cache is
		/// read back.
		/// </summary>
		public const int RecentHotelMax = 10;
		
		/// <summary>
		/// Set once the first load attempt ends, whether or not the file was read. It turns later
		/// LoadFromCache calls into no-ops and is the gate InternalSaveToCache checks before
		/// writing.
		/// </summary>
		private bool LoadedFromCache = false;

		public List<AirlineItem> Airlines = new List<AirlineItem>();
		public List<CurrencyItem> Currencies = new List<CurrencyItem>();
		public List<TravelLinkCatagoryItem> TravelLinkCatagories = new List<TravelLinkCatagoryItem>();
		public List<CountryItem> Countries = new List<CountryItem>();
		public List<CallNowItem> LiveTravel = new List<CallNowItem>();
		public List<HotelItem> RecentHotels = new List<HotelItem>();
		/// <summary>
		/// Stays DateTime.MinValue until a cache load or a caller sets it, and is restored from the
		/// ticks written at the end of Serialize.
		/// </summary>
		public DateTime DateLastUpdated = DateTime.MinValue;
		public string FeaturedNewsTitle = SharedStrings.RedNewsTitle;

		#region Singleton Pattern
		/// <summary>
		/// Created lazily by Instance and cleared by Unload, so the next Instance read after Unload
		/// builds a fresh object and reloads the cache.
		/// </summary>
		private static TravelSettings _SingleInstance = null;

		/// <summary>
		/// Private so Instance is the only way to get an object, which guarantees the cache load
		/// runs on creation.
		/// </summary>
		private TravelSettings() {}

		public static TravelSettings Instance
		{
			get
			{
                if (_SingleInstance == null)
                {
                    _SingleInstance = new TravelSettings();
                    // Runs before the instance is returned, so the first caller already sees
                    // cached data when the file loads.
                    _SingleInstance.LoadFromCache();
                }

				return _SingleInstance;
			}
		}
		#endregion // End of Singleton Pattern.

		/// <summary>
		/// Saves first (the load flag is always set by Instance) and then drops the reference, so
		/// the next Instance access rebuilds and reloads.
		/// </summary>
		public static void Unload()
		{
			if(_SingleInstance != null)
			{
				_SingleInstance.InternalSaveToCache();
				_SingleInstance = null;
			}
		}

		/// <summary>
		/// Linear, case-insensitive ordinal search over Currencies. The first match wins, and 0 is
		/// returned both for no match and for an empty list.
		/// </summary>
		public int GetCurrencyIndex(string symbol)
		{
			for (int i = 0; i < Currencies.Count; i++)
			{
				if (symbol.Equals(Currencies[i].Symbol, StringComparison.OrdinalIgnoreCase))
				{
					return i;
				}
			}

			// default to USD
			return 0;
		}

		/// <summary>
		/// Same search as GetCurrencyIndex, matched against each country's Code.
		/// </summary>
		public int GetCountryIndex(string code)
		{
			for (int i = 0; i < Countries.Count; i++)
			{
				if (code.Equals(Countries[i].Code, StringComparison.OrdinalIgnoreCase))
				{
					return i;
				}
			}

			// default to US
			return 0;
		}

		/// <summary>
		/// Keeps RecentHotels newest-first with no repeated ID. Example: with 10 hotels and a new
		/// ID, nothing is removed by ID, the loop trims the list to 9 and the insert brings it back
		/// to 10. If the ID is already present, removing it leaves 9, so nothing is trimmed and
		/// that hotel moves to the front.
		/// </summary>
		public void AddHotel(HotelItem hotel)
		{
			// make sure we don't already have this item in our cache, if we do remove it
			// that way we will move it to the top of the list if found
			foreach (HotelItem hi in RecentHotels)
			{
				if (hi.ID == hotel.ID)
				{
					RecentHotels.Remove(hi);
					// Leaving the loop right after Remove is required, because continuing a
					// foreach over a modified List throws on the next step. As a result, only the
					// first entry with that ID is removed.
					break;
				}
			}

			// Make sure we don't have too many items
			while (RecentHotels.Count >= RecentHotelMax)
			{
				RecentHotels.RemoveAt(RecentHotels.Count - 1);
			}

			RecentHotels.Insert(0, hotel);
		}

		/// <summary>
		/// Makes sure cached data is loaded (a no-op after the first load), then queues a
		/// SupercallTravelNews request on the proxy server's item list.
		/// </summary>
		public void UpdateAll(SupercallProxyServer ps)
		{
			LoadFromCache();

			ps.Items.Add(new SupercallTravelNews());
		}

		#region Cache Support

		/// <summary>
		/// Reads the cache file at most once per instance. On the first call it returns
		/// CacheFileTool.Load's result; on later calls it returns true without reading.
		/// </summary>
		protected bool LoadFromCache()
		{
			bool ret = true;

			if (!LoadedFromCache)
			{
				Logger.global.info("TravelSettings.LoadFromCache()");

				CacheFileTool cft = new CacheFileTool(CacheFileTool.CalcCacheFileName("travel"));
				ret = cft.Load(this);

				// Set even when Load fails, so a failed read is not retried and a later save
				// writes whatever is in memory.
				LoadedFromCache = true;
			}

			return ret;
		}

		/// <summary>
		/// Returns false without writing when no instance exists yet.
		/// </summary>
		public static bool SaveToCache()
		{
			if (_SingleInstance != null)
			{
				return _SingleInstance.InternalSaveToCache();
			}

			return false;
		}

		/// <summary>
		/// Writes only after a load attempt, so an instance whose cache was never read does not
		/// replace the file with its default lists.
		/// </summary>
		protected bool InternalSaveToCache()
		{
			bool ret = false;

			if (LoadedFromCache)
			{
				Logger.global.info("TravelSettings.InternalSaveToCache()");

				CacheFileTool cft = new CacheFileTool(CacheFileTool.CalcCacheFileName("travel"));
				ret = cft.Save(this);
			}

			return ret;
		}

		/// <summary>
		/// Always returns true, and exceptions from the writer propagate to the caller. The order
		/// here is the file layout that Deserialize reads back field for field.
		/// </summary>
		public bool Serialize(BinaryWriter writer)
		{
			writer.Write(Airlines.Count);
			foreach (AirlineItem ai in Airlines)
			{
				ai.Serialize(writer);
			}

			writer.Write(Currencies.Count);
			foreach (CurrencyItem ci in Currencies)
			{
				ci.Serialize(writer);
			}

			writer.Write(TravelLinkCatagories.Count);
			foreach (TravelLinkCatagoryItem tli in TravelLinkCatagories)
			{
				tli.Serialize(writer);
			}

			writer.Write(Countries.Count);
			foreach (CountryItem ci in Countries)
			{
				ci.Serialize(writer);
			}

			writer.Write(LiveTravel.Count);
			foreach (CallNowItem cni in LiveTravel)
			{
				cni.Serialize(writer);
			}

			writer.Write(RecentHotels.Count);
			foreach (HotelItem hi in RecentHotels)
			{
				// clear these out so we don't save out too much cache data
				// we only want to save out the first 10 normally anyway
				hi.Details = null;
				// Details is cleared on the live in-memory object just above, so after a save the
				// recent hotels no longer carry their details.
				hi.Serialize(writer);
			}

			writer.Write(FeaturedNewsTitle);

			// Ticks keep full precision, but the DateTimeKind is not stored, so the restored value
			// has Kind Unspecified.
			writer.Write(DateLastUpdated.Ticks);
			
			return true;
		}

		/// <summary>
		/// Any exception is caught and reported as false, for example end of stream on a short file
		/// or a negative count rejected by Capacity. In that case the lists stay filled up to the
		/// point of failure.
		/// </summary>
		public bool Deserialize(BinaryReader reader, string version)
		{
			float _Version = Utility.ParseFloat(version);

			try
			{
				Airlines.Clear();
				int count = reader.ReadInt32();
				// Presizing to the stored count avoids regrowth. A negative count throws here and
				// lands in the catch.
				Airlines.Capacity = count;
				for (int i = 0; i < count; i++)
				{
					AirlineItem ai = new AirlineItem();
					ai.Deserialize(reader, version);
					Airlines.Add(ai);
				}

				Currencies.Clear();
				count = reader.ReadInt32();
				Currencies.Capacity = count;
				for (int i = 0; i < count; i++)
				{
					CurrencyItem ci = new CurrencyItem();
					ci.Deserialize(reader, version);
					Currencies.Add(ci);
				}

				TravelLinkCatagories.Clear();
				count = reader.ReadInt32();
				TravelLinkCatagories.Capacity = count;
				for (int i = 0; i < count; i++)
				{
					TravelLinkCatagoryItem tli = new TravelLinkCatagoryItem();
					tli.Deserialize(reader, version);
					TravelLinkCatagories.Add(tli);
				}

				Countries.Clear();
				count = reader.ReadInt32();
				Countries.Capacity = count;
				for (int i = 0; i < count; i++)
				{
					CountryItem ci = new CountryItem();
					ci.Deserialize(reader, version);
					Countries.Add(ci);
				}

				LiveTravel.Clear();
				count = reader.ReadInt32();
				LiveTravel.Capacity = count;
				for (int i = 0; i < count; i++)
				{
					CallNowItem cni = new CallNowItem();
					cni.Deserialize(reader, version);
					LiveTravel.Add(cni);
				}

				RecentHotels.Clear();
				count = reader.ReadInt32();
				// Fixed at RecentHotelMax rather than the stored count, since at most that many
				// entries are kept.
				RecentHotels.Capacity = RecentHotelMax; // assume max and will remove later if its too big
				for (int i = 0; i < count; i++)
				{
					HotelItem hi = new HotelItem();
					hi.Deserialize(reader, version);
					// Every stored hotel is still read so the stream stays aligned for the title
					// and timestamp. Example: a count of 12 reads all 12 and keeps indices 0 to 9.
					if (i < RecentHotelMax)
						RecentHotels.Add(hi);
				}

				FeaturedNewsTitle = reader.ReadString();

				DateLastUpdated = new DateTime(reader.ReadInt64());
			}
			catch
			{
				Logger.global.warning("TravelSettings.Deserialize exception");
				return false;
			}

			return true;
		}
		#endregion // End of Cache Support
	}

	/// <summary>
	/// Each item class below follows the same contract. Serialize writes fields in a fixed order,
	/// with strings length-prefixed by BinaryWriter. Deserialize reads them back in that order and
	/// returns false instead of throwing when a read inside its try fails.
	/// </summary>
	public class AirlineItem : ISerializable
	{
		public string Code = string.Empty;
		public string Name = string.Empty;

		public override string ToString()
		{
			// Example: Name "Sample Air" and Code "XY" give "Sample Air (XY)".
			return string.Format("{0} ({1})", Name, Code);
		}

		public bool Serialize(BinaryWriter writer)
		{
			writer.Write(Code);
			writer.Write(Name);
			return true;
		}

		public bool Deserialize(BinaryReader reader, string version)
		{
			try
			{
				Code = reader.ReadString();
				Name = reader.ReadString();
			}
			catch
			{
				return false;
			}
			return true;
		}
	}

	public class CurrencyItem : ISerializable
	{
		public string Key = string.Empty;
		public string Symbol = string.Empty;
		public string Name = string.Empty;
		/// <summary>
		/// Rate and Priority are written as a 4-byte float and a 4-byte int, so changing either
		/// type changes the file layout.
		/// </summary>
		public float Rate = 1.0f;
		public int Priority = 1;

		public bool Serialize(BinaryWriter writer)
		{
			writer.Write(Key);
			writer.Write(Symbol);
			writer.Write(Name);
			writer.Write(Rate);
			writer.Write(Priority);
			return true;
		}

		public bool Deserialize(BinaryReader reader, string version)
		{
			try
			{
				Key = reader.ReadString();
				Symbol = reader.ReadString();
				Name = reader.ReadString();
				Rate = reader.ReadSingle();
				Priority = reader.ReadInt32();
			}
			catch
			{
				return false;
			}
			return true;
		}
	}

	public class TravelLinkCatagoryItem : ISerializable
	{
		public string Catagory = string.Empty;
		/// <summary>
		/// Written as a count followed by each link, nested inside this category's own record.
		/// </summary>
		public List<TravelLinkItem> Items = new List<TravelLinkItem>();

		public bool Serialize(BinaryWriter writer)
		{
			writer.Write(Catagory);
			writer.Write(Items.Count);
			foreach (TravelLinkItem item in Items)
			{
				item.Serialize(writer);
			}
			return true;
		}

		public bool Deserialize(BinaryReader reader, string version)
		{
			try
			{
				Catagory = reader.ReadString();
				int count = reader.ReadInt32();
				// A negative stored count throws here, which makes this method return false.
				Items.Capacity = count;
				for (int i = 0; i < count; i++)
				{
					TravelLinkItem tli = new TravelLinkItem();
					tli.Deserialize(reader, version);
					Items.Add(tli);
				}
			}
			catch
			{
				return false;
			}
			return true;
		}
	}

	public class TravelLinkItem : ISerializable
	{
		public string CompanyID = string.Empty;
		public string Company = string.Empty;
		public string PhoneNumberID = string.Empty;
		public string PhoneNumber = string.Empty;

		public bool Serialize(BinaryWriter writer)
		{
			writer.Write(CompanyID);
			writer.Write(Company);
			writer.Write(PhoneNumberID);
			writer.Write(PhoneNumber);
			return true;
		}

		public bool Deserialize(BinaryReader reader, string version)
		{
			try
			{
				CompanyID = reader.ReadString();
				Company = reader.ReadString();
				PhoneNumberID = reader.ReadString();
				PhoneNumber = reader.ReadString();
			}
			catch
			{
				return false;
			}
			return true;
		}
	}

	public class CountryItem : ISerializable
	{
		public string Name = string.Empty;
		public string Code = string.Empty;

		/// <summary>
		/// Returns only Name, so a list bound to these items shows the country name without its
		/// code.
		/// </summary>
		public override string ToString()
		{
			return Name;
		}

		public bool Serialize(BinaryWriter writer)
		{
			writer.Write(Name);
			writer.Write(Code);
			return true;
		}

		public bool Deserialize(BinaryReader reader, string version)
		{
			try
			{
				Name = reader.ReadString();
				Code = reader.ReadString();
			}
			catch
			{
				return false;
			}
			return true;
		}
	}
}
