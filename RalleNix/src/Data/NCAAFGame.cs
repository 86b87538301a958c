/*
 * Extends the base Game with per-period scores and box stats for both teams, read from a token
 * stream or a binary cache, and builds share texts from them. After the base Game constructor
 * reads from the stream, optional "scores" and "boxstats" sections follow. Each token read is kept
 * in strToken so the next section check sees it. Load and Save call the base first, then handle
 * the period count, both score lists and both stats objects in one fixed order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

using RalleNix.Interfaces;
using RalleNix.Miscellaneous;
using RalleNix.Server;

namespace RalleNix.Data
{
    public class NCAAFGame : Game, ISupportShareContent
    {
        #region Content


        public short NumberofPeriods;
        public List<short> HomeScoreByPeriod = new List<short>();
        public List<short> AwayScoreByPeriod = new List<short>();

        /// <summary>
        /// Created up front so Load can deserialize into them, and so a game without box stats
        /// still has both objects.
        /// </summary>
        public NCAAFGameTeamStats _HomeStats = new NCAAFGameTeamStats();
        public NCAAFGameTeamStats _AwayStats = new NCAAFGameTeamStats();


        #endregion

        public NCAAFGame()
            : base(SportsCache.Instance.NCAAFTeamLookup as ISupportTeamLookup)
        {
            SportType = "NCAAF";
        }

        public NCAAFGame(Stream dataStream, ProxyServerBase psBase)
            : base(SportsCache.Instance.NCAAFTeamLookup as ISupportTeamLookup, dataStream, psBase)
        {
            String strToken = psBase.ParseToken(dataStream);
            SportType = "NCAAF";

            // Sections are optional: if "scores" is absent, the same token is tested against
            // "boxstats" below.
            if (strToken == "scores")
            {
                strToken = psBase.ParseToken(dataStream);
                if (strToken == "HSCORES")
                {
                    strToken = psBase.ParseToken(dataStream);
                    // The count follows the last '-', so "count-4" gives four period scores to
                    // read.
                    int temp = Utility.ParseShort(strToken.Substring(strToken.LastIndexOf("-") + 1));
                    for (int i = 0; i < temp; i++)
                    {
                        short value = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
                        HomeScoreByPeriod.Add(value);
                    }
                    // Reads ahead so the ASCORES check below sees the next marker.
                    strToken = psBase.ParseToken(dataStream);

                }

                if (strToken == "ASCORES")
                {
                    strToken = psBase.ParseToken(dataStream);
                    int temp = Utility.ParseInteger(strToken.Substring(strToken.LastIndexOf("-") + 1));
                    for (int i = 0; i < temp; i++)
                    {
                        short value = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
                        AwayScoreByPeriod.Add(value);
                    }
                    strToken = psBase.ParseToken(dataStream);
                }

                // Takes the longer list: home with four periods and away with five gives 5.
                NumberofPeriods = (short)Math.Max(HomeScoreByPeriod.Count, AwayScoreByPeriod.Count);
            }


            if (strToken == "boxstats")
            {
                strToken = psBase.ParseToken(dataStream);
                if (strToken == "HSTATS")
                {
                    _HomeStats = new NCAAFGameTeamStats(dataStream, psBase);
                    strToken = psBase.ParseToken(dataStream);
                }

                // Reached directly when HSTATS is absent; no token is read after the away stats.
                if (strToken == "ASTATS")
                {
                    _AwayStats = new NCAAFGameTeamStats(dataStream, psBase);
                }
            }
        }

        protected override void Load(BinaryReader reader, string version)
        {
            base.Load(reader, version);

            // Order must match Save: period count, home count and scores, away count and scores,
            // home stats, away stats.
            NumberofPeriods = reader.ReadInt16();
            int items = reader.ReadInt32();
            for (int i = 0; i < items; i++)
                HomeScoreByPeriod.Add(reader.ReadInt16());
            items = reader.ReadInt32();
            for (int i = 0; i < items; i++)
                AwayScoreByPeriod.Add(reader.ReadInt16());

            _HomeStats.Deserialize(reader, version);
            _AwayStats.Deserialize(reader, version);
        }

        protected override void Save(BinaryWriter writer)
        {
            base.Save(writer);

            writer.Write(NumberofPeriods);
            writer.Write(HomeScoreByPeriod.Count);
            foreach (short value in HomeScoreByPeriod)
                writer.Write(value);

            writer.Write(AwayScoreByPeriod.Count);
            foreach (short value in AwayScoreByPeriod)
                writer.Write(value);

            _HomeStats.Serialize(writer);
            _AwayStats.Serialize(writer);
        }

        #region ISupportShareContent Members

        public string ProvideSmsMessage()
        {
            // Totals are summed from the period scores, so 7, 3, 0 and 14 give 24. <Name> and
            // <Message> stay in the text as literal placeholders.
            short away = 0;
            foreach (short score in AwayScoreByPeriod)
            {
                away += score;
            }

            short home = 0;
            foreach (short score in HomeScoreByPeriod)
            {
                home += score;
            }

            StringBuilder sb = new StringBuilder();

            sb.Append("<Name> has sent you a Pocket Express Sports Score: ");
            sb.Append(AwayTeam.City);
            sb.Append(" ");
            sb.Append(away.ToString());
            sb.Append(", ");
            sb.Append(HomeTeam.City);
            sb.Append(" ");
            sb.Append(home.ToString());
            sb.Append(" - <Message>");
            sb.Append(SharedStrings.SMSTagLine);

            return sb.ToString();
        }

        public string ProvideEmailSubject()
        {
            return "Pocket Express Sports Score";
        }

        public string ProvideEmailBody()
        {
            short away = 0;
            foreach (short score in AwayScoreByPeriod)
            {
                away += score;
            }

            short home = 0;
            foreach (short score in HomeScoreByPeriod)
            {
                home += score;
            }

            // Unlike the SMS text, <Message> comes before the score line here, after three
            // newlines.
            StringBuilder sb = new StringBuilder();
            sb.Append("<Name> has sent you a Pocket Express Sports Score: ");
            sb.Append("\n\n\n");
            sb.Append("<Message>");
            sb.Append(AwayTeam.City);
            sb.Append(" ");
            sb.Append(away.ToString());
            sb.Append(", ");
            sb.Append(HomeTeam.City);
            sb.Append(" ");
            sb.Append(home.ToString());
            sb.Append("\n\n\n");
            sb.Append(SharedStrings.EmailTagLine);
            return sb.ToString();
        }

        #endregion
    }
}
