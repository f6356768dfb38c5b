/*
 * Selects mesh sub-objects, accepting only edge components, plus vertex components when
 * AcceptVertices is set. Edges can be further limited by their face count and by object.
 */
using System;
using System.Linq;
using Rhino;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Geometry;
using Rhino.DocObjects;

namespace MeshUtilities
{
  class GetEdges : GetObject
  {
    Guid _uuidObject;

    public GetEdges(string prompt, bool bOnlyManifold, bool bOnlyNaked,
      bool bRestrictToOneObject = false, bool bAcceptVertices = false)
    {
      SetCommandPrompt(prompt);
      AcceptVertices = bAcceptVertices;
      if (AcceptVertices)
      {
        GeometryFilter = Rhino.DocObjects.ObjectType.MeshVertex | Rhino.DocObjects.ObjectType.MeshEdge | Rhino.DocObjects.ObjectType.MeshFace;
      }
      else
      {
        GeometryFilter = Rhino.DocObjects.ObjectType.MeshEdge | Rhino.DocObjects.ObjectType.MeshFace;
      }
      SubObjectSelect = true;
      OnlyManifold = bOnlyManifold;
      OnlyNaked = bOnlyNaked;
      RestrictToOneObject = bRestrictToOneObject;

      _uuidObject = Guid.Empty;
    }

    public override bool CustomGeometryFilter(RhinoObject rhObject, GeometryBase geometry,
      ComponentIndex componentIndex)
    {
      if (AcceptVertices)
      {
        if (false == Geometry.EdgeComponentIndexTypeFilters.Contains(componentIndex.ComponentIndexType) &&
          false == Geometry.VertexComponentIndexTypeFilters.Contains(componentIndex.ComponentIndexType))
        {
          return false;
        }
      }
      else if (false == Geometry.EdgeComponentIndexTypeFilters.Contains(componentIndex.ComponentIndexType))
      {
        return false;
      }
      // The face-count tests apply only to valid edges. OnlyManifold rejects edges with more than
      // two faces, OnlyNaked rejects any edge without exactly one face, and both flags together
      // keep only one-face edges.
      if (OnlyManifold || OnlyNaked)
      {
        IGeometry objectGeometry = Geometry.FromObject(rhObject);
        if (null != objectGeometry && Geometry.EdgeComponentIndexTypeFilters.Contains(componentIndex.ComponentIndexType) &&
          objectGeometry.TopologyEdges.IsValidEdgeId(componentIndex.Index))
        {
          if (OnlyManifold && objectGeometry.TopologyEdges.GetConnectedFaces(componentIndex.Index).Length > 2)
          {
            return false;
          }
          if (OnlyNaked && objectGeometry.TopologyEdges.GetConnectedFaces(componentIndex.Index).Length != 1)
          {
            return false;
          }
        }
      }
      if (RestrictToOneObject)
      {
        if ((Guid.Empty != _uuidObject) && (rhObject.Id != _uuidObject))
        {
          return false;
        }
      }
      bool bDidPass = base.CustomGeometryFilter(rhObject, geometry, componentIndex);

      // The first object to pass is recorded even when RestrictToOneObject is off. Once recorded,
      // components of other objects are rejected while the restriction is on.
      if (bDidPass && Guid.Empty == _uuidObject)
      {
        _uuidObject = rhObject.Id;
      }

      return bDidPass;
    }
    public bool OnlyManifold { get; set; }
    public bool OnlyNaked { get; set; }
    public bool AcceptVertices { get; set; }
    public bool RestrictToOneObject { get; set; }
  }
}
