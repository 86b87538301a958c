/*
 * Holds one driver's profile and season statistics as a flat record of strings, with two ways to
 * fill it and one way to store it. The stream constructor pulls the values, in a fixed order, from
 * tokens parsed by a ProxyServerBase. Serialize and Deserialize write and read the same 28 fields,
 * in that same order, as length-prefixed strings. All three methods rely on one field order, so
 * adding, removing or moving a field means changing all three together. Otherwise cached data and
 * server data are read into the wrong fields.
 */
using RalleNix.Data;
using System.Security;
using RalleNix.Interfaces;
using RalleNix.Server;
using RalleNix.util.logging;
using System.IO;


namespace RalleNix.Data
{
    public class FormulaDriver : ISerializable  
    {
        /// <summary>
        /// Every value is kept as the text received, numbers included. Each starts as an empty
        /// string so that a record can be serialized before it is filled.
        /// </summary>
        public string DriverId  = string.Empty;
        public string FirstName  = string.Empty;
        public string LastName  = string.Empty;
        public string Birthday  = string.Empty;
        public string City  = string.Empty;
        public string State  = string.Empty;
        public string Country  = string.Empty;
        public string RookieYear  = string.Empty;
        public string LastYear  = string.Empty;
        public string Inches  = string.Empty;
        public string Pounds  = string.Empty;
        public string Number  = string.Empty;
        public string Make  = string.Empty;
        public string Starts  = string.Empty;
        public string Top5  = string.Empty;
        public string Top10  = string.Empty;
        public string Top15  = string.Empty;
        public string Top20  = string.Empty;
        public string DidNotFinish  = string.Empty;
        public string LapsLed  = string.Empty;
        public string LapsCompleted  = string.Empty;
        public string GrandPrixPoints  = string.Empty;
        public string Bonus  = string.Empty;
        public string Rank  = string.Empty;
        public string PrevRank  = string.Empty;
        public string Wins  = string.Empty;
        public string Poles  = string.Empty;
        public string PointsBack  = string.Empty;

        /// <summary>
        /// Used when a record is read back with Deserialize.
        /// </summary>
        public FormulaDriver()
        {
        }

        public FormulaDriver(Stream dataStream, ProxyServerBase psBase)
        {
            // The first token of each record is read and discarded before the driver fields.
            psBase.ParseToken(dataStream);
            // Each following token fills the next field, so the server's token order must match
            // this list exactly.
            DriverId = psBase.ParseToken(dataStream);
            FirstName = psBase.ParseToken(dataStream);
            LastName = psBase.ParseToken(dataStream);
            Birthday = psBase.ParseToken(dataStream);
            City = psBase.ParseToken(dataStream);
            State = psBase.ParseToken(dataStream);
            Country = psBase.ParseToken(dataStream);
            RookieYear = psBase.ParseToken(dataStream);
            LastYear = psBase.ParseToken(dataStream);
            Inches = psBase.ParseToken(dataStream);
            Pounds = psBase.ParseToken(dataStream);
            Number = psBase.ParseToken(dataStream);
            Make = psBase.ParseToken(dataStream);
            Starts = psBase.ParseToken(dataStream);
            Top5 = psBase.ParseToken(dataStream);
            Top10 = psBase.ParseToken(dataStream);
            Top15 = psBase.ParseToken(dataStream);
            Top20 = psBase.ParseToken(dataStream);
            DidNotFinish = psBase.ParseToken(dataStream);
            LapsLed = psBase.ParseToken(dataStream);
            LapsCompleted = psBase.ParseToken(dataStream);
            GrandPrixPoints = psBase.ParseToken(dataStream);
            Bonus = psBase.ParseToken(dataStream);
            Rank = psBase.ParseToken(dataStream);
            PrevRank = psBase.ParseToken(dataStream);
            Wins = psBase.ParseToken(dataStream);
            Poles = psBase.ParseToken(dataStream);
            PointsBack = psBase.ParseToken(dataStream);
        }

        /// <summary>
        /// Writes the fields in declaration order, the same order the stream constructor and
        /// Deserialize use.
        /// </summary>
        public bool Serialize(BinaryWriter writer)
        {
            // BinaryWriter stores each string with a length prefix, so the reader needs no
            // delimiters. A null field would make Write throw.
            writer.Write(DriverId);
            writer.Write(FirstName);
            writer.Write(LastName);
            writer.Write(Birthday);
            writer.Write(City);
            writer.Write(State);
            writer.Write(Country);
            writer.Write(RookieYear);
            writer.Write(LastYear);
            writer.Write(Inches);
            writer.Write(Pounds);
            writer.Write(Number);
            writer.Write(Make);
            writer.Write(Starts);
            writer.Write(Top5);
            writer.Write(Top10);
            writer.Write(Top15);
            writer.Write(Top20);
            writer.Write(DidNotFinish);
            writer.Write(LapsLed);
            writer.Write(LapsCompleted);
            writer.Write(GrandPrixPoints);
            writer.Write(Bonus);
            writer.Write(Rank);
            writer.Write(PrevRank);
            writer.Write(Wins);
            writer.Write(Poles);
            writer.Write(PointsBack);
            return true;
        }
        /// <summary>
        /// Overwrites every field, so a default-constructed record comes out identical to the one
        /// that was serialized.
        /// </summary>
        public bool Deserialize(BinaryReader reader, string version)
        {
            // Reads in the exact order Serialize wrote. The version argument does not change the
            // layout.
            DriverId = reader.ReadString();
            FirstName = reader.ReadString();
            LastName = reader.ReadString();
            Birthday = reader.ReadString();
            City = reader.ReadString();
            State = reader.ReadString();
            Country = reader.ReadString();
            RookieYear = reader.ReadString();
            LastYear = reader.ReadString();
            Inches = reader.ReadString();
            Pounds = reader.ReadString();
            Number = reader.ReadString();
            Make = reader.ReadString();
            Starts = reader.ReadString();
            Top5 = reader.ReadString();
            Top10 = reader.ReadString();
            Top15 = reader.ReadString();
            Top20 = reader.ReadString();
            DidNotFinish = reader.ReadString();
            LapsLed = reader.ReadString();
            LapsCompleted = reader.ReadString();
            GrandPrixPoints = reader.ReadString();
            Bonus = reader.ReadString();
            Rank = reader.ReadString();
            PrevRank = reader.ReadString();
            Wins = reader.ReadString();
            Poles = reader.ReadString();
            PointsBack = reader.ReadString();
            // Always reports success. A short or damaged stream surfaces as an exception from
            // BinaryReader rather than as false.
            return true;
        }
    }
}
