// Stand-in for the host's point getter (Rhino.Input.Custom.GetPoint): a typed point "x,y,z" (or "x,y") is held to the
// getter's constraint (a line, a plane or a mesh), then handed to OnMouseMove and OnDynamicDraw as the host does for a
// pointer moved there and clicked, and becomes the result. The preview (OnDynamicDraw) is also drawn once when a get
// starts. Numbers, options and "Undo" as the getter accepts them. Object snaps are not imitated; a point typed as
// "x,y,z@<guid>" is the point snapped onto that object (onto the curve, for a curve): PointOnObject then refers to it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.Input.Custom
{
  public class GetPointMouseEventArgs : EventArgs
  {
    internal GetPointMouseEventArgs(GetPoint source, RhinoViewport viewport, Point3d point)
    {
      Source = source;
      Viewport = viewport;
      Point = point;
      var w = viewport.WorldToClient(point);
      WindowPoint = new System.Drawing.Point((int)Math.Round(w.X), (int)Math.Round(w.Y));
    }
    public GetPoint Source { get; }
    public RhinoViewport Viewport { get; }
    public Point3d Point { get; }
    public System.Drawing.Point WindowPoint { get; }
    public bool ShiftKeyDown => false;
    public bool ControlKeyDown => false;
    public bool LeftButtonDown => false;
  }

  public class GetPointDrawEventArgs : DrawEventArgs
  {
    internal GetPointDrawEventArgs(GetPoint source, RhinoViewport viewport, Point3d point) : base(viewport) { Source = source; CurrentPoint = point; }
    public GetPoint Source { get; }
    public Point3d CurrentPoint { get; }
  }

  public partial class GetPoint : GetBaseClass
  {
    Point3d m_point = Point3d.Unset;
    Line? m_line;
    Plane? m_plane;
    Mesh m_mesh;
    readonly List<Point3d> m_construction_points = new List<Point3d>();

    public event EventHandler<GetPointMouseEventArgs> MouseMove;
    public event EventHandler<GetPointDrawEventArgs> DynamicDraw;

    public Point3d BasePoint { get; private set; } = Point3d.Unset;
    public void SetBasePoint(Point3d basePoint, bool showDistanceInStatusBar) { BasePoint = basePoint; }

    public bool Constrain(Point3d from, Point3d to) => Constrain(new Line(from, to));
    public bool Constrain(Line line)
    {
      ClearConstraints();
      if (!line.IsValid) return false;
      m_line = line;
      return true;
    }
    public bool Constrain(Plane plane, bool allowElevator)
    {
      ClearConstraints();
      m_plane = plane;
      return plane.IsValid;
    }
    public bool Constrain(Mesh mesh, bool allowPickingPointOffObject)
    {
      ClearConstraints();
      m_mesh = mesh;
      return mesh != null;
    }
    public bool ConstrainToTargetPlane() { Constrain(Plane.WorldXY, false); return true; }
    public void ClearConstraints() { m_line = null; m_plane = null; m_mesh = null; }

    public void AddConstructionPoint(Point3d point) { m_construction_points.Add(point); }
    public void AddConstructionPoints(IEnumerable<Point3d> points) { m_construction_points.AddRange(points); }
    public void ClearConstructionPoints() { m_construction_points.Clear(); }
    public void AddSnapPoints(Point3d[] points) { m_construction_points.AddRange(points); }

    public void PermitObjectSnap(bool permit) { }
    public void PermitOrthoSnap(bool permit) { }
    public void PermitTabMode(bool permit) { }
    public void PermitFromOption(bool permit) { }
    public void PermitElevatorMode(int permitMode) { }

    public Point3d Point() => m_point;
    ObjRef m_point_on_object;
    public ObjRef PointOnObject() => m_point_on_object;
    RhinoView m_view;
    /// <summary>The view the pointer is in: none before Get.</summary>
    public RhinoView View() => m_view;

    protected virtual void OnMouseMove(GetPointMouseEventArgs e) { MouseMove?.Invoke(this, e); }
    protected virtual void OnDynamicDraw(GetPointDrawEventArgs e) { DynamicDraw?.Invoke(this, e); }

    public GetResult Get() => Get(false);

    public GetResult Get(bool onMouseUp)
    {
      m_view = RhinoView.Top;
      // The host draws the getter's preview as soon as the pointer is over a view, before anything is picked.
      OnDynamicDraw(new GetPointDrawEventArgs(this, View().ActiveViewport, m_point));
      return WithDefaultNumber(() => GetInput(word =>
      {
        m_point_on_object = null;
        var at = word.IndexOf('@');
        if (at > 0)
        {
          if (!ObjRef.TryParse(RhinoDoc.ActiveDoc, word.Substring(at + 1), out var on, out _) || on == null || !TryParsePoint(word.Substring(0, at), out var snapped))
            return null;
          if (on.Geometry is Curve onCurve && onCurve.ClosestPoint(snapped, out var t)) snapped = onCurve.PointAt(t);
          m_point_on_object = new ObjRef(on) { m_selection_point = snapped };
          word = snapped.X.ToString("R", CultureInfo.InvariantCulture) + "," + snapped.Y.ToString("R", CultureInfo.InvariantCulture) + "," + snapped.Z.ToString("R", CultureInfo.InvariantCulture);
        }
        if (!TryParsePoint(word, out var point))
          return null;
        point = Constrained(point);
        m_point = point;
        var viewport = View().ActiveViewport;
        OnMouseMove(new GetPointMouseEventArgs(this, viewport, point));
        OnDynamicDraw(new GetPointDrawEventArgs(this, viewport, point));
        OnMouseDown(new GetPointMouseEventArgs(this, viewport, point));
        return GetResult.Point;
      }));
    }

    Point3d Constrained(Point3d point)
    {
      if (m_line.HasValue) return m_line.Value.ClosestPoint(point, false);
      if (m_plane.HasValue) return m_plane.Value.ClosestPoint(point);
      if (m_mesh != null && m_mesh.ClosestPoint(point, out var onMesh, out _, 0) >= 0) return onMesh;
      return point;
    }

    /// <summary>"x,y,z" or "x,y" with invariant numbers.</summary>
    internal static bool TryParsePoint(string word, out Point3d point)
    {
      point = Point3d.Unset;
      var parts = word.Split(',');
      if (parts.Length < 2 || parts.Length > 3) return false;
      var values = new double[3];
      for (var i = 0; i < parts.Length; i++)
        if (!double.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]))
          return false;
      point = new Point3d(values[0], values[1], values[2]);
      return true;
    }
  }
}
