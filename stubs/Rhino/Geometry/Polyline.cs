// Stand-in for the host's polyline (Rhino.Geometry.Polyline): a list of points.
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
  public partial class Polyline : List<Point3d>
  {
    public Polyline() { }
    public Polyline(int initialCapacity) : base(initialCapacity) { }
    public Polyline(IEnumerable<Point3d> collection) : base(collection) { }

    public void Add(double x, double y, double z) => Add(new Point3d(x, y, z));

    /// <summary>At least two points, not all the same.</summary>
    public bool IsValid => Count >= 2 && this.Any(p => p.DistanceTo(this[0]) > RhinoMath.ZeroTolerance);

    public void Transform(Transform xform)
    {
      for (var i = 0; i < Count; i++)
        this[i] = xform * this[i];
    }
  }
}
