using System.Collections.Generic;
using System.IO;

using RalleNix.Server;
using RalleNix.Interfaces;
using RalleNix.Miscellaneous;

namespace RalleNix.Data
{
	/// <summary>
	/// One day of the weekly summary: the date, then its games. Days of the previous group hold
	/// WeeklyLitePreviousItem rows with scores; current and future days hold
	/// WeeklyLiteCurrentFutureItem rows.
	/// </summary>
	public class WeeklyLiteDay : WeeklyLiteDayBase
	{
		private bool _Previous;
		public List<WeeklyLiteItemBase> Items = new List<WeeklyLiteItemBase>();

		/// <summary>
		/// After the date comes a count token such as "games-8" (the count follows the first
		/// dash), then that many games.
		/// </summary>
		public WeeklyLiteDay(ISupportTeamLookup iTeamLookup, bool previous, Stream dataStream, ProxyServerBase psBase)
			: base(iTeamLookup, dataStream, psBase)
		{
			_Previous = previous;

			string token = psBase.ParseToken(dataStream);
			int count = Utility.ParseInteger(token.Substring(token.IndexOf("-") + 1));
			for (int i = 0; i < count; i++)
			{
				WeeklyLiteItemBase item;
				if (_Previous)
					item = new WeeklyLitePreviousItem(iTeamLookup, dataStream, psBase);
				else
					item = new WeeklyLiteCurrentFutureItem(iTeamLookup, dataStream, psBase);

				// The items do not cache their date; every game of the day shares the day's.
				item.Date = Date;
				Items.Add(item);
			}
		}

		public WeeklyLiteDay(ISupportTeamLookup iTeamLookup, bool previous) : base(iTeamLookup)
		{
			_Previous = previous;
		}

		/// <summary>
		/// The date, then an Int32 game count and the games; Load reads the same order.
		/// </summary>
		protected override void Save(BinaryWriter writer)
		{
			base.Save(writer);

			writer.Write(Items.Count);
			foreach (WeeklyLiteItemBase item in Items)
				item.Serialize(writer);
		}

		protected override void Load(BinaryReader reader, string version)
		{
			base.Load(reader, version);

			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				WeeklyLiteItemBase item;
				if (_Previous)
					item = new WeeklyLitePreviousItem(_iTeamLookup);
				else
					item = new WeeklyLiteCurrentFutureItem(_iTeamLookup);

				item.Deserialize(reader, version);
				item.Date = Date;
				Items.Add(item);
			}
		}
	}

	/// <summary>
	/// Weekly summary of a pro league: previous days with scores, the current days and the future
	/// days, each group in server order.
	/// </summary>
	public class WeeklyLitePro : ISerializable
	{
		protected ISupportTeamLookup _iTeamLookup;

		public List<WeeklyLiteDay> PreviousDays = new List<WeeklyLiteDay>();
		public List<WeeklyLiteDay> CurrentDays = new List<WeeklyLiteDay>();
		public List<WeeklyLiteDay> FutureDays = new List<WeeklyLiteDay>();

		public WeeklyLitePro(ISupportTeamLookup iTeamLookup)
		{
			_iTeamLookup = iTeamLookup;
		}

		/// <summary>
		/// Returns false and keeps the current days when the reply is "no-week-schedule".
		/// Otherwise three group headers follow, each with its day count after the first dash:
		/// "pdays-N", "cdays-N" and "fdays-N", each followed by its days.
		/// </summary>
		public bool LoadWeekLite(Stream dataStream, ProxyServerBase psBase)
		{
			string token = psBase.ParseToken(dataStream);
			if (token.Equals("no-week-schedule"))
			{
				return false;
			}

			ParseDays(PreviousDays, true, token, dataStream, psBase);
			ParseDays(CurrentDays, false, psBase.ParseToken(dataStream), dataStream, psBase);
			ParseDays(FutureDays, false, psBase.ParseToken(dataStream), dataStream, psBase);

			return true;
		}

		private void ParseDays(List<WeeklyLiteDay> days, bool previous, string header, Stream dataStream, ProxyServerBase psBase)
		{
			int count = Utility.ParseInteger(header.Substring(header.IndexOf("-") + 1));

			days.Clear();
			for (int i = 0; i < count; i++)
			{
				days.Add(new WeeklyLiteDay(_iTeamLookup, previous, dataStream, psBase));
			}
		}

		#region ISerializable
		/// <summary>
		/// Each group is written as an Int32 day count and the days: previous, current, future.
		/// </summary>
		public bool Serialize(BinaryWriter writer)
		{
			SaveDays(writer, PreviousDays);
			SaveDays(writer, CurrentDays);
			SaveDays(writer, FutureDays);

			return true;
		}

		/// <summary>
		/// Adds to the day lists without clearing them first.
		/// </summary>
		public bool Deserialize(BinaryReader reader, string version)
		{
			LoadDays(reader, version, PreviousDays, true);
			LoadDays(reader, version, CurrentDays, false);
			LoadDays(reader, version, FutureDays, false);

			return true;
		}

		private void SaveDays(BinaryWriter writer, List<WeeklyLiteDay> days)
		{
			writer.Write(days.Count);
			foreach (WeeklyLiteDay day in days)
				day.Serialize(writer);
		}

		private void LoadDays(BinaryReader reader, string version, List<WeeklyLiteDay> days, bool previous)
		{
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				WeeklyLiteDay day = new WeeklyLiteDay(_iTeamLookup, previous);
				day.Deserialize(reader, version);
				days.Add(day);
			}
		}
		#endregion
	}
}
