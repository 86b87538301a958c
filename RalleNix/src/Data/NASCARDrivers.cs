/*
 * Reads a roster or standings block of drivers from a token stream and keeps each as a Driver
 * record of thirty-three string fields, then saves or restores the whole list in binary.
 * NASCARDrivers.LoadDrivers reads the record-type and count tokens, then hands the same stream to
 * the Driver constructor once per driver. Each constructor must therefore consume exactly its own
 * tokens for the next one to start in place. Serialize writes the count and then each Driver's
 * strings. Deserialize reads the count and builds that many Drivers through the parameterless
 * constructor and Driver.Deserialize.
 */
using System;
using System.Collections.Generic;
using System.IO;
using RalleNix.Interfaces;
using RalleNix.Server;
using RalleNix.Miscellaneous;

namespace RalleNix.Data
{
    public class NASCARDrivers : ISerializable
    {
        private List<Driver> _Drivers;

        public List<Driver> Drivers
        {
            get
            {
                // Created on first read, so LoadDrivers and Deserialize can add to it without a
                // null check.
                if (_Drivers == null)
                {
                    _Drivers = new List<Driver>();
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
            // A first token other than "roster" or "standings" returns before this point, with the
            // list and cache left as they were. The comparison is ordinal and case-sensitive, so
            // "Roster" also returns.
            recordType = psBase.ParseToken(dataStream);
            // The count is the text after the first hyphen: "2010-87" yields IndexOf 4 and
            // Substring(5), so 87 drivers are read. A token without a hyphen is parsed whole, "14"
            // giving 14.
            int count = Utility.ParseInteger(recordType.Substring(recordType.IndexOf("-") + 1));

            // Cleared only once the header is accepted, so the new roster replaces the old one
            // instead of appending.
            Drivers.Clear();
            for (int i = 0; i < count; i++)
            {
                Driver driver = new Driver(dataStream, psBase);
                this.Drivers.Add(driver);
            }
            // Called only after every driver in the count has been parsed. An exception inside the
            // loop skips it and leaves the drivers added so far in the list.
            SportsCache.Instance.SetDirty("AUTO");
        }

        #region ISerializable Members

        /// <summary>
        /// Saves contents of the object using the BinaryWriter
        /// </summary>
        public bool Serialize(BinaryWriter writer)
        {
            // Count first, then each driver's thirty-three strings in Driver's write order.
            writer.Write(Drivers.Count);

            foreach (Driver driver in Drivers)
                driver.Serialize(writer);

            return true;
        }

        /// <summary>
        /// Reloads contents of the object from BinaryReader
        /// </summary>
        public bool Deserialize(BinaryReader reader, string version)
        {
            // Reads the Int32 count Serialize wrote, then that many Driver records.
            int count = reader.ReadInt32();

            for (int i = 0; i < count; i++)
            {
                Driver driver = new Driver();
                driver.Deserialize(reader, version);
                Drivers.Add(driver);
            }

            return true;
        }

        #endregion
    }

    /// <summary>
    /// One driver: identity, team and career statistics kept as raw feed strings, none parsed into
    /// numbers here. All fields start as String.Empty, which lets a Driver built without feed data
    /// be serialized, since BinaryWriter.Write(string) throws on null.
    /// </summary>
    public class Driver : ISerializable
    {
        public string DriverId = String.Empty;
        public string FirstName = String.Empty;
        public string LastName = String.Empty;
        public string Birthday = String.Empty;
        public string City = String.Empty;
        public string State = String.Empty;
        public string Country = String.Empty;
        public string RookieYear = String.Empty;
        public string LastYear = String.Empty;
        public string Inches = String.Empty;
        public string Pounds = String.Empty;
        public string Number = String.Empty;
        public string Make = String.Empty;
        public string Starts = String.Empty;
        public string Top5 = String.Empty;
        public string Top10 = String.Empty;
        public string Top15 = String.Empty;
        public string Top20 = String.Empty;
        public string DidNotFinish = String.Empty;
        public string LapsLed = String.Empty;
        public string LapsCompleted = String.Empty;
        public string Dollars = String.Empty;
        public string CupPoints = String.Empty;
        public string Bonus = String.Empty;
        public string PointsPenalized = String.Empty;
        public string Rank = String.Empty;
        public string PrevRank = String.Empty;
        public string Wins = String.Empty;
        public string OwnerName = String.Empty;
        /// <summary>
        /// Owner is not read by the feed constructor, so a Driver built from the feed keeps
        /// String.Empty here. It is still written by Serialize and read by Deserialize.
        /// </summary>
        public string Owner = String.Empty;
        public string OwnerId = String.Empty;
        public string Poles = String.Empty;
        public string PointsBack = String.Empty;

        /// <summary>
        /// Used by NASCARDrivers.Deserialize, which fills the fields through Deserialize straight
        /// after.
        /// </summary>
        public Driver() { }

        /// <summary>
        /// Consumes thirty-three tokens: a leading record-type token that is discarded, then
        /// thirty-two fields in the order below. The order is fixed by the feed. Reading one token
        /// too few or too many shifts every later field and the next driver's start.
        /// </summary>
        public Driver(Stream dataStream, ProxyServerBase psBase)
        {
            //driver
            psBase.ParseToken(dataStream);
            //Id 3
            this.DriverId = psBase.ParseToken(dataStream);
            //FirstName
            this.FirstName = psBase.ParseToken(dataStream);
            //LastName
            this.LastName = psBase.ParseToken(dataStream);
            //BirthDay
            this.Birthday = psBase.ParseToken(dataStream);
            //CityId
            this.City = psBase.ParseToken(dataStream);
            //state
            this.State = psBase.ParseToken(dataStream);
            //country
            this.Country = psBase.ParseToken(dataStream);
            //rookie year
            this.RookieYear = psBase.ParseToken(dataStream);
            //last year
            this.LastYear = psBase.ParseToken(dataStream);
            //inches 10
            this.Inches = psBase.ParseToken(dataStream);
            //pounds
            this.Pounds = psBase.ParseToken(dataStream);
            //number
            this.Number = psBase.ParseToken(dataStream);
            //Make
            this.Make = psBase.ParseToken(dataStream);
            //starts
            this.Starts = psBase.ParseToken(dataStream);
            //top5
            this.Top5 = psBase.ParseToken(dataStream);
            //top10
            this.Top10 = psBase.ParseToken(dataStream);
            //top15
            this.Top15 = psBase.ParseToken(dataStream);
            //top20
            this.Top20 = psBase.ParseToken(dataStream);
            //DidNotFinish
            this.DidNotFinish = psBase.ParseToken(dataStream);
            //LapsLed
            this.LapsLed = psBase.ParseToken(dataStream);
            //LapsCompleted
            this.LapsCompleted = psBase.ParseToken(dataStream);
            //dollars 20
            this.Dollars = psBase.ParseToken(dataStream);
            //points
            this.CupPoints = psBase.ParseToken(dataStream);
            //Bonus
            this.Bonus = psBase.ParseToken(dataStream);
            //points penalized
            this.PointsPenalized = psBase.ParseToken(dataStream);
            //rank
            this.Rank = psBase.ParseToken(dataStream);
            //prev rank
            this.PrevRank = psBase.ParseToken(dataStream);
            //wins
            this.Wins = psBase.ParseToken(dataStream);
            //owner nmame
            this.OwnerName = psBase.ParseToken(dataStream);
            //owner
            this.OwnerId = psBase.ParseToken(dataStream);
            //poles
            this.Poles = psBase.ParseToken(dataStream);
            //pointsback
            this.PointsBack = psBase.ParseToken(dataStream);
        }

        /// <summary>
        /// Formats first name, last name and car number: FirstName "x", LastName "y" and Number
        /// "48" give "x y #48". Empty fields leave their spaces and the # in place.
        /// </summary>
        public override string ToString()
        {
            return (string.Format("{0} {1} #{2}", FirstName, LastName, Number));
        }

        #region ISerializable Members

        /// <summary>
        /// Saves contents of the object using the BinaryWriter
        /// </summary>
        public bool Serialize(BinaryWriter writer)
        {
            // The write order here is the binary layout and must match Deserialize field for
            // field. Owner sits between OwnerName and OwnerId.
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
            writer.Write(Dollars);
            writer.Write(CupPoints);
            writer.Write(Bonus);
            writer.Write(PointsPenalized);
            writer.Write(Rank);
            writer.Write(PrevRank);
            writer.Write(Wins);
            writer.Write(OwnerName);
            writer.Write(Owner);
            writer.Write(OwnerId);
            writer.Write(Poles);
            writer.Write(PointsBack);
            // Always true; write failures surface as exceptions.
            return true;
        }

        /// <summary>
        /// Reloads contents of the object from BinaryReader
        /// </summary>
        public bool Deserialize(BinaryReader reader, string version)
        {
            // Reads the thirty-three strings in the order Serialize wrote them. Data that ends
            // early makes ReadString throw EndOfStreamException.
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
            Dollars = reader.ReadString();
            CupPoints = reader.ReadString();
            Bonus = reader.ReadString();
            PointsPenalized = reader.ReadString();
            Rank = reader.ReadString();
            PrevRank = reader.ReadString();
            Wins = reader.ReadString();
            OwnerName = reader.ReadString();
            Owner = reader.ReadString();
            OwnerId = reader.ReadString();
            Poles = reader.ReadString();
            PointsBack = reader.ReadString();
            return true;
        }

        #endregion
    }
}
