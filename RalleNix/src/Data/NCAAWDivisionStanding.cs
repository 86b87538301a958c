/*
 * Parses, saves and loads one NCAAW standing row after the base data, using the NCAAW lookup from
 * SportsCache. Parse, save and load all use the same seven values in the same order: Rank, four
 * counts, Percentage, ConferencePercentage. No games-behind or streak value appears.
 */
using System;
using System.IO;
using RalleNix.Server;
using RalleNix.Miscellaneous;

namespace RalleNix.Data
{
    public class NCAAWDivisionStanding : StandingBase
    {
        public short ConferenceWins;
        public short ConferenceLosses;
        /// <summary>
        /// Starts as an empty string, so saving an unfilled standing writes an empty string, not a
        /// null.
        /// </summary>
        public string ConferencePercentage = String.Empty;

        public NCAAWDivisionStanding() : base(SportsCache.Instance.NCAAWTeamLookup)
        {
        }
        protected override void ParseStanding(Stream dataStream, ProxyServerBase psBase)
        {
            base.ParseStanding(dataStream, psBase);

            // Seven tokens after the base: rank, four short counts, then the two percentages kept
            // as text.
            Rank = psBase.ParseToken(dataStream);
            Wins = Utility.ParseShort(psBase.ParseToken(dataStream));
            Losses = Utility.ParseShort(psBase.ParseToken(dataStream));
            ConferenceWins = Utility.ParseShort(psBase.ParseToken(dataStream));
            ConferenceLosses = Utility.ParseShort(psBase.ParseToken(dataStream));
            Percentage = psBase.ParseToken(dataStream);
            ConferencePercentage = psBase.ParseToken(dataStream);
        }
        /// <summary>
        /// Layout matches SaveStanding: one string, four Int16 values, two strings.
        /// </summary>
        protected override void LoadStanding(BinaryReader reader)
        {
            base.LoadStanding(reader);

            Rank = reader.ReadString();
            Wins = reader.ReadInt16();
            Losses = reader.ReadInt16();
            ConferenceWins = reader.ReadInt16();
            ConferenceLosses = reader.ReadInt16();
            Percentage = reader.ReadString();
            ConferencePercentage = reader.ReadString();
        }
        protected override void SaveStanding(BinaryWriter writer)
        {
            base.SaveStanding(writer);

            writer.Write(Rank);
            writer.Write(Wins);
            writer.Write(Losses);
            writer.Write(ConferenceWins);
            writer.Write(ConferenceLosses);
            writer.Write(Percentage);
            writer.Write(ConferencePercentage);
        }
    }
}
