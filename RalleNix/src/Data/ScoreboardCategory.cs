/*
 * Wraps one sport value so a scoreboard category can be compared, hashed and shown as ticker text.
 * Equality and hashing both depend only on the sport, so two instances built from the same sport
 * act as one key in hashed collections, and GetItemKey hands back the instance itself for that
 * purpose. GetImage is static and fills a per-image cache on first request, so several sports
 * share one loaded icon. CategoryDesc gives a short league code, SportDesc a longer label, and
 * GetTickerText returns SportDesc.
 */
using System.Drawing;

using RalleNix.Interfaces;
using RalleNix.Miscellaneous;

namespace RalleNix.Data
{
	public class ScoreboardCategory : ISupportGetTickerText
	{
		
		/// <summary>
		/// Shared cache slots filled lazily by GetImage; each stays null until a sport that uses it
		/// is first requested, and every later call returns the same Image object.
		/// </summary>
		static Image imgF1;
		static Image imgNASCAR;
		static Image imgBASEBALL;
		static Image imgHOCKEY;
		static Image imgFOOTBALL;
		static Image imgBASKETBALL;
		static Image imgSOCCER;
		static Image imgGOLF;

		/// <summary>
		/// Starts as UNINITIALIZED, but the only constructor overwrites it and nothing else in this
		/// class writes it.
		/// </summary>
		private SportsConstants.Sport _Category = SportsConstants.Sport.UNINITIALIZED;

		public SportsConstants.Sport Category
		{
			get
			{
				return _Category;
			}
		}

		public ScoreboardCategory(SportsConstants.Sport sport)
		{
			_Category	= sport;
		}

		/// <summary>
		/// Hashes only the sport so that it agrees with Equals; two categories built for NFL land
		/// in the same bucket and compare equal.
		/// </summary>
		public override int GetHashCode()
		{
			return _Category.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			bool bEqual = false;
			// A null argument or one of another type yields null here, so the result is false
			// rather than an exception.
			ScoreboardCategory s = obj as ScoreboardCategory;
			if (s != null && s.Category == this.Category)
			{
				bEqual = true;
			}
			else
			{
				bEqual = false;
			}

			return bEqual;
		}

		/// <summary>
		/// Maps a sport to its icon, loading it from an embedded resource the first time through
		/// Utility.LoadImage. Leagues of the same game share an image: NBA, NCAAB and NCAAW all
		/// return the basketball icon, NFL and NCAAF the football icon, PGA and LPGA the golf icon.
		/// Any sport not listed, including UNINITIALIZED, returns null, so callers must handle a
		/// missing image.
		/// </summary>
		public static Image GetImage(SportsConstants.Sport Category)
		{
			Image imgTemp = null;
			switch (Category)
			{
				case SportsConstants.Sport.FORMULA1:
					if (imgF1 == null)
					{
						imgF1 = Utility.LoadImage("ExpressResources.Sports.formula_one_small.png");
					}
					imgTemp = imgF1;
					break;
				case SportsConstants.Sport.NASCAR:
					if (imgNASCAR == null)
					{
						imgNASCAR = Utility.LoadImage("ExpressResources.Sports.nextel_cup_small.png");
					}
					imgTemp = imgNASCAR;
					break;
				case SportsConstants.Sport.MLB:
					if (imgBASEBALL == null)
					{
						imgBASEBALL = Utility.LoadImage("ExpressResources.Sports.baseball_small.png");
					}
					imgTemp = imgBASEBALL;
					break;
				case SportsConstants.Sport.NBA:
				case SportsConstants.Sport.NCAAB:
				case SportsConstants.Sport.NCAAW:
					if (imgBASKETBALL == null)
					{
						imgBASKETBALL = Utility.LoadImage("ExpressResources.Sports.basketball_small.png");
					}
					imgTemp = imgBASKETBALL;
					break;
				case SportsConstants.Sport.NFL:
				case SportsConstants.Sport.NCAAF:
					if (imgFOOTBALL == null)
					{
						imgFOOTBALL = Utility.LoadImage("ExpressResources.Sports.football_small.png");
					}
					imgTemp = imgFOOTBALL;
					break;
				case SportsConstants.Sport.NHL:
					if (imgHOCKEY == null)
					{
						imgHOCKEY = Utility.LoadImage("ExpressResources.Sports.hockey_small.png");
					}
					imgTemp = imgHOCKEY;
					break;
				case SportsConstants.Sport.PGA:
				case SportsConstants.Sport.LPGA:
					if (imgGOLF == null)
					{
						imgGOLF = Utility.LoadImage("ExpressResources.Sports.golf_small.png");
					}
					imgTemp = imgGOLF;
					break;
				case SportsConstants.Sport.SOCCER:
					if (imgSOCCER == null)
					{
						imgSOCCER = Utility.LoadImage("ExpressResources.Sports.soccer_small.png");
					}
					imgTemp = imgSOCCER;
					break;
			}
			return imgTemp;
		}

		public string CategoryDesc
		{
			get
			{
				// Returns the short league code; SOCCER maps to EPL rather than a generic name,
				// and unlisted sports give an empty string.
				switch (_Category)
				{
					case SportsConstants.Sport.FORMULA1:
						return "F1";
					case SportsConstants.Sport.MLB:
						return "MLB";
					case SportsConstants.Sport.NASCAR:
						return "NASCAR";
					case SportsConstants.Sport.NBA:
						return "NBA";
					case SportsConstants.Sport.NCAAB:
						return "NCAAB";
					case SportsConstants.Sport.NCAAF:
						return "NCAAF";
					case SportsConstants.Sport.NCAAW:
						return "NCAAW";
					case SportsConstants.Sport.NFL:
						return "NFL";
					case SportsConstants.Sport.NHL:
						return "NHL";
					case SportsConstants.Sport.PGA:
						return "PGA";
					case SportsConstants.Sport.LPGA:
						return "LPGA";
					case SportsConstants.Sport.SOCCER:
						return "EPL";
					default:
						return string.Empty;
				}
			}
		}

		public string SportDesc
		{
			get
			{
				// Most labels come from SharedStrings, but the golf and soccer labels are fixed
				// English text; unlisted sports give an empty string.
				switch (_Category)
				{
					case SportsConstants.Sport.FORMULA1:
						return SharedStrings.FormulaOne;
					case SportsConstants.Sport.NHL:
						return SharedStrings.HockeyNHL;
					case SportsConstants.Sport.MLB:
						return SharedStrings.BaseballMLB;
					case SportsConstants.Sport.NBA:
						return SharedStrings.BasketballNBA;
					case SportsConstants.Sport.NFL:
						return SharedStrings.FootballNFL;
					case SportsConstants.Sport.NCAAF:
						return SharedStrings.FootballNCAA;
					case SportsConstants.Sport.NCAAB:
						return SharedStrings.BasketballNCAAMen;
					case SportsConstants.Sport.NCAAW:
						return SharedStrings.BasketballNCAAWomen;
					case SportsConstants.Sport.NASCAR:
						return SharedStrings.NASCAR;
					case SportsConstants.Sport.PGA:
						return "Golf (PGA)";
					case SportsConstants.Sport.LPGA:
						return "Golf (LPGA)";
					case SportsConstants.Sport.SOCCER:
						return "Soccer";
					default:
						return string.Empty;
				}
			}
		}

		#region ISupportGetTickerText
		public string GetTickerText()
		{
			return SportDesc;
		}

		/// <summary>
		/// Returns the object itself as the key, so key matching rests on the sport-based Equals
		/// and GetHashCode above.
		/// </summary>
		public object GetItemKey()
		{
			return this;
		}
		#endregion
	}
}
