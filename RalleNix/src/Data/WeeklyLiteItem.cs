/*
 * Models a week of lite schedule data: items for past games with a score, items for current or
 * future games, and a day holding a date. Each type is built either by reading tokens from a text
 * stream through ProxyServerBase.ParseToken, or with only a team lookup and then filled by
 * Deserialize from a binary stream. Teams are held as Team objects but persisted as TeamID strings
 * and resolved back through ISupportTeamLookup.GetTeam, so the lookup must be set before Load
 * runs. Subclasses extend Save and Load by calling the base first and then handling their own
 * fields.
 */
using System.IO;

using RalleNix.Server;
using RalleNix.Data;
using RalleNix.Interfaces;

namespace RalleNix.Data
{
	public class WeeklyLiteItemBase : ISerializable
	{
		protected Team _AwayTeam;
		public Team AwayTeam
		{
			get
			{
				return _AwayTeam;
			}
		}
	
		protected Team _HomeTeam;
		public Team HomeTeam
		{
			get
			{
				return _HomeTeam;

			}
		}
	
		protected string _Time = string.Empty;
		public string Time
		{
			get
			{
				return _Time;
			}
		}

		public string Date = string.Empty;
	
		protected ISupportTeamLookup _iTeamLookup;

		/// <summary>
		/// Leaves the team lookup null; the token-parsing subclass constructors use this and set
		/// _iTeamLookup themselves.
		/// </summary>
		public WeeklyLiteItemBase()
		{
		}

		public WeeklyLiteItemBase(ISupportTeamLookup iTeamLookup)
		{
			_iTeamLookup = iTeamLookup;
		}

		#region ISerializable
		public bool Serialize(BinaryWriter writer)
		{
			Save(writer);

			return true;
		}

        public bool Deserialize(BinaryReader reader, string version)
		{
			Load(reader, version);
			return true;
		}

        /// <summary>
        /// Reads away ID, home ID and time in the same order Save writes them; Date is not part of
        /// the stream.
        /// </summary>
        protected virtual void Load(BinaryReader reader, string version)
		{
			string sAway = reader.ReadString();
			_AwayTeam = _iTeamLookup.GetTeam(sAway);

			string sHome = reader.ReadString();
			_HomeTeam = _iTeamLookup.GetTeam(sHome);

			_Time = reader.ReadString();
		}

		protected virtual void Save(BinaryWriter writer)
		{
			writer.Write(_AwayTeam.TeamID);
			writer.Write(_HomeTeam.TeamID);
			writer.Write(_Time);
		}
		#endregion
 
	}

	public class WeeklyLitePreviousItem : WeeklyLiteItemBase
	{
		private string _Score = string.Empty;
		public string Score
		{
			get
			{
				return _Score;
			}
		}

		public WeeklyLitePreviousItem(ISupportTeamLookup iTeamLookup, Stream dataStream, ProxyServerBase psBase)
		{
			// Skips four leading tokens of the record before the team fields.
			psBase.ParseToken(dataStream);
			psBase.ParseToken(dataStream);
			psBase.ParseToken(dataStream);
			psBase.ParseToken(dataStream);

			_iTeamLookup = iTeamLookup;

			string sAway = psBase.ParseToken(dataStream);
			_AwayTeam = iTeamLookup.GetTeam(sAway);

			string sHome = psBase.ParseToken(dataStream);
			_HomeTeam = iTeamLookup.GetTeam(sHome);

			_Time = psBase.ParseToken(dataStream);

			_Score = psBase.ParseToken(dataStream);
		}

		public WeeklyLitePreviousItem(ISupportTeamLookup iTeamLookup) : base(iTeamLookup)
		{}

        /// <summary>
        /// Base fields first, then the score, matching the order in Save.
        /// </summary>
        protected override void Load(BinaryReader reader, string version)
		{
			base.Load (reader, version);
			_Score = reader.ReadString();
		}

		protected override void Save(BinaryWriter writer)
		{
			base.Save (writer);
			writer.Write(_Score);
		}
	}

	public class WeeklyLiteCurrentFutureItem : WeeklyLiteItemBase
	{
		public WeeklyLiteCurrentFutureItem(ISupportTeamLookup iTeamLookup, Stream dataStream, ProxyServerBase psBase)
		{
			// Skips one leading token, so this record layout has three fewer leading tokens than
			// the previous-game one and no trailing score.
			psBase.ParseToken(dataStream);

			_iTeamLookup = iTeamLookup;
			                                     
			string sAway = psBase.ParseToken(dataStream);
			_AwayTeam = iTeamLookup.GetTeam(sAway);

			string sHome = psBase.ParseToken(dataStream);
			_HomeTeam = iTeamLookup.GetTeam(sHome);

			_Time = psBase.ParseToken(dataStream);
		}

		public WeeklyLiteCurrentFutureItem(ISupportTeamLookup iTeamLookup) : base(iTeamLookup)
		{}
	}

	public class WeeklyLiteDayBase : ISerializable
	{
		private string _Date = string.Empty;
		public string Date
		{
			get
			{
				return _Date;
			}
		}

		protected ISupportTeamLookup _iTeamLookup;

		/// <summary>
		/// Reads only the date token from the stream.
		/// </summary>
		public WeeklyLiteDayBase(ISupportTeamLookup iTeamLookup, Stream dataStream, ProxyServerBase psBase)
		{
			_iTeamLookup = iTeamLookup;
			_Date = psBase.ParseToken(dataStream);
		}

		public WeeklyLiteDayBase(ISupportTeamLookup iTeamLookup)
		{
			_iTeamLookup = iTeamLookup;
		}

		#region ISerializable
		public bool Serialize(BinaryWriter writer)
		{
			Save(writer);

			return true;
		}

        public bool Deserialize(BinaryReader reader, string version)
		{
			Load(reader, version);
			return true;
		}

        protected virtual void Save(BinaryWriter writer)
		{
			writer.Write(_Date);
		}

        protected virtual void Load(BinaryReader reader, string version)
		{
			_Date = reader.ReadString();
		}
		#endregion
	}
}
