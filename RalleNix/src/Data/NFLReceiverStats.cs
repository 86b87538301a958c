/*
 * Holds one receiver's stat line, parsed from a token stream or round-tripped through BinaryWriter
 * and BinaryReader in the same field order.
 */
using System.IO;

using RalleNix.Miscellaneous;

namespace RalleNix.Data
{
	/// <summary>
	/// Represents a reception player stats.
	/// </summary>
	public class NFLReceiverStats : RalleNix.Interfaces.ISerializable
	{
		public string LastName = string.Empty;
		public string FirstName = string.Empty;
		public short Receptions;
		public short RecYards;
		public short FumblesCommitted;
		public short FumblesLost;

		public NFLReceiverStats()
		{ }

		public NFLReceiverStats(Stream dataStream , RalleNix.Server.ProxyServerBase psBase)
		{
			// The first token is consumed and ignored before the names are read.
			psBase.ParseToken(dataStream);

			LastName = psBase.ParseToken(dataStream);
			FirstName = psBase.ParseToken(dataStream);
			Receptions = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
			// RecYards is parsed as a float and truncated by the cast, so 88.4 becomes 88; the
			// other counts parse as integers.
			RecYards = (short)Utility.ParseFloat(psBase.ParseToken(dataStream));
			FumblesCommitted = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
			FumblesLost = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
		}

		#region ISerializable Members
	
		public bool Serialize(BinaryWriter writer)
		{
			writer.Write(LastName);
			writer.Write(FirstName);
			writer.Write(Receptions);
			writer.Write(RecYards);
			writer.Write(FumblesCommitted);
			writer.Write(FumblesLost);
			return true;
		}
	
		/// <summary>
		/// Reads two strings and four shorts in the order Serialize wrote them.
		/// </summary>
		public bool Deserialize(BinaryReader reader , string version)
		{
			LastName = reader.ReadString();
			FirstName = reader.ReadString();
			Receptions = reader.ReadInt16();
			RecYards = reader.ReadInt16();
			FumblesCommitted = reader.ReadInt16();
			FumblesLost = reader.ReadInt16();

			return true;
		}
	
		#endregion		
	}
}
