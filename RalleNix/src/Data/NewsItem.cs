/*
 * Holds one news story and its state, and merges, persists and shares it. Setting Timestamp also
 * fills Date, and changing ReadStory raises NewsItemChanged, which a containing category uses to
 * mark itself dirty. Copy merges a freshly fetched version into a stored one with rules that keep
 * the longer story text. Serialize and Deserialize write and read the fields in one fixed order
 * ending with an optional thumbnail bitmap. The share methods build SMS and email text from the
 * title and story.
 */
using System;
using System.Drawing;
using System.IO;

using RalleNix.Interfaces;
using RalleNix.util.logging;
using RalleNix.Miscellaneous;
using RalleNix.Server;

namespace RalleNix.Data
{
	public delegate void NewsItemChanged(object sender);

	/// <summary>
	/// Class to deal with all information concerning a news story
	/// </summary>
	public class NewsItem	:	ISerializable, ISupportGetTickerText, ISupportShareContent
	{
		public string	Category		=	string.Empty;
		public string	Title			=	string.Empty;
		public string	Story			=	string.Empty;
		public string	Number			=	string.Empty;
		public bool		Summary			=	true;
		public char     HasImage		=	'U';
		public char     HasVideo		=	'U';
		public Image	ThumbnailImage	=	null;
		public string	ImageCaption	=	string.Empty;
		public string	ImageCredit		=	string.Empty;
		public string	VideoURL		=	string.Empty;
		public string	LocalVideoURL	=	string.Empty;

		public event NewsItemChanged NewsItemChanged;

		protected virtual void OnNewsItemChanged()
		{
			if( NewsItemChanged != null )
			{
				NewsItemChanged(this);
			}
		}

		protected string  _timestamp  = string.Empty;
		public string Timestamp
		{
			get{ return _timestamp; }
			// An empty value leaves Date as it was; otherwise the text is parsed with "EST"
			// removed first.
			set
			{
				_timestamp = value;

				if( _timestamp != string.Empty )
				{
					_date = Utility.ParseDateTime( _timestamp.Replace("EST", "") );					
				}
			}
		}

		protected DateTime _date = DateTime.MinValue;
		public DateTime Date
		{
			get{	return	_date;	}
		}	

		protected bool	_ReadStory	= false;
		public bool ReadStory
		{
			get 
			{ 
				return _ReadStory; 
			}

			// The event fires only on a real change, so assigning the same value does not mark the
			// owner dirty.
			set
			{
				if( _ReadStory != value )
				{
					_ReadStory = value;
					OnNewsItemChanged();
				}
			}
		}

		public bool FullStory
		{
			get
			{
				return ! Summary;
			}
		}

		public Image NewsImage
		{
			get
			{
				return ImageCache.GetImage( Number );
			}
		}

		/// <summary>
		/// Two items are equal when both Category and Title match; Number and story text are not
		/// compared.
		/// </summary>
		public override bool Equals( Object obj )
		{
			NewsItem	story	= obj as NewsItem;
			bool		eq		= false;

			if( story != null )
			{
				eq = story.Category.Equals( this.Category )
					&& story.Title.Equals( this.Title );
			}

			return eq;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode ();
		}

		/// <summary>
		/// Merges this item into story, the argument, and reports whether anything changed. The
		/// thumbnail is always overwritten but counts as a change only when story had none. A new
		/// title brings this timestamp with it. While story is still a summary it takes this
		/// Summary flag and, on any length difference, this text. Once story holds a full story,
		/// its text is replaced only by longer text, e.g. a stored 800-character full story ignores
		/// an incoming 200-character summary.
		/// </summary>
		public	bool	Copy( NewsItem	story )
		{
			bool	changed	= false;

			if((story.ThumbnailImage == null) && (this.ThumbnailImage != null))
			{
				changed = true;
			}

			story.ThumbnailImage = this.ThumbnailImage;

			if( story.Title != this.Title )
			{
				story.Timestamp = this.Timestamp;
				story.Title = this.Title;
				changed = true;
			}

			if( story.Summary )
			{
				if( story.Summary != this.Summary )
				{
					story.Summary = this.Summary;
					changed = true;
				}

				// Assume the full story is longer than the summary
				if( story.Story.Length != this.Story.Length )
				{
					story.Timestamp = this.Timestamp;
					story.Story = this.Story;
					changed = true;
				}
			}
			// Otherwise, we don't care about full story != summary
			//but we do care if the full is longer.
			else if( this.Story.Length > story.Story.Length )
			{
				story.Timestamp = this.Timestamp;
				story.Story = this.Story;
				changed = true;
			}

			return changed;
		}

		/// <summary>
		/// Returns whether the items are equal, not whether Copy changed anything.
		/// </summary>
		public bool CopyOnEqual( NewsItem story )
		{
			if( this.Equals( story ) )
			{
				Copy( story );
				return true;
			}

			return false;
		}

		/// ******************************************************************
		/// <summary>
		/// Serialize the NewsItem to a stream
		/// </summary>
		/// <param name="writer">Writer to serialize object to</param>
		/// *********************************************************************
		public bool Serialize(BinaryWriter writer)
		{
			writer.Write( this.Category );
			writer.Write( this.Title );
			writer.Write( this.Story );
			writer.Write( this.Number );
			writer.Write( this.Summary );
			writer.Write( this.HasImage );
			writer.Write( this.Timestamp );
			writer.Write( this._ReadStory );
			writer.Write( this.HasVideo );

			if( ThumbnailImage != null )
			{
				writer.Write( true );
				Bitmap	bmp = ThumbnailImage as Bitmap;
				if( bmp != null )
				{
					Utility.SerializeBitmap( writer, bmp );
				}
			}
			else
			{
				writer.Write( false );
			}

			return true;
		}

		/// ******************************************************************
		/// <summary>
		/// Deserialize the NewsItem
		/// </summary>
		/// <param name="reader">Reader to deserialize from</param>
		/// *********************************************************************
		public bool Deserialize(BinaryReader reader, string version)
		{
			double verdouble	= Utility.ParseDouble(version);

			try
			{
				this.Category = reader.ReadString();
				this.Title = reader.ReadString();
				this.Story = reader.ReadString();
				this.Number = reader.ReadString();
				this.Summary = reader.ReadBoolean();
				this.HasImage = reader.ReadChar();
				// Assigned through the property so Date is recomputed; the read flag is set
				// through its field so loading raises no change event.
				this.Timestamp = reader.ReadString();
				this._ReadStory = reader.ReadBoolean();
				this.HasVideo = reader.ReadChar();

				bool hasImage = reader.ReadBoolean();

				if( hasImage )
				{
					ThumbnailImage = Utility.DeserializeBitmap( reader );
				}   
			}
			catch
			{
				Logger.global.warning("NewsItem.Deserialize exception");
				return false;
			}

			return true;
		}

		#region ISupportGetTickerText
		public string GetTickerText()
		{
			return this.Title;
		}
		#endregion // ISupportGetTickerText

		#region ISupportShareContent Members

		public object GetItemKey()
		{
			return this;
		}

		public string ProvideSmsMessage()
		{
			System.Text.StringBuilder	builder	= new System.Text.StringBuilder();

			builder.Append("<Name> has sent you a Pocket Express News Headline: ");
			builder.Append(this.Title);
			builder.Append(" - <Message>");
			builder.Append(SharedStrings.SMSTagLine);

			return builder.ToString();
		}

		public string ProvideEmailSubject()
		{
			return this.Title;
		}

		public string ProvideEmailBody()
		{
			// When sharing full stories is enabled and only a summary is held, NewsProxyServer is
			// run for this item before Story is read below.
			if(NewsSettings.Instance.ShareFull && this.Summary)
			{
				NewsProxyServer	fullStory	= new NewsProxyServer();
				fullStory.FullStoryItem	= this;
				fullStory.Process();
			}

			System.Text.StringBuilder	builder	= new System.Text.StringBuilder();

			// The <Name> and <Message> tokens are written literally.
			builder.Append("<Name> has sent you a Pocket Express News Article:\n\n\n");
			builder.Append("<Message>");
			builder.Append(this.Story);
			builder.Append("\n\n\n");
			builder.Append(SharedStrings.EmailTagLine);

			return builder.ToString();
		}

		#endregion
	}
}
