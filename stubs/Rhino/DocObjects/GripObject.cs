// Stand-in for the host's grips (Rhino.DocObjects.GripObject, RhinoObject.GripsOn, ObjectType.Grip): an object keeps
// whether its grips are on; the stand-in host makes no grip objects, so a search for grips finds none.
using System;

namespace Rhino.DocObjects
{
  public partial class RhinoObject
  {
    public bool GripsOn { get; set; }
  }

  public class GripObject : RhinoObject
  {
    internal GripObject(RhinoObject owner, int index) : base(owner.Document, owner.Geometry, null)
    {
      OwnerId = owner.Id;
      Index = index;
    }

    public Guid OwnerId { get; }
    public int Index { get; }
    public Rhino.Geometry.Point3d CurrentLocation { get; set; }
  }
}
