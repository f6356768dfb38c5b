// Stand-in for the host's plane comparison (Rhino.Geometry.Plane == and !=): the same origin and axes.
namespace Rhino.Geometry
{
  public partial struct Plane
  {
    public static bool operator ==(Plane a, Plane b) => a.Origin == b.Origin && a.XAxis == b.XAxis && a.YAxis == b.YAxis && a.ZAxis == b.ZAxis;
    public static bool operator !=(Plane a, Plane b) => !(a == b);
    public override bool Equals(object obj) => obj is Plane p && p == this;
    public override int GetHashCode() => Origin.GetHashCode() ^ ZAxis.GetHashCode();
  }
}
