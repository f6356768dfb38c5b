/*
 * Modal options dialog for the Python plug-in. The constructor copies the current settings into
 * its controls: search paths, tab conversion, file watching and online help. The Add, Remove and
 * Font buttons change only the form's own copies. ShowOptionsDialog writes them back to the
 * plug-in and editor only when OK is pressed, so Cancel changes nothing.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace RhinoDLR_Python
{
  /// <summary>The plug-in's options: the folders scripts import from, the editor's font and tabs, file watching, help.</summary>
  class OptionsForm : Form
  {
    readonly ListBox m_paths = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
    readonly CheckBox m_tabs = new CheckBox { Text = "Convert tabs to spaces", AutoSize = true };
    readonly CheckBox m_watch = new CheckBox { Text = "Reload scripts changed outside the editor", AutoSize = true };
    readonly CheckBox m_online_help = new CheckBox { Text = "Use online help", AutoSize = true };
    /// <summary>
    /// Working copy of the editor font, replaced by the Font button and applied only on OK.
    /// </summary>
    Font m_font = ScriptForm.EditorFont;

    OptionsForm()
    {
      Text = "Python Options";
      StartPosition = FormStartPosition.CenterParent;
      ShowInTaskbar = MinimizeBox = false;
      ClientSize = new Size(460, 300);
      var plugin = IronPythonPlugIn.thePlugIn;
      // Only user-added folders appear here; SearchPaths appends the script folder and library
      // itself.
      m_paths.Items.AddRange(plugin.UserSearchPaths);
      m_tabs.Checked = ScriptForm.ConvertTabsToSpaces;
      m_watch.Checked = plugin.WatchFiles;
      m_online_help.Checked = plugin.UseOnlineHelpForRhinoScriptSyntax;

      var add = new Button { Text = "Add…", Width = 90 };
      add.Click += (s, e) =>
      {
        // Cancelling, or picking a folder already listed, leaves the list unchanged.
        using (var dialog = new FolderBrowserDialog())
          if (dialog.ShowDialog(this) == DialogResult.OK && !m_paths.Items.Contains(dialog.SelectedPath))
            m_paths.Items.Add(dialog.SelectedPath);
      };
      var remove = new Button { Text = "Remove", Width = 90 };
      // Does nothing when no path is selected.
      remove.Click += (s, e) => { if (m_paths.SelectedIndex >= 0) m_paths.Items.RemoveAt(m_paths.SelectedIndex); };
      var font = new Button { Text = "Font…", Width = 90 };
      font.Click += (s, e) =>
      {
        // FixedPitchOnly limits the choice to monospaced fonts.
        using (var dialog = new FontDialog { Font = m_font, FixedPitchOnly = true })
          if (dialog.ShowDialog(this) == DialogResult.OK)
            m_font = dialog.Font;
      };
      var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Width = 90 };
      var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Width = 90 };
      AcceptButton = ok;
      CancelButton = cancel;

      var buttons = new FlowLayoutPanel { Dock = DockStyle.Right, FlowDirection = FlowDirection.TopDown, Width = 100 };
      buttons.Controls.AddRange(new Control[] { add, remove, font });
      var checks = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.TopDown, Height = 110 };
      // Right-to-left flow puts Cancel, added first, at the far right with OK beside it.
      var bottom = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, Width = 440, Height = 32 };
      bottom.Controls.AddRange(new Control[] { cancel, ok });
      checks.Controls.AddRange(new Control[] { m_tabs, m_watch, m_online_help, bottom });
      var label = new Label { Text = "Module search paths:", Dock = DockStyle.Top };
      // m_paths goes in first, so WinForms docks it last and it fills the space the other panels
      // leave.
      Controls.AddRange(new Control[] { m_paths, buttons, label, checks });
    }

    public static void ShowOptionsDialog(IWin32Window owner)
    {
      using (var form = new OptionsForm())
      {
        if (form.ShowDialog(owner) != DialogResult.OK)
          return;
        var plugin = IronPythonPlugIn.thePlugIn;
        // The folders are joined with the path separator into one stored setting.
        plugin.UserSearchPaths = form.m_paths.Items.Cast<string>().ToArray();
        // OnWatchFilesChanged fires only when the value actually changes.
        plugin.WatchFiles = form.m_watch.Checked;
        plugin.UseOnlineHelpForRhinoScriptSyntax = form.m_online_help.Checked;
        ScriptForm.ConvertTabsToSpaces = form.m_tabs.Checked;
        // EditorFont is assigned only when the chosen font differs from the current one.
        if (!form.m_font.Equals(ScriptForm.EditorFont))
          ScriptForm.EditorFont = form.m_font;
      }
    }
  }
}
