/*
 * Abstract request for a sports conference list: subclasses pass a feed id and implement
 * ProcessData, while this class builds the request and screens the reply. ConstructURL alternates
 * SupercallURLElement calls for positions 1, 2 and 3 with the fixed parts "team_list", "conf" and
 * "null". ProcessResponse sets the '~' delimiter on psBase and reads one token. It hands the rest
 * of the stream to ProcessData only when that token contains "start".
 */
using System;
using System.IO;
using System.Text;

using RalleNix.Interfaces;
using RalleNix.Miscellaneous;

namespace RalleNix.Server.Supercall
{
	public abstract class SupercallSportsConferenceListBase : ISupportSupercall
	{
		#region Constructor

		public SupercallSportsConferenceListBase( string feedID )
		{
			FeedID = feedID;
		}

		#endregion

		#region Protected/Private Methods

		protected void ConstructP1( StringBuilder sbURL )
		{
			sbURL.Append( "team_list" );
		}

		protected void ConstructP2( StringBuilder sbURL )
		{
			sbURL.Append( "conf" );
		}

		protected void ConstructP3( StringBuilder sbURL )
		{
			sbURL.Append( "null" );
		}

		#endregion

		#region Private Attributes

		private string Delimiter = "~";
		private string ProductID = "SPO";
		private string FeedID	 = string.Empty;
		
		#endregion

		#region Abstract Methods

		public abstract void ProcessData( Stream dataStream, ProxyServerBase psBase );

		#endregion

		#region ISupportSupercall Implementation

		public string GetDesc()
		{
			return "Sports Conference List";
		}

		public string GetCommand()
		{
			// The command is the product id and feed id joined by an underscore, so the NCAAB
			// subclass yields "SPO_bs_ncaab".
			return String.Format( "{0}_{1}", ProductID, FeedID );
		}

		public void ConstructURL( int id, StringBuilder sbURL )
		{
			SupercallProxyServer.SupercallURLElement( ProductID, id, 1, sbURL );
			ConstructP1( sbURL );
			SupercallProxyServer.SupercallURLElement( ProductID, id, 2, sbURL );
			ConstructP2( sbURL );
			SupercallProxyServer.SupercallURLElement( ProductID, id, 3, sbURL );
			ConstructP3( sbURL );
		}

		public bool ProcessResponse( Stream dataStream, ProxyServerBase psBase )
		{
			psBase.delimiter = Delimiter;

			string response = psBase.ParseToken( dataStream );
			// Any token that contains "error" anywhere is treated as a failed login. A token with
			// neither "error" nor "start" returns true without reading further.
			if ( response.IndexOf( "error" ) >= 0 )
			{
				Utility.HandleInvalidLogin( response, psBase );
				return false;
			}
			else if ( response.IndexOf( "start" ) >= 0 )
				ProcessData( dataStream, psBase );

			return true;
		}

		#endregion
	}
}
