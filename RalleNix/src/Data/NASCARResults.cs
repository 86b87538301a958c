/*
 * Holds the finishing results of one NASCAR race. NASCARRaceResult pairs a race name and code with
 * a list of NASCARResult rows, each row a finisher's eighteen string fields. LoadResults reads a
 * results block from a token stream through psBase: it checks the record type, reads a count, then
 * builds that many rows, each consuming its own tokens. In binary the race name and code come
 * first, then the row count, then each row's strings in field order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using RalleNix.Interfaces;
using RalleNix.Miscellaneous;
using RalleNix.Server;

namespace RalleNix.Data
{
    public class NASCARRaceResult : ISerializable
    {
        /// <summary>
        /// Created on first read of Results, so it is never null to callers.
        /// </summary>
        private List<NASCARResult> _Results;
        /// <summary>
        /// Set by the two-argument constructor or by Deserialize; LoadResults does not change them.
        /// </summary>
        public string _RaceName = String.Empty;
        public string _RaceCode = String.Empty;

        /// <summary>
        /// Used before Deserialize, which then fills name, code and rows.
        /// </summary>
        public NASCARRaceResult() { }

        public NASCARRaceResult(string RaceName, string RaceCode)
        {
            _RaceName = RaceName;
            _RaceCode = RaceCode;
        }

        public List<NASCARResult> Results
        {
            get
            {
                if (_Results == null)
                {
                    _Results = new List<NASCARResult>();
                }

                return _Results;
            }
        }


        /// <summary>
        /// The stream must be positioned at the results record-type token on entry.
        /// </summary>
        public void LoadResults(Stream dataStream, ProxyServerBase psBase)
        {
            //results
            string recordType = psBase.ParseToken(dataStream);
            // Any first token other than "results" ends the load with the previous rows kept; that
            // token is already consumed from the stream.
            if (!recordType.Equals("results"))
                return;

            // Clearing here makes a reload replace the rows rather than add to them.
            Results.Clear();
            //15
            recordType = psBase.ParseToken(dataStream);
            //2010-29876 9-210-m 11
            int count = Utility.ParseInteger(recordType.Substring(recordType.IndexOf("-") + 1));

            // The row count is the text after the first hyphen of the second token: "a-15" gives
            // IndexOf 1 and Substring(2) "15". A token such as "15" with no hyphen is parsed
            // whole.
            for (int i = 0; i < count; i++)
            {
                NASCARResult result = new NASCARResult(dataStream, psBase);
                this.Results.Add(result);
            }
        }

        #region ISerializable Members

        /// <summary>
        /// Saves contents of the object using the BinaryWriter
        /// </summary>
        public bool Serialize(BinaryWriter writer)
        {
            // Name and code precede the count, so Deserialize must read two strings before the
            // Int32.
            writer.Write(_RaceName);
            writer.Write(_RaceCode);

            writer.Write(Results.Count);

            foreach (NASCARResult result in Results)
                result.Serialize(writer);

            return true;
        }

        /// <summary>
        /// Reloads contents of the object from BinaryReader
        /// </summary>
        public bool Deserialize(BinaryReader reader, string version)
        {
            // Reads the race name and code, then the Int32 row count, then each row, mirroring
            // Serialize.
            _RaceName = reader.ReadString();
            _RaceCode = reader.ReadString();

            int count = reader.ReadInt32();

            for (int i = 0; i < count; i++)
            {
                NASCARResult result = new NASCARResult();
                result.Deserialize(reader, version);
                Results.Add(result);
            }

            return true;
        }
        #endregion
    }

    /// <summary>
    /// One finisher's row: identity, speeds, positions, laps, car and points as raw feed strings.
    /// Every field starts as String.Empty, so a row made by the parameterless constructor can be
    /// written by BinaryWriter.Write.
    /// </summary>
    public class NASCARResult : ISerializable, ISupportShareContent
    {
        public string EventId = String.Empty;
        public string RaceCode = String.Empty;
        public string Id = String.Empty;
        public string FirstName = String.Empty;
        public string LastName = String.Empty;
        public string QualSpeed = String.Empty;
        public string AvgSpeed = String.Empty;
        public string StartPos = String.Empty;
        public string Place = String.Empty;
        public string Led = String.Empty;
        public string Completed = String.Empty;
        public string Make = String.Empty;
        public string Number = String.Empty;
        public string Status = String.Empty;
        public string MoneyWon = String.Empty;
        public string CupPoints = String.Empty;
        public string Bonus = String.Empty;
        public string PointsPenalized = String.Empty;

        /// <summary>
        /// Used by NASCARRaceResult.Deserialize before Deserialize fills the row.
        /// </summary>
        public NASCARResult() { }

        /// <summary>
        /// Consumes nineteen tokens: a leading record-type token that is discarded, then eighteen
        /// fields in the order below. NASCARRaceResult.LoadResults calls this once per row on the
        /// same stream, so reading one token too few or too many misplaces every following row.
        /// </summary>
        public NASCARResult(Stream dataStream, ProxyServerBase psBase)
        {
            // result - 2010-29876 9-210-m 11

            psBase.ParseToken(dataStream);
            //2010-29876
            this.EventId = psBase.ParseToken(dataStream);
            //9
            this.RaceCode = psBase.ParseToken(dataStream);
            //210-m
            this.Id = psBase.ParseToken(dataStream);
            //jj
            this.FirstName = psBase.ParseToken(dataStream);
            //johnson
            this.LastName = psBase.ParseToken(dataStream);
            //134.317
            this.QualSpeed = psBase.ParseToken(dataStream);
            //133.171
            this.AvgSpeed = psBase.ParseToken(dataStream);
            //11
            this.StartPos = psBase.ParseToken(dataStream);
            //1
            this.Place = psBase.ParseToken(dataStream);
            //53
            this.Led = psBase.ParseToken(dataStream);
            //400
            this.Completed = psBase.ParseToken(dataStream);
            //chevrolet
            this.Make = psBase.ParseToken(dataStream);
            //48
            this.Number = psBase.ParseToken(dataStream);
            //post-race
            this.Status = psBase.ParseToken(dataStream);
            //245325
            this.MoneyWon = psBase.ParseToken(dataStream);
            //180
            this.CupPoints = psBase.ParseToken(dataStream);
            //35
            this.Bonus = psBase.ParseToken(dataStream);
            //0
            this.PointsPenalized = psBase.ParseToken(dataStream);
        }

        #region ISerializable Members

        /// <summary>
        /// Saves contents of the object using the BinaryWriter
        /// </summary>
        public bool Serialize(BinaryWriter writer)
        {
            // Binary layout of a row; Deserialize must read the same eighteen strings in the same
            // order.
            writer.Write(this.EventId);
            writer.Write(this.RaceCode);
            writer.Write(this.Id);
            writer.Write(this.FirstName);
            writer.Write(this.LastName);
            writer.Write(this.QualSpeed);
            writer.Write(this.AvgSpeed);
            writer.Write(this.StartPos);
            writer.Write(this.Place);
            writer.Write(this.Led);
            writer.Write(this.Completed);
            writer.Write(this.Make);
            writer.Write(this.Number);
            writer.Write(this.Status);
            writer.Write(this.MoneyWon);
            writer.Write(this.CupPoints);
            writer.Write(this.Bonus);
            writer.Write(this.PointsPenalized);
            // Always true; failures come as writer exceptions.
            return true;
        }

        /// <summary>
        /// Reloads contents of the object from BinaryReader
        /// </summary>
        public bool Deserialize(BinaryReader reader, string version)
        {
            // A short stream makes ReadString throw EndOfStreamException partway through the row.
            this.EventId = reader.ReadString();
            this.RaceCode = reader.ReadString();
            this.Id = reader.ReadString();
            this.FirstName = reader.ReadString();
            this.LastName = reader.ReadString();
            this.QualSpeed = reader.ReadString();
            this.AvgSpeed = reader.ReadString();
            this.StartPos = reader.ReadString();
            this.Place = reader.ReadString();
            this.Led = reader.ReadString();
            this.Completed = reader.ReadString();
            this.Make = reader.ReadString();
            this.Number = reader.ReadString();
            this.Status = reader.ReadString();
            this.MoneyWon = reader.ReadString();
            this.CupPoints = reader.ReadString();
            this.Bonus = reader.ReadString();
            this.PointsPenalized = reader.ReadString();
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
