/*
 * Holds one scoreboard entry and writes it to or reads it from a binary stream in a fixed field
 * order. The day type and sport come first as 16-bit values; the sport then picks which group of
 * strings follows, so Serialize and Deserialize must keep matching field lists in matching order.
 * Race sports (NASCAR, FORMULA1) carry event, race name, track, laps and winner; every other sport
 * carries team codes, score, results, period and time remaining.
 */
using System.IO;
using RalleNix.Interfaces;
using RalleNix.Miscellaneous;

namespace RalleNix.Data
{
	public class ScoreboardItem : ISerializable
	{
		/// <summary>
		/// Written as a short by Serialize and cast back by Deserialize, so reordering these
		/// members changes how saved data is read.
		/// </summary>
		public enum DayTypes
		{
			UNINITIALIZED,
			PREVIOUS,
			CURRENT,
			FUTURE
		}

		public DayTypes DayType;
		
		public SportsConstants.Sport SportCategory = SportsConstants.Sport.UNINITIALIZED;

		public string Date = string.Empty;
		public string StartTime = string.Empty;
		public string Status = string.Empty;

		public string EventId = string.Empty;
		public string RaceName = string.Empty;
		public string Track = string.Empty;
		public string TotalLaps = string.Empty;
		public string Winner = string.Empty;

		public string AwayTeamCode = string.Empty;
		public string HomeTeamCode = string.Empty;
		public string Score = string.Empty;
		public string Results = string.Empty;
		public string Period = string.Empty;
		public string TimeRemaining = string.Empty;

		public ScoreboardItem()
		{}

		#region ISerializable Members

		public bool Serialize(BinaryWriter writer)
		{
			writer.Write((short)DayType);
			writer.Write((short)SportCategory);
			writer.Write(Date);
			writer.Write(StartTime);
			writer.Write(Status);

			// This branch must match the one in Deserialize; fields of the other group are not
			// written, so on a freshly built item they stay empty after reading.
			switch (SportCategory)
			{
				case SportsConstants.Sport.NASCAR:
				case SportsConstants.Sport.FORMULA1:
					writer.Write(EventId);
					writer.Write(RaceName);
					writer.Write(Track);
					writer.Write(TotalLaps);
					writer.Write(Winner);
					break;
				default:
					writer.Write(AwayTeamCode);
					writer.Write(HomeTeamCode);
					writer.Write(Score);
					writer.Write(Results);
					writer.Write(Period);
					writer.Write(TimeRemaining);
					break;
			}

			return true;
		}


        public bool Deserialize(BinaryReader reader, string version)
		{
			bool bRet = true;

			// Any read failure, such as a stream ending early, is logged and reported as false;
			// fields read before the failure keep their new values.
			try
			{
				short sDayType = reader.ReadInt16();
				this.DayType = (DayTypes)sDayType;

				short sSportCategory = reader.ReadInt16();
				SportCategory = (SportsConstants.Sport)sSportCategory;

				Date = reader.ReadString();
				StartTime = reader.ReadString();
				Status = reader.ReadString();

				switch (SportCategory)
				{
					case SportsConstants.Sport.NASCAR:
					case SportsConstants.Sport.FORMULA1:
						EventId = reader.ReadString();
						RaceName = reader.ReadString();
						Track = reader.ReadString();
						TotalLaps = reader.ReadString();
						Winner = reader.ReadString();
						break;
					default:
						AwayTeamCode = reader.ReadString();
						HomeTeamCode = reader.ReadString();
						Score = reader.ReadString();
						Results = reader.ReadString();
						Period = reader.ReadString();
						TimeRemaining = reader.ReadString();
						break;
				}
			}
			catch
			{
				RalleNix.util.logging.Logger.global.warning("ScoreboardItem.Deserialize exception");

				bRet = false;
			}
			return bRet;
		}
		#endregion
	}
}
