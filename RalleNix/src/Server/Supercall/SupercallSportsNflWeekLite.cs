/*
 * Ties the "bs_nfl" feed id to the shared week-lite request and loads the reply into the cache's
 * NFL weekly-lite data, flagging NFL dirty only when LoadWeekLite returns true.
 */
using System.IO;

namespace RalleNix.Server.Supercall
{
	public class SupercallSportsNflWeekLite : SupercallSportsWeekLiteBase
	{
		#region Constructor

		public SupercallSportsNflWeekLite() : base( "bs_nfl" ) {}

		#endregion

		#region SupercallSportsWeekLiteBase Implementation

		protected override void ProcessWeeklyLite( Stream dataStream, ProxyServerBase psBase )
		{
			if ( Data.SportsCache.Instance.NFLWeeklyLite.LoadWeekLite( dataStream, psBase ) )
				Data.SportsCache.Instance.SetDirty( "NFL" );
		}

		#endregion
	}
}
