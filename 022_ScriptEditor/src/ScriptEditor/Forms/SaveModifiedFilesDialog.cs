using System;
using System.Linq;
using System.Windows.Forms;
using ScriptEditor.Model;

namespace ScriptEditor.Forms
{
  /// <summary>
  /// Asks whether the modified scripts are saved before they are closed.
  /// </summary>
  static class SaveModifiedFilesDialog
  {
    /// <summary>
    /// Yes saves them (forceSaveAs asks for a new file for each), No leaves them unsaved; false when the user
    /// cancels or a save fails, and then nothing should be closed. The excluded document is not asked about.
    /// </summary>
    public static bool RequestSaveAllModified(bool forceSaveAs, Guid excludeDocument = default(Guid))
    {
      ScriptDocument[] modified = Documents.OpenDocuments.Where(d => d.Modified && d.Id != excludeDocument).ToArray();
      if (modified.Length == 0) return true;

      DialogResult r = MessageBox.Show(
          "Save changes to these scripts?\n\n" + string.Join("\n", modified.Select(d => d.DisplayName.TrimEnd('*'))),
          "Save modified scripts", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
      if (r == DialogResult.Cancel) return false;
      if (r == DialogResult.No) return true;
      return modified.All(d => Documents.SaveDocument(d.Id, forceSaveAs));
    }
  }
}
