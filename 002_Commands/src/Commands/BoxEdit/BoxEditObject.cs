/*
 * Holds an object id, a transform and nine points; a new instance starts with an identity
 * transform, the all-ones id and nine origin points, which the draw conduit reads as eight box
 * corners plus an extra point at index 8.
 */
#pragma warning disable 1591

using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Collections;

namespace Commands.Commands.BoxEdit
{
  internal class BoxEditObject
  {
    public System.Guid Uuid { get; set; }
    public Rhino.Geometry.Transform Xform { get; set; }
    public Rhino.Collections.Point3dList Points { get; set; }

    public BoxEditObject()
    {
      Uuid = System.Guid.Empty;
      Points = new Rhino.Collections.Point3dList(9);
      Initialize();
    }

    public static System.Guid MaxUuid => new System.Guid("FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF");

    public void Initialize()
    {
      Xform = Rhino.Geometry.Transform.Identity;
      Uuid = MaxUuid;
      for (var i = 0; i < 9; i++)
        Points.Add(new Rhino.Geometry.Point3d(0, 0, 0));
    }
  }
}

#pragma warning restore 1591
