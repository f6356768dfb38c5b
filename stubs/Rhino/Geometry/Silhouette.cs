// Stand-in for the host's silhouettes (Rhino.Geometry.Silhouette, SilhouetteType). The host traces exact silhouettes
// of surfaces; the stand-in works on what its geometry holds. A mesh's edges are sorted by the faces beside them as
// seen from the camera: a naked edge, or one between a face turned to the camera and one turned away, bounds the seen
// region (Boundary; Projecting when only the turning edges are asked for); one between two faces turned to the camera
// at more than the angle tolerance is a Crease. A brep (or extrusion) gives its edges, as Boundary. Each edge is one
// line; clipping planes cut nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Rhino.DocObjects;

namespace Rhino.Geometry
{
  [Flags]
  public enum SilhouetteType
  {
    None = 0,
    Projecting = 1,
    TangentProjects = 2,
    Tangent = 4,
    Crease = 8,
    Boundary = 16,
    NonSilhouetteCrease = 32,
    NonSilhouetteTangent = 64,
    NonSilhouetteSeam = 128,
    SectionCut = 256,
    MiscellaneousFeature = 512,
    DraftCurve = 1024,
    UserCutPlane = 2048,
    SystemCutPlane = 4096,
    CurveOnSurface = 8192
  }

  public class Silhouette
  {
    internal Silhouette(Curve curve, SilhouetteType type) { Curve = curve; SilhouetteType = type; }
    public Curve Curve { get; }
    public SilhouetteType SilhouetteType { get; }

    public static Silhouette[] Compute(GeometryBase geometry, SilhouetteType silhouetteType, ViewportInfo viewport,
      double tolerance, double angleToleranceRadians, IEnumerable<Plane> clippingPlanes, CancellationToken cancelToken)
    {
      var rc = new List<Silhouette>();
      foreach (var (curve, type) in ViewEdges(geometry, viewport, angleToleranceRadians))
      {
        cancelToken.ThrowIfCancellationRequested();
        var asked = type == SilhouetteType.Projecting && (silhouetteType & SilhouetteType.Boundary) != 0 ? SilhouetteType.Boundary : type;
        if ((silhouetteType & asked) != 0)
          rc.Add(new Silhouette(curve, asked));
      }
      return rc.ToArray();
    }

    /// <summary>The geometry's edges as seen by the camera, each with its kind (Projecting for the mesh edges where it turns away).</summary>
    internal static IEnumerable<(Curve, SilhouetteType)> ViewEdges(GeometryBase geometry, ViewportInfo viewport, double angleToleranceRadians)
    {
      if (geometry is Extrusion extrusion)
        geometry = extrusion.ToBrep();
      if (geometry is Brep brep)
        return brep.EdgeCurves.Select(c => (c.DuplicateCurve(), SilhouetteType.Boundary));
      if (geometry is Mesh mesh)
        return MeshEdges(mesh, viewport, angleToleranceRadians);
      return Enumerable.Empty<(Curve, SilhouetteType)>();
    }

    static IEnumerable<(Curve, SilhouetteType)> MeshEdges(Mesh mesh, ViewportInfo viewport, double angleToleranceRadians)
    {
      if (mesh.FaceNormals.Count != mesh.Faces.Count)
        mesh.FaceNormals.ComputeFaceNormals();
      var facing = new bool[mesh.Faces.Count];
      for (var f = 0; f < facing.Length; f++)
      {
        var to_camera = viewport.IsParallelProjection ? viewport.CameraZ : viewport.CameraLocation - mesh.Faces.GetFaceCenter(f);
        facing[f] = (Vector3d)mesh.FaceNormals[f] * to_camera > RhinoMath.ZeroTolerance;
      }
      var edges = mesh.TopologyEdges;
      for (var e = 0; e < edges.Count; e++)
      {
        var faces = edges.GetConnectedFaces(e);
        var type = SilhouetteType.None;
        if (faces.Length == 1)
          type = SilhouetteType.Boundary;
        else if (faces.Any(f => facing[f]) && faces.Any(f => !facing[f]))
          type = SilhouetteType.Projecting;
        else if (faces.Length == 2 && facing[faces[0]] && facing[faces[1]] &&
                 Vector3d.VectorAngle(mesh.FaceNormals[faces[0]], mesh.FaceNormals[faces[1]]) > angleToleranceRadians)
          type = SilhouetteType.Crease;
        if (type != SilhouetteType.None)
          yield return (new LineCurve(edges.EdgeLine(e)), type);
      }
    }
  }

  public partial class Brep
  {
    /// <summary>The curves the stand-in's brep is held by: its loops or edges.</summary>
    internal Curve[] EdgeCurves => m_loops;
  }
}
