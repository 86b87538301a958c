/*
 * Stores an NFL game's per-period scores and home and away team box stats, along with the
 * per-player stat records those box stats contain. Each stat type can be filled in two ways: a
 * constructor that pulls unlabeled tokens from the proxy server's feed in a fixed order, or
 * Deserialize, which reads the binary form that Serialize writes with the same field order.
 * NFLGame reads optional scores and boxstats sections after the base Game fields and passes each
 * stats section to NFLGameTeamStats, which builds six player lists in turn. It extends the base
 * Load and Save format with the same data, and its share methods total the period lists for SMS
 * and email text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using RalleNix.Interfaces;
using RalleNix.Server;
using RalleNix.Miscellaneous;

namespace RalleNix.Data
{
    #region RB
    /// <summary>
    /// Holds one player's rushing line. The text constructor, Serialize and Deserialize all use the
    /// order last name, first name, attempts, yards, average, fumbles committed, fumbles lost.
    /// Changing the order in one of them without the others breaks either feed parsing or reading
    /// stored data.
    /// </summary>
    public class NFLRusherStats : ISerializable
    {
        #region Member Variables
         public string LastName  = string.Empty;
        public string FirstName  = string.Empty;
        public short RushAttempts;
        public short RushYards;
        /// <summary>
        /// Kept as the feed's text rather than a number, so it is stored and shown exactly as
        /// received.
        /// </summary>
        public string AvgYardsPerRush  = string.Empty;
        public short FumblesCommitted;
        public short FumblesLost;

        #endregion
        #region Constructor

        /// <summary>
        /// Used before Deserialize, which then fills every field from a BinaryReader.
        /// </summary>
        public NFLRusherStats()
        {

        }
        // Deserializing constructor
        public NFLRusherStats(Stream dataStream, ProxyServerBase psBase)
        {
            psBase.ParseToken(dataStream);//skip and read ahead for the initial value
            LastName = psBase.ParseToken(dataStream);
            FirstName = psBase.ParseToken(dataStream);
            // Count fields go through ParseFloat and then a cast to short, which drops any
            // fraction, so a token of 12.0 gives 12.
            RushAttempts = (short)Utility.ParseFloat(psBase.ParseToken(dataStream));
            RushYards = (short)Utility.ParseFloat(psBase.ParseToken(dataStream));
            AvgYardsPerRush = psBase.ParseToken(dataStream);
            FumblesCommitted = (short)Utility.ParseFloat(psBase.ParseToken(dataStream));
            FumblesLost = (short)Utility.ParseFloat(psBase.ParseToken(dataStream));
        }

        #endregion 

        #region ISerializable Members

        /// <summary>
        /// Strings are written with a length prefix and shorts as two bytes each. Deserialize must
        /// read the same types in the same order. The method returns true on every path.
        /// </summary>
        public bool Serialize(BinaryWriter writer)
        {
            writer.Write(LastName);
            writer.Write(FirstName);
            writer.Write(RushAttempts);
            writer.Write(RushYards);
            writer.Write(AvgYardsPerRush);
            writer.Write(FumblesCommitted);
            writer.Write(FumblesLost);
            return true;
        }

        public bool Deserialize(BinaryReader reader, string version)
        {
            LastName = reader.ReadString();
            FirstName = reader.ReadString();
            RushAttempts = reader.ReadInt16();
            RushYards = reader.ReadInt16();
            AvgYardsPerRush = reader.ReadString();
            FumblesCommitted = reader.ReadInt16();
            FumblesLost = reader.ReadInt16();
            return true;
        }

        #endregion
    }
    #endregion

    #region NFL Game Data

    /// <summary>
    /// Holds one team's totals plus six player lists. Scalar fields are parsed and serialized in
    /// the same order. After them come the lists, in this order: defensive players, quarterbacks,
    /// punters, receivers, returners, rushers.
    /// </summary>
    public class NFLGameTeamStats : ISerializable
    {
        #region Member Variables
        public short FourthDownConversions;
        public short FourthDownAttempts;

        public short ThirdDownConversions;
        public short ThirdDownAttempts;


        public short BlockedFG;

        public short FirstDownsByPass;
        public short FirstDownsByPenalty;
        public short FirstDownsByRun;
        public short FirstDowns;

        public short FumblesCommitted;

        public short FumblesLost;

        public short Interceptions;

        public short InterceptionYards;

        /// <summary>
        /// Averages, punt average and sacks are kept as raw strings, as in NFLRusherStats, so they
        /// are never converted to numbers here.
        /// </summary>
        public string AvgYardsPerOffensivePlay = string.Empty;

        public short NumberOffensivePlays;

        public short OffensiveYards;

        public short PassAttempts;

        public string AvgYardsPerPass = string.Empty;

        public short PassCompletions;

        public short GrossPassingYards;

        public short NetPassingYards;

        public short Penalties;

        public short PenaltyYards;

        public List<NFLDefensivePlayerStats> DefensivePlayersStats = new List<NFLDefensivePlayerStats>();

        public List<NFLQuarterbackStats> QuarterbackStats = new List<NFLQuarterbackStats>();

        public string PuntAverage = string.Empty;

        public short PuntsBlocked;

        public short Punts;

        public List<NFLPunterStats> PunterStats = new List<NFLPunterStats>();

        public List<NFLReceiverStats> ReceiverStats = new List<NFLReceiverStats>();

        public short KickoffReturns;

        public short KickoffReturnYards;

        public short PuntReturns;

        public short PuntReturnYards;

        public short ReturnYards;

        public List<NFLReturnerStats> ReturnerStats = new List<NFLReturnerStats>();

        public short RushAttempts;

        public short RushYards;

        public string AvgYardsPerRush = string.Empty;

        public List<NFLRusherStats> RusherStats = new List<NFLRusherStats>();

        public string SacksAgainst = string.Empty;

        public short SacksAgainstYards;
        #endregion

        #region Constructor

        public NFLGameTeamStats()
        {

        }

        /// <summary>
        /// Reads 36 scalar tokens in a fixed sequence with no labels, so a missing or extra token
        /// in the feed shifts every later field, including the list counters.
        /// </summary>
        public NFLGameTeamStats(Stream dataStream, ProxyServerBase psBase)
        {
            FourthDownConversions = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            FourthDownAttempts = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));

            ThirdDownConversions = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            ThirdDownAttempts = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));

            BlockedFG = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));

            FirstDownsByPass = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            FirstDownsByPenalty = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            FirstDownsByRun = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            FirstDowns = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));

            FumblesCommitted = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));

            FumblesLost = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));

            Interceptions = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));

            // Yardage fields go through ParseFloat and are truncated to short, while count fields
            // use ParseInteger.
            InterceptionYards = (short)Utility.ParseFloat(psBase.ParseToken(dataStream));

            AvgYardsPerOffensivePlay = psBase.ParseToken(dataStream);

            NumberOffensivePlays = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));

            OffensiveYards = (short)Utility.ParseFloat(psBase.ParseToken(dataStream));

            PassAttempts = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));

            AvgYardsPerPass = psBase.ParseToken(dataStream);

            PassCompletions = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));

            GrossPassingYards = (short)Utility.ParseFloat(psBase.ParseToken(dataStream));

            NetPassingYards = (short)Utility.ParseFloat(psBase.ParseToken(dataStream));

            Penalties = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));

            PenaltyYards = (short)Utility.ParseFloat(psBase.ParseToken(dataStream));

            PuntAverage = psBase.ParseToken(dataStream);

            PuntsBlocked = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));

            Punts = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));

            KickoffReturns = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));

            KickoffReturnYards = (short)Utility.ParseFloat(psBase.ParseToken(dataStream));

            PuntReturns = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));

            PuntReturnYards = (short)Utility.ParseFloat(psBase.ParseToken(dataStream));

            ReturnYards = (short)Utility.ParseFloat(psBase.ParseToken(dataStream));

            RushAttempts = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));

            RushYards = (short)Utility.ParseFloat(psBase.ParseToken(dataStream));

            AvgYardsPerRush = psBase.ParseToken(dataStream);

            SacksAgainst = psBase.ParseToken(dataStream);

            SacksAgainstYards = (short)Utility.ParseFloat(psBase.ParseToken(dataStream));

            // Each player list is preceded by a counter token whose number follows its last '-'.
            // For example, a token ending in -3 means three records follow; with no '-', the whole
            // token is parsed.
            string defensiveCounter = psBase.ParseToken(dataStream);

            // This counter is parsed with ParseShort and looped with a short index; the later
            // counters use ParseInteger and int.
            short sizeofCounter = Utility.ParseShort(defensiveCounter.Substring(defensiveCounter.LastIndexOf("-") + 1));

            for (short defensiveLooper = 0; defensiveLooper < sizeofCounter; defensiveLooper++)
            {
                // Each player constructor consumes its own tokens from the same stream, so the
                // next counter token is read only after every record of this list is done.
                NFLDefensivePlayerStats defTemp = new NFLDefensivePlayerStats(dataStream, psBase);

                DefensivePlayersStats.Add(defTemp);
            }

            string quaterbackCounter = psBase.ParseToken(dataStream);

            int listCount = Utility.ParseInteger(quaterbackCounter.Substring(quaterbackCounter.LastIndexOf("-") + 1));

            for (int quaterbackLooper = 0; quaterbackLooper < listCount; quaterbackLooper++)
            {
                NFLQuarterbackStats quatertemp = new NFLQuarterbackStats(dataStream, psBase);

                QuarterbackStats.Add(quatertemp);
            }

            string punterCounter = psBase.ParseToken(dataStream);

            // listCount is reused for each remaining list and overwritten by each new counter
            // before its loop.
            listCount = Utility.ParseInteger(punterCounter.Substring(punterCounter.LastIndexOf("-") + 1));

            for (int punterLoop = 0; punterLoop < listCount; punterLoop++)
            {
                NFLPunterStats punter = new NFLPunterStats(dataStream, psBase);

                PunterStats.Add(punter);
            }

            string recieverCounter = psBase.ParseToken(dataStream);

            listCount = Utility.ParseInteger(recieverCounter.Substring(recieverCounter.LastIndexOf("-") + 1));

            for (int recieverLoop = 0; recieverLoop < listCount; recieverLoop++)
            {
                NFLReceiverStats reciever = new NFLReceiverStats(dataStream, psBase);

                ReceiverStats.Add(reciever);
            }

            string returnerCounter = psBase.ParseToken(dataStream);

            listCount = Utility.ParseInteger(returnerCounter.Substring(returnerCounter.LastIndexOf("-") + 1));

            for (int returnerLoop = 0; returnerLoop < listCount; returnerLoop++)
            {
                NFLReturnerStats returner = new NFLReturnerStats(dataStream, psBase);

                ReturnerStats.Add(returner);
            }


            string rusherCounter = psBase.ParseToken(dataStream);

            listCount = Utility.ParseInteger(rusherCounter.Substring(rusherCounter.LastIndexOf("-") + 1));

            for (int rusherLoop = 0; rusherLoop < listCount; rusherLoop++)
            {
                // NFLRusherStats skips one leading token before its fields, so each rusher record
                // uses one token more than its field count.
                NFLRusherStats rusher = new NFLRusherStats(dataStream, psBase);
                RusherStats.Add(rusher);
            }
        }

        #endregion
        #region ISerializable Methods

        /// <summary>
        /// Writes the 36 scalars in constructor order, then each list as an Int32 count followed by
        /// that many records. Deserialize reads this exact layout, so any added field must go in
        /// the same place in both.
        /// </summary>
        public bool Serialize(BinaryWriter writer)
        {
            writer.Write(FourthDownConversions);
            writer.Write(FourthDownAttempts);
            writer.Write(ThirdDownConversions);
            writer.Write(ThirdDownAttempts);
            writer.Write(BlockedFG);
            writer.Write(FirstDownsByPass);
            writer.Write(FirstDownsByPenalty);
            writer.Write(FirstDownsByRun);
            writer.Write(FirstDowns);
            writer.Write(FumblesCommitted);
            writer.Write(FumblesLost);
            writer.Write(Interceptions);
            writer.Write(InterceptionYards);
            writer.Write(AvgYardsPerOffensivePlay);
            writer.Write(NumberOffensivePlays);
            writer.Write(OffensiveYards);
            writer.Write(PassAttempts);
            writer.Write(AvgYardsPerPass);
            writer.Write(PassCompletions);
            writer.Write(GrossPassingYards);
            writer.Write(NetPassingYards);
            writer.Write(Penalties);
            writer.Write(PenaltyYards);
            writer.Write(PuntAverage);
            writer.Write(PuntsBlocked);
            writer.Write(Punts);
            writer.Write(KickoffReturns);
            writer.Write(KickoffReturnYards);
            writer.Write(PuntReturns);
            writer.Write(PuntReturnYards);
            writer.Write(ReturnYards);
            writer.Write(RushAttempts);
            writer.Write(RushYards);
            writer.Write(AvgYardsPerRush);
            writer.Write(SacksAgainst);
            writer.Write(SacksAgainstYards);

            // List.Count is an int, so it is written as four bytes, matching ReadInt32 in
            // Deserialize.
            writer.Write(DefensivePlayersStats.Count);
            foreach (NFLDefensivePlayerStats defPlayerStat in DefensivePlayersStats)
            {
                defPlayerStat.Serialize(writer);
            }

            writer.Write(QuarterbackStats.Count);
            foreach (NFLQuarterbackStats qbPlayerStat in QuarterbackStats)
            {
                qbPlayerStat.Serialize(writer);
            }

            writer.Write(PunterStats.Count);
            foreach (NFLPunterStats punterPlayerStat in PunterStats)
            {
                punterPlayerStat.Serialize(writer);
            }

            writer.Write(ReceiverStats.Count);
            foreach (NFLReceiverStats recieverPlayerStat in ReceiverStats)
            {
                recieverPlayerStat.Serialize(writer);
            }

            writer.Write(ReturnerStats.Count);
            foreach (NFLReturnerStats returnPlayerStat in ReturnerStats)
            {
                returnPlayerStat.Serialize(writer);
            }

            writer.Write(RusherStats.Count);
            foreach (NFLRusherStats rusherPlayerStat in RusherStats)
            {
                rusherPlayerStat.Serialize(writer);
            }

            return true;
        }

        /// <summary>
        /// Appends to the lists rather than clearing them, so it expects an instance whose lists
        /// are still empty.
        /// </summary>
        public bool Deserialize(BinaryReader reader, string version)
        {
            FourthDownConversions = reader.ReadInt16();
            FourthDownAttempts = reader.ReadInt16();
            ThirdDownConversions = reader.ReadInt16();
            ThirdDownAttempts = reader.ReadInt16();
            BlockedFG = reader.ReadInt16();
            FirstDownsByPass = reader.ReadInt16();
            FirstDownsByPenalty = reader.ReadInt16();
            FirstDownsByRun = reader.ReadInt16();
            FirstDowns = reader.ReadInt16();
            FumblesCommitted = reader.ReadInt16();
            FumblesLost = reader.ReadInt16();
            Interceptions = reader.ReadInt16();
            InterceptionYards = reader.ReadInt16();
            AvgYardsPerOffensivePlay = reader.ReadString();
            NumberOffensivePlays = reader.ReadInt16();
            OffensiveYards = reader.ReadInt16();
            PassAttempts = reader.ReadInt16();
            AvgYardsPerPass = reader.ReadString();
            PassCompletions = reader.ReadInt16();
            GrossPassingYards = reader.ReadInt16();
            NetPassingYards = reader.ReadInt16();
            Penalties = reader.ReadInt16();
            PenaltyYards = reader.ReadInt16();
            PuntAverage = reader.ReadString();
            PuntsBlocked = reader.ReadInt16();
            Punts = reader.ReadInt16();
            KickoffReturns = reader.ReadInt16();
            KickoffReturnYards = reader.ReadInt16();
            PuntReturns = reader.ReadInt16();
            PuntReturnYards = reader.ReadInt16();
            ReturnYards = reader.ReadInt16();
            RushAttempts = reader.ReadInt16();
            RushYards = reader.ReadInt16();
            AvgYardsPerRush = reader.ReadString();
            SacksAgainst = reader.ReadString();
            SacksAgainstYards = reader.ReadInt16();

            int defCount = reader.ReadInt32();
            for (int defLoop = 0; defLoop < defCount; defLoop++)
            {
                // Each record is built with the empty constructor and filled by its own
                // Deserialize, which must read back exactly what its Serialize wrote.
                NFLDefensivePlayerStats defPlayer = new NFLDefensivePlayerStats();
                defPlayer.Deserialize(reader, version);
                DefensivePlayersStats.Add(defPlayer);
            }

            int qbCount = reader.ReadInt32();
            for (int qbLoop = 0; qbLoop < qbCount; qbLoop++)
            {
                NFLQuarterbackStats qbPlayer = new NFLQuarterbackStats();
                qbPlayer.Deserialize(reader, version);
                QuarterbackStats.Add(qbPlayer);
            }

            int punterCount = reader.ReadInt32();
            for (int punterLoop = 0; punterLoop < punterCount; punterLoop++)
            {
                NFLPunterStats punter = new NFLPunterStats();
                punter.Deserialize(reader, version);
                PunterStats.Add(punter);
            }

            int receiverCount = reader.ReadInt32();
            for (int receiverLoop = 0; receiverLoop < receiverCount; receiverLoop++)
            {
                NFLReceiverStats receiver = new NFLReceiverStats();
                receiver.Deserialize(reader, version);
                ReceiverStats.Add(receiver);
            }

            int returnerCount = reader.ReadInt32();
            for (int returnerLoop = 0; returnerLoop < returnerCount; returnerLoop++)
            {
                NFLReturnerStats returner = new NFLReturnerStats();
                returner.Deserialize(reader, version);
                ReturnerStats.Add(returner);
            }

            int rusherCount = reader.ReadInt32();
            for (int rusherLoop = 0; rusherLoop < rusherCount; rusherLoop++)
            {
                NFLRusherStats rusher = new NFLRusherStats();
                rusher.Deserialize(reader, version);
                RusherStats.Add(rusher);
            }

            return true;
        }

        #endregion
    }


    /// <summary>
    /// Has the same layout, parsing and storage order as NCAABGame, but uses NFL stats types and
    /// NFLTeamLookup.
    /// </summary>
    public class NFLGame : Game, ISupportShareContent
    {
        public short NumberofPeriods;
        public List<short> HomeScoreByPeriod = new List<short>();
        public List<short> AwayScoreByPeriod = new List<short>();

        /// <summary>
        /// These start as empty stats objects, so Save can write them when the feed sent no
        /// boxstats; the streaming constructor replaces them.
        /// </summary>
        public NFLGameTeamStats _HomeStats  = new NFLGameTeamStats();
        public NFLGameTeamStats _AwayStats  = new NFLGameTeamStats();

        #region Constructor
        public NFLGame()
            : base(SportsCache.Instance.NFLTeamLookup)
        {
            SportType = "NFL";
        }


        public NFLGame(Stream dataStream, ProxyServerBase psBase)
            : base(SportsCache.Instance.NFLTeamLookup, dataStream, psBase)
        {

            // This token picks the next section. Each block below leaves the following unread
            // token in lastToken, so scores, HSCORES, ASCORES and boxstats can each be absent
            // without losing the stream position.
            string lastToken = psBase.ParseToken(dataStream);

            SportType = "NFL";
            if (lastToken == "scores")
            {
                lastToken = psBase.ParseToken(dataStream);

                if (lastToken == "HSCORES")
                {
                    lastToken = psBase.ParseToken(dataStream);
                    // The period count is the text after the last '-', parsed with ParseShort; for
                    // example, a token ending in -4 gives four score tokens to read.
                    int noOfPeriods = Utility.ParseShort(lastToken.Substring(lastToken.LastIndexOf("-") + 1));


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
                    int noOfPeriods = Utility.ParseShort(lastToken.Substring(lastToken.LastIndexOf("-") + 1));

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
                    _HomeStats = new NFLGameTeamStats(dataStream, psBase);
                    // Reads ahead only after the home stats; the away stats are the last data
                    // consumed by this constructor.
                    lastToken = psBase.ParseToken(dataStream);
                }
                if (lastToken == "ASTATS")
                {
                    _AwayStats = new NFLGameTeamStats(dataStream, psBase);
                }
            }
        }

        #endregion

        #region Load and Save
        /// <summary>
        /// Must mirror Save byte for byte: base fields, the Int16 period count, home and away lists
        /// each as an Int32 count followed by Int16 scores, then home and away stats.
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

            _HomeStats.Deserialize(reader, version);
            _AwayStats.Deserialize(reader, version);
        }

        protected override void Save(BinaryWriter writer)
        {
            base.Save(writer);

            // The stored value is the larger list length computed at parse time; Load restores it
            // as written instead of deriving it from the lists.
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

            // Both stats objects are written unconditionally, and Load reads both back, even when
            // the feed carried no boxstats.
            _HomeStats.Serialize(writer);
            _AwayStats.Serialize(writer);
        }

        #endregion

        #region ISupportShareContent Implementation
        public string ProvideSmsMessage()
        {
            // The away total is the sum of the away periods; for example 7, 3, 14 and 0 give 24,
            // and an empty list gives 0. The home total below works the same way.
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
            // In the SMS the <Message> marker follows the scores; the email body places it before
            // the score line.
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
            // <Message> comes directly before the away city with no separator, so the score line
            // starts right after whatever replaces it.
            sbEmailBody.Append("<Message>");
            sbEmailBody.Append(AwayTeam.City);
            sbEmailBody.Append(" ");

            sbEmailBody.Append(awaytotal.ToString());

            sbEmailBody.Append(", ");
            sbEmailBody.Append(HomeTeam.City);
            sbEmailBody.Append(" ");
            sbEmailBody.Append(hometotal.ToString());
            // The tagline is separated from the score line by three line breaks.
            sbEmailBody.Append("\n\n\n");
            sbEmailBody.Append(SharedStrings.EmailTagLine);
            return sbEmailBody.ToString();

        }
        #endregion
    }

    #endregion
}
