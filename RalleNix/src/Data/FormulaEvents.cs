/*
 * Reads an events block of formula races from a token stream into a list. It saves or restores the
 * list in binary as a count followed by each event's seventeen-string record. Each event is parsed
 * by FormulaEvent's stream constructor, which consumes that event's tokens in turn.
 */
using System;
using System.Collections.Generic;
using System.IO;
using RalleNix.Interfaces;
using RalleNix.Server;
using RalleNix.Miscellaneous;

namespace RalleNix.Data
{
    public class FormulaEvents : ISerializable
    {
        private List<FormulaEvent> _Events;

        public List<FormulaEvent> Events
        {
            get
            {
                // Built on first read, so Events is never null to callers.
                if (_Events == null)
                {
                    _Events = new List<FormulaEvent>();
                }

                return _Events;
            }
        }

        #region feed parameters 

        //events
        //14
        //2010-87

        #endregion

        public void LoadEvents(Stream dataStream, ProxyServerBase psBase)
        {
            //events
            string recordType = psBase.ParseToken(dataStream);
            // Any other first token ends the load with the list unchanged and no cache call; the
            // token itself is already consumed.
            if (!recordType.Equals("events"))
                return;

            // Cleared only after the record type matches, so a reload replaces the prior events
            // rather than adding to them.
            Events.Clear();
            //14
            recordType = psBase.ParseToken(dataStream);
            //2010-87
            int eventCount = Utility.ParseInteger(recordType.Substring(recordType.IndexOf("-") + 1));

            for (int i = 0; i < eventCount; i++)
            {
                FormulaEvent fEvent = new FormulaEvent(dataStream, psBase);
                this.Events.Add(fEvent);
            }
            SportsCache.Instance.SetDirty("AUTO");
        }

        #region ISerializable Members

        /// <summary>
        /// Saves contents of the object using the BinaryWriter
        /// </summary>
        public bool Serialize(BinaryWriter writer)
        {
            // Deserialize reads this Int32 first and then that many event records.
            writer.Write(Events.Count);

            foreach (FormulaEvent driver in Events)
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
                FormulaEvent nascarEvent = new FormulaEvent();
                nascarEvent.Deserialize(reader, version);
                Events.Add(nascarEvent);
            }

            return true;
        }

        #endregion
    }
}
