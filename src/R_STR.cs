using System.Collections.Generic;
using System.IO;
using SimPe.Interfaces.Files;
using SimPe.Packages;

namespace LotExpander
{
  /// <summary>
  /// Reads a text list (STR# or CTSS): a 64 byte name, a u16 format, a u16 entry count, then
  /// the entries of all languages.
  /// </summary>
  public class R_STR
  {
    /// <summary>
    /// The values of the English (US) entries, in their order.
    /// </summary>
    List<string> EnglishStrings = new List<string>();

    public R_STR(GeneratableFile Package, IPackedFileDescriptor pfd)
    {
      BinaryReader r = SimPe.Helper.GetBinaryReader(Package.Read(pfd).UncompressedData);
      r.BaseStream.Seek(64, SeekOrigin.Begin);
      ushort uFormat = r.ReadUInt16();
      ushort uCount = r.ReadUInt16();

      for (int i = 0; i < uCount; i++)
      {
        // Only 0xFFFD entries carry a language byte; entries of the other formats count as English.
        byte uLanguage = (uFormat == 0xFFFD) ? r.ReadByte() : (byte)1;
        string sValue = ReadString(r);
        if (uFormat != 0xFFFF) // 0xFFFF holds single strings, the others value and description
        {
          ReadString(r);
        }
        if (uLanguage == 1)
        {
          EnglishStrings.Add(sValue);
        }
      }
    }

    /// <summary>
    /// Reads a NUL-terminated UTF-8 string.
    /// </summary>
    static string ReadString(BinaryReader r)
    {
      List<byte> bytes = new List<byte>();
      for (byte b = r.ReadByte(); b != 0; b = r.ReadByte())
      {
        bytes.Add(b);
      }
      return SimPe.Helper.ToString(bytes.ToArray());
    }

    /// <summary>
    /// The value of the i-th English string; "" when there is none.
    /// </summary>
    public string FindString(int i)
    {
      return (i < EnglishStrings.Count) ? EnglishStrings[i] : "";
    }
  }
}
