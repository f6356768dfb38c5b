// Stand-in for the text editor's selection (ICSharpCode.TextEditor.Document): one selection, from a start to an end
// position, told to listeners when it changes.
using System;
using System.Collections.Generic;

namespace ICSharpCode.TextEditor.Document
{
  public interface ISelection
  {
    TextLocation StartPosition { get; set; }
    TextLocation EndPosition { get; set; }
    int Offset { get; }
    int EndOffset { get; }
    int Length { get; }
    bool IsEmpty { get; }
    string SelectedText { get; }
  }

  public class DefaultSelection : ISelection
  {
    readonly IDocument m_document;
    public DefaultSelection(IDocument document, TextLocation startPosition, TextLocation endPosition)
    {
      m_document = document; StartPosition = startPosition; EndPosition = endPosition;
    }
    public TextLocation StartPosition { get; set; }
    public TextLocation EndPosition { get; set; }
    public int Offset => m_document.PositionToOffset(StartPosition);
    public int EndOffset => m_document.PositionToOffset(EndPosition);
    public int Length => Math.Max(0, EndOffset - Offset);
    public bool IsEmpty => Length == 0;
    public string SelectedText => m_document.GetText(Offset, Length);
  }

  public class SelectionManager
  {
    readonly TextArea m_area;
    internal SelectionManager(TextArea area) { m_area = area; }

    public List<ISelection> SelectionCollection { get; } = new List<ISelection>();
    public bool HasSomethingSelected => SelectionCollection.Count > 0 && !SelectionCollection[0].IsEmpty;
    public bool SelectionIsReadonly => m_area.Document.ReadOnly;
    public string SelectedText => HasSomethingSelected ? SelectionCollection[0].SelectedText : "";

    public void SetSelection(ISelection selection)
    {
      SelectionCollection.Clear();
      if (!selection.IsEmpty) SelectionCollection.Add(selection);
      SelectionChanged?.Invoke(this, EventArgs.Empty);
      m_area.Invalidate();
    }

    public void SetSelection(TextLocation start, TextLocation end)
    {
      if (start.CompareTo(end) > 0) { var t = start; start = end; end = t; }
      SetSelection(new DefaultSelection(m_area.Document, start, end));
    }

    public void ClearSelection()
    {
      if (SelectionCollection.Count == 0) return;
      SelectionCollection.Clear();
      SelectionChanged?.Invoke(this, EventArgs.Empty);
      m_area.Invalidate();
    }

    public void RemoveSelectedText()
    {
      if (!HasSomethingSelected) return;
      var selection = SelectionCollection[0];
      var offset = selection.Offset;
      var length = selection.Length;
      ClearSelection();
      m_area.Document.Remove(offset, length);
      m_area.Caret.Position = m_area.Document.OffsetToPosition(offset);
    }

    public event EventHandler SelectionChanged;
  }
}
