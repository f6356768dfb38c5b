namespace MeshUtilities
{
  using System.Collections.Generic;
  using Rhino;
  using Rhino.DocObjects;
  using Rhino.Geometry;

  /// <summary>
  /// Gives an edited object access to the snap flag and snap targets, without the object itself.
  /// </summary>
  class RetopoAccess
  {
    public RhinoObject AccessingObject { get; private set; }

    public RetopoAccess(RhinoObject accessingObject)
    {
      this.AccessingObject = accessingObject;
    }

    public bool RetopoSnapEnabled
    {
      get
      {
        return RetopoSettings.Instance.RetopoSnapEnabled;
      }
    }

    /// <summary>
    /// The stored retopo selection, or every other object in the document when none is stored, as
    /// the snap in AppendSettings picks its targets; a new list is made on each read.
    /// </summary>
    public List<RhinoObject> RetopoObjects
    {
      get
      {
        List<RhinoObject> retopoObjects = new List<RhinoObject>();
        foreach (RhinoObject targetRhinoObject in this.AccessingObject.Document.Objects)
        {
          if (targetRhinoObject.Id != this.AccessingObject.Id // exclude the object we are currently editing
              && (RetopoSettings.Instance.RetopoObjectIds.Count == 0 || RetopoSettings.Instance.RetopoObjectIds.Contains(targetRhinoObject.Id)))
            retopoObjects.Add(targetRhinoObject);
        }
        return retopoObjects;
      }
    }

    public Rhino.Collections.RhinoList<ObjRef> RetopoObjRefs
    {
      get
      {
        Rhino.Collections.RhinoList<ObjRef> retopoObjRefs = new Rhino.Collections.RhinoList<ObjRef>();
        foreach (RhinoObject retopoObject in this.RetopoObjects)
        {
          retopoObjRefs.Add(new ObjRef(retopoObject));
        }
        return retopoObjRefs;
      }
    }

    public List<GeometryBase> RetopoGeometries
    {
      get
      {
        List<GeometryBase> retopoGeometry = new List<GeometryBase>();
        foreach (RhinoObject retopoObject in this.RetopoObjects)
        {
          // Geometry is added without a null check, so entries may be null.
          retopoGeometry.Add(retopoObject.Geometry);
        }
        return retopoGeometry;
      }
    }
  }
}
