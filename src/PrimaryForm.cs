using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using SimPe.Interfaces;
using SimPe;
using SimPe.Packages;
using SimPe.Interfaces.Files;
using Microsoft.Win32;

namespace LotExpander
{
	/// <summary>
	/// This is the primary form displayed by HoodChecker
	/// </summary>
	public class PrimaryForm : System.Windows.Forms.Form
	{
    /// <summary>
    /// this is the expansion pack stuff that HoodChecker
    /// will make sure this neighborhood does not use
    /// </summary>
    const uint uVersionNumber = 17;

    /// <summary>
    /// HoodChecker starts off at the initial screen
    /// asking the user if they want to continue.
    /// </summary>
    const int Screen_Initial = 0;

    /// <summary>
    /// After agreeing to continue, the user is then asked to
    /// select the hood file to check.
    /// </summary>
    const int Screen_Neighborhood = 1;

    /// <summary>
    /// After identifying a Sims 2 hood file, the
    /// user is presented with information about the file
    /// and given the chance to confirm they want
    /// to check it
    /// </summary>
    const int Screen_Confirm = 2;

    /// <summary>
    /// Before performing the checks, the user can
    /// select the options for the run.
    /// </summary>
    const int Screen_Specification = 3;

    /// <summary>
    /// Results are shown; Next starts over at the neighborhood list and Back closes the form.
    /// </summary>
    const int Screen_Final = 4;

    const int ScreenMargin = 20;
    int ScreenWidthStandard;

    bool Test_PrintDebugInfo = false;
    /// <summary>
    /// Forces the abort branch in FinalScreen even after a successful run.
    /// </summary>
    bool Test_AlwaysAbort = false;

    /// <summary>
    /// Kept in step with MultiBackup and saved on close as the presence of HCBKPVER.TXT.
    /// </summary>
    bool bBackupVersioning = false;
    private CheckBox MultiBackup;

    string sBackupConfigFile = null;

    /// <summary>
    /// The ResourceManager for this Form.
    /// It does not handle ALL the strings, just the ones unique to this form.
    /// Other common strings are handled by ResourceManager for this entire program.
    /// </summary>
    System.Resources.ResourceManager RMF;

    /// <summary>
    /// Error messages and other common text elements have a single ResourceManager.
    /// </summary>
    System.Resources.ResourceManager RME;

		//array of sims2 expansions strings
    string[] sVersionStrings = new string[]{
      "The Sims 2",
      "The Sims 2 University",
      "The Sims 2 Nightlife",
      "The Sims 2 Open For Business",
      "The Sims 2 Family Fun Stuff",
      "The Sims 2 Glamour Life Stuff",
      "The Sims 2 Pets",
      "The Sims 2 Seasons",
      "The Sims 2 Celebration! Stuff",
      "The Sims™ 2 H&M® Fashion Stuff",
      "The Sims™ 2 Bon Voyage",
      "The Sims™ 2 Teen Style Stuff",
      "The Sims™ 2 Store",
      "The Sims™ 2 FreeTime",
      "The Sims 2 Kitchen and Bath Stuff",
      "The Sims 2 Ikea Stuff",
      "The Sims™ 2 Apartment Life",
      "The Sims™ 2 Mansion and Garden Stuff"
      };

    /// <summary>
    /// the neighborhood file that is being checked
    /// </summary>
    public SimPe.Packages.GeneratableFile NBPack;

    /// <summary>
		/// the OpenFileDialog used by this program to open a neighborhood
    /// </summary>		
		private System.Windows.Forms.OpenFileDialog openFileDialog1 = new System.Windows.Forms.OpenFileDialog ();

    /// <summary>
    /// Set only by confirming Remove; cleared on the confirmation screen and after every run.
    /// </summary>
    bool bRemoveUnknown = false;

    /// <summary>
    /// Selects what Next, Back, Advanced and the list do; each screen method sets it last.
    /// </summary>
    int Screen = Screen_Initial;
        
    /// <summary>
    /// True while the up arrow moves the selection, so a selection in Liste that
    /// is a neighborhood label is skipped upwards, not downwards.
    /// </summary>
    bool bArrowUp = false;

    /// <summary>
    /// Keys are 32-bit SimIDs found via FindAllSimIDsAndNames().
    /// Values are the names found in the files of the neighborhood's Characters folder.
    /// </summary>
    Dictionary<uint, string> SimNameFromID = new Dictionary<uint, string>();
       
    /// <summary>
    /// Keys are 32-bit SimIDs found via FindAllValidSims().
    /// Values are 32-bit SimInstances found via FindAllValidSims().
    /// </summary>
    public Dictionary<uint, uint> SimInstanceFromID = new Dictionary<uint, uint>();

    /// <summary>
    /// Keys are 32-bit SimInstance found via FindAllValidSims().
    /// Values are strings combining name & SimInstance.
    /// </summary>
    public Dictionary<uint, string> SimNameFromInstance = new Dictionary<uint, string>();

     /// <summary>
    /// Keys are 32-bit SimIDs that have no file in the Characters folder.
    /// Values are the names of NPCs.
    /// </summary>
    Dictionary<uint, string> NPCNameFromID = new Dictionary<uint, string>();

    bool bUserFileErrors = false;
    bool bHoodFileChanged = false;
    
    string sFixed = "";


		/// <summary>
		/// Constructor.
    /// Connects this program's Form with both its
    /// ResourceManagers RMF and RME.
		/// </summary>
		public PrimaryForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

      //
      // Establish the ResourceManagers.
      //
      this.RMF = new System.Resources.ResourceManager(typeof(PrimaryForm));
			this.RME = new System.Resources.ResourceManager("LotExpander.LEStrings", 
																											typeof(PrimaryForm).Assembly);
		}


    /// <summary>
    /// <p>
    /// The Next Button simply transfers control to DoubleClick on the list
    /// if the current list is the Neighborhoods list. The NextButton is also
    /// displayed when the processing is completed. In this case it is a
    /// "re-run tool" button used to execute the processing again.
    /// </p>
    /// </summary>
		private void NextButton_Click(object sender, System.EventArgs e)
		{
      Cursor = System.Windows.Forms.Cursors.WaitCursor;
      switch (Screen)
      {
        case Screen_Initial:
          NeighborhoodScreen();
          break;

        case Screen_Neighborhood:
          Liste_DoubleClick(sender, e);
          break;

        case Screen_Confirm:
          SpecificationScreen();
          break;
        
        case Screen_Specification:
          FinalScreen();
          break;

        case Screen_Final: // NextButton can be used to check a new neighborhood
          Explanation.Visible = false;
          NeighborhoodScreen();
          break;
      }
      Cursor = System.Windows.Forms.Cursors.Default;
    }


    /// <summary>
    /// Goes back one screen; on the initial and the final screen
    /// it closes the form.
    /// </summary>
		private void BackButton_Click(object sender, System.EventArgs e)
		{
      Cursor = System.Windows.Forms.Cursors.WaitCursor;
      switch (Screen)
      {
        case Screen_Initial:
          this.Close();
          break;

        case Screen_Neighborhood:
          InitialScreen();
          break;

        case Screen_Confirm:
          NeighborhoodScreen();
          break;
        
        case Screen_Specification:
          ConfirmationScreen();
          break;

        case Screen_Final: // BackButton may also be used to cancel the app's operation
          this.Close();
          break;
      }
      Cursor = System.Windows.Forms.Cursors.Default;
    }


    /// <summary>
    /// We use the Key Up and Key Down arrows to simply select the next
    /// possible selection in the Liste. We do not want to give the user
    /// the chance to select one of the blank lines separating a displayed
    /// neighborhoods list from a folder label list item.
    /// </summary>
    private void Liste_KeyDown(object sender, KeyEventArgs e)
    {
      // At index 1 the up arrow is not flagged, so the label at index 0 is bounced forward to 1
      // and the index never goes below 0.
      if (e.KeyValue == (int)Keys.Up && Liste.SelectedIndex > 1)
      {
        bArrowUp = true;
      }
    }
   
    private void Liste_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      // The Next button is enabled
      //   when a user has selected a list item.

      if (Liste.SelectedIndex != -1)
      {
        NextButton.Enabled  = true;
        
        if (Screen == Screen_Neighborhood)
        {
          string sItem = Liste.SelectedItem.ToString();

          // Skip over the blank lines and the folder labels
          if ((string.Compare(sItem, "") == 0) ||
              (sItem.IndexOf(":", 0) != -1))
          {
            if (bArrowUp) // Decrease index by one item
            {
              // Setting SelectedIndex re-enters this handler with bArrowUp still set, so a blank
              // line followed by a label is passed in one keystroke, e.g. up from 4 goes 3
              // (label), 2 (blank), 1 (name).
              Liste.SelectedIndex--;
            }
            else // Increase index by one item, if we can
            {
              if (Liste.SelectedIndex+1 < Liste.Items.Count)
              {
                Liste.SelectedIndex++;
              }
            }
          }
        }
      }
      else
      {
        NextButton.Enabled = false;
      }
      // In any event we always reset this so simple user mouse clicks work.
      bArrowUp = false; 
    }


    // The same handler is used whether the user clicks Next or DoubleClicks.
    private void Liste_DoubleClick(object sender, System.EventArgs e)
    {
      // Acts only with a selection; the index always points at a name line because labels and
      // blanks are skipped on selection.
      if (Liste.SelectedIndex > -1)
      {
        Cursor = System.Windows.Forms.Cursors.WaitCursor;

        switch (Screen)
        {
          case Screen_Neighborhood:
            ConfirmationScreen();
            break;
        }
      }
      Cursor = System.Windows.Forms.Cursors.Default;
      return;
    }


    private void InitialScreen()
    {
      Explanation.Visible = false; // so timing isn't an issue on a fast machine
      Liste.Visible = false;

      Title.Text = RMF.GetString("Title.Text");
			// uVersionNumber indexes sVersionStrings: 18 names occupy indexes 0 to 17, so 17 is
			// the last entry and must stay a valid index if the list changes.
			Explanation.Text = string.Format(RMF.GetString("Explanation.Text"), 
																				sVersionStrings[uVersionNumber]);
      Explanation.Visible = true;

      AdvancedButton.Visible = false;

      NextButton.Text = RMF.GetString("NextButton.Text");
      NextButton.Enabled = true;

      BackButton.Text = RMF.GetString("BackButton.Text");
      BackButton.Enabled = true;
      NextButton.Focus();

      Screen = Screen_Initial;
    }


    /// <summary>
    /// Finds the Personal Documents folder where Sims 2 is installed.
    /// </summary>
    /// <returns>path to the Neighborhoods folder, or the nearest existing parent folder</returns>
    private string GetPath()
    {
      string result = null;

      string PPath = null; // path to Personal folder; common result
      string EAPath = null;
      string TS2Path = null;
      string NBPath = null; // path to neighborhoods folder; best result

      // Start with Personal folder and work to neighborhoods subfolder
      try
      {
        // A missing registry key makes OpenSubKey return null and the chain throw; the catch
        // leaves the later paths null.
        PPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        EAPath = System.IO.Path.Combine(PPath, "EA Games");

        // Add The Sims 2 path.
        string GameName = Microsoft.Win32.Registry.LocalMachine.
                                  OpenSubKey(@"Software\EA Games\The Sims 2").
                                  GetValue("DisplayName").ToString();
        TS2Path = System.IO.Path.Combine(EAPath, GameName);

        NBPath = System.IO.Path.Combine(TS2Path, "Neighborhoods");
      }
      catch { }

      // The most specific existing folder wins, falling back step by step to C:\.
      result = NBPath;
      if ((result == null) || !Directory.Exists(result))
      {
        result = TS2Path;
      }
      if ((result == null) || !Directory.Exists(result))
      {
        result = EAPath;
      }
      if ((result == null) || !Directory.Exists(result))
      {
        result = PPath;
      }
      if ((result == null) || !Directory.Exists(result))
      {
        result = @"C:\";
      }
           
      return result;
    }

    private void NeighborhoodScreen()
    {
      string[] strWildcard = { "*" };

      // The previous package is closed without writing it back.
      if (NBPack != null)
      {
        NBPack.ForgetUpdate();
        NBPack.Close(true);
        NBPack = null;
      }

      Tag = 0;
    
      // Pick up and display neighborhoods
      string sTopPath = GetPath();

      // The OpenFileDialog.InitialDirectory property is empty by default,
      // which probably will allow the OpenFileDialog to take on the last folder
      // browsed by any process on the current system.
      if (openFileDialog1.InitialDirectory == "")
			{
        openFileDialog1.InitialDirectory = sTopPath;
      }

      Liste.BeginUpdate();
      Liste.Items.Clear();
      // Unsorted, so each neighborhood name stays directly under its label and at the same index
      // as its arTags entry; the folders are sorted beforehand instead.
      Liste.Sorted = false;
      ArrayList arTags = new ArrayList();

      for (int j=0; j < strWildcard.Length; j++)
      {
        string[] strEAFolderPaths = Directory.GetDirectories(
          sTopPath, strWildcard[j]);
        // Sorted here because Liste itself is left unsorted.
        Array.Sort(strEAFolderPaths);

        for (int i=0; i < strEAFolderPaths.Length; i++)
        {
          // This sub folder name will be text displayed in Liste
          string strEAFolder = Path.GetFileName(strEAFolderPaths[i]);

          // We have to specifically exclude the neighborhood
          // found in "The Sims 2\Tutorial".
          if (string.Compare("Tutorial", strEAFolder) != 0)
          {
            string[] strNBPackPaths = Directory.GetFiles(
              strEAFolderPaths[i], Path.GetFileName(strEAFolderPaths[i])+"_Neighborhood.package");

            // A folder is listed only when it holds exactly one file named after it plus
            // _Neighborhood.package.
            if (strNBPackPaths.Length == 1)
            {
              try
              {
                SimPe.Packages.GeneratableFile NBPackage =
                  SimPe.Packages.GeneratableFile.LoadFromFile(strNBPackPaths[0]);

                // The Catalog Description (CTSS) holds the neighborhood name
                SimPe.Interfaces.Files.IPackedFileDescriptor pfd =
                  NBPackage.FindFile(0x43545353, 0x00000000, UInt32.MaxValue, 1);
                SimPe.Interfaces.Files.IPackedFile pf =
                  NBPackage.Read(pfd);
                // The name is read as the bytes from offset 69 up to the first zero byte; reading
                // past the end of the data throws, and the catch below moves on to the next
                // folder.
                int iNameLength=0; 
                while (pf.UncompressedData[69+iNameLength] != '\0') iNameLength++;
                byte[] nameBytes = new byte[iNameLength];
                System.Array.Copy(pf.UncompressedData, 69, nameBytes, 0, iNameLength);
                string sHoodName = SimPe.Helper.ToString(nameBytes);
                NBPackage.Close();
                // Liste_SelectedIndexChanged treats any item containing ':' as a folder label and
                // skips it, so a neighborhood name with a colon would otherwise be unselectable.
                sHoodName = sHoodName.Replace(":", ";");

                // The folder's lines are added only now that its name was read, so that
                // Liste.Items and arTags stay index-aligned: a blank separator maps to "", the
                // folder label maps to "", and the indented name line below it maps to the package
                // path that ConfirmationScreen loads.
                if (arTags.Count > 0) // make a separation between users
                {
                  Liste.Items.Add("");
                  arTags.Add("");
                }
                Liste.Items.Add(strEAFolder+":");
                arTags.Add("");
                arTags.Add(strNBPackPaths[0]);
                Liste.Items.Add("    " + sHoodName);
              }
              catch { }
            }
          }
        }
      }
      Liste.EndUpdate();
      Liste.Tag = arTags;
      Liste.Visible = true;
      
      Title.Text = RME.GetString("NBTitle");

      Explanation.Visible = false;
      AdvancedButton.Visible = true;
      AdvancedButton.Text = RME.GetString("Browse");

      NextButton.Text = RME.GetString("Next");
      NextButton.Enabled = false;
      
      BackButton.Text = RME.GetString("Back");
      BackButton.Enabled = true;
     
      if (0 == Liste.Items.Count)
      {
        Title.Text = RME.GetString("NoNBTitle");
        Explanation.Text = RME.GetString("NoNeighborhood");
        Explanation.Visible = true;
        Liste.Visible = false;

        BackButton.Focus();
      }
      else
      {
        // Select the first neighborhood below its folder label.
        Liste.Enabled = true;
        // Index 0 is always a folder label; index 1 is the first neighborhood name beneath it.
        Liste.SelectedIndex = 1; // Selecting index=0 would break how double-clicking works.
        Liste.Focus();
      }

      Screen = Screen_Neighborhood;
    }


    private void AdvancedButton_Click(object sender, System.EventArgs e)
    {
      if (Screen == Screen_Neighborhood)
      {
        // Unlikely as it seems, it is conceivable that some user would
        // only be able to open a broken neighborhood package. This is the
        // most limited case of such a package that can be bypassed.
        DialogResult neighborhoodBrowse = DialogResult.OK; // OK > Cancel
        // The dialog repeats until a package loads or the user cancels; Cancel rebuilds the list.
        while (DialogResult.OK == neighborhoodBrowse)
        {
          //openFileDialog1.InitialDirectory already set to Neighborhoods folder
          openFileDialog1.Filter = @"Sims2 Neighborhood files (*.package))|*_Neighborhood.package";
          openFileDialog1.FileName = "";
          openFileDialog1.FilterIndex = 0;
          openFileDialog1.RestoreDirectory = false;
          openFileDialog1.Title = RME.GetString("NBTitle");

          neighborhoodBrowse = openFileDialog1.ShowDialog();
          if (DialogResult.OK == neighborhoodBrowse)
          {
            // Setting NBPack here makes ConfirmationScreen skip the list lookup.
            NBPack = SimPe.Packages.GeneratableFile.LoadFromFile(openFileDialog1.FileName);
            if (NBPack != null)
            {
              break; // We are done
            }
            else
            {
              MessageBox.Show("Unable to open neighborhood",
                              "Error",
                              MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
          }
        }
        if (DialogResult.OK == neighborhoodBrowse && NBPack != null)
        {
          ConfirmationScreen();
        }
        else
        {
          NeighborhoodScreen();
        }
      }
      else if (Screen == Screen_Confirm)
      {
        System.Windows.Forms.DialogResult dr = MessageBox.Show("Your neighborhood will be changed.\n\nDo you have a recent backup?",
                                               "Warning: Remove feature still IN TESTING.",
                                               MessageBoxButtons.YesNo,
                                               MessageBoxIcon.Exclamation,
                                               MessageBoxDefaultButton.Button2);
        if (System.Windows.Forms.DialogResult.Yes == dr)
        {
          // Removal is enabled only on Yes; the dialog defaults to No.
          bRemoveUnknown = true;
          SpecificationScreen();
        }
      }
      else if (Screen == Screen_Final) // Save results to file
      {
        SaveFileDialog saveFileDialog1 = new SaveFileDialog();

        // OK seeds the loop; Cancel leaves it without writing.
        DialogResult outputFileBrowse = DialogResult.OK; // OK > Cancel
        while (DialogResult.OK == outputFileBrowse)
        {
          saveFileDialog1.Filter = @"Text files (*.txt))|*.txt";
          saveFileDialog1.CheckFileExists = false;
          saveFileDialog1.FileName = "";
          saveFileDialog1.FilterIndex = 0;
          saveFileDialog1.RestoreDirectory = false;
          saveFileDialog1.Title = "Save results to file";

          outputFileBrowse = saveFileDialog1.ShowDialog();
          if (DialogResult.OK == outputFileBrowse) // show the save dialog
          {
            StreamWriter sw = new
              System.IO.StreamWriter(saveFileDialog1.FileName,false);
            if (sw == null)
            {
              MessageBox.Show(saveFileDialog1.FileName + "\n" +
                              "Unable to save file", 
                              "Error", 
                              MessageBoxButtons.OK, MessageBoxIcon.Hand);
              return;
            }
            // else open output file successfully

            for (int i = 0; i < Liste.Items.Count; ++i)
            {
              sw.WriteLine(Liste.Items[i]);
            }
            sw.Close();
            // Hidden after one successful save, until the next run shows it again.
            AdvancedButton.Visible = false; // Exactly once per processing
            break; // We are done
          }
        }
      }
    }


    void ConfirmationScreen()
    {
      // Leaving this screen and coming back clears the Remove choice, so it has to be confirmed
      // again.
      bRemoveUnknown = false;
      SelfRelationsAreValid.Visible = false;
      ShowAllMemories.Visible = false;
      MultiBackup.Visible = false;

      try
      {
        if (NBPack == null)
        {
          // Tag holds the list index chosen the first time through; coming back from the
          // Specification screen reselects that item instead of using whatever is selected now.
          // NeighborhoodScreen resets it to 0.
          if ((int)Tag > 0)
          {
            Liste.SelectedIndex = (int)Tag;
          }
          else
          {
            Tag = Liste.SelectedIndex;
          }

          ArrayList arTags = (ArrayList)Liste.Tag; // from NeighborhoodScreen
          NBPack = SimPe.Packages.GeneratableFile.LoadFromFile(arTags[Liste.SelectedIndex].ToString());
        }

        // Open the primary Neighborhood file when another package was selected
        GeneratableFile NHPack = null;
        // Any other package of the neighborhood is mapped to its primary file by cutting at the
        // last '_', e.g. N001_Lot5.package gives N001_Neighborhood.package. A path with no '_'
        // makes Substring throw, and the catch below shows the error screen.
        int k = NBPack.FileName.IndexOf("_Neighborhood.package");
        if (-1 == k) // not found in file name, so find/open _Neighborhood 
        {
          int j = NBPack.FileName.LastIndexOf('_');
          string s = NBPack.FileName.Substring(0, j);
          s = s + "_Neighborhood.package";
          if (System.IO.File.Exists(s))
          {
            NHPack = SimPe.Packages.GeneratableFile.LoadFromFile(s);
            NBPack.Close();
            NBPack = NHPack;
          }
          else
          {
            MessageBox.Show(string.Format("{0}\nis not a primary Sims 2 neighborhood",NBPack.FileName),
                            "Error: Incorrect File Type",
                            MessageBoxButtons.OK, MessageBoxIcon.Hand);
            return;
          }
        }

        // The Catalog Description (CTSS) holds the neighborhood name
        SimPe.Interfaces.Files.IPackedFileDescriptor pfd =
          NBPack.FindFile(0x43545353, 0x00000000, UInt32.MaxValue, 1);
        SimPe.Interfaces.Files.IPackedFile pf =
          NBPack.Read(pfd);
        int iNameLength=0; 
        while (pf.UncompressedData[69+iNameLength] != '\0') iNameLength++;
        byte[] nameBytes = new byte[iNameLength];
        System.Array.Copy(pf.UncompressedData, 69, nameBytes, 0, iNameLength);
        string sHoodName = SimPe.Helper.ToString(nameBytes);
        sHoodName.Replace(":", ";");
        // The next Browse starts in this neighborhood's folder.
        openFileDialog1.InitialDirectory = Path.GetDirectoryName(NBPack.FileName);

        Title.Text = sHoodName;
        Explanation.Text = RME.GetString("ConfirmExpl");
        Explanation.Visible = true;
        Liste.Visible = false;

        NextButton.Text = "Check";
        NextButton.Enabled = true;
        AdvancedButton.Visible = true;
        AdvancedButton.Text = "&Remove";

        BackButton.Text = RME.GetString("Back");
        BackButton.Enabled = true;
        NextButton.Focus();

        Screen = PrimaryForm.Screen_Confirm;
      }
      catch
      {
        Title.Text = "Error";
        Explanation.Text = RME.GetString("ExplainAbort");
        Explanation.Visible = true;
        Liste.Visible = false;

        NextButton.Text = "Check";
        NextButton.Enabled = false;
        AdvancedButton.Visible = false;

        BackButton.Text = RMF.GetString("BackButton.Text");
        BackButton.Enabled = true;
        NextButton.Focus();

        Screen = PrimaryForm.Screen_Final;
      }
    } // ConfirmationScreen()


    /// <summary>
    /// A removal run offers versioned backups; a check run offers showing all memories instead.
    /// </summary>
    void SpecificationScreen()
    {
      if (bRemoveUnknown)
      {
        Explanation.Text = RME.GetString("RemoveExpl");
        ShowAllMemories.Visible = false;
        MultiBackup.Checked = bBackupVersioning;
        MultiBackup.Visible = true;
      }
      else
      {
        Explanation.Text = RME.GetString("CheckExpl");
        ShowAllMemories.Visible = true;
        MultiBackup.Visible = false;
      }
      Explanation.Visible = true;
      Liste.Visible = false;

      NextButton.Text = "Finish";
      NextButton.Enabled = true;
      AdvancedButton.Visible = false;

      BackButton.Text = RME.GetString("Back");
      BackButton.Enabled = true;
      NextButton.Focus();

      Screen = Screen_Specification;
    }

    /// <summary>
    /// Runs the four checkers in a fixed order on the same open package, then saves, discards or
    /// reports the outcome.
    /// </summary>
    void FinalScreen()
    {
      bool bAbort = false;
      string sAbortMessage = "Unknown error";
      bool bUserAbort = false;

      // Initialize these values
      bUserFileErrors = false;
      bHoodFileChanged = false;
      // Reset for each run; carries the "Removed: " prefix only on a removal run.
      sFixed = (bRemoveUnknown) ? "Removed: " : "";

      Liste.BeginUpdate();
      Liste.Items.Clear();
      Liste.Sorted = false; // whether or not this is really necessary

      ShowAllMemories.Visible = false;
      SelfRelationsAreValid.Visible = false;
      // Base maximum for the fixed steps; FindAllSimIDsAndNames and IncreaseWorkload raise it as
      // more work is found.
      Progress.Maximum = 7; // 1, 2, 3, 4, 5, 6, 7 ..
      Progress.Value = 0;
      Progress.Visible = true;

      try
      {
        if (!ValidSims2Version()) // Exception is thrown for invalid version numbers
        {
          // bUserAbort selects the user-abort title and explanation below instead of the exception
          // text.
          bAbort = bUserAbort = true;
          throw (new System.ApplicationException
            ("Cannot handle version of neighborhood package"));
        }

        FindAllSimIDsAndNames();
        // With no SimDescriptions, go back to the list; EndUpdate must come first because
        // BeginUpdate is still open, and NeighborhoodScreen closes NBPack.
        if (0 == FindAllValidSims())
        {
          MessageBox.Show("This neighborhood has no valid sims.\n\nHoodChecker cannot continue.\nPlease select a different neighborhood.",
                          "ERROR: No Sims",
                          MessageBoxButtons.OK, MessageBoxIcon.Hand);
          Liste.EndUpdate();
          NeighborhoodScreen();
          return; // back to main screen without Setting FinalScreen() items
        }
        Progress.Value++;
        
        // A blank line separates user-file messages from the checkers' output.
        if (bUserFileErrors) // although there may be stuff here
        {
          Liste.Items.Add("");
        }

        // Alter these four System objects in the order instantiated because they
        // are all rewriting various versions of this single Neighborhood package.

        R_FAMT FamI = new R_FAMT(this);
        // Combined with |= so that a change from any one checker is enough to trigger the save.
        bHoodFileChanged |= FamI.CheckAllFamilyTies(bRemoveUnknown);
        FamI = null; // do not allow this object to interfere
        Progress.Value++;
        Liste.Items.Add("");

        R_SREL SreI = new R_SREL(this);
        bHoodFileChanged |= SreI.CheckAllSimRelations(bRemoveUnknown);
        SreI = null; // do not allow this object to interfere
        Progress.Value++;
        Liste.Items.Add("");

        R_SWAF SwafI = new R_SWAF(this);
        bHoodFileChanged |= SwafI.CheckAllSimWantsAndFears(bRemoveUnknown);
        SwafI = null; // do not allow this object to interfere
        Progress.Value++;
        Liste.Items.Add("");

        R_NGBH NgdI = new R_NGBH(this);
        bHoodFileChanged |= NgdI.CheckAllMemories(bRemoveUnknown);
        NgdI = null; // do not allow this object to interfere
        Progress.Value++;
      }
      catch (System.Exception e)
      {
        bAbort = true;
        sAbortMessage = e.Message;
      }
      Liste.EndUpdate();

      if (bAbort || Test_AlwaysAbort)
      {
        // Confusing Title & Explanation logic. We want:
        //   ("Abort" + UserAbortExplanation) if we Aborted because user
        //                                     selected an invalid neighborhood.
        //   (sAbortMessage + OtherAbortExplanation) if we have a thrown exception.

        if (bUserAbort)
        {
          Title.Text = RME.GetString("Abort");
          Explanation.Text = RME.GetString("ExplainUserAbort");
        }
        else 
        {
          Title.Text = sAbortMessage;
          Explanation.Visible = true;
          Explanation.BringToFront();
          Explanation.Text = RME.GetString("ExplainAbort");
        }

        Title.ForeColor = System.Drawing.Color.Red;

        AdvancedButton.Visible = false;
        NextButton.Enabled = false;
      }
      else
      {
        // The file is written only when removal was requested and some checker reported a change.
        if (bRemoveUnknown && bHoodFileChanged) // strip Neighborhood file
        {
          PackageSave(NBPack);
          NBPack.Close();
          NBPack = null;
        }
        Liste.Visible = true;
        Explanation.Visible = false;
        AdvancedButton.Visible = true;
        AdvancedButton.Text = "&Save...";
      }

      if (NBPack != null)
      {
        // ForgetUpdate drops pending changes, so a check-only run or an aborted run never writes
        // the neighborhood.
        NBPack.ForgetUpdate();
        NBPack.Close();
        NBPack = null;
      }

      NextButton.Visible = true;
      NextButton.Text = RME.GetString("Restart");
      BackButton.Visible = true;
      BackButton.Text = RMF.GetString("BackButton.Text");
      BackButton.Focus();

      // Every new run starts as check-only until Remove is confirmed again.
      bRemoveUnknown = false;
      Progress.Visible = false;
      Screen = Screen_Final;
      SelfRelationsAreValid.Visible = false;
      ShowAllMemories.Visible = false;
      MultiBackup.Visible = false;
    }

    private bool ValidSims2Version()
    {
      SimPe.Interfaces.Files.IPackedFileDescriptor pfd =
       NBPack.FindFile(0xEBFEE342, 0x00000000, // Neighborhood_Version
                       UInt32.MaxValue, 1);
      if (pfd == null)
      {
        // With no version entry in the package, the neighborhood is accepted without prompting.
        return true; // to allow the use of older neighborhoods
      }

      R_VERS GetVersion = new R_VERS(NBPack, pfd, sVersionStrings);

      // A newer neighborhood continues only if the user answers Yes to both prompts; each defaults
      // to No.
      if (GetVersion.VersionNumber > uVersionNumber)
      {
        DialogResult dr;

        dr = MessageBox.Show(string.Format(RME.GetString("MessageWrongVer"), GetVersion.VersionString, sVersionStrings[uVersionNumber]),
                             RME.GetString("TitleWrongVer"),
                             MessageBoxButtons.YesNo, 
                             MessageBoxIcon.Hand,
                             MessageBoxDefaultButton.Button2);
        
        if (DialogResult.No == dr)
        {
          return false; // no further processing
        }

        dr = MessageBox.Show(string.Format(RME.GetString("MessageCorruptLot"), GetVersion.VersionString, sVersionStrings[uVersionNumber]),
                             RME.GetString("TitleCorruptLot"),
                             MessageBoxButtons.YesNo, MessageBoxIcon.Hand,
                             MessageBoxDefaultButton.Button2);
        if (DialogResult.No == dr)
        {
          return false; // no further processing
        }
      }
      return true;
    } // ValidSims2Version()


    //Reads the neighborhood's Characters folder and finds SimIDs and Names.
    private void FindAllSimIDsAndNames()
    {
      // NPC names go in first so that AddSimToDictionary lets a real character file replace them
      // instead of reporting a duplicate.
      SimNameFromID.Clear();
      // Add additional non-user file Sims (NPCs). These IDs cannot be
      // used to find the Sim's file in the Characters folder.
      foreach (uint simid in NPCNameFromID.Keys)
      {
        SimNameFromID.Add(simid, NPCNameFromID[simid]);
      }

      string CharPath = Path.GetDirectoryName(NBPack.FileName);

      CharPath = CharPath + Path.DirectorySeparatorChar + @"Characters"
                 + Path.DirectorySeparatorChar;
      if (!Directory.Exists(CharPath))
      {
        return; // no characters, no message, no attempt to scan
      }

      string strWildcard = @"*.package";
      string[] strUserFilePaths = Directory.GetFiles(CharPath, strWildcard);
      // The maximum grows by the file count before the loop, matching the one Value++ per file
      // below.
      Progress.Maximum = Progress.Maximum + strUserFilePaths.Length;

      for (int i=0; i < strUserFilePaths.Length; ++i)
      {
        // Each character file gives one SimID and its name.
        FindSimIDAndName(strUserFilePaths[i]);

        Progress.Value++;
      }
    }


    //Reads Characters/*.package and finds SimID and Name.
    private void FindSimIDAndName(string UserFileName)
    {
      GeneratableFile UserFile = null;

      // Any failure reading one character file skips that file without a message.
      try
      {
        uint simid = 0;
        string Name = "";

        UserFile = SimPe.Packages.GeneratableFile.LoadFromFile(UserFileName);

        simid = FindSimID(UserFile);
        Name = FindSimName(UserFile);
        AddSimToDictionary(simid, Name, UserFileName);
      }
      catch
      {
      }

      if (UserFile != null) // we do not want to write back these files
      {
        UserFile.ForgetUpdate();    // mark as unchanged. Nothing has been modified.
        UserFile.Close();
        UserFile = null;            // explicitly mark to be garbage collected.
      }
    }


    private uint FindSimID(GeneratableFile UserFile)
    {
      uint simid = 0; // result

      SimPe.Interfaces.Files.IPackedFileDescriptor[] objectDataList =
        UserFile.FindFiles(0x4F424A44); // Object Data

      if (objectDataList.Length == 0)
      {
        throw new System.IO.FileNotFoundException("Cannot find OBJD - Object Data");
      }

      SimPe.Interfaces.Files.IPackedFileDescriptor pfd = objectDataList[0];

      SimPe.Interfaces.Files.IPackedFile objectData =
        UserFile.Read(pfd);

      byte[] buffer = objectData.UncompressedData;
      System.IO.BinaryReader r = SimPe.Helper.GetBinaryReader(buffer);
      // Only the first Object Data entry is used; data shorter than 96 bytes (92 + 4) makes
      // ReadUInt32 throw, which FindSimIDAndName swallows, skipping this file.
      r.BaseStream.Seek(92L, SeekOrigin.Begin);
      simid = r.ReadUInt32();

      return simid;
    } // FindSimID()


    private string FindSimName(GeneratableFile UserFile)
    {
      string sim_name = ""; // result

      SimPe.Interfaces.Files.IPackedFileDescriptor[] catalogList =
        UserFile.FindFiles(0x43545353); // Catalog/CTSS

      if (catalogList.Length == 0)
      {
        throw new System.IO.FileNotFoundException("Cannot find CTSS - Catalog Description");
      }

      SimPe.Interfaces.Files.IPackedFileDescriptor pfd = catalogList[0];

      R_STR GetNames = new R_STR(UserFile, pfd);

      string FirstName = GetNames.FindString(0);
      string Surname = GetNames.FindString(2);
      sim_name = string.Format("{0} {1}",FirstName,Surname);

      return sim_name;
    } // FindSimName()


    private void AddSimToDictionary(uint uSimID, string sName, string sUserFileName)
    {
      // Rules: a new ID is added; an ID held by an NPC name is replaced by the file's name; any
      // other repeat keeps the first name and is reported.
      if (!SimNameFromID.ContainsKey(uSimID)) // Typical case: a legitimate SimID and Name pair
      {
        SimNameFromID.Add(uSimID, sName); // all the "use" happens later when reading family ties list
        return;
      }

      // Previous content may have been an NPC added
      // at first in the function FindAllSimIDsAndNames().
      if (NPCNameFromID.ContainsKey(uSimID))
      {
        SimNameFromID.Remove(uSimID); // Replace the previously mapped NPC name
        SimNameFromID.Add(uSimID, sName);
        return;
      }
            
      // Unusual anomaly: The same SimID was previously read from a different user file.
      if (!bUserFileErrors)
      {
        // bUserFileErrors is shared with FindAllValidSims, so only the first problem of either
        // kind writes a header line.
        Liste.Items.Add("User Files:");
      }
      bUserFileErrors = true;

      // X8 pads the SimID to eight hex digits, e.g. 42 shows as 0x0000002A.
      string msg = String.Format("  Duplicate SimID: 0x{0:X8} is both {1} and {2}",
                                 uSimID, SimNameFromID[uSimID], sName);
      Liste.Items.Add(msg);
    } // AddSimToDictionary()


    // FindAllValidSims() maps each SimDescription instance to a name
    // and returns the number of SimDescriptions found.
    private int FindAllValidSims()
    {
      SimNameFromInstance.Clear();
      SimInstanceFromID.Clear();

      SimPe.Interfaces.Files.IPackedFileDescriptor[] aSimList =
       NBPack.FindFiles(0xAACE2EFB); // SimDescription

      foreach(SimPe.Interfaces.Files.IPackedFileDescriptor pfd in aSimList)
      {
        SimPe.Interfaces.Files.IPackedFile pf = 
          NBPack.Read(pfd);

        byte[] buffer = pf.UncompressedData;
        BinaryReader r = SimPe.Helper.GetBinaryReader(buffer);

        int position = SimIDPosition(r);
        r.BaseStream.Seek(position, SeekOrigin.Begin);
        uint SimID = 0;
        try
        {
          SimID = r.ReadUInt32();
        }
        catch
        {
          // After this message SimID stays 0 and the instance is still listed.
          MessageBox.Show(String.Format("Sim Description instance {0} is corrupted",pfd.Instance));
        }
     
        // Report Sims without an extant character file
        string s = "";
        if (SimNameFromID.ContainsKey(SimID))
        {
          s = SimNameFromID[SimID];

          // X4 pads to at least four hex digits, e.g. instance 5 shows as "0x0005 ".
          s = String.Format("0x{0:X4} ", pfd.Instance) + s; // always show this
          // When two descriptions share a SimID, the first instance found is the one kept.
          if (!SimInstanceFromID.ContainsKey(SimID)) // keep the first instance found
          {
            SimInstanceFromID.Add(SimID, pfd.Instance);
          }
        }
        else
        {
          if (!bUserFileErrors)
          {
            Liste.Items.Add("User File Warnings:");
          }
          bUserFileErrors = true;
          s = String.Format("0x{0:X4} SimID=0x{1:X8}"
                            , pfd.Instance, SimID);

          Liste.Items.Add(string.Format("  Sim has no Character file: {0}",s));
        }
        // Add throws if two descriptions share an instance; FinalScreen's catch then aborts the
        // run with that message.
        SimNameFromInstance.Add(pfd.Instance, s);
      }
      // Counts every description, including those without a character file.
      return aSimList.Length;
    }


    /// <summary>
    /// Reads the format version as an int at offset 4 and returns the byte offset of the SimID.
    /// Thresholds are tested newest first, so the first match wins, e.g. version 53 gives 470, and
    /// anything below 34 gives 354.
    /// </summary>
    private int SimIDPosition(BinaryReader BR)
    {
        BR.BaseStream.Seek(4, SeekOrigin.Begin);
        int objVer = BR.ReadInt32();
        int position;

        // Offset of the SimID as uint in a SimDescription, by format version
        position = 354;
        if (objVer >= 54)
        {
            position = 476;
        }
        else if (objVer >= 51)
        {
            position = 470;
        }
        else if (objVer >= 46)
        {
            position = 422;
        }
        else if (objVer >= 45)
        {
            position = 416;
        }
        else if (objVer >= 44)
        {
            position = 414;
        }
        else if (objVer >= 42)
        {
            position = 412;
        }
        else if (objVer >= 41)
        {
            position = 404;
        }
        else if (objVer >= 34)
        {
            position = 372;
        }


        return position;
    }


    // Finds the next free version number for versioned backups.
    private uint MaxBKP(
                  string sPath,
                  string sExt,
                  uint uMaxBKP
      )
    {
      // Returns one more than the highest numeric suffix found, and never less than uMaxBKP, e.g.
      // with name_0.bkp and name_3.bkp present it returns 4. Files with a non-numeric suffix are
      // skipped.
      string sDir = Path.GetDirectoryName(sPath);
      string sName = Path.GetFileNameWithoutExtension(sPath);

      string sWildName = sName + "_*";
      sWildName = Path.ChangeExtension(sWildName, sExt);
      string[] strBKPList = Directory.GetFiles(sDir, sWildName);

      foreach (string strFileName in strBKPList)
      {
        string sBaseName = Path.GetFileNameWithoutExtension(strFileName);

        string sVersion = sBaseName.Substring(sName.Length+1);
        uint uVersion = 0;
        try
        {
          uVersion = UInt32.Parse(sVersion);
        }
        catch (System.FormatException)
        {
          // do not care what the exception is; just skip the file.
          continue;
        }

        if (uMaxBKP <= uVersion)
        {
          uMaxBKP = uVersion + 1;
        }
      }
      return uMaxBKP;
    }


    /// <summary>
    /// E.g. N001_Neighborhood.package becomes N001_Neighborhood_4.bkp with versioning and version
    /// 4, or N001_Neighborhood.bkp without.
    /// </summary>
    private string BackupFileName(GeneratableFile Package
                                 ,string  sExt
                                 ,bool    bVersion
                                 ,uint    uVersion
      )
    {
      string sResult = Package.FileName;

      if (bVersion)
      {
        string sPath = Path.GetDirectoryName(sResult);
        string sFilename = Path.GetFileNameWithoutExtension(sResult);
        sResult = sPath + Path.DirectorySeparatorChar + sFilename;
        sResult = sResult + "_" + uVersion.ToString();
        sResult = Path.ChangeExtension(sResult, sExt);
      }
      else
      {
        sResult = Path.ChangeExtension(sResult, sExt);
      }

      return sResult;
    }


    /// <summary>
    /// Copies the package file to a .bkp backup, versioned if requested,
    /// then writes the rebuilt package back to its file.
    /// </summary>
    /// <param name="Package">the package to save</param>
    private void PackageSave(GeneratableFile Package)
    {    
      string backupFileExtension = ".bkp";
      uint maxBackup = 0;
      if (bBackupVersioning)
      {
        maxBackup = MaxBKP(Package.FileName, backupFileExtension, maxBackup);
      }
      string backupFileName = BackupFileName(Package, backupFileExtension, 
                                             bBackupVersioning, maxBackup);

      // Overwrite is allowed, so without versioning each save replaces the single previous backup.
      // The copy is made before the file is truncated below.
      System.IO.File.Copy(Package.FileName, backupFileName, true);
      
      // The rebuilt bytes are held in memory before FileMode.Create truncates the file on disk.
      MemoryStream tempStream = Package.Build();

      Package.Close();

      // Save file as binary MemoryStream.

      FileStream fs = new FileStream(Package.FileName, FileMode.Create, FileAccess.ReadWrite);
      fs.Seek(0, SeekOrigin.Begin);
      fs.SetLength(0);
      byte[] datas = tempStream.ToArray();
      fs.Write(datas, 0, datas.Length);

      fs.Close();
    } // PackageSave()


    // NPCs have no character files, so their names are set here.
    private void InitializeNPCNameFromID()
    {            
      // Clearing first keeps the Add calls from throwing on duplicate keys if this runs again.
      NPCNameFromID.Clear();
      NPCNameFromID.Add(321298221, "Bigfoot (NPC)");
      NPCNameFromID.Add(831810619, "Bird (NPC)");
      NPCNameFromID.Add(4030392699, "Father Time (NPC)");
      NPCNameFromID.Add(874492130, "Genie (NPC)");
      NPCNameFromID.Add(3579770405, "Good Witch Cat (NPC)");
      NPCNameFromID.Add(2230068392, "Grim Reaper (NPC)");
      NPCNameFromID.Add(763278044, "Hula Zombie (NPC)");
      NPCNameFromID.Add(1917637272, "Ideal Plantsim (NPC)");
      NPCNameFromID.Add(258467190, "Mrs. CrumpleBottom (NPC)");
      NPCNameFromID.Add(1917903511, "Penguin (NPC)");
      NPCNameFromID.Add(773306876, "Pollination Technician (NPC)");
      NPCNameFromID.Add(748253084, "Remote Control Car (NPC)");
      NPCNameFromID.Add(1348035218, "Robot (NPC)");
      NPCNameFromID.Add(1952125393, "Rod Humble (NPC)");
      NPCNameFromID.Add(4030125507, "Santa Claus (NPC)");
      NPCNameFromID.Add(1371517645, "Skunk (NPC)");
      NPCNameFromID.Add(1907908109, "Skunk Skin (NPC)");
      NPCNameFromID.Add(4112146011, "Spectral Assistant (NPC)");
      NPCNameFromID.Add(260294982, "TemplateDog");
      NPCNameFromID.Add(1301622982, "Therapist (NPC)");
      NPCNameFromID.Add(1883251578, "Toddler New Year (NPC)");
      NPCNameFromID.Add(3011875051, "Witch Doctor (NPC)");
    }


    /// <summary>
    /// Sets the initial explanation, the NPC names and the
    /// backup versioning setting.
    /// </summary>
    private void PrimaryForm_Load(object sender, System.EventArgs e)
    {
      Explanation.Text = string.Format(RMF.GetString("Explanation.Text"), 
                                       sVersionStrings[uVersionNumber]);

      InitializeNPCNameFromID();

      try
      {
        sBackupConfigFile = System.Windows.Forms.Application.ExecutablePath;
        sBackupConfigFile = Path.GetDirectoryName(sBackupConfigFile);
        sBackupConfigFile = sBackupConfigFile + Path.DirectorySeparatorChar
                                 + @"HCBKPVER.TXT"; // backup configuration
        // Versioning is on exactly when HCBKPVER.TXT exists beside the executable; its content is
        // never read.
        bBackupVersioning = System.IO.File.Exists(sBackupConfigFile);
      }
      catch { }
    }


    private void PrimaryForm_Shown(object sender, System.EventArgs e)
    {
      // Compute the screen width after the Resources are loaded
      ScreenWidthStandard = Liste.Location.X + Liste.Width + ScreenMargin;

      Width = ScreenWidthStandard;
      NextButton.Focus();
    }


    /// <summary>
    /// This function saves the boolean versioning status beside the executable
    /// using an existing/non-existing file for true/false.
    /// </summary>
    private void PrimaryForm_FormClosing(object sender, FormClosingEventArgs e)
    {
      // Null means the path could not be built at load, so nothing is written back.
      if (sBackupConfigFile != null) // file was investigated/has a path
      {
        try
        {
          if (!bBackupVersioning)
          {
            // Deleting a file that does not exist does not throw, so this runs whether or not it
            // was there.
            System.IO.File.Delete(sBackupConfigFile);
          }
          else
          {
            if (!System.IO.File.Exists(sBackupConfigFile)) // already saved true
            {
              System.IO.File.Create(sBackupConfigFile).Close();
            }
          }
        }
        catch { }
      }
    }


    private void MultiBackup_CheckedChanged(object sender, EventArgs e)
    {
      bBackupVersioning = MultiBackup.Checked;
    }
    


    /// <summary>
    /// Adds a line to the results list.
    /// </summary>
    public void AddToList(string s)
    {
      Liste.Items.Add(s);
    }



    /// <summary>
    /// Callers must raise the maximum before the matching MadeProgress calls, because ProgressBar
    /// throws when Value would exceed Maximum.
    /// </summary>
    public void IncreaseWorkload(int i)
    {
      Progress.Maximum += i;
    }


    public void MadeProgress()
    {
      Progress.Value ++;
    }

    /// <summary>
    /// Read by the checkers during the run; the box is shown only for check runs.
    /// </summary>
    public bool DisplayAllMemories
    {
      get { return ShowAllMemories.Checked; }
    }

    public bool SelfRelationsValid
    {
      get { return SelfRelationsAreValid.Checked; }
    }

    /// <summary>
    /// "Removed: " on a removal run, else empty; the checkers start each line of a removed item
    /// with it.
    /// </summary>
    public string Fixed
    {
      get { return sFixed; }
    }

    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.Label Title;
    private System.Windows.Forms.ListBox Liste;
    private System.Windows.Forms.Button NextButton;
    private System.Windows.Forms.Button BackButton;
    private System.Windows.Forms.TextBox Explanation;
    private System.Windows.Forms.Button AdvancedButton;
    private System.Windows.Forms.ProgressBar Progress;
    private System.Windows.Forms.CheckBox SelfRelationsAreValid;
    private System.Windows.Forms.CheckBox ShowAllMemories;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if (components != null) 
        {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrimaryForm));
      this.Title = new System.Windows.Forms.Label();
      this.Liste = new System.Windows.Forms.ListBox();
      this.NextButton = new System.Windows.Forms.Button();
      this.BackButton = new System.Windows.Forms.Button();
      this.Explanation = new System.Windows.Forms.TextBox();
      this.AdvancedButton = new System.Windows.Forms.Button();
      this.Progress = new System.Windows.Forms.ProgressBar();
      this.SelfRelationsAreValid = new System.Windows.Forms.CheckBox();
      this.ShowAllMemories = new System.Windows.Forms.CheckBox();
      this.MultiBackup = new System.Windows.Forms.CheckBox();
      this.SuspendLayout();
      // 
      // Title
      // 
      resources.ApplyResources(this.Title, "Title");
      this.Title.Name = "Title";
      // 
      // Liste
      // 
      resources.ApplyResources(this.Liste, "Liste");
      this.Liste.FormattingEnabled = true;
      this.Liste.Name = "Liste";
      this.Liste.DoubleClick += new System.EventHandler(this.Liste_DoubleClick);
      this.Liste.SelectedIndexChanged += new System.EventHandler(this.Liste_SelectedIndexChanged);
      this.Liste.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Liste_KeyDown);
      // 
      // NextButton
      // 
      resources.ApplyResources(this.NextButton, "NextButton");
      this.NextButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.NextButton.Name = "NextButton";
      this.NextButton.UseVisualStyleBackColor = true;
      this.NextButton.Click += new System.EventHandler(this.NextButton_Click);
      // 
      // BackButton
      // 
      resources.ApplyResources(this.BackButton, "BackButton");
      this.BackButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.BackButton.Name = "BackButton";
      this.BackButton.UseVisualStyleBackColor = true;
      this.BackButton.Click += new System.EventHandler(this.BackButton_Click);
      // 
      // Explanation
      // 
      resources.ApplyResources(this.Explanation, "Explanation");
      this.Explanation.BackColor = System.Drawing.SystemColors.Control;
      this.Explanation.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.Explanation.Name = "Explanation";
      this.Explanation.ReadOnly = true;
      this.Explanation.TabStop = false;
      // 
      // AdvancedButton
      // 
      resources.ApplyResources(this.AdvancedButton, "AdvancedButton");
      this.AdvancedButton.Name = "AdvancedButton";
      this.AdvancedButton.UseVisualStyleBackColor = true;
      this.AdvancedButton.Click += new System.EventHandler(this.AdvancedButton_Click);
      // 
      // Progress
      // 
      resources.ApplyResources(this.Progress, "Progress");
      this.Progress.Name = "Progress";
      this.Progress.Step = 1;
      // 
      // SelfRelationsAreValid
      // 
      resources.ApplyResources(this.SelfRelationsAreValid, "SelfRelationsAreValid");
      this.SelfRelationsAreValid.Checked = true;
      this.SelfRelationsAreValid.CheckState = System.Windows.Forms.CheckState.Checked;
      this.SelfRelationsAreValid.Name = "SelfRelationsAreValid";
      this.SelfRelationsAreValid.UseVisualStyleBackColor = true;
      // 
      // ShowAllMemories
      // 
      resources.ApplyResources(this.ShowAllMemories, "ShowAllMemories");
      this.ShowAllMemories.Name = "ShowAllMemories";
      this.ShowAllMemories.UseVisualStyleBackColor = true;
      // 
      // MultiBackup
      // 
      resources.ApplyResources(this.MultiBackup, "MultiBackup");
      this.MultiBackup.Name = "MultiBackup";
      this.MultiBackup.UseVisualStyleBackColor = true;
      this.MultiBackup.CheckedChanged += new System.EventHandler(this.MultiBackup_CheckedChanged);
      // 
      // PrimaryForm
      // 
      this.AcceptButton = this.NextButton;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.BackButton;
      this.Controls.Add(this.Title);
      this.Controls.Add(this.Progress);
      this.Controls.Add(this.BackButton);
      this.Controls.Add(this.AdvancedButton);
      this.Controls.Add(this.NextButton);
      this.Controls.Add(this.MultiBackup);
      this.Controls.Add(this.ShowAllMemories);
      this.Controls.Add(this.SelfRelationsAreValid);
      this.Controls.Add(this.Liste);
      this.Controls.Add(this.Explanation);
      this.Name = "PrimaryForm";
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
      this.Shown += new System.EventHandler(this.PrimaryForm_Shown);
      this.Load += new System.EventHandler(this.PrimaryForm_Load);
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PrimaryForm_FormClosing);
      this.ResumeLayout(false);
      this.PerformLayout();

		}
		#endregion
	}
}
