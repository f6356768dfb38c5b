// Stand-in for more of the host's bounding boxes (Rhino.Geometry.BoundingBox corners, inflation, boxes of
// transformed points and geometry): computed exactly; a geometry's box under a transform is the box of a moved copy.
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
  public partial struct BoundingBox
  {
    public BoundingBox(IEnumerable<Point3d> points, Transform xform) : this(points.Select(p => xform * p)) { }

    public Point3d Corner(bool minX, bool minY, bool minZ) =>
      new Point3d(minX ? Min.X : Max.X, minY ? Min.Y : Max.Y, minZ ? Min.Z : Max.Z);

    /// <summary>The eight corners, the bottom (min z) four counter-clockwise from Min, then the top four.</summary>
    public Point3d[] GetCorners() => IsValid ? new[]
    {
      Corner(true, true, true), Corner(false, true, true), Corner(false, false, true), Corner(true, false, true),
      Corner(true, true, false), Corner(false, true, false), Corner(false, false, false), Corner(true, false, false)
    } : null;

    public void Inflate(double amount) => Inflate(amount, amount, amount);

    public void Inflate(double xAmount, double yAmount, double zAmount)
    {
      var v = new Vector3d(xAmount, yAmount, zAmount);
      Min -= v;
      Max += v;
    }
  }

  public abstract partial class GeometryBase
  {
    public BoundingBox GetBoundingBox(Transform xform)
    {
      var moved = Duplicate();
      if (moved.Transform(xform)) return moved.GetBoundingBox(true);
      var corners = GetBoundingBox(true).GetCorners();
      return corners == null ? BoundingBox.Empty : new BoundingBox(corners, xform);
    }
  }
}
