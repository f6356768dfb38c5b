using System.Drawing;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input.Custom;

namespace Commands.Commands.TestCommands
{
  /// <summary>
  /// Gets the radius of a mesh sphere around a centre point, previewing the unit sphere Mesh scaled to
  /// the radius and set on the view's construction plane at the centre.
  /// </summary>
  internal class GetMeshSpherePoint : GetPoint
  {
    readonly Point3d m_center;

    public GetMeshSpherePoint(Point3d center)
    {
      m_center = center;
      SetBasePoint(center, true);
      DrawLineFromPoint(center, true);
    }

    /// <summary>The unit sphere at the origin that the transform places.</summary>
    public Mesh Mesh { get; set; }

    public bool CalculateTransform(RhinoViewport viewport, Point3d point, ref Transform xform)
    {
      return CalculateTransform(viewport, m_center.DistanceTo(point), ref xform);
    }

    /// <summary>False for a zero radius, where there is no sphere to place.</summary>
    public bool CalculateTransform(RhinoViewport viewport, double radius, ref Transform xform)
    {
      if (radius < Rhino.RhinoMath.ZeroTolerance)
        return false;
      var plane = viewport.ConstructionPlane();
      plane.Origin = m_center;
      xform = Transform.PlaneToPlane(Plane.WorldXY, plane) * Transform.Scale(Point3d.Origin, radius);
      return true;
    }

    protected override void OnDynamicDraw(GetPointDrawEventArgs e)
    {
      base.OnDynamicDraw(e);
      var xform = Transform.Identity;
      if (Mesh == null || !e.CurrentPoint.IsValid || !CalculateTransform(e.Viewport, e.CurrentPoint, ref xform))
        return;
      var preview = Mesh.DuplicateMesh();
      preview.Transform(xform);
      e.Display.DrawMeshWires(preview, Color.Black);
    }
  }
}
