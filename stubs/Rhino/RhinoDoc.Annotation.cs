// Stand-in for more of the host's document (Rhino.RhinoDoc): annotation and hatch scaling, the list of open documents
// (the stand-in host has one), and undo records, which the stand-in counts but does not replay.
using System;

namespace Rhino
{
  public partial class RhinoDoc
  {
    uint m_undo_serial;
    int m_open_undo_records;

    public bool ModelSpaceAnnotationScalingEnabled { get; set; } = true;
    public bool LayoutSpaceAnnotationScalingEnabled { get; set; } = true;
    public double ModelSpaceHatchScale { get; set; } = 1.0;
    public bool UndoRecordingEnabled { get; set; } = true;
    public bool UndoRecordingIsActive => m_open_undo_records > 0;

    public static RhinoDoc[] OpenDocuments() => new[] { ActiveDoc };
    public static RhinoDoc[] OpenDocuments(bool includeHeadless) => OpenDocuments();

    public uint BeginUndoRecord(string description)
    {
      if (!UndoRecordingEnabled) return 0;
      m_open_undo_records++;
      return ++m_undo_serial;
    }

    public bool EndUndoRecord(uint undoRecordSerialNumber)
    {
      if (undoRecordSerialNumber == 0 || m_open_undo_records == 0) return false;
      m_open_undo_records--;
      return true;
    }
  }

  public partial class PersistentSettings
  {
    static readonly System.Collections.Generic.Dictionary<Guid, PersistentSettings> g_by_plugin = new System.Collections.Generic.Dictionary<Guid, PersistentSettings>();

    /// <summary>The settings of a loaded plug-in, or of the host itself; one set per id for the session.</summary>
    public static PersistentSettings FromPlugInId(Guid pluginId)
    {
      var plugin = System.Linq.Enumerable.FirstOrDefault(Runtime.StandInHost.PlugIns, p => p.Id == pluginId);
      if (plugin != null) return plugin.Settings;
      lock (g_by_plugin)
      {
        if (!g_by_plugin.TryGetValue(pluginId, out var settings))
          g_by_plugin[pluginId] = settings = new PersistentSettings(pluginId);
        return settings;
      }
    }
  }
}
