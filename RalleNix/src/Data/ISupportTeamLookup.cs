namespace RalleNix.Data
{
    /// <summary>
    /// Finds a league's team by its ID. Games, polls, standings and weekly items keep only the
    /// team ID in the cache and resolve it again through this lookup.
    /// </summary>
    public interface ISupportTeamLookup
    {
        Team GetTeam(string TeamID);
    }
}
