/*
 * Extends point picking with a rubber-band arrow from a start point to the cursor. When a
 * reference direction is given, it also draws a fixed reference arrow and a pair of 30-degree
 * wedges about it. DrawArrowFromPoint must be called before Get, since it sets the state that the
 * mouse-move and dynamic-draw overrides read. It also makes the start point the base point and
 * adds it as a snap point. The status-bar distance is shown only when that was requested.
 */
#pragma warning disable 1591

using Rhino;
using Rhino.Input.Custom;
using Rhino.Geometry;
using Rhino.Display;

namespace Commands.Commands.Make2DCommand
{
  public class GetDirection : Rhino.Input.Custom.GetPoint
  {
    private Point3d m_draw_arrow_point = Point3d.Unset;
    private Point3d m_dir_point = Point3d.Unset;
    /// <summary>
    /// A default Line has identical endpoints and so is not valid. The reference arrow and wedges
    /// are therefore skipped until a valid direction point has been supplied.
    /// </summary>
    private Line m_dir_line;
    private bool m_draw_arrow;
    private bool m_show_distance;

    /// <summary>
    /// If startPoint is invalid, only the flags are stored and nothing is drawn. If dirPt is
    /// invalid, only the cursor arrow appears.
    /// </summary>
    public void DrawArrowFromPoint(Point3d startPoint, Point3d dirPt, bool showDistanceInStatusBar)
    {
      m_draw_arrow = true;
      m_show_distance = showDistanceInStatusBar;
      m_draw_arrow_point = startPoint;
      m_dir_point = dirPt;
      if (startPoint.IsValid)
      {
        SetBasePoint(startPoint, showDistanceInStatusBar);
        AddSnapPoint(startPoint);
        if (m_dir_point.IsValid)
        {
          m_dir_line = new Line(m_draw_arrow_point, dirPt);
        }
      }
    }

    public void EnableDrawArrowFromPoint(bool enable)
    {
      m_draw_arrow = enable;
    }

    /// <summary>
    /// The distance pane is updated only when arrow drawing and distance display are both on and
    /// the start point is valid.
    /// </summary>
    protected override void OnMouseMove(GetPointMouseEventArgs e)
    {
      if (m_draw_arrow && m_show_distance && m_draw_arrow_point.IsValid)
        Rhino.UI.StatusBar.SetDistancePane(m_draw_arrow_point.DistanceTo(e.Point));
      base.OnMouseMove(e);
    }

    protected override void OnDynamicDraw(GetPointDrawEventArgs e)
    {
      if (m_draw_arrow && m_draw_arrow_point.IsValid)
      {
        var v_dir_line = new Line(m_draw_arrow_point, e.CurrentPoint);
        e.Display.DrawPoint(m_draw_arrow_point, DynamicDrawColor);
        if (v_dir_line.IsValid)
        {
          e.Display.DrawLine(v_dir_line, DynamicDrawColor);
          e.Display.DrawArrow(v_dir_line, DynamicDrawColor);
          if (m_dir_line.IsValid)
          {
            e.Display.DrawLine(m_dir_line, DynamicDrawColor);
            e.Display.DrawArrow(m_dir_line, DynamicDrawColor);

            // The wedge plane takes its x axis along the reference and its y axis perpendicular to
            // both the cursor and the reference directions. When the two are parallel, the cross
            // product is zero and the plane check skips the wedges.
            var cp = v_dir_line.To - v_dir_line.From;
            var tp = m_dir_line.To - m_dir_line.From;
            tp.Unitize();
            cp.Unitize();
            var cross = Vector3d.CrossProduct(cp, tp);
            cross.Unitize();
            if (cross.IsValid)
            {
              var pl = new Plane(m_draw_arrow_point, tp, cross);
              if (pl.IsValid)
              {
                // Each arc is centred on the start point with a radius one third of the reference
                // length, for example 3 for a length of 9. The arcs sweep 30 degrees to either
                // side of the reference, and the line back to the start closes each into a wedge.
                var a = new Arc(pl, m_draw_arrow_point, m_dir_line.Length / 3, Rhino.RhinoMath.ToRadians(30));
                e.Display.DrawArc(a, DynamicDrawColor);
                e.Display.DrawLine(a.EndPoint, m_draw_arrow_point, DynamicDrawColor);

                var a1 = new Arc(pl, m_draw_arrow_point, m_dir_line.Length / 3, Rhino.RhinoMath.ToRadians(-30));
                e.Display.DrawArc(a1, DynamicDrawColor);
                e.Display.DrawLine(a1.EndPoint, m_draw_arrow_point, DynamicDrawColor);
              }
            }
          }
        }
      }
      base.OnDynamicDraw(e);
    }
  }
}

#pragma warning restore 1591
