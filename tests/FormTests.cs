/*
 * Tests drive PrimaryForm screen by screen through button clicks, direct screen calls and queued
 * dialog answers, covering start, neighborhood listing, browsing, saving results, backups and
 * error handling. Each test works in its own folder, and Dispose closes whatever form is left
 * before deleting that folder. Some tests reach outside it: one writes the game's registry entry
 * under LocalMachine, and the backup test creates and removes a setting file beside the
 * executable, so that test must end with MultiBackup unticked to leave no file behind.
 */
using System;
using System.IO;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using LotExpander;
using Microsoft.Win32;
using Xunit;
using static NeighborhoodChecker.Tests.TestHood;

namespace NeighborhoodChecker.Tests
{
  /// <summary>
  /// The form's own jobs: start, list, browse, confirm, run again, save, backups and errors.
  /// </summary>
  public class FormTests : IDisposable
  {
    /// <summary>
    /// Fresh for each test; every file a test makes lives under it.
    /// </summary>
    string folder = NewFolder();
    PrimaryForm form;

    public void Dispose()
    {
      // Null-conditional because a test may fail before it opens a form.
      form?.Close();
      Directory.Delete(folder, true);
    }

    [Fact]
    public void StartShowsTheNewestPackAndBackCloses()
    {
      // Directory.Delete in Dispose throws on a missing folder, so this test, which builds no
      // package, makes sure the folder exists.
      Directory.CreateDirectory(folder);
      form = Open();
      Assert.Equal("HoodChecker", Get<Label>(form, "Title").Text);
      Assert.Contains("The Sims™ 2 Mansion and Garden Stuff", Get<TextBox>(form, "Explanation").Text);
      Click(form, "BackButton");
      // Back on the start screen disposes the form rather than hiding it.
      Assert.True(form.IsDisposed);
    }

    [Fact]
    public void ListShowsEachReadableNeighborhoodUnderItsLabel()
    {
      string hoods = Path.Combine(folder, "Neighborhoods");
      Make(hoods);
      Directory.CreateDirectory(Path.Combine(hoods, "A000")); // no name to read
      File.WriteAllBytes(Path.Combine(hoods, "A000", "A000_Neighborhood.package"), Package());
      // The game's registry entry points at folder: GetPath combines an absolute DisplayName to itself.
      Registry.LocalMachine.CreateSubKey(@"Software\EA Games\The Sims 2").SetValue("DisplayName", folder);
      form = Open();
      Click(form, "NextButton");
      // Only N001 is listed: its folder label, then its name indented four spaces; A000 is left
      // out because its package gives no name.
      Assert.Equal(new[] { "N001:", "    Pleasantview" }, Lines(form));
      // Index 1 selects the name under the label at index 0, so Next can open it at once.
      Assert.Equal(1, Get<ListBox>(form, "Liste").SelectedIndex);

      // The selected name opens its own package; Check runs it and Again lists them anew.
      Click(form, "NextButton");
      Assert.Equal("Pleasantview", Get<Label>(form, "Title").Text);
      Click(form, "NextButton");
      Click(form, "NextButton");
      // The first listed line is the Family Ties heading, showing the check ran.
      Assert.Equal("Family Ties:", Lines(form)[0]);
      Click(form, "NextButton");
      // After the results, Next returns to the list of neighborhoods.
      Assert.Equal("Choose a neighborhood", Get<Label>(form, "Title").Text);
    }

    [Fact]
    public void BrowseMapsAnotherPackageToItsNeighborhood()
    {
      Make(folder);
      // A lot package beside the neighborhood package, to be opened through the browse dialog.
      string lot = Path.Combine(folder, "N001", "N001_Lot5.package");
      File.WriteAllBytes(lot, Package());
      form = Open();
      Call(form, "NeighborhoodScreen");
      // Queues the path for the Open dialog, which the following click shows.
      Answer("Open", lot);
      Click(form, "AdvancedButton");
      // The lot file is mapped to N001's neighborhood package, whose name becomes the title.
      Assert.Equal("Pleasantview", Get<Label>(form, "Title").Text);
      Assert.Equal("Check", Get<Button>(form, "NextButton").Text);
    }

    [Fact]
    public void SaveWritesTheListedLines()
    {
      form = Run(Make(folder), false);
      string results = Path.Combine(folder, "results.txt");
      // The save path must be queued before the click that opens the dialog.
      Answer("Save", results);
      Click(form, "AdvancedButton");
      Assert.Equal(Lines(form), File.ReadAllLines(results));
      // The button is hidden once the save has been done.
      Assert.False(Get<Button>(form, "AdvancedButton").Visible);
    }

    [Fact]
    public void VersionedBackupsAreKeptBetweenRuns()
    {
      string package = Make(folder);
      // Setting file that keeps MultiBackup between runs; it sits beside the executable, outside
      // the test folder.
      string setting = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "HCBKPVER.TXT");
      form = Run(package, true, f => Get<CheckBox>(f, "MultiBackup").Checked = true);
      // With MultiBackup, the backup name carries a number, _0 for the first.
      Assert.True(File.Exists(Path.Combine(folder, "N001", "N001_Neighborhood_0.bkp")));
      form.Close();
      // Closing with the box ticked writes the setting file.
      Assert.True(File.Exists(setting));

      form = Open();
      form.NBPack = SimPe.Packages.GeneratableFile.LoadFromFile(package);
      Call(form, "ConfirmationScreen");
      Answer("Yes");
      Click(form, "AdvancedButton");
      // A new form reads the setting back and ticks the box.
      Assert.True(Get<CheckBox>(form, "MultiBackup").Checked);
      Get<CheckBox>(form, "MultiBackup").Checked = false;
      form.Close();
      // Unticking and closing deletes the file, so later tests start with single backups.
      Assert.False(File.Exists(setting));
    }

    [Fact]
    public void SecondRemovalWithNothingLeftKeepsTheBackup()
    {
      string package = Make(folder);
      byte[] original = File.ReadAllBytes(package);
      form = Run(package, true);
      byte[] removed = File.ReadAllBytes(package);
      form.NBPack = SimPe.Packages.GeneratableFile.LoadFromFile(package);
      Call(form, "ConfirmationScreen");
      Answer("Yes");
      // The second removal finds nothing, yet the backup must still hold the original bytes and
      // not the cleaned ones.
      Click(form, "AdvancedButton");
      Click(form, "NextButton");
      Assert.Equal(original, File.ReadAllBytes(Path.ChangeExtension(package, ".bkp")));
      Assert.Equal(removed, File.ReadAllBytes(package));
    }

    [Fact]
    public void NeighborhoodOfANewerGameIsNotCheckedOnNo()
    {
      string package = Make(folder);
      Encoding latin1 = Encoding.GetEncoding("iso-8859-1");
      // Latin-1 maps every byte to one char and back, and the replacement has the same length, so
      // only those characters change and all offsets stay valid.
      File.WriteAllBytes(package, latin1.GetBytes(latin1.GetString(File.ReadAllBytes(package))
                                                        .Replace("The Sims 2", "The Sims 9")));
      // The lambda answers No to the question that the newer game name raises.
      form = Run(package, false, f => Answer("No"));
      Assert.Equal("Check stopped", Get<Label>(form, "Title").Text);
      // A stopped check lists nothing.
      Assert.Empty(Lines(form));
    }

    [Fact]
    public void BrokenPackageEndsOnTheErrorScreenUnwritten()
    {
      string package = Make(folder);
      // A package whose FAMT record holds only these five bytes, which the reader cannot parse.
      File.WriteAllBytes(package, Package((CTSS, 1, Ctss("Pleasantview")), (SDSC, 1, Sdsc(0x1001)),
                                          (FAMT, 1, new byte[] { 1, 0, 0, 0, 5 })));
      byte[] broken = File.ReadAllBytes(package);
      form = Run(package, true);
      Assert.Equal(Color.Red, Get<Label>(form, "Title").ForeColor);
      Assert.Equal("The neighborhood could not be read, or the run stopped on an error. Nothing was written.",
                   Get<TextBox>(form, "Explanation").Text);
      // The error path leaves the package byte for byte as it was written above.
      Assert.Equal(broken, File.ReadAllBytes(package));
    }
  }
}
