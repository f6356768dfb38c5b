// Stand-in for the host's point objects (Rhino.DocObjects.PointObject, ObjectTable.AddPoint): a point added to the
// document, its geometry one location.
using System;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
  public class PointObject : RhinoObject
  {
    internal PointObject(RhinoDoc doc, Point3d location) : base(doc, new PointGeometry(location), null) { }

    public Point3d Location => ((PointGeometry)Geometry).Location;

    sealed class PointGeometry : GeometryBase
    {
      public PointGeometry(Point3d location) { Location = location; }
      public Point3d Location { get; }
      public override ObjectType ObjectType => ObjectType.Point;
      public override GeometryBase Duplicate() => new PointGeometry(Location);
    }
  }
}

namespace Rhino.DocObjects.Tables
{
  public partial class ObjectTable
  {
    public Guid AddPoint(Point3d point) => Add(new PointObject(m_doc, point));
  }
}
