// Stand-in for the host's sphere (Rhino.Geometry.Sphere): a centre plane and a radius.
namespace Rhino.Geometry
{
  public partial struct Sphere
  {
    public Sphere(Plane equatorialPlane, double radius) { EquatorialPlane = equatorialPlane; Radius = radius; }
    public Sphere(Point3d center, double radius) : this(new Plane(center, Vector3d.XAxis, Vector3d.YAxis), radius) { }

    public Plane EquatorialPlane { get; set; }
    public double Radius { get; set; }
    public Point3d Center => EquatorialPlane.Origin;
    public bool IsValid => EquatorialPlane.IsValid && Radius > 0;

    /// <summary>The point at longitude and latitude (radians) in the equatorial plane's frame.</summary>
    public Point3d PointAt(double longitudeRadians, double latitudeRadians)
    {
      var p = EquatorialPlane;
      var c = System.Math.Cos(latitudeRadians);
      return p.Origin + Radius * (c * System.Math.Cos(longitudeRadians) * p.XAxis + c * System.Math.Sin(longitudeRadians) * p.YAxis + System.Math.Sin(latitudeRadians) * p.ZAxis);
    }
  }
}
