/*
 * Tests run the four neighborhood checkers on a package built fresh for each test, first as a
 * check and then as a removal, and compare the listed lines and the rewritten records. The
 * constructor builds the package and keeps its bytes, so CheckThenRemove can prove that a check
 * leaves the file untouched and that the .bkp copy made by removal matches it. The assembly
 * attribute below runs tests one at a time, since they share the machine's registry and a setting
 * file beside the executable.
 */
using System;
using System.IO;
using System.Windows.Forms;
using LotExpander;
using Xunit;
using static NeighborhoodChecker.Tests.TestHood;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NeighborhoodChecker.Tests
{
  /// <summary>
  /// Check and removal runs of the four checkers through PrimaryForm's FinalScreen.
  /// </summary>
  public class CheckerTests : IDisposable
  {
    string folder = NewFolder();
    string package;
    byte[] original;

    public CheckerTests()
    {
      package = Make(folder);
      // Snapshot taken before any run; both the untouched-check assertion and the backup assertion
      // compare against it.
      original = File.ReadAllBytes(package);
    }

    public void Dispose()
    {
      // Recursive, so the package, its backup and anything else the test wrote go with the folder.
      Directory.Delete(folder, true);
    }

    /// <summary>
    /// Runs a check, which must leave the file alone, then a removal.
    /// </summary>
    string[] CheckThenRemove(string[] expected)
    {
      PrimaryForm form = Run(package, false);
      foreach (string line in expected)
      {
        // Lines(form) is an array, so Contains needs an exact whole line; the two spaces are the
        // indent of items listed under a heading.
        Assert.Contains("  " + line, Lines(form));
      }
      // A check only lists: the file keeps every byte and no backup appears.
      Assert.Equal(original, File.ReadAllBytes(package));
      Assert.False(File.Exists(Path.ChangeExtension(package, ".bkp")));
      form.Close();

      form = Run(package, true);
      foreach (string line in expected)
      {
        Assert.Contains("  Removed: " + line, Lines(form));
      }
      // The backup left by removal must hold the bytes saved before any run.
      Assert.Equal(original, File.ReadAllBytes(Path.ChangeExtension(package, ".bkp")));
      string[] lines = Lines(form);
      form.Close();
      // Returned from the removal run so callers can assert on lines beyond the expected ones.
      return lines;
    }

    [Fact]
    public void FamilyTiesToMissingSimsAreListedThenRemoved()
    {
      CheckThenRemove(new[] { Ann + ": tie to unknown child 0x0007", "Family ties of unknown sim 0x0007" });
      // Removal must rewrite FAMT resource 1 to exactly what Famt builds here, not only report the
      // ties.
      Assert.Equal(Famt((1, new[] { (2u, (ushort)2) }), (2, new[] { (2u, (ushort)1) })),
                   Read(package, FAMT, 1));
    }

    [Fact]
    public void RelationsWithMissingSimsAreListedThenRemoved()
    {
      string[] lines = CheckThenRemove(new[] { Ann + ": relation with unknown sim 0x0007",
                                               "Relation of unknown sim 0x0007 with " + Ann });
      // With default options, no line about a relation with itself is listed.
      Assert.DoesNotContain(lines, line => line.Contains("itself"));
      Assert.Null(Read(package, SREL, 0x00010007));
      Assert.Null(Read(package, SREL, 0x00070001));
      Assert.NotNull(Read(package, SREL, 0x00010002));
      Assert.NotNull(Read(package, SREL, 0x00010001));
    }

    [Fact]
    public void SelfRelationIsListedWhenNotValid()
    {
      // The lambda runs on the form before the check, turning off the option that accepts self
      // relations.
      PrimaryForm form = Run(package, false, f => Get<CheckBox>(f, "SelfRelationsAreValid").Checked = false);
      Assert.Contains("  " + Ann + ": relation with itself", Lines(form));
      form.Close();
    }

    [Fact]
    public void WantsAndFearsOfAndAboutMissingSimsAreListedThenRemoved()
    {
      CheckThenRemove(new[] { Ann + ": want about unknown sim 0x0007",
                              Ann + ": history item about unknown sim 0x0007",
                              "Wants and fears of unknown sim 0x0007" });
      // The whole SWAF resource of the missing sim is gone, while Ann's keeps only the want built
      // by Want(1, 2).
      Assert.Null(Read(package, SWAF, 7));
      Assert.Equal(Swaf(new[] { Want(1, 2) }), Read(package, SWAF, 1));
    }

    [Fact]
    public void MemoriesOfAndAboutMissingSimsAreListedThenRemoved()
    {
      CheckThenRemove(new[] { Ann + ": memory 0x4D454D37 about unknown sim 0x0007",
                              Ann + ": memory 0x4D454D31 of unknown sim 0x0007",
                              "Memories of unknown sim 0x0007" });
      Assert.Equal(Ngbh(SimSlot(1, Memory(1, 0, 0x1002))), Read(package, NGBH, 1));
    }

    [Fact]
    public void ShowAllMemoriesListsTheValidOnesToo()
    {
      // Describes a valid memory, which a default check leaves out and ShowAllMemories lists.
      string line = "  " + Ann + ": memory 0x4D454D30 of " + Ann + " about " + Bob;
      PrimaryForm form = Run(package, false);
      Assert.DoesNotContain(line, Lines(form));
      form.Close();
      form = Run(package, false, f => Get<CheckBox>(f, "ShowAllMemories").Checked = true);
      Assert.Contains(line, Lines(form));
      form.Close();
    }
  }
}
