/*
 * Parses, saves and loads one NHL division standing row on top of StandingBase, using the NHL
 * lookup from SportsCache. After the base step every method handles Rank and then sixteen counts
 * in one order, from Wins through PointsAgainst. Rank is the only string in this type's part of
 * the record, so the remaining counts always take 32 bytes. OverTimeLosses is read from its own
 * token, not computed from the home and away overtime counts, so nothing here keeps those three
 * values consistent with each other.
 */
using System.IO;
using RalleNix.Server;
using RalleNix.Miscellaneous;

namespace RalleNix.Data
{
    public class NHLDivisionStanding : StandingBase
    {
        /// <summary>
        /// All the counts below are shorts, so each holds values up to 32767.
        /// </summary>
        public short Ties;
        public short StandingPoints;
        public short DivisionWins;
        public short DivisionLosses;
        public short HomeWins;
        public short HomeLosses;
        public short RoadWins;
        public short RoadLosses;
        public short OverTimeHomeLosses;
        public short OverTimeAwayLosses;
        public short OverTimeLosses;
        public short OverTimeDivisionLosses;
        public short PointsFor;
        public short PointsAgainst;

        /// <summary>
        /// Uses the NHL lookup held by SportsCache.Instance when the instance is constructed.
        /// </summary>
        public NHLDivisionStanding() : base(SportsCache.Instance.NHLTeamLookup)
        {
        }
        
        protected override void ParseStanding(Stream dataStream, ProxyServerBase psBase)
        {
            base.ParseStanding(dataStream, psBase);

            //Since we parse the tokens in the order they come a straight assignment works
            Rank = psBase.ParseToken(dataStream);
            // Seventeen tokens follow the base data: rank, then sixteen counts each parsed by
            // Utility.ParseShort.
            Wins = Utility.ParseShort(psBase.ParseToken(dataStream));
            Losses = Utility.ParseShort(psBase.ParseToken(dataStream));
            Ties = Utility.ParseShort(psBase.ParseToken(dataStream));
            StandingPoints = Utility.ParseShort(psBase.ParseToken(dataStream));
            DivisionWins = Utility.ParseShort(psBase.ParseToken(dataStream));
            DivisionLosses = Utility.ParseShort(psBase.ParseToken(dataStream));
            HomeWins = Utility.ParseShort(psBase.ParseToken(dataStream));
            // Home wins, road wins, home losses, road losses: this token order differs from the
            // declarations and is also the binary order.
            RoadWins = Utility.ParseShort(psBase.ParseToken(dataStream));
            HomeLosses = Utility.ParseShort(psBase.ParseToken(dataStream));
            RoadLosses = Utility.ParseShort(psBase.ParseToken(dataStream));
            // The four overtime counts come as separate tokens after the home and road counts, in
            // the order home, away, total, division.
            OverTimeHomeLosses = Utility.ParseShort(psBase.ParseToken(dataStream));
            OverTimeAwayLosses = Utility.ParseShort(psBase.ParseToken(dataStream));
            OverTimeLosses = Utility.ParseShort(psBase.ParseToken(dataStream));
            OverTimeDivisionLosses = Utility.ParseShort(psBase.ParseToken(dataStream));
            PointsFor = Utility.ParseShort(psBase.ParseToken(dataStream));
            PointsAgainst = Utility.ParseShort(psBase.ParseToken(dataStream));
        }

        /// <summary>
        /// Reads one string and sixteen Int16 values in the same order SaveStanding writes them.
        /// </summary>
        protected override void LoadStanding(BinaryReader reader)
        {
            base.LoadStanding(reader);

            Rank = reader.ReadString();
            Wins = reader.ReadInt16();
            Losses = reader.ReadInt16();
            Ties = reader.ReadInt16();
            StandingPoints = reader.ReadInt16();
            DivisionWins = reader.ReadInt16();
            DivisionLosses = reader.ReadInt16();
            HomeWins = reader.ReadInt16();
            RoadWins = reader.ReadInt16();
            HomeLosses = reader.ReadInt16();
            RoadLosses = reader.ReadInt16();
            OverTimeHomeLosses = reader.ReadInt16();
            OverTimeAwayLosses = reader.ReadInt16();
            OverTimeLosses = reader.ReadInt16();
            OverTimeDivisionLosses = reader.ReadInt16();
            PointsFor = reader.ReadInt16();
            PointsAgainst = reader.ReadInt16();
        }

        /// <summary>
        /// After the base data, writes Rank with its length prefix and then 16 × 2 = 32 bytes of
        /// counts.
        /// </summary>
        protected override void SaveStanding(BinaryWriter writer)
        {
            base.SaveStanding(writer);

            writer.Write(Rank);
            writer.Write(Wins);
            writer.Write(Losses);
            writer.Write(Ties);
            writer.Write(StandingPoints);
            writer.Write(DivisionWins);
            writer.Write(DivisionLosses);
            writer.Write(HomeWins);
            writer.Write(RoadWins);
            writer.Write(HomeLosses);
            writer.Write(RoadLosses);
            writer.Write(OverTimeHomeLosses);
            writer.Write(OverTimeAwayLosses);
            writer.Write(OverTimeLosses);
            writer.Write(OverTimeDivisionLosses);
            writer.Write(PointsFor);
            writer.Write(PointsAgainst);
        }
    }
}
