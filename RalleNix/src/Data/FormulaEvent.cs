/*
 * Holds one formula race event as strings, filled either from the feed, one token per field, or
 * from a binary record. The feed constructor consumes eighteen tokens: a leading record-type token
 * it discards, then seventeen fields in the fixed order below. Serialize and Deserialize write and
 * read the same seventeen strings in the same order, so that order is the binary layout. A field
 * added later must be added at the same place in both.
 */
using System;
using System.IO;
using RalleNix.Interfaces;
using RalleNix.Server;
using System.Text;

namespace RalleNix.Data
{
    /// <summary>
    /// Every field starts as String.Empty, so an instance made by the parameterless constructor can
    /// be serialized at once. BinaryWriter.Write(string) throws on a null string, so no field
    /// should be set to null before Serialize.
    /// </summary>
    public class FormulaEvent : ISerializable, ISupportShareContent
    {
        #region feed parameters 

        //event
        //2010-81
        //8;Indianapolis-500;09-320;Indianapolis Motor Speedway;5/30;11:00AM;500;2007.500;0;not-started;will-power;post-race;0 

        #endregion

        public string EventId = String.Empty;
        public string RaceCode = String.Empty;
        public string RaceName = String.Empty;
        public string TrackName = String.Empty;
        public string Date = String.Empty;
        public string StartTime = String.Empty;
        public string Laps = String.Empty;
        public string Miles = String.Empty;
        public string GrandPrixPoints = String.Empty;
        public string Status = String.Empty;
        public string PrevWinnerFirstName = String.Empty;
        public string PrevWinnerLastName = String.Empty;
        public string TV = String.Empty;
        public string FastestSpeed = String.Empty;
        public string PoleSpeed = String.Empty;
        public string FastestTime = string.Empty;
        public string PollTime = String.Empty;

        /// <summary>
        /// Used by FormulaEvents.Deserialize, which fills the fields through Deserialize right
        /// after.
        /// </summary>
        public FormulaEvent() { }

        /// <summary>
        /// Reads tokens strictly in sequence. A record with fewer or more fields than read here
        /// shifts every later field and leaves the stream misplaced for the next event that
        /// FormulaEvents.LoadEvents reads.
        /// </summary>
        public FormulaEvent(Stream dataStream, ProxyServerBase psBase)
        {
            //event
            psBase.ParseToken(dataStream);
            //2010-81
            this.EventId = psBase.ParseToken(dataStream);
            //8
            this.RaceCode = psBase.ParseToken(dataStream);
            //Indianapolis-500
            this.RaceName = psBase.ParseToken(dataStream);
            //Indianapolis Motor Speedway
            this.TrackName = psBase.ParseToken(dataStream);
            //5/30
            this.Date = psBase.ParseToken(dataStream);
            //11:00AM
            this.StartTime = psBase.ParseToken(dataStream);
            //500
            this.Laps = psBase.ParseToken(dataStream);
            //2007.500
            this.Miles = psBase.ParseToken(dataStream);
            //0
            this.GrandPrixPoints = psBase.ParseToken(dataStream);
            //post-race
            this.Status = psBase.ParseToken(dataStream);
            //will
            this.PrevWinnerFirstName = psBase.ParseToken(dataStream);
            //power
            this.PrevWinnerLastName = psBase.ParseToken(dataStream);
            //n
            this.TV = psBase.ParseToken(dataStream);
            //191.347
            this.FastestSpeed = psBase.ParseToken(dataStream);
            //231.685
            this.PoleSpeed = psBase.ParseToken(dataStream);
            //.----
            this.FastestTime = psBase.ParseToken(dataStream);
            //.----25
            this.PollTime = psBase.ParseToken(dataStream);
        }

        #region ISerializable Members

        /// <summary>
        /// Saves contents of the object using the BinaryWriter
        /// </summary>
        public bool Serialize(BinaryWriter writer)
        {
            // This write order is the binary format and must match the reads in Deserialize one
            // for one.
            writer.Write(this.EventId);
            writer.Write(this.RaceCode);
            writer.Write(this.RaceName);
            writer.Write(this.TrackName);
            writer.Write(this.Date);
            writer.Write(this.StartTime);
            writer.Write(this.Laps);
            writer.Write(this.Miles);
            writer.Write(this.GrandPrixPoints);
            writer.Write(this.Status);
            writer.Write(this.PrevWinnerFirstName);
            writer.Write(this.PrevWinnerLastName);
            writer.Write(this.TV);
            writer.Write(this.FastestSpeed);
            writer.Write(this.PoleSpeed);
            writer.Write(this.FastestTime);
            writer.Write(this.PollTime);
            // Always true; write failures surface as exceptions from the writer.
            return true;
        }

        /// <summary>
        /// Reloads contents of the object from BinaryReader
        /// </summary>
        public bool Deserialize(BinaryReader reader, string version)
        {
            // Reads back the seventeen strings in the order Serialize wrote them.
            // BinaryReader.ReadString throws EndOfStreamException if the data ends early.
            this.EventId = reader.ReadString();
            this.RaceCode = reader.ReadString();
            this.RaceName = reader.ReadString();
            this.TrackName = reader.ReadString();
            this.Date = reader.ReadString();
            this.StartTime = reader.ReadString();
            this.Laps = reader.ReadString();
            this.Miles = reader.ReadString();
            this.GrandPrixPoints = reader.ReadString();
            this.Status = reader.ReadString();
            this.PrevWinnerFirstName = reader.ReadString();
            this.PrevWinnerLastName = reader.ReadString();
            this.TV = reader.ReadString();
            this.FastestSpeed = reader.ReadString();
            this.PoleSpeed = reader.ReadString();
            this.FastestTime = reader.ReadString();
            this.PollTime = reader.ReadString();
            return true;
        }
        #endregion

        #region ISupportShareContent Members

        public string ProvideSmsMessage()
        {
            StringBuilder sb = new StringBuilder();
            return sb.ToString();
        }

        public string ProvideEmailSubject()
        {
            return String.Empty;
        }

        public string ProvideEmailBody()
        {
            StringBuilder sb = new StringBuilder();
            return sb.ToString();
        }

        #endregion
    }
}
