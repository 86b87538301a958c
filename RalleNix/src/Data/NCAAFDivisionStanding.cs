/*
 * Parses, saves and loads one NCAAF standing row on top of StandingBase, using the NCAAF lookup
 * from SportsCache. Each override calls its base version first, then handles Rank and eight counts
 * in one shared order. The only string in this type's own part of the record is Rank, so the rest
 * is a fixed 16 bytes.
 */
using System.IO;
using RalleNix.Server;
using RalleNix.Miscellaneous;

namespace RalleNix.Data
{
    public class NCAAFDivisionStanding : StandingBase
    {
        public short ConferenceWins;
        public short ConferenceLosses;
        public short PointsFor;
        public short PointsAgainst;
        public short ConferencePointsFor;
        public short ConferencePointsAgainst;

        public NCAAFDivisionStanding()
            : base(SportsCache.Instance.NCAAFTeamLookup)
        {
        }

        protected override void ParseStanding(Stream dataStream, ProxyServerBase psBase)
        {
            base.ParseStanding(dataStream, psBase);

            // Nine tokens follow the base data: rank, overall and conference wins and losses, then
            // overall and conference points for and against.
            Rank = psBase.ParseToken(dataStream);
            Wins = Utility.ParseShort(psBase.ParseToken(dataStream));
            Losses = Utility.ParseShort(psBase.ParseToken(dataStream));
            ConferenceWins = Utility.ParseShort(psBase.ParseToken(dataStream));
            ConferenceLosses = Utility.ParseShort(psBase.ParseToken(dataStream));
            // Points are stored in short fields, so they can hold at most 32767.
            PointsFor = Utility.ParseShort(psBase.ParseToken(dataStream));
            PointsAgainst = Utility.ParseShort(psBase.ParseToken(dataStream));
            ConferencePointsFor = Utility.ParseShort(psBase.ParseToken(dataStream));
            ConferencePointsAgainst = Utility.ParseShort(psBase.ParseToken(dataStream));
        }

        /// <summary>
        /// Reads Rank, then eight Int16 values in the order SaveStanding writes them.
        /// </summary>
        protected override void LoadStanding(BinaryReader reader)
        {
            base.LoadStanding(reader);

            Rank = reader.ReadString();
            Wins = reader.ReadInt16();
            Losses = reader.ReadInt16();
            ConferenceWins = reader.ReadInt16();
            ConferenceLosses = reader.ReadInt16();
            PointsFor = reader.ReadInt16();
            PointsAgainst = reader.ReadInt16();
            ConferencePointsFor = reader.ReadInt16();
            ConferencePointsAgainst = reader.ReadInt16();
        }

        /// <summary>
        /// Writes Rank as a length-prefixed string followed by eight two-byte counts.
        /// </summary>
        protected override void SaveStanding(BinaryWriter writer)
        {
            base.SaveStanding(writer);

            writer.Write(Rank);
            writer.Write(Wins);
            writer.Write(Losses);
            writer.Write(ConferenceWins);
            writer.Write(ConferenceLosses);
            writer.Write(PointsFor);
            writer.Write(PointsAgainst);
            writer.Write(ConferencePointsFor);
            writer.Write(ConferencePointsAgainst);
        }
    }
}
