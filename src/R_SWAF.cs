using System.IO;
using SimPe.Interfaces.Files;

namespace LotExpander
{
  /// <summary>
  /// Checks the Wants and Fears (0xCD95548E), one resource per sim, whose instance is the sim's
  /// neighbor ID: u32 version; from version 3 a u32 lifetime flag and, if set, one item; from
  /// version 2 a u32 want slot count; u32 want count and wants; from version 2 a u32 fear slot
  /// count; u32 fear count and fears; from version 4 u16 locks; then the history: u32 version,
  /// i32 clock, u32 entry count, each entry a u32 want GUID, u32 item count and items.
  /// </summary>
  public class R_SWAF
  {
    const uint WantsAndFearsType = 0xCD95548E;

    /// <summary>
    /// Subject type of an item whose subject is a sim's neighbor ID.
    /// </summary>
    const byte SubjectSim = 1;

    PrimaryForm form;

    /// <summary>
    /// Items dropped from the resource being read.
    /// </summary>
    int iDropped;

    public R_SWAF(PrimaryForm form)
    {
      this.form = form;
    }

    /// <summary>
    /// Lists the wants and fears of sims that don't exist, and the items of other sims about
    /// sims that don't exist; on a removal run they are removed.
    /// </summary>
    /// <returns>true when the package was changed</returns>
    public bool CheckAllSimWantsAndFears(bool bRemoveUnknown)
    {
      bool bChanged = false;
      int iFound = 0;
      form.AddToList("Wants and Fears:");

      IPackedFileDescriptor[] aWantsAndFears = form.NBPack.FindFiles(WantsAndFearsType);
      form.IncreaseWorkload(aWantsAndFears.Length);
      foreach (IPackedFileDescriptor pfd in aWantsAndFears)
      {
        if (!form.SimNameFromInstance.ContainsKey(pfd.Instance))
        {
          form.AddToList(string.Format("  {0}Wants and fears of unknown sim 0x{1:X4}",
                                       form.Fixed, pfd.Instance));
          iFound++;
          if (bRemoveUnknown)
          {
            form.NBPack.Remove(pfd);
            bChanged = true;
          }
        }
        else
        {
          byte[] data = CheckItems(form.NBPack.Read(pfd).UncompressedData,
                                   form.SimNameFromInstance[pfd.Instance]);
          iFound += iDropped;
          if (bRemoveUnknown && (iDropped > 0))
          {
            form.NBPack.Replace(pfd, data);
            bChanged = true;
          }
        }
        form.MadeProgress();
      }

      if (iFound == 0)
      {
        form.AddToList("  No wants or fears of or about unknown sims found");
      }
      return bChanged;
    }

    /// <summary>
    /// Lists the items about sims that don't exist and returns the resource without them.
    /// </summary>
    byte[] CheckItems(byte[] data, string sOwner)
    {
      BinaryReader r = SimPe.Helper.GetBinaryReader(data);
      MemoryStream ms = new MemoryStream();
      BinaryWriter w = new BinaryWriter(ms);
      iDropped = 0;

      uint uVersion = r.ReadUInt32();
      w.Write(uVersion);
      if (uVersion >= 3)
      {
        // The lifetime flag is written as the number of lifetime wants kept.
        CopyItems(r, w, (r.ReadUInt32() != 0) ? 1u : 0u, "lifetime want", sOwner);
      }
      if (uVersion >= 2)
      {
        w.Write(r.ReadUInt32()); // want slots
      }
      CopyItems(r, w, r.ReadUInt32(), "want", sOwner);
      if (uVersion >= 2)
      {
        w.Write(r.ReadUInt32()); // fear slots
      }
      CopyItems(r, w, r.ReadUInt32(), "fear", sOwner);
      if (uVersion >= 4)
      {
        w.Write(r.ReadUInt16()); // locks
      }

      w.Write(r.ReadUInt32()); // history version
      w.Write(r.ReadInt32()); // clock
      uint uEntries = r.ReadUInt32();
      w.Write(uEntries);
      for (uint i = 0; i < uEntries; i++)
      {
        w.Write(r.ReadUInt32()); // want GUID
        CopyItems(r, w, r.ReadUInt32(), "history item", sOwner);
      }
      w.Write(r.ReadBytes(data.Length - (int)r.BaseStream.Position)); // stale bytes stay
      return ms.ToArray();
    }

    /// <summary>
    /// Writes the count of the items kept, then those items; lists the others.
    /// </summary>
    void CopyItems(BinaryReader r, BinaryWriter w, uint uCount, string sKind, string sOwner)
    {
      MemoryStream kept = new MemoryStream();
      uint uKept = 0;
      for (uint i = 0; i < uCount; i++)
      {
        long lStart = r.BaseStream.Position;
        int iSubjectSim = ReadItem(r);
        int iLength = (int)(r.BaseStream.Position - lStart);
        r.BaseStream.Position = lStart;
        byte[] item = r.ReadBytes(iLength);

        if ((iSubjectSim >= 0) && !form.SimNameFromInstance.ContainsKey((uint)iSubjectSim))
        {
          form.AddToList(string.Format("  {0}{1}: {2} about unknown sim 0x{3:X4}",
                                       form.Fixed, sOwner, sKind, iSubjectSim));
          iDropped++;
        }
        else
        {
          kept.Write(item, 0, item.Length);
          uKept++;
        }
      }
      w.Write(uKept);
      w.Write(kept.ToArray());
    }

    /// <summary>
    /// Reads one item: u32 version, u16 owner, u32 want GUID, u8 subject type and its value,
    /// then the fields that the item's version holds.
    /// </summary>
    /// <returns>the neighbor ID of the sim that the item is about, or -1</returns>
    static int ReadItem(BinaryReader r)
    {
      int iSubjectSim = -1;
      uint uVersion = r.ReadUInt32();
      r.ReadUInt16(); // owner
      r.ReadUInt32(); // want GUID
      byte uSubjectType = r.ReadByte();
      switch (uSubjectType)
      {
        case SubjectSim:
          iSubjectSim = r.ReadUInt16();
          break;
        case 4: // skill
          r.ReadUInt16();
          break;
        case 2: // GUID
        case 5: // career
          r.ReadUInt32();
          break;
        case 3: // category
          if (uVersion > 1)
          {
            r.ReadUInt32();
          }
          break;
        case 6: // BV
          r.ReadBytes((uVersion < 10) ? 2 : 4);
          break;
      }
      uint uExtraAfter = (uSubjectType == 0) ? 6u : (uSubjectType == SubjectSim) ? 7u : 2u;
      if (uVersion > uExtraAfter)
      {
        r.ReadUInt16(); // extra
      }
      r.ReadUInt32(); // time
      if (uVersion >= 6)
      {
        r.ReadUInt32(); // score
      }
      if (uVersion >= 9)
      {
        r.ReadUInt32(); // influence
      }
      if (uVersion >= 5)
      {
        r.ReadByte(); // flags
      }
      return iSubjectSim;
    }
  }
}
