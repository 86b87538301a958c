/*
 * Reads a roster or standings block of formula drivers from a token stream into a list. It saves
 * or restores that list in binary as a count followed by each driver's own record. LoadDrivers
 * must be called with the stream positioned at the block's record-type token.
 */
using System;
using System.Collections.Generic;
using System.IO;
using RalleNix.Interfaces;
using RalleNix.Server;
using RalleNix.Miscellaneous;

namespace RalleNix.Data
{
    public class FormulaDrivers : ISerializable
    {
        private List<FormulaDriver> _Drivers;

        public List<FormulaDriver> Drivers
        {
            get
            {
                // Built on first read, so callers never get null.
                if (_Drivers == null)
                {
                    _Drivers = new List<FormulaDriver>();
                }

                return _Drivers;
            }
        }

        public void LoadDrivers(Stream dataStream, ProxyServerBase psBase)
        {
            //roster
            string recordType = psBase.ParseToken(dataStream);
            //standings
            //roster
            if (!recordType.Equals("roster") && !recordType.Equals("standings"))
                return;
            recordType = psBase.ParseToken(dataStream);
            // Parses what follows the first hyphen: "2010-87" gives IndexOf 4 and Substring(5)
            // "87". With no hyphen IndexOf is -1, so the whole token is parsed.
            int count = Utility.ParseInteger(recordType.Substring(recordType.IndexOf("-") + 1));

            Drivers.Clear();
            for (int i = 0; i < count; i++)
            {
                FormulaDriver driver = new FormulaDriver(dataStream, psBase);
                this.Drivers.Add(driver);
            }
            // Reached only after a matching record type and a completed loop.
            SportsCache.Instance.SetDirty("AUTO");
        }

        #region ISerializable Members

        /// <summary>
        /// Saves contents of the object using the BinaryWriter
        /// </summary>
        public bool Serialize(BinaryWriter writer)
        {
            // The count goes first so Deserialize knows how many driver records follow.
            writer.Write(Drivers.Count);

            foreach (FormulaDriver driver in Drivers)
                driver.Serialize(writer);

            return true;
        }

        /// <summary>
        /// Reloads contents of the object from BinaryReader
        /// </summary>
        public bool Deserialize(BinaryReader reader, string version)
        {
            int count = reader.ReadInt32();

            for (int i = 0; i < count; i++)
            {
                FormulaDriver driver = new FormulaDriver();
                driver.Deserialize(reader, version);
                Drivers.Add(driver);
            }

            return true;
        }

        #endregion
    }
}
