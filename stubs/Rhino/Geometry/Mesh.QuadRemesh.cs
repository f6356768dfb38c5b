// Stand-in for the host's quad remesher (Mesh.QuadRemeshAsync): the host's algorithm is not rebuilt. The result is a
// plain all-quad mesh from the input: every face (welded at shared vertices) is split into one quad per corner, through
// its edge midpoints and its centre, and the quads are split again into four while that brings the count nearer the
// target quad count. Adaptive size, hard edges, symmetry, face blocks and guide curves do not change the result.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Rhino.Geometry
{
  public partial class Mesh
  {
    public Task<Mesh> QuadRemeshAsync(IEnumerable<int> faceBlocks, QuadRemeshParameters parameters, IEnumerable<Curve> guideCurves,
      IProgress<int> progress, CancellationToken cancelToken)
    {
      var top = TopologyVertices;
      var points = top.Select(p => (Point3d)p).ToList();
      var faces = Faces.Select(f => (f.IsQuad ? new[] { f.A, f.B, f.C, f.D } : new[] { f.A, f.B, f.C })
        .Select(top.TopologyVertexIndex).ToArray()).ToList();
      var target = Math.Max(parameters.TargetQuadCount, 1);
      return Task.Run(() =>
      {
        if (faces.Count == 0)
          return null;
        progress?.Report(0);
        do
        {
          cancelToken.ThrowIfCancellationRequested();
          faces = SplitIntoQuads(points, faces);
          progress?.Report(Math.Min(100, 100 * faces.Count / target));
        } while (2 * faces.Count < target);
        var rc = new Mesh();
        foreach (var p in points) rc.Vertices.Add(p);
        foreach (var f in faces) rc.Faces.AddFace(f[0], f[1], f[2], f[3]);
        rc.Normals.ComputeNormals();
        progress?.Report(100);
        return rc;
      }, cancelToken);
    }

    /// <summary>Each n-sided face becomes n quads: corner, next edge's midpoint, centre, previous edge's midpoint.</summary>
    static List<int[]> SplitIntoQuads(List<Point3d> points, List<int[]> faces)
    {
      var midpoints = new Dictionary<(int, int), int>();
      int Midpoint(int a, int b)
      {
        var key = a < b ? (a, b) : (b, a);
        if (!midpoints.TryGetValue(key, out var index))
        {
          midpoints.Add(key, index = points.Count);
          points.Add(0.5 * (points[a] + points[b]));
        }
        return index;
      }
      var quads = new List<int[]>();
      foreach (var f in faces)
      {
        var centre = points.Count;
        points.Add(f.Aggregate(Point3d.Origin, (sum, i) => sum + points[i]) / f.Length);
        for (var k = 0; k < f.Length; k++)
          quads.Add(new[] { f[k], Midpoint(f[k], f[(k + 1) % f.Length]), centre, Midpoint(f[(k + f.Length - 1) % f.Length], f[k]) });
      }
      return quads;
    }
  }
}
