/*
 * Pairs a country name with its abbreviation. ToString shows the name, Equals matches either
 * value, and serialization writes the abbreviation, then the name.
 */
using System;
using RalleNix.Interfaces;
using System.IO;

namespace RalleNix.Miscellaneous
{
	public class CountryCode : ISerializable
	{
        public string Abbreviation = string.Empty;
        public string Country = string.Empty;

		public CountryCode()
		{
		}

		public CountryCode(string country, string abbrev)
		{
			this.Country = country;
			Abbreviation = abbrev;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// True when the argument equals the name or the abbreviation, so a plain string of either
		/// value counts as equal. Another CountryCode object is not compared field by field.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (Country.Equals(obj))
			{
				return true;
			}
			if (Abbreviation.Equals(obj))
			{
				return true;
			}
			return false;
		}

		public override string ToString()
		{
			return Country;
		}

		#region ISerializable Members

		public bool Serialize(System.IO.BinaryWriter writer)
		{
			writer.Write(Abbreviation);
			writer.Write(Country);

			return true;
		}

		public bool Deserialize(System.IO.BinaryReader reader, string version)
		{
			Abbreviation = reader.ReadString();
			Country = reader.ReadString();
			return true;
		}

		#endregion
	}
}
