// Stand-in for the host's plane (Rhino.Geometry.Plane): an origin and three unit axes.
namespace Rhino.Geometry
{
  public partial struct Plane
  {
    public Point3d Origin;
    public Vector3d XAxis, YAxis, ZAxis;

    /// <summary>The x axis is along xDirection; the y axis is yDirection made perpendicular to it.</summary>
    public Plane(Point3d origin, Vector3d xDirection, Vector3d yDirection)
    {
      Origin = origin;
      XAxis = xDirection;
      XAxis.Unitize();
      ZAxis = Vector3d.CrossProduct(xDirection, yDirection);
      ZAxis.Unitize();
      YAxis = Vector3d.CrossProduct(ZAxis, XAxis);
    }

    public static Plane WorldXY => new Plane(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis);

    public bool IsValid => Origin.IsValid && !XAxis.IsZero && !ZAxis.IsZero;

    public Point3d PointAt(double u, double v) => Origin + XAxis * u + YAxis * v;

    public bool Transform(Transform xform)
    {
      var origin = xform * Origin;
      this = new Plane(origin, xform * (Origin + XAxis) - origin, xform * (Origin + YAxis) - origin);
      return IsValid;
    }
  }
}
