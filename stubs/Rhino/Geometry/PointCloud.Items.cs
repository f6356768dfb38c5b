// Stand-in for the host's point cloud items (Rhino.Geometry.PointCloudItem) and the object reference's point and point
// cloud (ObjRef.Point, ObjRef.PointCloud).
namespace Rhino.Geometry
{
  public class PointCloudItem
  {
    internal PointCloudItem(Point3d location) { Location = location; }
    public Point3d Location { get; }
  }

  public partial class PointCloud
  {
    public PointCloudItem this[int index] => new PointCloudItem(m_points[index]);
  }
}

namespace Rhino.DocObjects
{
  public partial class ObjRef
  {
    public Geometry.Point Point() => Geometry() as Geometry.Point;
    public Geometry.PointCloud PointCloud() => Geometry() as Geometry.PointCloud;
  }
}
