/*
 * Holds a state's abbreviation, name and country, with the country defaulting to US, and reads and
 * writes them as three strings in a fixed order.
 */
using System;
using System.IO;

using RalleNix.Interfaces;

namespace RalleNix.Miscellaneous
{
	public class StateIdentifier : ISerializable
    {
        public string Abbreviation = string.Empty;
        public string State = string.Empty;
        public string Country = "US";

        public StateIdentifier()
        {
        }

        public StateIdentifier(string abbrev, string state)
        {
            // Country still holds its initializer value "US" here, so the two-argument form gives
            // a US state.
            Initialize(abbrev, state, Country);
        }

        public StateIdentifier(string abbrev, string state, string country)
        {
            Initialize(abbrev, state, country);
        }

        public void Initialize(string abbrev, string state, string country)
        {
            Abbreviation = abbrev;
            State = state;
            Country = country;
        }

        public override string ToString()
        {
            return State;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // Compares against a string, not another StateIdentifier: the result is true when obj
            // equals either the full name or the abbreviation, so both "Texas" and "TX" would
            // match that state.
            if (State.Equals(obj))
            {
                return true;
            }
            else if (Abbreviation.Equals(obj))
            {
                return true;
            }

            return false;
        }

		#region ISerializable Members

		public bool Serialize(BinaryWriter writer)
		{
			writer.Write(Abbreviation);
			writer.Write(State);
			writer.Write(Country);

			return true;
		}

		/// <summary>
		/// Reads in the same order Serialize writes, so the two must change together.
		/// </summary>
		public bool Deserialize(BinaryReader reader, string version)
		{
			Abbreviation = reader.ReadString();
			State = reader.ReadString();
			Country = reader.ReadString();

			return true;
		}
        #endregion
    }
}
