// Stand-in for the host's construction plane (RhinoViewport.ConstructionPlane): the top view's, world XY.
using Rhino.Geometry;

namespace Rhino.Display
{
  public partial class RhinoViewport
  {
    public Plane ConstructionPlane() => Plane.WorldXY;
  }
}
