using System;
using RalleNix.Data;

namespace RalleNix.Server.Supercall
{
	/// <summary>
	/// Designed for clients who only want the UClick News
	/// </summary>
	public class SupercallSportsUClickNews : SupercallNews
	{
		public SupercallSportsUClickNews() :
			base()
		{
			ProductID = "UCL";
			FeedID = "n_ucl";
			Desc = "Sports UClick News";
			Categories = "NASCARINSIDER";
		}

		/// <summary>
		/// Nothing category-specific is kept for this feed, so the per-category hook is left empty.
		/// </summary>
		protected override void OnNewsCategoryBeginParse(string ID, string desc)
		{
		}

		/// <summary>
		/// We finished parsing news so we need to get finialize our news
		/// </summary>
		protected override void OnParsingComplete()
		{
			// Only the sports timestamp is touched when parsing finishes, so the sports data
			// counts as refreshed.
			SportsSettings.Instance.DateLastUpdated = DateTime.Now;
		}
	}
}
