/*
 * Keeps the recently opened or saved script paths in the plug-in settings, newest first.
 * InitializeMRUFileServer hooks UpdateMruEvent to the open and save events once. Each event puts
 * that document's path in front, drops other entries equal to it ignoring case and any file no
 * longer on disk, and stores at most ten.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ScriptEditor.Model;

namespace ScriptEditor.Utility
{
  /// <summary>
  /// The most recently opened or saved scripts, newest first, one full path per line in the settings store.
  /// </summary>
  static class MRUFileServer
  {
    private const int MaxRecords = 10;
    private static bool m_initialized;

    public static void InitializeMRUFileServer()
    {
      // Without this flag a second call would subscribe the handler again, and each event would
      // run it twice.
      if (m_initialized) return;
      m_initialized = true;
      DocumentEvents.OnOpenDocument += UpdateMruEvent;
      DocumentEvents.OnSaveDocument += UpdateMruEvent;
    }

    public static int MruRecordCount()
    {
      return GetMRURecords().Count;
    }

    /// <summary>
    /// Recorded files that still exist.
    /// </summary>
    public static List<FileInfo> GetMRURecords()
    {
      string records = EditScriptPlugIn.ThePlugIn.Settings.GetString("MruRecords", "");
      return records.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries)
        .Select(p => new FileInfo(p)).Where(f => f.Exists).ToList();
    }

    private static void UpdateMruEvent(Guid scriptId)
    {
      ScriptDocument doc = Documents.DocumentFromId(scriptId);
      if (doc == null || string.IsNullOrEmpty(doc.FullPath)) return;

      IEnumerable<string> paths = new[] { doc.FullPath }.Concat(GetMRURecords().Select(f => f.FullName)
        .Where(p => !string.Equals(p, doc.FullPath, StringComparison.OrdinalIgnoreCase)));
      EditScriptPlugIn.ThePlugIn.Settings.SetString("MruRecords", string.Join("\n", paths.Take(MaxRecords)));
    }
  }
}
