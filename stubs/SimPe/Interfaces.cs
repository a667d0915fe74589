// Stand-in for the SimPe package library (no registry serves it): only the members that
// PrimaryForm and its checkers call, written from those callers and shared/FORMATS.md.
namespace SimPe.Interfaces.Files
{
  /// <summary>
  /// Names one resource of a package by its type, group, instance and second instance.
  /// </summary>
  public interface IPackedFileDescriptor
  {
    uint Type { get; }
    uint SubType { get; }
    uint Group { get; }
    uint Instance { get; }
  }

  /// <summary>
  /// The data of one resource, decompressed.
  /// </summary>
  public interface IPackedFile
  {
    byte[] UncompressedData { get; }
  }
}
