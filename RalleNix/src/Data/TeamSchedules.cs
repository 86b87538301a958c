using System;
using System.Collections.Generic;
using System.IO;
using RalleNix.Interfaces;
using RalleNix.Miscellaneous;
using RalleNix.Server;

namespace RalleNix.Data
{
    /// <summary>
    /// Full season schedules of the user's selected teams, keyed by team ID. Games are kept as
    /// base Game records, whose teams are resolved through the league's lookup.
    /// </summary>
    public class TeamSchedules : ISerializable
    {
        private ISupportTeamLookup _iTeamLookup;

        public Dictionary<string, List<Game>> Schedules = new Dictionary<string, List<Game>>();

        public TeamSchedules(ISupportTeamLookup iTeamLookup)
        {
            _iTeamLookup = iTeamLookup;
        }

        /// <summary>
        /// Reads a count token that must begin with "teams-", e.g. "teams-2" gives 2; then per
        /// team its ID, a count token such as "games-162" and that many games. Returns false and
        /// keeps the current schedules when the header is anything else.
        /// </summary>
        public bool LoadSchedules(Stream dataStream, ProxyServerBase psBase)
        {
            string token = psBase.ParseToken(dataStream);
            if (token.IndexOf("teams-") != 0)
            {
                return false;
            }

            int teamCount = Utility.ParseInteger(token.Substring(token.IndexOf("-") + 1));

            Schedules.Clear();
            for (int i = 0; i < teamCount; i++)
            {
                string teamID = psBase.ParseToken(dataStream);

                token = psBase.ParseToken(dataStream);
                int gameCount = Utility.ParseInteger(token.Substring(token.IndexOf("-") + 1));

                List<Game> games = new List<Game>();
                for (int j = 0; j < gameCount; j++)
                {
                    games.Add(new Game(_iTeamLookup, dataStream, psBase));
                }

                Schedules[teamID] = games;
            }

            return true;
        }

        #region ISerializable Members

        /// <summary>
        /// Writes an Int32 team count, then per team its ID, an Int32 game count and the games.
        /// </summary>
        public bool Serialize(BinaryWriter writer)
        {
            writer.Write(Schedules.Count);
            foreach (KeyValuePair<string, List<Game>> schedule in Schedules)
            {
                writer.Write(schedule.Key);
                writer.Write(schedule.Value.Count);
                foreach (Game game in schedule.Value)
                    game.Serialize(writer);
            }

            return true;
        }

        public bool Deserialize(BinaryReader reader, string version)
        {
            int teamCount = reader.ReadInt32();
            for (int i = 0; i < teamCount; i++)
            {
                string teamID = reader.ReadString();

                int gameCount = reader.ReadInt32();
                List<Game> games = new List<Game>();
                for (int j = 0; j < gameCount; j++)
                {
                    Game game = new Game(_iTeamLookup);
                    game.Deserialize(reader, version);
                    games.Add(game);
                }

                Schedules[teamID] = games;
            }

            return true;
        }

        #endregion
    }
}
