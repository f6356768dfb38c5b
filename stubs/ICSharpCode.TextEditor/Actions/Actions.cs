// Stand-in for the text editor's edit actions (ICSharpCode.TextEditor.Actions): indentation, case and white-space
// changes over the selected lines (or the whole text when nothing is selected), each one undo step.
using System;
using ICSharpCode.TextEditor.Document;

namespace ICSharpCode.TextEditor.Actions
{
  public abstract class AbstractEditAction
  {
    public abstract void Execute(TextArea textArea);
  }

  public abstract class AbstractLineFormatAction : AbstractEditAction
  {
    protected abstract void Convert(IDocument document, int startLine, int endLine);

    public override void Execute(TextArea textArea)
    {
      if (textArea.SelectionManager.SelectionIsReadonly) return;
      int start = 0, end = textArea.Document.TotalNumberOfLines - 1;
      if (textArea.SelectionManager.HasSomethingSelected)
      {
        var selection = textArea.SelectionManager.SelectionCollection[0];
        start = selection.StartPosition.Line;
        end = selection.EndPosition.Column == 0 && selection.EndPosition.Line > start ? selection.EndPosition.Line - 1 : selection.EndPosition.Line;
      }
      textArea.Document.UndoStack.StartUndoGroup();
      Convert(textArea.Document, start, end);
      textArea.Document.UndoStack.EndUndoGroup();
      textArea.Caret.ValidateCaretPos();
      textArea.Refresh();
    }

    /// <summary>Replaces a line's text with what <paramref name="change"/> makes of it.</summary>
    protected static void ChangeLine(IDocument document, int line, Func<string, string> change)
    {
      var segment = document.GetLineSegment(line);
      var text = document.GetText(segment);
      var changed = change(text);
      if (changed != text) document.Replace(segment.Offset, segment.Length, changed);
    }

    protected static string Leading(string text) => text.Substring(0, text.Length - text.TrimStart(' ', '\t').Length);
  }

  public class Tab : AbstractLineFormatAction
  {
    public static string GetIndentationString(IDocument document)
    {
      var properties = document.TextEditorProperties;
      // With ConvertTabsToSpaces this stub always inserts a full IndentationSize of spaces, while
      // the library, given the text area, pads only to the next multiple of IndentationSize from
      // the caret's column.
      return properties.ConvertTabsToSpaces ? new string(' ', properties.IndentationSize) : "\t";
    }

    public override void Execute(TextArea textArea)
    {
      var selection = textArea.SelectionManager.HasSomethingSelected ? textArea.SelectionManager.SelectionCollection[0] : null;
      if (selection != null && selection.StartPosition.Line != selection.EndPosition.Line)
        base.Execute(textArea);
      else
        textArea.InsertString(GetIndentationString(textArea.Document));
    }

    protected override void Convert(IDocument document, int startLine, int endLine)
    {
      var indentation = GetIndentationString(document);
      for (int i = startLine; i <= endLine; i++) ChangeLine(document, i, t => indentation + t);
    }
  }

  public class ShiftTab : AbstractLineFormatAction
  {
    public override void Execute(TextArea textArea)
    {
      if (textArea.SelectionManager.HasSomethingSelected) base.Execute(textArea);
      else
      {
        textArea.Document.UndoStack.StartUndoGroup();
        Convert(textArea.Document, textArea.Caret.Line, textArea.Caret.Line);
        textArea.Document.UndoStack.EndUndoGroup();
        textArea.Caret.ValidateCaretPos();
      }
    }

    protected override void Convert(IDocument document, int startLine, int endLine)
    {
      var size = document.TextEditorProperties.IndentationSize;
      for (int i = startLine; i <= endLine; i++)
        ChangeLine(document, i, t =>
        {
          if (t.StartsWith("\t")) return t.Substring(1);
          int n = 0;
          while (n < size && n < t.Length && t[n] == ' ') n++;
          return t.Substring(n);
        });
    }
  }

  public class RemoveLeadingWS : AbstractLineFormatAction
  {
    protected override void Convert(IDocument document, int startLine, int endLine)
    {
      for (int i = startLine; i <= endLine; i++) ChangeLine(document, i, t => t.TrimStart(' ', '\t'));
    }
  }

  public class RemoveTrailingWS : AbstractLineFormatAction
  {
    protected override void Convert(IDocument document, int startLine, int endLine)
    {
      for (int i = startLine; i <= endLine; i++) ChangeLine(document, i, t => t.TrimEnd(' ', '\t'));
    }
  }

  public class ConvertLeadingTabsToSpaces : AbstractLineFormatAction
  {
    protected override void Convert(IDocument document, int startLine, int endLine)
    {
      var spaces = new string(' ', document.TextEditorProperties.TabIndent);
      for (int i = startLine; i <= endLine; i++)
        ChangeLine(document, i, t => Leading(t).Replace("\t", spaces) + t.TrimStart(' ', '\t'));
    }
  }

  public class ConvertLeadingSpacesToTabs : AbstractLineFormatAction
  {
    protected override void Convert(IDocument document, int startLine, int endLine)
    {
      var spaces = new string(' ', document.TextEditorProperties.TabIndent);
      for (int i = startLine; i <= endLine; i++)
        ChangeLine(document, i, t => Leading(t).Replace(spaces, "\t") + t.TrimStart(' ', '\t'));
    }
  }

  /// <summary>Changes the selected text, or the whole text when nothing is selected.</summary>
  public abstract class AbstractSelectionFormatAction : AbstractEditAction
  {
    protected abstract string Convert(string text);

    public override void Execute(TextArea textArea)
    {
      if (textArea.SelectionManager.SelectionIsReadonly) return;
      var document = textArea.Document;
      var selection = textArea.SelectionManager.HasSomethingSelected ? textArea.SelectionManager.SelectionCollection[0] : null;
      int offset = selection?.Offset ?? 0, length = selection?.Length ?? document.TextLength;
      document.Replace(offset, length, Convert(document.GetText(offset, length)));
      textArea.Refresh();
    }
  }

  public class ToUpperCase : AbstractSelectionFormatAction
  {
    protected override string Convert(string text) => text.ToUpperInvariant();
  }

  public class ToLowerCase : AbstractSelectionFormatAction
  {
    protected override string Convert(string text) => text.ToLowerInvariant();
  }
}
