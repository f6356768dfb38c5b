/*
 * Runs an interactive Rhino pick of mesh edges and turns the picked edges into edge rings for
 * preview and for the caller's result. GetMultiple drives the pick. CustomGeometryFilter accepts
 * each candidate edge and invalidates the cached ring data. The Selections property then lazily
 * rebuilds that cache from the current picked objects, grouping edges by mesh object id. Lines,
 * FullEdgeRings and SelectedComponents all read through Selections, so each read reflects the
 * latest picks. OnAfterDrawOverlay also drops the cache, which forces the next read to recompute
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Input.Custom;
using Rhino.Input;
using Rhino.DocObjects;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Geometry;
using Rhino;

namespace MeshUtilities
{
  class GetEdgeRing : GetObject, IPreviewable
  {
    /// <summary>
    /// True while _selections matches the current picks. UnProcess clears it whenever a pick is
    /// accepted or OnAfterDrawOverlay runs.
    /// </summary>
    bool _processed;
    Dictionary<Guid, MeshEdgeRingSelection> _selections;
    PreviewConduit _conduit;

    /// <summary>
    /// Non-null when ActiveGetObject returned an outer get for this document. In that case the
    /// outer get's filter can veto candidates, and SupportNestedGet feeds results back to it.
    /// </summary>
    GetObject _callingGetObject;
    RhinoDoc _doc;
    
    /// <summary>
    /// Requires at least one pick with no upper bound and disables pre-selection, so only picks
    /// made during this prompt count. On success, selectedObjects gets one ObjRef per ring
    /// component: two meshes whose selections report 4 and 6 components add 10 refs. On any other
    /// result the list is left untouched.
    /// </summary>
    public static GetResult Get( RhinoDoc doc, RunMode mode, List<ObjRef> selectedObjects )
    {
      GetResult rc = GetResult.Cancel;
      using (GetEdgeRing get = new GetEdgeRing(doc, "Select edges from rings"))
      {
        get.DeselectAllBeforePostSelect = false;
        get.EnablePreSelect(false, false);
        rc = get.GetMultiple(1, 0);
        if (rc == GetResult.Object)
        {
          foreach (var pair in get.SelectedComponents)
          {
            foreach (ComponentIndex ci in pair.Value)
            {
              ObjRef objref = new ObjRef(pair.Key);
              objref.SetSelectionComponent(ci);
              selectedObjects.Add(objref);
            }
          }
        }
      }
      return rc;
    }

    public GetEdgeRing( RhinoDoc doc, string prompt )
    {
      SetCommandPrompt( prompt );
      GeometryFilter = ObjectType.MeshEdge;
      SubObjectSelect = true;

      _selections = new Dictionary<Guid, MeshEdgeRingSelection>();

      _conduit = new PreviewConduit( this );
      _doc = doc;
      _callingGetObject = ActiveGetObject(_doc);
    }

    /// <summary>
    /// The preview conduit is switched off and disposed before the base get is disposed.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      _conduit.Enabled = false;
      _conduit.Dispose();

      base.Dispose( disposing );
    }

    /// <summary>
    /// Does nothing unless nested. Otherwise it appends every ring component of every mesh to the
    /// outer get's pick list, one ObjRef per component.
    /// </summary>
    public void SupportNestedGet()
    {
      if (null == _callingGetObject || null == _doc) { return; }

      foreach (KeyValuePair<Guid, MeshEdgeRingSelection> pair in Selections)
      {
        Guid objectId = pair.Key;
        if(objectId == Guid.Empty)
        {
          throw new Exception("Invalid object id encountered in SupportNestedGet in GetEdgeRing");
        }
        IEnumerable<ComponentIndex> componentIndices = pair.Value.ComponentIndices;

        foreach (ComponentIndex ci in componentIndices)
        {
          ObjRef objRef = new ObjRef(objectId);
          objRef.SetSelectionComponent(ci);
          _callingGetObject.AppendToPickList(objRef);
        }
      }
    }
    
    public bool IsNested
    {
      get
      {
        return null != _callingGetObject;
      }
    }

    /// <summary>
    /// The outer get, if any, is asked first and can reject outright. A candidate on a non-mesh
    /// object is rejected. On a mesh, anything other than a valid topology edge throws, guarding
    /// the MeshEdge GeometryFilter set in the constructor. An accepted candidate invalidates the
    /// ring cache.
    /// </summary>
    public override bool CustomGeometryFilter( RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex )
    {
      if (null != _callingGetObject && false == _callingGetObject.CustomGeometryFilter(rhObject, geometry, componentIndex)) { return false; }

      bool rc = base.CustomGeometryFilter( rhObject, geometry, componentIndex );

      IGeometry iGeometry = Geometry.FromObject(rhObject);
      if (null != iGeometry)
      {
        if (componentIndex.ComponentIndexType != iGeometry.EdgeComponentIndexType)
        {
          throw new Exception("Non-edge component passed CustomGeometryFilter in GetEdgeRing");
        }
        if (false == iGeometry.TopologyEdges.IsValidEdgeId(componentIndex.Index))
        {
          throw new Exception("Invalid edge component passed CustomGeometryFilter in GetEdgeRing");
        }
      }
      else { return false; }

      if (rc)
      {
        UnProcess();
      }

      return rc;
    }

    /// <summary>
    /// Rebuilds one full-ring MeshEdgeRingSelection per mesh object from the picked edge
    /// components. Null refs, empty ids, non-edge components and non-mesh objects are skipped.
    /// Several edges of the same mesh land in the same selection through the dictionary lookup.
    /// </summary>
    private void Process()
    {
      if( _processed ) { return; }

      _selections = new Dictionary<Guid, MeshEdgeRingSelection>();
      foreach( ObjRef objRef in Objects() )
      {
        if (null == objRef) { continue; }
        if (Guid.Empty == objRef.ObjectId) { continue; }

        if(Geometry.EdgeComponentIndexTypeFilters.Contains(objRef.GeometryComponentIndex.ComponentIndexType ))
        {
          MeshEdgeRingSelection selection;
          if (false == _selections.TryGetValue(objRef.ObjectId, out selection) )
          {
            IGeometry meshGeometry = Geometry.FromObject(objRef.Object());
            if (null == meshGeometry) { continue; }
            selection = new MeshEdgeRingSelection( meshGeometry, true );
            _selections.Add( objRef.ObjectId, selection );
          }
          selection.AddEdge( objRef.GeometryComponentIndex.Index );
        }
      }

      _processed = true;
    }

    /// <summary>
    /// Nulling _selections is harmless to readers because every one of them goes through
    /// Selections, which calls Process first.
    /// </summary>
    private void UnProcess()
    {
      _selections = null;
      _processed = false;
    }

    public void OnAfterDrawOverlay()
    {
      UnProcess();
    }

    public Dictionary<Guid, MeshEdgeRingSelection> Selections
    {
      get
      {
        Process();
        return _selections;
      }
    }

    /// <summary>
    /// Flattens the rings of all meshes into one list, rebuilding the cache first if it was
    /// invalidated.
    /// </summary>
    public IEnumerable<EdgeRing> FullEdgeRings
    {
      get 
      {
        List<EdgeRing> edgeRings = new List<EdgeRing>();
        foreach( KeyValuePair<Guid, MeshEdgeRingSelection> pair in Selections )
        {
          edgeRings.AddRange(pair.Value.EdgeRings);
        }
        return edgeRings;
      }
    }

    /// <summary>
    /// Maps each mesh id to its selection's component indices. Get uses this map to build the
    /// result refs.
    /// </summary>
    public Dictionary<Guid, List<ComponentIndex>> SelectedComponents
    {
      get 
      {
        var selectedComponents = new Dictionary<Guid, List<ComponentIndex>>();
        foreach (KeyValuePair<Guid, MeshEdgeRingSelection> pair in Selections)
        {
          selectedComponents.Add(pair.Key, pair.Value.ComponentIndices);
        }
        return selectedComponents;
      }
    }

    public List<Line> Lines
    {
      get 
      {
        List<Line> lines = new List<Line>();
        foreach( KeyValuePair<Guid, MeshEdgeRingSelection> pair in Selections )
        {
          lines.AddRange( pair.Value.Lines );
        }
        return lines;
      }
    }
  }
}
