// Stand-in for the host's quad-remesh settings (Rhino.Geometry.QuadRemeshParameters): plain values.
using System;

namespace Rhino.Geometry
{
  [Flags]
  public enum QuadRemeshSymmetryAxis
  {
    None = 0,
    X = 1,
    Y = 2,
    Z = 4
  }

  public partial class QuadRemeshParameters
  {
    public int TargetQuadCount { get; set; }
    public double AdaptiveSize { get; set; }
    public bool AdaptiveQuadCount { get; set; }
    public bool DetectHardEdges { get; set; }
    /// <summary>0 off, 1 smart, 2 strict (the callers' order).</summary>
    public int PreserveMeshArrayEdgesMode { get; set; }
    /// <summary>0 approximate, 1 edge ring, 2 edge loop (the callers' order).</summary>
    public int GuideCurveInfluence { get; set; }
    public QuadRemeshSymmetryAxis SymmetryAxis { get; set; }
  }
}
