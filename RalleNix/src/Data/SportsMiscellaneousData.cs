/*
 * Maps league identifiers to sport-specific team records. The Sport enum numbers each sport by
 * declaration order from 0. Each lookup class implements ISupportTeamLookup by forwarding the ID
 * to its league's getter on the shared SportsCache.Instance singleton. Callers can therefore hold
 * one ISupportTeamLookup and resolve teams for any of the seven leagues given a lookup here.
 */
using RalleNix.Data;

namespace RalleNix.Data
{
    //Misc Items
    public class SportsConstants
    {
        /// <summary>
        /// Standing categories; CONFERENCE is pinned to 0 and WILDCARD takes the next value, 1.
        /// </summary>
        public enum StandingType
        {
            CONFERENCE = 0,
            WILDCARD
        }
        /// <summary>
        /// Values count up from MLB = 0, so SOCCER is 13.
        /// </summary>
        public enum Sport
        {
            MLB = 0,
            NHL,
            NBA,
            NFL,
            NCAAF,
            NCAAB,
            NCAAW,
            RACING,
            NASCAR,
            FORMULA1,
            SCOREBOARD,
            PGA,
            LPGA,
            SOCCER,
            /// <summary>
            /// The explicit 14 equals the implicit value that would follow SOCCER (13), so a member
            /// inserted before this line would share 14 with UNINITIALIZED.
            /// </summary>
            UNINITIALIZED = 14,
        };
    }

    #region Team Lookup Classes
    /// <summary>
    /// Resolves MLB team IDs; the other lookup classes below follow the same one-line delegation to
    /// their own league getter.
    /// </summary>
    public class MLBTeamLookup : ISupportTeamLookup
    {
        public Team GetTeam(string TeamID)
        {
            return SportsCache.Instance.GetMLBTeam(TeamID);
        }
    }

    public class NBATeamLookup : ISupportTeamLookup
    {
        public Team GetTeam(string TeamID)
        {
            return SportsCache.Instance.GetNBATeam(TeamID);
        }
    }

    public class NHLTeamLookup : ISupportTeamLookup
    {
        public Team GetTeam(string TeamID)
        {
            return SportsCache.Instance.GetNHLTeam(TeamID);
        }
    }

    public class NFLTeamLookup : ISupportTeamLookup
    {
        public Team GetTeam(string TeamID)
        {
            return SportsCache.Instance.GetNFLTeam(TeamID);
        }
    }

    public class NCAAFTeamLookup : ISupportTeamLookup
    {
        public Team GetTeam(string TeamID)
        {
            return SportsCache.Instance.GetNCAAFTeam(TeamID);
        }
    }

    public class NCAABTeamLookup : ISupportTeamLookup
    {
        public Team GetTeam(string TeamID)
        {
            return SportsCache.Instance.GetNCAABTeam(TeamID);
        }
    }


    /// <summary>
    /// Women's college lookup; RACING, NASCAR, FORMULA1, SCOREBOARD, PGA, LPGA and SOCCER have no
    /// lookup class in this file.
    /// </summary>
    public class NCAAWTeamLookup : ISupportTeamLookup
    {
        public Team GetTeam(string TeamID)
        {
            return SportsCache.Instance.GetNCAAWTeam(TeamID);
        }
    }
    #endregion
}
