/*
 * Supplies the "bs_ncaaf" feed id to the shared week-lite request, provides the selected NCAAF
 * conferences as a comma-joined string, and loads the reply into the NCAAF weekly-lite cache.
 */
using System.IO;
using System.Text;

namespace RalleNix.Server.Supercall
{
	public class SupercallSportsNcaafWeekLite : SupercallSportsWeekLiteBase
	{
		#region Constructor

		public SupercallSportsNcaafWeekLite() : base( "bs_ncaaf" ) {}

		#endregion

		#region SupercallSportsWeekLiteBase Overrides

		/// <summary>
		/// Joins NCAAFSelectedConferenceList with commas between entries, so x, y and z give
		/// "x,y,z" and an empty list gives "". Values are not escaped.
		/// </summary>
		protected override string GetSelectedConferences()
		{
			StringBuilder sbConferences = new StringBuilder();
			for ( short i = 0; i < Data.SportsSettings.Instance.NCAAFSelectedConferenceList.Count; i++ )
			{
				string conference = Data.SportsSettings.Instance.NCAAFSelectedConferenceList[i];
				sbConferences.Append( conference );
				if ( i < Data.SportsSettings.Instance.NCAAFSelectedConferenceList.Count - 1 )
					sbConferences.Append( "," );
			}
			return sbConferences.ToString();
		}

		protected override void ProcessWeeklyLite( Stream dataStream, ProxyServerBase psBase )
		{
			// NCAAF is marked dirty only when LoadWeekLite reports true.
			if ( Data.SportsCache.Instance.NCAAFWeeklyLite.LoadWeekLite( dataStream, psBase ) )
				Data.SportsCache.Instance.SetDirty( "NCAAF" );
		}

		#endregion
	}
}
