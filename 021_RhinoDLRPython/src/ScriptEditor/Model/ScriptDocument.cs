using System;
using System.IO;
using System.Linq;
using ICSharpCode.TextEditor.Document;

namespace ScriptEditor.Model
{
  /// <summary>
  /// One open script: its text (the same text its editor tab edits), the file it is saved in, whether it changed
  /// since, and its breakpoints (bookmarks in the text, so they move with the lines).
  /// </summary>
  class ScriptDocument
  {
    readonly string m_untitled_name;
    bool m_modified;

    /// <summary>Where a script without a file is written to be run.</summary>
    public static string TempScriptPath => Path.Combine(Path.GetTempPath(), "TempScript.py");

    internal ScriptDocument(string fullPath, string untitledName, string text)
    {
      Id = Guid.NewGuid();
      FullPath = fullPath;
      m_untitled_name = untitledName;
      TextDocument = new DocumentFactory().CreateDocument();
      TextDocument.TextContent = text ?? "";
      TextDocument.DocumentChanged += (s, e) => Modified = true;
    }

    public Guid Id { get; }
    public string FullPath { get; internal set; }
    public IDocument TextDocument { get; }
    public string SourceCode => TextDocument.TextContent;
    public bool ModifiedExternally { get; set; }
    internal Utility.DocumentWatcher Watcher { get; set; }

    public string DisplayName => (string.IsNullOrEmpty(FullPath) ? m_untitled_name : Path.GetFileName(FullPath)) + (Modified ? "*" : "");

    public bool Modified
    {
      get { return m_modified; }
      internal set
      {
        if (m_modified == value) return;
        m_modified = value;
        DocumentEvents.FireDocumentModifiedStateChange(Id);
      }
    }

    /// <summary>The lines with a breakpoint, counted from 1 as Python counts them.</summary>
    public int[] GetBreakPointLines()
    {
      return TextDocument.BookmarkManager.Marks.Select(m => m.LineNumber + 1).Distinct().OrderBy(n => n).ToArray();
    }
  }
}
