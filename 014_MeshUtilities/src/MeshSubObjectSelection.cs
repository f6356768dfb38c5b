/*
 * Collects mesh sub-object picks from a set of object references and groups their component
 * indices by object id. The constructor drops each pick whose type is outside the filter or whose
 * index is not valid for its geometry. The dictionary it fills is the state that every other
 * member reads. ObjRefList turns it back into one reference per component, and ToIndexList
 * flattens it when it covers one object and one component type. ConvertNgonsToFaces rewrites it
 * against the document's meshes, and BoundingBox measures it there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace MeshUtilities
{
  class MeshSubObjectSelection
  {
    #region constructors

    public MeshSubObjectSelection(IEnumerable<ObjRef> objRefs, ComponentIndexType typeFilter)
      : this(objRefs, new ComponentIndexType[] { typeFilter })
    {
    }

    /// <summary>
    /// Accepts edge, face, ngon and topology-vertex picks, and keeps each accepted pick in the
    /// order it arrives. Nothing is de-duplicated, so the same component picked twice is stored
    /// twice.
    /// </summary>
    public MeshSubObjectSelection(IEnumerable<ObjRef> objRefs, IEnumerable<ComponentIndexType> typeFilter)
    {
      ObjectComponenIndices = new Dictionary<Guid, List<ComponentIndex>>();
      foreach (var objRef in objRefs)
      {
        // References without an object id cannot be grouped by id, so they are skipped.
        if (Guid.Empty == objRef.ObjectId)
          continue;

        var geom = Geometry.FromObject(objRef.Object());

        if (geom == null)
          continue;

        // The filter is checked before the type dispatch below, so a pick of any type left out of
        // the filter is skipped quietly instead of reaching the throw.
        if (!typeFilter.Contains(objRef.GeometryComponentIndex.ComponentIndexType))
          continue;

        bool addIndexToList = false;
        if (objRef.GeometryComponentIndex.ComponentIndexType == geom.EdgeComponentIndexType)
        {
          // An index that is out of range for the matching collection is dropped silently rather
          // than raising an error.
          if (geom.TopologyEdges.IsValidEdgeId(objRef.GeometryComponentIndex.Index))
          {
            addIndexToList = true;
          }
        }
        else if (objRef.GeometryComponentIndex.ComponentIndexType == geom.FaceComponentIndexType)
        {
          if (geom.Faces.IsValidFaceId(objRef.GeometryComponentIndex.Index))
          {
            addIndexToList = true;
          }
        }
        else if (objRef.GeometryComponentIndex.ComponentIndexType == geom.NgonComponentIndexType)
        {
          if (geom.Ngons.IsValidNgonId(objRef.GeometryComponentIndex.Index))
          {
            addIndexToList = true;
          }
        }
        else if (objRef.GeometryComponentIndex.ComponentIndexType == geom.TopologyVertexComponentIndexType)
        {
          if (geom.TopologyVertices.IsValidTopologyVertexId(objRef.GeometryComponentIndex.Index))
          {
            addIndexToList = true;
          }
        }
        else
        {
          // This is reached only when the filter lets in a component type outside the four handled
          // above.
          throw new NotImplementedException("This type is not supported by MeshSubObjectSelection");
        }

        if (addIndexToList)
        {
          List<ComponentIndex> componentIndices;
          // The list for an object id is created on its first accepted pick, so every stored list
          // holds at least one entry.
          if (!ObjectComponenIndices.TryGetValue(objRef.ObjectId, out componentIndices))
          {
            componentIndices = new List<ComponentIndex>();
            ObjectComponenIndices[objRef.ObjectId] = componentIndices;
          }

          componentIndices.Add(objRef.GeometryComponentIndex);
        }

      }
    }

    #endregion

    #region properties

    /// <summary>
    /// Sums the list lengths over all objects, so duplicate picks are counted each time they
    /// appear.
    /// </summary>
    public int SubObjectCount
    {
      get
      {
        int count = 0;
        foreach (var ki in ObjectComponenIndices)
        {
          count += ki.Value.Count;
        }
        return count;
      }
    }

    public Dictionary<Guid, List<ComponentIndex>> ObjectComponenIndices { get; private set; }

    #endregion

    #region methods

    /// <summary>
    /// Builds one fresh ObjRef for each stored component, in dictionary order and then list order,
    /// with that component set as its selection component.
    /// </summary>
    public List<ObjRef> ObjRefList()
    {
      var rc = new List<ObjRef>();
      foreach (var keyValue in ObjectComponenIndices)
      {
        foreach (var ci in keyValue.Value)
        {
          var objRef = new ObjRef(keyValue.Key);
          objRef.SetSelectionComponent(ci);
          rc.Add(objRef);
        }
      }
      return rc;
    }

    /// <summary>
    /// Succeeds only when exactly one object is stored and all of its components share one type.
    /// For example, faces 3, 7 and 3 of a single mesh give type MeshFace and indices [3, 7].
    /// Dictionary keys are distinct, so a second key always differs from the first and causes a
    /// false result.
    /// </summary>
    public bool ToIndexList(out Guid id, out ComponentIndexType type, out List<int> indices)
    {
      id = Guid.Empty;
      type = ComponentIndexType.InvalidType;
      indices = null;
      foreach (var ki in ObjectComponenIndices)
      {
        if (id == Guid.Empty)
        {
          id = ki.Key;
        }

        // On failure, all three outputs are reset so that a caller never sees a partial result.
        if (id != ki.Key)
        {
          id = Guid.Empty;
          type = ComponentIndexType.InvalidType;
          indices = null;
          return false;
        }


        foreach (var ci in ki.Value)
        {
          // The first component fixes the expected type, and any later component of a different
          // type causes a false result.
          if (type == ComponentIndexType.InvalidType)
          {
            type = ci.ComponentIndexType;
          }

          if (type != ci.ComponentIndexType)
          {
            id = Guid.Empty;
            type = ComponentIndexType.InvalidType;
            indices = null;
            return false;
          }

          if (indices == null)
          {
            indices = new List<int>();
          }
          
          // Repeated indices are kept once, in order of first appearance.
          if (!indices.Contains(ci.Index))
          {
            indices.Add(ci.Index);
          }
        }
      }

      // An empty selection leaves indices null, so it returns false with id Guid.Empty.
      return indices != null;
    }

    /// <summary>
    /// Replaces the stored dictionary with one in which each ngon pick becomes a MeshFace pick for
    /// each face of that ngon. For example, an ngon made of faces 4 and 5 becomes MeshFace 4 and
    /// MeshFace 5. Other picks are kept as they are.
    /// </summary>
    public void ConvertNgonsToFaces(RhinoDoc doc)
    {
      var objectComponenIndices = new Dictionary<Guid, List<ComponentIndex>>();
      foreach (var ki in ObjectComponenIndices)
      {
        var id = ki.Key;
        // An id that no longer refers to a mesh object with geometry gets no entry in the new
        // dictionary, so the conversion drops it from the selection.
        var mo = doc.Objects.FindId(id) as MeshObject;
        if (null != mo)
        {
          var mesh = mo.MeshGeometry;
          if (null != mesh)
          {
            bool newList = false;
            var componentIndices = new List<ComponentIndex>();
            foreach (var ci in ki.Value)
            {
              // A face that was picked directly and also belongs to a picked ngon appears twice
              // after the expansion.
              if (ci.ComponentIndexType == ComponentIndexType.MeshNgon)
              {
                foreach (var fi in mesh.Ngons[ci.Index].FaceIndexList())
                {
                  var f = (int)fi;
                  componentIndices.Add(new ComponentIndex(ComponentIndexType.MeshFace, f));
                }
                newList = true;
              }
              else
              {
                componentIndices.Add(ci);
              }
            }
            // The original list object is reused when no ngon was found; otherwise the rebuilt
            // list is stored.
            if (newList)
            {
              objectComponenIndices.Add(ki.Key, componentIndices);
            }
            else
            {
              objectComponenIndices.Add(ki.Key, ki.Value);
            }
          }
        }
      }
      ObjectComponenIndices = objectComponenIndices;
    }

    /// <summary>
    /// Unions the boxes of every stored component on meshes still found in the document. The box
    /// for each component comes from Utilities.BoundingBox.
    /// </summary>
    internal BoundingBox BoundingBox(RhinoDoc doc)
    {
      // Starting from the empty box means the result stays empty when no component can be
      // resolved.
      BoundingBox rc = Rhino.Geometry.BoundingBox.Empty;
      foreach (var kv in ObjectComponenIndices)
      {
        var id = kv.Key;
        var mo = doc.Objects.FindId(id) as MeshObject;
        if (null != mo)
        {
          var mesh = mo.MeshGeometry;
          if (null != mesh)
          {
            foreach (var ci in kv.Value)
            {
              rc.Union(Utilities.BoundingBox(mesh, ci));
            }
          }
        }
      }
      return rc;
    }

    #endregion
  }
}
