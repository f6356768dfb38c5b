using System.Collections.Generic;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input.Custom;

namespace Commands.Commands
{
  /// <summary>
  /// Picks one of the handles (control points) MatchCrv shows: the handles are drawn, the one
  /// nearest the pointer as active, and a click takes the nearest, whose index in m_handles is
  /// kept in m_point_index (-1 until a pick, or with no handles).
  /// </summary>
  class ChooseHandlePoint : GetPoint
  {
    public readonly List<Point3d> m_handles = new List<Point3d>();
    public int m_point_index = -1;

    int Nearest(Point3d point)
    {
      var nearest = -1;
      for (var i = 0; i < m_handles.Count; i++)
        if (nearest < 0 || m_handles[i].DistanceTo(point) < m_handles[nearest].DistanceTo(point))
          nearest = i;
      return nearest;
    }

    protected override void OnDynamicDraw(GetPointDrawEventArgs e)
    {
      var nearest = Nearest(e.CurrentPoint);
      for (var i = 0; i < m_handles.Count; i++)
        e.Display.DrawPoint(m_handles[i], i == nearest ? PointStyle.ActivePoint : PointStyle.ControlPoint, 3, DynamicDrawColor);
      base.OnDynamicDraw(e);
    }

    protected override void OnMouseDown(GetPointMouseEventArgs e)
    {
      m_point_index = Nearest(e.Point);
      base.OnMouseDown(e);
    }
  }
}
