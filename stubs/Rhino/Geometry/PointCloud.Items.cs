// Stand-in for the host's point cloud items (Rhino.Geometry.PointCloudItem) and the object reference's point and point
// cloud (ObjRef.Point, ObjRef.PointCloud); a referenced point is its point object, which holds the location.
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
    public PointObject Point() => Object() as PointObject;
    public Geometry.PointCloud PointCloud() => Geometry() as Geometry.PointCloud;
  }
}
