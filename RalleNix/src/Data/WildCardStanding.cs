/*
 * Four wild-card standing types, one per league, each add their own fields to StandingBase and
 * share its team lookup taken from SportsCache. For each type, ParseStanding, LoadStanding and
 * SaveStanding call the base version first and then handle the same values in the same order.
 * Unlike the division types, none of these reads or writes Rank. Each type's record layout
 * differs: MLB and NBA use two counts and three strings, NFL two counts and one string, NHL four
 * counts.
 */
using System.IO;
using RalleNix.Server;
using RalleNix.Miscellaneous;

namespace RalleNix.Data
{
    /// <summary>
    /// MLB wild-card row: Wins, Losses, GamesBehind, Percentage and Streak, with no fields of its
    /// own.
    /// </summary>
    public class MLBWildCardStanding : StandingBase
    {
        public MLBWildCardStanding() : base(SportsCache.Instance.MLBTeamLookup)
        {
        }

        public MLBWildCardStanding(Stream dataStream, ProxyServerBase psBase) : base(SportsCache.Instance.MLBTeamLookup)
        {
        }

        /// <summary>
        /// Five tokens follow the base data; only the first two go through Utility.ParseShort.
        /// </summary>
        protected override void ParseStanding(Stream dataStream, ProxyServerBase psBase)
        {
            base.ParseStanding(dataStream, psBase);

            Wins = Utility.ParseShort(psBase.ParseToken(dataStream));
            Losses = Utility.ParseShort(psBase.ParseToken(dataStream));
            GamesBehind = psBase.ParseToken(dataStream);
            Percentage = psBase.ParseToken(dataStream);
            Streak = psBase.ParseToken(dataStream);
        }

        /// <summary>
        /// Two Int16 values and then three strings, matching SaveStanding.
        /// </summary>
        protected override void LoadStanding(BinaryReader reader)
        {
            base.LoadStanding(reader);

            Wins = reader.ReadInt16();
            Losses = reader.ReadInt16();
            GamesBehind = reader.ReadString();
            Percentage = reader.ReadString();
            Streak = reader.ReadString();
        }

        /// <summary>
        /// Writes four bytes of counts and three length-prefixed strings after the base data.
        /// </summary>
        protected override void SaveStanding(BinaryWriter writer)
        {
            base.SaveStanding(writer);

            writer.Write(Wins);
            writer.Write(Losses);
            writer.Write(GamesBehind);
            writer.Write(Percentage);
            writer.Write(Streak);
        }
    }

    /// <summary>
    /// NBA wild-card row: the same five values and order as the MLB wild-card type, but resolved
    /// through the NBA lookup.
    /// </summary>
    public class NBAWildCardStanding : StandingBase
    {
        public NBAWildCardStanding() : base(SportsCache.Instance.NBATeamLookup)
        {
        }

        public NBAWildCardStanding(Stream dataStream, ProxyServerBase psBase) : base(SportsCache.Instance.NBATeamLookup)
        {
        }

        /// <summary>
        /// Reads wins and losses as shorts, then GamesBehind, Percentage and Streak as raw text.
        /// </summary>
        protected override void ParseStanding(Stream dataStream, ProxyServerBase psBase)
        {
            base.ParseStanding(dataStream, psBase);

            Wins = Utility.ParseShort(psBase.ParseToken(dataStream));
            Losses = Utility.ParseShort(psBase.ParseToken(dataStream));
            GamesBehind = psBase.ParseToken(dataStream);
            Percentage = psBase.ParseToken(dataStream);
            Streak = psBase.ParseToken(dataStream);
        }

        /// <summary>
        /// Reads the same five values in the order SaveStanding wrote them.
        /// </summary>
        protected override void LoadStanding(BinaryReader reader)
        {
            base.LoadStanding(reader);

            Wins = reader.ReadInt16();
            Losses = reader.ReadInt16();
            GamesBehind = reader.ReadString();
            Percentage = reader.ReadString();
            Streak = reader.ReadString();
        }

        /// <summary>
        /// Two shorts then three strings; LoadStanding depends on this exact order.
        /// </summary>
        protected override void SaveStanding(BinaryWriter writer)
        {
            base.SaveStanding(writer);

            writer.Write(Wins);
            writer.Write(Losses);
            writer.Write(GamesBehind);
            writer.Write(Percentage);
            writer.Write(Streak);
        }
    }

    /// <summary>
    /// NFL wild-card row: only Wins, Losses and Percentage, with no games-behind or streak.
    /// </summary>
    public class NFLWildCardStanding : StandingBase
    {
        public NFLWildCardStanding() : base(SportsCache.Instance.NFLTeamLookup)
        {
        }

        public NFLWildCardStanding(Stream dataStream, ProxyServerBase psBase) : base(SportsCache.Instance.NFLTeamLookup)
        {
        }

        /// <summary>
        /// Three tokens after the base: two short counts and the percentage as text.
        /// </summary>
        protected override void ParseStanding(Stream dataStream, ProxyServerBase psBase)
        {
            base.ParseStanding(dataStream, psBase);

            Wins = Utility.ParseShort(psBase.ParseToken(dataStream));
            Losses = Utility.ParseShort(psBase.ParseToken(dataStream));
            Percentage = psBase.ParseToken(dataStream);
        }

        /// <summary>
        /// Two Int16 values then one string, as SaveStanding writes them.
        /// </summary>
        protected override void LoadStanding(BinaryReader reader)
        {
            base.LoadStanding(reader);

            Wins = reader.ReadInt16();
            Losses = reader.ReadInt16();
            Percentage = reader.ReadString();
        }

        /// <summary>
        /// Adds four bytes of counts and one length-prefixed string to the base record.
        /// </summary>
        protected override void SaveStanding(BinaryWriter writer)
        {
            base.SaveStanding(writer);

            writer.Write(Wins);
            writer.Write(Losses);
            writer.Write(Percentage);
        }
    }

    /// <summary>
    /// NHL wild-card row: four counts and no strings of its own, so this type's part of the record
    /// is always eight bytes.
    /// </summary>
    public class NHLWildCardStanding : StandingBase
    {
        public short Ties;
        public short StandingPoints;

        public NHLWildCardStanding() : base(SportsCache.Instance.NHLTeamLookup)
        {
        }

        public NHLWildCardStanding(Stream dataStream, ProxyServerBase psBase) : base(SportsCache.Instance.NHLTeamLookup)
        {
        }

        /// <summary>
        /// Four tokens after the base, each parsed to a short: wins, losses, ties, standing points.
        /// </summary>
        protected override void ParseStanding(Stream dataStream, ProxyServerBase psBase)
        {
            base.ParseStanding(dataStream, psBase);

            Wins = Utility.ParseShort(psBase.ParseToken(dataStream));
            Losses = Utility.ParseShort(psBase.ParseToken(dataStream));
            Ties = Utility.ParseShort(psBase.ParseToken(dataStream));
            StandingPoints = Utility.ParseShort(psBase.ParseToken(dataStream));
        }

        /// <summary>
        /// Reads four Int16 values in the order SaveStanding writes them.
        /// </summary>
        protected override void LoadStanding(BinaryReader reader)
        {
            base.LoadStanding(reader);

            Wins = reader.ReadInt16();
            Losses = reader.ReadInt16();
            Ties = reader.ReadInt16();
            StandingPoints = reader.ReadInt16();
        }

        /// <summary>
        /// Writes 4 × 2 = 8 bytes after the base data, with no length prefixes involved.
        /// </summary>
        protected override void SaveStanding(BinaryWriter writer)
        {
            base.SaveStanding(writer);

            writer.Write(Wins);
            writer.Write(Losses);
            writer.Write(Ties);
            writer.Write(StandingPoints);
        }
    }

}
