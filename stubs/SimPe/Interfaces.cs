// Stand-in for the SimPe package library (no registry serves it): only the members that
// PrimaryForm and its checkers call, written from those callers and shared/FORMATS.md.
namespace SimPe.Interfaces.Files
{
  /// <summary>
  /// Names one resource of a package; its callers read only the instance.
  /// </summary>
  public interface IPackedFileDescriptor
  {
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
