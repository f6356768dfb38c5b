// Stand-in for the host's boundary representation (Rhino.Geometry.Brep), only as far as planar faces go: one planar
// face bounded by an outer loop and its holes.
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
  public partial class Brep : GeometryBase
  {
    Curve[] m_loops;

    public override DocObjects.ObjectType ObjectType => DocObjects.ObjectType.Brep;
    public override GeometryBase Duplicate() => new Brep { m_loops = m_loops.Select(c => c.DuplicateCurve()).ToArray(), m_face_count = m_face_count };

    /// <summary>One planar face per region the closed planar curves bound; null when they bound none.</summary>
    public static Brep[] CreatePlanarBreps(IEnumerable<Curve> inputLoops, double tolerance)
    {
      var breps = PlanarRegions.Find(inputLoops, tolerance).Select(region => new Brep { m_loops = region.Select(c => c.DuplicateCurve()).ToArray() }).ToArray();
      return breps.Length > 0 ? breps : null;
    }
  }
}
