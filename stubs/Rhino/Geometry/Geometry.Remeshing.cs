// Stand-in for the host's geometry members the remeshing commands read: box volume, point differences, the render
// meshing settings, solid breps (the stand-in's breps are single planar faces, never solid), NURBS forms of curves
// (a NURBS curve is copied; other curves become degree-1 curves through their samples) and moving curves.
using System.Linq;

namespace Rhino.Geometry
{
  public partial struct BoundingBox
  {
    public double Volume => IsValid ? (Max.X - Min.X) * (Max.Y - Min.Y) * (Max.Z - Min.Z) : 0;
  }

  public partial struct Point3d
  {
    public static Vector3d Subtract(Point3d point1, Point3d point2) => point1 - point2;
  }

  public partial class MeshingParameters
  {
    public static MeshingParameters QualityRenderMesh => new MeshingParameters();
  }

  public partial class Brep
  {
    public bool IsSolid => false;
  }

  public abstract partial class Curve
  {
    public NurbsCurve ToNurbsCurve() => this is NurbsCurve nurbs ? (NurbsCurve)nurbs.DuplicateCurve() : CreateControlPointCurve(SamplePoints(), 1);

    public bool Translate(Vector3d translationVector) => Transform(Geometry.Transform.Translation(translationVector));
  }
}
