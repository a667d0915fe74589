using System.IO;
using SimPe.Interfaces.Files;

namespace LotExpander
{
  /// <summary>
  /// Checks the Family Ties (0x8C870743): u32 version, u32 sim count, then per sim its u16
  /// neighbor ID, a u32, a u32 tie count and the ties, each a u32 type and the other sim's u16
  /// neighbor ID.
  /// </summary>
  public class R_FAMT
  {
    const uint FamilyTiesType = 0x8C870743;

    /// <summary>
    /// What the other sim of a tie is, by tie type.
    /// </summary>
    static readonly string[] TieNames = { "parent", "parent", "spouse", "sibling", "child" };

    PrimaryForm form;

    public R_FAMT(PrimaryForm form)
    {
      this.form = form;
    }

    /// <summary>
    /// Lists the family ties of and to sims that don't exist; on a removal run they are dropped.
    /// </summary>
    /// <returns>true when the package was changed</returns>
    public bool CheckAllFamilyTies(bool bRemoveUnknown)
    {
      bool bChanged = false;
      int iFound = 0;
      form.AddToList("Family Ties:");

      foreach (IPackedFileDescriptor pfd in form.NBPack.FindFiles(FamilyTiesType))
      {
        byte[] data = form.NBPack.Read(pfd).UncompressedData;
        BinaryReader r = SimPe.Helper.GetBinaryReader(data);
        MemoryStream ms = new MemoryStream();
        BinaryWriter w = new BinaryWriter(ms);
        int iDropped = 0;

        w.Write(r.ReadUInt32()); // version
        uint uSims = r.ReadUInt32();
        uint uKeptSims = 0;
        w.Write(uSims);
        form.IncreaseWorkload((int)uSims);

        for (uint i = 0; i < uSims; i++)
        {
          ushort uSim = r.ReadUInt16();
          uint uFlag = r.ReadUInt32();
          uint uTies = r.ReadUInt32();
          if (!form.SimNameFromInstance.ContainsKey(uSim))
          {
            form.AddToList(string.Format("  {0}Family ties of unknown sim 0x{1:X4}",
                                         form.Fixed, uSim));
            r.ReadBytes(6 * (int)uTies);
            iDropped++;
          }
          else
          {
            uKeptSims++;
            w.Write(uSim);
            w.Write(uFlag);
            long lTieCount = ms.Position;
            uint uKeptTies = 0;
            w.Write(uTies);
            for (uint j = 0; j < uTies; j++)
            {
              uint uType = r.ReadUInt32();
              ushort uOther = r.ReadUInt16();
              if (form.SimNameFromInstance.ContainsKey(uOther))
              {
                uKeptTies++;
                w.Write(uType);
                w.Write(uOther);
              }
              else
              {
                string sTie = (uType < TieNames.Length) ? TieNames[uType] : "type " + uType;
                form.AddToList(string.Format("  {0}{1}: tie to unknown {2} 0x{3:X4}",
                                             form.Fixed, form.SimNameFromInstance[uSim], sTie, uOther));
                iDropped++;
              }
            }
            ms.Position = lTieCount;
            w.Write(uKeptTies);
            ms.Seek(0, SeekOrigin.End);
          }
          form.MadeProgress();
        }
        w.Write(r.ReadBytes(data.Length - (int)r.BaseStream.Position));
        ms.Position = 4;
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
        form.AddToList("  No family ties of or to unknown sims found");
      }
      return bChanged;
    }
  }
}
