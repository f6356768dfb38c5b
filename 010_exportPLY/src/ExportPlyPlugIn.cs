/*
 * Registers a Rhino export plug-in that writes the document to a PLY file. Export options live in
 * the plug-in Settings under the keys ExportASCII, ExportNormals, ExportColors, ExportMaterial and
 * DoNotShowDialog. WriteFile first calls Ui, which either shows a modal Eto dialog or prompts on
 * the command line, and then reads those keys back into FilePlyWriteOptions for FilePly.Write. The
 * Settings store is the only channel between the UI and the writer, so Ui must save the choices
 * before WriteFile reads them. The Options button in the export file dialog reaches the same Ui
 * through DisplayOptionsDialog.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.PlugIns;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Runtime;

namespace export_PLY
{
  public class ExportPlyPlugIn : FileExportPlugIn
  {
    MeshingParameters m_mp = MeshingParameters.Default;
    public ExportPlyPlugIn()
    {
      // Instance refers to the most recently constructed plug-in object.
      Instance = this;
    }

    ///<summary>Gets the only instance of the ExportPLY plug-in.</summary>
    public static ExportPlyPlugIn Instance { get; private set; }

    protected override FileTypeList AddFileTypes(FileWriteOptions options)
    {
      var rc = new FileTypeList();
      // This registers a single ".ply" file type. The true flag shows an Options button in the
      // export file dialog, and that button leads to DisplayOptionsDialog.
      rc.AddFileType("PLY (*.ply)", "ply", true);
      return rc;
    }

    protected override WriteFileResult WriteFile(string filename, int index, RhinoDoc doc, FileWriteOptions options)
    {
      // When dialog boxes are suppressed, as in a scripted export, Ui falls back to command-line
      // prompts.
      var bShowDialog = !options.SuppressDialogBoxes;

      // IntPtr.Zero lets Ui choose Rhino's main window as the parent. Passing bInCommand false
      // means the stored DoNotShowDialog choice is honored.
      var result = Ui(IntPtr.Zero, bShowDialog, false);

      // Cancel maps to a cancelled write, and any other non-success result maps to Failure.
      if (Result.Cancel == result)
        return WriteFileResult.Cancel;
      if (result != Result.Success)
        return WriteFileResult.Failure;

      // Values come from Settings rather than from the dialog, so an export that skipped the
      // dialog still uses the last saved choices. These defaults apply only to keys that were
      // never stored.
      var ply_opts = new FilePlyWriteOptions(options)
      {
        ExportASCII = Settings.GetBool("ExportASCII", true),
        ExportNormals = Settings.GetBool("ExportNormals", true),
        ExportColors = Settings.GetBool("ExportColors", false),
        ExportMaterial = Settings.GetBool("ExportMaterial", true)
      };


      return FilePly.Write(filename, doc, ply_opts);

    }

    /// <summary>
    /// Passing true for bInCommand forces the dialog to appear even after the user turned it off,
    /// and it skips the turned-off notice.
    /// </summary>
    protected override void DisplayOptionsDialog(IntPtr parent, string description, string extension)
    {
      Ui(parent, true, true);
    }

    /// <summary>
    /// Each toggle is seeded from Settings. OptionToggle takes the false label first and the true
    /// label second, so ExportType Binary stores false and ASCII stores true.
    /// </summary>
    private Result CommandLineUi()
    {
      var go = new GetOption();
      go.SetCommandPrompt(Localization.LocalizeString("Set Export Options", 1));
      go.AcceptNothing(true);

      var export_ascii = new OptionToggle(Settings.GetBool("ExportASCII", true), Localization.LocalizeString("Binary", 2), Localization.LocalizeString("ASCII", 3));
      go.AddOptionToggle(Localization.LocalizeString("ExportType", 4), ref export_ascii);

      var export_normals = new OptionToggle(Settings.GetBool("ExportNormals", true), Localization.LocalizeString("No", 5), Localization.LocalizeString("Yes", 6));
      go.AddOptionToggle("ExportNormals", ref export_normals);

      var export_colors = new OptionToggle(Settings.GetBool("ExportColors", true), Localization.LocalizeString("No", 7), Localization.LocalizeString("Yes", 8));
      go.AddOptionToggle(Localization.LocalizeString("ExportColors", 9), ref export_colors);

      var export_material = new OptionToggle(Settings.GetBool("ExportMaterial", true), Localization.LocalizeString("No", 10), Localization.LocalizeString("Yes", 11));
      go.AddOptionToggle(Localization.LocalizeString("ExportMaterial", 12), ref export_material);

      // Each option click returns GetResult.Option and flips its toggle in place through the ref
      // binding. The loop keeps prompting until Enter, which AcceptNothing allows, or until
      // another result ends it.
      var res = GetResult.Option;
      while (GetResult.Option == res)
        res = go.Get();

      // Only Cancel discards the edits. Every other result that ends the loop saves the toggles.
      if (GetResult.Cancel == res)
        return Result.Cancel;

      Settings.SetBool("ExportASCII", export_ascii.CurrentValue);
      Settings.SetBool("ExportNormals", export_normals.CurrentValue);
      Settings.SetBool("ExportColors", export_colors.CurrentValue);
      Settings.SetBool("ExportMaterial", export_material.CurrentValue);

      return Result.Success;
    }

    public Result Ui(IntPtr parentHwnd, bool bShowDialog, bool bInCommand)
    {
      var rc = Result.Success;

      if (bShowDialog)
      {

        // Showing a dialog is requested, but the dialog is shown only if the user has not disabled
        // it or the call comes from the Options button. When the dialog is skipped, rc stays
        // Success, so the saved settings are used silently.
        if (!Settings.GetBool("DoNotShowDialog", false) | bInCommand)
        {
          // Index 0 is ASCII and index 1 is Binary, which matches the item order in
          // ExportPlyDialog.
          var dlg = new ExportPlyDialog
          {
            RadioAscii = { SelectedIndex = Settings.GetBool("ExportASCII", true) ? 0 : 1 },
            CheckNormals = { Checked = Settings.GetBool("ExportNormals", true) },
            CheckColors = { Checked = Settings.GetBool("ExportColors", true) },
            CheckMaterial = { Checked = Settings.GetBool("ExportMaterial", true) },
            CheckShowDialog = { Checked = Settings.GetBool("DoNotShowDialog", false) }
          };
          // The native parent handle is converted to an Eto window when a platform service is
          // available. Otherwise the dialog falls back to Rhino's Eto main window.
          if (parentHwnd == IntPtr.Zero) parentHwnd = RhinoApp.MainWindowHandle();
          var parent_window = PlatformServiceProvider.Service?.GetEtoWindow(parentHwnd);
          rc = dlg.ShowModal(parent_window ?? RhinoEtoApp.MainWindow);

          if (rc == Result.Success)
          {
            if (!bInCommand)
            {
              // This check runs before DoNotShowDialog is overwritten below, so it compares
              // against the old value. The notice shows whenever the checkbox differs from what
              // was stored.
              if (Settings.GetBool("DoNotShowDialog", false) != (dlg.CheckShowDialog.Checked ?? false))
                new ExportPlyDisableDialogDialog().ShowModal(RhinoEtoApp.MainWindow);
            }

            // Selecting index 0 (ASCII) stores true.
            Settings.SetBool("ExportASCII", dlg.RadioAscii.SelectedIndex == 0);
            // Checked is a nullable bool, so an indeterminate state is saved as false.
            Settings.SetBool("ExportNormals", dlg.CheckNormals.Checked ?? false);
            Settings.SetBool("ExportColors", dlg.CheckColors.Checked ?? false);
            Settings.SetBool("ExportMaterial", dlg.CheckMaterial.Checked ?? false);
            Settings.SetBool("DoNotShowDialog", dlg.CheckShowDialog.Checked ?? false);

          }

        }

      }
      else
        rc = CommandLineUi();

      return rc;
    }

    protected override void ResetMessageBoxes()
    {
      // Clearing the flag makes the options dialog appear again on the next export.
      Settings.SetBool("DoNotShowDialog", false);
    }

    /// <summary>
    /// This notice tells the user how to reach the options again after the dialog has been
    /// disabled. It has only an OK button.
    /// </summary>
    class ExportPlyDisableDialogDialog : Dialog<Result>
    {
      public ExportPlyDisableDialogDialog()
      {
        Title = Localization.LocalizeString("Export PLY", 13);
        Resizable = false;
        // Presetting Success means closing the window frame returns the same result as pressing
        // OK.
        Result = Result.Success;

        DefaultButton = new Button
        {
          Text = "OK"
        };

        DefaultButton.Click += (sender, e) =>
        {
          Close(Result.Success);
        };

        // The two null cells act as scaling spacers that push the OK button to the right.
        var buttonLayout = new TableLayout
        {
          Padding = new Padding(0, 10, 0, 0),
          Width = 50,
          Rows =
            {
              new TableRow(null, null, DefaultButton),
            }
        };

        Content = new TableLayout
        {
          Padding = new Padding(10),
          Rows = {
              new TableRow(new Label{ Text = Localization.LocalizeString("The Export PLY options dialog has been turned off.\nTo edit Export PLY options use the Options button on the Export dialog.", 14)}),
              null,
              null,
              new TableRow{ Cells = { buttonLayout }}
          }
        };
      }


      void OnOkClick(object sender, EventArgs e)
      {
        Close(Result.Success);
      }
    }

    /// <summary>
    /// The controls are public readonly fields so that Ui can seed them before ShowModal and read
    /// them afterwards.
    /// </summary>
    class ExportPlyDialog : Dialog<Result>
    {
      public readonly RadioButtonList RadioAscii;
      public readonly CheckBox CheckNormals;
      public readonly CheckBox CheckColors;
      public readonly CheckBox CheckMaterial;
      public readonly CheckBox CheckShowDialog;

      public ExportPlyDialog()
      {
        Title = Localization.LocalizeString("Export PLY", 15);
        Resizable = true;
        // Presetting Cancel means closing the window without pressing OK makes Ui, and therefore
        // WriteFile, report a cancel.
        Result = Result.Cancel;

        // The item order defines the index mapping that Ui uses to store ExportASCII.
        RadioAscii = new RadioButtonList
        {
          Items =
            {
              Localization.LocalizeString("ASCII", 16),
              Localization.LocalizeString("Binary", 17)
            },
          Orientation = Orientation.Vertical
        };

        CheckNormals = new CheckBox
        {
          Text = Localization.LocalizeString("Export vertex normals", 18)
        };
        CheckColors = new CheckBox
        {
          Text = Localization.LocalizeString("Export vertex colors", 19)
        };
        CheckMaterial = new CheckBox
        {
          Text = Localization.LocalizeString("Export object material", 20)
        };

        CheckShowDialog = new CheckBox
        {
          Text = Localization.LocalizeString("Always use these settings.  Do not show this dialog again.", 21)
        };

        var optionsLayout = new TableLayout
        {
          Spacing = new Size(5, 5),
          Rows =
            {
              new TableRow(new TableLayout { Spacing = new Size(5, 0),
                                    Rows = {
                                              new TableRow(new Label { Text = Localization.LocalizeString("Output type:", 27), VerticalAlignment = VerticalAlignment.Top}, RadioAscii)
                                            }
                                  }),
              null,
              new TableRow(CheckNormals),
              new TableRow(CheckColors),
              new TableRow(CheckMaterial),
              null,
              null,
              new TableRow(CheckShowDialog)
            }
        };

        DefaultButton = new Button { Text = Localization.LocalizeString("OK", 22) };
        // DefaultButton responds to Enter and AbortButton responds to Escape, and each closes the
        // dialog with its matching result.
        DefaultButton.Click += (sender, e) => Close(Result.Success);

        AbortButton = new Button { Text = Localization.LocalizeString("Cancel", 23) };
        AbortButton.Click += (sender, e) => Close(Result.Cancel);

        var helpbutton = new Button { Text = Localization.LocalizeString("Help", 24) };
        helpbutton.Click += (sender, e) => CallForHelp();

        TableRow buttonlist;
        // On macOS the Help button sits at the left and OK is rightmost. Elsewhere the buttons are
        // centered between null spacers with OK first.
        if (HostUtils.RunningOnOSX)
        {
          helpbutton.Style = "mac-help";
          buttonlist = new TableRow(helpbutton, null, null, AbortButton, DefaultButton);
        }
        else
          buttonlist = new TableRow(null, DefaultButton, AbortButton, helpbutton, null);

        var buttonLayout = new TableLayout
        {
          Spacing = new Size(5, 5),
          Rows = { buttonlist }
        };

        Content = new TableLayout
        {
          Padding = new Padding(10),
          Spacing = new Size(5, 5),
          Rows =
          {
            new TableRow { Cells = { optionsLayout } },
            null,
            null,
            // Final buttons
            new TableRow { Cells = { buttonLayout } }
          }
        };

      }


      public string HelpUrl
      {
        // This is a relative help topic path handed to RhinoHelp.Show.
        get { return @"fileio/polygon_file_format_ply_import_export.htm"; }
      }

      void CallForHelp()
      {
        RhinoHelp.Show(HelpUrl);
      }

      void OnOkClick(object sender, EventArgs e)
      {
        Close(Result.Success);
      }

      void OnCancelClick(object sender, EventArgs e)
      {
        Close(Result.Cancel);
      }

      void OnHelp(object sender, EventArgs e)
      {
        CallForHelp();
      }

    }

  }

}
