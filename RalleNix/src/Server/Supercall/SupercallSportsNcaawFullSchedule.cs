/*
 * Requests the full schedule for the NCAAW teams selected in SportsSettings and loads the reply
 * into the NCAAW schedule cache. ConstructURL alternates SupercallURLElement calls for positions
 * 1, 2 and 3 with "super_schedule", "null" and the comma-joined selection. ProcessResponse sets
 * the '~' delimiter on psBase before the header token is read. On "start", LoadSchedules reads the
 * remaining stream, and NCAAW is flagged dirty only if it returns true.
 */
using System;
using System.IO;
using System.Text;

using RalleNix.Data;
using RalleNix.Interfaces;
using RalleNix.Miscellaneous;

namespace RalleNix.Server.Supercall
{
	public class SupercallSportsNcaawFullSchedule : ISupportSupercall
	{
		#region Constructor

		public SupercallSportsNcaawFullSchedule() {}

		#endregion

		#region Protected/Private Methods

		protected void ConstructP1( StringBuilder sbURL )
		{
			sbURL.Append( "super_schedule" );
		}

		protected void ConstructP2( StringBuilder sbURL )
		{
			sbURL.Append( "null" );
		}

		protected void ConstructP3( StringBuilder sbURL )
		{
			// Two ids x and y yield "x,y", and an empty selection adds nothing after the
			// position-3 element.
			for ( byte i = 0; i < SportsSettings.Instance.NCAAWSelectedTeamList.Count; i++ )
			{
				sbURL.Append( SportsSettings.Instance.NCAAWSelectedTeamList[i] );
				if ( i < SportsSettings.Instance.NCAAWSelectedTeamList.Count - 1 )
					sbURL.Append( "," );
			}
		}

		#endregion

		#region Private Attributes

		private string Delimiter = "~";
		private string ProductID = "SPO";
		private string FeedID	 = "bs_ncaaw";

		#endregion

		#region ISupportSupercall Implementation

		public string GetDesc()
		{
			return "Sports NCAAW Full Schedule";
		}

		public string GetCommand()
		{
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
			else if ( response.IndexOf( "start" ) >= 0 )
			{
				if ( SportsCache.Instance.NCAAWTeamSchedules.LoadSchedules( dataStream, psBase ) )
					SportsCache.Instance.SetDirty( "NCAAW" );

				// This is set after any "start" header, independent of LoadSchedules' result.
				SportsSettings.Instance.DateLastUpdated = DateTime.Now;
			}

			return true;
		}

		#endregion
	}
}
