/*
 * Reads one MLB division standing row from a token stream and saves it to or loads it from a
 * binary record, on top of the fields StandingBase keeps. Each override calls the base version
 * first, so this type's data always follows whatever the base handles. The three methods then
 * handle the same twelve values in one shared order, Rank, eight counts, GamesBehind, Percentage,
 * Streak, so any change to one must be made in the other two or the records go out of step.
 */
using System.IO;
using RalleNix.Miscellaneous;
using RalleNix.Server;

namespace RalleNix.Data
{
    public class MLBDivisionStanding : StandingBase
    {
        public short ConferenceWins;
        public short ConferenceLosses;
        public short HomeWins;
        public short HomeLosses;
        public short RoadWins;
        public short RoadLosses;

        /// <summary>
        /// Every instance uses the MLB lookup held by SportsCache.Instance when it is constructed.
        /// </summary>
        public MLBDivisionStanding() : base(SportsCache.Instance.MLBTeamLookup) {}
        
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
            // Home and road wins come before home and road losses here, unlike the field
            // declarations; SaveStanding and LoadStanding keep this token order.
            RoadWins = Utility.ParseShort(psBase.ParseToken(dataStream));
            HomeLosses = Utility.ParseShort(psBase.ParseToken(dataStream));
            RoadLosses = Utility.ParseShort(psBase.ParseToken(dataStream));
            GamesBehind = psBase.ParseToken(dataStream);
            Percentage = psBase.ParseToken(dataStream);
            Streak = psBase.ParseToken(dataStream);         
        }

        /// <summary>
        /// Reads back exactly what SaveStanding wrote: Rank as a length-prefixed string, eight
        /// Int16 counts, then three strings.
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
        }

        /// <summary>
        /// Each count takes two bytes and each string a length prefix plus its UTF-8 bytes, so the
        /// record length varies with the strings.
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
        }
    }
}
