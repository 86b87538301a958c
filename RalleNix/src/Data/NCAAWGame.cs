/*
 * Represents one basketball game tagged with SportType NCAAW. The base Game handles the shared
 * header and team lookup; this type adds per-period scores for each side and box-score stats for
 * home and away. The stream constructor reads optional, tag-marked sections after the base header.
 * Load and Save write the same data in a fixed binary order after the base record, and the
 * share-content methods total the period scores to build SMS and email text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

using RalleNix.Server;
using RalleNix.Interfaces;
using RalleNix.Miscellaneous;

namespace RalleNix.Data
{
    public class NCAAWGame : Game, ISupportShareContent
    {
      
	  /// <summary>
	  /// Both start as empty instances, so Load can call Deserialize on them directly, and they are
	  /// non-null even when the stream has no box-score section.
	  /// </summary>
	  public NCAAWGameTeamStats _HomeStats = new NCAAWGameTeamStats();
	  public NCAAWGameTeamStats _AwayStats = new NCAAWGameTeamStats();
	  
	  /// <summary>
	  /// When parsing, this is set from the longer of the two score lists. Load reads it back as
	  /// stored rather than recomputing it.
	  /// </summary>
	  public short NumberofPeriods;
      public List<short> HomeScoreByPeriod = new List<short>();
      public List<short> AwayScoreByPeriod = new List<short>();
        
        public NCAAWGame()
            : base(SportsCache.Instance.NCAAWTeamLookup)
        {
            SportType = "NCAAW";
        }

        /// <summary>
        /// After the base constructor takes its share of the stream, every section is optional. The
        /// current token is checked against each expected tag in turn, and an absent section leaves
        /// the token in place for the next check. For example, if the token after the base header
        /// is boxstats, the scores block is skipped and the box stats are read directly.
        /// </summary>
        public NCAAWGame(Stream dataStream, ProxyServerBase psBase)
            : base(SportsCache.Instance.NCAAWTeamLookup, dataStream, psBase)
        {
            string tagTitle = psBase.ParseToken(dataStream);

            SportType = "NCAAW";

            if (tagTitle == "scores")
            {
                tagTitle = psBase.ParseToken(dataStream);
                if (tagTitle == "HSCORES")
                {

                    tagTitle = psBase.ParseToken(dataStream);
                    // The period count is the text after the last '-' of this token, so tag-4
                    // means four home scores follow.
                    int game_code_num_periods = Utility.ParseShort(tagTitle.Substring(tagTitle.LastIndexOf("-") + 1));
                    for (int ndx = 0; ndx < game_code_num_periods; ndx++)
                    {
                        short homeScore = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
                        HomeScoreByPeriod.Add(homeScore);
                    }
                    // Reads ahead so that the ASCORES check below sees the next tag.
                    tagTitle = psBase.ParseToken(dataStream);
                }
                if (tagTitle == "ASCORES")
                {

                    tagTitle = psBase.ParseToken(dataStream);
                    int game_code_num_periods = Utility.ParseInteger(tagTitle.Substring(tagTitle.LastIndexOf("-") + 1));
                    for (int ndx = 0; ndx < game_code_num_periods; ndx++)
                    {
                        short awayScore = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
                        AwayScoreByPeriod.Add(awayScore);
                    }
                    // This token becomes the one tested against boxstats.
                    tagTitle = psBase.ParseToken(dataStream);
                }

                // If only home scores arrive, say 4 of them, NumberofPeriods is 4 and
                // AwayScoreByPeriod stays empty.
                NumberofPeriods = (short)Math.Max(HomeScoreByPeriod.Count, AwayScoreByPeriod.Count);
            }

            if (tagTitle == "boxstats")
            {
                tagTitle = psBase.ParseToken(dataStream);
                if (tagTitle == "HSTATS")
                {
                    _HomeStats = new NCAAWGameTeamStats(dataStream, psBase);
                    // The home stats consume their own tokens; this read fetches the tag that may
                    // announce the away stats.
                    tagTitle = psBase.ParseToken(dataStream);
                }
                if (tagTitle == "ASTATS")
                {
                    // No token is read after the away stats, so the constructor stops right after
                    // them.
                    _AwayStats = new NCAAWGameTeamStats(dataStream, psBase);
                }
            }

        }


        /// <summary>
        /// After the base record the layout is: period count, home scores (int count then shorts),
        /// away scores laid out the same way, home stats, away stats. It must match Save exactly.
        /// The stats are deserialized into the instances created by the field initializers.
        /// </summary>
        protected override void Load(BinaryReader reader, string version)
        {
            base.Load(reader, version);
            NumberofPeriods = reader.ReadInt16();
            int count = reader.ReadInt32();
            for (int ndx = 0; ndx < count; ndx++)
                HomeScoreByPeriod.Add(reader.ReadInt16());

            count = reader.ReadInt32();
            for (int ndx = 0; ndx < count; ndx++)
                AwayScoreByPeriod.Add(reader.ReadInt16());
            _HomeStats.Deserialize(reader, version);
            _AwayStats.Deserialize(reader, version);


        }


        /// <summary>
        /// Writes the layout Load reads, with the base record first so that Load's call to
        /// base.Load lines up.
        /// </summary>
        protected override void Save(BinaryWriter writer)
        {
            base.Save(writer);
            writer.Write(NumberofPeriods);
            writer.Write(HomeScoreByPeriod.Count);
            foreach (short periodScore in HomeScoreByPeriod)
                writer.Write(periodScore);

            writer.Write(AwayScoreByPeriod.Count);
            foreach (short periodScore in AwayScoreByPeriod)
                writer.Write(periodScore);




            _HomeStats.Serialize(writer);
            _AwayStats.Serialize(writer);
        }

        #region share content

        /// <summary>
        /// The totals are sums of the period lists, so an empty list gives 0. Compound addition on
        /// short wraps past 32767. The away team comes first, and the angle-bracket markers are
        /// placed into the text as written, followed by the SMS tag line.
        /// </summary>
        public string ProvideSmsMessage()
        {
            short awayScore = 0;
            foreach (short Pnts in AwayScoreByPeriod)
            {
                awayScore += Pnts;
            }
            short homeScore = 0;
            foreach (short Pnts in HomeScoreByPeriod)
            {
                homeScore += Pnts;
            }
            StringBuilder sb = new StringBuilder();
            sb.Append("<Name> has sent you a Pocket Express Sports Score: ");
            sb.Append(AwayTeam.City);
            sb.Append(" ");
            sb.Append(awayScore.ToString());
            sb.Append(", ");
            sb.Append(HomeTeam.City);
            sb.Append(" ");
            sb.Append(homeScore.ToString());
            sb.Append(" - <Message>");
            sb.Append(SharedStrings.SMSTagLine);

            return sb.ToString();
        }

        public string ProvideEmailSubject()
        {
            return "Pocket Express Sports Score";
        }

        /// <summary>
        /// Computes the same totals as the SMS text. The score line sits between runs of blank
        /// lines, the &lt;Message&gt; marker directly precedes the away city, and the email tag
        /// line comes last.
        /// </summary>
        public string ProvideEmailBody()
        {
            short awayScore = 0;
            foreach (short Pnts in AwayScoreByPeriod)
            {
                awayScore += Pnts;
            }
            short homeScore = 0;
            foreach (short Pnts in HomeScoreByPeriod)
            {
                homeScore += Pnts;
            }

            StringBuilder sb = new StringBuilder();
            sb.Append("<Name> has sent you a Pocket Express Sports Score: ");
            sb.Append("\n\n\n");
            sb.Append("<Message>");
            sb.Append(AwayTeam.City);
            sb.Append(" ");
            sb.Append(awayScore.ToString());
            sb.Append(", ");
            sb.Append(HomeTeam.City);
            sb.Append(" ");
            sb.Append(homeScore.ToString());
            sb.Append("\n\n\n");
            sb.Append(SharedStrings.EmailTagLine);

            return sb.ToString();
        }
        #endregion
    }
}
