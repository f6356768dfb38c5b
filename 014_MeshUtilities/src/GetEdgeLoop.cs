/*
 * Lets the user pick mesh edges and groups them into edge loop or edge ring selections.
 * MeshEdgeFormationSelection holds the picked edge indices for one mesh without duplicates and
 * calls UnProcess on every change so that subclasses drop cached results. GetEdgeFormation groups
 * picked edges by object id into loop or ring selections depending on Type. It builds these lazily
 * when Selections, LoopSelections, RingSelections or Lines is read, and discards them whenever
 * Type changes, an edge passes the filter or an overlay has been drawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Geometry;
using Rhino.DocObjects;

namespace MeshUtilities
{
  #region MeshEdgeFormationSelection
  abstract class MeshEdgeFormationSelection
  {
    public IGeometry Mesh { get; private set; }
    List<int> _selectedEdges;
    bool _fullFormation;

    /// <summary>
    /// Returns the live internal list when one exists, not a copy.
    /// </summary>
    public IEnumerable<int> SelectedEdges
    {
      get
      {
        List<int> edgeIndices = new List<int>();
        if (null != _selectedEdges)
        {
          edgeIndices = _selectedEdges;
        }
        return edgeIndices;
      }
    }

    public abstract IEnumerable<IEdgeFormation> EdgeFormations { get; }
    public abstract IEnumerable<Line> Lines { get; }

    /// <summary>
    /// UnProcess runs here from the base constructor, so subclass overrides execute before the
    /// subclass constructor body has run.
    /// </summary>
    public MeshEdgeFormationSelection(IGeometry geometry, bool fullFormation)
    {
      Mesh = geometry;
      FullFormation = fullFormation;

      UnProcess();
    }
    public void AddEdge(int ei)
    {
      if (null == _selectedEdges)
      {
        _selectedEdges = new List<int>();
      }
      if (false == _selectedEdges.Contains(ei))
      {
        _selectedEdges.Add(ei);
        UnProcess();
      }
    }
    public void RemoveEdge(int ei)
    {
      if (null != _selectedEdges && _selectedEdges.Contains(ei))
      {
        _selectedEdges.Remove(ei);
        UnProcess();
      }
    }
    public void RemoveAllEdges()
    {
      if (null != _selectedEdges && 0 <= _selectedEdges.Count)
      {
        _selectedEdges.Clear();
        UnProcess();
      }
    }
    public bool FullFormation
    {
      get { return _fullFormation; }
      set
      {
        if (_fullFormation != value)
        {
          _fullFormation = value;
          UnProcess();
        }
      }
    }
    /// <summary>
    /// Flattens the edges of every formation into edge component indices of Mesh.
    /// </summary>
    public List<ComponentIndex> ComponentIndices
    { // returns the subobject component indices of the edge formations
      get
      {
        List<ComponentIndex> cis = new List<ComponentIndex>();

        foreach (IEdgeFormation edgeFormation in EdgeFormations)
        {
          foreach (int edgeIndex in edgeFormation.EdgeIndices)
          {
            cis.Add(Mesh.EdgeComponentIndex(edgeIndex));
          }
        }

        return cis;
      }
    }

    protected abstract void Process();

    protected abstract void UnProcess();
  }
  #endregion

  class GetEdgeFormation : GetObject, IPreviewable
  {
    EEdgeFormationType _type;
    bool _processed;
    Dictionary<Guid, MeshNgonEdgeLoopSelection> _loopSelections;
    Dictionary<Guid, MeshEdgeRingSelection> _ringSelections;
    Dictionary<Guid, MeshEdgeFormationSelection> _activeSelections;

    PreviewConduit _conduit;

    GetObject _callingGetObject;
    RhinoDoc _doc;
    /// <summary>
    /// The active GetObject is captured before this one runs, so it is any enclosing getter. The
    /// explicit UnProcess resets the cache whether or not the Type setter changed anything.
    /// </summary>
    public GetEdgeFormation(RhinoDoc doc, string prompt)
    {
      SetCommandPrompt(prompt);
      GeometryFilter = Rhino.DocObjects.ObjectType.MeshEdge | Rhino.DocObjects.ObjectType.MeshFace;
      SubObjectSelect = true;

      _conduit = new PreviewConduit(this);
      _doc = doc;
      _callingGetObject = GetObject.ActiveGetObject(_doc);

      Type = EEdgeFormationType.LoopFull;

      UnProcess();
    }

    protected override void Dispose(bool disposing)
    {
      _conduit.Enabled = false;
      _conduit.Dispose();

      base.Dispose(disposing);
    }

    /// <summary>
    /// Copies every selected edge back into the enclosing getter's pick list as a component
    /// reference on its object.
    /// </summary>
    public void SupportNestedGet()
    { // to be called between successful GetObject.Get() and query of Selections
      if (null != _callingGetObject && null != _doc)
      {
        foreach (KeyValuePair<Guid, MeshEdgeFormationSelection> selection in Selections)
        {
          Guid id = selection.Key;
          if (id == Guid.Empty)
          {
            throw new System.Exception("Invalid object id encountered in SupportNestedGet");
          }
          foreach (ComponentIndex ci in selection.Value.ComponentIndices)
          {
            ObjRef objRef = new ObjRef(id);
            objRef.SetSelectionComponent(ci);
            _callingGetObject.AppendToPickList(objRef);
          }
        }
      }
    }
    public bool IsNested { get { return null != _callingGetObject; } }
    /// <summary>
    /// Faces are rejected here because SubObjectSelect lets them reach the filter. The enclosing
    /// getter's filter is applied next, so a nested pick respects it. A non-mesh object fails after
    /// the base filter runs. On a mesh object, any component other than a topology edge is treated
    /// as an error.
    /// </summary>
    public override bool CustomGeometryFilter(RhinoObject rhObject, GeometryBase geometry,
      ComponentIndex componentIndex)
    {
      if (componentIndex.ComponentIndexType == Rhino.Geometry.ComponentIndexType.MeshFace)
      { // must check because of SubObjectSelect
        return false;
      }
      if (null != _callingGetObject && false ==
        _callingGetObject.CustomGeometryFilter(rhObject, geometry, componentIndex))
      {
        return false;
      }
      bool bDidPass = base.CustomGeometryFilter(rhObject, geometry, componentIndex);
      if (false == (rhObject is MeshObject))
      {
        return false;
      }
      if (ComponentIndexType.MeshTopologyEdge != componentIndex.ComponentIndexType)
      {
        throw new System.Exception("Non-mesh edge component passed CustomGeometryFilter in GetEdgeLoop");
      }
      if (bDidPass)
      {
        // subobject type object has changed, invalidate cached data
        UnProcess();
      }

      return bDidPass;
    }
    /// <summary>
    /// Only one of the loop and ring dictionaries is built, matching Type. Full types pass true for
    /// the full-formation flag and range types pass false. Null references, empty ids and objects
    /// with no geometry from Geometry.FromObject are skipped.
    /// </summary>
    void Process()
    {
      if (_processed)
      {
        return;
      }

      // create the edgeformation selections
      if (EEdgeFormationType.LoopFull == Type || EEdgeFormationType.LoopRange == Type)
      {
        _loopSelections = new Dictionary<Guid, MeshNgonEdgeLoopSelection>();
        _ringSelections = null;
      }
      else if (EEdgeFormationType.RingFull == Type || EEdgeFormationType.RingRange == Type)
      {
        _ringSelections = new Dictionary<Guid, MeshEdgeRingSelection>();
        _loopSelections = null;
      }
      else
      {
        throw new System.Exception("Unkown edge formation type encountered");
      }

      // populate with selected mesh geometry
      foreach (ObjRef objRef in base.Objects())
      {
        if (null == objRef)
        {
          continue;
        }
        Guid objectId = objRef.ObjectId;
        if (Guid.Empty == objectId)
        {
          continue;
        }
        if (ComponentIndexType.MeshTopologyEdge == objRef.GeometryComponentIndex.ComponentIndexType)
        {
          if (null != _loopSelections)
          {
            MeshNgonEdgeLoopSelection selection;
            if (_loopSelections.TryGetValue(objectId, out selection))
            {
              // selection already exists
            }
            else
            {
              IGeometry mesh = Geometry.FromObject(objRef.Object());
              if (null == mesh) continue;
              selection = new MeshNgonEdgeLoopSelection(mesh, EEdgeFormationType.LoopFull == Type, false, 25);
              _loopSelections.Add(objectId, selection);
            }
            selection.AddEdge(objRef.GeometryComponentIndex.Index);
          }
          else if (null != _ringSelections)
          {
            MeshEdgeRingSelection selection;
            if (_ringSelections.TryGetValue(objectId, out selection))
            {
              // selection already exists
            }
            else
            {
              IGeometry mesh = Geometry.FromObject(objRef.Object());
              if (null == mesh) continue;
              selection = new MeshEdgeRingSelection(mesh, EEdgeFormationType.RingFull == Type);
              _ringSelections.Add(objectId, selection);
            }
            selection.AddEdge(objRef.GeometryComponentIndex.Index);
          }
        }
      }

      // add loop or ring selections to active selections
      _activeSelections = new Dictionary<Guid, MeshEdgeFormationSelection>();
      if (null != _loopSelections)
      {
        foreach (KeyValuePair<Guid, MeshNgonEdgeLoopSelection> loopSelection in _loopSelections)
        {
          _activeSelections.Add(loopSelection.Key, loopSelection.Value);
        }
      }
      else if (null != _ringSelections)
      {
        foreach (KeyValuePair<Guid, MeshEdgeRingSelection> ringSelection in _ringSelections)
        {
          _activeSelections.Add(ringSelection.Key, ringSelection.Value);
        }
      }

      _processed = true;
    }
    void UnProcess()
    {
      _loopSelections = null;
      _ringSelections = null;
      _activeSelections = null;
      _processed = false;
    }
    /// <summary>
    /// Clears the cache after each overlay draw, so the next read rebuilds from the current picks.
    /// </summary>
    public void OnAfterDrawOverlay() { UnProcess(); }
    public EEdgeFormationType Type
    {
      get { return _type; }
      set
      {
        if (Type != value)
        {
          _type = value;
          UnProcess();
        }
      }
    }
    public Dictionary<Guid, MeshEdgeFormationSelection> Selections
    {
      // Each read builds the selections first when the cache is empty.
      get { Process(); return _activeSelections; }
    }
    public Dictionary<Guid, MeshNgonEdgeLoopSelection> LoopSelections
    {
      get { Process(); return _loopSelections; }
    }
    public Dictionary<Guid, MeshEdgeRingSelection> RingSelections
    {
      get { Process(); return _ringSelections; }
    }
    public List<Line> Lines
    {
      get
      {
        List<Line> lines = new List<Line>();
        foreach (KeyValuePair<Guid, MeshEdgeFormationSelection> selection in Selections)
        {
          lines.AddRange(selection.Value.Lines);
        }
        return lines;
      }
    }
  }
}
