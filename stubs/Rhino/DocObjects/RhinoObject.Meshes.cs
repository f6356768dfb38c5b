// Stand-in for the host's object meshes (RhinoObject.CreateMeshes, GetMeshes) and hiding objects: a mesh object's mesh is
// its render mesh; a planar brep face is meshed by ear clipping its outer loop (holes are left out); other objects have
// none. Objects are hidden and shown by id (RhinoObject.Modes.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
  public enum MeshType
  {
    Default = 0,
    Render = 1,
    Analysis = 2,
    Preview = 3,
    Any = 4
  }

  public partial class RhinoObject
  {
    /// <summary>The number of meshes the object has for the type (the stand-in makes them when asked for).</summary>
    public int CreateMeshes(MeshType meshType, MeshingParameters parameters, bool ignoreCustomParameters) => GetMeshes(meshType).Length;

    public Mesh[] GetMeshes(MeshType meshType)
    {
      switch (Geometry)
      {
        case Mesh mesh: return new[] { mesh.DuplicateMesh() };
        case Brep brep: return brep.OuterLoopMeshes();
      }
      return new Mesh[0];
    }
  }
}

namespace Rhino.Geometry
{
  public partial class Brep
  {
    internal Mesh[] OuterLoopMeshes()
    {
      var mesh = m_loops.Length > 0 ? Mesh.CreateFromClosedPolyline(new Polyline(m_loops[0].SamplePoints())) : null;
      return mesh == null ? new Mesh[0] : new[] { mesh };
    }
  }
}

namespace Rhino.DocObjects.Tables
{
  public partial class ObjectTable
  {
    public int Select(IEnumerable<Guid> objectIds) => Select(objectIds, true);
    public int Select(IEnumerable<Guid> objectIds, bool select) => objectIds.Count(id => Select(id, select));

    public bool Hide(RhinoObject obj, bool ignoreLayerMode) => obj != null && Hide(obj.Id, ignoreLayerMode);
    public bool Show(RhinoObject obj, bool ignoreLayerMode) => obj != null && Show(obj.Id, ignoreLayerMode);

    public Guid AddSubD(SubD subD, ObjectAttributes attributes) => Add(subD, attributes);
  }
}
