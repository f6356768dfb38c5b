// Stand-in for the host's geometry base (Rhino.Geometry.GeometryBase): bounds of any geometry.
namespace Rhino.Geometry
{
  public abstract partial class GeometryBase
  {
    public virtual BoundingBox GetBoundingBox(bool accurate) => BoundingBox.Empty;
  }
}
