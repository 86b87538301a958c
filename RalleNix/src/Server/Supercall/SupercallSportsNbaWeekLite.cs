/*
 * Ties the "bs_nba" feed id to the shared week-lite request and loads the reply into the cache's
 * NBA weekly-lite data, flagging NBA dirty only when LoadWeekLite returns true.
 */
using System.IO;

namespace RalleNix.Server.Supercall
{
	public class SupercallSportsNbaWeekLite : SupercallSportsWeekLiteBase
	{
		#region Constructor

		public SupercallSportsNbaWeekLite() : base( "bs_nba" ) {}

		#endregion

		#region SupercallSportsWeekLiteBase Implementation

		protected override void ProcessWeeklyLite( Stream dataStream, ProxyServerBase psBase )
		{
			if ( Data.SportsCache.Instance.NBAWeeklyLite.LoadWeekLite( dataStream, psBase ) )
				Data.SportsCache.Instance.SetDirty( "NBA" );
		}

		#endregion
	}
}
