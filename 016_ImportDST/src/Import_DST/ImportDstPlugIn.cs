/*
 * Registers a Rhino file importer for embroidery files and decides, on each import, whether to ask
 * the user for options before reading. ReadFile checks the file, and for .dst files it goes
 * through RunUi. In batch mode RunUi prompts on the command line; otherwise it opens the Eto
 * dialog only when the stored ShowOptionsDialog setting is on. The import's Options button reaches
 * the same dialog through DisplayOptionsDialog. Both prompts write the ImportJumps and
 * ShowOptionsDialog settings, which ReadFile reads when it hands the parsed Pattern to the
 * document.
 */
using System;
using System.IO;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.PlugIns;
using Rhino.Runtime;
using Rhino.UI;
using static Rhino.UI.Localization;

namespace Import_DST
{
    public class ImportDstPlugIn : FileImportPlugIn
    {
        public ImportDstPlugIn()
        {
            // The static Instance is set here so the nested dialog and the static command-line
            // prompt can reach the plug-in's settings.
            Instance = this;
        }

        /// <summary>Gets the only instance of the ImportDSTPlugIn plug-in.</summary>
        public static ImportDstPlugIn Instance { get; private set; }

        /// <summary>
        /// When true, DST jumps are converted into polylines.
        /// </summary>
        public bool ImportJumps
        {
            // Kept in the plug-in's persistent settings, so the value lasts between imports; until
            // something has been saved, jumps are not imported.
            get { return Settings.GetBool("ImportJumps", false); }
            set { Settings.SetBool("ImportJumps", value); }
        }

        /// <summary>
        /// When true, shows the options dialog when the user tries to import a DST file.
        /// </summary>
        public bool ShowOptionsDialog
        {
            // Defaults to false, so until the user turns it on, a plain .dst import reads the file
            // without opening the dialog.
            get { return Settings.GetBool("ShowOptionsDialog", false); }
            set { Settings.SetBool("ShowOptionsDialog", value); }
        }

        /// <summary>
        /// Overriden so we can add the DST extensions
        /// </summary>
        /// <param name="options"></param>
        /// <returns></returns>
        protected override FileTypeList AddFileTypes(FileReadOptions options)
        {
            var t = new FileTypeList();
            // Both extensions share one entry in the import file-type list; ReadFile tells them
            // apart again by extension.
            t.AddFileType(LocalizeString("Embroidery formats (*.dst, *.exp)", 1), "dst", "exp", true);

            return t;
        }

        /// <summary>
        /// Calls RunDialog or RunCommandLine if commandline mode
        /// </summary>
        public Result RunUi(bool bScripted = false, bool bInCommand = false)
        {
            // Scripted (batch) imports never open a window; they only get the command-line prompt.
            if (bScripted) return RunCommandLine();

            // Opening from a command forces the dialog; otherwise it appears only when the user
            // asked to see it, and with neither the import goes ahead on the stored settings as
            // Success.
            if (bInCommand || Instance.ShowOptionsDialog)
                return RunDialog(IntPtr.Zero, bInCommand);

            return Result.Success;
        }

        /// <summary>
        /// FileImportPlugIn.DisplayOptionsDialog override
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="description"></param>
        /// <param name="extension"></param>
        protected override void DisplayOptionsDialog(IntPtr parent, string description, string extension)
        {
            // ReSharper disable once UseOfImplicitGlobalInFunctionScope
            RunDialog(parent, true);
        }

        /// <summary>
        /// Calls options dialog, needed to extract Windows parent
        /// </summary>
        Result RunDialog(IntPtr parentHwnd, bool bInCommand = false)
        {
            var dialog = new ImportDstDialog();
            // Places the dialog where OnOk last saved it.
            dialog.RestorePosition();

           // A zero handle means no parent was given, so the main Rhino window is used; if that
           // handle cannot be turned into an Eto window, the dialog falls back to the Eto main
           // window.
           if (parentHwnd == IntPtr.Zero)
                parentHwnd = RhinoApp.MainWindowHandle();
            
            var parent = Rhino.UI.Runtime.PlatformServiceProvider.Service?.GetEtoWindow(parentHwnd);
            var result = dialog.ShowModal(parent ?? RhinoEtoApp.MainWindow);

            // Fires when the user has just confirmed with the do-not-show box checked during a
            // plain import: SaveSettings has set ShowOptionsDialog to false, so the message says
            // where the options can still be reached. Opened from the Options button (bInCommand
            // true), no message appears.
            if (result == Result.Success && !bInCommand && !Instance.ShowOptionsDialog)
            {
                Dialogs.ShowMessage(
                    LocalizeString(
                        "The Import DST options dialog has been turned off.\nTo edit Import DST options use the Options button on the Import dialog.",
                        2),
                    LocalizeString("Import DST", 3),
                    ShowMessageButton.OK,
                    ShowMessageIcon.Warning);
            }

            return result;
        }

        /// <summary>
        /// Commandline version of ReadFile
        /// </summary>
        /// <returns></returns>
        static Result RunCommandLine()
        {
            // The toggle starts from the stored ImportJumps value, with false shown as No and true
            // as Yes.
            var import_jumps = new OptionToggle(Instance.ImportJumps, LocalizeCommandOptionValue("No", 12), LocalizeCommandOptionValue("Yes", 13));

            var go = new GetOption();
            go.SetCommandPrompt(LocalizeString("Choose DST option", 4));
            go.AcceptNothing(true);

            var res = GetResult.Option;
            // Loops while the user keeps clicking options; pressing Enter returns Nothing, which
            // AcceptNothing allows, and ends the loop.
            while (GetResult.Option == res)
            {
                // The options are cleared and added again on each pass so the prompt shows the
                // toggle's current value.
                go.ClearCommandOptions();
                go.AddOptionToggle(LocalizeCommandOptionName("ImportJumps", 11), ref import_jumps);
                res = go.Get();

                if (GetResult.Option == res)
                {
                    // Each click is saved at once, so a later Escape does not undo a toggle that
                    // was already changed.
                    Instance.ImportJumps = import_jumps.CurrentValue;
                }
            }

            // Any result other than Cancel, Enter included, counts as Success.
            if (GetResult.Cancel == res) return Result.Cancel;
            return Result.Success;
        }

        /// <summary>
        /// FileImportPlugIn.ReadFile override
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="index"></param>
        /// <param name="doc"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        protected override bool ReadFile(string filename, int index, RhinoDoc doc, FileReadOptions options)
        {
            var fi = new FileInfo(filename);
            // A missing file is reported as a failed read before any prompt appears.
            if (!fi.Exists)
                return false;

            var extension = fi.Extension;
            var isDstFile = extension.Equals(".dst", StringComparison.OrdinalIgnoreCase);

            if (isDstFile)
            {
                // Only .dst files get options; if the user cancels the prompt or the dialog,
                // nothing is read.
                if (RunUi(options.BatchMode) != Result.Success)
                    return false;
            }

            var pattern = new Pattern();
            // Any other extension fails here, after the UI step, without reading.
            if (extension.Equals(".dst", StringComparison.OrdinalIgnoreCase))
                pattern.read_dst(filename);
            else
                if (extension.Equals(".exp", StringComparison.OrdinalIgnoreCase))
                    pattern.read_exp(filename);
                else
                    return false;

            // For .exp files jumps are always imported, because the ImportJumps setting is applied
            // only to .dst files; the method returns whatever AddToDoc reports.
            return pattern.AddToDoc(doc, isDstFile ? ImportJumps : true);
        }

        #region dst dialog

        /// <summary>
        /// Modal Eto dialog that edits the two settings and returns Success on OK and Cancel
        /// otherwise.
        /// </summary>
        private class ImportDstDialog : Dialog<Result>
        {
            readonly CheckBox m_import_jumps;
            readonly CheckBox m_do_not_display_this_dialog_check;

            public ImportDstDialog()
            {
                m_do_not_display_this_dialog_check = new CheckBox();

                Title = string.Format(LocalizeString("DST Import Options", 5));
                Resizable = false;
                // Starting with Cancel means closing the window without OK returns Cancel and
                // leaves the settings unchanged.
                Result = Result.Cancel;

                var importJumpsCheckbox = new CheckBox 
                { 
                    Text = LocalizeString("Import jumps", 6), 
                    Checked = Instance.ImportJumps 
                };

                m_import_jumps = importJumpsCheckbox;

                var okString = LocalizeString("OK", 7);
                DefaultButton = new Button { Text = okString };
                DefaultButton.Click += (sender, e) => OnOk(Result.Success);

                AbortButton = new Button { Text =  LocalizeString("Cancel", 8)};
                AbortButton.Click += (sender, e) => Close(Result.Cancel);

                var helpButton = new Button { Text =  LocalizeString("Help", 9)};

                m_do_not_display_this_dialog_check.Text = LocalizeString("Always use these settings. Do not show this dialog again.", 10);
                // The box shows the inverse of ShowOptionsDialog: checked means the dialog stays
                // hidden on later imports.
                m_do_not_display_this_dialog_check.Checked = !Instance.ShowOptionsDialog;

                var buttons = new TableRow(DefaultButton, AbortButton, helpButton);
                // Off Windows the Help button is left out of the row.
                if (!HostUtils.RunningOnWindows)
                {
                    // Mac button order is Cancel OK
                    buttons = new TableRow(AbortButton, DefaultButton);
                }

                var buttonLayout = new TableLayout
                {
                    Spacing = new Size(5, 5),
                    Rows = { buttons },
                };

                Content = new TableLayout
                {
                    Padding = new Padding(10),
                    Spacing = new Size(5, 10),
                    Rows =
                    {
                        m_import_jumps,
                        m_do_not_display_this_dialog_check,
                        buttonLayout
                    }
                };
            }

            void OnOk(Result result)
            {
                // Position and settings are saved before Close so that RunDialog, which reads
                // ShowOptionsDialog right after ShowModal returns, sees the new value.
                this.SavePosition();
                SaveSettings();
                Close(result);
            }

            void SaveSettings()
            {
                // Checked is nullable; a null state makes both settings false, because comparing
                // null with a definite value is false.
                Instance.ShowOptionsDialog = m_do_not_display_this_dialog_check.Checked == false;
                Instance.ImportJumps = m_import_jumps.Checked == true;
            }
        }

        #endregion
    }
}
