/*
 * Builds the query for a system-data request and parses the reply into the shared TravelSettings
 * lists. ConstructURL names the sections to fetch. ProcessResponse reads an outer tag, then hands
 * each inner section tag to its own parser and reads one more tag as that section's close. The
 * parsers read delimited tokens through psBase and tags through ParseTag, so each must use up
 * exactly its own content or later tag checks go wrong. State shared across calls is the static
 * tag buffer and psBase.delimiter, which TRAV, CCV, SPO and 7_TRAV each set before reading.
 */
#region Using directives

using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

using RalleNix.Data;
using RalleNix.Miscellaneous;

#endregion

namespace RalleNix.Server.Supercall
{
	/// <summary>
	/// The only instance state is bDoMonthly, fixed at construction; the tag buffer is static and
	/// shared by all instances.
	/// </summary>
	public class SupercallSystemData : RalleNix.Interfaces.ISupportSupercall
	{
		#region Construction

		/// <summary>
		/// bMonthly picks between asking for five sections or for currencies alone in ConstructURL.
		/// </summary>
		public SupercallSystemData( bool bMonthly )
		{
			this.bDoMonthly = bMonthly;
		}	//End SupercallSystemData()

		#endregion

		#region SupportsSupercall Members

		public string GetDesc()
		{
			return "System Data";
		}	//End GetDesc()

		public string GetCommand()
		{
			return "STD_data_updt";
		}	//End GetCommand()

		public void ConstructURL( int id, StringBuilder sbURL)
		{
			SupercallProxyServer.AccountMgmtURLElement( id, this.GetCommand(), 
				1, sbURL );	//1 == new style appending

			// The section codes appended here are the tags ProcessResponse dispatches on, so a
			// monthly request gets back TRAV, FDS, HTS, CCV and SPO sections and a daily one only
			// CCV.
			if(this.bDoMonthly)
			{
				sbURL.Append( "TRAV,FDS,HTS,CCV,SPO" );
			}
			else
			{
				sbURL.Append( "CCV" );
			}
		}	//End ConstructURL()

		/// <summary>
		/// Section parsers return false on unexpected input, but their results are ignored: the
		/// loop reads one tag as the close and carries on from wherever the stream stands.
		/// </summary>
		public bool ProcessResponse( Stream dataStream, ProxyServerBase psBase )
		{
			//Init parsing.
			string szTag = this.ParseTag( dataStream );
			// Turns the opening tag into its closing form, e.g. "<X>" becomes "</X>". An empty
			// first tag, from a null or finished stream, gives an empty expected tag and the loop
			// never runs.
			string szTagExpected = szTag.Length > 0 ? szTag.Insert(1, "/") : String.Empty;

			//Continue until the closing tag is read.
			while( szTag != String.Empty )
			{
				// At end of stream ParseTag returns an empty string, which matches no case; the
				// skip read below then also returns empty and the loop ends.
				szTag = this.ParseTag( dataStream );
				if( szTag.Equals( szTagExpected ) )
				{
					break;
				}
				// Tags not listed here are skipped without reading their content, so the next read
				// treats the first part of that content as the closing tag.
				switch( szTag )
				{
					//Handle the Travel Prefs
					case "<TRAV>":
					{
						this.ProcessTRAV( dataStream, psBase );
						break;
					}	//End <TRAV>
					
					//Handle the Airlines and Cities
					case "<FDS>":
					{
						this.ProcessFDS( dataStream, psBase );
						break;
					}	//End <FDS>
					
					//Handle the Hotels
					case "<HTS>":
					{
						this.ProcessHTS( dataStream, psBase );
						break;
					}	//End <HTS>

					//Handle the Currencies
					case "<CCV>":
					{
						this.ProcessCCV( dataStream, psBase );
						break;
					}	//End <ccv>
	
					//Handle the Sports Ticker Teams
					case "<SPO>":
					{
						this.ProcessSPO( dataStream, psBase );
						break;
					}	//End <SPO>

					// Not among the codes ConstructURL requests, but parsed whenever the response
					// contains it.
					case "<7_TRAV>":
					{
						this.Process7_TRAV( dataStream, psBase );
						break;
					}
				}	//End switch

				//Skip the section's closing tag.
				szTag = this.ParseTag( dataStream );
			}	//End while !close tag read

	
			// The only return value is true, whatever the sections parsed.
			return true;
		}	//End ProcessResponse()

		#endregion SupportsSupercall Members
		
		#region Attributes

		/// <summary>
		/// Set only by the constructor and read only by ConstructURL.
		/// </summary>
		protected bool bDoMonthly;

		#endregion Attributes

		#region Utilities

		/// <summary>
		/// Reads the next tag (everything up to and including '>') from the
		/// stream.
		/// </summary>
		protected string ParseTag( Stream dataStream )
		{
			// A null stream yields an empty tag, which ends ProcessResponse's loop at once.
			if( dataStream == null )
			{
				return String.Empty;
			}

			// Resets the shared buffer so each call returns only the tag just read.
			_sb.Length = 0;
			char ch = '\0';
			do
			{
				// Each byte becomes one char, so only single-byte text reads back as written.
				int nByte = dataStream.ReadByte();
				if( nByte == -1 )
				{
					break;
				}
				ch = (char) nByte;
				_sb.Append( ch );
			} while( ch != '>' );

			// Returns everything from the current position through the first '>', leading bytes
			// included; if the stream ends first, it returns what was read, possibly empty.
			return _sb.ToString();
		}	//End ParseTag()

		/// <summary>
		/// Expects a token containing "start", then "catCount-N", then per category a skipped
		/// token, the category name, "links-M" and M links of five tokens, the first skipped.
		/// </summary>
		private bool ProcessTRAV( Stream dataStream, ProxyServerBase psBase )
		{
			// Set before the first token, since a preceding SPO section leaves the delimiter as
			// "~".
			psBase.delimiter = "!@~";

			//Start.
			string szCommand = psBase.ParseToken( dataStream );
			if( szCommand.IndexOf( "start" ) == -1 )
			{
				return false;
			}

			//catCount
			szCommand = psBase.ParseToken( dataStream );
			if ( !szCommand.StartsWith( "catCount-" ) )
			{
				return false;
			}

			// For "catCount-3" the text after the prefix is "3", giving three categories.
			int nCount = Utility.ParseInteger( szCommand.Substring( 
				"catCount-".Length ) );

			// Cleared first because a List capacity cannot be set below its current count.
			TravelSettings.Instance.TravelLinkCatagories.Clear();
			TravelSettings.Instance.TravelLinkCatagories.Capacity = 
				this.CapacityFor( nCount, dataStream );

			// The stream check stops the loop early on a seekable stream that runs out before
			// nCount categories.
			for ( int i=0; i<nCount && this.HasMoreData( dataStream ); i++ )
			{
				//cat
				psBase.ParseToken( dataStream );
				string catValue = psBase.ParseToken( dataStream );

				//Setup new criteria
				TravelLinkCatagoryItem newCrit = 
					new TravelLinkCatagoryItem();
				newCrit.Catagory = catValue;

				szCommand = psBase.ParseToken( dataStream );
				// Returning here drops the category being built; categories added before it stay
				// in the list.
				if ( !szCommand.StartsWith( "links-" ) )
				{
					return false;
				}

				int nItems = Utility.ParseInteger( szCommand.Substring( 
					"links-".Length ) );
				newCrit.Items.Capacity = this.CapacityFor( nItems, dataStream );

				for ( int j = 0; j < nItems && this.HasMoreData( dataStream ); j++ )
				{
					//sid
					psBase.ParseToken( dataStream );
					
					//Setup new item
					TravelLinkItem newItem = new TravelLinkItem();
					
					newItem.CompanyID = psBase.ParseToken( dataStream );
					newItem.Company = psBase.ParseToken( dataStream );
					newItem.PhoneNumberID = psBase.ParseToken( dataStream );
					newItem.PhoneNumber = psBase.ParseToken( dataStream );

					//Add the new item
					newCrit.Items.Add( newItem );
				}
				//Add the new criteria
				TravelSettings.Instance.TravelLinkCatagories.Add( newCrit );
			}



			return true;
		}	//End ProcessTRAV()

		/// <summary>
		/// The airline and city blocks must follow each other directly as
		/// &lt;AL&gt;…&lt;/AL&gt;&lt;CL&gt;…&lt;/CL&gt;; any other tag stops parsing with false,
		/// leaving the rest for ProcessResponse's next read.
		/// </summary>
		private bool ProcessFDS( Stream dataStream, ProxyServerBase psBase )
		{
			string tag = this.ParseTag( dataStream );
			if ( !tag.Equals( "<AL>" ) )
			{
				return false;
			}

			this.ProcessFDS_AL( dataStream, psBase );

			tag = this.ParseTag( dataStream );
			if ( !tag.Equals( "</AL>" ) )
			{
				return false;
			}
			
			tag = this.ParseTag( dataStream );
			if ( !tag.Equals( "<CL>" ) )
			{
				return false;
			}

			this.ProcessFDS_CL( dataStream, psBase );

			tag = this.ParseTag( dataStream );
			if ( !tag.Equals( "</CL>" ) )
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Reads with whatever delimiter psBase holds; FDS does not set one, so it depends on an
		/// earlier section having done so.
		/// </summary>
		private bool ProcessFDS_AL( Stream dataStream, ProxyServerBase psBase )
		{
			string szCommand = psBase.ParseToken( dataStream );
			if( szCommand.IndexOf( "start" ) == -1)
			{
				return false;
			}

			// Unlike TRAV, the count arrives as a bare number with no prefix.
			int nCount = Utility.ParseInteger( 
				 psBase.ParseToken( dataStream ) );
	
			//Resync the references.
			TravelSettings.Instance.Airlines.Clear();
			TravelSettings.Instance.Airlines.Capacity = 
				this.CapacityFor( nCount, dataStream );

			for( int i=0; i<nCount && this.HasMoreData( dataStream ); i++ )
			{
				AirlineItem item = new AirlineItem();
				item.Code = psBase.ParseToken( dataStream );
				item.Name = psBase.ParseToken( dataStream );
	
				TravelSettings.Instance.Airlines.Add( item );
			}	//end for i < count

			return true;
		}	//End ProcessFDS_AL()

		/// <summary>
		/// City entries are read but not stored; reading them keeps the stream in line for the
		/// "&lt;/CL&gt;" check that follows.
		/// </summary>
		private bool ProcessFDS_CL( Stream dataStream, ProxyServerBase psBase )
		{
			string szCommand = psBase.ParseToken( dataStream );
			if( szCommand.IndexOf( "start" ) == -1)
			{
				return false;
			}

			int nCount = Utility.ParseInteger( 
				psBase.ParseToken( dataStream ) );

			for( int i=0; i<nCount && this.HasMoreData( dataStream ); i++ )
			{
				//Skip the code and the name.
				psBase.ParseToken( dataStream );
				psBase.ParseToken( dataStream );
			}	//end for i < count

			return true;
		}	//End ProcessFDS_CL()

		/// <summary>
		/// Fills the country list with a code and a name per entry, using the delimiter left by an
		/// earlier section.
		/// </summary>
		private bool ProcessHTS( Stream dataStream, ProxyServerBase psBase )
		{
			string szCommand = psBase.ParseToken( dataStream );
			if( szCommand.IndexOf( "start" ) == -1)
			{
				return false;
			}

			int nCount = Utility.ParseInteger( 
				psBase.ParseToken( dataStream ) );
	
			//Resync the references.
			TravelSettings.Instance.Countries.Clear();
			TravelSettings.Instance.Countries.Capacity = 
				this.CapacityFor( nCount, dataStream );

			for( int i=0; i<nCount && this.HasMoreData( dataStream ); i++ )
			{
				CountryItem item = new CountryItem();
				item.Code = psBase.ParseToken( dataStream );
				item.Name = psBase.ParseToken( dataStream );

				TravelSettings.Instance.Countries.Add( item );
			}	//end for i < count

			return true;
		}	//End ProcessHTS()

		private bool ProcessCCV( Stream dataStream, ProxyServerBase psBase )
		{
			// Set here too: the daily call asks for CCV alone, without the TRAV section that
			// sets it otherwise.
			psBase.delimiter = "!@~";

			string szCommand = psBase.ParseToken( dataStream );
			if( szCommand.IndexOf( "start" ) == -1)
			{
				return false;
			}

			int nCount = Utility.ParseInteger( 
				psBase.ParseToken( dataStream ) );
			
			//Resync the translations.
			TravelSettings.Instance.Currencies.Clear();
			TravelSettings.Instance.Currencies.Capacity = 
				this.CapacityFor( nCount, dataStream );

			// Each currency takes five tokens, in the order key, symbol, name, rate, priority.
			for( int i=0; i<nCount && this.HasMoreData( dataStream ); i++ )
			{
				CurrencyItem item = new CurrencyItem();
				item.Key = psBase.ParseToken( dataStream );
				item.Symbol = psBase.ParseToken( dataStream );
				item.Name = psBase.ParseToken( dataStream );
				item.Rate = Utility.ParseFloat( psBase.ParseToken( dataStream ) );
				item.Priority = Utility.ParseInteger( psBase.ParseToken( dataStream ) );

				TravelSettings.Instance.Currencies.Add( item );
			}	//end for i < count

			return true;
		}	//End ProcessCCV()

		/// <summary>
		/// Reads seven league blocks in a fixed order, MLB, NBA, NFL, NHL, NCAAB, NCAAW, NCAAF; the
		/// first tag out of place stops parsing and leaves later leagues unread.
		/// </summary>
		private bool ProcessSPO( Stream dataStream, ProxyServerBase psBase )
		{
			// SPO tokens use a single "~", so TRAV and CCV must set their own delimiter again.
			psBase.delimiter = "~";

			//Init parsing.
			string szTag = this.ParseTag( dataStream );
			if( !szTag.Equals( "<MLB>" ) )
			{
				return false;
			}

			this.ProcessSPO_MLB( dataStream, psBase );

			//End tag
			szTag = this.ParseTag( dataStream );
			if( !szTag.Equals( "</MLB>" ) )
			{
				return false;
			}

			szTag = this.ParseTag( dataStream );
			if( !szTag.Equals( "<NBA>" ) )
			{
				return false;
			}

			this.ProcessSPO_NBA( dataStream, psBase );

			//End tag
			szTag = this.ParseTag( dataStream );
			if( !szTag.Equals( "</NBA>" ) )
			{
				return false;
			}

			szTag = this.ParseTag( dataStream );
			if( !szTag.Equals( "<NFL>" ) )
			{
				return false;
			}

			this.ProcessSPO_NFL( dataStream, psBase );

			//End tag
			szTag = this.ParseTag( dataStream );
			if( !szTag.Equals( "</NFL>" ) )
			{
				return false;
			}

			szTag = this.ParseTag( dataStream );
			if( !szTag.Equals( "<NHL>" ) )
			{
				return false;
			}

			this.ProcessSPO_NHL( dataStream, psBase );

			//End tag
			szTag = this.ParseTag( dataStream );
			if( !szTag.Equals( "</NHL>" ) )
			{
				return false;
			}

			szTag = this.ParseTag( dataStream );
			if( !szTag.Equals( "<NCAAB>" ) )
			{
				return false;
			}

			this.ProcessSPO_NCAAB( dataStream, psBase );

			//End tag
			szTag = this.ParseTag( dataStream );
			if( !szTag.Equals( "</NCAAB>" ) )
			{
				return false;
			}

			szTag = this.ParseTag( dataStream );
			if( !szTag.Equals( "<NCAAW>" ) )
			{
				return false;
			}

			this.ProcessSPO_NCAAW( dataStream, psBase );

			//End tag
			szTag = this.ParseTag( dataStream );
			if( !szTag.Equals( "</NCAAW>" ) )
			{
				return false;
			}

			szTag = this.ParseTag( dataStream );
			if( !szTag.Equals( "<NCAAF>" ) )
			{
				return false;
			}

			this.ProcessSPO_NCAAF( dataStream, psBase );

			//End tag
			szTag = this.ParseTag( dataStream );
			if( !szTag.Equals( "</NCAAF>" ) )
			{
				return false;
			}

			return true;
		}	//End ProcessSPO()

		/// <summary>
		/// A first token containing "error" skips the team list, so the next tag read must directly
		/// follow that token.
		/// </summary>
		private bool ProcessSPO_MLB( Stream dataStream, ProxyServerBase psBase)
		{
			string szCommand = psBase.ParseToken( dataStream );
			if( szCommand.IndexOf( "error" ) >=0 )
			{
				return false;
			}

			SupercallSportsMlbTeamList list = 
				new SupercallSportsMlbTeamList();
			list.ProcessData( dataStream, psBase );

			return true;
		}	//End ProcessSPO_MLB()

		private bool ProcessSPO_NBA( Stream dataStream, ProxyServerBase psBase)
		{
			string szCommand = psBase.ParseToken( dataStream );
			if( szCommand.IndexOf( "error" ) >=0 )
			{
				return false;
			}

			SupercallSportsNbaTeamList list = 
				new SupercallSportsNbaTeamList();
			list.ProcessData( dataStream, psBase );

			return true;
		}	//End ProcessSPO_NBA()

		private bool ProcessSPO_NFL( Stream dataStream, ProxyServerBase psBase)
		{
			string szCommand = psBase.ParseToken( dataStream );
			if( szCommand.IndexOf( "error" ) >=0 )
			{
				return false;
			}

			SupercallSportsNflTeamList list = 
				new SupercallSportsNflTeamList();
			list.ProcessData( dataStream, psBase );

			return true;
		}	//End ProcessSPO_NFL()

		private bool ProcessSPO_NHL( Stream dataStream, ProxyServerBase psBase)
		{
			string szCommand = psBase.ParseToken( dataStream );
			if( szCommand.IndexOf( "error" ) >=0 )
			{
				return false;
			}

			SupercallSportsNhlTeamList list = 
				new SupercallSportsNhlTeamList();
			list.ProcessData( dataStream, psBase );

			return true;
		}	//End ProcessSPO_NHL()

		private bool ProcessSPO_NCAAF( Stream dataStream, ProxyServerBase psBase)
		{
			string szCommand = psBase.ParseToken( dataStream );
			if( szCommand.IndexOf( "error" ) >=0 )
			{
				return false;
			}

			SupercallSportsNcaafTeamList list = 
				new SupercallSportsNcaafTeamList();
			list.ProcessData( dataStream, psBase );

			// The conference list is read straight after the team list from the same stream, so
			// their order must match the response.
			SupercallSportsNcaafConferenceList clist = 
				new SupercallSportsNcaafConferenceList();
			clist.ProcessData( dataStream, psBase );

			return true;
		}	//End ProcessSPO_NCAAF()


		private bool ProcessSPO_NCAAB( Stream dataStream, ProxyServerBase psBase)
		{
			string szCommand = psBase.ParseToken( dataStream );
			if( szCommand.IndexOf( "error" ) >=0 )
			{
				return false;
			}

			SupercallSportsNcaabTeamList list = 
				new SupercallSportsNcaabTeamList();
			list.ProcessData( dataStream, psBase );

			SupercallSportsNcaabConferenceList clist = 
				new SupercallSportsNcaabConferenceList();
			clist.ProcessData( dataStream, psBase );

			return true;
		}	//End ProcessSPO_NCAAB()

		private bool ProcessSPO_NCAAW( Stream dataStream, ProxyServerBase psBase)
		{
			string szCommand = psBase.ParseToken( dataStream );
			if( szCommand.IndexOf( "error" ) >=0 )
			{
				return false;
			}

			SupercallSportsNcaawTeamList list = 
				new SupercallSportsNcaawTeamList();
			list.ProcessData( dataStream, psBase );

			SupercallSportsNcaawConferenceList clist = 
				new SupercallSportsNcaawConferenceList();
			clist.ProcessData( dataStream, psBase );

			return true;
		}	//End ProcessSPO_NCAAW()

		/// <summary>
		/// Parses rows of live travel items, each with optional images for the item and its detail.
		/// </summary>
		private bool Process7_TRAV( Stream dataStream, ProxyServerBase psBase )
		{
			psBase.delimiter = "!@~";

			//Start.
			string szCommand = psBase.ParseToken( dataStream );
			// The status token is split on ":=", e.g. "x:=success" gives "x" and "success"; any
			// other status leaves LiveTravel as it was.
			string[] results = Regex.Split( szCommand, ":=" );
			if ( results[1] == "success" )
			{
				//Message Count.
				szCommand = psBase.ParseToken( dataStream );
				results = Regex.Split( szCommand, ":=" ); 
				// The message count uses the same "name:=value" form as the status token.
				int nMsgCount = Utility.ParseInteger( results[1] );
	
				//Resync the items.
				TravelSettings.Instance.LiveTravel.Clear();
				TravelSettings.Instance.LiveTravel.Capacity = 
					this.CapacityFor( nMsgCount, dataStream );

				for( int i=0; i<nMsgCount && this.HasMoreData( dataStream ); i++)
				{
					CallNowItem item = new CallNowItem();

					//RowID
					psBase.ParseToken( dataStream );

					item.DisplayOrder = Utility.ParseInteger( 
						psBase.ParseToken( dataStream ) );

					item.ListID = psBase.ParseToken( dataStream );
					item.Title = psBase.ParseToken( dataStream );
					item.SubTitle = psBase.ParseToken( dataStream );

					szCommand = psBase.ParseToken( dataStream );
					// "None" leaves ExpDate at its default rather than parsing a date.
					if ( szCommand != "None" ) 
					{
						item.ExpDate = Utility.ParseDateTime( szCommand );
					}

					item.Type = psBase.ParseToken( dataStream );

					// Every parsed item is marked as having details, and each gets a new detail
					// object.
					item.HasDetails = "Y";
					item.Detail = new CallNowItemDetail();

					item.Detail.ShortDesc = psBase.ParseToken( dataStream );
					item.Detail.LongDesc = psBase.ParseToken( dataStream );

					//Handle the item level graphic
					item.ImageFlag = psBase.ParseToken( dataStream );
					if( item.ImageFlag == "Y" )
					{
						item.ImageExtension = psBase.ParseToken( dataStream );
						item.ImageSize = Utility.ParseInteger( 
							psBase.ParseToken( dataStream ) );

						// For "jpg", ImageSize bytes of raw data are read; for "txt", one token;
						// any other extension reads nothing more, so the next token is taken as
						// the detail text.
						if( item.ImageExtension == "jpg" )
						{
							// The raw image has no delimiter of its own, so Position is moved past
							// the one that follows; setting Position needs a seekable stream.
							item.Image = psBase.ParseImage( dataStream, 
								item.ImageSize );

							//Advance past the trailing separator
							dataStream.Position += psBase.delimiter.Length;
						}
						else if( item.ImageExtension == "txt" )
						{
							item.ImageText = psBase.ParseToken( dataStream );
						}
					}

					//Handle the details graphic
					item.Detail.ImageFlag = psBase.ParseToken( dataStream );
					// The detail image follows the same flag, extension, size and data layout as
					// the item image.
					if( item.Detail.ImageFlag == "Y" )
					{
						item.Detail.ImageExtension = 
							psBase.ParseToken( dataStream );
						item.Detail.ImageSize = Utility.ParseInteger( 
							psBase.ParseToken( dataStream ) );

						if( item.Detail.ImageExtension == "jpg" )
						{
							item.Detail.Image = psBase.ParseImage( dataStream, 
								item.Detail.ImageSize );

							//Advance past the trailing separator
							dataStream.Position += psBase.delimiter.Length;
						}
						else if( item.Detail.ImageExtension == "txt" )
						{
							item.Detail.ImageText = 
								psBase.ParseToken( dataStream );
						}
					}

					//Add the item
					TravelSettings.Instance.LiveTravel.Add( item );
				}	// end for i<nMsgCount
			}	//End if success

			// Returns true whether or not the status was "success".
			return true;
		}


		/// <summary>
		/// Returns a list capacity for the given item count, never negative
		/// and never more than the bytes left in the stream.
		/// </summary>
		private int CapacityFor( int nCount, Stream dataStream )
		{
			// A negative count, e.g. from an unparsable number, gives an empty capacity.
			if( nCount < 0 )
			{
				return 0;
			}
			// Caps the capacity at the bytes left, e.g. a count of 5000 with 120 bytes left gives
			// 120; a stream that cannot seek keeps the count as given.
			if( dataStream != null && dataStream.CanSeek )
			{
				long nRemaining = dataStream.Length - dataStream.Position;
				if( nCount > nRemaining )
				{
					return (int) Math.Max( 0, nRemaining );
				}
			}
			return nCount;
		}	//End CapacityFor()

		/// <summary>
		/// True while the stream still has data to read.
		/// </summary>
		private bool HasMoreData( Stream dataStream )
		{
			if( dataStream == null )
			{
				return false;
			}
			// A stream that cannot seek always reports more data, so loops over it are bounded by
			// the count alone.
			return !dataStream.CanSeek 
				|| dataStream.Position < dataStream.Length;
		}	//End HasMoreData()

		/// <summary>
		/// Static, so every instance and every ParseTag call shares this one buffer.
		/// </summary>
		private static StringBuilder _sb = new StringBuilder();

		#endregion Utilities
	}
}
