using Rhino.Geometry;

namespace QuadRemesh.EngineClasses
{
  /// <summary>A guide curve sampled into points for the remesh engine.</summary>
  public class QuadRemeshCurve
  {
    public Point3f[] CurvePoints { get; set; }
    public float CurveStrength { get; set; }
    /// <summary>0 approximate, 1 edge ring, 2 edge loop; -1 none.</summary>
    public int CurveType { get; set; }
  }
}
