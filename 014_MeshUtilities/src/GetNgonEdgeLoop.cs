/*
 * Runs an interactive pick of mesh edges and grows each picked edge into an edge loop along ngon
 * boundaries, optionally limited to naked edges and governed by a corner angle tolerance.
 * CustomGeometryFilter admits only edges that lie on an ngon boundary, and with onlyNaked only
 * those touching exactly one face. It uses NgonMeshHelper instances cached per object id. Accepted
 * picks are grouped per mesh into MeshNgonEdgeLoopSelection objects, which Selections rebuilds
 * lazily. Unlike the ring getters, the cache survives a redraw unless the number of picked objects
 * has changed. Get can also offer an Edges option, which the caller reads back as a flag.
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
  class GetNgonEdgeLoop : GetObject, IPreviewable
  {
    bool _processed;
    Dictionary<Guid, MeshNgonEdgeLoopSelection> _selections;
    /// <summary>
    /// Snapshot of the refs that Process consumed, nulls included, so that OnAfterDrawOverlay can
    /// compare its count with Objects().
    /// </summary>
    List<ObjRef> _processedObjRefs;
    /// <summary>
    /// Helpers are built on first use in the filter and kept for the getter's lifetime, so repeated
    /// filter calls on one mesh reuse a single helper.
    /// </summary>
    Dictionary<Guid, NgonMeshHelper> _ngonMeshHelperCache;

    PreviewConduit _conduit;

    GetObject _callingGetObject;
    RhinoDoc _doc;

    /// <summary>
    /// Both settings are passed into every new selection, and _onlyNaked also narrows the filter.
    /// </summary>
    bool _onlyNaked;
    double _cornerAngleTolDeg;

    /// <summary>
    /// Convenience overload without the Edges option. Its out flag is discarded.
    /// </summary>
    public static GetResult Get(RhinoDoc doc, RunMode mode, List<ObjRef> selectedObjects, bool onlyNaked, double cornerAngleTolDeg)
    {
      bool singleEdgeOptionSelected;
      return Get(doc, mode, selectedObjects, onlyNaked, cornerAngleTolDeg, false, out singleEdgeOptionSelected);
    }

    /// <summary>
    /// With showSingleEdgeOption, an Edges option is added. If the user picks it, GetMultiple
    /// returns Option and singleEdgeOptionSelected becomes true, while selectedObjects stays
    /// unchanged. When the option is not shown, edgeOptionIndex stays -1, so the option check never
    /// sets the flag.
    /// </summary>
    public static GetResult Get(RhinoDoc doc, RunMode mode, List<ObjRef> selectedObjects, bool onlyNaked, double cornerAngleTolDeg, bool showSingleEdgeOption, out bool singleEdgeOptionSelected)
    {
      singleEdgeOptionSelected = false;
      GetResult rc = GetResult.Cancel;
      using (GetNgonEdgeLoop get = new GetNgonEdgeLoop(doc, "Select edges from loops", onlyNaked, cornerAngleTolDeg))
      {
        get.DeselectAllBeforePostSelect = false;
        get.EnablePreSelect(false, false);
        int edgeOptionIndex = -1;
        if (showSingleEdgeOption)
        {
          edgeOptionIndex = get.AddOption("Edges");
        }
        rc = get.GetMultiple(1, 0);
        if(rc == GetResult.Object)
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
        else if(rc == GetResult.Option)
        {
          if(edgeOptionIndex == get.OptionIndex())
          {
            singleEdgeOptionSelected = true;
          }
        }
      }
      return rc;
    }

    public GetNgonEdgeLoop(RhinoDoc doc, string prompt, bool onlyNaked, double cornerAngleTolDeg)
    {
      SetCommandPrompt(prompt);
      GeometryFilter = ObjectType.MeshEdge;
      SubObjectSelect = true;

      _selections = new Dictionary<Guid, MeshNgonEdgeLoopSelection>();
      _processedObjRefs = null;
      _ngonMeshHelperCache = new Dictionary<Guid, NgonMeshHelper>();

      _conduit = new PreviewConduit(this);
      _doc = doc;
      _callingGetObject = ActiveGetObject(_doc);

      _onlyNaked = onlyNaked;
      _cornerAngleTolDeg = cornerAngleTolDeg;
    }

    protected override void Dispose(bool disposing)
    {
      _conduit.Enabled = false;
      _conduit.Dispose();

      base.Dispose(disposing);
    }

    public void SupportNestedGet()
    {
      if (null == _callingGetObject || null == _doc) { return; }

      foreach (KeyValuePair<Guid, MeshNgonEdgeLoopSelection> pair in Selections)
      {
        Guid objectId = pair.Key;
        if (objectId == Guid.Empty)
        {
          throw new Exception("Invalid object id encountered in SupportNestedGet");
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
    /// The outer get can veto first. Non-mesh objects and non-edge components are rejected. For a
    /// valid edge, onlyNaked rejects any edge whose connected-face count is not one, so an interior
    /// edge with 2 fails. Any edge not on an ngon boundary is rejected. An invalid edge index falls
    /// through with the base result unchanged.
    /// </summary>
    public override bool CustomGeometryFilter(RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex)
    {
      if (null != _callingGetObject && false == _callingGetObject.CustomGeometryFilter(rhObject, geometry, componentIndex)) { return false; }

      bool rc = base.CustomGeometryFilter(rhObject, geometry, componentIndex);

      IGeometry iGeometry = Geometry.FromObject(rhObject);
      if (null != iGeometry)
      {
        if (componentIndex.ComponentIndexType != iGeometry.EdgeComponentIndexType)
        {
          return false;
        }
        if (iGeometry.TopologyEdges.IsValidEdgeId(componentIndex.Index))
        {
          if (_onlyNaked)
          {
            if (iGeometry.TopologyEdges.GetConnectedFaces(componentIndex.Index).Length != 1)
            {
              rc = false;
            }
          }
          NgonMeshHelper ngonMeshHelper;
          if (false == _ngonMeshHelperCache.TryGetValue(rhObject.Id, out ngonMeshHelper))
          {
            ngonMeshHelper = new NgonMeshHelper(iGeometry);
            _ngonMeshHelperCache.Add(rhObject.Id, ngonMeshHelper);
          }
          if (false == ngonMeshHelper.IsBoundaryEdge(componentIndex.Index))
          {
            rc = false;
          }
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
    /// Same per-mesh grouping as the ring getters, passing the naked and corner-angle settings into
    /// each new selection. Every ref is recorded before any skip, so the snapshot count equals
    /// Objects().Count().
    /// </summary>
    private void Process()
    {
      if (_processed) { return; }

      _selections = new Dictionary<Guid, MeshNgonEdgeLoopSelection>();
      _processedObjRefs = new List<ObjRef>();

      foreach (ObjRef objRef in Objects())
      {
        _processedObjRefs.Add(objRef);
        if (null == objRef) { continue; }
        if (Guid.Empty == objRef.ObjectId) { continue; }

        if (Geometry.EdgeComponentIndexTypeFilters.Contains(objRef.GeometryComponentIndex.ComponentIndexType))
        {
          MeshNgonEdgeLoopSelection selection;
          if (false == _selections.TryGetValue(objRef.ObjectId, out selection))
          {
            IGeometry meshGeometry = Geometry.FromObject(objRef.Object());
            if (null == meshGeometry) { continue; }
            selection = new MeshNgonEdgeLoopSelection(meshGeometry, true, _onlyNaked, _cornerAngleTolDeg);
            _selections.Add(objRef.ObjectId, selection);
          }
          selection.AddEdge(objRef.GeometryComponentIndex.Index);
        }
      }

      _processed = true;
    }

    private void UnProcess()
    {
      _selections = null;
      _processedObjRefs = null;
      _processed = false;
    }

    /// <summary>
    /// Keeps the computed loops across draws while the pick count is unchanged. With 3 refs
    /// processed and a fourth edge picked, the counts differ and the cache is dropped. Accepted
    /// picks also clear it separately through the filter.
    /// </summary>
    public void OnAfterDrawOverlay()
    {
      if (null == _processedObjRefs || _processedObjRefs.Count != Objects().Count())
      {
        UnProcess();
      }
    }

    public Dictionary<Guid, MeshNgonEdgeLoopSelection> Selections
    {
      get
      {
        Process();
        return _selections;
      }
    }

    public IEnumerable<NgonEdgeLoop> FullEdgeLoops
    {
      get
      {
        List<NgonEdgeLoop> edgeLoops = new List<NgonEdgeLoop>();
        foreach (KeyValuePair<Guid, MeshNgonEdgeLoopSelection> pair in Selections)
        {
          edgeLoops.AddRange(pair.Value.EdgeLoops);
        }
        return edgeLoops;
      }
    }

    public Dictionary<Guid, List<ComponentIndex>> SelectedComponents
    {
      get
      {
        var selectedComponents = new Dictionary<Guid, List<ComponentIndex>>();
        foreach (KeyValuePair<Guid, MeshNgonEdgeLoopSelection> pair in Selections)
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
        foreach (KeyValuePair<Guid, MeshNgonEdgeLoopSelection> pair in Selections)
        {
          lines.AddRange(pair.Value.Lines);
        }
        return lines;
      }
    }
  }
}
