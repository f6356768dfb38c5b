// Stand-in for the editor component's option groups, events and selection (QWhale.Editor). The option groups keep the
// values set on them; the gutter, line styles and selection are what the stand-in editor draws and edits with.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace QWhale.Editor
{
  [Flags]
  public enum GutterOptions
  {
    None = 0,
    Margin = 1,
    LineNumbers = 2,
    Images = 4,
    OutliningLines = 8,
    OutliningMode = 16
  }

  [Flags]
  public enum SelectionOptions
  {
    None = 0,
    ExtendLineSelect = 1,
    WordEndSearch = 2,
    WordStartSearch = 4,
    LineStart = 8,
    LineEnd = 16,
    Autoword = 32,
    VirtualWhitespace = 64
  }

  [Flags]
  public enum ScrollingOptions
  {
    None = 0,
    Horizontal = 1,
    Vertical = 2,
    MiddleCenter = 4
  }

  [Flags]
  public enum SeparatorOptions
  {
    None = 0,
    ContentHighlight = 1,
    Rulers = 2
  }

  public enum DrawStage
  {
    Before,
    After
  }

  [Flags]
  public enum DrawState
  {
    None = 0,
    Background = 1,
    Text = 2,
    Gutter = 4
  }

  [Flags]
  public enum NotifyState
  {
    None = 0,
    PositionChanged = 1,
    Edit = 2
  }

  public class CustomDrawEventArgs : EventArgs
  {
    public DrawStage DrawStage { get; internal set; }
    public DrawState DrawState { get; internal set; }
    public Common.IPainter Painter { get; internal set; }
  }

  public delegate void CustomDrawEvent(object sender, CustomDrawEventArgs e);

  public class NotifyEventArgs : EventArgs
  {
    public NotifyEventArgs(NotifyState state) { State = state; }
    public NotifyState State { get; }
  }

  public delegate void NotifyEvent(object sender, NotifyEventArgs e);

  /// <summary>How lines with a style (TextSource.LineStyles) are drawn: back colour and gutter image.</summary>
  public class LineStyle
  {
    public string Name { get; set; }
    public Color BackColor { get; set; }
    public int ImageIndex { get; set; } = -1;
  }

  public class Gutter
  {
    public ImageList Images { get; set; }
    public int Width { get; set; } = 20;
    public GutterOptions Options { get; set; } = GutterOptions.LineNumbers;
    public int BookMarkImageIndex { get; set; }
    public int WrapImageIndex { get; set; }
    public StringAlignment LineNumbersAlignment { get; set; }
    public Color LineNumbersForeColor { get; set; } = SystemColors.ControlText;
    public int LineNumbersLeftIndent { get; set; }
    public int LineNumbersRightIndent { get; set; }
    public int OutliningLeftIndent { get; set; }
    public int OutliningRightIndent { get; set; }
    public Color UserMarginBackColor { get; set; }
  }

  public class Braces
  {
    public Color BackColor { get; set; }
    public TextSource.BracesOptions BracesOptions { get; set; }
  }

  public class EditMargin
  {
    public Color PenColor { get; set; }
    public int Position { get; set; }
  }

  public class HyperText
  {
    public bool HighlightHyperText { get; set; }
  }

  public class LineSeparator
  {
    public Color ContentDividerColor { get; set; }
    public Color HighlightBackColor { get; set; }
    public Color HighlightForeColor { get; set; }
    public Color LineColor { get; set; }
    public SeparatorOptions Options { get; set; }
  }

  public class Outlining
  {
    public bool AllowOutlining { get; set; }
    public Color OutlineColor { get; set; }
  }

  public class Scrolling
  {
    public ScrollingOptions Options { get; set; }
    public RichTextBoxScrollBars ScrollBars { get; set; }
    /// <summary>The first line shown.</summary>
    public int WindowOriginY { get; set; }
  }

  public class WhiteSpace
  {
    public char EofSymbol { get; set; }
    public Color SymbolColor { get; set; }
    public char TabSymbol { get; set; }
  }

  /// <summary>The selection of the editor's text source, in absolute character positions.</summary>
  public class Selection
  {
    readonly SyntaxEdit m_owner;

    internal Selection(SyntaxEdit owner) { m_owner = owner; }

    TextSource.TextSource Source => m_owner.Source;

    public SelectionOptions Options { get; set; }

    /// <summary>Setting the start moves the caret there and leaves nothing selected.</summary>
    public int SelectionStart
    {
      get => Source?.SelectionStart ?? 0;
      set => Source?.Select(value, 0);
    }

    public int SelectionLength
    {
      get => Source?.SelectionLength ?? 0;
      set => Source?.Select(SelectionStart, value);
    }

    /// <summary>Setting it replaces the selection (or inserts at the caret).</summary>
    public string SelectedText
    {
      get => Source == null ? "" : Source.Text.Substring(SelectionStart, SelectionLength);
      set { if (Source != null && !m_owner.ReadOnly) Source.Replace(SelectionStart, SelectionLength, value); }
    }

    /// <summary>Leaves the caret where it is and selects nothing.</summary>
    public void Clear() => Source?.MoveCaret(Source.Caret, false);

    /// <summary>Selects the caret's line with its line break.</summary>
    public void SelectLine()
    {
      if (Source == null) return;
      var line = Source.Position.Y;
      var start = Source.TextPointToAbsolutePosition(new Point(0, line));
      var end = line + 1 < Source.Lines.Count ? Source.TextPointToAbsolutePosition(new Point(0, line + 1)) : Source.Length;
      Source.Select(start, end - start);
    }

    public void SelectAll() => Source?.Select(0, Source.Length);

    /// <summary>Indents the selected lines (or the caret's line) by their block depth.</summary>
    public void SmartFormat()
    {
      if (Source == null) return;
      var first = Source.AbsolutePositionToTextPoint(SelectionStart).Y;
      var end = Source.AbsolutePositionToTextPoint(SelectionStart + SelectionLength);
      // A selection that ends at the start of a line does not take that line.
      Format(first, end.X == 0 && end.Y > first ? end.Y - 1 : end.Y);
    }

    public void SmartFormatDocument()
    {
      if (Source != null) Format(0, Source.Lines.Count - 1);
    }

    void Format(int first, int last)
    {
      var source = Source;
      if (source.Lexer == null || m_owner.ReadOnly) return;
      var caret = source.Position;
      var selected = SelectionLength > 0;
      var lines = source.Lines.ToList();
      var levels = source.Lexer.IndentLevels(lines);
      var unit = source.Lines.UseSpaces ? new string(' ', source.Lines.TabStops[0]) : "\t";
      for (var i = first; i <= last && i < lines.Count; i++)
      {
        var text = lines[i].TrimStart(' ', '\t');
        var indented = text.Length == 0 ? "" : string.Concat(Enumerable.Repeat(unit, levels[i])) + text;
        if (indented != lines[i])
          source.Replace(source.TextPointToAbsolutePosition(new Point(0, i)), lines[i].Length, indented);
      }
      if (!selected)
      {
        source.Position = caret;
        return;
      }
      var start = source.TextPointToAbsolutePosition(new Point(0, first));
      source.Select(start, source.TextPointToAbsolutePosition(new Point(int.MaxValue, last)) - start);
    }
  }
}
