/*
 * Persists the shared Utility.CountryCodes list as a count followed by each code.
 */
using System;
using RalleNix.Interfaces;
using System.IO;

namespace RalleNix.Miscellaneous
{
	public class CountryCodeCache : ISerializable
	{
		#region ISerializable Members

		public bool Serialize(System.IO.BinaryWriter writer)
		{
			writer.Write(Utility.CountryCodes.Count);
			for (int i = 0; i < Utility.CountryCodes.Count; i++)
			{
				Utility.CountryCodes[i].Serialize(writer);
			}
			return true;
		}

		public bool Deserialize(System.IO.BinaryReader reader, string version)
		{
			// Loaded entries are appended to the existing list, which is not cleared first.
			int iCount = reader.ReadInt32();
			for (int i = 0; i < iCount; i++)
			{
				CountryCode cc = new CountryCode();
				if (cc.Deserialize(reader, version))
				{
					Utility.CountryCodes.Add(cc);
				}
			}
			return true;
		}

		#endregion
	}
}
