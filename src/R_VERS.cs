using System;
using System.IO;
using SimPe.Interfaces.Files;
using SimPe.Packages;

namespace LotExpander
{
  /// <summary>
  /// Reads the version property set (0xEBFEE342): u32 id, u16 version, u32 count, then items of
  /// u32 type, u32 name length + name, value. Its string item "0" names the game that wrote it.
  /// </summary>
  public class R_VERS
  {
    const uint StringType = 0x0B8BEA18;
    const uint BoolType = 0xCBA908E1;

    /// <summary>
    /// The name of the game that wrote the neighborhood.
    /// </summary>
    public string VersionString { get; private set; }

    /// <summary>
    /// The index of VersionString in the known names, or their count for a newer game.
    /// </summary>
    public uint VersionNumber { get; private set; }

    public R_VERS(GeneratableFile Package, IPackedFileDescriptor pfd, string[] sVersionStrings)
    {
      VersionString = "";
      BinaryReader r = SimPe.Helper.GetBinaryReader(Package.Read(pfd).UncompressedData);
      r.ReadUInt32(); // id
      r.ReadUInt16(); // version
      uint uCount = r.ReadUInt32();

      for (uint i = 0; i < uCount; i++)
      {
        uint uType = r.ReadUInt32();
        string sName = SimPe.Helper.ToString(r.ReadBytes(r.ReadInt32()));
        if (uType == StringType)
        {
          string sValue = SimPe.Helper.ToString(r.ReadBytes(r.ReadInt32()));
          if (sName == "0")
          {
            VersionString = sValue;
            break;
          }
        }
        else if (uType == BoolType)
        {
          r.ReadByte();
        }
        else // uint, int and float values
        {
          r.ReadUInt32();
        }
      }

      int iIndex = Array.IndexOf(sVersionStrings, VersionString);
      VersionNumber = (uint)((iIndex < 0) ? sVersionStrings.Length : iIndex);
    }
  }
}
