/*
 * Keeps a process-wide cache of arbitrary values keyed by string and persists it to the "anything"
 * cache file through CacheFileTool. AnythingCache is created and loaded lazily on first access to
 * Instance, and SaveToCache writes it back only if that has happened. Each entry is stored as a
 * type name plus text. On reload only strings become values at once; other entries keep their raw
 * text until Retrieve names a registered IDeserializeAnything format, which parses the text once
 * and caches the result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using RalleNix.Interfaces;
using RalleNix.Miscellaneous;

namespace RalleNix.Data
{
	interface IDeserializeAnything
	{
		object DeserializeThis(string source);
	}

	class AnythingCacheItem	:	ISerializable
	{
		public	string	key			=	string.Empty;
		public	string	raw			=	string.Empty;
		public	object	data		=	null;
		public	string	datatype	=	string.Empty;

		/// <summary>
		/// Writes key, type name and text. A live value supplies its own type name and ToString
		/// text; otherwise the unparsed datatype and raw text are written back unchanged, so
		/// entries never retrieved still round-trip.
		/// </summary>
		public	bool	Serialize(BinaryWriter writer)
		{
			writer.Write( key );
			if( data == null )
			{
				writer.Write( datatype );
				writer.Write( raw );
			}
			else
			{
				writer.Write( data.GetType().Name );
				writer.Write( data.ToString() );
			}
			return true;
		}

		public	bool	Deserialize( BinaryReader reader, string version )
		{
			key			=	reader.ReadString();
			datatype	=	reader.ReadString();
			raw			=	reader.ReadString();
			// Only String values are restored directly; every other type keeps its text in raw
			// until Retrieve parses it.
			switch( datatype )
			{
				case "String":
					data	=	this.raw;
					raw		=	string.Empty;
					break;
			}
			return true;
		}
	}

	public class AnythingCache	:	ISerializable
	{
		private static	AnythingCache	_SingleInstance;

		public static AnythingCache	Instance
		{
			get
			{
				if( _SingleInstance == null )
				{
					_SingleInstance = new AnythingCache();
					_SingleInstance.LoadFromCache();
				}

				return _SingleInstance;
			}
		}

		private Dictionary<string, AnythingCacheItem>		Items	=	new Dictionary<string, AnythingCacheItem>();
		private Dictionary<string, IDeserializeAnything>			Formats	=	new Dictionary<string, IDeserializeAnything>();

		protected AnythingCache()
		{
		}

		protected void LoadFromCache()
		{
			string	cacheFileName = CacheFileTool.CalcCacheFileName( "anything" );
			CacheFileTool	tool = new CacheFileTool( cacheFileName );
			tool.Load( this );
		}

		public static bool SaveToCache()
		{
			if(_SingleInstance != null)
			{
				return	_SingleInstance.InternalSaveToCache();
			}

			return false;
		}

		protected bool	InternalSaveToCache()
		{
			string cacheFileName = CacheFileTool.CalcCacheFileName( "anything" );
			CacheFileTool	tool = new CacheFileTool( cacheFileName );
			tool.Save( this );
			return true;
		}

		/// <summary>
		/// Formats are keyed by the class name of the deserializer itself, so Retrieve's typedesc
		/// must name that class; objects that do not implement IDeserializeAnything are ignored.
		/// </summary>
		public	void	AddDataFormat( object format )
		{
			IDeserializeAnything	serializable	=	format as IDeserializeAnything;
			if( serializable != null )
			{
				string	index	=	format.GetType().Name;
				Formats[ index ] = serializable;
			}
		}

		/// <summary>
		/// For a new key, data must be non-null because its type name is read; for an existing key
		/// only the value is swapped.
		/// </summary>
		public	void	Replace( string key, object data )
		{
			if( Items.ContainsKey( key ) )
			{
				AnythingCacheItem	item	=	Items[ key ];
				item.data = data;
			}
			else
			{
				AnythingCacheItem	item	= new AnythingCacheItem();
				item.key = key;
				item.datatype = data.GetType().Name;
				item.data = data;

				Items[ key ] = item;
			}
		}

		public	object				Retrieve( string key, string typedesc )
		{
			if( Items.ContainsKey( key ) )
			{
				AnythingCacheItem	item	=	Items[ key ];
				// Already-parsed entries are returned as they are; an unparsed entry with no
				// matching format returns null and keeps its raw text.
				if( item.data == null && Formats.ContainsKey( typedesc ) )
				{
					item.data = Formats[ typedesc ].DeserializeThis( item.raw );
					item.raw = string.Empty;
				}

				return item.data;
			}

			return null;
		}

		public	bool	Serialize(BinaryWriter writer)
		{
			writer.Write( Items.Count );

			foreach( AnythingCacheItem item in Items.Values )
			{
				item.Serialize( writer );
			}

			return true;
		}

		public	bool	Deserialize(BinaryReader reader, string version)
		{
			int	numItems	=	reader.ReadInt32();
			for( int i = 0; i < numItems; i++ )
			{
				AnythingCacheItem	item	=	new AnythingCacheItem();
				item.Deserialize( reader, version );
				Items[ item.key ] = item;
			}

			return true;
		}
	}
}
