// Stand-in for the host's point objects (Rhino.DocObjects.PointObject, ObjectTable.AddPoint): a point added to the
// document, its geometry one location.
using System;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
  public class PointObject : RhinoObject
  {
    internal PointObject(RhinoDoc doc, Point3d location, ObjectAttributes attributes = null) : base(doc, new Point(location), attributes) { }

    public Point3d Location => ((Point)Geometry).Location;
  }
}

namespace Rhino.DocObjects.Tables
{
  public partial class ObjectTable
  {
    public Guid AddPoint(Point3d point) => Add(new PointObject(m_doc, point));
    public Guid AddPoint(Point3d point, ObjectAttributes attributes) => Add(new PointObject(m_doc, point, attributes?.Duplicate()));
  }
}
