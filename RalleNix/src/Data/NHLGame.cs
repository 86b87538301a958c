/*
 * Turns one NHL game's per-period scores and box score into objects and back. NHLGame's stream
 * constructor follows the same optional scores and boxstats layout as the NBA game, passing each
 * team's box score to NHLGameTeamStats, which reads shot and power-play totals and then three
 * counted lists: penalties, skater goals and goaltender saves. Every stream constructor consumes
 * its tokens in a fixed order from the shared stream, so each must read exactly its own block for
 * the next to line up. Save and Load append the scores and both teams' stats to the base game's
 * binary data, and the share methods build SMS and email text from the summed period scores.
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
    /// One penalty entry; all six values are kept as the raw token text, including the time and
    /// period.
    /// </summary>
    public class NHLPenalty : ISerializable
    {
        public string LastName = string.Empty;
        public string FirstName = string.Empty;
        public string TimeElapsed = string.Empty;
        public string Period = string.Empty;
        public string PenaltyName = string.Empty;
        public string PenaltyLevel = string.Empty;

        public NHLPenalty()
        {
        }

        /// <summary>
        /// Reads an ID token that is discarded, then six text fields in the order below; Serialize
        /// uses the same order.
        /// </summary>
        public NHLPenalty(Stream dataStream, ProxyServerBase psBase)
        {
            //ID
            psBase.ParseToken(dataStream);

            LastName = psBase.ParseToken(dataStream);
            FirstName = psBase.ParseToken(dataStream);
            TimeElapsed = psBase.ParseToken(dataStream);
            Period = psBase.ParseToken(dataStream);
            PenaltyName = psBase.ParseToken(dataStream);
            PenaltyLevel = psBase.ParseToken(dataStream);
        }

        #region ISerializable Members

        public bool Serialize(BinaryWriter writer)
        {
            writer.Write(LastName);
            writer.Write(FirstName);
            writer.Write(TimeElapsed);
            writer.Write(Period);
            writer.Write(PenaltyName);
            writer.Write(PenaltyLevel);
            return true;
        }

        /// <summary>
        /// Must match Serialize field by field; version is not used.
        /// </summary>
        public bool Deserialize(BinaryReader reader, string version)
        {
            LastName = reader.ReadString();
            FirstName = reader.ReadString();
            TimeElapsed = reader.ReadString();
            Period = reader.ReadString();
            PenaltyName = reader.ReadString();
            PenaltyLevel = reader.ReadString();
            return true;
        }

        #endregion
    }

    /// <summary>
    /// One team's NHL box score: five counters followed by penalty, skater and goaltender lists.
    /// </summary>
    public class NHLGameTeamStats : ISerializable
    {
        public short PowerPlayGoals;
        public short PowerPlays;
        public short FirstPeriodShots;
        public short SecondPeriodShots;
        public short ThirdPeriodShots;
        /// <summary>
        /// Taken from the count token in the stream and persisted on its own, alongside the Int32
        /// Penalties.Count that Serialize also writes.
        /// </summary>
        public short NumberOfPenalties;

        public List<NHLPenalty> Penalties = new List<NHLPenalty>();
        public List<NHLPlayerStats> PlayerStats = new List<NHLPlayerStats>();
        public List<NHLGoalTenderStats> GoalTenderStats = new List<NHLGoalTenderStats>();

        public NHLGameTeamStats()
        {
        }

        /// <summary>
        /// Reads five counters, then three count-prefixed blocks in fixed order: penalties, skater
        /// stats, goaltender stats. Each count is the text after the last '-' of its token, e.g. a
        /// token ending '-3' gives 3 entries; with no '-', the whole token is parsed.
        /// </summary>
        public NHLGameTeamStats(Stream dataStream, ProxyServerBase psBase)
        {
            PowerPlayGoals = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            PowerPlays = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            FirstPeriodShots = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            SecondPeriodShots = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            ThirdPeriodShots = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));

            string tok = psBase.ParseToken(dataStream);
            // Parsed with ParseShort, while the skater count uses ParseInteger; the penalty loop
            // runs NumberOfPenalties times.
            NumberOfPenalties = Utility.ParseShort(tok.Substring(tok.LastIndexOf("-") + 1));
            for (int i = 0; i < NumberOfPenalties; i++)
            {
                NHLPenalty penalty = new NHLPenalty(dataStream, psBase);
                Penalties.Add(penalty);
            }

            tok = psBase.ParseToken(dataStream);
            int count = Utility.ParseInteger(tok.Substring(tok.LastIndexOf("-") + 1));
            for (int i = 0; i < count; i++)
            {
                NHLPlayerStats ps = new NHLPlayerStats(dataStream, psBase);
                PlayerStats.Add(ps);
            }

            tok = psBase.ParseToken(dataStream);
            // ParseShort's result widens into the int count.
            count = Utility.ParseShort(tok.Substring(tok.LastIndexOf("-") + 1));
            for (int i = 0; i < count; i++)
            {
                NHLGoalTenderStats gts = new NHLGoalTenderStats(dataStream, psBase);
                GoalTenderStats.Add(gts);
            }
        }

        #region ISerializable Members

        /// <summary>
        /// Layout: five Int16 counters, NumberOfPenalties as Int16, then for each list an Int32
        /// count followed by its entries; Deserialize reads them back in this order.
        /// </summary>
        public bool Serialize(BinaryWriter writer)
        {
            writer.Write(PowerPlayGoals);
            writer.Write(PowerPlays);
            writer.Write(FirstPeriodShots);
            writer.Write(SecondPeriodShots);
            writer.Write(ThirdPeriodShots);
            writer.Write(NumberOfPenalties);

            writer.Write(Penalties.Count);
            foreach (NHLPenalty penalty in Penalties)
            {
                penalty.Serialize(writer);
            }

            writer.Write(PlayerStats.Count);
            foreach (NHLPlayerStats ps in PlayerStats)
            {
                ps.Serialize(writer);
            }

            writer.Write(GoalTenderStats.Count);
            foreach (NHLGoalTenderStats gts in GoalTenderStats)
            {
                gts.Serialize(writer);
            }

            return true;
        }

        /// <summary>
        /// Appends to the three lists; the penalty loop follows the stored Int32 list count, not
        /// NumberOfPenalties.
        /// </summary>
        public bool Deserialize(BinaryReader reader, string version)
        {
            PowerPlayGoals = reader.ReadInt16();
            PowerPlays = reader.ReadInt16();
            FirstPeriodShots = reader.ReadInt16();
            SecondPeriodShots = reader.ReadInt16();
            ThirdPeriodShots = reader.ReadInt16();
            NumberOfPenalties = reader.ReadInt16();

            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                NHLPenalty penalty = new NHLPenalty();
                penalty.Deserialize(reader, version);
                Penalties.Add(penalty);
            }

            count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                NHLPlayerStats ps = new NHLPlayerStats();
                ps.Deserialize(reader, version);
                PlayerStats.Add(ps);
            }

            count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                NHLGoalTenderStats gts = new NHLGoalTenderStats();
                gts.Deserialize(reader, version);
                GoalTenderStats.Add(gts);
            }

            return true;
        }

        #endregion
    }

    /// <summary>
    /// A skater's name and goal count.
    /// </summary>
    public class NHLPlayerStats : ISerializable
    {
        public string FirstName = string.Empty;
        public string LastName = string.Empty;
        public short Goals;

        public NHLPlayerStats()
        {
        }

        /// <summary>
        /// Discards the ID token, then reads last name, first name and goals; Serialize writes
        /// FirstName first, so the stream and binary orders differ.
        /// </summary>
        public NHLPlayerStats(Stream dataStream, ProxyServerBase psBase)
        {
            //ID
            psBase.ParseToken(dataStream);

            LastName = psBase.ParseToken(dataStream);
            FirstName = psBase.ParseToken(dataStream);
            Goals = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
        }

        #region ISerializable Members

        public bool Serialize(BinaryWriter writer)
        {
            writer.Write(FirstName);
            writer.Write(LastName);
            writer.Write(Goals);

            return true;
        }

        public bool Deserialize(BinaryReader reader, string version)
        {
            FirstName = reader.ReadString();
            LastName = reader.ReadString();
            Goals = reader.ReadInt16();

            return true;
        }

        #endregion
    }

    /// <summary>
    /// A goaltender's name and save count.
    /// </summary>
    public class NHLGoalTenderStats : ISerializable
    {
        public string FirstName = string.Empty;
        public string LastName = string.Empty;
        public short Saves;

        public NHLGoalTenderStats()
        {
        }
        
        /// <summary>
        /// Same token shape as NHLPlayerStats: discarded ID, last name, first name, then saves.
        /// </summary>
        public NHLGoalTenderStats(Stream dataStream, ProxyServerBase psBase)
        {
            //ID
            psBase.ParseToken(dataStream);

            LastName = psBase.ParseToken(dataStream);
            FirstName = psBase.ParseToken(dataStream);
            Saves = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
        }

        #region ISerializable Members

        public bool Serialize(BinaryWriter writer)
        {
            writer.Write(FirstName);
            writer.Write(LastName);
            writer.Write(Saves);

            return true;
        }

        public bool Deserialize(BinaryReader reader, string version)
        {
            FirstName = reader.ReadString();
            LastName = reader.ReadString();
            Saves = reader.ReadInt16();

            return true;
        }

        #endregion
    }

    /// <summary>
    /// A game of sport type NHL with per-period scores and a box score per team.
    /// </summary>
    public class NHLGame : Game, ISupportShareContent
    {
        /// <summary>
        /// The larger of the two period-score list lengths, set only when a scores section is
        /// parsed and otherwise 0 from the stream constructor.
        /// </summary>
        public short NumberofPeriods;
        public List<short> HomeScoreByPeriod = new List<short>();
        public List<short> AwayScoreByPeriod = new List<short>();

        /// <summary>
        /// Field-initialized so Load can deserialize into them and so a stream without boxstats
        /// still leaves non-null stats.
        /// </summary>
        public NHLGameTeamStats _HomeStats = new NHLGameTeamStats();
        public NHLGameTeamStats _AwayStats = new NHLGameTeamStats();

        public NHLGame(): base(SportsCache.Instance.NHLTeamLookup)
        {
            SportType = "NHL";
        }

        /// <summary>
        /// After the base constructor's own tokens, one token selects the optional sections; each
        /// recognised block reads one token ahead for the next check.
        /// </summary>
        public NHLGame(Stream dataStream, ProxyServerBase psBase)
            : base(SportsCache.Instance.NHLTeamLookup, dataStream, psBase)
        {

            string tok = psBase.ParseToken(dataStream);
            SportType = "NHL";

            if (tok == "scores")
            {
                tok = psBase.ParseToken(dataStream);
                // Equals compares the text like the == tests used elsewhere; when HSCORES is
                // absent, this token is what the ASCORES test sees.
                if (tok.Equals("HSCORES"))
                {
                    tok = psBase.ParseToken(dataStream); 
                    int count = Utility.ParseInteger(tok.Substring(tok.LastIndexOf("-") + 1));
                    for (short i = 0; i < count; i++)
                    {
                        //score by period
                        short sbp = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
                        HomeScoreByPeriod.Add(sbp);
                    }
                    tok = psBase.ParseToken(dataStream);
                }

                if (tok.Equals("ASCORES"))
                {
                    tok = psBase.ParseToken(dataStream);
                    int count = Utility.ParseInteger(tok.Substring(tok.LastIndexOf("-") + 1));
                    for (short i = 0; i < count; i++)
                    {
                        //score by period
                        short sbp = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
                        AwayScoreByPeriod.Add(sbp);
                    }
                    tok = psBase.ParseToken(dataStream);
                }

                // E.g. 3 home and 4 away scores give 4.
                NumberofPeriods = (short)Math.Max(HomeScoreByPeriod.Count, AwayScoreByPeriod.Count);
            }


            if (tok == "boxstats")
            {
                tok = psBase.ParseToken(dataStream);
                if (tok == "HSTATS")
                {                    
                    _HomeStats = new NHLGameTeamStats(dataStream, psBase);
                    tok = psBase.ParseToken(dataStream);
                }

                if (tok == "ASTATS")
                {
                    // Nothing is read after the away stats.
                    _AwayStats = new NHLGameTeamStats(dataStream, psBase);
                }
            }

        }
        
        #region persistence stuff

        /// <summary>
        /// Order must match Save: base data, period count, home then away score lists as an Int32
        /// count plus Int16 values, then home and away stats.
        /// </summary>
        protected override void Load(BinaryReader reader, string version)
        {
            base.Load(reader, version);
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
            
            _HomeStats.Deserialize(reader, version);
            _AwayStats.Deserialize(reader, version);
        } //Load

        /// <summary>
        /// base.Save runs first so this class's data follow the base data, as Load expects.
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
        /// Sums each team's periods, e.g. 1, 2, 0 gives 3, and builds the same SMS text as the NBA
        /// game: lead-in, away city and score, home city and score, ' - &lt;Message&gt;' and the
        /// SMS tag line.
        /// </summary>
        public string ProvideSmsMessage()
        {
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

        public string ProvideEmailSubject()
        {
            return "Pocket Express Sports Score";
        }

        /// <summary>
        /// Same totals; the body has the lead-in, three line breaks, the &lt;Message&gt; marker
        /// directly followed by the away city and score, the home city and score, three line breaks
        /// and the email tag line.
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

    }
}
