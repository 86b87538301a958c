/*
 * Holds one returner's kickoff and punt return stats, read from a token stream or round-tripped
 * through BinaryWriter and BinaryReader. Serialize and Deserialize share one order: two names,
 * then eight 16-bit values.
 */
using System.IO;

using RalleNix.Miscellaneous;

namespace RalleNix.Data
{
	/// <summary>
	/// Represents a returner player stats.
	/// </summary>
	public class NFLReturnerStats : RalleNix.Interfaces.ISerializable
	{
		public string LastName = string.Empty;
		public string FirstName = string.Empty;
		public short LongestKickoffReturn;
		public short KickoffReturns;
		public short KickoffReturnYards;
		public short LongestPuntReturn;
		public short PuntReturns;
		public short PuntReturnYards;
		public short FumblesCommitted;
		public short FumblesLost;

		public NFLReturnerStats()
		{ }

		public NFLReturnerStats(Stream dataStream , RalleNix.Server.ProxyServerBase psBase)
		{
			// A leading token is read and thrown away so that LastName takes the second token.
			psBase.ParseToken(dataStream);

			LastName = psBase.ParseToken(dataStream);
			FirstName = psBase.ParseToken(dataStream);
			// Unlike the other NFL stat constructors, every numeric field here, counts included,
			// goes through ParseFloat before the short cast. The cast drops any fraction: a parsed
			// 3.0 stays 3 and 27.6 becomes 27.
			LongestKickoffReturn = (short)Utility.ParseFloat(psBase.ParseToken(dataStream));
			KickoffReturns = (short)Utility.ParseFloat(psBase.ParseToken(dataStream));
			KickoffReturnYards = (short)Utility.ParseFloat(psBase.ParseToken(dataStream));
			LongestPuntReturn = (short)Utility.ParseFloat(psBase.ParseToken(dataStream));
			PuntReturns = (short)Utility.ParseFloat(psBase.ParseToken(dataStream));
			PuntReturnYards = (short)Utility.ParseFloat(psBase.ParseToken(dataStream));
			FumblesCommitted = (short)Utility.ParseFloat(psBase.ParseToken(dataStream));
			FumblesLost = (short)Utility.ParseFloat(psBase.ParseToken(dataStream));
		}

		#region ISerializable Members
	
		/// <summary>
		/// The field order here defines the stored layout, and Deserialize must read it back
		/// identically.
		/// </summary>
		public bool Serialize(BinaryWriter writer)
		{
			writer.Write(LastName);
			writer.Write(FirstName);
			writer.Write(LongestKickoffReturn);
			writer.Write(KickoffReturns);
			writer.Write(KickoffReturnYards);
			writer.Write(LongestPuntReturn);
			writer.Write(PuntReturns);
			writer.Write(PuntReturnYards);
			writer.Write(FumblesCommitted);
			writer.Write(FumblesLost);
			return true;
		}
	
		/// <summary>
		/// Reads two length-prefixed strings and then eight shorts, mirroring Serialize.
		/// </summary>
		public bool Deserialize(BinaryReader reader, string version)
		{
			LastName = reader.ReadString();
			FirstName = reader.ReadString();
			LongestKickoffReturn = reader.ReadInt16();
			KickoffReturns = reader.ReadInt16();
			KickoffReturnYards = reader.ReadInt16();
			LongestPuntReturn = reader.ReadInt16();
			PuntReturns = reader.ReadInt16();
			PuntReturnYards = reader.ReadInt16();
			FumblesCommitted = reader.ReadInt16();
			FumblesLost = reader.ReadInt16();

			return true;
		}
	
		#endregion		
	}
}
