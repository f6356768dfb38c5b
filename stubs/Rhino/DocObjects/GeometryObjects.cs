// Stand-in for the host's document objects of other geometry (Rhino.DocObjects.CurveObject, BrepObject, SurfaceObject).
using Rhino.Geometry;

namespace Rhino.DocObjects
{
  public partial class CurveObject : RhinoObject
  {
    internal CurveObject(RhinoDoc doc, Curve curve, ObjectAttributes attributes) : base(doc, curve, attributes) { }
    public Curve CurveGeometry => (Curve)Geometry;
  }

  public partial class BrepObject : RhinoObject
  {
    internal BrepObject(RhinoDoc doc, Brep brep, ObjectAttributes attributes) : base(doc, brep, attributes) { }
    public Brep BrepGeometry => (Brep)Geometry;
  }

  public partial class SurfaceObject : RhinoObject
  {
    internal SurfaceObject(RhinoDoc doc, Surface surface, ObjectAttributes attributes) : base(doc, surface, attributes) { }
    public Surface SurfaceGeometry => (Surface)Geometry;
  }
}
