// Stand-in for the SimPe package library (no registry serves it): only the members that
// PrimaryForm and its checkers call, written from those callers. It reads and rebuilds
// Sims 2 DBPF packages as shared/FORMATS.md sections 1 and 2 describe them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using SimPe.Interfaces.Files;

namespace SimPe.Packages
{
  /// <summary>
  /// A DBPF package read whole into memory; changes stay pending until Build.
  /// </summary>
  public class GeneratableFile
  {
    /// <summary>
    /// The directory of compressed resources.
    /// </summary>
    const uint DIRType = 0xE86B1EEF;

    class PackedFileDescriptor : IPackedFileDescriptor
    {
      public uint Type { get; set; }
      public uint SubType { get; set; }
      public uint Group { get; set; }
      public uint Instance { get; set; }
      public int Offset;
      public int Size;
      public bool Compressed;
      public byte[] PendingData;
      public bool PendingRemoval;
    }

    class PackedFile : IPackedFile
    {
      public byte[] UncompressedData { get; set; }
    }

    byte[] data;
    bool bIndex71;
    List<PackedFileDescriptor> index = new List<PackedFileDescriptor>();

    public string FileName { get; private set; }

    /// <summary>
    /// Reads a package; null when the file is not a readable DBPF package.
    /// </summary>
    public static GeneratableFile LoadFromFile(string sFileName)
    {
      GeneratableFile package = new GeneratableFile();
      package.FileName = sFileName;
      package.data = File.ReadAllBytes(sFileName);
      try
      {
        BinaryReader r = Helper.GetBinaryReader(package.data);
        if (Encoding.ASCII.GetString(r.ReadBytes(4)) != "DBPF")
        {
          return null;
        }
        r.BaseStream.Seek(8, SeekOrigin.Begin);
        uint uMinor = r.ReadUInt32();
        r.BaseStream.Seek(36, SeekOrigin.Begin);
        uint uCount = r.ReadUInt32();
        uint uOffset = r.ReadUInt32();
        r.BaseStream.Seek(60, SeekOrigin.Begin);
        package.bIndex71 = (uMinor >= 1) && (r.ReadUInt32() == 2);

        r.BaseStream.Seek(uOffset, SeekOrigin.Begin);
        for (uint i = 0; i < uCount; i++)
        {
          PackedFileDescriptor pfd = new PackedFileDescriptor();
          pfd.Type = r.ReadUInt32();
          pfd.Group = r.ReadUInt32();
          pfd.Instance = r.ReadUInt32();
          pfd.SubType = package.bIndex71 ? r.ReadUInt32() : 0;
          pfd.Offset = r.ReadInt32();
          pfd.Size = r.ReadInt32();
          package.index.Add(pfd);
        }
        package.MarkCompressed();
      }
      catch (EndOfStreamException)
      {
        return null;
      }
      return package;
    }

    /// <summary>
    /// A resource is compressed when the DIR lists it and its data starts with the QFS signature.
    /// </summary>
    void MarkCompressed()
    {
      foreach (IPackedFileDescriptor dir in FindFiles(DIRType))
      {
        BinaryReader r = Helper.GetBinaryReader(Read(dir).UncompressedData);
        int iEntrySize = bIndex71 ? 20 : 16;
        for (long n = r.BaseStream.Length / iEntrySize; n > 0; n--)
        {
          uint uType = r.ReadUInt32(), uGroup = r.ReadUInt32(), uInstance = r.ReadUInt32();
          uint uSubType = bIndex71 ? r.ReadUInt32() : 0;
          r.ReadUInt32(); // uncompressed size
          PackedFileDescriptor pfd = (PackedFileDescriptor)FindFile(uType, uSubType, uGroup, uInstance);
          if ((pfd != null) && (pfd.Size > 9) && (pfd.Offset + 6 <= data.Length) &&
              (data[pfd.Offset + 4] == 0x10) && (data[pfd.Offset + 5] == 0xFB))
          {
            pfd.Compressed = true;
          }
        }
      }
    }

    /// <summary>
    /// The first resource with this type, second instance, group and instance; null when absent.
    /// </summary>
    public IPackedFileDescriptor FindFile(uint uType, uint uSubType, uint uGroup, uint uInstance)
    {
      return index.Find(pfd => !pfd.PendingRemoval && pfd.Type == uType && pfd.SubType == uSubType
                               && pfd.Group == uGroup && pfd.Instance == uInstance);
    }

    /// <summary>
    /// Every resource of this type; empty when there is none.
    /// </summary>
    public IPackedFileDescriptor[] FindFiles(uint uType)
    {
      return index.FindAll(pfd => !pfd.PendingRemoval && pfd.Type == uType).ToArray();
    }

    /// <summary>
    /// The resource's data, with its pending change applied.
    /// </summary>
    public IPackedFile Read(IPackedFileDescriptor descriptor)
    {
      PackedFileDescriptor pfd = (PackedFileDescriptor)descriptor;
      PackedFile pf = new PackedFile();
      pf.UncompressedData = pfd.PendingData;
      if (pf.UncompressedData == null)
      {
        byte[] raw = new byte[pfd.Size];
        Array.Copy(data, pfd.Offset, raw, 0, pfd.Size);
        pf.UncompressedData = pfd.Compressed ? Decompress(raw) : raw;
      }
      return pf;
    }

    /// <summary>
    /// Replaces the resource's data; pending until Build.
    /// </summary>
    public void Replace(IPackedFileDescriptor pfd, byte[] newData)
    {
      ((PackedFileDescriptor)pfd).PendingData = newData;
    }

    /// <summary>
    /// Removes the resource; pending until Build.
    /// </summary>
    public void Remove(IPackedFileDescriptor pfd)
    {
      ((PackedFileDescriptor)pfd).PendingRemoval = true;
    }

    /// <summary>
    /// Drops all pending changes.
    /// </summary>
    public void ForgetUpdate()
    {
      foreach (PackedFileDescriptor pfd in index)
      {
        pfd.PendingData = null;
        pfd.PendingRemoval = false;
      }
    }

    public void Close()
    {
      Close(false);
    }

    /// <summary>
    /// No file is held open, so closing only lets go of what was read.
    /// </summary>
    public void Close(bool bTotal)
    {
      data = null;
      index.Clear();
    }

    /// <summary>
    /// The whole package with its pending changes: every resource written uncompressed, so the
    /// DIR is dropped, and no holes.
    /// </summary>
    public MemoryStream Build()
    {
      MemoryStream ms = new MemoryStream();
      BinaryWriter w = new BinaryWriter(ms);
      w.Write(data, 0, 96);
      List<PackedFileDescriptor> kept = index.FindAll(pfd => !pfd.PendingRemoval && pfd.Type != DIRType);
      List<int> offsets = new List<int>();
      List<int> sizes = new List<int>();
      foreach (PackedFileDescriptor pfd in kept)
      {
        byte[] resource = Read(pfd).UncompressedData;
        offsets.Add((int)ms.Position);
        sizes.Add(resource.Length);
        w.Write(resource);
      }
      long lIndexOffset = ms.Position;
      for (int i = 0; i < kept.Count; i++)
      {
        w.Write(kept[i].Type);
        w.Write(kept[i].Group);
        w.Write(kept[i].Instance);
        if (bIndex71)
        {
          w.Write(kept[i].SubType);
        }
        w.Write(offsets[i]);
        w.Write(sizes[i]);
      }
      long lIndexSize = ms.Position - lIndexOffset;
      ms.Seek(36, SeekOrigin.Begin);
      w.Write((uint)kept.Count);
      w.Write((uint)lIndexOffset);
      w.Write((uint)lIndexSize);
      w.Write(0L); // no holes
      w.Write(0);
      ms.Seek(0, SeekOrigin.End);
      return ms;
    }

    /// <summary>
    /// QFS/RefPack: a 9 byte header, then steps of literals and copies from the output.
    /// </summary>
    static byte[] Decompress(byte[] src)
    {
      byte[] dst = new byte[(src[6] << 16) | (src[7] << 8) | src[8]];
      int s = 9, d = 0;
      while ((s < src.Length) && (d < dst.Length))
      {
        int b0 = src[s], iPlain, iCopy = 0, iDistance = 0;
        if (b0 < 0x80)
        {
          iPlain = b0 & 3;
          iCopy = ((b0 >> 2) & 7) + 3;
          iDistance = ((b0 & 0x60) << 3) + src[s + 1] + 1;
          s += 2;
        }
        else if (b0 < 0xC0)
        {
          iPlain = src[s + 1] >> 6;
          iCopy = (b0 & 0x3F) + 4;
          iDistance = ((src[s + 1] & 0x3F) << 8) + src[s + 2] + 1;
          s += 3;
        }
        else if (b0 < 0xE0)
        {
          iPlain = b0 & 3;
          iCopy = ((b0 & 0x0C) << 6) + src[s + 3] + 5;
          iDistance = ((b0 & 0x10) << 12) + (src[s + 1] << 8) + src[s + 2] + 1;
          s += 4;
        }
        else
        {
          iPlain = (b0 < 0xFC) ? ((b0 & 0x1F) << 2) + 4 : b0 & 3;
          s += 1;
        }
        Array.Copy(src, s, dst, d, iPlain);
        s += iPlain;
        d += iPlain;
        for (int i = 0; i < iCopy; i++, d++)
        {
          dst[d] = dst[d - iDistance];
        }
        if (b0 >= 0xFC)
        {
          break;
        }
      }
      return dst;
    }
  }
}
