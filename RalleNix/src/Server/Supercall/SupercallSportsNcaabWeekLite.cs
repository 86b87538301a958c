/*
 * Supplies the "bs_ncaab" feed id to the shared week-lite request, provides the selected NCAAB
 * conferences as a comma-joined string, and loads the reply into the NCAAB weekly-lite cache.
 */
using System.IO;
using System.Text;

namespace RalleNix.Server.Supercall
{
	public class SupercallSportsNcaabWeekLite : SupercallSportsWeekLiteBase
	{
		#region Constructor

		public SupercallSportsNcaabWeekLite() : base( "bs_ncaab" ) {}

		#endregion

		#region SupercallSportsWeekLiteBase Overrides

		/// <summary>
		/// Builds the conference string from NCAABSelectedConferenceList: two entries x and y give
		/// "x,y", and an empty list gives "". Entries are appended as stored, with no escaping.
		/// </summary>
		protected override string GetSelectedConferences()
		{
			StringBuilder sbConferences = new StringBuilder();
			for ( short i = 0; i < Data.SportsSettings.Instance.NCAABSelectedConferenceList.Count; i++ )
			{
				string conference = Data.SportsSettings.Instance.NCAABSelectedConferenceList[i];
				sbConferences.Append( conference );
				if ( i < Data.SportsSettings.Instance.NCAABSelectedConferenceList.Count - 1 )
					sbConferences.Append( "," );
			}
			return sbConferences.ToString();
		}

		protected override void ProcessWeeklyLite( Stream dataStream, ProxyServerBase psBase )
		{
			// NCAAB is flagged dirty only when LoadWeekLite returns true.
			if ( Data.SportsCache.Instance.NCAABWeeklyLite.LoadWeekLite( dataStream, psBase ) )
				Data.SportsCache.Instance.SetDirty( "NCAAB" );
		}

		#endregion
	}
}
