/*
 * Persists the shared Utility.States list as a count followed by each StateIdentifier; loading
 * appends to the list rather than replacing it, and skips any entry whose Deserialize reports
 * false.
 */
using System;
using System.IO;

using RalleNix.Interfaces;

namespace RalleNix.Miscellaneous
{
	public class StateCodeCache : ISerializable
	{
		public bool Serialize(BinaryWriter writer)
		{
			writer.Write(Utility.States.Count);
			for (int k = 0; k < Utility.States.Count; ++k)
			{
				Utility.States[k].Serialize(writer);
			}

			return true;
		}

		public bool Deserialize(BinaryReader reader, string version)
		{
			int size = reader.ReadInt32();
			for (int k = 0; k < size; ++k)
			{
				StateIdentifier stateId = new StateIdentifier();
				if (stateId.Deserialize(reader, version))
				{
					Utility.States.Add(stateId);
				}
			}

			return true;
		}
	}
}
