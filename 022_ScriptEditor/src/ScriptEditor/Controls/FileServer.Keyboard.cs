using System.Windows.Forms;

namespace ScriptEditor.Controls
{
  internal partial class FileServer
  {
    /// <summary>
    /// The editor's own keys for the panel's actions, so they work wherever the panel is hosted. Mapping a key again
    /// replaces its action, so this may run on every document switch.
    /// </summary>
    public void SetupEditorKeyboardMappings(QWhale.Editor.SyntaxEdit editor)
    {
      editor.KeyList[Keys.F9] = DefaultBreakPointToggle;
      editor.KeyList[Keys.Control | Keys.F] = DisplayFindDialog;
      editor.KeyList[Keys.Control | Keys.H] = DisplayReplaceDialog;
      editor.KeyList[Keys.Control | Keys.G] = DisplayGotoLineDialog;
      editor.KeyList[Keys.F3] = FindNext;
      editor.KeyList[Keys.Shift | Keys.F3] = FindPrevious;
      editor.KeyList[Keys.Control | Keys.Z] = Undo;
      editor.KeyList[Keys.Control | Keys.Y] = Redo;
    }
  }
}
