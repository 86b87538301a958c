/*
 * Keeps a history of entered text values per control in one process-wide list, loaded from the
 * "fieldhistory" cache file on first use of Instance and written back by SaveToCache. Entries for
 * all controls share the list, newest first, and each lookup filters by control name. The two
 * event-args classes only carry a history string with its index, and a list control with its popup
 * menu handler.
 */
using System;
using System.Collections.Generic;
using System.IO;

using RalleNix.Miscellaneous;
using RalleNix.Controls.DataEntry;
using RalleNix.Data;
using RalleNix.util.logging;
using RalleNix.Interfaces;
using RalleNix.Handler_Support;

namespace RalleNix.Controls.DataEntry
{
	public class RenderedFieldCache : ISerializable
	{
		/// <summary>
		/// One history entry. Serialize writes value then ctrl and Deserialize reads them back in
		/// that same order, so the two must change together.
		/// </summary>
		protected class HistoryItem : ISerializable
		{
			public bool Serialize(BinaryWriter writer)
			{
				writer.Write(value);
				writer.Write(ctrl);

				return true;
			}

			public bool Deserialize(BinaryReader reader, string version)
			{
				value = reader.ReadString();
				ctrl = reader.ReadString();

				return true;
			}

			public string value = String.Empty;
			public string ctrl = String.Empty;
		}

		protected List<HistoryItem> Items = new List<HistoryItem>();

		/// <summary>
		/// Static, so the load is attempted once per process; InternalSaveToCache writes only after
		/// a load has been attempted.
		/// </summary>
		protected static bool LoadedFromCache = false;

		protected static RenderedFieldCache _SingleInstance = null;

		private RenderedFieldCache()
		{}

		public static RenderedFieldCache Instance
		{
			get
			{
				if (_SingleInstance == null)
				{
					_SingleInstance = new RenderedFieldCache();
					_SingleInstance.LoadFromCache();
				}

				return _SingleInstance;
			}
		}


		/// <summary>
		/// Replaces the contents of values with this control's entries, newest first. When there
		/// are none it adds the single SharedStrings.NoHistory placeholder, so callers never get an
		/// empty list.
		/// </summary>
		public void LoadHistory(string ctrl_name, ref List<string> values)
		{
			values.Clear();
			foreach (HistoryItem item in Items)
			{
				if (item.ctrl.Equals(ctrl_name))
				{
					values.Add(item.value);
				}
			}
			if (values.Count == 0)
			{
				values.Add(SharedStrings.NoHistory);
			}
		}

		/// <summary>
		/// Empty values are ignored. A value already stored for the control stays where it is and
		/// false is returned. Otherwise the value goes to the front and the control's oldest
		/// entries are dropped down to count. For example, with count 3 and three stored entries,
		/// nCount reaches 4 and the last matching entry is removed.
		/// </summary>
		public bool AppendHistory(string ctrl_name, string value, int count)
		{
			if (value == String.Empty)
				return false;

			int nCount = 0;
			bool bFound = false;
			foreach(HistoryItem item in Items)
			{
				if( item.ctrl.Equals(ctrl_name))
				{
					if( item.value.Equals(value))
					{
						bFound = true;
						break;
					}
					nCount++;
				}
			}

			if (!bFound)
			{
				HistoryItem newItem = new HistoryItem();
				newItem.ctrl = ctrl_name;
				newItem.value = value;
				Items.Insert(0, newItem);

				// Walks back from the end so the oldest entries for this control go first. nPos
				// steps back after a removal too, as the items behind it have been looked at.
				int nPos = Items.Count-1;
				nCount++;

				while (nCount > count && nPos >= 0)
				{
					HistoryItem item = Items[nPos];
					if (item.ctrl.Equals(ctrl_name))
					{
						Items.Remove(item);
						nCount--;
					}
					nPos--;
				}

				return true;
			}

			return false;
		}

		public void ClearHistory(string ctrl_name)
		{
			for (int i = Items.Count-1; i >= 0; i--)
			{
				HistoryItem item = Items[i];
				if (item.ctrl.Equals(ctrl_name))
				{
					Items.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Returns true without loading if a load was already attempted. The flag is set before
		/// loading, so a failed load is not retried.
		/// </summary>
		protected bool LoadFromCache()
		{
			bool bRetVal = true;
			
			if (!LoadedFromCache)
			{
				Logger.global.info("RenderedFieldCache.LoadFromCache()");

				LoadedFromCache = true;

				CacheFileTool cftAPDisplayIndex = new CacheFileTool(CacheFileTool.CalcCacheFileName("fieldhistory"));

				bRetVal = cftAPDisplayIndex.Load(this);
			}
			return bRetVal;
		}

		/// <summary>
		/// Returns false when Instance has never been accessed, since there is nothing to save.
		/// </summary>
		public static bool SaveToCache()
		{
			bool bRetval = false;

			if (_SingleInstance != null)
			{
				bRetval = _SingleInstance.InternalSaveToCache();
			}
			return bRetval;
		}

		protected bool InternalSaveToCache()
		{
			bool bRetVal = false;

			if (LoadedFromCache)
			{
				Logger.global.info("RenderedFieldCache.InternalSaveToCache()");

				CacheFileTool cftRenderedFieldHistory = new CacheFileTool(CacheFileTool.CalcCacheFileName("fieldhistory"));

				bRetVal = cftRenderedFieldHistory.Save(this);
			}
			return bRetVal;
		}

		public bool Serialize(BinaryWriter writer)
		{
			writer.Write(Items.Count);

			for (int i = 0; i < Items.Count; i++)
			{
				Items[i].Serialize(writer);
			}

			return true;
		}

		/// <summary>
		/// Reads an Int32 count, then that many entries, appending them to Items rather than
		/// replacing it.
		/// </summary>
		public bool Deserialize(BinaryReader reader, string version)
		{
			for (int nSize = reader.ReadInt32(), i = 0; i < nSize; i++)
			{
				HistoryItem item = new HistoryItem();

				if (item.Deserialize(reader, version))
				{
					Items.Add(item);
				}
			}
			return true;
		}
	}

	public class RenderedListHistoryTextEventArgs : EventArgs
	{
		public string HistoryItem = String.Empty;
		public int Index;

		public RenderedListHistoryTextEventArgs(string Item, int ndx)
		{
			HistoryItem = Item;
			Index = ndx;
		}
	}


	public class RenderedListPrepareFormEventArgs : EventArgs
	{
		public RenderedListControl control;
		public PopupMenuHandler handler;

		public RenderedListPrepareFormEventArgs(RenderedListControl cntl, PopupMenuHandler hdlr)
		{
			control = cntl;
			handler = hdlr;
		}
	}

}
