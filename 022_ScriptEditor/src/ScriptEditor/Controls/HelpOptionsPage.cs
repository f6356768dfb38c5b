/*
 * Shows and edits four stored help settings: a RhinoScript help file path, an online help URL, a
 * custom help file path and its menu tag. LoadEvent fills the text boxes from
 * Utility.PersistentSettings when the control loads, and SaveSettings writes them back. The browse
 * and default buttons only change the text boxes, so nothing is stored until SaveSettings is
 * called. The tag box is enabled only while a custom help file path is entered.
 */
using System;
using Rhino.Runtime;
using ScriptEditor;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;

namespace ScriptEditor.Controls
{
    internal partial class HelpOptionsPage : UserControl
    {
        public HelpOptionsPage()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Looks for name + ".chm" in the plugin resource folder; for "Foo" that is
        /// ResourceFolder\Foo.chm. If that file is absent it returns the default RhinoScript help
        /// file instead.
        /// </summary>
        public static string FindCustomPluginHelpFile(string name)
        {
            string fPath = Path.Combine(EditScriptPlugIn.ResourceFolder.FullName, name + ".chm");
            if (File.Exists(fPath)) return fPath;

            return Utility.PersistentSettings.FindDefaultRhinoScriptHelpFile();
        }

        #region FORM HANDLERS
        /// <summary>
        /// Copies the text verbatim; while the custom file box is empty, the tag box holds the
        /// placeholder "Custom help...", and that text is what gets stored.
        /// </summary>
        public void SaveSettings()
        {
            Utility.PersistentSettings.RhinoScriptHelpPath = this.txtRhinoScriptHelpPath.Text;
            Utility.PersistentSettings.MSDNHelpUrl = this.txtMSDNHelpUrl.Text;
            Utility.PersistentSettings.CustomHelpPath = this.txtCustomHelpFile.Text;
            Utility.PersistentSettings.CustomHelpTag = this.txtCustomHelpTag.Text;
        }
        
        /// <summary>
        /// Setting the custom file path raises CustomHelpTextBoxTextChangedEvent if the text
        /// changes, so the tag box state is settled before the stored tag is written last.
        /// </summary>
        private void LoadEvent(object sender, EventArgs e)
        {
            this.txtRhinoScriptHelpPath.Text = Utility.PersistentSettings.RhinoScriptHelpPath;
            this.txtMSDNHelpUrl.Text = Utility.PersistentSettings.MSDNHelpUrl;
            this.txtCustomHelpFile.Text = Utility.PersistentSettings.CustomHelpPath;
            this.txtCustomHelpTag.Text = Utility.PersistentSettings.CustomHelpTag;
        }
        private void DefaultRSHelpFileLocationButtonClick(object sender, EventArgs e)
        {
            this.txtRhinoScriptHelpPath.Text = Utility.PersistentSettings.FindDefaultRhinoScriptHelpFile();
        }

        private void DefaultMSDNHelpLocationButtonClick(object sender, EventArgs e)
        {
            this.txtMSDNHelpUrl.Text = "http://msdn.microsoft.com/library/en-us/script56/html/ddfa5183-d458-41bc-a489-070296ced968.asp";
        }

        private void MSDNLinkURLClickEvent(object sender, EventArgs e)
        {
            // Process.Start hands the URL to the shell, and any failure, such as a malformed URL,
            // is silently ignored.
            try
            {
                Process.Start(this.txtMSDNHelpUrl.Text);
            }
            catch (Exception) { }
        }

        private void BrowseForRSHelpButtonClickEvent(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Title = "Locate a RhinoScript helpfile you want to use";
            dlg.FileName = txtRhinoScriptHelpPath.Text;
            dlg.Filter = "Compiled Html help (*.chm)|*.chm|General help (*.chm; *.hlp; *.pdf; *.exe)|*.chm;*.hlp;*.pdf;*.exe|All files (*.*)|*.*";
            
            // The box changes only when the dialog is confirmed and the chosen file exists.
            if (DialogResult.OK == dlg.ShowDialog() && File.Exists(dlg.FileName))
            {
                this.txtRhinoScriptHelpPath.Text = dlg.FileName;
            }
        }

        private void BrowseCustomHelpButtonClickEvent(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Title = "Locate a helpfile you want to use";
            dlg.FileName = txtCustomHelpFile.Text;
            dlg.Filter = "Compiled Html help (*.chm)|*.chm|General help (*.chm; *.hlp; *.pdf; *.exe)|*.chm;*.hlp;*.pdf;*.exe|All files (*.*)|*.*";

            if (DialogResult.OK == dlg.ShowDialog() && File.Exists(dlg.FileName))
            {
                this.txtCustomHelpFile.Text = dlg.FileName;
            }
        }

        /// <summary>
        /// An empty path disables the tag box, stashes its text in Tag and shows the placeholder. A
        /// non-empty path restores the stashed text, with a null Tag formatting to "". For example,
        /// clearing the path with tag "Docs" stashes "Docs", and typing again restores it.
        /// </summary>
        private void CustomHelpTextBoxTextChangedEvent(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(this.txtCustomHelpFile.Text))
            {
                this.txtCustomHelpTag.Enabled = false;
                this.txtCustomHelpTag.Tag = this.txtCustomHelpTag.Text;
                this.txtCustomHelpTag.Text = "Custom help...";
            }
            else if (!this.txtCustomHelpTag.Enabled)
            {
                this.txtCustomHelpTag.Enabled = true;
                this.txtCustomHelpTag.Text = string.Format("{0}", this.txtCustomHelpTag.Tag);
            }
        }
        #endregion
    }
}
