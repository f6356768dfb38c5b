/*
 * Runs an interactive pick of mesh edges and expands each picked edge into its edge ring, but
 * reports the faces those rings cross rather than the edges. Picks are grouped per mesh into
 * MeshEdgeRingSelection objects. Selections rebuilds them lazily after CustomGeometryFilter or
 * OnAfterDrawOverlay invalidates the cache. SelectedComponents and SupportNestedGet both hand out
 * face components. Lines draws each ring edge together with the previous and next edges on both of
 * its sides.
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
  class GetFaceLoop : GetObject, IPreviewable
  {
    bool _processed;
    Dictionary<Guid, MeshEdgeRingSelection> _selections;
    
    PreviewConduit _conduit;

    GetObject _callingGetObject;
    RhinoDoc _doc;

    /// <summary>
    /// Same flow as the edge-ring getter: one or more picks, no pre-selection, and one result
    /// ObjRef per component. Here the components are the rings' faces, so a picked ring whose
    /// FaceIndices holds 8 entries yields 8 refs.
    /// </summary>
    public static GetResult Get(RhinoDoc doc, RunMode mode, List<ObjRef> selectedObjects)
    {
      GetResult rc = GetResult.Cancel;
      using (GetFaceLoop get = new GetFaceLoop(doc, "Select edges from loops"))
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

    public GetFaceLoop(RhinoDoc doc, string prompt)
    {
      SetCommandPrompt(prompt);
      GeometryFilter = ObjectType.MeshEdge;
      SubObjectSelect = true;

      _selections = new Dictionary<Guid, MeshEdgeRingSelection>();

      _conduit = new PreviewConduit(this);
      _doc = doc;
      // A non-null value means this get runs inside an outer get, which IsNested reports.
      _callingGetObject = ActiveGetObject(_doc);
    }

    protected override void Dispose(bool disposing)
    {
      _conduit.Enabled = false;
      _conduit.Dispose();

      base.Dispose(disposing);
    }

    /// <summary>
    /// Feeds the ring faces, not the picked edges, to the outer get's pick list.
    /// </summary>
    public void SupportNestedGet()
    {
      if (null == _callingGetObject || null == _doc) { return; }

      foreach (KeyValuePair<Guid, MeshEdgeRingSelection> pair in Selections)
      {
        Guid objectId = pair.Key;
        if (objectId == Guid.Empty)
        {
          throw new Exception("Invalid object id encountered in SupportNestedGet");
        }
        IEnumerable<ComponentIndex> componentIndices = pair.Value.FaceComponentIndices;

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
    /// Unlike the edge-ring getter, this filter does not consult the outer get. It rejects non-edge
    /// or invalid edge components by returning false instead of throwing. Only accepted candidates
    /// invalidate the cache.
    /// </summary>
    public override bool CustomGeometryFilter(RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex)
    {
      bool rc = base.CustomGeometryFilter(rhObject, geometry, componentIndex);

      IGeometry iGeometry = Geometry.FromObject(rhObject);
      if (null != iGeometry)
      {
        if (componentIndex.ComponentIndexType != iGeometry.EdgeComponentIndexType)
        {
          return false;
        }
        if (false == iGeometry.TopologyEdges.IsValidEdgeId(componentIndex.Index))
        {
          return false;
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
    /// Same grouping as the edge-ring getter: one full-ring selection per mesh id. Null refs, empty
    /// ids, non-edge components and non-mesh objects are skipped.
    /// </summary>
    private void Process()
    {
      if (_processed) { return; }

      _selections = new Dictionary<Guid, MeshEdgeRingSelection>();
      foreach (ObjRef objRef in Objects())
      {
        if (null == objRef) { continue; }
        if (Guid.Empty == objRef.ObjectId) { continue; }

        if (Geometry.EdgeComponentIndexTypeFilters.Contains(objRef.GeometryComponentIndex.ComponentIndexType))
        {
          MeshEdgeRingSelection selection;
          if (false == _selections.TryGetValue(objRef.ObjectId, out selection))
          {
            IGeometry meshGeometry = Geometry.FromObject(objRef.Object());
            if (null == meshGeometry) { continue; }
            selection = new MeshEdgeRingSelection(meshGeometry, true);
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
      _processed = false;
    }

    public Dictionary<Guid, MeshEdgeRingSelection> Selections
    {
      get
      {
        Process();
        return _selections;
      }
    }

    public Dictionary<Guid, List<ComponentIndex>> SelectedComponents
    {
      get
      {
        var selectedComponents = new Dictionary<Guid, List<ComponentIndex>>();
        foreach (KeyValuePair<Guid, MeshEdgeRingSelection> pair in Selections)
        {
          selectedComponents.Add(pair.Key, pair.Value.FaceComponentIndices);
        }
        return selectedComponents;
      }
    }

    /// <summary>
    /// Adds the line for edge ei at most once per mesh. Indices outside the flag array, such as
    /// negative ones, are ignored, and the flag blocks a second add. If edge 12 is both one item's
    /// edge and another item's NextLeftEdgeIndex, only the first call adds its line.
    /// </summary>
    public static void AddEdgeLine(IGeometry mesh, int ei, List<Line> lines, bool[] edgeLineAdded)
    {
      if (ei >= 0 && ei < edgeLineAdded.Length && false == edgeLineAdded[ei])
      {
        lines.Add(mesh.TopologyEdges.EdgeLine(ei));
        edgeLineAdded[ei] = true;
      }
    }

    public void OnAfterDrawOverlay()
    {
      UnProcess();
    }

    /// <summary>
    /// Collects, for each mesh, every ring item's own edge plus its previous and next edges on both
    /// sides. A flag array sized to that mesh's topology edge count, fresh for each mesh, removes
    /// duplicates.
    /// </summary>
    public List<Line> Lines
    {
      get
      {
        List<Line> lines = new List<Line>();
        foreach (KeyValuePair<Guid, MeshEdgeRingSelection> pair in Selections)
        {
          IGeometry mesh = pair.Value.Mesh;
          bool[] edgeLineAdded = new bool[mesh.TopologyEdges.Count];
          foreach (EdgeRing edgeRing in pair.Value.EdgeRings)
          {
            foreach (EdgeRing.EdgeRingItem ringItem in edgeRing.Items)
            {
              AddEdgeLine(mesh, ringItem.EdgeIndex, lines, edgeLineAdded);
              AddEdgeLine(mesh, ringItem.NextLeftEdgeIndex, lines, edgeLineAdded);
              AddEdgeLine(mesh, ringItem.NextRightEdgeIndex, lines, edgeLineAdded);
              AddEdgeLine(mesh, ringItem.PrevLeftEdgeIndex, lines, edgeLineAdded);
              AddEdgeLine(mesh, ringItem.PrevRightEdgeIndex, lines, edgeLineAdded);
            }
          }
        }
        return lines;
      }
    }


  }
}
