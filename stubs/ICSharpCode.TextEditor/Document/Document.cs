// Stand-in for the text editor's document model (ICSharpCode.TextEditor.Document): the text with its line table,
// undo, bookmarks (breakpoints), markers (search hits, the active line) and fold markers. Words are split plainly.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;

namespace ICSharpCode.TextEditor.Document
{
  public interface ISegment
  {
    int Offset { get; }
    int Length { get; }
  }

  public delegate void DocumentEventHandler(object sender, DocumentEventArgs e);

  public class DocumentEventArgs : EventArgs
  {
    public DocumentEventArgs(IDocument document, int offset, int length, string text)
    {
      Document = document; Offset = offset; Length = length; Text = text;
    }
    public IDocument Document { get; }
    public int Offset { get; }
    public int Length { get; }
    public string Text { get; }
  }

  public interface IDocument
  {
    bool ReadOnly { get; set; }
    string TextContent { get; set; }
    int TextLength { get; }
    int TotalNumberOfLines { get; }
    ITextEditorProperties TextEditorProperties { get; set; }
    UndoStack UndoStack { get; }
    FoldingManager FoldingManager { get; }
    MarkerStrategy MarkerStrategy { get; }
    BookmarkManager BookmarkManager { get; }
    IFormattingStrategy FormattingStrategy { get; set; }
    LineSegment GetLineSegment(int lineNumber);
    LineSegment GetLineSegmentForOffset(int offset);
    int GetLineNumberForOffset(int offset);
    string GetText(int offset, int length);
    string GetText(ISegment segment);
    char GetCharAt(int offset);
    void Insert(int offset, string text);
    void Remove(int offset, int length);
    void Replace(int offset, int length, string text);
    TextLocation OffsetToPosition(int offset);
    int PositionToOffset(TextLocation p);
    event DocumentEventHandler DocumentChanged;
    event EventHandler TextContentChanged;
  }

  public class DocumentFactory
  {
    public IDocument CreateDocument() => new DefaultDocument();
  }

  sealed class DefaultDocument : IDocument
  {
    readonly StringBuilder m_text = new StringBuilder();
    List<LineSegment> m_lines = new List<LineSegment>();

    public DefaultDocument()
    {
      UndoStack = new UndoStack(this);
      FoldingManager = new FoldingManager(this);
      MarkerStrategy = new MarkerStrategy();
      BookmarkManager = new BookmarkManager(this);
      FormattingStrategy = new DefaultFormattingStrategy();
      TextEditorProperties = new DefaultTextEditorProperties();
      BuildLines();
    }

    public bool ReadOnly { get; set; }
    public ITextEditorProperties TextEditorProperties { get; set; }
    public UndoStack UndoStack { get; }
    public FoldingManager FoldingManager { get; }
    public MarkerStrategy MarkerStrategy { get; }
    public BookmarkManager BookmarkManager { get; }
    public IFormattingStrategy FormattingStrategy { get; set; }
    public event DocumentEventHandler DocumentChanged;
    public event EventHandler TextContentChanged;

    public string TextContent
    {
      get => m_text.ToString();
      set
      {
        m_text.Clear().Append(value ?? "");
        UndoStack.ClearAll();
        BookmarkManager.Clear();
        MarkerStrategy.RemoveAll(m => true);
        BuildLines();
        DocumentChanged?.Invoke(this, new DocumentEventArgs(this, 0, 0, value));
        TextContentChanged?.Invoke(this, EventArgs.Empty);
      }
    }

    public int TextLength => m_text.Length;
    public int TotalNumberOfLines => m_lines.Count;

    /// <summary>
    /// Each change rebuilds the whole line table: old segments are only marked deleted and new ones
    /// made, so a LineSegment kept across an edit keeps its old offsets. The library's line manager
    /// updates its table in place instead, keeping the segments of untouched lines.
    /// </summary>
    void BuildLines()
    {
      foreach (var l in m_lines) l.IsDeleted = true;
      var lines = new List<LineSegment>();
      int start = 0, i = 0;
      while (i < m_text.Length)
      {
        var c = m_text[i];
        if (c == '\r' || c == '\n')
        {
          var delimiter = c == '\r' && i + 1 < m_text.Length && m_text[i + 1] == '\n' ? 2 : 1;
          lines.Add(new LineSegment(this, lines.Count, start, i - start, delimiter));
          i += delimiter;
          start = i;
        }
        else i++;
      }
      lines.Add(new LineSegment(this, lines.Count, start, m_text.Length - start, 0));
      m_lines = lines;
    }

    /// <summary>
    /// A line number out of range gives null in this stub; the library throws for it.
    /// </summary>
    public LineSegment GetLineSegment(int lineNumber) =>
      lineNumber >= 0 && lineNumber < m_lines.Count ? m_lines[lineNumber] : null;

    public int GetLineNumberForOffset(int offset)
    {
      for (int i = m_lines.Count - 1; i > 0; i--)
        if (offset >= m_lines[i].Offset) return i;
      return 0;
    }

    public LineSegment GetLineSegmentForOffset(int offset) => m_lines[GetLineNumberForOffset(offset)];
    public string GetText(int offset, int length) => m_text.ToString(offset, length);
    public string GetText(ISegment segment) => GetText(segment.Offset, segment.Length);
    public char GetCharAt(int offset) => m_text[offset];
    public void Insert(int offset, string text) => Replace(offset, 0, text);
    public void Remove(int offset, int length) => Replace(offset, length, "");

    public void Replace(int offset, int length, string text)
    {
      text = text ?? "";
      var removed = m_text.ToString(offset, length);
      m_text.Remove(offset, length).Insert(offset, text);
      UndoStack.Push(offset, removed, text);
      BookmarkManager.Shift(offset, length, text.Length);
      BuildLines();
      DocumentChanged?.Invoke(this, new DocumentEventArgs(this, offset, length, text));
      TextContentChanged?.Invoke(this, EventArgs.Empty);
    }

    public TextLocation OffsetToPosition(int offset)
    {
      var line = GetLineSegmentForOffset(offset);
      return new TextLocation(offset - line.Offset, line.LineNumber);
    }

    public int PositionToOffset(TextLocation p)
    {
      var line = m_lines[Math.Max(0, Math.Min(p.Line, m_lines.Count - 1))];
      return line.Offset + Math.Max(0, Math.Min(p.Column, line.Length));
    }
  }

  public class LineSegment : ISegment
  {
    readonly IDocument m_document;
    List<TextWord> m_words;

    internal LineSegment(IDocument document, int lineNumber, int offset, int length, int delimiterLength)
    {
      m_document = document; LineNumber = lineNumber; Offset = offset; Length = length; DelimiterLength = delimiterLength;
    }

    public int LineNumber { get; }
    public int Offset { get; }
    public int Length { get; }
    public int DelimiterLength { get; }
    public int TotalLength => Length + DelimiterLength;
    public bool IsDeleted { get; internal set; }

    /// <summary>The line split plainly: runs of letters, digits and '_', single spaces and tabs, any other single character.</summary>
    public List<TextWord> Words => m_words ?? (m_words = TextWord.Split(m_document.GetText(this)));

    public TextWord GetWord(int column)
    {
      int start = 0;
      foreach (var word in Words)
      {
        if (column >= start && column < start + word.Length) return word;
        start += word.Length;
      }
      return null;
    }
  }

  public enum TextWordType { Word, Space, Tab }

  public class TextWord
  {
    TextWord(string word, int offset, TextWordType type) { Word = word; Offset = offset; Type = type; }

    public string Word { get; }
    public int Offset { get; }
    public int Length => Word.Length;
    public TextWordType Type { get; }
    public bool IsWhiteSpace => Type != TextWordType.Word;
    /// <summary>
    /// Every word gets the system window text colour here; the library takes word colours from the
    /// document's syntax highlighting.
    /// </summary>
    public Color Color => SystemColors.WindowText;

    internal static List<TextWord> Split(string line)
    {
      var words = new List<TextWord>();
      int i = 0;
      while (i < line.Length)
      {
        var c = line[i];
        int start = i;
        if (char.IsLetterOrDigit(c) || c == '_')
        {
          while (i < line.Length && (char.IsLetterOrDigit(line[i]) || line[i] == '_')) i++;
          words.Add(new TextWord(line.Substring(start, i - start), start, TextWordType.Word));
          continue;
        }
        words.Add(new TextWord(c.ToString(), start, c == ' ' ? TextWordType.Space : c == '\t' ? TextWordType.Tab : TextWordType.Word));
        i++;
      }
      return words;
    }
  }

  /// <summary>Records each change; a group (StartUndoGroup … EndUndoGroup) is undone as one step.</summary>
  public class UndoStack
  {
    readonly IDocument m_document;
    readonly Stack<List<Change>> m_undo = new Stack<List<Change>>();
    readonly Stack<List<Change>> m_redo = new Stack<List<Change>>();
    List<Change> m_group;
    int m_group_depth;
    bool m_replaying;

    struct Change { public int Offset; public string Removed, Inserted; }

    internal UndoStack(IDocument document) { m_document = document; }

    public bool CanUndo => m_undo.Count > 0;
    public bool CanRedo => m_redo.Count > 0;

    public void StartUndoGroup()
    {
      if (m_group_depth++ == 0) m_group = new List<Change>();
    }

    public void EndUndoGroup()
    {
      if (m_group_depth == 0 || --m_group_depth > 0) return;
      if (m_group.Count > 0) m_undo.Push(m_group);
      m_group = null;
    }

    internal void Push(int offset, string removed, string inserted)
    {
      if (m_replaying) return;
      m_redo.Clear();
      var change = new Change { Offset = offset, Removed = removed, Inserted = inserted };
      if (m_group != null) m_group.Add(change);
      else m_undo.Push(new List<Change> { change });
    }

    public void Undo() => Replay(m_undo, m_redo, true);
    public void Redo() => Replay(m_redo, m_undo, false);

    void Replay(Stack<List<Change>> from, Stack<List<Change>> to, bool undo)
    {
      if (from.Count == 0) return;
      var group = from.Pop();
      m_replaying = true;
      try
      {
        foreach (var c in undo ? Enumerable.Reverse(group) : group)
        {
          if (undo) m_document.Replace(c.Offset, c.Inserted.Length, c.Removed);
          else m_document.Replace(c.Offset, c.Removed.Length, c.Inserted);
        }
      }
      finally { m_replaying = false; }
      to.Push(group);
    }

    public void ClearAll() { m_undo.Clear(); m_redo.Clear(); }
  }

  public enum TextMarkerType { SolidBlock, Underlined }

  public class TextMarker : ISegment
  {
    public TextMarker(int offset, int length, TextMarkerType textMarkerType, Color color)
    {
      Offset = offset; Length = length; TextMarkerType = textMarkerType; Color = color;
    }
    public int Offset { get; }
    public int Length { get; }
    public TextMarkerType TextMarkerType { get; }
    public Color Color { get; }
  }

  public class MarkerStrategy
  {
    readonly List<TextMarker> m_markers = new List<TextMarker>();
    public IEnumerable<TextMarker> TextMarker => m_markers;
    public void AddMarker(TextMarker marker) => m_markers.Add(marker);
    public void RemoveMarker(TextMarker marker) => m_markers.Remove(marker);
    public int RemoveAll(Predicate<TextMarker> match) => m_markers.RemoveAll(match);
  }

  /// <summary>A mark on a line that moves with the text around it.</summary>
  public class Bookmark
  {
    public Bookmark(IDocument document, TextLocation location)
    {
      Document = document;
      Anchor = document.GetLineSegment(location.Line).Offset;
    }
    public IDocument Document { get; }
    internal int Anchor;
    public int LineNumber => Document.GetLineNumberForOffset(Anchor);
  }

  public class BookmarkManager
  {
    readonly IDocument m_document;
    readonly List<Bookmark> m_marks = new List<Bookmark>();
    internal BookmarkManager(IDocument document) { m_document = document; }

    public IReadOnlyList<Bookmark> Marks => m_marks;
    public void AddMark(Bookmark mark) => m_marks.Add(mark);
    public void RemoveMark(Bookmark mark) => m_marks.Remove(mark);
    public void Clear() => m_marks.Clear();

    internal void Shift(int offset, int removed, int inserted)
    {
      foreach (var m in m_marks)
      {
        if (m.Anchor >= offset + removed && !(removed == 0 && m.Anchor == offset)) m.Anchor += inserted - removed;
        else if (m.Anchor > offset) m.Anchor = offset;
      }
    }
  }

  public enum FoldType { Unspecified, MemberBody, Region, TypeBody }

  public class FoldMarker
  {
    public FoldMarker(IDocument document, int startLine, int startColumn, int endLine, int endColumn, FoldType foldType, string foldText)
    {
      StartLine = startLine; StartColumn = startColumn; EndLine = endLine; EndColumn = endColumn; FoldType = foldType; FoldText = foldText;
    }
    public int StartLine { get; }
    public int StartColumn { get; }
    public int EndLine { get; }
    public int EndColumn { get; }
    public FoldType FoldType { get; }
    public string FoldText { get; }
    public bool IsFolded { get; set; }
  }

  public interface IFoldingStrategy
  {
    List<FoldMarker> GenerateFoldMarkers(IDocument document, string fileName, object parseInformation);
  }

  /// <summary>Holds the fold markers the strategy finds; folded regions are still drawn (folding kept plain).</summary>
  public class FoldingManager
  {
    readonly IDocument m_document;
    internal FoldingManager(IDocument document) { m_document = document; }

    public IFoldingStrategy FoldingStrategy { get; set; }
    public List<FoldMarker> FoldMarker { get; private set; } = new List<FoldMarker>();

    public void UpdateFoldings(string fileName, object parseInfo)
    {
      if (FoldingStrategy == null) return;
      var folded = new HashSet<int>(FoldMarker.Where(m => m.IsFolded).Select(m => m.StartLine));
      var markers = FoldingStrategy.GenerateFoldMarkers(m_document, fileName, parseInfo) ?? new List<FoldMarker>();
      foreach (var m in markers) m.IsFolded |= folded.Contains(m.StartLine);
      FoldMarker = markers;
    }
  }

  public interface IFormattingStrategy
  {
    void FormatLine(TextArea textArea, int line, int caretOffset, char charTyped);
  }

  /// <summary>After a new line, indents it like the line above (or as a subclass's SmartIndentLine says).</summary>
  public class DefaultFormattingStrategy : IFormattingStrategy
  {
    public virtual void FormatLine(TextArea textArea, int line, int caretOffset, char charTyped)
    {
      if (charTyped == '\n' && line > 0)
        textArea.Caret.Column = SmartIndentLine(textArea, line);
    }

    protected string GetIndentation(TextArea textArea, int lineNumber)
    {
      var text = textArea.Document.GetText(textArea.Document.GetLineSegment(lineNumber));
      return text.Substring(0, text.Length - text.TrimStart(' ', '\t').Length);
    }

    protected virtual int SmartIndentLine(TextArea textArea, int line)
    {
      var document = textArea.Document;
      var segment = document.GetLineSegment(line);
      var indentation = GetIndentation(textArea, line - 1);
      var text = document.GetText(segment);
      document.Replace(segment.Offset, segment.Length, indentation + text.TrimStart(' ', '\t'));
      return indentation.Length;
    }
  }

  public interface ITextEditorProperties
  {
    Font Font { get; set; }
    bool ConvertTabsToSpaces { get; set; }
    int TabIndent { get; set; }
    int IndentationSize { get; set; }
  }

  public class DefaultTextEditorProperties : ITextEditorProperties
  {
    public Font Font { get; set; } = new Font(FontFamily.GenericMonospace, 10f);
    public bool ConvertTabsToSpaces { get; set; }
    public int TabIndent { get; set; } = 4;
    public int IndentationSize { get; set; } = 4;
  }

  public enum LineViewerStyle { None, FullRow }
}
