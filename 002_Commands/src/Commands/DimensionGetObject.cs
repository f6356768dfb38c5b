using Rhino.DocObjects;
using Rhino.Geometry;

namespace Commands.Commands
{
  /// <summary>
  /// Picks annotations of one kind only: the object must be a TObject holding a TGeometry.
  /// </summary>
  public partial class DimensionGetObject<TObject, TGeometry>
  {
    public DimensionGetObject()
    {
      GeometryFilter = ObjectType.Annotation;
      SubObjectSelect = false;
    }

    public override bool CustomGeometryFilter(RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex)
    {
      return rhObject is TObject && geometry is TGeometry && base.CustomGeometryFilter(rhObject, geometry, componentIndex);
    }

    /// <summary>
    /// Selects the picked annotations again, so they stay highlighted while their dialog shows.
    /// </summary>
    public static void ReCheckSelectedObjects(TObject[] annotations)
    {
      foreach (var annotation in annotations)
        annotation?.Select(true);
    }
  }
}
