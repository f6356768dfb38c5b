/*
 * Watches open script files for outside changes and keeps a most-recently-used file list.
 * DocumentWatcher points a FileSystemWatcher at one document's file and routes its events through
 * ScriptForm.Instance. On the first change it flags the document as externally modified and fires
 * a DocumentEvents notification, and a deletion or rename stops it. MRUFileServer listens for
 * open, save and rename events, moves each existing file to the front of mrurecords.txt in the
 * plug-in config directory, and builds a numbered menu from those records.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Permissions;
using System.Windows.Forms;
using Rhino.Runtime;
using ScriptEditor.Model;
using Utility;
using RhinoDLR_Python;

namespace Utility
{
  class DocumentWatcher
  {
    readonly ScriptDocument m_doc;
    readonly FileSystemWatcher m_watcher = new FileSystemWatcher();

    /// <summary>
    /// ScriptForm.Instance must exist before construction. It becomes the SynchronizingObject, so
    /// watcher events are raised on that form's thread.
    /// </summary>
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public DocumentWatcher(ScriptDocument doc)
    {
      m_doc = doc;
      if (ScriptForm.Instance == null)
        throw new System.Exception("Error!  ScriptForm.Instance cannot be null");
      m_watcher.SynchronizingObject = ScriptForm.Instance;
      m_watcher.Path = Path.GetDirectoryName(doc.FullPath);
      // The filter matches only the document's file name in its directory. Writes, size changes
      // and creation-time changes raise Changed, while deletions and renames go to
      // OnDeletedOrRenamed.
      m_watcher.NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.FileName | NotifyFilters.Size | NotifyFilters.CreationTime;
      m_watcher.Filter = Path.GetFileName(doc.FullPath);
      m_watcher.Changed += OnChanged;
      m_watcher.Deleted += OnDeletedOrRenamed;
      m_watcher.Renamed += OnDeletedOrRenamed;
      m_watcher.Error += (s, e) => {Rhino.RhinoApp.WriteLine("Rhino.Python editor file watcher error: " + e.GetException().Message);};
      m_watcher.EnableRaisingEvents = true;

      // Each watcher adds its own handler here, so one toggle of the setting calls
      // ResetDocWatchers or ClearDocWatchers once for every watcher that has been constructed.
      IronPythonPlugIn.thePlugIn.OnWatchFilesChanged += ThePlugIn_OnWatchFilesChanged;
    }

    public string Name => m_doc.FullPath;

    private void ThePlugIn_OnWatchFilesChanged(bool watchFiles)
    {
      if (watchFiles)
      {
        Documents.ResetDocWatchers();

      }
      else
        Documents.ClearDocWatchers();
    }

    /// <summary>
    /// Points the watcher at the document's current FullPath.
    /// </summary>
    void ResetWatcherFile(string fullPath)
    {
      m_watcher.Path = Path.GetDirectoryName(m_doc.FullPath);
      m_watcher.Filter = Path.GetFileName(m_doc.FullPath);
    }

    public void StartWatching()
    {
      // The watcher is re-targeted only when the watched directory and filter no longer combine to
      // the document's path; events are then re-enabled.
      if (m_doc.FullPath != Path.Combine(m_watcher.Path, m_watcher.Filter))
        ResetWatcherFile(Path.Combine(m_watcher.Path, m_watcher.Filter));
      m_watcher.EnableRaisingEvents = true;
    }

    public void StopWatching()
    {
      m_watcher.EnableRaisingEvents = false;
    }

    public Guid DocId => m_doc.Id;

    void OnChanged(object source, FileSystemEventArgs e)
    {
      // only send the event if not already modified externally
      if (m_doc.ModifiedExternally == false)
      {
        // The flag is set before the event fires, so a burst of Changed events from one save gives
        // a single notification until ModifiedExternally is cleared.
        m_doc.ModifiedExternally = true;
        DocumentEvents.FireDocumentModifiedExternally(m_doc.Id);
      }
    }

    void OnDeletedOrRenamed(object source, FileSystemEventArgs e)
    {
      if (e.ChangeType == WatcherChangeTypes.Renamed)
      {
        if (e.FullPath == m_doc.FullPath + "~")
          return; // don't stop watching the original document, just the temporary one created to check of reload is needed
      }
      // A deletion, or any rename other than to FullPath plus "~", turns events off until
      // StartWatching is called.
      StopWatching();
    }
  }

  static class MRUFileServer
  {
    /// <summary>
    /// Later calls do nothing, so the three handlers are attached only once.
    /// </summary>
    public static void InitializeMRUFileServer()
    {
      if (m_bInitialized) return;
      m_bInitialized = true;
      DocumentEvents.OnDocumentNameChange += UpdateMruEvent;
      DocumentEvents.OnOpenDocument += UpdateMruEvent;
      DocumentEvents.OnSaveDocument += UpdateMruEvent;
    }

    private static bool m_bInitialized;

    static string ConfigDirectory()
    {
      return IronPythonPlugIn.thePlugIn.ConfigDirectory();
    }

    public static void ClearAllMruRecords()
    {
      // A failed delete is reported through HostUtils instead of being thrown.
      var path = Path.Combine(ConfigDirectory(), "mrurecords.txt");
      if (File.Exists(path))
      {
        try
        {
          File.Delete(path);
        }
        catch (Exception ex)
        {
          HostUtils.ExceptionReport(ex);
        }
      }
    }

    /// <summary>
    /// Counts only distinct paths that still exist, since GetMRURecords filters the file. Returns 0
    /// when there are none.
    /// </summary>
    public static int MruRecordCount()
    {
      int rc = 0;
      var records = GetMRURecords();
      if (null != records)
        rc = records.Count;
      return rc;
    }

    public static void BuildMRUMenuItems(ToolStripDropDownItem dropdown, int maxCount)
    {
      if (null == dropdown)
        return;

      // The first two dropdown items are kept and everything after them is removed. With five
      // items, indices 4, 3 and 2 are removed.
      for (int i = dropdown.DropDownItems.Count - 1; i > 1; i--)
        dropdown.DropDownItems.RemoveAt(i);

      var records = GetMRURecords();
      if (null != records)
      {
        const string strSimple = "{0} {1}";
 
        // At most maxCount records are shown, numbered from 1, for example "1 script.py", with the
        // full path kept in Tag and in the tooltip.
        int count = records.Count > maxCount ? maxCount : records.Count;
        for( int i=0; i < count; i++ )
        {
          ToolStripMenuItem item = new ToolStripMenuItem(string.Format(strSimple, i + 1, records[i].Name), null,
                                                         MruClickHandler);
          item.Tag = records[i].FullName;
          item.ToolTipText = records[i].FullName;
          bool enabled = true;
          // A file that is already open in the editor is listed but disabled.
          if (ScriptEditor.Model.Documents.FindScript(records[i].FullName) != Guid.Empty)
            enabled = false; // don't load the same file twice at the same time
          item.Enabled = enabled;
          dropdown.DropDownItems.Add(item);
        }
      }
    }

    static void MruClickHandler(object sender, EventArgs e)
    {
      ToolStripMenuItem item = sender as ToolStripMenuItem;
      if (null != item && null != item.Tag)
      {
          string s = item.Tag.ToString();
          ScriptEditor.Model.Documents.OpenDocument(s,true);
      }
    }

    /// <summary>
    /// Only documents with a non-empty path that exists on disk are recorded.
    /// </summary>
    static void UpdateMruEvent(Guid script_id)
    {
      ScriptDocument doc = Documents.DocumentFromId(script_id);
      if (doc == null) return;
      string path = doc.FullPath;
      if (string.IsNullOrEmpty(path)) return;
      if (!File.Exists(path)) return;
      WriteMruFile(path);
    }

    /// <summary>
    /// Moves latestAddition to index 0. A case-insensitive match already in the list is removed
    /// first, so reopening b in [a, b, c] gives [b, a, c].
    /// </summary>
    static void WriteMruFile(string latestAddition)
    {
      if (string.IsNullOrEmpty(latestAddition) || !File.Exists(latestAddition))
        return;
      var records = GetMRURecords();
      if (null == records)
      {
        records = new List<FileInfo> { new FileInfo(latestAddition) };
      }
      else
      {
        for (var i = 0; i < records.Count; i++)
        {
          if (records[i].FullName.Equals(latestAddition, StringComparison.InvariantCultureIgnoreCase))
          {
            records.RemoveAt(i);
            break;
          }
        }
        records.Insert(0, new FileInfo(latestAddition));
      }

      // Creates the config directory if needed and rewrites the whole file. Failures are reported,
      // not thrown.
      try
      {
        string dir = ConfigDirectory();

        if (!Directory.Exists(dir))
          Directory.CreateDirectory(dir);
        string path = Path.Combine(dir, "mrurecords.txt");
        string[] lines = new string[records.Count];
        for (int i = 0; i < records.Count; i++)
          lines[i] = records[i].FullName;
        File.WriteAllLines(path, lines);
      }
      catch (Exception ex)
      {
        HostUtils.ExceptionReport(ex);
      }
    }

    /// <summary>
    /// Returns null instead of an empty list when the file is missing, unreadable or lists no
    /// existing files. Blank lines, vanished paths and case-insensitive duplicates are dropped, and
    /// the first-seen order is kept.
    /// </summary>
    public static List<FileInfo> GetMRURecords()
    {
      var path = Path.Combine(ConfigDirectory(), "mrurecords.txt");
      List<FileInfo> list = null;
      if (File.Exists(path))
      {
        // read in from file
        try
        {
          string[] files = File.ReadAllLines(path);
          if (null != files && files.Length > 0)
          {
            list = new List<FileInfo>();
            for (int i = 0; i < files.Length; i++)
            {
              if (string.IsNullOrEmpty(files[i]))
                continue;
              var fi = new FileInfo(files[i]);
              if (fi.Exists)
              {
                bool alreadyAddedToList = false;
                for (int j = 0; j < list.Count; j++)
                {
                  if (fi.FullName.Equals(list[j].FullName, StringComparison.InvariantCultureIgnoreCase))
                  {
                    alreadyAddedToList = true;
                    break;
                  }
                }
                if (!alreadyAddedToList)
                  list.Add(fi);
              }
            }
          }
        }
        catch (Exception ex)
        {
          HostUtils.ExceptionReport(ex);
        }
      }
      if (null == list || list.Count < 1)
        return null;
      return list;
    }
  }
}
