namespace RalleNix.Data
{
	/// <summary>
	/// Weekly summary of a college league. The request names the selected conferences, and the
	/// reply has the same day groups as the pro summary.
	/// </summary>
	public class WeeklyLiteCollege : WeeklyLitePro
	{
		public WeeklyLiteCollege(ISupportTeamLookup iTeamLookup) : base(iTeamLookup)
		{
		}
	}
}
