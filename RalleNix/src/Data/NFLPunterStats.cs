/*
 * Holds one punter's stat line, built from parsed tokens or restored from a binary reader.
 * Serialize and Deserialize share one field order: two names, then five 16-bit counts.
 */
using System.IO;

using RalleNix.Miscellaneous;

namespace RalleNix.Data
{
	/// <summary>
	/// Represents a punter player stats.
	/// </summary>
	public class NFLPunterStats : RalleNix.Interfaces.ISerializable
	{
		public string LastName = string.Empty;
		public string FirstName = string.Empty;
		public short PuntsInside20;
		public short Punts;
		public short GrossPuntYards;
		public short FumblesCommitted;
		public short FumblesLost;

		public NFLPunterStats()
		{ }

		public NFLPunterStats(Stream dataStream , RalleNix.Server.ProxyServerBase psBase)
		{
			// Skips a leading token before the name fields, as the other stat constructors do.
			psBase.ParseToken(dataStream);

			LastName = psBase.ParseToken(dataStream);
			FirstName = psBase.ParseToken(dataStream);
			PuntsInside20 = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
			Punts = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
			// GrossPuntYards is the only field here parsed as a float; the cast keeps only the
			// whole part, so 45.9 becomes 45.
			GrossPuntYards = (short)Utility.ParseFloat(psBase.ParseToken(dataStream));
			FumblesCommitted = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
			FumblesLost = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
		}

		#region ISerializable Members
	
		public bool Serialize(BinaryWriter writer)
		{
			writer.Write(LastName);
			writer.Write(FirstName);
			writer.Write(PuntsInside20);
			writer.Write(Punts);
			writer.Write(GrossPuntYards);
			writer.Write(FumblesCommitted);
			writer.Write(FumblesLost);
			return true;
		}
	
		/// <summary>
		/// Must read the fields in exactly the order Serialize writes them.
		/// </summary>
		public bool Deserialize(BinaryReader reader , string version)
		{
			LastName = reader.ReadString();
			FirstName = reader.ReadString();
			PuntsInside20 = reader.ReadInt16();
			Punts = reader.ReadInt16();
			GrossPuntYards = reader.ReadInt16();
			FumblesCommitted = reader.ReadInt16();
			FumblesLost = reader.ReadInt16();

			return true;
		}
	
		#endregion		
	}
}
