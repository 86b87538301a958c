/*
 * Refreshes the cached NFL team list from a team-list reply: a "teams-N" header is read, the list
 * is cleared, and N teams are read from the stream.
 */
using System;
using System.IO;

using RalleNix.Data;
using RalleNix.Interfaces;
using RalleNix.Miscellaneous;

namespace RalleNix.Server.Supercall
{
	public class SupercallSportsNflTeamList : SupercallSportsTeamListBase
	{
		#region Constructor

		public SupercallSportsNflTeamList() : base( "bs_nfl" ) {}

		#endregion

		#region SupercallSportsTeamListBase Implementation

		public override void ProcessData( Stream dataStream, ProxyServerBase psBase )
		{
			string response = psBase.ParseToken( dataStream );
			// A token without the leading "teams-" leaves the list untouched. "teams-32" has its
			// dash at index 5, so the count is 32.
			if ( response.IndexOf( "teams-" ) == 0 )
			{
				int index = response.IndexOf( "-" );
				short size = Convert.ToInt16( response.Substring( index + 1 ) );

				SportsCache.Instance.NFLTeamList.Clear();
				NFLTeamLookup lookup = new NFLTeamLookup();

				for ( short i = 0; i < size; i++ )
				{
					Team team = new Team( SportsConstants.Sport.NFL, dataStream, psBase );
					Team checkTeam = lookup.GetTeam( team.TeamID );

					// A team is added only when the lookup's result has TeamID "-1". Teams with
					// other ids are still read from the stream and then dropped.
					if ( checkTeam.TeamID.Equals( "-1" ) )
						SportsCache.Instance.NFLTeamList.Add( team );
				}

				SportsCache.Instance.SetDirty( "NFL" );
			}
		}
		
		#endregion
	}
}
