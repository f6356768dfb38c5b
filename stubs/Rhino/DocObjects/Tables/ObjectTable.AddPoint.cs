// Stand-in for the host's point objects (Rhino.DocObjects.PointObject, ObjectTable.AddPoint): a point added to the
// document.
using System;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
  public class PointObject : RhinoObject
  {
    internal PointObject(RhinoDoc doc, Point point, ObjectAttributes attributes) : base(doc, point, attributes) { }
    public Point PointGeometry => (Point)Geometry;
  }
}

namespace Rhino.DocObjects.Tables
{
  public partial class ObjectTable
  {
    public Guid AddPoint(Point3d point) => Add(new PointObject(m_doc, new Point(point), null));
  }
}
