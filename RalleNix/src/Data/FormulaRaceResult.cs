using System;
using System.Collections.Generic;
using System.IO;
using RalleNix.Interfaces;
using RalleNix.Miscellaneous;
using RalleNix.Server;

namespace RalleNix.Data
{
    /// <summary>
    /// Results for one F1 race, tagged with a race name and code that only the constructor and the
    /// cache supply; the feed never sets them.
    /// </summary>
    public class FormulaRaceResult : ISerializable
    {
        private List<FormulaResult> _Results;
        public string _RaceName = String.Empty;
        public string _RaceCode = String.Empty;

        public FormulaRaceResult() { }

        public FormulaRaceResult(string RaceName, string RaceCode)
        {
            _RaceName = RaceName;
            _RaceCode = RaceCode;
        }

        public List<FormulaResult> Results
        {
            get
            {
                if (_Results == null)
                {
                    _Results = new List<FormulaResult>();
                }

                return _Results;
            }
        }

        /// <summary>
        /// Reads a "results" record token, then a count token with the count after its first
        /// dash, then that many results. A wrong record token leaves the results untouched.
        /// </summary>
        public void LoadResults(Stream dataStream, ProxyServerBase psBase)
        {
            //results
            string recordType = psBase.ParseToken(dataStream);
            if (!recordType.Equals("results"))
                return;

            Results.Clear();
            recordType = psBase.ParseToken(dataStream);
            int count = Utility.ParseInteger(recordType.Substring(recordType.IndexOf("-") + 1));

            for (int i = 0; i < count; i++)
            {
                FormulaResult result = new FormulaResult(dataStream, psBase);
                this.Results.Add(result);
            }
        }

        #region ISerializable Members

        /// <summary>
        /// Race name and code come first, then an Int32 count, then the results. Deserialize
        /// depends on this order.
        /// </summary>
        public bool Serialize(BinaryWriter writer)
        {
            writer.Write(_RaceName);
            writer.Write(_RaceCode);

            writer.Write(Results.Count);

            foreach (FormulaResult result in Results)
                result.Serialize(writer);

            return true;
        }

        /// <summary>
        /// Results are appended, not replaced. Use a fresh instance.
        /// </summary>
        public bool Deserialize(BinaryReader reader, string version)
        {
            _RaceName = reader.ReadString();
            _RaceCode = reader.ReadString();

            int count = reader.ReadInt32();

            for (int i = 0; i < count; i++)
            {
                FormulaResult result = new FormulaResult();
                result.Deserialize(reader, version);
                Results.Add(result);
            }

            return true;
        }
        #endregion
    }
}
