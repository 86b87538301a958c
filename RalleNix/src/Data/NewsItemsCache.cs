using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

using RalleNix.Interfaces;
using RalleNix.Miscellaneous;
using RalleNix.util.logging;

namespace RalleNix.Data
{
	/// <summary>
	/// Process-wide store of downloaded news stories, one NewsItemsCategory per category ID. The
	/// "newsitems" cache file holds only each category's header (ID, title, total and unread
	/// counts, image); the stories stay in the category's own "news_ID" file and are read the
	/// first time the category is used.
	/// </summary>
	public class NewsItemsCache : ISerializable
	{
		private static NewsItemsCache _SingleInstance;
		protected List<NewsItemsCategory> Categories = new List<NewsItemsCategory>();
		protected bool LoadedFromCache = false;

		protected NewsItemsCache() {}

		/// <summary>
		/// Lazily creates the single instance and loads the headers on first access.
		/// </summary>
		public static NewsItemsCache Instance
		{
			get
			{
				if (_SingleInstance == null)
				{
					_SingleInstance = new NewsItemsCache();
					_SingleInstance.LoadFromCache();
				}

				return _SingleInstance;
			}
		}

		protected bool LoadFromCache()
		{
			bool bRet = true;
			if (!LoadedFromCache)
			{
				Logger.global.info("NewsItemsCache.LoadFromCache()");
				CacheFileTool tool = new CacheFileTool(CacheFileTool.CalcCacheFileName("newsitems"));
				bRet = tool.Load(this);
				LoadedFromCache = true;
			}
			return bRet;
		}

		public static bool SaveToCache()
		{
			return ((_SingleInstance != null) && (_SingleInstance.InternalSaveToCache()));
		}

		/// <summary>
		/// Each category writes its own file only when it is loaded and changed; the headers are
		/// always written.
		/// </summary>
		protected bool InternalSaveToCache()
		{
			bool bRet = false;
			if (LoadedFromCache)
			{
				Logger.global.info("NewsItemsCache.InternalSaveToCache()");
				for (int i = 0; i < Categories.Count; i++)
				{
					Categories[i].SaveCategory();
				}

				CacheFileTool tool = new CacheFileTool(CacheFileTool.CalcCacheFileName("newsitems"));
				bRet = tool.Save(this);
			}
			return bRet;
		}

		/// <summary>
		/// Returns null for an unknown ID unless create is set. A category is loaded from its file
		/// before it is handed out.
		/// </summary>
		protected NewsItemsCategory GetCategory(string ID, bool create)
		{
			for (int i = 0; i < Categories.Count; i++)
			{
				if (Categories[i].CategoryID.Equals(ID))
				{
					Categories[i].LoadCategory();
					return Categories[i];
				}
			}

			if (!create)
				return null;

			NewsItemsCategory category = new NewsItemsCategory(ID);
			Categories.Add(category);
			return category;
		}

		/// <summary>
		/// Files the story under its Category; a story already held under the same Number is
		/// updated instead.
		/// </summary>
		public static void AddItem(NewsItem item)
		{
			Instance.GetCategory(item.Category, true).AddItem(item);
		}

		/// <summary>
		/// Newest first, trimmed to NewsSettings.NumStories.
		/// </summary>
		public void Sort(string ID)
		{
			NewsItemsCategory category = GetCategory(ID, false);
			if (category != null)
				category.Sort();
		}

		/// <summary>
		/// Uses the cached count, so a category is not read from its file just to count it.
		/// </summary>
		public int TotalItems(string ID)
		{
			for (int i = 0; i < Categories.Count; i++)
			{
				if (Categories[i].CategoryID.Equals(ID))
					return Categories[i].TotalItems;
			}
			return 0;
		}

		/// <summary>
		/// Like TotalItems, from the cached count.
		/// </summary>
		public int UnreadItems(string ID)
		{
			for (int i = 0; i < Categories.Count; i++)
			{
				if (Categories[i].CategoryID.Equals(ID))
					return Categories[i].UnreadItems;
			}
			return 0;
		}

		public void MarkAllRead(string ID)
		{
			NewsItemsCategory category = GetCategory(ID, false);
			if (category != null)
				category.MarkAllRead();
		}

		/// <summary>
		/// Returns the category's live list, or an empty list for an unknown ID.
		/// </summary>
		public List<NewsItem> GetItemsForCategory(string ID)
		{
			NewsItemsCategory category = GetCategory(ID, false);
			if (category == null)
				return new List<NewsItem>();

			return category.Items;
		}

		#region ISerializable Members

		/// <summary>
		/// Per category: ID, title, Int32 total and unread counts, then an image flag and the
		/// image, the layout NewsItemsCategory(BinaryReader, string) reads.
		/// </summary>
		public bool Serialize(BinaryWriter writer)
		{
			writer.Write(Categories.Count);
			for (int i = 0; i < Categories.Count; i++)
			{
				NewsItemsCategory category = Categories[i];
				writer.Write(category.CategoryID);
				writer.Write(category.CategoryTitle);
				writer.Write(category.TotalItems);
				writer.Write(category.UnreadItems);

				Bitmap bmp = category.CategoryImage as Bitmap;
				writer.Write(bmp != null);
				if (bmp != null)
				{
					Utility.SerializeBitmap(writer, bmp);
				}
			}
			return true;
		}

		public bool Deserialize(BinaryReader reader, string version)
		{
			try
			{
				int count = reader.ReadInt32();
				for (int i = 0; i < count; i++)
				{
					Categories.Add(new NewsItemsCategory(reader, version));
				}
			}
			catch
			{
				Logger.global.warning("NewsItemsCache.Deserialize exception");
				return false;
			}
			return true;
		}

		#endregion
	}
}
