/*
 * Holds one defensive player's stat line, filled either from a token stream through
 * ProxyServerBase.ParseToken or from a binary store through Deserialize. The stream constructor
 * reads tokens in a fixed order. Serialize and Deserialize must keep one shared field order so
 * that a saved record reads back intact.
 */
using System.IO;

using RalleNix.Miscellaneous;

namespace RalleNix.Data
{
	/// <summary>
	/// Represents a defensive player stats.
	/// </summary>
	public class NFLDefensivePlayerStats : RalleNix.Interfaces.ISerializable
	{
		public string LastName = string.Empty;
		public string FirstName = string.Empty;
		/// <summary>
		/// Sacks through Tackles keep the token text with no numeric parsing, so any token text,
		/// including an empty one, is stored as it arrives.
		/// </summary>
		public string Sacks = string.Empty;
		public string SackYards = string.Empty;
		public string AssistTackles = string.Empty;
		public string SoloTackles = string.Empty;
		public string Tackles = string.Empty;
		public short Interceptions;
		public short InterceptionYards;
		public short FumblesRecovered;
		public short FumbleYardsGained;

		public NFLDefensivePlayerStats()
		{ }

		public NFLDefensivePlayerStats(Stream dataStream , RalleNix.Server.ProxyServerBase psBase)
		{
			// The first token is read and discarded so that LastName takes the second token.
			psBase.ParseToken(dataStream);

			LastName = psBase.ParseToken(dataStream);
			FirstName = psBase.ParseToken(dataStream);
			Sacks = psBase.ParseToken(dataStream);
			SackYards = psBase.ParseToken(dataStream);
			AssistTackles = psBase.ParseToken(dataStream);
			SoloTackles = psBase.ParseToken(dataStream);
			Tackles = psBase.ParseToken(dataStream);
			Interceptions = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
			// Yard tokens go through ParseFloat and the short cast drops any fraction, so a parsed
			// 12.5 is stored as 12.
			InterceptionYards = (short)Utility.ParseFloat(psBase.ParseToken(dataStream));
			FumblesRecovered = (short)Utility.ParseInteger(psBase.ParseToken(dataStream));
			FumbleYardsGained = (short)Utility.ParseFloat(psBase.ParseToken(dataStream));
		}

		#region ISerializable Members
	
		public bool Serialize(BinaryWriter writer)
		{
			writer.Write(LastName);
			writer.Write(FirstName);
			writer.Write(Sacks);
			writer.Write(SackYards);
			writer.Write(AssistTackles);
			writer.Write(SoloTackles);
			writer.Write(Tackles);
			writer.Write(Interceptions);
			writer.Write(InterceptionYards);
			writer.Write(FumblesRecovered);
			writer.Write(FumbleYardsGained);
			return true;
		}
	
		/// <summary>
		/// Reads the same eleven fields in the order Serialize writes them: seven length-prefixed
		/// strings, then four 2-byte integers. Reordering either method breaks data already written
		/// in the other order.
		/// </summary>
		public bool Deserialize(BinaryReader reader , string version)
		{
			LastName = reader.ReadString();
			FirstName = reader.ReadString();
			Sacks = reader.ReadString();
			SackYards = reader.ReadString();
			AssistTackles = reader.ReadString();
			SoloTackles = reader.ReadString();
			Tackles = reader.ReadString();
			Interceptions = reader.ReadInt16();
			InterceptionYards = reader.ReadInt16();
			FumblesRecovered = reader.ReadInt16();
			FumbleYardsGained = reader.ReadInt16();

			return true;
		}
	
		#endregion		
	}
}
