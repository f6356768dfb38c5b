using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Syntax.Snippets
{
  /// <summary>
  /// The panel of one snippet: it copies the snippet's fields into its controls (TransposeBackEndData), writes
  /// control edits back (TransposeFrontEndData) and keeps the controls' enabled states (UpdateUI).
  /// </summary>
  abstract class BaseSnippetControl : UserControl
  {
    public abstract void TransposeBackEndData();

    public abstract void TransposeFrontEndData();

    public abstract void UpdateUI();

    /// <summary>
    /// Marks a box whose text is no valid script name (a letter, then letters, digits or underscores).
    /// </summary>
    protected void HighlightControl(Control control)
    {
      bool valid = Regex.IsMatch(control.Text, "^[A-Za-z][A-Za-z0-9_]*$");
      control.BackColor = valid ? SystemColors.Window : Color.MistyRose;
    }
  }
}
