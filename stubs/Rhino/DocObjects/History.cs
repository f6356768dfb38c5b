// Stand-in for the host's construction history (Rhino.DocObjects.HistoryRecord, ReplayHistoryData,
// ReplayHistoryResult, Command.ReplayHistory, ApplicationSettings.HistorySettings): a command that adds an object with a
// history record names the objects it was made from; when one of them is replaced, the command is asked to replay the
// record and the object it made is updated with what the replay gives. A point on an object is kept as the curve's
// parameter (or the point itself for other objects) and read back on the object as it is then.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Commands;
using Rhino.Geometry;

namespace Rhino.ApplicationSettings
{
  public static partial class HistorySettings
  {
    public static bool RecordingEnabled { get; set; }
  }
}

namespace Rhino.DocObjects
{
  public class HistoryRecord
  {
    internal readonly Dictionary<int, object> Values = new Dictionary<int, object>();
    internal readonly HashSet<Guid> Parents = new HashSet<Guid>();

    public HistoryRecord(Command command, int version) { Command = command; Version = version; }

    internal Command Command { get; }
    internal int Version { get; }

    internal struct PointOnObject { public Guid Id; public double Parameter; public Point3d Point; }

    public bool SetPoint3dOnObject(int id, ObjRef objref, Point3d value)
    {
      var obj = objref?.Object();
      if (obj == null) return false;
      var on = new PointOnObject { Id = obj.Id, Point = value, Parameter = RhinoMath.UnsetValue };
      if (obj.Geometry is Curve curve && curve.ClosestPoint(value, out var t)) on.Parameter = t;
      Values[id] = on;
      Parents.Add(obj.Id);
      return true;
    }

    public bool SetObjRef(int id, ObjRef value)
    {
      Values[id] = value?.ObjectId ?? Guid.Empty;
      if (value?.Object() != null) Parents.Add(value.ObjectId);
      return true;
    }

    public bool SetGuid(int id, Guid value) { Values[id] = value; return true; }
    public bool SetDouble(int id, double value) { Values[id] = value; return true; }
    public bool SetInt(int id, int value) { Values[id] = value; return true; }
  }

  public class ReplayHistoryResult
  {
    internal ReplayHistoryResult(RhinoObject existing) { ExistingObject = existing; }
    public RhinoObject ExistingObject { get; }
    internal GeometryBase NewGeometry { get; private set; }
    internal ObjectAttributes NewAttributes { get; private set; }

    public bool UpdateToLeader(Leader leader, ObjectAttributes attributes) => Update(leader, attributes);
    public bool UpdateToTextDot(TextDot dot, ObjectAttributes attributes) => Update(dot, attributes);
    public bool UpdateToCurve(Curve curve, ObjectAttributes attributes) => Update(curve, attributes);

    bool Update(GeometryBase geometry, ObjectAttributes attributes)
    {
      if (geometry == null) return false;
      NewGeometry = geometry;
      NewAttributes = attributes;
      return true;
    }
  }

  public class ReplayHistoryData
  {
    readonly HistoryRecord m_record;

    internal ReplayHistoryData(RhinoDoc doc, HistoryRecord record, RhinoObject existing)
    {
      Document = doc;
      m_record = record;
      Results = new[] { new ReplayHistoryResult(existing) };
    }

    public RhinoDoc Document { get; }
    public int HistoryVersion => m_record.Version;
    public ReplayHistoryResult[] Results { get; }

    /// <summary>The point on its object as the object is now: the same curve parameter, or the point kept.</summary>
    public bool TryGetPoint3dOnObject(int id, out Point3d value)
    {
      value = Point3d.Unset;
      if (!m_record.Values.TryGetValue(id, out var v) || !(v is HistoryRecord.PointOnObject on)) return false;
      var obj = Document.Objects.FindId(on.Id);
      if (obj == null) return false;
      value = obj.Geometry is Curve curve && on.Parameter != RhinoMath.UnsetValue ? curve.PointAt(on.Parameter) : on.Point;
      return true;
    }

    public bool TryGetGuid(int id, out Guid value)
    {
      value = Guid.Empty;
      if (!m_record.Values.TryGetValue(id, out var v) || !(v is Guid g)) return false;
      value = g;
      return true;
    }

    public bool TryGetDouble(int id, out double value)
    {
      value = 0;
      if (!m_record.Values.TryGetValue(id, out var v) || !(v is double d)) return false;
      value = d;
      return true;
    }
  }
}

namespace Rhino.Commands
{
  public abstract partial class Command
  {
    protected virtual bool ReplayHistory(DocObjects.ReplayHistoryData replayData) => false;
    internal bool Replay(DocObjects.ReplayHistoryData replayData) => ReplayHistory(replayData);
  }
}

namespace Rhino.DocObjects.Tables
{
  public partial class ObjectTable
  {
    readonly Dictionary<Guid, HistoryRecord> m_history = new Dictionary<Guid, HistoryRecord>();

    /// <summary>Adds the leader; with a history record (and recording on) it follows the objects it was made from.</summary>
    public Guid AddLeader(Leader leader, ObjectAttributes attributes, HistoryRecord history, bool reference)
    {
      var id = Add(leader, attributes);
      if (id != Guid.Empty && history != null && ApplicationSettings.HistorySettings.RecordingEnabled)
        m_history[id] = history;
      return id;
    }

    /// <summary>Asks the commands whose objects were made from the replaced object to update them.</summary>
    void ReplayHistory(Guid parentId)
    {
      foreach (var kv in m_history.Where(kv => kv.Value.Parents.Contains(parentId)).ToList())
      {
        var child = FindId(kv.Key);
        if (child == null) { m_history.Remove(kv.Key); continue; }
        var data = new ReplayHistoryData(m_doc, kv.Value, child);
        if (!kv.Value.Command.Replay(data)) continue;
        var result = data.Results[0];
        if (result.NewGeometry == null) continue;
        var record = kv.Value;
        Replace(kv.Key, result.NewGeometry);
        m_history[kv.Key] = record;
        if (result.NewAttributes != null) ModifyAttributes(kv.Key, result.NewAttributes, true);
      }
    }
  }
}
