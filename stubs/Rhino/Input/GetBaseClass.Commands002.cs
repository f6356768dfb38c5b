// Stand-in for more of the host's getters (Rhino.Input.Custom): a default string taken on Enter, preselection turned
// off, closed-curve filtering, reference objects allowed, a getter's dynamic drawing colour and planar constraint.
using System.Drawing;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.Input.Custom
{
  [System.Flags]
  public enum GeometryAttributeFilter : uint
  {
    WireCurve = 1, EdgeCurve = 2, ClosedCurve = 4, OpenCurve = 8, SeamEdge = 16, ManifoldEdge = 32, NonManifoldEdge = 64,
    MatedEdge = 112, SurfaceBoundaryEdge = 128, TrimmingBoundaryEdge = 256, BoundaryEdge = 384, ClosedSurface = 512,
    OpenSurface = 1024, ClosedPolysrf = 2048, OpenPolysrf = 4096, ClosedMesh = 8192, OpenMesh = 16384, AcceptAllAttributes = 0xFFFFFFFF
  }

  public partial class GetString
  {
    string m_default;

    /// <summary>Enter answers with this string.</summary>
    public void SetDefaultString(string defaultValue) { m_default = defaultValue; }

    public GetResult Get()
    {
      var accept_nothing = AcceptsNothing;
      if (m_default != null) AcceptsNothing = true;
      try
      {
        var rc = GetInput(word => { m_string = word; return GetResult.String; });
        if (rc == GetResult.Nothing && m_default != null && !accept_nothing)
        {
          m_string = m_default;
          return SetResult(GetResult.String);
        }
        return rc;
      }
      finally
      {
        AcceptsNothing = accept_nothing;
      }
    }
  }

  public partial class GetObject
  {
    public GeometryAttributeFilter GeometryAttributeFilter { get; set; } = GeometryAttributeFilter.AcceptAllAttributes;
    public bool ReferenceObjectSelect { get; set; } = true;
    public void DisablePreSelect() => EnablePreSelect(false, true);

    /// <summary>Whether the geometry passes the attribute filter (for curves: closed or open).</summary>
    internal bool PassesAttributeFilter(GeometryBase geometry)
    {
      if (!(geometry is Curve curve) || GeometryAttributeFilter == GeometryAttributeFilter.AcceptAllAttributes) return true;
      if ((GeometryAttributeFilter & (GeometryAttributeFilter.ClosedCurve | GeometryAttributeFilter.OpenCurve)) == 0) return true;
      return curve.IsClosed ? (GeometryAttributeFilter & GeometryAttributeFilter.ClosedCurve) != 0 : (GeometryAttributeFilter & GeometryAttributeFilter.OpenCurve) != 0;
    }
  }

  public partial class GetPoint
  {
    public Color DynamicDrawColor { get; set; } = Color.Black;

    /// <summary>The plane points are held to: the constraint plane, else the viewport's construction plane.</summary>
    protected bool GetPlanarConstraint(ref RhinoViewport vp, out Plane plane)
    {
      plane = m_plane ?? (vp ?? View().ActiveViewport).ConstructionPlane();
      return true;
    }
  }
}
