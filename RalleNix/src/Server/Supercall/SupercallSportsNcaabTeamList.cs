using System;

using RalleNix.Data;

namespace RalleNix.Server.Supercall
{
    /// <summary>
    /// resp = NCAABTeamList
    /// 
    ///         -Data1=teams-345
    ///         ~tid=ALAB
    ///         ~tnam=ALA Crimson Tide
    ///         ~tlc=alab
    ///         ~cid=SEC
    ///         ~cnam=SEC
    ///         ~clc=sec
    ///         
    ///         ~tid...
    /// </summary>
    public class SupercallSportsNcaabTeamList : SupercallSportsTeamListBase
    {
        /// <summary>
        /// Requests the team list for the "bs_ncaab" feed.
        /// </summary>
        public SupercallSportsNcaabTeamList()
            : base("bs_ncaab")
        {
        }

        /// <summary>
        /// processes the result of the http request in the form of a data stream seperated by delimiters (~)
        /// </summary>
        /// <param name="dataStream">stream containing the http body</param>
        public override void ProcessData(System.IO.Stream dataStream, ProxyServerBase psBase)
        {
            // The first token is the header, e.g. "teams-345". The team records follow it on the
            // same stream.
            var token = psBase.ParseToken(dataStream);

            // The header must start with "teams-". Otherwise the cached list is left exactly as it
            // was.
            if (token.IndexOf("teams-") == 0)
            {
                int index = token.IndexOf("-");
                // For "teams-345" this gives 345. Int16 caps the count at 32767, and a value that
                // does not parse throws.
                Int16 nTeams = Convert.ToInt16(token.Substring(index + 1));

                // The cache is emptied only after a valid header, so it ends up holding just this
                // reply's teams.
                SportsCache.Instance.NCAABTeamList.Clear();

                NCAABTeamLookup lookup = new NCAABTeamLookup();

                // Each Team constructor reads that team's fields from the stream. Looping exactly
                // nTeams times keeps the reader aligned with the records.
                for (int i = 0; i < nTeams; i++)
                {
                    Team team = new Team(RalleNix.Data.SportsConstants.Sport.NCAAB, dataStream, psBase);

                    // A team is added only when the lookup returns a TeamID of "-1" for its ID.
                    // The team is still read from the stream either way.
                    if (lookup.GetTeam(team.TeamID).TeamID.Equals("-1"))
                    {
                        SportsCache.Instance.NCAABTeamList.Add(team);
                    }
                }

                // Marked dirty only after the whole list has been rebuilt.
                SportsCache.Instance.SetDirty("NCAAB");
            }
        }
    }
}
