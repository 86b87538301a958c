/*
 * Holds one driver's result in one event as a record of strings, filled either from server tokens
 * through a ProxyServerBase or from a cache stream. The stream constructor, Serialize and
 * Deserialize all handle the same 15 fields in the same order, so a change to one must be made in
 * all three. The share-content methods return empty text.
 */
using RalleNix.Data;
using System.Text;
using System.Security;
using RalleNix.Interfaces;
using RalleNix.Server;
using RalleNix.util.logging;
using System.IO;



namespace RalleNix.Data
{
    public class FormulaResult : ISerializable, ISupportShareContent   
    {
        /// <summary>
        /// All values are kept as received text and start empty, so an unfilled record can still be
        /// written by Serialize.
        /// </summary>
        public string EventId = string.Empty;
        public string RaceCode = string.Empty;
        public string Id = string.Empty;
        public string FirstName = string.Empty;
        public string LastName = string.Empty;
        public string QualSpeed = string.Empty;
        public string StartPos = string.Empty;
        public string Place = string.Empty;
        public string Led = string.Empty;
        public string Completed = string.Empty;
        public string Make = string.Empty;
        public string Number = string.Empty;
        public string Status = string.Empty;
        public string GrandPrixPoints = string.Empty;
        public string Bonus = string.Empty;

        public FormulaResult()
        {
        }

        /// <summary>
        /// Skips the record's leading token, then fills each field from the next token in turn. The
        /// server's order must therefore match this sequence.
        /// </summary>
        public FormulaResult(Stream dataStream, ProxyServerBase psBase)
        {
            psBase.ParseToken(dataStream);
            EventId = psBase.ParseToken(dataStream);
            RaceCode = psBase.ParseToken(dataStream);
            Id = psBase.ParseToken(dataStream);
            FirstName = psBase.ParseToken(dataStream);
            LastName = psBase.ParseToken(dataStream);
            QualSpeed = psBase.ParseToken(dataStream);
            StartPos = psBase.ParseToken(dataStream);
            Place = psBase.ParseToken(dataStream);
            Led = psBase.ParseToken(dataStream);
            Completed = psBase.ParseToken(dataStream);
            Make = psBase.ParseToken(dataStream);
            Number = psBase.ParseToken(dataStream);
            Status = psBase.ParseToken(dataStream);
            GrandPrixPoints = psBase.ParseToken(dataStream);
            Bonus = psBase.ParseToken(dataStream);
        }

        public bool Serialize(BinaryWriter writer)
        {
            // Written as length-prefixed strings, in the order Deserialize reads them.
            writer.Write(EventId);
            writer.Write(RaceCode);
            writer.Write(Id);
            writer.Write(FirstName);
            writer.Write(LastName);
            writer.Write(QualSpeed);
            writer.Write(StartPos);
            writer.Write(Place);
            writer.Write(Led);
            writer.Write(Completed);
            writer.Write(Make);
            writer.Write(Number);
            writer.Write(Status);
            writer.Write(GrandPrixPoints);
            writer.Write(Bonus);
            // Always returns true; a failing write surfaces as an exception from BinaryWriter.
            return true;
        }
        public bool Deserialize(BinaryReader reader, string version)
        {
            // The layout is the same for every version value.
            EventId = reader.ReadString();
            RaceCode = reader.ReadString();
            Id = reader.ReadString();
            FirstName = reader.ReadString();
            LastName = reader.ReadString();
            QualSpeed = reader.ReadString();
            StartPos = reader.ReadString();
            Place = reader.ReadString();
            Led = reader.ReadString();
            Completed = reader.ReadString();
            Make = reader.ReadString();
            Number = reader.ReadString();
            Status = reader.ReadString();
            GrandPrixPoints = reader.ReadString();
            Bonus = reader.ReadString();
            return true;
        }

        #region ISupportShareContent Members

        /// <summary>
        /// The builder receives no text, so the SMS text is an empty string, as are the email
        /// subject and body below.
        /// </summary>
        public string ProvideSmsMessage()
        {
            StringBuilder sb = new StringBuilder();
            return sb.ToString();
        }

        public string ProvideEmailSubject()
        {
            return string.Empty;
        }

        public string ProvideEmailBody()
        {
            StringBuilder sb = new StringBuilder();
            
            return sb.ToString();
        }

        #endregion

    }
}
