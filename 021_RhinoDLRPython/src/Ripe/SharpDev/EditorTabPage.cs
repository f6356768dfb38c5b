using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FindReplace;
using ICSharpCode.TextEditor;
using ICSharpCode.TextEditor.Document;
using ICSharpCode.TextEditor.Gui.CompletionWindow;
using RhinoDLR_Python;
using ScriptEditor.Model;

namespace Ripe.SharpDev
{
  /// <summary>
  /// The editor of one script, stacked with the others in the editor window's panel. It edits the script's own text,
  /// indents and folds Python, offers code completion, marks breakpoints and the line a debug stop is on, and is the
  /// target of the find and replace box.
  /// </summary>
  class EditorTabPage : TextEditorControl
  {
    readonly ScriptDocument m_script;
    readonly Action<string> m_write_help;
    readonly List<TextMarker> m_search_marks = new List<TextMarker>();
    TextMarker m_active_line;
    CodeCompletionWindow m_completion;
    ICompletionDataProvider m_module_name_provider, m_module_item_provider, m_dot_provider;

    public EditorTabPage(ScriptDocument script, Action<string> writeHelp)
    {
      m_script = script;
      m_write_help = writeHelp;
      Dock = DockStyle.Fill;
      Document = script.TextDocument;
      Document.FormattingStrategy = new PythonFormattingStrategy();
      Document.FoldingManager.FoldingStrategy = new PythonFoldingStrategy();
      Document.FoldingManager.UpdateFoldings(null, null);
      Document.DocumentChanged += OnDocumentChanged;

      var area = ActiveTextAreaControl.TextArea;
      area.KeyEventHandler += OnTextAreaKey;
      area.SelectionManager.SelectionChanged += (s, e) => SearchProvider?.OnSelectionChanged(this, e);
      area.Caret.PositionChanged += (s, e) => SearchProvider?.OnCaretMoved(this, e);
      // One search box serves every tab in turn, so its actions work on the tab it names.
      SearchProvider = new SearchProvider(this, Select, Mark, ClearMarks,
        c => ((EditorTabPage)c).ActiveTextAreaControl.SelectionManager.SelectedText,
        c => ((EditorTabPage)c).SelectionOrCaret.Offset, c => ((EditorTabPage)c).SelectionOrCaret.Length, SetText);
    }

    public Guid DocumentId => m_script.Id;
    public SearchProvider SearchProvider { get; set; }

    public ICompletionDataProvider ModuleNameProvider => m_module_name_provider ?? (m_module_name_provider = new ModuleNameCompletionProvider(CodeComplete.Intellisense));
    public ICompletionDataProvider ModuleItemProvider => m_module_item_provider ?? (m_module_item_provider = new ModuleItemCompletionProvider(CodeComplete.Intellisense));
    public ICompletionDataProvider DotProvider => m_dot_provider ?? (m_dot_provider = new DotCompletionProvider(CodeComplete.Intellisense));

    void OnDocumentChanged(object sender, DocumentEventArgs e)
    {
      Document.FoldingManager.UpdateFoldings(null, null);
      SearchProvider?.OnControlTextChanged(this, e);
    }

    /// <summary>Each typed character goes to an open completion list first, then may open one.</summary>
    bool OnTextAreaKey(char ch)
    {
      if (m_completion != null && m_completion.ProcessKeyEvent(ch))
        return true;
      if (m_completion != null || !Intellisense.Enabled)
        return false;
      var provider = CodeComplete.GetCompletionProvider(this, ch);
      if (provider == null)
        return false;
      m_completion = CodeCompletionWindow.ShowCompletionWindow(FindForm(), this, m_script.FullPath ?? "", provider, ch);
      if (m_completion != null)
      {
        m_completion.Closed += (s, e) => m_completion = null;
        m_completion.SelectedIndexChanged += (s, e) =>
        {
          var description = (m_completion?.SelectedItem as ICompletionData)?.Description;
          if (!string.IsNullOrEmpty(description))
            m_write_help(description);
        };
      }
      return false;
    }

    /// <summary>A key the editor window saw first: the editor's own keys are done here, once.</summary>
    public void ProcessKeyDown(KeyEventArgs e)
    {
      var area = ActiveTextAreaControl.TextArea;
      if (area.Focused && area.ExecuteDialogKey(e.KeyData))
      {
        e.Handled = true;
        e.SuppressKeyPress = true;
      }
    }

    public void ToggleBreakPoint()
    {
      int line = ActiveTextAreaControl.Caret.Line;
      var marks = Document.BookmarkManager;
      var mark = marks.Marks.FirstOrDefault(m => m.LineNumber == line);
      if (mark != null)
        marks.RemoveMark(mark);
      else
        marks.AddMark(new Bookmark(Document, new TextLocation(0, line)));
      Refresh();
    }

    public void ClearAllBreakPoints()
    {
      Document.BookmarkManager.Clear();
      Refresh();
    }

    /// <summary>Marks the line a debug stop is on (counted from 0); -1 clears the mark.</summary>
    public void SetActiveBreakPoint(int line)
    {
      if (m_active_line != null)
        Document.MarkerStrategy.RemoveMarker(m_active_line);
      m_active_line = null;
      var segment = line < 0 ? null : Document.GetLineSegment(line);
      if (segment != null)
      {
        m_active_line = new TextMarker(segment.Offset, segment.Length, TextMarkerType.SolidBlock, Color.Yellow);
        Document.MarkerStrategy.AddMarker(m_active_line);
      }
      Refresh();
    }

    ISelection SelectionOrCaret
    {
      get
      {
        var area = ActiveTextAreaControl.TextArea;
        return area.SelectionManager.HasSomethingSelected ? area.SelectionManager.SelectionCollection[0]
          : new DefaultSelection(Document, area.Caret.Position, area.Caret.Position);
      }
    }

    static void Select(Control target, int offset, int length)
    {
      var tab = (EditorTabPage)target;
      var start = tab.Document.OffsetToPosition(offset);
      var end = tab.Document.OffsetToPosition(offset + length);
      tab.ActiveTextAreaControl.Caret.Position = end;
      if (length > 0)
        tab.ActiveTextAreaControl.SelectionManager.SetSelection(start, end);
      else
        tab.ActiveTextAreaControl.SelectionManager.ClearSelection();
    }

    static void Mark(Control target, int offset, int length, Color color)
    {
      var tab = (EditorTabPage)target;
      var marker = new TextMarker(offset, length, TextMarkerType.SolidBlock, color);
      tab.m_search_marks.Add(marker);
      tab.Document.MarkerStrategy.AddMarker(marker);
    }

    static int ClearMarks(Control target)
    {
      var tab = (EditorTabPage)target;
      int count = tab.m_search_marks.Count;
      foreach (var marker in tab.m_search_marks)
        tab.Document.MarkerStrategy.RemoveMarker(marker);
      tab.m_search_marks.Clear();
      return count;
    }

    /// <summary>Puts text in place of the selection, or of the whole text when nothing is selected.</summary>
    static void SetText(Control target, string text)
    {
      var tab = (EditorTabPage)target;
      var selection = tab.ActiveTextAreaControl.SelectionManager.HasSomethingSelected ? tab.SelectionOrCaret : null;
      tab.ActiveTextAreaControl.SelectionManager.ClearSelection();
      if (selection != null)
        tab.Document.Replace(selection.Offset, selection.Length, text);
      else
        tab.Document.Replace(0, tab.Document.TextLength, text);
    }
  }
}
