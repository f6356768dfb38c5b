// Stand-in for the host's transforming commands (Rhino.Commands.TransformCommand, TransformObjectList): a command
// that moves, or copies and moves, a list of document objects by one transform.
using System;
using System.Collections.Generic;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.Commands
{
  public class TransformObjectList
  {
    readonly List<RhinoObject> m_objects = new List<RhinoObject>();
    public int Count => m_objects.Count;
    public void Add(RhinoObject rhinoObject) { if (rhinoObject != null) m_objects.Add(rhinoObject); }
    public void Add(ObjRef objref) => Add(objref?.Object());
    internal IReadOnlyList<RhinoObject> Objects => m_objects;
  }

  public abstract class TransformCommand : Command
  {
    /// <summary>
    /// Each object transformed in place, or a transformed copy added beside it; history is not recorded (the
    /// stand-in keeps none). The id of the last object written, or null when none was.
    /// </summary>
    protected Guid? TransformObjects(TransformObjectList list, Transform xform, bool copy, bool autoHistory)
    {
      Guid? last = null;
      foreach (var obj in list.Objects)
      {
        var id = obj.Document.Objects.Transform(obj, xform, !copy);
        if (id != Guid.Empty) last = id;
      }
      return last;
    }
  }
}
