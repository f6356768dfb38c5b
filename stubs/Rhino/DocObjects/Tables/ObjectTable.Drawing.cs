// Stand-in for more of the host's object table and groups (ObjectTable.AddTextDot with attributes, GroupTable.Add of
// an unnamed group, AddToGroup) and short segments of curves (Curve.RemoveShortSegments: a polyline's points closer
// than the tolerance to the one before are dropped; other curves keep theirs).
using System;
using System.Linq;
using Rhino.Geometry;

namespace Rhino.DocObjects.Tables
{
  public partial class ObjectTable
  {
    public Guid AddTextDot(TextDot dot, ObjectAttributes attributes) => Add(dot, attributes);
  }

  public partial class GroupTable
  {
    public int Add() => Append(new Group());

    public bool AddToGroup(int groupIndex, Guid objectId)
    {
      var obj = RhinoDoc.ActiveDoc.Objects.FindId(objectId);
      if (obj == null || groupIndex < 0 || groupIndex >= Count) return false;
      obj.Attributes.AddToGroup(groupIndex);
      return true;
    }
  }
}

namespace Rhino.Geometry
{
  public abstract partial class Curve
  {
    public bool RemoveShortSegments(double tolerance) => this is PolylineCurve polyline && polyline.RemoveShort(tolerance);
  }

  public partial class PolylineCurve
  {
    internal bool RemoveShort(double tolerance)
    {
      var removed = false;
      for (var i = m_points.Count - 1; i > 0 && m_points.Count > 2; i--)
        if (m_points[i].DistanceTo(m_points[i - 1]) <= tolerance)
        {
          m_points.RemoveAt(i);
          removed = true;
        }
      return removed;
    }
  }
}
