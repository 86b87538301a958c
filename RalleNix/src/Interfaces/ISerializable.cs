using System;
using System.IO;

namespace RalleNix.Interfaces
{
    /// <summary>
    /// Binary persistence used by CacheFileTool. Serialize writes the fields after the version
    /// string and Deserialize reads them back in the same order, given the stored version; both
    /// return false on failure.
    /// </summary>
    public interface ISerializable
    {
        bool Serialize(BinaryWriter writer);
        bool Deserialize(BinaryReader reader, string version);
    }
}
