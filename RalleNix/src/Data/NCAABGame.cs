/*
 * Stores an NCAAB game's per-period scores and the home and away team box stats, on top of the
 * shared Game data. The streaming constructor reads the feed tokens that follow the base Game
 * fields. It first takes an optional scores section with home and then away period scores. It then
 * takes an optional boxstats section, whose parsing is passed to NCAABGameTeamStats. Load and Save
 * add this data to the base binary format in one fixed order, and the share methods total each
 * period list into a final score for SMS and email text.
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
    #region NCAAB Game Data

    public class NCAABGame : Game,ISupportShareContent
    {
        /// <summary>
        /// Set to the longer of the two period lists when parsed from the feed; Load reads the
        /// stored value back as is instead of recomputing it.
        /// </summary>
        public short NumberofPeriods;
        public List<short> HomeScoreByPeriod = new List<short>();
        public List<short> AwayScoreByPeriod = new List<short>();

        /// <summary>
        /// These start as empty stats objects, so Save and Load still have something to write and
        /// fill when the feed had no boxstats section; the streaming constructor replaces them.
        /// </summary>
        public NCAABGameTeamStats _HomeStats  = new NCAABGameTeamStats();
        public NCAABGameTeamStats _AwayStats  = new NCAABGameTeamStats();

        #region Constructor
        public NCAABGame()
            : base(SportsCache.Instance.NCAABTeamLookup)
        {
            SportType = "NCAAB";
        }


        public NCAABGame(Stream dataStream, ProxyServerBase psBase)
            : base(SportsCache.Instance.NCAABTeamLookup, dataStream, psBase)
        {

            // This token picks the next section. lastToken is carried forward so each check below
            // tests whatever the previous block left unread, which lets scores, HSCORES, ASCORES
            // and boxstats each be absent.
            string lastToken = psBase.ParseToken(dataStream);

            SportType = "NCAAB";
            if (lastToken == "scores")
            {
                lastToken = psBase.ParseToken(dataStream);

                if (lastToken == "HSCORES")
                {
                    lastToken = psBase.ParseToken(dataStream);
                    // The count is the text after the last '-' in the token, so a token ending in
                    // -4 gives 4. With no '-', LastIndexOf returns -1 and the whole token is
                    // parsed.
                    int noOfPeriods = Utility.ParseInteger(lastToken.Substring(lastToken.LastIndexOf("-") + 1));


                    for (int periodLoop = 0; periodLoop < noOfPeriods; periodLoop++)
                    {
                        short periodScore = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));

                        HomeScoreByPeriod.Add(periodScore);
                    }
                    // Read ahead so the ASCORES check, or the boxstats check when away scores are
                    // absent, sees the next token.
                    lastToken = psBase.ParseToken(dataStream);
                }
                if (lastToken == "ASCORES")
                {
                    lastToken = psBase.ParseToken(dataStream);
                    int noOfPeriods = Utility.ParseInteger(lastToken.Substring(lastToken.LastIndexOf("-") + 1));

                    for (int periodLoop = 0; periodLoop < noOfPeriods; periodLoop++)
                    {
                        short periodScore = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));

                        AwayScoreByPeriod.Add(periodScore);
                    }

                    lastToken = psBase.ParseToken(dataStream);
                }

                // For example, 4 home periods and 5 away periods give 5; if neither list was sent
                // the result is 0.
                NumberofPeriods = (short)Math.Max(HomeScoreByPeriod.Count, AwayScoreByPeriod.Count);
            }

            if (lastToken == "boxstats")
            {
                lastToken = psBase.ParseToken(dataStream);

                if (lastToken == "HSTATS")
                {
                    _HomeStats = new NCAABGameTeamStats(dataStream, psBase);
                    // Reads ahead only after the home stats; nothing is consumed after the away
                    // stats, so the next reader of the stream starts right after them.
                    lastToken = psBase.ParseToken(dataStream);
                }
                if (lastToken == "ASTATS")
                {
                    _AwayStats = new NCAABGameTeamStats(dataStream, psBase);
                }
            }
        }

        #endregion

        #region Load and Save
        /// <summary>
        /// Must read in exactly the order Save writes: base fields, the Int16 period count, each
        /// score list as an Int32 count followed by Int16 values, then home and away stats. Scores
        /// are appended, so the lists must start empty.
        /// </summary>
        protected override void Load(BinaryReader reader, string version)
        {
            base.Load(reader, version);

            NumberofPeriods = reader.ReadInt16();

            int homeCounter = reader.ReadInt32();
            for (int homeLoop = 0; homeLoop < homeCounter; homeLoop++)
            {
                HomeScoreByPeriod.Add(reader.ReadInt16());
            }

            int awayCounter = reader.ReadInt32();
            for (int awayLoop = 0; awayLoop < awayCounter; awayLoop++)
            {
                AwayScoreByPeriod.Add(reader.ReadInt16());
            }

            _HomeStats.Deserialize(reader,version);
            _AwayStats.Deserialize(reader,version);
        }

        protected override void Save(BinaryWriter writer)
        {
            base.Save(writer);

            writer.Write(NumberofPeriods);

            writer.Write(HomeScoreByPeriod.Count);
            foreach (short homeScore in HomeScoreByPeriod)
            {
                writer.Write(homeScore);
            }

            writer.Write(AwayScoreByPeriod.Count);
            foreach (short homeScore in AwayScoreByPeriod)
            {
                writer.Write(homeScore);
            }

            _HomeStats.Serialize(writer);
            _AwayStats.Serialize(writer);
        }

        #endregion

        #region ISupportShareContent Implementation
        public string ProvideSmsMessage()
        {
            // The away total is the sum of the away periods; for example 20 and 31 give 51, and an
            // empty list gives 0. The home total below works the same way.
            short awaytotal = 0;
            foreach (short i in AwayScoreByPeriod)
            {
                awaytotal += i;
            }

            short hometotal = 0;
            foreach (short i in HomeScoreByPeriod)
            {
                hometotal += i;
            }


            StringBuilder sbSmsMessage = new StringBuilder();
            // The <Name> and <Message> markers are written into the text literally; this method
            // does not fill them in.
            sbSmsMessage.Append("<Name> has sent you a Pocket Express Sports Score: ");
            sbSmsMessage.Append(AwayTeam.City);
            sbSmsMessage.Append(" ");

            sbSmsMessage.Append(awaytotal.ToString());

            sbSmsMessage.Append(", ");
            sbSmsMessage.Append(HomeTeam.City);
            sbSmsMessage.Append(" ");

            sbSmsMessage.Append(hometotal.ToString());
            // In the SMS the <Message> marker follows the score line, while ProvideEmailBody puts
            // it before the score line.
            sbSmsMessage.Append(" - <Message>");
            sbSmsMessage.Append(SharedStrings.SMSTagLine);
            return sbSmsMessage.ToString();
        }

        public string ProvideEmailSubject()
        {
            return "Pocket Express Sports Score";
        }

        public string ProvideEmailBody()
        {
            short awaytotal = 0;
            foreach (short i in AwayScoreByPeriod)
            {
                awaytotal += i;
            }

            short hometotal = 0;
            foreach (short i in HomeScoreByPeriod)
            {
                hometotal += i;
            }

            StringBuilder sbEmailBody = new StringBuilder();
            sbEmailBody.Append("<Name> has sent you a Pocket Express Sports Score: ");
            sbEmailBody.Append("\n\n\n"); // add margin for personalized text.
            sbEmailBody.Append("<Message>");
            sbEmailBody.Append(AwayTeam.City);
            sbEmailBody.Append(" ");

            sbEmailBody.Append(awaytotal.ToString());

            sbEmailBody.Append(", ");
            sbEmailBody.Append(HomeTeam.City);
            sbEmailBody.Append(" ");
            sbEmailBody.Append(hometotal.ToString());
            sbEmailBody.Append("\n\n\n");
            // The tagline is separated from the score line by three line breaks.
            sbEmailBody.Append(SharedStrings.EmailTagLine);
            return sbEmailBody.ToString();
        
        }

        #endregion
    }

    #endregion
}
