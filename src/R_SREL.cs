using SimPe.Interfaces.Files;

namespace LotExpander
{
  /// <summary>
  /// Checks the Sim Relations (0xCC364C2A), one resource per relation, whose instance holds the
  /// owner's neighbor ID in its high 16 bits and the other sim's in its low 16 bits.
  /// </summary>
  public class R_SREL
  {
    const uint SimRelationsType = 0xCC364C2A;

    PrimaryForm form;

    public R_SREL(PrimaryForm form)
    {
      this.form = form;
    }

    /// <summary>
    /// Lists the relations of or with sims that don't exist, and the relations of a sim with
    /// itself unless those count as valid; on a removal run they are removed.
    /// </summary>
    /// <returns>true when the package was changed</returns>
    public bool CheckAllSimRelations(bool bRemoveUnknown)
    {
      bool bChanged = false;
      int iFound = 0;
      form.AddToList("Sim Relations:");

      IPackedFileDescriptor[] aRelations = form.NBPack.FindFiles(SimRelationsType);
      form.IncreaseWorkload(aRelations.Length);
      foreach (IPackedFileDescriptor pfd in aRelations)
      {
        uint uOwner = pfd.Instance >> 16;
        uint uOther = pfd.Instance & 0xFFFF;
        bool bOwnerValid = form.SimNameFromInstance.ContainsKey(uOwner);
        bool bOtherValid = form.SimNameFromInstance.ContainsKey(uOther);

        string sProblem = null;
        if (!bOwnerValid && !bOtherValid)
        {
          sProblem = string.Format("Relation of unknown sim 0x{0:X4} with unknown sim 0x{1:X4}",
                                   uOwner, uOther);
        }
        else if (!bOwnerValid)
        {
          sProblem = string.Format("Relation of unknown sim 0x{0:X4} with {1}",
                                   uOwner, form.SimNameFromInstance[uOther]);
        }
        else if (!bOtherValid)
        {
          sProblem = string.Format("{0}: relation with unknown sim 0x{1:X4}",
                                   form.SimNameFromInstance[uOwner], uOther);
        }
        else if ((uOwner == uOther) && !form.SelfRelationsValid)
        {
          sProblem = string.Format("{0}: relation with itself", form.SimNameFromInstance[uOwner]);
        }

        if (sProblem != null)
        {
          form.AddToList("  " + form.Fixed + sProblem);
          iFound++;
          if (bRemoveUnknown)
          {
            form.NBPack.Remove(pfd);
            bChanged = true;
          }
        }
        form.MadeProgress();
      }

      if (iFound == 0)
      {
        form.AddToList("  No relations of or with unknown sims found");
      }
      return bChanged;
    }
  }
}
