/*
 * Turns the stored settings and sampled guide curves into the host's remesh parameters and starts
 * the host's asynchronous remesh. The returned task yields the new mesh, and progress and
 * cancellation pass through from the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Rhino.Geometry;

namespace QuadRemesh.EngineClasses
{
  /// <summary>
  /// The remesh engine for settings and sampled guide curves: hands the work to the host's quad remesher, with the
  /// curves as polylines through their points.
  /// </summary>
  public class QuadRemeshEngine
  {
    public Task<Mesh> QuadRemeshMesh(Mesh mesh, List<int> singleFaceBlocks, QuadRemeshSettings settings,
      QuadRemeshCurve[] curves, IProgress<int> progress, CancellationTokenSource cancel)
    {
      // Each letter found anywhere in the string adds its axis: "XZ" gives X | Z, and an empty
      // string leaves None.
      var symmetry = QuadRemeshSymmetryAxis.None;
      if (settings.SymmetryAxis.Contains("X")) symmetry |= QuadRemeshSymmetryAxis.X;
      if (settings.SymmetryAxis.Contains("Y")) symmetry |= QuadRemeshSymmetryAxis.Y;
      if (settings.SymmetryAxis.Contains("Z")) symmetry |= QuadRemeshSymmetryAxis.Z;
      // Only the first curve's type sets the guide influence for all the curves; with no curves it
      // is 0.
      var parameters = new QuadRemeshParameters
      {
        TargetQuadCount = settings.TargetQuadCount,
        AdaptiveQuadCount = settings.AdaptiveQuadCount,
        AdaptiveSize = settings.AdaptiveSize,
        DetectHardEdges = settings.DetectHardEdges,
        PreserveMeshArrayEdgesMode = settings.UseBrepFacesMode,
        GuideCurveInfluence = curves.Length > 0 ? curves[0].CurveType : 0,
        SymmetryAxis = symmetry
      };
      var guides = curves.Select(c => (Curve)new PolylineCurve(c.CurvePoints.Select(p => (Point3d)p))).ToList();
      // The caller keeps the cancel source, and cancelling it signals the token passed here.
      return mesh.QuadRemeshAsync(singleFaceBlocks, parameters, guides, progress, cancel.Token);
    }
  }
}
