// Stand-in for the host's object transforms (ObjectTable.Transform, RhinoObject.NextRuntimeSerialNumber, IsSelectable,
// GetRenderMeshes): a transform moves the object's geometry in place (the object is replaced under its id) or adds a
// moved copy with the same attributes; the next serial number is the one the next object made gets.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
  public partial class RhinoObject
  {
    /// <summary>The serial number the next object made will have (see AnnotationObjects.cs).</summary>
    public static uint NextRuntimeSerialNumber => g_next_serial_number + 1;

    /// <summary>Visible, unlocked and not deleted; a selected object counts only when the selection state is ignored.</summary>
    public bool IsSelectable(bool ignoreSelectionState, bool ignoreGripsState, bool ignoreLayerLocking, bool ignoreLayerVisibility) =>
      !IsDeleted && !IsHidden && !IsLocked && (ignoreSelectionState || !Selected);

    /// <summary>References to the objects with render meshes (each object's own, see RhinoObject.Meshes.cs).</summary>
    public static ObjRef[] GetRenderMeshes(IEnumerable<RhinoObject> rhinoObjects, bool okToCreate, bool returnAllObjects) =>
      rhinoObjects.Where(o => o != null && (returnAllObjects || o.GetMeshes(MeshType.Render).Length > 0)).Select(o => new ObjRef(o.Document, o.Id)).ToArray();
  }
}

namespace Rhino.DocObjects.Tables
{
  public partial class ObjectTable
  {
    /// <summary>The id of the moved object (its own) or of the moved copy; empty when the geometry cannot be moved.</summary>
    public Guid Transform(RhinoObject obj, Transform xform, bool deleteOriginal)
    {
      var geometry = obj?.Geometry?.Duplicate();
      if (geometry == null || !geometry.Transform(xform)) return Guid.Empty;
      if (deleteOriginal)
        return Replace(obj.Id, geometry) ? obj.Id : Guid.Empty;
      return Add(geometry, obj.Attributes.Duplicate());
    }

    public Guid Transform(Guid objectId, Transform xform, bool deleteOriginal) => Transform(FindId(objectId), xform, deleteOriginal);
  }
}
