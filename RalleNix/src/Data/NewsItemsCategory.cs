/*
 * Holds the stories of one news category, their counts and icon, and loads and saves them through
 * a per-category cache file. A category made from an ID starts empty and counts as loaded. One
 * read from a header stream carries only its ID, title, counts and image, and reports those stored
 * counts until LoadCategory reads the items. Items is paired with a dictionary keyed by story
 * Number so repeated fetches merge into existing stories. A dirty flag, set by adds, merges,
 * trimming and item change events, decides whether Sort reorders and whether SaveCategory writes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

using RalleNix.Interfaces;
using RalleNix.Miscellaneous;
using RalleNix.util.logging;

namespace RalleNix.Data
{
	public class NewsItemsCategory : ISerializable, ISupportCategoriesControl
	{
		public List<NewsItem> Items	= new	List<NewsItem>();
		public Image	CategoryImage = null;

		public string	CategoryID = string.Empty;
		public string	CategoryTitle = string.Empty;

		protected bool	bDirty = false;
		protected bool	_loaded = false;

		protected int	_total = 0;
			public bool IsLoaded	{	get { return _loaded; } }

		protected int	_unread = 0;
			public bool IsDirty	{	get { return bDirty; } }

		/// <summary>
		/// Before loading this is the stored header count; after loading it is recounted from Items
		/// and cached.
		/// </summary>
		public int TotalItems
		{
			get
			{
				if( ! _loaded )
				{
					return _total;
				}

				_total = Items.Count;
				return Items.Count;
			}
		}

		/// <summary>
		/// Counts stories not yet read, under the same loaded or stored rule as TotalItems.
		/// </summary>
		public int UnreadItems
		{
			get
			{
				if( ! _loaded )
				{
					return _unread;
				}

				int	count	= 0;

				for( int i = 0; i < Items.Count; i++)
				{
					if( ! Items[i].ReadStory  )
					{
						count++;
					}
				}

				_unread = count;
				return count;
			}
		}

		public NewsItemsCategory( string ID )
		{
			CategoryID = ID;
			CategoryTitle = ID;

			this._loaded = true;
		}

		/// <summary>
		/// Reads a category header in this order: ID, title, total, unread, an image flag and an
		/// optional bitmap; stories are left for LoadCategory.
		/// </summary>
		public NewsItemsCategory( BinaryReader reader, string version )
		{
			CategoryID = reader.ReadString();
			CategoryTitle = reader.ReadString();
			_total = reader.ReadInt32();
			_unread = reader.ReadInt32();

			bool	hasimage	= reader.ReadBoolean();

			if(hasimage)
			{
				CategoryImage = Utility.DeserializeBitmap( reader );
			}

			_loaded = false;
		}

		/// <summary>
		/// Maps story Number to the instance held in Items; both collections must be kept in step
		/// when adding or removing.
		/// </summary>
		protected Dictionary<string, NewsItem>	
			hashtable	= new Dictionary<string, NewsItem>();

		/// ******************************************************************
		/// <summary>
		/// Add story to existing array, if story does not already exist
		/// </summary>
		/// <param name="story">Newsstory object to add</param>
		/// *********************************************************************
		public void AddItem( NewsItem story )
		{
			// A known Number merges the incoming story into the stored one, keeping the stored
			// instance and its event subscription.
			if( hashtable.ContainsKey( story.Number ) )
			{
				NewsItem   newsstory = hashtable[ story.Number ];

				bool changed = story.Copy( newsstory );

				if( changed )
				{
					bDirty = true;
				}
			}
			else
			{
				story.NewsItemChanged += new NewsItemChanged(OnNewsItemChanged);
				hashtable[ story.Number ] = story;

				Items.Add( story );
				bDirty = true;
			}
		}

		/// <summary>
		/// Drops stories from the end of Items until count remain, removing each from the
		/// dictionary too.
		/// </summary>
		private	void	LimitItems( int count )
		{
			for( int i = Items.Count -1; i >= count; i-- )
			{
				string	number = Items[i].Number;
				hashtable.Remove( number );
				Items.RemoveAt( i );
				bDirty = true;
			}
		}

		private void OnNewsItemChanged(object sender)
		{
			bDirty = true;
		}

		public void MarkAllRead()
		{
			for( int i = 0; i < Items.Count; i++)
			{
				Items[i].ReadStory = true;
			}
		}

		/// <summary>
		/// Reads the items once from the "news_" + CategoryID cache file; later calls return false,
		/// and a failed load still marks the category loaded.
		/// </summary>
		public bool LoadCategory()
		{
			bool	success = false;

			if( ! _loaded )
			{
				Logger.global.log( 
					Level.INFO, "NewsItemsCategory.LoadCategory({0})", CategoryID );

				string	cachekey = "news_" + this.CategoryID;
				string cacheFileName = CacheFileTool.CalcCacheFileName( cachekey );
				CacheFileTool	tool = new CacheFileTool( cacheFileName );
				success = tool.Load( this );
				_loaded = true;
			}

			return success;
		}

		public bool SaveCategory()
		{
			bool	success = false;

			// Writes only loaded, changed categories; the dirty flag is cleared even when the save
			// reports failure.
			if( _loaded && bDirty )
			{
				Logger.global.log( 
					Level.INFO, "NewsItemsCategory.SaveCategory({0})", CategoryID );

				string	cachekey = "news_" + this.CategoryID;
				string cacheFileName = CacheFileTool.CalcCacheFileName( cachekey );
				CacheFileTool	tool = new CacheFileTool( cacheFileName );
				success = tool.Save( this );
				bDirty = false;
			}

			// On a smartphone, the top news category calls SHOnPluginDataChange with the home news
			// GUID after every call, whether or not anything was written.
			if(Configuration.IsSmartphone && this.CategoryID.Equals(NewsSettings.Instance.TopNewsCategoryID))
				Utility.SHOnPluginDataChange(ref Constants.guidHomeNews);
			return success;
		}

		/// <summary>
		/// Reorders only when something changed, then trims to the NumStories setting, dropping
		/// from the end of the newest-first list.
		/// </summary>
		public void Sort()
		{
			if( bDirty )
			{
				InternalSort();
			}

			if( Items.Count > NewsSettings.Instance.NumStories )
			{
				LimitItems( NewsSettings.Instance.NumStories );
			}
		}

		private void InternalSort()
		{
			if( Items.Count > 1 )
			{
				// Ascending sort followed by Reverse leaves the newest story first.
				Items.Sort( CompareItemsByDate );

				Items.Reverse();

				DateTime	Yesterday = DateTime.Now - TimeSpan.FromDays( 1.0 );

				// The ten newest stories are never removed here; beyond index 9, stories dated
				// more than 24 hours before now are removed, e.g. with 15 items only indices 10 to
				// 14 are checked.
				for( int i = Items.Count -1; i > 9; i-- )
				{
					NewsItem	item = Items[i];

					if( item.Date < Yesterday )
					{
						Items.RemoveAt( i );
					}
				}
			}
		}

		private	int	CompareItemsByDate( NewsItem t1, NewsItem t2 )
		{
			return DateTime.Compare( t1.Date, t2.Date );
		}

		private void LoadDefaultCategoryImage()
		{
			string ImageFile = string.Empty;

			// Maps known category IDs to embedded image resources; an unknown ID leaves
			// CategoryImage null, so the lookup repeats on each access.
			switch( CategoryID )
			{
				case	"TOP":
				case	"TOP-CA-FR":
					ImageFile = "ExpressResources.News.top_small.png";
					break;

				case	"CPNEWS-CA-EN":
				case	"CANEWS-CA-FR":
					ImageFile = "ExpressResources.News.canadianpress_small.png";
					break;

				case	"US":
					ImageFile = "ExpressResources.News.us_small.png";
					break;

				case	"INTL":
				case	"WORLD-CA-FR":
					ImageFile = "ExpressResources.News.world_small.png";
					break;

				case	"REDNEWS":
					ImageFile = "ExpressResources.News.red_small.png";
					break;

				case	"FEATURES":
					ImageFile = "ExpressResources.News.features_small.png";
					break;

				case	"POLITICS":
					ImageFile = "ExpressResources.News.politics_small.png";
					break;

				case	"TECHNOLOGY":
					ImageFile = "ExpressResources.News.technology_small.png";
					break;

				case	"STRANGE":
				case	"STRANGE-CA-FR":
					ImageFile = "ExpressResources.News.strange_small.png";
					break;

				case	"HEALTH":
				case	"HEALTH-CA-FR":
					ImageFile = "ExpressResources.News.health_small.png";
					break;

				case	"SCIENCE":
					ImageFile = "ExpressResources.News.science_small.png";
					break;

				case	"MOVIES":
					ImageFile = "ExpressResources.Showbiz.filmnews_small.png";
					break;

				case	"TV":
					ImageFile = "ExpressResources.Showbiz.tvnews_small.png";
					break;

				case	"MUSIC":
					ImageFile = "ExpressResources.Showbiz.musicnews_small.png";
					break;

				case	"DEARABBY":
					ImageFile = "ExpressResources.Showbiz.dearabby_small.png";
					break;

				case	"NEWSOFWEIRD":
					ImageFile = "ExpressResources.Showbiz.weirdnews_small.png";
					break;

				case	"ARTS-CA-FR":
					ImageFile = "ExpressResources.News.canadianpress_small.png";
					break;

				case	"HOLLYWOOD":
					ImageFile = "ExpressResources.Showbiz.hollywoodnews_small.png";
					break;

				case	"BUSINESS":
					ImageFile = "ExpressResources.Money.business_small.png";
					break;

				case	"MARKETS":
					ImageFile = "ExpressResources.Money.marketnews_small.png";
					break;

				case	"BURNS":
					ImageFile = "ExpressResources.Money.scottburns_small.png";
					break;

				case	"BUSINESS-CA-FR":
					ImageFile = "ExpressResources.News.canadianpress_small.png";
					break;

				case	"SPORTS-CA-FR":
					ImageFile = "ExpressResources.News.canadianpress_small.png";
					break;

				case	"SPORTS":
					ImageFile = "ExpressResources.Sports.racing_news_small.png";
					break;

				case	"REDSPORTS":
					ImageFile = "ExpressResources.Sports.red_small.png";
					break;

				case	"FEATURESSPORTS":
					ImageFile = "ExpressResources.Sports.racing_news_small.png";
					break;
			}

			if( ImageFile != string.Empty )
			{
				CategoryImage = Utility.LoadImage(ImageFile);
			}
		}

		/// ******************************************************************
		/// <summary>
		/// Serialize the Newsitems to a stream
		/// </summary>
		/// <param name="writer">Writer to serialize object to</param>
		/// *********************************************************************
		public bool Serialize(BinaryWriter writer)
		{
			writer.Write( Items.Count );

			for( int i = 0; i < Items.Count; i++ )
			{
				Items[i].Serialize( writer );
			}

			return true;
		}

		/// ******************************************************************
		/// <summary>
		/// Deserialize the Newsitems
		/// </summary>
		/// <param name="reader">Reader to deserialize from</param>
		/// *********************************************************************
		public bool Deserialize(BinaryReader reader, string version)
		{
			int len = reader.ReadInt32();

			for( int i = 0; i < len; i++ )
			{
				NewsItem    story = new NewsItem();
				bool	deserializeOK = story.Deserialize( reader, version );
				// Stories that fail to read are skipped; the rest are wired to the change event
				// and indexed as AddItem does.
				if ( deserializeOK )
				{
					story.NewsItemChanged += new NewsItemChanged(OnNewsItemChanged);
					hashtable[ story.Number ] = story;
					Items.Add( story );
				}
			}   
			return true;
		}

		#region	ISupportCategoriesControl	Members

		string ISupportCategoriesControl.CategoryID
		{
			get	{	return this.CategoryID;	}
		}

		string ISupportCategoriesControl.CategoryTitle
		{
			get
			{	
				// Shows the title with unread and total counts, e.g. "Health (3/12)".
				return string.Format( "{0} ({1}/{2})",
					this.CategoryTitle, this.UnreadItems, this.TotalItems );
			}
		}

		Image ISupportCategoriesControl.CategoryImage
		{
			get 	
			{	
				if( null == CategoryImage )
				{
					LoadDefaultCategoryImage();
				}
				return CategoryImage;	
			}
		}

		#endregion
	}
}
