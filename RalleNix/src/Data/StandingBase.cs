using System;
using System.IO;
using RalleNix.Interfaces;
using RalleNix.Server;

namespace RalleNix.Data
{
    /// <summary>
    /// One team's row in a standings table. The base part is the team: a leading record token
    /// that is skipped, then the team ID, resolved through the league's lookup. The cache keeps
    /// only the team ID. Each league subclass calls the base first and then reads or writes its
    /// own fields, so Parse, Load and Save must agree field by field in order.
    /// </summary>
    public abstract class StandingBase : ISerializable
    {
        public Team _Team;
        public string Rank = String.Empty;
        public short Wins;
        public short Losses;
        /// <summary>
        /// The text fields start as empty rather than null, because BinaryWriter.Write(string)
        /// throws on null and not every league sets all of them.
        /// </summary>
        public string Percentage = String.Empty;
        public string Streak = String.Empty;
        public string GamesBehind = String.Empty;

        protected ISupportTeamLookup _iTeamLookup;

        protected StandingBase(ISupportTeamLookup iTeamLookup)
        {
            _iTeamLookup = iTeamLookup;
        }

        /// <summary>
        /// Reads one standing row from the server stream.
        /// </summary>
        public void Parse(Stream dataStream, ProxyServerBase psBase)
        {
            ParseStanding(dataStream, psBase);
        }

        protected virtual void ParseStanding(Stream dataStream, ProxyServerBase psBase)
        {
            // Skips the record's leading token before the team ID.
            psBase.ParseToken(dataStream);
            _Team = _iTeamLookup.GetTeam(psBase.ParseToken(dataStream));
        }

        protected virtual void LoadStanding(BinaryReader reader)
        {
            _Team = _iTeamLookup.GetTeam(reader.ReadString());
        }

        protected virtual void SaveStanding(BinaryWriter writer)
        {
            writer.Write(_Team.TeamID);
        }

        #region ISerializable Members

        public bool Serialize(BinaryWriter writer)
        {
            SaveStanding(writer);
            return true;
        }

        public bool Deserialize(BinaryReader reader, string version)
        {
            LoadStanding(reader);
            return true;
        }

        #endregion
    }
}
