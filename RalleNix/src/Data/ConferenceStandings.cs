/*
 * Parses sports standings from a server token stream and caches them per sport. ParseSection reads
 * a time stamp, a count and that many tables. Each table reads its own header and then its rows,
 * which CreateStanding picks by sport and standing type. Each per-sport singleton calls
 * ParseSection once or twice on the same stream, keeps the time stamps and marks its sport in
 * SportsCache dirty. MLB, NBA, NHL and NFL read a conference section and then a wild-card section,
 * in that order, while the NCAA sports read only a conference section. Serialize and Deserialize
 * write and read one table in binary. The sport is not stored, so it has to come from the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using RalleNix.Interfaces;
using RalleNix.Miscellaneous;
using RalleNix.Server;

namespace RalleNix.Data
{
    /// <summary>
    /// One standings table: a conference and division name and the team rows in server order.
    /// The same class holds division tables and wild-card tables; StandingType picks the row
    /// class, and it is cached first so Deserialize builds the same rows.
    /// </summary>
    public class ConferenceStandings : ISerializable
    {
        /// <summary>
        /// Not serialized: it has to be set through the constructor before Deserialize, because
        /// CreateStanding reads it.
        /// </summary>
        public SportsConstants.Sport Sport;
        /// <summary>
        /// CONFERENCE is only the default; the parsing constructor and Deserialize overwrite it.
        /// </summary>
        public SportsConstants.StandingType StandingType = SportsConstants.StandingType.CONFERENCE;
        public string ConferenceName = String.Empty;
        public string DivisionName = String.Empty;
        /// <summary>
        /// Each entry's concrete class comes from CreateStanding, so every entry in one table has
        /// the same class.
        /// </summary>
        public List<StandingBase> Standings = new List<StandingBase>();

        /// <summary>
        /// The sport is not in the cache; the caller supplies it, as for Team.
        /// </summary>
        public ConferenceStandings(SportsConstants.Sport sport)
        {
            Sport = sport;
        }

        /// <summary>
        /// Skips the table's leading token, then reads the conference name, the division name and
        /// a count token such as "teams-5" (the count follows the first dash), then that many rows.
        /// </summary>
        public ConferenceStandings(SportsConstants.Sport sport, SportsConstants.StandingType standingType, Stream dataStream, ProxyServerBase psBase)
        {
            Sport = sport;
            StandingType = standingType;

            // This token is read only to move past it; its value is not kept.
            psBase.ParseToken(dataStream);
            ConferenceName = psBase.ParseToken(dataStream);
            DivisionName = psBase.ParseToken(dataStream);

            string token = psBase.ParseToken(dataStream);
            // For "teams-5" the dash is at index 5, so parsing starts at index 6 and reads "5". A
            // token with no dash gives IndexOf -1, and Substring(0) passes the whole token on.
            int count = Utility.ParseInteger(token.Substring(token.IndexOf("-") + 1));
            for (int i = 0; i < count; i++)
            {
                // Sport and StandingType are assigned above, before this loop, because
                // CreateStanding chooses the row class from them.
                StandingBase standing = CreateStanding();
                // Each row takes its own tokens from the shared stream, so the next row or table
                // starts where this one stopped.
                standing.Parse(dataStream, psBase);
                Standings.Add(standing);
            }
        }

        /// <summary>
        /// Reads one standings section into list, replacing what it held: a time stamp token,
        /// then a count token such as "confs-2" (the count follows the first dash), then that many
        /// tables. Returns the time stamp.
        /// </summary>
        public static string ParseSection(SportsConstants.Sport sport, SportsConstants.StandingType standingType, List<ConferenceStandings> list, Stream dataStream, ProxyServerBase psBase)
        {
            // The time stamp comes before the count and is returned for the caller to keep.
            string timeStamp = psBase.ParseToken(dataStream);

            string token = psBase.ParseToken(dataStream);
            int count = Utility.ParseInteger(token.Substring(token.IndexOf("-") + 1));

            // The list is cleared only after both header tokens are read. A count of 0 leaves it
            // empty.
            list.Clear();
            for (int i = 0; i < count; i++)
            {
                // Each table reads its full header and rows in turn from the same stream.
                list.Add(new ConferenceStandings(sport, standingType, dataStream, psBase));
            }

            return timeStamp;
        }

        /// <summary>
        /// Unknown sports return null, as in Game.CreateGameFromType.
        /// </summary>
        protected StandingBase CreateStanding()
        {
            // Only the four pro sports have wild-card row classes. A WILDCARD table for an NCAA
            // sport gets null.
            if (StandingType == SportsConstants.StandingType.WILDCARD)
            {
                switch (Sport)
                {
                    case SportsConstants.Sport.MLB:
                        return new MLBWildCardStanding();
                    case SportsConstants.Sport.NBA:
                        return new NBAWildCardStanding();
                    case SportsConstants.Sport.NFL:
                        return new NFLWildCardStanding();
                    case SportsConstants.Sport.NHL:
                        return new NHLWildCardStanding();
                    default:
                        return null;
                }
            }

            switch (Sport)
            {
                case SportsConstants.Sport.MLB:
                    return new MLBDivisionStanding();
                case SportsConstants.Sport.NBA:
                    return new NBADivisionStanding();
                case SportsConstants.Sport.NFL:
                    return new NFLDivisionStanding();
                case SportsConstants.Sport.NHL:
                    return new NHLDivisionStanding();
                case SportsConstants.Sport.NCAAF:
                    return new NCAAFDivisionStanding();
                case SportsConstants.Sport.NCAAB:
                    return new NCAABDivisionStanding();
                case SportsConstants.Sport.NCAAW:
                    return new NCAAWDivisionStanding();
                default:
                    return null;
            }
        }

        #region ISerializable Members

        /// <summary>
        /// Writes the standing type as Int16, the two names, an Int32 row count and the rows.
        /// Deserialize reads the same order.
        /// </summary>
        public bool Serialize(BinaryWriter writer)
        {
            // The type is written first so that Deserialize can restore it before it builds any
            // row.
            writer.Write((short)StandingType);
            writer.Write(ConferenceName);
            writer.Write(DivisionName);

            // The count is an Int32 and is written before the rows, so the reader knows how many
            // to build.
            writer.Write(Standings.Count);
            foreach (StandingBase standing in Standings)
                standing.Serialize(writer);

            return true;
        }

        /// <summary>
        /// Adds to Standings without clearing it first.
        /// </summary>
        public bool Deserialize(BinaryReader reader, string version)
        {
            // This has to be read before the rows, because CreateStanding picks their class from
            // it. Sport stays as the constructor set it.
            StandingType = (SportsConstants.StandingType)reader.ReadInt16();
            ConferenceName = reader.ReadString();
            DivisionName = reader.ReadString();

            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                StandingBase standing = CreateStanding();
                // Each row reads its own fields in the order it wrote them; the version string is
                // passed on to it.
                standing.Deserialize(reader, version);
                Standings.Add(standing);
            }

            return true;
        }

        #endregion
    }

    /// <summary>
    /// MLB standings: the division tables, then the wild-card tables, each with the time stamp the
    /// server sent for it. SportsCache saves and loads them in the MLB cache file.
    /// </summary>
    public class MLBConferenceStandings
    {
        /// <summary>
        /// Created on the first read of Instance and then kept for the life of the process.
        /// </summary>
        static private MLBConferenceStandings _SingleInstance;

        public string MLBConferenceStandingsTimeStamp = String.Empty;
        public string MLBWildCardStandingsTimeStamp = String.Empty;
        /// <summary>
        /// ParseSection clears and refills this list in place rather than replacing it, so any
        /// reference held elsewhere sees the new tables.
        /// </summary>
        public List<ConferenceStandings> ConferenceStandings = new List<ConferenceStandings>();
        public List<ConferenceStandings> WildCardStandings = new List<ConferenceStandings>();

        public static MLBConferenceStandings Instance
        {
            get
            {
                if (_SingleInstance == null)
                {
                    _SingleInstance = new MLBConferenceStandings();
                }

                return _SingleInstance;
            }
        }

        /// <summary>
        /// Reads the division section, then the wild-card section, and marks the MLB cache dirty.
        /// </summary>
        public void LoadStandings(Stream dataStream, ProxyServerBase psBase)
        {
            // The two sections are read one after the other from the same stream, so the division
            // section must come before the wild-card section in the data.
            MLBConferenceStandingsTimeStamp = RalleNix.Data.ConferenceStandings.ParseSection(SportsConstants.Sport.MLB,
                SportsConstants.StandingType.CONFERENCE, ConferenceStandings, dataStream, psBase);
            MLBWildCardStandingsTimeStamp = RalleNix.Data.ConferenceStandings.ParseSection(SportsConstants.Sport.MLB,
                SportsConstants.StandingType.WILDCARD, WildCardStandings, dataStream, psBase);

            // The "MLB" key selects the cache file these lists are saved in.
            SportsCache.Instance.SetDirty("MLB");
        }
    }

    /// <summary>
    /// NBA standings, laid out as MLBConferenceStandings.
    /// </summary>
    public class NBAConferenceStandings
    {
        static private NBAConferenceStandings _SingleInstance;

        public string NBAConferenceStandingsTimeStamp = String.Empty;
        public string NBAWildCardStandingsTimeStamp = String.Empty;
        /// <summary>
        /// These lists are filled in place by LoadStandings, as for MLB.
        /// </summary>
        public List<ConferenceStandings> ConferenceStandings = new List<ConferenceStandings>();
        public List<ConferenceStandings> WildCardStandings = new List<ConferenceStandings>();

        public static NBAConferenceStandings Instance
        {
            get
            {
                if (_SingleInstance == null)
                {
                    _SingleInstance = new NBAConferenceStandings();
                }

                return _SingleInstance;
            }
        }

        /// <summary>
        /// Reads the conference section and then the wild-card section, keeps both time stamps and
        /// marks "NBA" dirty.
        /// </summary>
        public void LoadStandings(Stream dataStream, ProxyServerBase psBase)
        {
            NBAConferenceStandingsTimeStamp = RalleNix.Data.ConferenceStandings.ParseSection(SportsConstants.Sport.NBA,
                SportsConstants.StandingType.CONFERENCE, ConferenceStandings, dataStream, psBase);
            NBAWildCardStandingsTimeStamp = RalleNix.Data.ConferenceStandings.ParseSection(SportsConstants.Sport.NBA,
                SportsConstants.StandingType.WILDCARD, WildCardStandings, dataStream, psBase);

            SportsCache.Instance.SetDirty("NBA");
        }
    }

    /// <summary>
    /// NHL standings, laid out as MLBConferenceStandings.
    /// </summary>
    public class NHLConferenceStandings
    {
        static private NHLConferenceStandings _SingleInstance;

        public string NHLConferenceStandingsTimeStamp = String.Empty;
        public string NHLWildCardStandingsTimeStamp = String.Empty;
        public List<ConferenceStandings> ConferenceStandings = new List<ConferenceStandings>();
        public List<ConferenceStandings> WildCardStandings = new List<ConferenceStandings>();

        public static NHLConferenceStandings Instance
        {
            get
            {
                if (_SingleInstance == null)
                {
                    _SingleInstance = new NHLConferenceStandings();
                }

                return _SingleInstance;
            }
        }

        /// <summary>
        /// Reads the same two sections in the same order as MLB and marks "NHL" dirty.
        /// </summary>
        public void LoadStandings(Stream dataStream, ProxyServerBase psBase)
        {
            NHLConferenceStandingsTimeStamp = RalleNix.Data.ConferenceStandings.ParseSection(SportsConstants.Sport.NHL,
                SportsConstants.StandingType.CONFERENCE, ConferenceStandings, dataStream, psBase);
            NHLWildCardStandingsTimeStamp = RalleNix.Data.ConferenceStandings.ParseSection(SportsConstants.Sport.NHL,
                SportsConstants.StandingType.WILDCARD, WildCardStandings, dataStream, psBase);

            SportsCache.Instance.SetDirty("NHL");
        }
    }

    /// <summary>
    /// NFL standings, laid out as MLBConferenceStandings.
    /// </summary>
    public class NFLConferenceStandings
    {
        static private NFLConferenceStandings _SingleInstance;

        public string NFLConferenceStandingsTimeStamp = String.Empty;
        public string NFLWildCardStandingsTimeStamp = String.Empty;
        public List<ConferenceStandings> ConferenceStandings = new List<ConferenceStandings>();
        public List<ConferenceStandings> WildCardStandings = new List<ConferenceStandings>();

        public static NFLConferenceStandings Instance
        {
            get
            {
                if (_SingleInstance == null)
                {
                    _SingleInstance = new NFLConferenceStandings();
                }

                return _SingleInstance;
            }
        }

        /// <summary>
        /// Reads the same two sections in the same order as MLB and marks "NFL" dirty.
        /// </summary>
        public void LoadStandings(Stream dataStream, ProxyServerBase psBase)
        {
            NFLConferenceStandingsTimeStamp = RalleNix.Data.ConferenceStandings.ParseSection(SportsConstants.Sport.NFL,
                SportsConstants.StandingType.CONFERENCE, ConferenceStandings, dataStream, psBase);
            NFLWildCardStandingsTimeStamp = RalleNix.Data.ConferenceStandings.ParseSection(SportsConstants.Sport.NFL,
                SportsConstants.StandingType.WILDCARD, WildCardStandings, dataStream, psBase);

            SportsCache.Instance.SetDirty("NFL");
        }
    }

    /// <summary>
    /// NCAAF standings: one section of conference tables, with no wild-card section.
    /// </summary>
    public class NCAAFConferenceStandings
    {
        static private NCAAFConferenceStandings _SingleInstance;

        public string NCAAFConferenceStandingsTimeStamp = String.Empty;
        public List<ConferenceStandings> ConferenceStandings = new List<ConferenceStandings>();

        public static NCAAFConferenceStandings Instance
        {
            get
            {
                if (_SingleInstance == null)
                {
                    _SingleInstance = new NCAAFConferenceStandings();
                }

                return _SingleInstance;
            }
        }

        /// <summary>
        /// Reads a single section of conference tables; nothing else is read from the stream here.
        /// </summary>
        public void LoadStandings(Stream dataStream, ProxyServerBase psBase)
        {
            // Passing CONFERENCE makes CreateStanding build NCAAF division rows.
            NCAAFConferenceStandingsTimeStamp = RalleNix.Data.ConferenceStandings.ParseSection(SportsConstants.Sport.NCAAF,
                SportsConstants.StandingType.CONFERENCE, ConferenceStandings, dataStream, psBase);

            SportsCache.Instance.SetDirty("NCAAF");
        }
    }

    /// <summary>
    /// NCAAB standings, laid out as NCAAFConferenceStandings.
    /// </summary>
    public class NCAABConferenceStandings
    {
        static private NCAABConferenceStandings _SingleInstance;

        public string NCAABConferenceStandingsTimeStamp = String.Empty;
        public List<ConferenceStandings> ConferenceStandings = new List<ConferenceStandings>();

        public static NCAABConferenceStandings Instance
        {
            get
            {
                if (_SingleInstance == null)
                {
                    _SingleInstance = new NCAABConferenceStandings();
                }

                return _SingleInstance;
            }
        }

        /// <summary>
        /// Reads a single conference section, as for NCAAF, and marks "NCAAB" dirty.
        /// </summary>
        public void LoadStandings(Stream dataStream, ProxyServerBase psBase)
        {
            NCAABConferenceStandingsTimeStamp = RalleNix.Data.ConferenceStandings.ParseSection(SportsConstants.Sport.NCAAB,
                SportsConstants.StandingType.CONFERENCE, ConferenceStandings, dataStream, psBase);

            SportsCache.Instance.SetDirty("NCAAB");
        }
    }

    /// <summary>
    /// NCAAW standings, laid out as NCAAFConferenceStandings.
    /// </summary>
    public class NCAAWConferenceStandings
    {
        static private NCAAWConferenceStandings _SingleInstance;

        public string NCAAWConferenceStandingsTimeStamp = String.Empty;
        public List<ConferenceStandings> ConferenceStandings = new List<ConferenceStandings>();

        public static NCAAWConferenceStandings Instance
        {
            get
            {
                if (_SingleInstance == null)
                {
                    _SingleInstance = new NCAAWConferenceStandings();
                }

                return _SingleInstance;
            }
        }

        /// <summary>
        /// Reads a single conference section, as for NCAAF, and marks "NCAAW" dirty.
        /// </summary>
        public void LoadStandings(Stream dataStream, ProxyServerBase psBase)
        {
            NCAAWConferenceStandingsTimeStamp = RalleNix.Data.ConferenceStandings.ParseSection(SportsConstants.Sport.NCAAW,
                SportsConstants.StandingType.CONFERENCE, ConferenceStandings, dataStream, psBase);

            SportsCache.Instance.SetDirty("NCAAW");
        }
    }
}
