using System.IO;
using SimPe.Interfaces.Files;

namespace LotExpander
{
  /// <summary>
  /// Checks the memories in the neighborhood resource (0x4E474248): "NGBH", u32 version, u32 0,
  /// u32 height, u32 width, the terrain name and a second name (u32 length + text), 28 reserved
  /// bytes, the global slot (no ID), then the lots, families and sims sections, each a u32 count
  /// and slots. A slot is u32 ID, from version 0xBE a u32 slot version, then two lists, each a
  /// u32 count and items.
  /// </summary>
  public class R_NGBH
  {
    const uint NeighborhoodType = 0x4E474248;

    /// <summary>
    /// Flag of an item that is a memory.
    /// </summary>
    const ushort MemoryFlag = 2;

    PrimaryForm form;

    uint uVersion;

    /// <summary>
    /// Slots and memories dropped from the resource being read.
    /// </summary>
    int iDropped;

    public R_NGBH(PrimaryForm form)
    {
      this.form = form;
    }

    /// <summary>
    /// Lists the memories of sims that don't exist and the memories owned by or about sims that
    /// don't exist, and with DisplayAllMemories every other memory too; on a removal run the
    /// listed memories are dropped.
    /// </summary>
    /// <returns>true when the package was changed</returns>
    public bool CheckAllMemories(bool bRemoveUnknown)
    {
      bool bChanged = false;
      int iFound = 0;
      form.AddToList("Memories:");

      foreach (IPackedFileDescriptor pfd in form.NBPack.FindFiles(NeighborhoodType))
      {
        byte[] data = form.NBPack.Read(pfd).UncompressedData;
        BinaryReader r = SimPe.Helper.GetBinaryReader(data);
        MemoryStream ms = new MemoryStream();
        BinaryWriter w = new BinaryWriter(ms);
        iDropped = 0;

        r.ReadUInt32(); // "NGBH"
        uVersion = r.ReadUInt32();
        r.ReadBytes(12); // 0, height, width
        r.ReadBytes(r.ReadInt32()); // terrain name
        r.ReadBytes(r.ReadInt32()); // second name
        r.ReadBytes(28);
        ReadSlotBody(r, null, null); // global slot
        for (int iSection = 0; iSection < 2; iSection++) // lots, families
        {
          for (uint uSlots = r.ReadUInt32(); uSlots > 0; uSlots--)
          {
            r.ReadUInt32(); // ID
            ReadSlotBody(r, null, null);
          }
        }

        // The sims section: everything before it is kept as it was read.
        w.Write(data, 0, (int)r.BaseStream.Position);
        uint uSims = r.ReadUInt32();
        uint uKeptSims = 0;
        long lSimCount = ms.Position;
        w.Write(uSims);
        form.IncreaseWorkload((int)uSims);
        for (uint i = 0; i < uSims; i++)
        {
          uint uSim = r.ReadUInt32();
          if (form.SimNameFromInstance.ContainsKey(uSim))
          {
            uKeptSims++;
            w.Write(uSim);
            ReadSlotBody(r, w, form.SimNameFromInstance[uSim]);
          }
          else
          {
            form.AddToList(string.Format("  {0}Memories of unknown sim 0x{1:X4}", form.Fixed, uSim));
            iDropped++;
            ReadSlotBody(r, null, null);
          }
          form.MadeProgress();
        }
        w.Write(r.ReadBytes(data.Length - (int)r.BaseStream.Position));
        ms.Position = lSimCount;
        w.Write(uKeptSims);

        iFound += iDropped;
        if (bRemoveUnknown && (iDropped > 0))
        {
          form.NBPack.Replace(pfd, ms.ToArray());
          bChanged = true;
        }
      }

      if (iFound == 0)
      {
        form.AddToList("  No memories of or about unknown sims found");
      }
      return bChanged;
    }

    /// <summary>
    /// Reads a slot after its ID. With a writer, the slot of sim sSim is checked and written
    /// without the memories owned by or about sims that don't exist.
    /// </summary>
    void ReadSlotBody(BinaryReader r, BinaryWriter w, string sSim)
    {
      if (uVersion >= 0xBE)
      {
        uint uSlotVersion = r.ReadUInt32();
        if (w != null)
        {
          w.Write(uSlotVersion);
        }
      }
      for (int iList = 0; iList < 2; iList++)
      {
        uint uItems = r.ReadUInt32();
        MemoryStream kept = new MemoryStream();
        uint uKept = 0;
        for (uint i = 0; i < uItems; i++)
        {
          long lStart = r.BaseStream.Position;
          uint uGUID = r.ReadUInt32();
          ushort uFlags = r.ReadUInt16();
          r.ReadBytes(((uVersion >= 0xC2) ? 2 : 0) + ((uVersion >= 0xBE) ? 4 : 0) +
                      ((uVersion >= 0xCB) ? 2 : 0)); // flags2, inventory number, ?
          ushort[] words = new ushort[r.ReadUInt32()];
          for (int j = 0; j < words.Length; j++)
          {
            words[j] = r.ReadUInt16();
          }
          int iLength = (int)(r.BaseStream.Position - lStart);
          r.BaseStream.Position = lStart;
          byte[] item = r.ReadBytes(iLength);

          if ((w == null) || ((uFlags & MemoryFlag) == 0) || CheckMemory(sSim, uGUID, words))
          {
            kept.Write(item, 0, item.Length);
            uKept++;
          }
        }
        if (w != null)
        {
          w.Write(uKept);
          w.Write(kept.ToArray());
        }
      }
    }

    /// <summary>
    /// Memory words: 4 owner neighbor ID, 5 and 6 subject GUID, 12 subject neighbor ID.
    /// </summary>
    /// <returns>false, after listing it, for a memory owned by or about a sim that doesn't exist</returns>
    bool CheckMemory(string sSim, uint uGUID, ushort[] words)
    {
      uint uOwner = Word(words, 4);
      uint uSubjectGUID = Word(words, 5) | (Word(words, 6) << 16);
      uint uSubject = Word(words, 12);
      if ((uSubject == 0) && form.SimInstanceFromID.ContainsKey(uSubjectGUID))
      {
        uSubject = form.SimInstanceFromID[uSubjectGUID];
      }

      string sProblem = null;
      if (!form.SimNameFromInstance.ContainsKey(uOwner))
      {
        sProblem = string.Format("of unknown sim 0x{0:X4}", uOwner);
      }
      else if ((uSubject != 0) && !form.SimNameFromInstance.ContainsKey(uSubject))
      {
        sProblem = string.Format("about unknown sim 0x{0:X4}", uSubject);
      }

      if (sProblem != null)
      {
        form.AddToList(string.Format("  {0}{1}: memory 0x{2:X8} {3}", form.Fixed, sSim, uGUID, sProblem));
        iDropped++;
        return false;
      }
      if (form.DisplayAllMemories)
      {
        string sSubject = (uSubject != 0) ? form.SimNameFromInstance[uSubject]
                                          : string.Format("0x{0:X8}", uSubjectGUID);
        form.AddToList(string.Format("  {0}: memory 0x{1:X8} of {2} about {3}",
                                     sSim, uGUID, form.SimNameFromInstance[uOwner], sSubject));
      }
      return true;
    }

    static uint Word(ushort[] words, int i)
    {
      return (i < words.Length) ? words[i] : 0u;
    }
  }
}
