/*
 * Pairs a language name with its code. ToString shows the name, Equals accepts either string, and
 * serialization writes the name, then the code.
 */
using System;
using RalleNix.Interfaces;
using System.IO;

namespace RalleNix.Miscellaneous
{
	public class LanguageCode : ISerializable
	{
		public string Language = string.Empty;
		public string Code = string.Empty;

		public LanguageCode()
		{
		}

		/// <summary>
		/// Takes the code first and the language second, the reverse of the order Serialize writes
		/// them.
		/// </summary>
		public LanguageCode(string Code, string Language)
		{
			this.Language = Language;
			this.Code = Code;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			if (this.Language.Equals(obj))
			{
				return true;
			}
			if (this.Code.Equals(obj))
			{
				return true;
			}
			return false;
		}

		public override string ToString()
		{
			return Language;
		}

		#region ISerializable Members

		public bool Serialize(System.IO.BinaryWriter writer)
		{
			writer.Write(Language);
			writer.Write(Code);

			return true;
		}

		public bool Deserialize(System.IO.BinaryReader reader, string version)
		{
			Language = reader.ReadString();
			Code = reader.ReadString();
			return true;
		}

		#endregion
	}
}
