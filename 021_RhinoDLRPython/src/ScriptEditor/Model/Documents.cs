using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using RhinoDLR_Python;
using Utility;

namespace ScriptEditor.Model
{
  /// <summary>
  /// The open scripts and which one is active. Every change is told through DocumentEvents (new or opened first,
  /// then made active), which the editor window and its tab strip follow. There is always at least one script open
  /// once one has been: closing the last makes a new empty one.
  /// </summary>
  static class Documents
  {
    static readonly List<ScriptDocument> m_documents = new List<ScriptDocument>();
    static Guid m_active_id = Guid.Empty;
    static int m_untitled_count;

    public static List<ScriptDocument> OpenDocuments => m_documents;
    public static int DocumentCount => m_documents.Count;
    public static Guid ActiveDocumentId => m_active_id;
    public static ScriptDocument ActiveDocument => DocumentFromId(m_active_id);

    public static ScriptDocument DocumentFromId(Guid id)
    {
      return m_documents.FirstOrDefault(d => d.Id == id);
    }

    /// <summary>The open script saved at path, or Guid.Empty.</summary>
    public static Guid FindScript(string path)
    {
      if (string.IsNullOrEmpty(path) || path.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
        return Guid.Empty;
      var full = Path.GetFullPath(path);
      var doc = m_documents.FirstOrDefault(d => !string.IsNullOrEmpty(d.FullPath) && string.Equals(d.FullPath, full, StringComparison.Ordinal));
      return doc == null ? Guid.Empty : doc.Id;
    }

    public static Guid NewDocument(string script, bool makeActive)
    {
      return Add(new ScriptDocument(null, "untitled" + (++m_untitled_count), script), DocumentEvents.FireNewDocument, makeActive);
    }

    /// <summary>Asks, through showDialog, for the new script's name and text; Guid.Empty when the user declines.</summary>
    public static Guid NewDocument(EventHandler<NewScriptUserInterfaceArgs> showDialog)
    {
      var args = new NewScriptUserInterfaceArgs();
      showDialog(null, args);
      if (!args.CreateScript)
        return Guid.Empty;
      var name = string.IsNullOrEmpty(args.FileName) ? "untitled" + (++m_untitled_count) : args.FileName;
      return Add(new ScriptDocument(null, name, args.Script), DocumentEvents.FireNewDocument, true);
    }

    /// <summary>Opens the file (or finds it open already); Guid.Empty when there is no such file.</summary>
    public static Guid OpenDocument(string path, bool makeActive)
    {
      var id = FindScript(path);
      if (id != Guid.Empty)
      {
        if (makeActive)
          SetActiveDoc(id);
        return id;
      }
      if (string.IsNullOrEmpty(path) || !File.Exists(path))
        return Guid.Empty;
      var doc = new ScriptDocument(Path.GetFullPath(path), null, File.ReadAllText(path));
      IronPythonPlugIn.thePlugIn.ScriptLastSavedOrOpenedDirectory = Path.GetDirectoryName(doc.FullPath);
      Watch(doc);
      return Add(doc, DocumentEvents.FireOpenDocument, makeActive);
    }

    public static Guid OpenDocument(IWin32Window owner)
    {
      using (var dialog = new OpenFileDialog())
      {
        dialog.Filter = "Python Script (*.py)|*.py|All files (*.*)|*.*";
        dialog.InitialDirectory = IronPythonPlugIn.thePlugIn.ScriptLastSavedOrOpenedDirectory ?? IronPythonPlugIn.thePlugIn.UserScriptDirectory();
        return dialog.ShowDialog(owner) == DialogResult.OK ? OpenDocument(dialog.FileName, true) : Guid.Empty;
      }
    }

    static Guid Add(ScriptDocument doc, Action<Guid> fire, bool makeActive)
    {
      m_documents.Add(doc);
      fire(doc.Id);
      if (makeActive || m_documents.Count == 1)
        SetActiveDoc(doc.Id);
      return doc.Id;
    }

    /// <summary>Writes the script to its file, or to one the user picks when saveAs is set or it has none yet.</summary>
    public static bool SaveDocument(Guid id, bool saveAs)
    {
      var doc = DocumentFromId(id);
      if (doc == null)
        return false;
      var path = doc.FullPath;
      if (saveAs || string.IsNullOrEmpty(path))
      {
        using (var dialog = new SaveFileDialog())
        {
          dialog.Filter = "Python Script (*.py)|*.py|All files (*.*)|*.*";
          dialog.InitialDirectory = IronPythonPlugIn.thePlugIn.ScriptLastSavedOrOpenedDirectory ?? IronPythonPlugIn.thePlugIn.UserScriptDirectory();
          dialog.FileName = string.IsNullOrEmpty(path) ? doc.DisplayName.TrimEnd('*') + ".py" : Path.GetFileName(path);
          if (dialog.ShowDialog() != DialogResult.OK)
            return false;
          path = Path.GetFullPath(dialog.FileName);
        }
      }
      doc.Watcher?.StopWatching();
      File.WriteAllText(path, doc.SourceCode);
      bool renamed = path != doc.FullPath;
      doc.FullPath = path;
      doc.Modified = false;
      doc.ModifiedExternally = false;
      IronPythonPlugIn.thePlugIn.ScriptLastSavedOrOpenedDirectory = Path.GetDirectoryName(path);
      if (doc.Watcher != null && !renamed)
        doc.Watcher.StartWatching();
      else
        Watch(doc);
      DocumentEvents.FireSaveDocument(id);
      if (renamed)
        DocumentEvents.FireDocumentNameChange(id);
      return true;
    }

    /// <summary>Saves every modified script; with onlyFilesWithPath, scripts that have no file yet are left as they are.</summary>
    public static void SaveAll(bool onlyFilesWithPath)
    {
      foreach (var doc in m_documents.ToArray())
      {
        if (doc.Modified && (!onlyFilesWithPath || !string.IsNullOrEmpty(doc.FullPath)))
          SaveDocument(doc.Id, false);
      }
    }

    /// <summary>Closes a script, first asking whether to save it when it has changes.</summary>
    public static void ScriptCloseEventHelper(Guid id)
    {
      var doc = DocumentFromId(id);
      if (doc == null)
        return;
      if (doc.Modified)
      {
        var answer = Rhino.UI.Dialogs.ShowMessage(string.Format("Save changes to {0}?", doc.DisplayName.TrimEnd('*')), "Close script",
          Rhino.UI.ShowMessageButton.YesNoCancel, Rhino.UI.ShowMessageIcon.Question);
        if (answer == Rhino.UI.ShowMessageResult.Cancel)
          return;
        if (answer == Rhino.UI.ShowMessageResult.Yes && !SaveDocument(id, false))
          return;
      }
      doc.Watcher?.StopWatching();
      int index = m_documents.IndexOf(doc);
      m_documents.Remove(doc);
      DocumentEvents.FireCloseDocument(id);
      if (m_documents.Count == 0)
        NewDocument("", true);
      else if (id == m_active_id)
        SetActiveDoc(m_documents[Math.Min(index, m_documents.Count - 1)].Id);
    }

    public static void SetActiveDoc(Guid id)
    {
      if (DocumentFromId(id) == null)
        return;
      m_active_id = id;
      DocumentEvents.FireSetActiveDocument(id);
    }

    public static void SetActiveFileToNext()
    {
      if (m_documents.Count == 0)
        return;
      int index = m_documents.IndexOf(ActiveDocument);
      SetActiveDoc(m_documents[(index + 1) % m_documents.Count].Id);
    }

    /// <summary>Reads the script's file again, after asking when ask is set; nothing happens when the file holds the same text.</summary>
    public static void ReloadDocument(Guid id, bool ask)
    {
      var doc = DocumentFromId(id);
      if (doc == null || string.IsNullOrEmpty(doc.FullPath) || !File.Exists(doc.FullPath))
        return;
      doc.ModifiedExternally = false;
      var text = File.ReadAllText(doc.FullPath);
      if (text == doc.SourceCode)
        return;
      if (ask && Rhino.UI.Dialogs.ShowMessage(string.Format("{0} was changed outside the editor. Reload it?", doc.FullPath), "Reload script",
            Rhino.UI.ShowMessageButton.YesNo, Rhino.UI.ShowMessageIcon.Question) != Rhino.UI.ShowMessageResult.Yes)
        return;
      doc.TextDocument.TextContent = text;
      doc.Modified = false;
    }

    public static void ResetDocWatchers()
    {
      foreach (var doc in m_documents)
        Watch(doc);
    }

    public static void ClearDocWatchers()
    {
      foreach (var doc in m_documents)
      {
        doc.Watcher?.StopWatching();
        doc.Watcher = null;
      }
    }

    static void Watch(ScriptDocument doc)
    {
      if (!IronPythonPlugIn.thePlugIn.WatchFiles || string.IsNullOrEmpty(doc.FullPath))
        return;
      doc.Watcher?.StopWatching();
      doc.Watcher = new DocumentWatcher(doc);
    }
  }
}
