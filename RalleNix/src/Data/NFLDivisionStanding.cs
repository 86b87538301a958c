/*
 * Parses, saves and loads one NFL division standing row on top of StandingBase, using the NFL
 * lookup from SportsCache. After the base step each method handles seventeen values in one order:
 * Rank, thirteen counts from Wins to RoadLosses, Percentage, then PointsFor and PointsAgainst.
 * Percentage sits between the counts, so the record is not all strings followed by all numbers.
 * The binary record has no field tags, so the parse, save and load orders must match exactly.
 */
using System.IO;
using RalleNix.Server;
using RalleNix.Miscellaneous;

namespace RalleNix.Data
{
    public class NFLDivisionStanding : StandingBase
    {
        /// <summary>
        /// Ties is kept only in this type; the base fields used here are Rank, Wins, Losses and
        /// Percentage.
        /// </summary>
        public short Ties;
        public short ConferenceWins;
        public short ConferenceLosses;
        public short ConferenceOpponentWins;
        public short ConferenceOpponentLosses;
        public short DivisionWins;
        public short DivisionLosses;
        public short HomeWins;
        public short HomeLosses;
        public short RoadWins;
        public short RoadLosses;
        public short PointsFor;
        public short PointsAgainst;

        /// <summary>
        /// Uses the NFL lookup held by SportsCache.Instance at construction.
        /// </summary>
        public NFLDivisionStanding() : base(SportsCache.Instance.NFLTeamLookup)
        {
        }
        
        protected override void ParseStanding(Stream dataStream, ProxyServerBase psBase)
        {
            base.ParseStanding(dataStream, psBase);

            //Since we parse the tokens in the order they come a straight assignment works
            Rank = psBase.ParseToken(dataStream);
            // Seventeen tokens follow the base data; every one except Rank and Percentage goes
            // through Utility.ParseShort.
            Wins = Utility.ParseShort(psBase.ParseToken(dataStream));
            Losses = Utility.ParseShort(psBase.ParseToken(dataStream));
            Ties = Utility.ParseShort(psBase.ParseToken(dataStream));
            ConferenceWins = Utility.ParseShort(psBase.ParseToken(dataStream));
            ConferenceLosses = Utility.ParseShort(psBase.ParseToken(dataStream));
            ConferenceOpponentWins = Utility.ParseShort(psBase.ParseToken(dataStream));
            ConferenceOpponentLosses = Utility.ParseShort(psBase.ParseToken(dataStream));
            DivisionWins = Utility.ParseShort(psBase.ParseToken(dataStream));
            DivisionLosses = Utility.ParseShort(psBase.ParseToken(dataStream));
            // Home and road wins come before the matching losses; the binary methods keep this
            // order.
            HomeWins = Utility.ParseShort(psBase.ParseToken(dataStream));
            RoadWins = Utility.ParseShort(psBase.ParseToken(dataStream));
            HomeLosses = Utility.ParseShort(psBase.ParseToken(dataStream));
            RoadLosses = Utility.ParseShort(psBase.ParseToken(dataStream));
            // Percentage is kept as raw text and read between the counts, not at the end.
            Percentage = psBase.ParseToken(dataStream);
            PointsFor = Utility.ParseShort(psBase.ParseToken(dataStream));
            PointsAgainst = Utility.ParseShort(psBase.ParseToken(dataStream));
        }

        /// <summary>
        /// Reads string, thirteen Int16 values, string, two Int16 values, the same sequence
        /// SaveStanding writes.
        /// </summary>
        protected override void LoadStanding(BinaryReader reader)
        {
            base.LoadStanding(reader);

            Rank = reader.ReadString();
            Wins = reader.ReadInt16();
            Losses = reader.ReadInt16();
            Ties = reader.ReadInt16();
            ConferenceWins = reader.ReadInt16();
            ConferenceLosses = reader.ReadInt16();
            ConferenceOpponentWins = reader.ReadInt16();
            ConferenceOpponentLosses = reader.ReadInt16();
            DivisionWins = reader.ReadInt16();
            DivisionLosses = reader.ReadInt16();
            HomeWins = reader.ReadInt16();
            RoadWins = reader.ReadInt16();
            HomeLosses = reader.ReadInt16();
            RoadLosses = reader.ReadInt16();
            Percentage = reader.ReadString();
            PointsFor = reader.ReadInt16();
            PointsAgainst = reader.ReadInt16();
        }

        /// <summary>
        /// Writes fifteen shorts (thirty bytes) plus the Rank and Percentage strings after the base
        /// data.
        /// </summary>
        protected override void SaveStanding(BinaryWriter writer)
        {
            base.SaveStanding(writer);

            writer.Write(Rank);
            writer.Write(Wins);
            writer.Write(Losses);
            writer.Write(Ties);
            writer.Write(ConferenceWins);
            writer.Write(ConferenceLosses);
            writer.Write(ConferenceOpponentWins);
            writer.Write(ConferenceOpponentLosses);
            writer.Write(DivisionWins);
            writer.Write(DivisionLosses);
            writer.Write(HomeWins);
            writer.Write(RoadWins);
            writer.Write(HomeLosses);
            writer.Write(RoadLosses);
            writer.Write(Percentage);
            writer.Write(PointsFor);
            writer.Write(PointsAgainst);
        }
    }
}
