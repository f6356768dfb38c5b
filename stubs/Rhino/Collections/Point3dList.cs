// Stand-in for the host's point list (Rhino.Collections.Point3dList): a list of points that can be transformed in place.
using System.Collections.Generic;
using Rhino.Geometry;

namespace Rhino.Collections
{
  public class Point3dList : RhinoList<Point3d>
  {
    public Point3dList() { }
    public Point3dList(int initialCapacity) : base(initialCapacity) { }
    public Point3dList(IEnumerable<Point3d> collection) : base(collection) { }

    public void Transform(Transform xform)
    {
      for (var i = 0; i < Count; i++)
        this[i] = xform * this[i];
    }
  }
}
