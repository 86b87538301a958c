/*
 * Holds one game as two teams plus time, status, score and text strings, and moves it between
 * three forms: a token stream read through ProxyServerBase.ParseToken, a binary record written by
 * Save, and that record read back by Load. Teams travel as IDs and are turned back into Team
 * objects through the lookup kept in _iTeamLookup. CreateGameFromType picks the per-sport
 * subclass, and Serialize and Deserialize go through the virtual Save and Load, which subclasses
 * may override.
 */
using System;
using System.IO;
using RalleNix.Server;
using RalleNix.Interfaces;

namespace RalleNix.Data
{
    public class Game : ISerializable
    {
        public Team HomeTeam;
        public Team AwayTeam;
        /// <summary>
        /// Set by both constructors; Load needs it to resolve stored team IDs, so a game that will
        /// be deserialized must be built with a lookup.
        /// </summary>
        private ISupportTeamLookup _iTeamLookup;

        /// <summary>
        /// Each listed sport maps to its own subclass; any other enum value returns null, so
        /// callers must check the result.
        /// </summary>
        public static Game CreateGameFromType(SportsConstants.Sport sport)
        {
            switch (sport)
            {
                case SportsConstants.Sport.MLB:
                    return new MLBGame();

                case SportsConstants.Sport.NBA:
                    return new NBAGame();

                case SportsConstants.Sport.NHL:
                    return new NHLGame();

                case SportsConstants.Sport.NFL:
                    return new NFLGame();

                case SportsConstants.Sport.NCAAB:
                    return new NCAABGame();

                case SportsConstants.Sport.NCAAW:
                    return new NCAAWGame();

                case SportsConstants.Sport.NCAAF:
                    return new NCAAFGame();

                default:
                    return null;
            }
        }

        public string Time = String.Empty;
        public string EventStatus = String.Empty;
        public string Score = String.Empty;
        public string GameText = String.Empty;
        public string SportType = String.Empty;

        /// <summary>
        /// Consumes exactly nine tokens in a fixed order: two skipped, away ID, home ID, time,
        /// status, score, one skipped, game text. Removing any ParseToken call, even a skipped one,
        /// shifts every later field by one token.
        /// </summary>
        public Game(ISupportTeamLookup iTeamLookup, Stream dataStream, ProxyServerBase psBase)
        {
            _iTeamLookup = iTeamLookup;

            //We don't use AwayTeam, HomeTeam in the game, move past these
            psBase.ParseToken(dataStream);
            psBase.ParseToken(dataStream);
            
            AwayTeam = iTeamLookup.GetTeam(psBase.ParseToken(dataStream));
            HomeTeam = iTeamLookup.GetTeam(psBase.ParseToken(dataStream));
            Time = psBase.ParseToken(dataStream);
            EventStatus = psBase.ParseToken(dataStream);
            Score = psBase.ParseToken(dataStream);

            //Don't care about the winner token
            psBase.ParseToken(dataStream);

            GameText = psBase.ParseToken(dataStream);
        }

        public Game(ISupportTeamLookup iTeamLookup)
        {
            _iTeamLookup = iTeamLookup;
        }

        /// <summary>
        /// Binary layout is away ID, home ID, then four strings, and Load reads in the same order.
        /// Both teams must be set, since their TeamID is read here.
        /// </summary>
        protected virtual void Save(BinaryWriter writer)
        {
            writer.Write(AwayTeam.TeamID);
            writer.Write(HomeTeam.TeamID);
            writer.Write(Time);
            writer.Write(EventStatus);
            writer.Write(Score);
            writer.Write(GameText);
        }

        protected virtual void Load(BinaryReader reader, string version)
        {
            AwayTeam = _iTeamLookup.GetTeam(reader.ReadString());
            HomeTeam = _iTeamLookup.GetTeam(reader.ReadString());
            Time = reader.ReadString();
            EventStatus = reader.ReadString();
            Score = reader.ReadString();
            GameText = reader.ReadString();
        }

        /// <summary>
        /// Always reports true; a failure inside the writer surfaces as an exception, not as false.
        /// </summary>
        public bool Serialize(BinaryWriter writer)
        {
            Save(writer);
            return true;
        }

        /// <summary>
        /// Passes version on to the virtual Load, where an override receives it; returns true
        /// unless the reader throws.
        /// </summary>
        public bool Deserialize(BinaryReader reader, string version)
        {
            Load(reader, version);
            return true;
        }

    }
}
