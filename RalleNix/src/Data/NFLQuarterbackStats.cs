/*
 * Holds one quarterback's stat line, read in a fixed token order from a stream via
 * ProxyServerBase.ParseToken or restored by Deserialize. Serialize and Deserialize mirror each
 * other field for field: two strings followed by six 16-bit values.
 */
using System.IO;

using RalleNix.Miscellaneous;

namespace RalleNix.Data
{	
	/// <summary>
	/// Represents a NFL player stats.
	/// </summary>
	public class NFLQuarterbackStats : RalleNix.Interfaces.ISerializable
	{
		public string LastName = string.Empty;
		public string FirstName = string.Empty;
		public short PassAttempts;
		public short PassCompletions;
		public short PassInterceptions;
		public short GrossPassingYards;
		public short FumblesCommitted;
		public short FumblesLost;

		public NFLQuarterbackStats()
		{ }

		public NFLQuarterbackStats(Stream dataStream , RalleNix.Server.ProxyServerBase psBase)
		{
			// Discards the first token, so the name fields start at the second.
			psBase.ParseToken(dataStream);

			LastName = psBase.ParseToken(dataStream);
			FirstName = psBase.ParseToken(dataStream);
			PassAttempts = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
			PassCompletions = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
			PassInterceptions = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
			// Only the yardage goes through ParseFloat; the short cast drops fractions, turning
			// 250.7 into 250.
			GrossPassingYards = (short)Utility.ParseFloat(psBase.ParseToken(dataStream));
			FumblesCommitted = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
			FumblesLost = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
		}

		#region ISerializable Members
	
		/// <summary>
		/// Writes length-prefixed strings and 2-byte shorts. Any change to this order must also be
		/// made in Deserialize.
		/// </summary>
		public bool Serialize(BinaryWriter writer)
		{
			writer.Write(LastName);
			writer.Write(FirstName);
			writer.Write(PassAttempts);
			writer.Write(PassCompletions);
			writer.Write(PassInterceptions);
			writer.Write(GrossPassingYards);
			writer.Write(FumblesCommitted);
			writer.Write(FumblesLost);
			return true;
		}
	
		public bool Deserialize(BinaryReader reader , string version)
		{
			LastName = reader.ReadString();
			FirstName = reader.ReadString();
			PassAttempts = reader.ReadInt16();
			PassCompletions = reader.ReadInt16();
			PassInterceptions = reader.ReadInt16();
			GrossPassingYards = reader.ReadInt16();
			FumblesCommitted = reader.ReadInt16();
			FumblesLost = reader.ReadInt16();
			return true;
		}
	
		#endregion		
	}
}
