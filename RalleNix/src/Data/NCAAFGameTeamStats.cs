/*
 * Holds one team's football game totals, filled either token by token from a feed stream through
 * ProxyServerBase.ParseToken or from a binary record written by its own Serialize. The token
 * constructor, Serialize and Deserialize all walk the same 14 fields in the same order. That
 * shared order is the only framing, since no tags or lengths sit between fields.
 */
using System.IO;

using RalleNix.Server;
using RalleNix.Interfaces;
using RalleNix.Miscellaneous;

namespace RalleNix.Data
{
    public class NCAAFGameTeamStats: ISerializable
    {

        /// <summary>
        /// These two yardage values stay as raw token text, so the feed's formatting survives a
        /// save and load unchanged.
        /// </summary>
        public string PenaltyYards = string.Empty; 
        public string GrossPuntYards = string.Empty; 

        /// <summary>
        /// Numeric totals are 16-bit; integer tokens are narrowed by an unchecked cast that wraps
        /// values past 32767.
        /// </summary>
        public short FirstDowns;
        public short FumblesCommitted;
        public short FumblesLost;
        public short PassAttempts;
        public short PassCompletions;
        public short PassInterceptions;
        public short GrossPassingYards;
        public short TotalPenalties;
        public short Punts;
        public short ReturnYards;
        public short RushAttempts;
        public short RushYards;

        public NCAAFGameTeamStats()
        {

        }

        /// <summary>
        /// Consumes exactly 14 tokens and leaves the stream just after the last one, ready for
        /// whatever the caller reads next.
        /// </summary>
        public NCAAFGameTeamStats(Stream dataStream, ProxyServerBase psBase)
        {
            FirstDowns = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            FumblesCommitted = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            FumblesLost = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            PassAttempts = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            PassCompletions = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            PassInterceptions = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            // This and the other yardage values go through ParseFloat and are then cast to short,
            // which drops any fraction; if ParseFloat returns 123.7, the field holds 123.
            GrossPassingYards = (short)Utility.ParseFloat(psBase.ParseToken(dataStream));
            TotalPenalties = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            PenaltyYards = psBase.ParseToken(dataStream);
            Punts = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            GrossPuntYards = psBase.ParseToken(dataStream);
            ReturnYards = (short)Utility.ParseFloat(psBase.ParseToken(dataStream));
            RushAttempts = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
            RushYards = (short)Utility.ParseFloat(psBase.ParseToken(dataStream));
        }
        /// <summary>
        /// Shorts are written as 2 bytes and the two strings with BinaryWriter's length prefix, in
        /// the constructor's field order. Returns true on every path.
        /// </summary>
        public bool Serialize(BinaryWriter writer)
        {
            writer.Write(FirstDowns );
            writer.Write(FumblesCommitted );
            writer.Write(FumblesLost );
            writer.Write(PassAttempts );
            writer.Write(PassCompletions );
            writer.Write(PassInterceptions );
            writer.Write(GrossPassingYards );
            writer.Write(TotalPenalties );
            writer.Write(PenaltyYards );
            writer.Write(Punts );
            writer.Write(GrossPuntYards );
            writer.Write(ReturnYards );
            writer.Write(RushAttempts );
            writer.Write(RushYards);
            return true;
        }

       
        /// <summary>
        /// Reads back the Serialize layout. Changing the order in either method without the other
        /// misaligns every later field.
        /// </summary>
        public bool Deserialize(BinaryReader reader, string version)
        {
            FirstDowns = reader.ReadInt16();
            FumblesCommitted = reader.ReadInt16();
            FumblesLost = reader.ReadInt16();
            PassAttempts = reader.ReadInt16();
            PassCompletions = reader.ReadInt16();
            PassInterceptions = reader.ReadInt16();
            GrossPassingYards = reader.ReadInt16();
            TotalPenalties = reader.ReadInt16();
            PenaltyYards = reader.ReadString();
            Punts = reader.ReadInt16();
            GrossPuntYards = reader.ReadString();
            ReturnYards = reader.ReadInt16();
            RushAttempts = reader.ReadInt16();
            RushYards = reader.ReadInt16();
            return true;
        }



    }
}
