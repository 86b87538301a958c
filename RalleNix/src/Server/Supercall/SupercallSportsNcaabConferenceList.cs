/*
 * Reads an NCAAB conference-list reply. A token starting with "confs-" carries the count, the
 * cached list is cleared, and that many Conference objects are read from the stream and added.
 */
using System;
using System.IO;

using RalleNix.Data;
using RalleNix.Interfaces;
using RalleNix.Miscellaneous;

namespace RalleNix.Server.Supercall
{
	public class SupercallSportsNcaabConferenceList : SupercallSportsConferenceListBase
	{
		#region Constructor

		public SupercallSportsNcaabConferenceList() : base( "bs_ncaab" ) {}

		#endregion

		#region SupercallSportsConferenceListBase Implementation

		public override void ProcessData( Stream dataStream, ProxyServerBase psBase )
		{
			string response = psBase.ParseToken( dataStream );
			// Without this prefix the cached list stays as it was. "confs-12" puts the dash at 5
			// and yields 12, while "confs-0" clears the list and still marks NCAAB dirty.
			if ( response.IndexOf( "confs-" ) == 0 )
			{
				int index = response.IndexOf( "-" );
				short size = Convert.ToInt16( response.Substring( index + 1 ) );

				SportsCache.Instance.NCAABConferenceList.Clear();
				for ( short i = 0; i < size; i++ )
				{
					Conference conference = new Conference( dataStream, psBase );
					SportsCache.Instance.NCAABConferenceList.Add( conference );
				}

				SportsCache.Instance.SetDirty( "NCAAB" );
			}
		}
		
		#endregion
	}
}
