/*
 * Parses NCAABW AP polls from a token stream and stores them in binary form. The data has three
 * levels: NCAABWPolls holds the polls, each NCAABWAPPoll holds a header and rows, and each
 * NCAABWAPUSPollItem holds one ranked team. The ISupportTeamLookup given to the top object is
 * passed down to every poll and row. Rows store only a team ID and need the lookup to resolve the
 * Team, whether they are read from the stream or from the cache.
 */
using System;
using System.Collections.Generic;

using RalleNix.Miscellaneous;
using System.IO;
using RalleNix.Interfaces;
using RalleNix.Server;

namespace RalleNix.Data
{
	// **************** NCAA BW ****************
    public class NCAABWPolls : ISerializable
	{
		ISupportTeamLookup _iTeamLookup;
		public List<NCAABWAPPoll> PollItems = new List<NCAABWAPPoll>();
        
		public NCAABWPolls(ISupportTeamLookup iTeamLookup)
		{
			_iTeamLookup = iTeamLookup;
		}

		/// <summary>
		/// Returns false without touching PollItems when the first token starts with "out-season",
		/// so the previous polls survive. Otherwise it clears them and reads the poll count after
		/// the first '-'.
		/// </summary>
		public bool LoadNCAABWPolls(Stream dataStream, ProxyServerBase psBase)
		{
			String token = psBase.ParseToken(dataStream);
            if (token.IndexOf("out-season") == 0)
            {
                return false;
            }

			PollItems.Clear();

			int itemsToRead = Utility.ParseInteger(token.Substring(token.IndexOf("-") + 1));

			for (int i = 0; i < itemsToRead; i++)
			{
				NCAABWAPPoll pollItem = new NCAABWAPPoll(_iTeamLookup, dataStream, psBase);
				PollItems.Add(pollItem);
			}

            return true;
		}

		#region ISerializable Members

		public bool Serialize(BinaryWriter writer)
		{
			writer.Write(PollItems.Count);
			foreach (NCAABWAPPoll item in PollItems)
				item.Serialize(writer);

			return true;
		}

		/// <summary>
		/// Appends to PollItems without clearing, so reading into an instance that already holds
		/// polls adds to them.
		/// </summary>
		public bool Deserialize(BinaryReader reader, string version)
		{
			int itemCount = reader.ReadInt32();
			for (int i = 0; i < itemCount; i++)
            {
                NCAABWAPPoll pollItem = new NCAABWAPPoll(_iTeamLookup);
                pollItem.Deserialize(reader, version);
                PollItems.Add(pollItem);
            }

			return true;
		}
		#endregion
	}

    public class NCAABWAPPoll : ISerializable
	{
		ISupportTeamLookup _iTeamLookup;
		public List<NCAABWAPUSPollItem> PollItems = new List<NCAABWAPUSPollItem>();
		public String Date = String.Empty;
		public String Time = String.Empty;
		public String PollID = String.Empty;

		public NCAABWAPPoll(ISupportTeamLookup iTeamLookup)
		{
			_iTeamLookup = iTeamLookup;
		}

		/// <summary>
		/// Reads a discarded marker token, the date, time and ID, then a count token and that many
		/// rows.
		/// </summary>
		public NCAABWAPPoll(ISupportTeamLookup iTeamLookup, Stream dataStream, ProxyServerBase psBase)
		{
			_iTeamLookup = iTeamLookup;

			String token = psBase.ParseToken(dataStream);

			Date= psBase.ParseToken(dataStream);
			Time = psBase.ParseToken(dataStream);
			PollID = psBase.ParseToken(dataStream);

			token = psBase.ParseToken(dataStream);

			int itemsToRead = Utility.ParseInteger(token.Substring(token.IndexOf("-") + 1));
			for (int i = 0; i < itemsToRead; i++)
			{
				NCAABWAPUSPollItem pollItem = new NCAABWAPUSPollItem(_iTeamLookup, dataStream, psBase);
				PollItems.Add(pollItem);
			}
		}
		#region ISerializable Members

		public bool Serialize(BinaryWriter writer)
		{
			writer.Write(Date);
			writer.Write(Time);
			writer.Write(PollID);

			writer.Write(PollItems.Count);
			foreach (NCAABWAPUSPollItem item in PollItems)
				item.Serialize(writer);

			return true;
		}

		public bool Deserialize(BinaryReader reader, string version)
		{
			Date = reader.ReadString();
			Time = reader.ReadString();
			PollID = reader.ReadString();

			int itemCount = reader.ReadInt32();
			for (int i = 0; i < itemCount; i++)
			{
				NCAABWAPUSPollItem pollItem = new NCAABWAPUSPollItem(_iTeamLookup);
                pollItem.Deserialize(reader, version);
                PollItems.Add(pollItem);
            }

			return true;
		}
		#endregion
	}


	public class NCAABWAPUSPollItem : ISerializable
	{
		public Team _Team;

		ISupportTeamLookup _iTeamLookup;

		public String Record = String.Empty;
		public String Points = String.Empty;
		public String Rank = String.Empty;
		public String PrevRank = String.Empty;

		public NCAABWAPUSPollItem(ISupportTeamLookup iTeamLookup, Stream dataStream, ProxyServerBase psBase)
		{
			String strToken = psBase.ParseToken(dataStream);

			_iTeamLookup = iTeamLookup;

			// Rank is the text after the first '-' of the first token, so "rank-3" gives "3"; a
			// token without '-' makes tokens[1] throw.
			String[] tokens = System.Text.RegularExpressions.Regex.Split(strToken, "-");
			Rank = tokens[1];
			strToken = psBase.ParseToken(dataStream);
			_Team = iTeamLookup.GetTeam(strToken);
			Record = psBase.ParseToken(dataStream);
			Points = psBase.ParseToken(dataStream);
			PrevRank = psBase.ParseToken(dataStream);
		}

		public NCAABWAPUSPollItem(ISupportTeamLookup iTeamLookup)
		{
			_iTeamLookup = iTeamLookup;
		}

		#region ISerializable Members

		public bool Serialize(BinaryWriter writer)
		{
			writer.Write(_Team.TeamID);
			writer.Write(Record);
			writer.Write(Points);
			writer.Write(PrevRank);
			writer.Write(Rank);

			return true;
		}

		/// <summary>
		/// A version below 2.0 has no Rank string, so Rank stays empty. Serialize always writes
		/// Rank last, which matches the 2.0 layout.
		/// </summary>
		public bool Deserialize(BinaryReader reader, string version)
		{
            float fVersion = Utility.ParseFloat(version);

            if (fVersion < 2.0F)
            {
                _Team = _iTeamLookup.GetTeam(reader.ReadString());
                Record = reader.ReadString();
                Points = reader.ReadString();
                PrevRank = reader.ReadString();
            }
            else
            {
                _Team = _iTeamLookup.GetTeam(reader.ReadString());
                Record = reader.ReadString();
                Points = reader.ReadString();
                PrevRank = reader.ReadString();
                Rank = reader.ReadString();
            }
            return true;
		}
		#endregion
	}
	// **************** NCAA BW ****************
}
