// Stand-in for more of the host's object table (ObjectTable.AddCurve, AddBrep, AddExtrusion): kept as copies.
using System;
using Rhino.Geometry;

namespace Rhino.DocObjects.Tables
{
  public partial class ObjectTable
  {
    public Guid AddCurve(Curve curve) => Add(curve, null);
    public Guid AddBrep(Brep brep) => Add(brep, null);
    public Guid AddBrep(Brep brep, ObjectAttributes attributes) => Add(brep, attributes);
    public Guid AddExtrusion(Extrusion extrusion) => Add(extrusion, null);
    public Guid AddExtrusion(Extrusion extrusion, ObjectAttributes attributes) => Add(extrusion, attributes);
  }
}
