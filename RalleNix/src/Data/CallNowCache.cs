/*
 * Keeps one process-wide list of call-now items, stored in the "callnow" cache file and refreshed
 * from the server once a day. The Instance getter creates the cache and loads the file, and the
 * load either queues an update at once or schedules one for the stored next-run time. Each
 * UpdateNow run sends a list request whose response refills Items, then saves, raises
 * CallNowRefreshed and queues the next run.
 */
using System;
using RalleNix.Miscellaneous;
using RalleNix.util.logging;
using System.IO;
using RalleNix.Server;
using RalleNix.Interfaces;
using System.Collections.Generic;

namespace RalleNix.Data
{
	public delegate void CallNowRefreshed(object sender);

	public class CallNowCache : ISerializable
	{
		private static CallNowCache _SingleInstance;
		public List<CallNowItem> Items = new List<CallNowItem>();

		/// <summary>
		/// Set only when the file load did not throw; until then InternalSaveToCache writes
		/// nothing, and a later LoadFromCache call tries the file again.
		/// </summary>
		private bool LoadedFromCache;
		private bool bUpdatingNow;

		/// <summary>
		/// MinValue means an update is due at once, because NeedsUpdating compares it with the
		/// current time.
		/// </summary>
		private DateTime dtNextRun = DateTime.MinValue;

		protected CallNowCache() {}

		/// <summary>
		/// Raised on the updating thread after a scheduled update has refilled Items.
		/// </summary>
		public event CallNowRefreshed CallNowRefreshed;

		public static CallNowCache Instance 
		{
			get 
			{
				if (_SingleInstance == null)
				{
					_SingleInstance = new CallNowCache();
					_SingleInstance.LoadFromCache(false);
				}

				return _SingleInstance;
			}
		}

		public static ProxyServerBase CreateUpdateRequest()
		{
			return new CallNowProxyServer();
		}

		public static void Unload()
		{
			if (_SingleInstance != null)
			{
				_SingleInstance.InternalSaveToCache();
				_SingleInstance = null;
			}
		}

		public bool LoadFromCache(bool bForceUpdate)
		{
			bool bRes = true;
			if (!LoadedFromCache)
			{
				CacheFileTool cacheFileTool = new CacheFileTool(CacheFileTool.CalcCacheFileName("callnow"));
				try
				{
					bRes = cacheFileTool.Load(this);
					LoadedFromCache = true;
				}
				catch
				{
					Logger.@global.warning("CallNowCache.LoadFromCache catch{}");
					dtNextRun = DateTime.MinValue;
				}

				if (bForceUpdate)
					dtNextRun = DateTime.MinValue;
				if (NeedsUpdating)
					RefreshContent(false);
				else
				{
					TimeSpan span = dtNextRun - DateTime.Now;
					TaskManager.AddTask(new TaskManager.TaskCallback(UpdateNow), span.TotalMilliseconds, true, "CallNowCache.UpdateNow");
				}
			}
			return bRes;
		}

		public void RefreshContent(bool LocaleChanged)
		{
			if (this.bUpdatingNow) 
				return;
            
			// The flag is set after queuing, so NeedsUpdating reports false and repeated calls
			// return early until UpdateNow clears it.
			TaskManager.AddTask(new TaskManager.TaskCallback(UpdateNow), 0d, true, "CallNowCache.UpdateNow");
			this.bUpdatingNow = true;
		}

		public static bool SaveToCache()
		{
			return (_SingleInstance != null && _SingleInstance.InternalSaveToCache());
		}

		protected bool InternalSaveToCache()
		{
			bool bRes = false;
			if (LoadedFromCache)
			{
				CacheFileTool cacheFileTool = new CacheFileTool(CacheFileTool.CalcCacheFileName("callnow"));
				bRes = cacheFileTool.Save(this);
			}
			return bRes;
		}
        
		public bool NeedsUpdating
		{
			get
			{
				if (bUpdatingNow) 
					return false;

				return DateTime.Now > dtNextRun;
			}
		}

		public void UpdateNow()
		{
			ProxyServerBase pServer = new CallNowProxyServer();
			if (pServer != null)
			{
				bUpdatingNow = true;
				pServer.Process(false);
				// The next run is the coming midnight: at 15:00 the date part is 00:00 today, and
				// adding 24 hours gives 00:00 tomorrow.
				dtNextRun = DateTime.Now.Date.Add(TimeSpan.FromHours(24));
				// For a list request, ProcessResponse clears and refills this singleton's Items;
				// only a successful parse is saved and announced.
				if (pServer.ProcessResponse())
				{
					SaveToCache();
					if (CallNowRefreshed != null)
						CallNowRefreshed(this);
				}

				TimeSpan span = dtNextRun - DateTime.Now;
				TaskManager.AddTask(new TaskManager.TaskCallback(UpdateNow), span.TotalMilliseconds, true, "CallNowCache.UpdateNow");
				bUpdatingNow = false;
			}
		}

		public bool Serialize(BinaryWriter writer)
		{
			// File layout is the next-run ticks as Int64, the item count as Int32, then each item
			// in list order; Deserialize reads the same order.
			writer.Write(this.dtNextRun.Ticks);
                        writer.Write(this.Items.Count);

			for (int i = 0; i < this.Items.Count; i++)
			{
				this.Items[i].Serialize(writer);
			}
			return true;
		}

		public bool Deserialize(BinaryReader reader, string version)
		{
			try 
			{
				long ticks = reader.ReadInt64();
				dtNextRun = new DateTime(ticks);

				int n = reader.ReadInt32();
				if (n < 0)
				{
					Logger.@global.warning("CallNowCache.Deserialize exception");
					return false;
				}

				// Items read here are appended to what the list already holds; an exception from a
				// short or mismatched file makes the whole load return false.
				for (int i = 0; i < n; i++)
				{
					CallNowItem item = new CallNowItem();
					item.Deserialize(reader, version);
					Items.Add(item);
				}
			}
			catch
			{
				Logger.@global.warning("CallNowCache.Deserialize exception");
				return false;
			}
			return true;
		}
	}
}
