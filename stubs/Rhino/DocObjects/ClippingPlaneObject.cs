// Stand-in for the host's clipping planes (Rhino.DocObjects.ClippingPlaneObject, ClippingPlaneSurface): a plane and
// the views it clips. The stand-in's commands add none, so searches for them find none.
using System;
using System.Linq;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
  public class ClippingPlaneObject : RhinoObject
  {
    internal ClippingPlaneObject(RhinoDoc doc, ClippingPlaneSurface surface, ObjectAttributes attributes) : base(doc, surface, attributes) { }
    public ClippingPlaneSurface ClippingPlaneGeometry => (ClippingPlaneSurface)Geometry;
  }
}

namespace Rhino.Geometry
{
  public class ClippingPlaneSurface : PlaneSurface
  {
    readonly Guid[] m_viewport_ids;
    internal ClippingPlaneSurface(Plane plane, Guid[] viewportIds) : base(plane) { Plane = plane; m_viewport_ids = viewportIds; }
    public Plane Plane { get; }
    public Guid[] ViewportIds() => m_viewport_ids.ToArray();
    public override GeometryBase Duplicate() => new ClippingPlaneSurface(Plane, m_viewport_ids);
  }
}

namespace Rhino.DocObjects.Tables
{
  public partial class ObjectTable
  {
    public System.Collections.Generic.IEnumerable<T> GetObjectsByType<T>(ObjectEnumeratorSettings settings) where T : RhinoObject =>
      FindByFilter(settings).OfType<T>().ToList();
  }
}
