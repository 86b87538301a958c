/*
 * Turns one NBA game's scores and box score into objects and back. NBAGame's stream constructor
 * runs the base game parsing, then reads an optional scores section of per-period points and an
 * optional boxstats section, passing each team's part to NBAGameTeamStats, which builds one
 * NBAPlayerStats per player. All three types read tokens from the same stream through the
 * ProxyServerBase in a fixed sequence, so each constructor must consume exactly its own tokens for
 * the next to start in the right place. Save and Load write and read the same values in a binary
 * layout after the base game's data, and the share methods total the period scores into short SMS
 * or email text.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.IO;

using RalleNix.Miscellaneous;
using RalleNix.Interfaces;
using RalleNix.Server;

namespace RalleNix.Data
{
    /// <summary>
    /// Team totals for one side of a game, plus its per-player lines; built either from the token
    /// stream or empty and then filled by Deserialize.
    /// </summary>
    public class NBAGameTeamStats : ISerializable
    {
        //comes in human-readable format in stream
        public string FGPercent = string.Empty;
        public string FTPercent = string.Empty;
        public string ThreePtPercent = string.Empty;
        /// <summary>
        /// Kept as the raw token text, like the percentages, and written to binary as a string
        /// rather than a number.
        /// </summary>
        public string MinutesPlayed = string.Empty;

        /// <summary>
        /// The stream constructor parses counting stats as int and narrows them to short with a
        /// cast.
        /// </summary>
        public short Assists;
        public short Blocks;
        public short FGA;
        public short FGM;
        public short FTA;
        public short FTM;
        public short IllegalDefenses;
        public short PersonalFouls;
        public short PointsInPaint;
        public short PointsOffTurnovers;
        public short PointsOnFastBreak;
        public short PointsSecondChance;
        public short DefRebounds;
        public short OffRebounds;
        public short TotRebounds;
        public short Steals;
        public short TeamRebounds;
        public short TeamTurnovers;
        public short ThreePtAttempts;
        public short ThreePtMade;
        public short Turnovers;

        /// <summary>
        /// Filled by the stream constructor or Deserialize, both of which append; Serialize writes
        /// its Count ahead of the entries.
        /// </summary>
        public List<NBAPlayerStats> PlayerStats = new List<NBAPlayerStats>();

        public NBAGameTeamStats()
        {
        }

        /// <summary>
        /// Reads 25 team values in the fixed order the stream sends them, then a count token and
        /// that many player blocks. The stream must be positioned at the first team value, and the
        /// read order must match the sender exactly or every later field shifts.
        /// </summary>
        public NBAGameTeamStats(Stream dataStream, ProxyServerBase psBase)
        {
            Assists = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            Blocks = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            FGA = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            FGM = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            FGPercent = psBase.ParseToken(dataStream);
            FTA = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            FTM = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            FTPercent = psBase.ParseToken(dataStream);
            IllegalDefenses = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            PersonalFouls = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            PointsInPaint = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            PointsOffTurnovers = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            PointsOnFastBreak = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            PointsSecondChance = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            DefRebounds = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            OffRebounds = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            TotRebounds = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            Steals = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            TeamRebounds = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            TeamTurnovers = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            ThreePtAttempts = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            ThreePtMade = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            ThreePtPercent = psBase.ParseToken(dataStream);
            MinutesPlayed = psBase.ParseToken(dataStream);
            Turnovers = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            
            // The count is the text after the last '-' in the token, e.g. a token ending in '-12'
            // gives 12 players; with no '-', LastIndexOf returns -1, so the whole token is parsed.
            string tok = psBase.ParseToken(dataStream);
            int count = Utility.ParseInteger(tok.Substring(tok.LastIndexOf("-") + 1));
            for (int i = 0; i < count; i++)
            {
                // Each NBAPlayerStats consumes its own tokens, leaving the stream at the next
                // player or at whatever follows this team.
                NBAPlayerStats ps = new NBAPlayerStats(dataStream, psBase);
                PlayerStats.Add(ps);
            }
        }

        #region ISerializable Members

        /// <summary>
        /// Writes the fields in the same order the stream constructor reads them, then an Int32
        /// player count and each player; Deserialize relies on this exact layout. Always returns
        /// true.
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
            writer.Write(IllegalDefenses);
            writer.Write(PersonalFouls);
            writer.Write(PointsInPaint);
            writer.Write(PointsOffTurnovers);
            writer.Write(PointsOnFastBreak);
            writer.Write(PointsSecondChance);
            writer.Write(DefRebounds);
            writer.Write(OffRebounds);
            writer.Write(TotRebounds);
            writer.Write(Steals);
            writer.Write(TeamRebounds);
            writer.Write(TeamTurnovers);
            writer.Write(ThreePtAttempts);
            writer.Write(ThreePtMade);
            writer.Write(ThreePtPercent);
            writer.Write(MinutesPlayed);
            writer.Write(Turnovers);
            writer.Write(PlayerStats.Count);
            foreach (NBAPlayerStats ps in PlayerStats)
            {
                ps.Serialize(writer);
            }

            return true;
        }

        /// <summary>
        /// Mirror of Serialize: any change to the order or type of a write there must be made here
        /// too, or every value after it is misread. The version argument is only passed down to the
        /// players.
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
            IllegalDefenses = reader.ReadInt16();
            PersonalFouls = reader.ReadInt16();
            PointsInPaint = reader.ReadInt16();
            PointsOffTurnovers = reader.ReadInt16();
            PointsOnFastBreak = reader.ReadInt16();
            PointsSecondChance = reader.ReadInt16();
            DefRebounds = reader.ReadInt16();
            OffRebounds = reader.ReadInt16();
            TotRebounds = reader.ReadInt16();
            Steals = reader.ReadInt16();
            TeamRebounds = reader.ReadInt16();
            TeamTurnovers = reader.ReadInt16();
            ThreePtAttempts = reader.ReadInt16();
            ThreePtMade = reader.ReadInt16();
            ThreePtPercent = reader.ReadString();
            MinutesPlayed = reader.ReadString();
            Turnovers = reader.ReadInt16();

            // Appends to PlayerStats rather than replacing it, so a reused instance would keep its
            // earlier players.
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                NBAPlayerStats ps = new NBAPlayerStats();
                ps.Deserialize(reader, version);
                PlayerStats.Add(ps);
            }

            return true;
        }

        #endregion
    }

    /// <summary>
    /// One player's box-score line within NBAGameTeamStats.PlayerStats.
    /// </summary>
    public class NBAPlayerStats : ISerializable
    {
        //in human-readable format
        public string FirstName = string.Empty;
        public string LastName = string.Empty;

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

        public NBAPlayerStats()
        {
        }

        /// <summary>
        /// Reads one player block: an ID token that is discarded, the last and first names as text,
        /// then 15 counting stats narrowed to short.
        /// </summary>
        public NBAPlayerStats(Stream dataStream, ProxyServerBase psBase)
        {
            //ID
            psBase.ParseToken(dataStream);

            // The stream sends LastName before FirstName, while Serialize puts FirstName first, so
            // the two orders are not interchangeable.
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

        #region ISerializable Members

        /// <summary>
        /// Binary layout: FirstName and LastName as length-prefixed strings, then the 15 stats as
        /// Int16 in declaration order; the ID read from the stream is not stored.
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
        /// Reads back exactly the layout written by Serialize; version is not used here.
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

        #endregion

    }

    /// <summary>
    /// A game of sport type NBA with per-period scores and a box score for each team.
    /// </summary>
    public class NBAGame : Game, ISupportShareContent
    {
        /// <summary>
        /// Derived, not read: the larger of the two period-score list lengths, set only when a
        /// scores section is parsed and otherwise left at 0 by the stream constructor.
        /// </summary>
        public short NumberofPeriods;
        public List<short> HomeScoreByPeriod = new List<short>();
        public List<short> AwayScoreByPeriod = new List<short>();

        /// <summary>
        /// Start as empty stats so Load can deserialize into them and so a stream without a
        /// boxstats section still leaves non-null objects.
        /// </summary>
        public NBAGameTeamStats _HomeStats = new NBAGameTeamStats();
        public NBAGameTeamStats _AwayStats = new NBAGameTeamStats();

        /// <summary>
        /// Used to build an empty game before Load; the base gets the NBA team lookup from
        /// SportsCache.
        /// </summary>
        public NBAGame() : base(SportsCache.Instance.NBATeamLookup)
        {
            SportType = "NBA";
        }

        /// <summary>
        /// The base constructor reads the shared game tokens first. Then one token decides which
        /// optional sections follow, each recognised by its literal marker, and each branch reads
        /// one token ahead so the next check sees it.
        /// </summary>
        public NBAGame(Stream dataStream, ProxyServerBase psBase) : base(SportsCache.Instance.NBATeamLookup, dataStream, psBase)
        {
            string tok = psBase.ParseToken(dataStream);
            SportType = "NBA";

            // If the first token is not "scores", it is tested as "boxstats" below, so the scores
            // section can be absent.
            if (tok == "scores")
            {
                tok = psBase.ParseToken(dataStream);
                // HSCORES and ASCORES are each optional; when HSCORES is missing, the token just
                // read is the one tested for ASCORES.
                if (tok == "HSCORES")
                {
                    tok = psBase.ParseToken(dataStream);
                    // Count is taken after the last '-', as in the team stats; e.g. a count of
                    // four is followed by four home score tokens.
                    int count = Utility.ParseInteger(tok.Substring(tok.LastIndexOf("-") + 1));
                    for (short i = 0; i < count; i++)
                    {
                        //score by period
                        short sbp = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
                        HomeScoreByPeriod.Add(sbp);
                    }
                    // Reads ahead for the ASCORES check.
                    tok = psBase.ParseToken(dataStream);
                }

                if (tok == "ASCORES")
                {
                    tok = psBase.ParseToken(dataStream);
                    int count = Utility.ParseInteger(tok.Substring(tok.LastIndexOf("-") + 1));
                    for (short i = 0; i < count; i++)
                    {
                        //score by period
                        short sbp = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
                        AwayScoreByPeriod.Add(sbp);
                    }
                    // Reads ahead for the boxstats check.
                    tok = psBase.ParseToken(dataStream);
                }

                // E.g. 4 home and 5 away period scores give 5; equal lists give their shared
                // length.
                NumberofPeriods = (short)Math.Max(HomeScoreByPeriod.Count, AwayScoreByPeriod.Count);
            }

            if (tok == "boxstats")
            {
                tok = psBase.ParseToken(dataStream);
                if (tok == "HSTATS")
                {
                    // Replaces the empty default; the next token is then read for the ASTATS
                    // check.
                    _HomeStats = new NBAGameTeamStats(dataStream, psBase);
                    tok = psBase.ParseToken(dataStream);
                }

                if (tok == "ASTATS")
                {
                    // No token is read after the away stats, so parsing stops at the end of the
                    // last away player block.
                    _AwayStats = new NBAGameTeamStats(dataStream, psBase);
                }
            }

        }
        
        #region persistence stuff

        /// <summary>
        /// Must read in the order Save writes: base data, the period count, the home and away score
        /// lists each as an Int32 count and Int16 values, then home and away stats.
        /// </summary>
        protected override void Load(BinaryReader reader, string version)
        {
            base.Load(reader, version);
            // Restored as stored, not recomputed from the lists.
            NumberofPeriods = reader.ReadInt16();
            
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                HomeScoreByPeriod.Add(reader.ReadInt16());
            }

            count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                AwayScoreByPeriod.Add(reader.ReadInt16());
            }
            
            // Deserializes into the field-initialized stats, whose lists start empty.
            _HomeStats.Deserialize(reader, version);
            _AwayStats.Deserialize(reader, version);
        } //Load

        /// <summary>
        /// Calls base.Save first so the base data precede this class's fields, matching Load.
        /// </summary>
        protected override void Save(BinaryWriter writer)
        {
            base.Save(writer);

            writer.Write(NumberofPeriods);

            writer.Write(HomeScoreByPeriod.Count);
            foreach (short s in HomeScoreByPeriod)
            {
                writer.Write(s);
            }

            writer.Write(AwayScoreByPeriod.Count);
            foreach (short s in AwayScoreByPeriod)
            {
                writer.Write(s);
            }
            
            _HomeStats.Serialize(writer);
            _AwayStats.Serialize(writer);
        } //Save

        #endregion

        #region ISupportShareContent Members

        /// <summary>
        /// Totals each team's period scores, e.g. away periods 25, 30, 22, 28 sum to 105, and an
        /// empty list gives 0. Builds 'away city score, home city score - &lt;Message&gt;' after
        /// the fixed lead-in, then the SMS tag line; the &lt;Name&gt; and &lt;Message&gt; markers
        /// stay as literal text.
        /// </summary>
        public string ProvideSmsMessage()
        {
            // Summed in a short; the compound += narrows each sum back to short.
            short awayscore = 0;
            foreach (short point in AwayScoreByPeriod)
                awayscore += point;

            short homescore = 0;
            foreach (short point in HomeScoreByPeriod)
                homescore += point;

            StringBuilder sb = new StringBuilder();
            sb.Append("<Name> has sent you a Pocket Express Sports Score: ");
            sb.Append(AwayTeam.City);
            sb.Append(" ");
            sb.Append(awayscore.ToString());
            sb.Append(", ");
            sb.Append(HomeTeam.City);
            sb.Append(" ");
            sb.Append(homescore.ToString());
            sb.Append(" - <Message>");
            sb.Append(SharedStrings.SMSTagLine);

            return sb.ToString();
        }

        /// <summary>
        /// Fixed subject, the same for every game.
        /// </summary>
        public string ProvideEmailSubject()
        {
            return "Pocket Express Sports Score";
        }

        /// <summary>
        /// Same totals as the SMS text, laid out as the lead-in, three line breaks, the
        /// &lt;Message&gt; marker directly followed by the away city and score, the home city and
        /// score, three more line breaks and the email tag line.
        /// </summary>
        public string ProvideEmailBody()
        {
            short awayscore = 0;
            foreach (short point in AwayScoreByPeriod)
                awayscore += point;

            short homescore = 0;
            foreach (short point in HomeScoreByPeriod)
                homescore += point;

            StringBuilder sb = new StringBuilder();
            sb.Append("<Name> has sent you a Pocket Express Sports Score: ");            
            sb.Append("\n\n\n");
            sb.Append("<Message>");
            sb.Append(AwayTeam.City);
            sb.Append(" ");
            sb.Append(awayscore.ToString());
            sb.Append(", ");
            sb.Append(HomeTeam.City);
            sb.Append(" ");
            sb.Append(homescore.ToString());
            sb.Append("\n\n\n");
            sb.Append(SharedStrings.EmailTagLine);

            return sb.ToString();
        }

        #endregion

    } //NBAGame
}
