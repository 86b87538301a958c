/*
 * Reads one NBA division standing row from a token stream and saves it to or loads it from a
 * binary record, after the data StandingBase handles. Each override calls its base version first.
 * All three then use one order: Rank, eight counts, GamesBehind, Percentage, Streak, and finally
 * the two MostRecent10 counts. Because the binary record carries no field names, the parse, save
 * and load orders must stay identical, and a field added to one method must be added at the same
 * position in the others.
 */
using System.IO;
using RalleNix.Server;
using RalleNix.Miscellaneous;

namespace RalleNix.Data
{
    public class NBADivisionStanding : StandingBase
    {
        public short ConferenceWins;
        public short ConferenceLosses;
        public short HomeWins;
        public short HomeLosses;
        public short RoadWins;
        public short RoadLosses;
        public short MostRecent10W;
        public short MostRecent10L;

        /// <summary>
        /// Uses the NBA lookup held by SportsCache.Instance when the instance is created.
        /// </summary>
        public NBADivisionStanding()
            : base(SportsCache.Instance.NBATeamLookup)
        {
        }

        protected override void ParseStanding(Stream dataStream, ProxyServerBase psBase)
        {
            base.ParseStanding(dataStream, psBase);

            //Since we parse the tokens in the order they come a straight assignment works
            Rank = psBase.ParseToken(dataStream);
            Wins = Utility.ParseShort(psBase.ParseToken(dataStream));
            Losses = Utility.ParseShort(psBase.ParseToken(dataStream));
            ConferenceWins = Utility.ParseShort(psBase.ParseToken(dataStream));
            ConferenceLosses = Utility.ParseShort(psBase.ParseToken(dataStream));
            HomeWins = Utility.ParseShort(psBase.ParseToken(dataStream));
            // Wins before losses for home and road, not in declaration order; the binary methods
            // follow the stream order.
            RoadWins = Utility.ParseShort(psBase.ParseToken(dataStream));
            HomeLosses = Utility.ParseShort(psBase.ParseToken(dataStream));
            RoadLosses = Utility.ParseShort(psBase.ParseToken(dataStream));
            GamesBehind = psBase.ParseToken(dataStream);
            Percentage = psBase.ParseToken(dataStream);
            Streak = psBase.ParseToken(dataStream);
            // The two MostRecent10 counts are the last tokens of the row, after the Streak string,
            // and each goes through Utility.ParseShort.
            MostRecent10W = Utility.ParseShort(psBase.ParseToken(dataStream));
            MostRecent10L = Utility.ParseShort(psBase.ParseToken(dataStream));
        }

        /// <summary>
        /// Mirrors SaveStanding: string, eight Int16 values, three strings, two more Int16 values;
        /// reading them in any other order mixes up counts and strings.
        /// </summary>
        protected override void LoadStanding(BinaryReader reader)
        {
            base.LoadStanding(reader);

            Rank = reader.ReadString();
            Wins = reader.ReadInt16();
            Losses = reader.ReadInt16();
            ConferenceWins = reader.ReadInt16();
            ConferenceLosses = reader.ReadInt16();
            HomeWins = reader.ReadInt16();
            RoadWins = reader.ReadInt16();
            HomeLosses = reader.ReadInt16();
            RoadLosses = reader.ReadInt16();
            GamesBehind = reader.ReadString();
            Percentage = reader.ReadString();
            Streak = reader.ReadString();
            MostRecent10W = reader.ReadInt16();
            MostRecent10L = reader.ReadInt16();
        }

        /// <summary>
        /// Writes ten shorts (twenty bytes) and four length-prefixed strings after the base data.
        /// </summary>
        protected override void SaveStanding(BinaryWriter writer)
        {
            base.SaveStanding(writer);

            writer.Write(Rank);
            writer.Write(Wins);
            writer.Write(Losses);
            writer.Write(ConferenceWins);
            writer.Write(ConferenceLosses);
            writer.Write(HomeWins);
            writer.Write(RoadWins);
            writer.Write(HomeLosses);
            writer.Write(RoadLosses);
            writer.Write(GamesBehind);
            writer.Write(Percentage);
            writer.Write(Streak);
            writer.Write(MostRecent10W);
            writer.Write(MostRecent10L);
        }
    }
}
