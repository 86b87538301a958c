using System;
using RalleNix.Data;

namespace RalleNix.Server.Supercall
{
	public class SupercallTravelNews : SupercallNews
	{
		public SupercallTravelNews() :
			base()
		{
			this.Desc = "Travel News";
			Categories = "REDTRAVEL";
		}

		protected override void OnNewsCategoryBeginParse(string ID, string desc)
		{
			// The featured travel title is taken only from the REDTRAVEL category, which matches
			// the Categories value set in the constructor.
			if (ID.Equals("REDTRAVEL"))
			{
				TravelSettings.Instance.FeaturedNewsTitle = desc;
			}
		}


		/// <summary>
		/// We finished parsing news so we need to get finialize our news
		/// </summary>
		protected override void OnParsingComplete()
		{
			// Parsing has finished, so the travel data is marked as updated now.
			TravelSettings.Instance.DateLastUpdated = DateTime.Now;
		}
	}

}
