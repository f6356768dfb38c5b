// Stand-in for the host's point cloud (Rhino.Geometry.PointCloud): points with colours.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Rhino.Geometry
{
  public partial class PointCloud : GeometryBase, IDisposable
  {
    readonly List<Point3d> m_points = new List<Point3d>();
    readonly List<Color> m_colors = new List<Color>();

    public int Count => m_points.Count;
    public void Add(Point3d point, Color color) { m_points.Add(point); m_colors.Add(color); }
    public override DocObjects.ObjectType ObjectType => DocObjects.ObjectType.PointSet;
    public override BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(m_points);

    public override GeometryBase Duplicate()
    {
      var rc = new PointCloud();
      for (var i = 0; i < Count; i++) rc.Add(m_points[i], m_colors[i]);
      return rc;
    }

    /// <summary>
    /// Disposing does nothing here, whereas the host's Dispose frees the native point cloud.
    /// </summary>
    public void Dispose() { }
  }
}
