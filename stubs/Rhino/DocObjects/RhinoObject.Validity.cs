// Stand-in for the host's object validity and block insertion points (RhinoObject.IsValid,
// InstanceObject.InsertionPoint): an object is valid while it has geometry and is not deleted; an instance's insertion
// point is where its transform puts the definition's origin.
using Rhino.Geometry;

namespace Rhino.DocObjects
{
  public partial class RhinoObject
  {
    public bool IsValid => !IsDeleted && Geometry != null;
  }

  public partial class InstanceObject
  {
    public Point3d InsertionPoint => InstanceXform * Point3d.Origin;
  }
}
