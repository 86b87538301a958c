/*
 * Holds one team's basketball box score and a per-player breakdown, built either by pulling feed
 * tokens in a fixed order through ProxyServerBase.ParseToken or by reading back a binary record
 * that Serialize wrote. The team object owns its list of player records and drives their parsing
 * and binary I/O. A team record on disk is therefore the team fields, an int count, and that many
 * player records. Field order is the only framing in both the token stream and the binary form, so
 * the stream constructor, Serialize and Deserialize must walk the fields in step.
 */
using System;
using System.Collections.Generic;
using System.IO;

using RalleNix.Server;
using RalleNix.Interfaces;
using RalleNix.Miscellaneous;

namespace RalleNix.Data
{
  /// <summary>
  /// Team totals for one side of a game, implementing the project's ISerializable so that a game
  /// can embed it in its own binary record.
  /// </summary>
  public  class NCAABGameTeamStats : ISerializable
    {
      /// <summary>
      /// Percentages stay as the raw feed token text, so whatever formatting the feed sent is
      /// stored and round-tripped unchanged. Starting at string.Empty means Serialize never hands
      /// null to BinaryWriter.Write(string), which throws on null, for instances made by the
      /// default constructor.
      /// </summary>
      public string FGPercent = string.Empty; 
        public string FTPercent = string.Empty; 
        public string ThreePtPercent = string.Empty; 
        /// <summary>
        /// Counting stats are 16-bit; the stream constructor parses each one as an int and narrows
        /// it.
        /// </summary>
        public short Assists;
        public short Blocks;
        public short FGA;
        public short FGM;
        public short FTA;
        public short FTM;
        public short TeamPlayerDefRebounds;
        public short TeamPlayerOffRebounds;
        public short TeamPlayerPersonalFouls;
        public short TotalTeamRebounds;
        public short Steals;
        public short TeamPersonalFouls;
        public short TeamReboundsDeadBall;
        public short TeamDefRebounds;
        public short TeamOffRebounds;
        public short Rebounds;
        public short Turnovers;
        public short ThreePtAttempts; 
        public short ThreePtMade; 
        public short MinutesPlayed;

        /// <summary>
        /// Owned player rows. The stream constructor and Deserialize only append, so both rely on
        /// the list starting empty.
        /// </summary>
        public List<NCAABPlayerStats> PlayerStats = new List<NCAABPlayerStats>();
        
        /// <summary>
        /// Used by the binary path: create an empty instance, then call Deserialize.
        /// </summary>
        public NCAABGameTeamStats()
        {

        }

        /// <summary>
        /// Consumes exactly 23 team tokens, then one count token, then that many player records,
        /// and leaves the stream just past the last player. Tokens are taken strictly in sequence,
        /// so moving or dropping one line shifts every later field onto the wrong token.
        /// </summary>
        public NCAABGameTeamStats(Stream dataStream, ProxyServerBase psBase)
        {
            // The (short) cast runs in C#'s default unchecked context, so a parsed value outside
            // -32768..32767 wraps; for example, 40000 becomes -25536.
            Assists = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            Blocks = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            FGA = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            FGM = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            FGPercent = psBase.ParseToken(dataStream);
            FTA = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            FTM = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            FTPercent = psBase.ParseToken(dataStream);
            TeamPlayerDefRebounds = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            TeamPlayerOffRebounds = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            TeamPlayerPersonalFouls = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            TotalTeamRebounds = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            Steals = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            TeamPersonalFouls = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            TeamReboundsDeadBall = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            TeamDefRebounds = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            TeamOffRebounds = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            Rebounds = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            Turnovers = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            ThreePtAttempts = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            ThreePtMade = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            ThreePtPercent = psBase.ParseToken(dataStream);
            MinutesPlayed = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));

            // The player count is the text after the last '-' in this token, so a token such as
            // tag-12 gives 12. With no '-', LastIndexOf returns -1, the +1 makes the start 0, and
            // the whole token is parsed. A count of zero or less skips the loop and leaves the
            // list empty.
            string token = psBase.ParseToken(dataStream);
            int PlayerStatsCount = Utility.ParseInteger(token.Substring(token.LastIndexOf("-") + 1));
            for (int ndx = 0; ndx < PlayerStatsCount; ndx++)
            {

                // Each player constructor reads its own 18 tokens, so the stream advances one
                // record at a time. The local variable shadows the field, which is why the next
                // line needs this.PlayerStats.
                NCAABPlayerStats PlayerStats = new NCAABPlayerStats(dataStream, psBase);
                this.PlayerStats.Add(PlayerStats);

            }

        }
        /// <summary>
        /// Writes the 23 team fields in the order Deserialize reads them. Shorts take 2 bytes and
        /// strings use BinaryWriter's length-prefixed form; the player count follows as a 4-byte
        /// int, then each player. The method returns true on every path, and write failures surface
        /// as exceptions from BinaryWriter.
        /// </summary>
        public bool Serialize(BinaryWriter writer)
        {

            writer.Write(Assists);
            writer.Write(Blocks);
            writer.Write(FGA);
            writer.Write(FGM);
            writer.Write(FGPercent);
            writer.Write(FTA);
            writer.Write(FTM);
            writer.Write(FTPercent);
            writer.Write(TeamPlayerDefRebounds);
            writer.Write(TeamPlayerOffRebounds);
            writer.Write(TeamPlayerPersonalFouls);
            writer.Write(TotalTeamRebounds);
            writer.Write(Steals);
            writer.Write(TeamPersonalFouls);
            writer.Write(TeamReboundsDeadBall);
            writer.Write(TeamDefRebounds);
            writer.Write(TeamOffRebounds);
            writer.Write(Rebounds);
            writer.Write(Turnovers);
            writer.Write(ThreePtAttempts);
            writer.Write(ThreePtMade);
            writer.Write(ThreePtPercent);
            writer.Write(MinutesPlayed);

            // The count is an int, which pairs with ReadInt32 in Deserialize; a different width
            // here would misalign every read after it.
            writer.Write(PlayerStats.Count);
            foreach (NCAABPlayerStats player in PlayerStats)
                player.Serialize(writer);


            return true;
        }


        /// <summary>
        /// Mirrors Serialize field for field, so a change to the order or type on one side must be
        /// made on the other. Returns true on every path; a truncated stream ends in an exception
        /// from BinaryReader.
        /// </summary>
        public bool Deserialize(BinaryReader reader, string version)
        {
            Assists = reader.ReadInt16();
            Blocks = reader.ReadInt16();
            FGA = reader.ReadInt16();
            FGM = reader.ReadInt16();
            FGPercent = reader.ReadString();
            FTA = reader.ReadInt16();
            FTM = reader.ReadInt16();
            FTPercent = reader.ReadString();
            TeamPlayerDefRebounds = reader.ReadInt16();
            TeamPlayerOffRebounds = reader.ReadInt16();
            TeamPlayerPersonalFouls = reader.ReadInt16();
            TotalTeamRebounds = reader.ReadInt16();
            Steals = reader.ReadInt16();
            TeamPersonalFouls = reader.ReadInt16();
            TeamReboundsDeadBall = reader.ReadInt16();
            TeamDefRebounds = reader.ReadInt16();
            TeamOffRebounds = reader.ReadInt16();
            Rebounds = reader.ReadInt16();
            Turnovers = reader.ReadInt16();
            ThreePtAttempts = reader.ReadInt16();
            ThreePtMade = reader.ReadInt16();
            ThreePtPercent = reader.ReadString();
            MinutesPlayed = reader.ReadInt16();

            // A count of zero or less skips the loop. The version string is handed on to each
            // player record.
            int CountOfPlayerStats = reader.ReadInt32();
            for (int ndx = 0; ndx < CountOfPlayerStats; ndx++)
            {
                NCAABPlayerStats NCAABPlayerStats = new NCAABPlayerStats();
                NCAABPlayerStats.Deserialize(reader, version);
                PlayerStats.Add(NCAABPlayerStats);
            }
            return true;
        }


    }



    /// <summary>
    /// One player's line in a box score, held in NCAABGameTeamStats.PlayerStats.
    /// </summary>
    public class NCAABPlayerStats : ISerializable
    {
        public string LastName = string.Empty;
        public string FirstName = string.Empty;

        public short Assists;
        public short Blocks;
        public short FGA;
        public short FGM;
        public short FTA;
        public short FTM;
        public short PF;
        public short PointsScored;
        public short DefRebounds;
        public short OffRebounds;
        public short TotalRebounds;
        public short Steals;
        public short ThreePtAttempts;
        public short ThreePtMade;
        public short Turnovers;


        public NCAABPlayerStats()
        {

        }

        /// <summary>
        /// Reads 18 tokens: a leading token that is thrown away, then last name, first name and 15
        /// counting stats, in that order.
        /// </summary>
        public NCAABPlayerStats(Stream dataStream, ProxyServerBase psBase)
        {
            // This token is read only to advance the stream, and its value is not kept.
            psBase.ParseToken(dataStream);
            LastName = psBase.ParseToken(dataStream);
            FirstName = psBase.ParseToken(dataStream);
            Assists = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            Blocks = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            FGA = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            FGM = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            FTA = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            FTM = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            PF = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            PointsScored = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            DefRebounds = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            OffRebounds = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            TotalRebounds = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            Steals = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            ThreePtAttempts = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            ThreePtMade = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            Turnovers = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
        }
        /// <summary>
        /// The binary form puts FirstName before LastName, the reverse of the feed order.
        /// Deserialize reads them in the same order, so the two methods must change together.
        /// </summary>
        public bool Serialize(BinaryWriter writer)
        {
            writer.Write(FirstName);
            writer.Write(LastName);
            writer.Write(Assists);
            writer.Write(Blocks);
            writer.Write(FGA);
            writer.Write(FGM);
            writer.Write(FTA);
            writer.Write(FTM);
            writer.Write(PF);
            writer.Write(PointsScored);
            writer.Write(DefRebounds);
            writer.Write(OffRebounds);
            writer.Write(TotalRebounds);
            writer.Write(Steals);
            writer.Write(ThreePtAttempts);
            writer.Write(ThreePtMade);
            writer.Write(Turnovers);
            return true;
        }


        /// <summary>
        /// Reads exactly the layout Serialize writes: two length-prefixed strings, then 15 two-byte
        /// values.
        /// </summary>
        public bool Deserialize(BinaryReader reader, string version)
        {
            FirstName = reader.ReadString();
            LastName = reader.ReadString();
            Assists = reader.ReadInt16();
            Blocks = reader.ReadInt16();
            FGA = reader.ReadInt16();
            FGM = reader.ReadInt16();
            FTA = reader.ReadInt16();
            FTM = reader.ReadInt16();
            PF = reader.ReadInt16();
            PointsScored = reader.ReadInt16();
            DefRebounds = reader.ReadInt16();
            OffRebounds = reader.ReadInt16();
            TotalRebounds = reader.ReadInt16();
            Steals = reader.ReadInt16();
            ThreePtAttempts = reader.ReadInt16();
            ThreePtMade = reader.ReadInt16();
            Turnovers = reader.ReadInt16();
            return true;
        }
    }
}
