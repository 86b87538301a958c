/*
 * Persists the shared Utility.LanguageCodes list as a count followed by each entry's name and
 * code.
 */
using System;
using RalleNix.Interfaces;
using System.IO;

namespace RalleNix.Miscellaneous
{
	public class LanguageCodeCache : ISerializable
	{
		#region ISerializable Members

		public bool Serialize(System.IO.BinaryWriter writer)
		{
			writer.Write(Utility.LanguageCodes.Count);
			for (int i = 0; i < Utility.LanguageCodes.Count; i++)
			{
				Utility.LanguageCodes[i].Serialize(writer);
			}
			return true;
		}

		public bool Deserialize(System.IO.BinaryReader reader, string version)
		{
			// Entries are added to the current list without clearing it; a count of zero adds
			// nothing.
			int iCount = reader.ReadInt32();
			for (int i = 0; i < iCount; i++)
			{
				LanguageCode lc = new LanguageCode();
				if (lc.Deserialize(reader, version))
				{
					Utility.LanguageCodes.Add(lc);
				}
			}
			return true;
		}

		#endregion
	}
}
