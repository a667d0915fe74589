using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using LotExpander;

namespace NeighborhoodChecker.Tests
{
  /// <summary>
  /// Writes small Sims 2 packages (shared/FORMATS.md) and drives a PrimaryForm through its own
  /// handlers. The neighborhood N001 "Pleasantview" has sims 1 (Ann) and 2 (Bob); sim 7 is gone
  /// but still named in its family ties, relations, wants and fears, and memories.
  /// </summary>
  static class TestHood
  {
    public const uint CTSS = 0x43545353, VERS = 0xEBFEE342, SDSC = 0xAACE2EFB, OBJD = 0x4F424A44;
    public const uint FAMT = 0x8C870743, SREL = 0xCC364C2A, SWAF = 0xCD95548E, NGBH = 0x4E474248;
    public const string Ann = "0x0001 Ann Smith", Bob = "0x0002 Bob Smith";

    /// <summary>
    /// The tests' registry entries go to a registry of their own, never to the machine's.
    /// </summary>
    static TestHood()
    {
      Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH",
                                         Path.Combine(Path.GetTempPath(), "hoodchecker-registry"));
    }

    /// <summary>
    /// A new folder name in the temporary folder.
    /// </summary>
    public static string NewFolder()
    {
      return Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    }

    static byte[] Bytes(Action<BinaryWriter> write)
    {
      MemoryStream ms = new MemoryStream();
      write(new BinaryWriter(ms));
      return ms.ToArray();
    }

    /// <summary>
    /// A DBPF 1.0 package with a 7.0 index; every resource is in group 0xFFFFFFFF.
    /// </summary>
    public static byte[] Package(params (uint Type, uint Instance, byte[] Data)[] resources)
    {
      return Bytes(w =>
      {
        w.Write(Encoding.ASCII.GetBytes("DBPF"));
        w.Write(1);
        w.Write(new byte[24]);
        w.Write(7);
        w.Write(resources.Length);
        w.Write(96 + resources.Sum(res => res.Data.Length));
        w.Write(20 * resources.Length);
        w.Write(new byte[48]);
        int offset = 96;
        foreach (var res in resources)
        {
          w.Write(res.Data);
        }
        foreach (var res in resources)
        {
          w.Write(res.Type);
          w.Write(0xFFFFFFFF);
          w.Write(res.Instance);
          w.Write(offset);
          w.Write(res.Data.Length);
          offset += res.Data.Length;
        }
      });
    }

    public static byte[] Ctss(params string[] english)
    {
      return Bytes(w =>
      {
        w.Write(new byte[64]);
        w.Write((ushort)0xFFFD);
        w.Write((ushort)english.Length);
        foreach (string s in english)
        {
          w.Write((byte)1);
          w.Write(Encoding.UTF8.GetBytes(s + "\0\0"));
        }
      });
    }

    public static byte[] Vers(string game)
    {
      return Bytes(w =>
      {
        w.Write(0xCBE750E0);
        w.Write((ushort)2);
        w.Write(2);
        w.Write(0xEB61E4F7); // "2" = 1
        w.Write(1);
        w.Write((byte)'2');
        w.Write(1);
        w.Write(0x0B8BEA18); // "0" = game
        w.Write(1);
        w.Write((byte)'0');
        w.Write(game.Length);
        w.Write(Encoding.UTF8.GetBytes(game));
      });
    }

    /// <summary>
    /// Version 0x20, whose SimID stands at 354.
    /// </summary>
    public static byte[] Sdsc(uint simID)
    {
      return Bytes(w => { w.Write(0x70); w.Write(0x20); w.Write(new byte[346]); w.Write(simID); });
    }

    public static byte[] Famt(params (ushort Sim, (uint Type, ushort Other)[] Ties)[] sims)
    {
      return Bytes(w =>
      {
        w.Write(1);
        w.Write(sims.Length);
        foreach (var sim in sims)
        {
          w.Write(sim.Sim);
          w.Write(1);
          w.Write(sim.Ties.Length);
          foreach (var tie in sim.Ties)
          {
            w.Write(tie.Type);
            w.Write(tie.Other);
          }
        }
      });
    }

    /// <summary>
    /// A version 10 want of owner about sim subject.
    /// </summary>
    public static byte[] Want(ushort owner, ushort subject)
    {
      return Bytes(w =>
      {
        w.Write(10); w.Write(owner); w.Write(0x0C5E1234); w.Write((byte)1); w.Write(subject);
        w.Write((ushort)0); w.Write(100); w.Write(500); w.Write(0); w.Write((byte)0);
      });
    }

    /// <summary>
    /// Version 6: no lifetime want, the wants, no fears, one history entry holding the
    /// remembered wants.
    /// </summary>
    public static byte[] Swaf(byte[][] wants, params byte[][] remembered)
    {
      return Bytes(w =>
      {
        w.Write(6); w.Write(0); w.Write(4);
        w.Write(wants.Length);
        Array.ForEach(wants, w.Write);
        w.Write(3); w.Write(0); w.Write((ushort)0);
        w.Write(2); w.Write(0); w.Write(1); w.Write(0x0C5E1234);
        w.Write(remembered.Length);
        Array.ForEach(remembered, w.Write);
      });
    }

    /// <summary>
    /// A memory owned by owner about subject (a neighbor ID, or 0 with the subject's GUID).
    /// </summary>
    public static byte[] Memory(ushort owner, ushort subject, uint subjectGUID)
    {
      ushort[] words = { 0, 1, 2, 3, owner, (ushort)subjectGUID, (ushort)(subjectGUID >> 16),
                         50, 0, 1, 50, 0, subject };
      return Bytes(w =>
      {
        w.Write(0x4D454D30 + subject); w.Write((ushort)3); w.Write((ushort)0); w.Write(0);
        w.Write((ushort)0); w.Write(words.Length);
        Array.ForEach(words, w.Write);
      });
    }

    public static byte[] SimSlot(uint sim, params byte[][] memories)
    {
      return Bytes(w =>
      {
        w.Write(sim); w.Write(1); w.Write(0);
        w.Write(memories.Length);
        Array.ForEach(memories, w.Write);
      });
    }

    /// <summary>
    /// Version 0xCB, one lot slot holding a token that is no memory, no families, the sim slots.
    /// </summary>
    public static byte[] Ngbh(params byte[][] simSlots)
    {
      return Bytes(w =>
      {
        w.Write(Encoding.ASCII.GetBytes("NGBH")); w.Write(0xCB); w.Write(0); w.Write(128); w.Write(128);
        w.Write(7); w.Write(Encoding.ASCII.GetBytes("Terrain")); w.Write(0); w.Write(new byte[28]);
        w.Write(1); w.Write(0); w.Write(0);
        w.Write(1); w.Write(11); w.Write(1); w.Write(1);
        w.Write(0x70C0E000); w.Write((ushort)1); w.Write((ushort)0); w.Write(0); w.Write((ushort)0); w.Write(0);
        w.Write(0);
        w.Write(0);
        w.Write(simSlots.Length);
        Array.ForEach(simSlots, w.Write);
        w.Write((byte)0); w.Write(1);
      });
    }

    /// <summary>
    /// Writes folder/N001/N001_Neighborhood.package and its Characters; returns the package path.
    /// </summary>
    public static string Make(string folder)
    {
      string hood = Path.Combine(folder, "N001");
      Directory.CreateDirectory(Path.Combine(hood, "Characters"));
      for (uint sim = 1; sim <= 2; sim++)
      {
        File.WriteAllBytes(Path.Combine(hood, "Characters", "N001_User0000" + sim + ".package"),
          Package((OBJD, 1, Bytes(w => { w.Write(new byte[92]); w.Write(0x1000 + sim); })),
                  (CTSS, 1, Ctss((sim == 1) ? "Ann" : "Bob", "", "Smith"))));
      }
      string package = Path.Combine(hood, "N001_Neighborhood.package");
      File.WriteAllBytes(package, Package(
        (CTSS, 1, Ctss("Pleasantview")), (VERS, 1, Vers("The Sims 2")),
        (SDSC, 1, Sdsc(0x1001)), (SDSC, 2, Sdsc(0x1002)),
        (FAMT, 1, Famt((1, new[] { (2u, (ushort)2), (4u, (ushort)7) }),
                       (2, new[] { (2u, (ushort)1) }),
                       (7, new[] { (0u, (ushort)1) }))),
        (SREL, 0x00010002, Srel), (SREL, 0x00020001, Srel), (SREL, 0x00010007, Srel),
        (SREL, 0x00070001, Srel), (SREL, 0x00010001, Srel),
        (SWAF, 1, Swaf(new[] { Want(1, 7), Want(1, 2) }, Want(1, 7))),
        (SWAF, 7, Swaf(new[] { Want(7, 1) })),
        (NGBH, 1, Ngbh(SimSlot(1, Memory(1, 7, 0), Memory(1, 0, 0x1002), Memory(7, 1, 0)),
                       SimSlot(7, Memory(7, 1, 0))))));
      return package;
    }

    static readonly byte[] Srel = Bytes(w => { w.Write(2); w.Write(1); w.Write(10); });

    /// <summary>
    /// The data of the resource, read back through the SimPe stand-in.
    /// </summary>
    public static byte[] Read(string package, uint type, uint instance)
    {
      SimPe.Packages.GeneratableFile file = SimPe.Packages.GeneratableFile.LoadFromFile(package);
      SimPe.Interfaces.Files.IPackedFileDescriptor pfd = file.FindFile(type, 0, 0xFFFFFFFF, instance);
      return (pfd == null) ? null : file.Read(pfd).UncompressedData;
    }

    public static object Call(PrimaryForm form, string method, params object[] args)
    {
      return typeof(PrimaryForm).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance)
                                .Invoke(form, args);
    }

    public static T Get<T>(PrimaryForm form, string field)
    {
      return (T)typeof(PrimaryForm).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance)
                                   .GetValue(form);
    }

    public static void Click(PrimaryForm form, string button)
    {
      Call(form, button + "_Click", form, EventArgs.Empty);
    }

    public static string[] Lines(PrimaryForm form)
    {
      return Get<ListBox>(form, "Liste").Items.Cast<object>().Select(o => o.ToString()).ToArray();
    }

    /// <summary>
    /// Answers the next modal dialog, once it shows, with its button of this text.
    /// </summary>
    public static void Answer(string button, string fileName = null)
    {
      Timer timer = new Timer { Interval = 100 };
      timer.Tick += (sender, e) =>
      {
        Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => !(f is PrimaryForm));
        if (dialog == null)
        {
          return;
        }
        timer.Stop();
        Control[] controls = All(dialog);
        if (fileName != null)
        {
          controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = fileName;
        }
        controls.OfType<Button>().First(b => b.Text.Replace("&", "") == button).PerformClick();
      };
      timer.Start();
    }

    static Control[] All(Control parent)
    {
      return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c))).ToArray();
    }

    /// <summary>
    /// A new PrimaryForm, shown, once its Load and Shown events are handled.
    /// </summary>
    public static PrimaryForm Open()
    {
      PrimaryForm form = new PrimaryForm();
      form.Show();
      Application.DoEvents();
      return form;
    }

    /// <summary>
    /// Opens the package in a new form and runs the checkers as Check, or as Remove after
    /// answering Yes to the warning; options sets the specification screen's boxes.
    /// </summary>
    public static PrimaryForm Run(string package, bool bRemove, Action<PrimaryForm> options = null)
    {
      PrimaryForm form = Open();
      form.NBPack = SimPe.Packages.GeneratableFile.LoadFromFile(package);
      Call(form, "ConfirmationScreen");
      if (bRemove)
      {
        Answer("Yes");
        Click(form, "AdvancedButton");
      }
      else
      {
        Click(form, "NextButton");
      }
      options?.Invoke(form);
      Click(form, "NextButton");
      return form;
    }
  }
}
