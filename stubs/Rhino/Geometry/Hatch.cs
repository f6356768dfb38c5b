// Stand-in for the host's hatch (Rhino.Geometry.Hatch): a pattern index and the boundary curves of one region.
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
  public partial class Hatch : GeometryBase
  {
    Curve[] m_outer, m_inner;

    public override DocObjects.ObjectType ObjectType => DocObjects.ObjectType.Hatch;
    public int PatternIndex { get; set; }
    public double PatternRotation { get; set; }
    public double PatternScale { get; set; }

    public Curve[] Get3dCurves(bool outer) => (outer ? m_outer : m_inner).Select(c => c.DuplicateCurve()).ToArray();

    public override GeometryBase Duplicate() => new Hatch
    {
      m_outer = Get3dCurves(true), m_inner = Get3dCurves(false),
      PatternIndex = PatternIndex, PatternRotation = PatternRotation, PatternScale = PatternScale
    };

    /// <summary>One hatch per region the closed planar curves bound; null when they bound none.</summary>
    public static Hatch[] Create(IEnumerable<Curve> curves, int hatchPatternIndex, double rotationRadians, double scale, double tolerance)
    {
      var hatches = PlanarRegions.Find(curves, tolerance).Select(region => new Hatch
      {
        m_outer = new[] { region[0].DuplicateCurve() },
        m_inner = region.Skip(1).Select(c => c.DuplicateCurve()).ToArray(),
        PatternIndex = hatchPatternIndex, PatternRotation = rotationRadians, PatternScale = scale
      }).ToArray();
      return hatches.Length > 0 ? hatches : null;
    }
  }
}
