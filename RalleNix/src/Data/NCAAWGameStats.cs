/*
 * Holds one team's box score and per-player rows for the NCAAW game type. Each object is built
 * either from feed tokens pulled in a fixed order through ProxyServerBase.ParseToken or from a
 * binary record written by Serialize. The team object owns its player list, parses each player
 * from the stream after a count token, and writes and reads the players after its own fields in
 * binary. NCAAWGame embeds two of these, home then away, in its own Load and Save.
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
    /// Team totals for one side, written and read in sequence by NCAAWGame.Save and Load.
    /// </summary>
    public  class NCAAWGameTeamStats : ISerializable
    {
      /// <summary>
      /// The percent values keep the exact token text from the feed and are never parsed. The
      /// string.Empty default keeps a default-constructed instance serializable, because
      /// BinaryWriter.Write(string) throws on null.
      /// </summary>
      public string FGPercent = string.Empty; 
        public string FTPercent = string.Empty; 
        public string ThreePtPercent = string.Empty;
         
        /// <summary>
        /// Each counting stat is parsed as an int and narrowed to 16 bits in the stream
        /// constructor.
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
        /// Player rows owned by this team. Both fill paths append, so each relies on a freshly
        /// constructed, empty list.
        /// </summary>
        public List<NCAAWPlayerStats> PlayerStats = new List<NCAAWPlayerStats>();
       
        /// <summary>
        /// Starting point for the binary path: NCAAWGame keeps field-initialized instances and
        /// calls Deserialize on them.
        /// </summary>
        public NCAAWGameTeamStats()
        {

        }
            
        /// <summary>
        /// Consumes 23 team tokens in fixed order, then a count token and that many player records.
        /// When it returns, the stream sits just past the last player, where NCAAWGame reads its
        /// next tag.
        /// </summary>
        public NCAAWGameTeamStats(Stream dataStream, ProxyServerBase psBase)
        {
            // The narrowing cast is unchecked, so 40000 would be stored as -25536.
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

            // The number of players is whatever follows the last '-' in this token: tag-9 gives 9
            // players. A token without '-' is parsed whole because -1 + 1 is 0, and a count of
            // zero or less yields no players.
            string token = psBase.ParseToken(dataStream);
            int PlayerStatsCount = Utility.ParseInteger (token.Substring(token.LastIndexOf ("-")+1));
            for (int ndx = 0; ndx < PlayerStatsCount; ndx++)
            {

                // The player constructor advances the stream by its own 18 tokens. This local
                // shadows the field, so the add goes through this.PlayerStats.
                NCAAWPlayerStats PlayerStats = new NCAAWPlayerStats(dataStream, psBase);
                this.PlayerStats.Add(PlayerStats);
                
            }
            
        }
        /// <summary>
        /// Team fields go out in the same order the stream constructor reads them, shorts as 2
        /// bytes and strings length-prefixed. The player count follows as a 4-byte int, then each
        /// player's own record. Returns true on every path.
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

            // Written as an int to pair with ReadInt32 in Deserialize.
            writer.Write(PlayerStats.Count);
            foreach (NCAAWPlayerStats player in PlayerStats)
                player.Serialize(writer);

           
            return true;
        }

       
        /// <summary>
        /// Reads the Serialize layout back in the same order, and any field added or moved must
        /// change in both. A short stream surfaces as an exception from BinaryReader rather than a
        /// false return.
        /// </summary>
        public bool Deserialize(BinaryReader reader, string version)
        {
            Assists  = reader.ReadInt16();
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

            // A count of zero or less reads no players; version is passed through to each player
            // record.
            int CountOfPlayerStats = reader.ReadInt32();
            for (int ndx = 0; ndx < CountOfPlayerStats; ndx++)
            {
                NCAAWPlayerStats NCAAWPlayerStats = new NCAAWPlayerStats();
                NCAAWPlayerStats.Deserialize(reader, version);
                PlayerStats.Add(NCAAWPlayerStats);
            }
            return true;
        }

        
    }



    /// <summary>
    /// One player's row in the team's box score.
    /// </summary>
    public  class NCAAWPlayerStats : ISerializable
    {
        public string LastName = string.Empty; 
        public string FirstName = string.Empty; 

        public short  Assists;
        public short Blocks;
        public short  FGA;
        public short FGM;
        public short  FTA;
        public short FTM;
        public short  PF;
        public short PointsScored;
        public short  DefRebounds;
        public short OffRebounds;
        public short  TotalRebounds;
        public short  Steals;
        public short ThreePtAttempts;
        public short ThreePtMade;
        public short  Turnovers;
        

        public NCAAWPlayerStats()
        {

        }
        
            /// <summary>
            /// Takes 18 tokens: an unused leading token, last name, first name, then 15 stats in
            /// the order below.
            /// </summary>
            public NCAAWPlayerStats(Stream dataStream, ProxyServerBase psBase)
        {
            // Discards one token so that the next read lands on the last name.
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
        /// Writes FirstName before LastName, the opposite of the token order; Deserialize follows
        /// this binary order, not the feed order.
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
        /// Mirrors Serialize: two length-prefixed strings followed by 15 two-byte values, in the
        /// same order.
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
            OffRebounds  = reader.ReadInt16();
            TotalRebounds  = reader.ReadInt16();
            Steals = reader.ReadInt16();
            ThreePtAttempts = reader.ReadInt16();
            ThreePtMade = reader.ReadInt16();
            Turnovers  = reader.ReadInt16();
            return true;
        }
    }
}
