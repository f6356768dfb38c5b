/*
 * A modeless find and replace window bound to one editor at a time: Execute stores the editor,
 * sets the mode and shows the window owned by the editor's form, and the button handlers then
 * search and replace in that stored editor. The Find and Replace modes differ only in the caption
 * and in which controls are enabled. Closing by the user just hides the window, so the same
 * instance and its last search text are reused.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using QWhale.Editor;

namespace ScriptEditor.Forms
{
  /// <summary>
  /// The editor's find and replace window; it stays open beside the editor it searches.
  /// </summary>
  class SearchDialog : Form, QWhale.Editor.Dialogs.ISearchDialog
  {
    private readonly TextBox txtFind = new TextBox();
    private readonly TextBox txtReplace = new TextBox();
    private readonly CheckBox chkMatchCase = new CheckBox { Text = "Match case", AutoSize = true };
    private readonly Button btnFindNext = new Button { Text = "Find next" };
    private readonly Button btnReplace = new Button { Text = "Replace" };
    private readonly Button btnReplaceAll = new Button { Text = "Replace all" };
    private readonly Label lblResult = new Label { AutoSize = true };
    /// <summary>
    /// Null until Execute runs; the handlers use it directly, so Execute must come before any
    /// button click, which holds because the window is first shown there.
    /// </summary>
    private SyntaxEdit m_editor;

    public SearchDialog()
    {
      Text = "Find";
      FormBorderStyle = FormBorderStyle.FixedToolWindow;
      ShowInTaskbar = false;
      ClientSize = new Size(MainWindow.ScaleInt(360), MainWindow.ScaleInt(120));
      TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 3, Padding = new Padding(6) };
      table.Controls.Add(new Label { Text = "Find", AutoSize = true }, 0, 0);
      table.Controls.Add(txtFind, 1, 0);
      table.Controls.Add(btnFindNext, 2, 0);
      table.Controls.Add(new Label { Text = "Replace", AutoSize = true }, 0, 1);
      table.Controls.Add(txtReplace, 1, 1);
      table.Controls.Add(btnReplace, 2, 1);
      table.Controls.Add(chkMatchCase, 1, 2);
      table.Controls.Add(btnReplaceAll, 2, 2);
      table.Controls.Add(lblResult, 1, 3);
      txtFind.Width = txtReplace.Width = MainWindow.ScaleInt(200);
      Controls.Add(table);
      // Enter runs Find next.
      AcceptButton = btnFindNext;

      btnFindNext.Click += FindNextClickEvent;
      btnReplace.Click += ReplaceClickEvent;
      btnReplaceAll.Click += ReplaceAllClickEvent;
    }

    /// <summary>
    /// Shows the window for the editor, with the editor's selected text to find.
    /// </summary>
    public void Execute(SyntaxEdit editor, bool replace)
    {
      m_editor = editor;
      Text = replace ? "Replace" : "Find";
      txtReplace.Enabled = btnReplace.Enabled = btnReplaceAll.Enabled = replace;
      // Only a single-line selection replaces the find text; otherwise the previous search text
      // stays.
      if (editor.Selection.SelectionLength > 0 && !editor.Selection.SelectedText.Contains("\n"))
        txtFind.Text = editor.Selection.SelectedText;
      lblResult.Text = "";
      // Shown once with the editor's form as owner, which keeps it above that form; later calls
      // only activate it.
      if (!Visible) Show(editor.FindForm());
      Activate();
    }

    private void FindNextClickEvent(object sender, EventArgs e)
    {
      // Clears the label on a match and shows Not found otherwise.
      lblResult.Text = m_editor.Find(txtFind.Text, true, chkMatchCase.Checked) ? "" : "Not found";
    }

    /// <summary>
    /// Replaces the selection when it is a match, then finds the next one.
    /// </summary>
    private void ReplaceClickEvent(object sender, EventArgs e)
    {
      StringComparison comparison = chkMatchCase.Checked ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
      // With Match case off, a selection ABC matches find text abc and is replaced; when nothing
      // or a non-match is selected, as before the first Find, only the search runs.
      if (string.Equals(m_editor.Selection.SelectedText, txtFind.Text, comparison))
        m_editor.Selection.SelectedText = txtReplace.Text;
      FindNextClickEvent(sender, e);
    }

    private void ReplaceAllClickEvent(object sender, EventArgs e)
    {
      // Shows the count that ReplaceAll returns, for example 3 replaced.
      lblResult.Text = string.Format("{0} replaced", m_editor.ReplaceAll(txtFind.Text, txtReplace.Text, chkMatchCase.Checked));
    }

    /// <summary>
    /// Closing only hides the window, so the editor can show it again.
    /// </summary>
    protected override void OnFormClosing(FormClosingEventArgs e)
    {
      base.OnFormClosing(e);
      if (e.CloseReason == CloseReason.UserClosing)
      {
        e.Cancel = true;
        Hide();
      }
    }
  }
}
