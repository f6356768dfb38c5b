using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ScriptEditor.Controls;

namespace ScriptEditor.Model
{
  /// <summary>
  /// One open script: its text source (shown by the editor when active) and the file it came from.
  /// </summary>
  class ScriptDocument
  {
    public readonly Guid Id = Guid.NewGuid();
    public readonly QWhale.Editor.TextSource.TextSource m_source = new QWhale.Editor.TextSource.TextSource();

    /// <summary>
    /// Empty for a script never saved.
    /// </summary>
    public string FullPath { get; internal set; } = "";

    public string DisplayName
    {
      get
      {
        string name = string.IsNullOrEmpty(FullPath) ? "untitled" : Path.GetFileName(FullPath);
        return Modified ? name + "*" : name;
      }
    }

    public bool Modified { get { return m_source.Modified; } }

    /// <summary>
    /// Gives the editor that is about to show this document the panel's parser, so the syntax tree read by the
    /// status bar and the debugger is this document's.
    /// </summary>
    public void Recall_GUI_Specifics(QWhale.Editor.SyntaxEdit editor)
    {
      editor.Lexer = FileServer.ScriptServer.CurrentParser;
    }
  }

  /// <summary>
  /// The open scripts and the active one. Every change is announced through DocumentEvents.
  /// </summary>
  static class Documents
  {
    private static readonly List<ScriptDocument> m_documents = new List<ScriptDocument>();
    private static ScriptDocument m_active;

    public static List<ScriptDocument> OpenDocuments { get { return m_documents; } }

    public static int DocumentCount { get { return m_documents.Count; } }

    public static ScriptDocument ActiveDocument { get { return m_active; } }

    public static ScriptDocument DocumentFromId(Guid id)
    {
      return m_documents.FirstOrDefault(d => d.Id == id);
    }

    /// <summary>
    /// Opens the file, or activates it when it is open already; null when it cannot be read.
    /// </summary>
    public static ScriptDocument OpenDocument(string path)
    {
      string full = Path.GetFullPath(path);
      ScriptDocument doc = m_documents.FirstOrDefault(d => string.Equals(d.FullPath, full, StringComparison.OrdinalIgnoreCase));
      if (doc == null)
      {
        string text;
        try
        {
          text = File.ReadAllText(full);
        }
        catch (Exception ex)
        {
          Rhino.RhinoApp.WriteLine("Unable to open {0}: {1}", full, ex.Message);
          return null;
        }
        doc = Add(text);
        doc.FullPath = full;
        DocumentEvents.FireOpenDocument(doc.Id);
      }
      SetActiveDoc(doc.Id);
      return doc;
    }

    /// <summary>
    /// A new untitled script holding the default header, its date and time tags filled in.
    /// </summary>
    public static ScriptDocument NewDefaultRhinoScript(bool activate)
    {
      ScriptDocument doc = Add(FileServer.CustomScriptHeader(true));
      DocumentEvents.FireNewDocument(doc.Id);
      if (activate)
        SetActiveDoc(doc.Id);
      return doc;
    }

    private static ScriptDocument Add(string text)
    {
      ScriptDocument doc = new ScriptDocument();
      doc.m_source.Text = text;
      ApplySourceSettings(doc);
      m_documents.Add(doc);
      return doc;
    }

    public static void SetActiveDoc(Guid id)
    {
      ScriptDocument doc = DocumentFromId(id);
      if (doc == null) return;
      m_active = doc;
      DocumentEvents.FireSetActiveDocument(id);
    }

    /// <summary>
    /// Writes the document to its file; asks for a file when saveAs is set or it has none. False when not saved.
    /// </summary>
    public static bool SaveDocument(Guid id, bool saveAs)
    {
      ScriptDocument doc = DocumentFromId(id);
      if (doc == null) return false;

      string path = doc.FullPath;
      if (saveAs || string.IsNullOrEmpty(path))
      {
        using (SaveFileDialog dlg = new SaveFileDialog())
        {
          dlg.Title = "Save script";
          dlg.Filter = "VBScript files (*.rvb; *.vbs)|*.rvb;*.vbs|All files (*.*)|*.*";
          dlg.FileName = string.IsNullOrEmpty(path) ? "untitled.rvb" : path;
          if (dlg.ShowDialog() != DialogResult.OK) return false;
          path = dlg.FileName;
        }
      }

      try
      {
        File.WriteAllText(path, doc.m_source.Text);
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, "Unable to save " + path, MessageBoxButtons.OK, MessageBoxIcon.Error);
        return false;
      }

      bool renamed = path != doc.FullPath;
      doc.FullPath = path;
      doc.m_source.Modified = false;
      DocumentEvents.FireSaveDocument(id);
      DocumentEvents.FireDocumentModifiedStateChange(id);
      if (renamed)
        DocumentEvents.FireDocumentNameChange(id);
      return true;
    }

    /// <summary>
    /// Saves every modified document; false when one of them was not saved.
    /// </summary>
    public static bool SaveAll(bool saveAs)
    {
      bool all = true;
      foreach (ScriptDocument doc in m_documents.Where(d => d.Modified).ToArray())
        all &= SaveDocument(doc.Id, saveAs);
      return all;
    }

    /// <summary>
    /// Closing from the user interface: a modified document is offered for saving first, and Cancel keeps it open.
    /// </summary>
    public static void ScriptCloseEventHelper(Guid id)
    {
      ScriptDocument doc = DocumentFromId(id);
      if (doc == null) return;
      if (doc.Modified)
      {
        DialogResult r = MessageBox.Show(
            string.Format("Save changes to {0}?", doc.DisplayName.TrimEnd('*')),
            "Close script", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
        if (r == DialogResult.Cancel) return;
        if (r == DialogResult.Yes && !SaveDocument(id, false)) return;
      }
      CloseDocument(id);
    }

    /// <summary>
    /// Closes without asking. The next document (or the previous, for the last one) becomes active.
    /// </summary>
    public static void CloseDocument(Guid id)
    {
      ScriptDocument doc = DocumentFromId(id);
      if (doc == null) return;
      int index = m_documents.IndexOf(doc);
      m_documents.Remove(doc);
      DocumentEvents.FireCloseDocument(id);
      if (m_active != doc) return;

      m_active = m_documents.Count == 0 ? null : m_documents[Math.Min(index, m_documents.Count - 1)];
      DocumentEvents.FireSetActiveDocument(m_active == null ? Guid.Empty : m_active.Id);
    }

    /// <summary>
    /// Gives every open document's text the tab and indent settings.
    /// </summary>
    public static void UpdateAllFileSourceSettings()
    {
      foreach (ScriptDocument doc in m_documents)
        ApplySourceSettings(doc);
    }

    private static void ApplySourceSettings(ScriptDocument doc)
    {
      doc.m_source.Lines.TabStops = new[] { Utility.PersistentSettings.TabSize };
      doc.m_source.Lines.UseSpaces = Utility.PersistentSettings.UseSpaces;
    }
  }
}
