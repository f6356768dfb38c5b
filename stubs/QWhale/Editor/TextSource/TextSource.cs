// Stand-in for the editor component's text model (QWhale.Editor.TextSource): the text as lines joined by "\r\n", the
// caret and selection, per-line styles that move with their lines, bookmarks, undo/redo, the modified flag and the
// parser (Lexer) that reads the text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;

namespace QWhale.Editor.TextSource
{
  [Flags]
  public enum BracesOptions
  {
    None = 0,
    Highlight = 1,
    EditorClient = 2,
    ToggleOutline = 4
  }

  [Flags]
  public enum NavigateOptions
  {
    None = 0,
    Hyperlinks = 1,
    CrossSearch = 2,
    Bookmarks = 4,
    Sourcelines = 8
  }

  public interface ITextStrings : IEnumerable<string>
  {
    int Count { get; }
    string this[int index] { get; }
    /// <summary>Tab width in columns (the first stop); also the indent width when UseSpaces is set.</summary>
    int[] TabStops { get; set; }
    /// <summary>Tab key and smart formatting indent with spaces rather than tab characters.</summary>
    bool UseSpaces { get; set; }
    Point AbsolutePositionToTextPoint(int position);
  }

  /// <summary>Style index per line (-1 for none); styles follow their lines when lines are added or removed.</summary>
  public class LineStyles
  {
    Dictionary<int, int> m_styles = new Dictionary<int, int>();

    internal event EventHandler Changed;

    public int GetLineStyle(int index) => m_styles.TryGetValue(index, out var style) ? style : -1;

    public void SetLineStyle(int index, int style)
    {
      m_styles[index] = style;
      Changed?.Invoke(this, EventArgs.Empty);
    }

    public void RemoveLineStyle(int index)
    {
      if (m_styles.Remove(index))
        Changed?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>Lines first+1..last were replaced by lines whose count differs by delta.</summary>
    internal void Shift(int first, int last, int delta)
    {
      m_styles = m_styles.Where(p => p.Key <= first || p.Key > last)
        .ToDictionary(p => p.Key > last ? p.Key + delta : p.Key, p => p.Value);
    }
  }

  /// <summary>Marked lines (search marks).</summary>
  public class BookMarks
  {
    internal readonly SortedSet<int> Lines = new SortedSet<int>();

    public void ClearAllBookMarks() => Lines.Clear();
  }

  public class TextSource : Component
  {
    internal const string NewLine = "\r\n";

    class Edit
    {
      public int Start;
      public string Removed;
      public string Inserted;
    }

    class Strings : ITextStrings
    {
      readonly TextSource m_owner;
      public Strings(TextSource owner) { m_owner = owner; }
      public int Count => m_owner.m_lines.Count;
      public string this[int index] => m_owner.m_lines[index];
      public int[] TabStops { get; set; } = { 4 };
      public bool UseSpaces { get; set; }
      public Point AbsolutePositionToTextPoint(int position) => m_owner.AbsolutePositionToTextPoint(position);
      public IEnumerator<string> GetEnumerator() => m_owner.m_lines.GetEnumerator();
      IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    List<string> m_lines = new List<string> { "" };
    readonly Strings m_strings;
    readonly Stack<Edit> m_undo = new Stack<Edit>();
    readonly Stack<Edit> m_redo = new Stack<Edit>();
    Point m_position;
    int m_anchor;
    bool m_modified;
    Syntax.Parser m_lexer;

    /// <summary>Raised after every change of the text.</summary>
    internal event EventHandler TextChanged;
    /// <summary>Raised when the caret or the selection moves.</summary>
    internal event EventHandler PositionChanged;
    internal event EventHandler ModifiedChanged;

    /// <summary>Counts changes, so a parser knows when to read the text again.</summary>
    internal int Version { get; private set; }

    public TextSource()
    {
      m_strings = new Strings(this);
    }

    public TextSource(IContainer container) : this()
    {
      container?.Add(this);
    }

    public ITextStrings Lines => m_strings;
    public LineStyles LineStyles { get; } = new LineStyles();
    public BookMarks BookMarks { get; } = new BookMarks();

    /// <summary>The parser that reads this text.</summary>
    public Syntax.Parser Lexer
    {
      get => m_lexer;
      set
      {
        m_lexer = value;
        if (value != null)
          value.Source = this;
      }
    }

    /// <summary>The whole text. Setting it loads new text: the undo history is dropped and the caret goes home.</summary>
    public string Text
    {
      get => string.Join(NewLine, m_lines);
      set
      {
        m_lines = Split(value);
        LineStyles.Shift(-1, int.MaxValue, 0);
        m_undo.Clear();
        m_redo.Clear();
        m_anchor = 0;
        m_position = Point.Empty;
        Version++;
        TextChanged?.Invoke(this, EventArgs.Empty);
        PositionChanged?.Invoke(this, EventArgs.Empty);
      }
    }

    public bool Modified
    {
      get => m_modified;
      set
      {
        if (m_modified == value) return;
        m_modified = value;
        ModifiedChanged?.Invoke(this, EventArgs.Empty);
      }
    }

    /// <summary>The caret (X column, Y line). Setting it clears the selection.</summary>
    public Point Position
    {
      get => m_position;
      set => Select(TextPointToAbsolutePosition(value), 0);
    }

    internal int Caret => TextPointToAbsolutePosition(m_position);
    internal int SelectionStart => Math.Min(m_anchor, Caret);
    internal int SelectionLength => Math.Abs(Caret - m_anchor);
    internal int Length => m_lines.Sum(l => l.Length) + NewLine.Length * (m_lines.Count - 1);

    /// <summary>Selects length characters from start (a negative length selects backwards); the caret ends the range.</summary>
    internal void Select(int start, int length)
    {
      m_anchor = Math.Max(0, Math.Min(start, Length));
      MoveCaret(start + length, true);
    }

    /// <summary>Moves the caret; with extend the selection runs from its anchor to the caret.</summary>
    internal void MoveCaret(int position, bool extend)
    {
      position = Math.Max(0, Math.Min(position, Length));
      if (!extend)
        m_anchor = position;
      m_position = AbsolutePositionToTextPoint(position);
      PositionChanged?.Invoke(this, EventArgs.Empty);
    }

    public int TextPointToAbsolutePosition(Point point)
    {
      var y = Math.Max(0, Math.Min(point.Y, m_lines.Count - 1));
      var pos = 0;
      for (var i = 0; i < y; i++)
        pos += m_lines[i].Length + NewLine.Length;
      return pos + Math.Max(0, Math.Min(point.X, m_lines[y].Length));
    }

    public Point AbsolutePositionToTextPoint(int position)
    {
      for (var i = 0; i < m_lines.Count; i++)
      {
        if (position <= m_lines[i].Length || i == m_lines.Count - 1)
          return new Point(Math.Max(0, Math.Min(position, m_lines[i].Length)), i);
        position -= m_lines[i].Length + NewLine.Length;
      }
      return Point.Empty;
    }

    /// <summary>Inserts text at the caret; the caret ends after it.</summary>
    public bool Insert(string text)
    {
      Replace(Caret, 0, text);
      return true;
    }

    /// <summary>Inserts the lines as a block at the caret; with select the block is left selected.</summary>
    public bool InsertBlock(string[] block, bool select)
    {
      var start = Caret;
      var text = string.Join(NewLine, block);
      Replace(start, 0, text);
      if (select)
        Select(start, Normalize(text).Length);
      return true;
    }

    public void Undo()
    {
      if (m_undo.Count == 0) return;
      var edit = m_undo.Pop();
      Apply(edit.Start, edit.Inserted.Length, edit.Removed);
      m_redo.Push(edit);
    }

    public void Redo()
    {
      if (m_redo.Count == 0) return;
      var edit = m_redo.Pop();
      Apply(edit.Start, edit.Removed.Length, edit.Inserted);
      m_undo.Push(edit);
    }

    /// <summary>Replaces length characters from start with text, as one undoable edit.</summary>
    internal void Replace(int start, int length, string text)
    {
      var full = Text;
      start = Math.Max(0, Math.Min(start, full.Length));
      length = Math.Max(0, Math.Min(length, full.Length - start));
      var edit = new Edit { Start = start, Removed = full.Substring(start, length), Inserted = Normalize(text) };
      if (edit.Removed == edit.Inserted) return;
      Apply(edit.Start, length, edit.Inserted);
      m_undo.Push(edit);
      m_redo.Clear();
    }

    void Apply(int start, int length, string text)
    {
      var full = Text;
      var first = AbsolutePositionToTextPoint(start).Y;
      var last = AbsolutePositionToTextPoint(start + length).Y;
      var count = m_lines.Count;
      m_lines = Split(full.Remove(start, length).Insert(start, text));
      LineStyles.Shift(first, last, m_lines.Count - count);
      Version++;
      Modified = true;
      TextChanged?.Invoke(this, EventArgs.Empty);
      Select(start + text.Length, 0);
    }

    static string Normalize(string text) => Regex.Replace(text ?? "", "\r\n|\r|\n", NewLine);

    static List<string> Split(string text) => Normalize(text).Split(new[] { NewLine }, StringSplitOptions.None).ToList();
  }
}
