// Stand-in for the SimPe package library (no registry serves it): only the members that
// PrimaryForm and its checkers call, written from those callers.
using System.IO;
using System.Text;

namespace SimPe
{
  public static class Helper
  {
    /// <summary>
    /// Reads bytes as UTF-8 text.
    /// </summary>
    public static string ToString(byte[] data)
    {
      return Encoding.UTF8.GetString(data);
    }

    /// <summary>
    /// A little-endian reader over the data.
    /// </summary>
    public static BinaryReader GetBinaryReader(byte[] data)
    {
      return new BinaryReader(new MemoryStream(data));
    }
  }
}
