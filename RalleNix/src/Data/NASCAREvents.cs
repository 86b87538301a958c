/*
 * Holds NASCAR race events as records of twenty-eight string fields, loaded from either a
 * pre-split string array or a token stream and saved or restored in binary. Both load paths read a
 * header, then a count, then one NASCAREvent per count. Each NASCAREvent constructor reads its
 * record-type item plus its fields in the same fixed order. The array path threads a shared offset
 * by reference through NASCAREvents.LoadEvents and every NASCAREvent it builds, so each
 * constructor leaves offset at the next record's start. Serialize and Deserialize use a
 * count-then-records layout, with each event's fields in one order.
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
    public class NASCAREvents : ISerializable
    {
        /// <summary>
        /// Initialized when the object is created, so the loaders and Deserialize can add to it
        /// directly.
        /// </summary>
        public List<NASCAREvent> Events = new List<NASCAREvent>();
        //string layout of NASCAR event
        //events
        //14
        //2010-87

        public void LoadEvents(string[] data, ref int offset)
        {
            // Cleared first, before any item is read.
            Events.Clear();
            // Steps over two items before the count item, so offset must point at the block's
            // first item on entry. Example: offset 0 moves to 2, the count is read from data[2],
            // and offset is 3 when the first event starts.
            offset += 2;
            string countString = data[offset++];
            // Takes the text after the first hyphen, "2010-87" giving "87". Convert.ToInt16 throws
            // FormatException for non-digits and OverflowException above 32767, so the count must
            // fit a short.
            short eventCount = Convert.ToInt16(countString.Substring(countString.IndexOf("-") + 1));
            for (short i = 0; i < eventCount; i++)
            {
                // Each event advances offset by twenty-nine items: the record-type item plus
                // twenty-eight fields. Three events starting at offset 3 therefore leave it at 90.
                NASCAREvent newEvent = new NASCAREvent(data, ref offset);
                this.Events.Add(newEvent);
            }
            SportsCache.Instance.SetDirty("AUTO");
        }

        /// <summary>
        /// Token-stream counterpart of the array overload; tokens come one at a time from
        /// psBase.ParseToken instead of by index.
        /// </summary>
        public void LoadEvents(Stream dataStream, ProxyServerBase psBase)
        {
            //events
            string recordType = psBase.ParseToken(dataStream);
            // A first token other than "events" ends the load, already consumed, with the list and
            // cache untouched.
            if (!recordType.Equals("events"))
                return;

            Events.Clear();
            //14
            recordType = psBase.ParseToken(dataStream);
            //2010-87
            int eventCount = Utility.ParseInteger(recordType.Substring(recordType.IndexOf("-") + 1));

            // The count comes from the text after the first hyphen of the second token. Without a
            // hyphen, IndexOf is -1 and the whole token is parsed.
            for (int i = 0; i < eventCount; i++)
            {
                NASCAREvent newEvent = new NASCAREvent(dataStream, psBase);
                this.Events.Add(newEvent);
            }
            // Reached only after all events were read, as in the array overload.
            SportsCache.Instance.SetDirty("AUTO");
        }

        #region ISerializable Members

        /// <summary>
        /// Saves contents of the object using the BinaryWriter
        /// </summary>
        public bool Serialize(BinaryWriter writer)
        {
            // Count first, so Deserialize knows how many twenty-eight-string records follow.
            writer.Write(Events.Count);

            foreach (NASCAREvent driver in Events)
                driver.Serialize(writer);

            return true;
        }

        /// <summary>
        /// Reloads contents of the object from BinaryReader
        /// </summary>
        public bool Deserialize(BinaryReader reader, string version)
        {
            // Reads the Int32 written by Serialize, then builds each event through the
            // parameterless constructor and Deserialize.
            int count = reader.ReadInt32();

            for (int i = 0; i < count; i++)
            {
                NASCAREvent nascarEvent = new NASCAREvent();
                nascarEvent.Deserialize(reader, version);
                Events.Add(nascarEvent);
            }

            return true;
        }

        #endregion
    }

    /// <summary>
    /// One race event kept as raw feed strings. All fields start as String.Empty, so an event built
    /// by the parameterless constructor serializes without a null string reaching
    /// BinaryWriter.Write.
    /// </summary>
    public class NASCAREvent : ISerializable, ISupportShareContent
    {
        public NASCAREvent() { }

        /// <summary>
        /// Reads from data starting at offset and moves offset past everything it reads, which is
        /// how NASCAREvents.LoadEvents finds the next record. An array that ends before the record
        /// does throws IndexOutOfRangeException.
        /// </summary>
        public NASCAREvent(string[] data, ref int offset)
        {
            //19-EventId-RacingChampEventId-RaceName-TrackName-3/27-1:30PM-404-398.8-217-$2,494,484-scheduled-Jimmie-Johnson-n-08:00-.---161.500-.---n
            offset += 1; //skip 19 record type

            // Post-increment reads data[offset] and then advances, so the field order here must
            // match the item order in the array.
            this.EventId = data[offset++];
            this.RaceCode = data[offset++];
            this.RaceName = data[offset++];
            this.TrackName = data[offset++];
            this.Date = data[offset++];
            this.StartTime = data[offset++];
            this.Laps = data[offset++];
            this.Miles = data[offset++];
            this.CupPoints = data[offset++];
            this.Purse = data[offset++];
            this.Status = data[offset++];
            this.PrevWinnerFirstName = data[offset++];
            this.PrevWinnerLastName = data[offset++];
            this.TV = data[offset++];
            this.RunTime = data[offset++];
            this.VictoryMargin = data[offset++];
            this.AvgSpeed = data[offset++];
            this.FastestSpeed = data[offset++];
            this.PoleSpeed = data[offset++];
            this.FastestTime = data[offset++];
            this.PollTime = data[offset++];
            this.CautionNumber = data[offset++];
            this.CautionLaps = data[offset++];
            this.RedFlags = data[offset++];
            this.VictoryUnderCaution = data[offset++];
            this.LeadChanges = data[offset++];
            this.LeadChangesDrivers = data[offset++];
            this.UnderCaution = data[offset++];

        }

        /// <summary>
        /// Reads the same twenty-eight fields in the same order as the array constructor, with the
        /// discarded record-type token read first. A change to one constructor's order needs the
        /// same change in the other and in Serialize and Deserialize.
        /// </summary>
        public NASCAREvent(Stream dataStream, ProxyServerBase psBase)
        {
            //19-EventId-RacingChampEventId-RaceName-TrackName-3/27-1:30PM-404-398.8-217-$2,494,484-scheduled-Jimmie-Johnson-n-08:00-.---161.500-.---n
            psBase.ParseToken(dataStream); //skip 19 record type
            this.EventId = psBase.ParseToken(dataStream);
            this.RaceCode = psBase.ParseToken(dataStream);
            this.RaceName = psBase.ParseToken(dataStream);
            this.TrackName = psBase.ParseToken(dataStream);
            this.Date = psBase.ParseToken(dataStream);
            this.StartTime = psBase.ParseToken(dataStream);
            this.Laps = psBase.ParseToken(dataStream);
            this.Miles = psBase.ParseToken(dataStream);
            this.CupPoints = psBase.ParseToken(dataStream);
            this.Purse = psBase.ParseToken(dataStream);
            this.Status = psBase.ParseToken(dataStream);
            this.PrevWinnerFirstName = psBase.ParseToken(dataStream);
            this.PrevWinnerLastName = psBase.ParseToken(dataStream);
            this.TV = psBase.ParseToken(dataStream);
            this.RunTime = psBase.ParseToken(dataStream);
            this.VictoryMargin = psBase.ParseToken(dataStream);
            this.AvgSpeed = psBase.ParseToken(dataStream);
            this.FastestSpeed = psBase.ParseToken(dataStream);
            this.PoleSpeed = psBase.ParseToken(dataStream);
            this.FastestTime = psBase.ParseToken(dataStream);
            this.PollTime = psBase.ParseToken(dataStream);
            this.CautionNumber = psBase.ParseToken(dataStream);
            this.CautionLaps = psBase.ParseToken(dataStream);
            this.RedFlags = psBase.ParseToken(dataStream);
            this.VictoryUnderCaution = psBase.ParseToken(dataStream);
            this.LeadChanges = psBase.ParseToken(dataStream);
            this.LeadChangesDrivers = psBase.ParseToken(dataStream);
            this.UnderCaution = psBase.ParseToken(dataStream);

        }

        /// <summary>
        /// Declaration order does not affect the binary layout, which is set by the write and read
        /// order below.
        /// </summary>
        public string EventId = String.Empty;
        public string RaceCode = String.Empty;
        public string RaceName = String.Empty;
        public string TrackName = String.Empty;
        public string Date = String.Empty;
        public string StartTime = String.Empty;
        public string Laps = String.Empty;
        public string Miles = String.Empty;
        public string CupPoints = String.Empty;
        public string Purse = String.Empty;
        public string Status = String.Empty;
        public string PrevWinnerFirstName = String.Empty;
        public string PrevWinnerLastName = String.Empty;
        public string TV = String.Empty;
        public string RunTime = String.Empty;
        public string VictoryMargin = String.Empty;
        public string AvgSpeed = String.Empty;
        public string FastestSpeed = String.Empty;
        public string PoleSpeed = String.Empty;
        public string FastestTime = string.Empty;
        public string PollTime = String.Empty;
        public string CautionNumber = String.Empty;
        public string CautionLaps = String.Empty;
        public string RedFlags = String.Empty;
        public string VictoryUnderCaution = String.Empty;
        public string LeadChanges = String.Empty;
        public string LeadChangesDrivers = String.Empty;
        public string UnderCaution = String.Empty;

        #region ISerializable Members

        /// <summary>
        /// Saves contents of the object using the BinaryWriter
        /// </summary>
        public bool Serialize(BinaryWriter writer)
        {
            // This order is the binary layout; Deserialize reads in exactly this order.
            writer.Write(this.EventId);
            writer.Write(this.RaceCode);
            writer.Write(this.RaceName);
            writer.Write(this.TrackName);
            writer.Write(this.Date);
            writer.Write(this.StartTime);
            writer.Write(this.Laps);
            writer.Write(this.Miles);
            writer.Write(this.CupPoints);
            writer.Write(this.Purse);
            writer.Write(this.Status);
            writer.Write(this.PrevWinnerFirstName);
            writer.Write(this.PrevWinnerLastName);
            writer.Write(this.TV);
            writer.Write(this.RunTime);
            writer.Write(this.VictoryMargin);
            writer.Write(this.AvgSpeed);
            writer.Write(this.FastestSpeed);
            writer.Write(this.PoleSpeed);
            writer.Write(this.FastestTime);
            writer.Write(this.PollTime);
            writer.Write(this.CautionNumber);
            writer.Write(this.CautionLaps);
            writer.Write(this.RedFlags);
            writer.Write(this.VictoryUnderCaution);
            writer.Write(this.LeadChanges);
            writer.Write(this.LeadChangesDrivers);
            writer.Write(this.UnderCaution);
            // Always true; failures surface as writer exceptions.
            return true;
        }

        /// <summary>
        /// Reloads contents of the object from BinaryReader
        /// </summary>
        public bool Deserialize(BinaryReader reader, string version)
        {
            // Reads the twenty-eight strings back in Serialize's order. Data ending early makes
            // ReadString throw EndOfStreamException.
            this.EventId = reader.ReadString();
            this.RaceCode = reader.ReadString();
            this.RaceName = reader.ReadString();
            this.TrackName = reader.ReadString();
            this.Date = reader.ReadString();
            this.StartTime = reader.ReadString();
            this.Laps = reader.ReadString();
            this.Miles = reader.ReadString();
            this.CupPoints = reader.ReadString();
            this.Purse = reader.ReadString();
            this.Status = reader.ReadString();
            this.PrevWinnerFirstName = reader.ReadString();
            this.PrevWinnerLastName = reader.ReadString();
            this.TV = reader.ReadString();
            this.RunTime = reader.ReadString();
            this.VictoryMargin = reader.ReadString();
            this.AvgSpeed = reader.ReadString();
            this.FastestSpeed = reader.ReadString();
            this.PoleSpeed = reader.ReadString();
            this.FastestTime = reader.ReadString();
            this.PollTime = reader.ReadString();
            this.CautionNumber = reader.ReadString();
            this.CautionLaps = reader.ReadString();
            this.RedFlags = reader.ReadString();
            this.VictoryUnderCaution = reader.ReadString();
            this.LeadChanges = reader.ReadString();
            this.LeadChangesDrivers = reader.ReadString();
            this.UnderCaution = reader.ReadString();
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
