/*
 * Abstract request for a sports team list: subclasses supply the feed id and ProcessData.
 * ConstructURL alternates SupercallURLElement calls for positions 1 to 3 with "team_list", "team"
 * and "null". ProcessResponse sets the '~' delimiter on psBase and reads one token. If that token
 * contains "error", it returns false after HandleInvalidLogin; otherwise it always calls
 * ProcessData, which reads its own header from the same stream.
 */
using System;
using System.IO;
using System.Text;

using RalleNix.Interfaces;
using RalleNix.Miscellaneous;

namespace RalleNix.Server.Supercall
{
	public abstract class SupercallSportsTeamListBase : ISupportSupercall
	{
		#region Constructor

		public SupercallSportsTeamListBase( string feedID )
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
			sbURL.Append( "team" );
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
			return "Sports Team List";
		}

		public string GetCommand()
		{
			// The command joins the product id and feed id with an underscore, so the NFL subclass
			// gives "SPO_bs_nfl".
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
			if ( response.IndexOf( "error" ) >= 0 )
			{
				Utility.HandleInvalidLogin( response, psBase );
				return false;
			}
			
			// Unlike the conference-list base, no "start" token is required here, so any non-error
			// first token lets ProcessData run.
			ProcessData( dataStream, psBase );
			return true;
		}

		#endregion
	}
}
