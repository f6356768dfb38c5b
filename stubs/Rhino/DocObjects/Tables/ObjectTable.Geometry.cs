// Stand-in for the host's object table (Rhino.DocObjects.Tables.ObjectTable): adding curves and other geometry, which
// the table keeps as copies.
using System;
using System.Collections.Generic;
using Rhino.Geometry;

namespace Rhino.DocObjects.Tables
{
  public partial class ObjectTable
  {
    public Guid Add(GeometryBase geometry, ObjectAttributes attributes)
    {
      if (geometry is Mesh mesh)
        return AddMesh(mesh, attributes);
      return Add(NewObject(geometry.Duplicate(), attributes?.Duplicate()));
    }

    public Guid AddCurve(Curve curve, ObjectAttributes attributes) => Add(curve, attributes);

    public Guid AddLine(Line line, ObjectAttributes attributes) => Add(new LineCurve(line), attributes);

    public Guid AddPolyline(IEnumerable<Point3d> points) => AddPolyline(points, null);
    public Guid AddPolyline(IEnumerable<Point3d> points, ObjectAttributes attributes) => Add(new PolylineCurve(points), attributes);
  }
}
