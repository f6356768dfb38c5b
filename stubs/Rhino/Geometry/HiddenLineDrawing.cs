// Stand-in for the host's hidden-line drawing (Rhino.Geometry.HiddenLineDrawing and its parameters, objects, segments
// and points). The host computes which parts of the scene hide which; the stand-in does not: it gives each object's
// edges as the camera sees them (a curve itself; a mesh's outline and the creases between faces turned to the camera;
// a brep's edges, see Silhouette.cs) and its points, all visible, projected into the drawing's coordinates. Those are
// the camera's (x right, y up) for a parallel view, or the near plane's for a perspective. Clipping planes cut nothing
// and no segment is a scene silhouette.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Rhino.DocObjects;

namespace Rhino.Geometry
{
  public class HiddenLineDrawingParameters
  {
    internal readonly List<(GeometryBase Geometry, Transform Xform, object Tag)> Objects = new List<(GeometryBase, Transform, object)>();
    internal readonly List<Plane> ClippingPlanes = new List<Plane>();
    internal ViewportInfo Viewport;

    public double AbsoluteTolerance { get; set; }
    public bool IncludeTangentEdges { get; set; }
    public bool IncludeHiddenCurves { get; set; }

    public bool SetViewport(ViewportInfo viewport)
    {
      Viewport = new ViewportInfo(viewport);
      return viewport.IsValid;
    }

    public void AddClippingPlane(Plane plane) => ClippingPlanes.Add(plane);

    public bool AddGeometry(GeometryBase geometry, Transform xform, object tag)
    {
      if (geometry == null) return false;
      Objects.Add((geometry, xform, tag));
      return true;
    }
  }

  public class HiddenLineDrawingObject
  {
    internal HiddenLineDrawingObject(GeometryBase geometry, object tag) { Geometry = geometry; Tag = tag; }
    public GeometryBase Geometry { get; }
    public object Tag { get; }
  }

  public class HiddenLineDrawingObjectCurve
  {
    internal HiddenLineDrawingObjectCurve(HiddenLineDrawingObject source, SilhouetteType type) { SourceObject = source; SilhouetteType = type; }
    public HiddenLineDrawingObject SourceObject { get; }
    public SilhouetteType SilhouetteType { get; }
  }

  public class HiddenLineDrawingSegment
  {
    public enum Visibility { Unset = 0, Visible = 1, Hidden = 2, Duplicate = 3, Projecting = 4, Clipped = 5 }

    internal HiddenLineDrawingSegment(HiddenLineDrawingObjectCurve parent, Curve curve) { ParentCurve = parent; CurveGeometry = curve; }
    public HiddenLineDrawingObjectCurve ParentCurve { get; }
    public Curve CurveGeometry { get; }
    public Visibility SegmentVisibility => Visibility.Visible;
    public bool IsSceneSilhouette => false;
  }

  public class HiddenLineDrawingPoint
  {
    public enum Visibility { Unset = 0, Visible = 1, Hidden = 2, Duplicate = 3, Clipped = 4 }

    internal HiddenLineDrawingPoint(HiddenLineDrawingObject source, Point3d location) { SourceObject = source; Location = location; }
    public HiddenLineDrawingObject SourceObject { get; }
    public Point3d Location { get; }
    public Visibility PointVisibility => Visibility.Visible;
  }

  public class HiddenLineDrawing : IDisposable
  {
    readonly List<HiddenLineDrawingSegment> m_segments = new List<HiddenLineDrawingSegment>();
    readonly List<HiddenLineDrawingPoint> m_points = new List<HiddenLineDrawingPoint>();

    HiddenLineDrawing(ViewportInfo viewport)
    {
      Viewport = viewport;
      WorldToHiddenLine = viewport.GetXform(CoordinateSystem.World, CoordinateSystem.Camera);
      if (viewport.IsPerspectiveProjection)
      {
        // Camera coordinates to the near plane: (x, y) scaled by near / depth.
        var n = viewport.FrustumNear;
        var to_near = new Transform(0.0) { M00 = n, M11 = n, M22 = n, M32 = -1 };
        WorldToHiddenLine = to_near * WorldToHiddenLine;
      }
    }

    public ViewportInfo Viewport { get; }
    public Transform WorldToHiddenLine { get; }
    public IEnumerable<HiddenLineDrawingSegment> Segments => m_segments;
    public IEnumerable<HiddenLineDrawingPoint> Points => m_points;

    /// <summary>Null when the parameters have no valid viewport.</summary>
    public static HiddenLineDrawing Compute(HiddenLineDrawingParameters parameters, bool multipleThreads, IProgress<double> progress, CancellationToken cancelToken)
    {
      if (parameters.Viewport == null || !parameters.Viewport.IsValid) return null;
      var drawing = new HiddenLineDrawing(parameters.Viewport);
      var done = 0;
      foreach (var (geometry, xform, tag) in parameters.Objects)
      {
        cancelToken.ThrowIfCancellationRequested();
        var source = new HiddenLineDrawingObject(geometry, tag);
        var placed = geometry.Duplicate();
        if (!xform.IsIdentity) placed.Transform(xform);
        if (placed is Point point)
          drawing.m_points.Add(new HiddenLineDrawingPoint(source, drawing.WorldToHiddenLine * point.Location));
        var edges = placed is Curve curve ? new[] { (curve, SilhouetteType.Boundary) } : Silhouette.ViewEdges(placed, drawing.Viewport, RhinoMath.ToRadians(1.0));
        foreach (var (edge, type) in edges)
        {
          edge.Transform(drawing.WorldToHiddenLine);
          drawing.m_segments.Add(new HiddenLineDrawingSegment(new HiddenLineDrawingObjectCurve(source, type), edge));
        }
        progress?.Report(++done / (double)parameters.Objects.Count);
      }
      return drawing;
    }

    /// <summary>The box of the segments and points in the drawing's coordinates (nothing is hidden here).</summary>
    public BoundingBox BoundingBox(bool includeHidden)
    {
      var box = Geometry.BoundingBox.Empty;
      foreach (var segment in m_segments)
        box.Union(segment.CurveGeometry.GetBoundingBox(true));
      foreach (var point in m_points)
        box.Union(point.Location);
      return box;
    }

    public void Dispose() { }
  }
}
