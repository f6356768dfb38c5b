// Stand-in for the host's object getter (Rhino.Input.Custom.GetObject): takes the current selection where preselection
// is on (whole objects and selected parts that pass the filters), else reads typed references ("<guid>", or
// "<guid>/f3", "/e3", "/v3" for a mesh face, topology edge or topology vertex) until the maximum is reached (the
// minimum when the maximum is -1) or Enter ends the list. Picked objects and parts are selected in the document as the
// host highlights them.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.Input.Custom
{
  public partial class GetObject : GetBaseClass
  {
    static readonly List<GetObject> g_active = new List<GetObject>();
    readonly List<ObjRef> m_picks = new List<ObjRef>();
    bool m_preselect = true, m_postselect = true, m_clear_on_entry = true, m_unselect_on_exit = true;

    public ObjectType GeometryFilter { get; set; } = ObjectType.AnyObject;
    public bool SubObjectSelect { get; set; } = true;
    public bool GroupSelect { get; set; }
    public bool DeselectAllBeforePostSelect { get; set; } = true;
    public bool OneByOnePostSelect { get; set; }
    public bool ObjectsWerePreselected { get; private set; }

    public void EnablePreSelect(bool enable, bool ignoreUnacceptablePreselectedObjects) { m_preselect = enable; }
    public void EnablePostSelect(bool enable) { m_postselect = enable; }
    public void EnableClearObjectsOnEntry(bool enable) { m_clear_on_entry = enable; }
    public void EnableUnselectObjectsOnExit(bool enable) { m_unselect_on_exit = enable; }

    /// <summary>Subclasses narrow what may be picked; the component is Unset for a whole object.</summary>
    public virtual bool CustomGeometryFilter(RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex) => true;

    /// <summary>The getter whose Get is running, for a transparent command that hands its picks on.</summary>
    public static GetObject ActiveGetObject(RhinoDoc doc) => g_active.LastOrDefault();

    public void AppendToPickList(ObjRef objref)
    {
      if (objref != null && !m_picks.Any(p => p.ObjectId == objref.ObjectId && p.GeometryComponentIndex == objref.GeometryComponentIndex))
        m_picks.Add(objref);
    }

    public int ObjectCount => m_picks.Count;
    public ObjRef Object(int index) => m_picks[index];
    public ObjRef[] Objects() => m_picks.ToArray();

    public GetResult Get() => GetMultiple(1, 1);

    public GetResult GetMultiple(int minimumNumber, int maximumNumber)
    {
      if (m_clear_on_entry) m_picks.Clear();
      ObjectsWerePreselected = false;
      var doc = RhinoDoc.ActiveDoc;
      if (m_preselect && m_picks.Count == 0)
      {
        foreach (var obj in doc.Objects)
        {
          if (obj.IsSelected(false) > 0 && Accepts(obj, ComponentIndex.Unset))
            m_picks.Add(new ObjRef(obj));
          foreach (var ci in obj.GetSelectedSubObjects() ?? new ComponentIndex[0])
            if (Accepts(obj, ci))
              AppendToPickList(Ref(obj, ci));
        }
        if (m_picks.Count > 0 && m_picks.Count >= minimumNumber)
        {
          ObjectsWerePreselected = true;
          return SetResult(GetResult.Object);
        }
      }
      if (!m_postselect)
        return SetResult(GetResult.Cancel);

      var accept_nothing = AcceptsNothing;
      var first = true;
      var post_picked = new List<ObjRef>();
      g_active.Add(this);
      try
      {
        while (true)
        {
          AcceptsNothing = true;
          var rc = GetInput(word =>
          {
            if (!ObjRef.TryParse(doc, word, out var obj, out var ci, out var pick_point))
              return null;
            if (obj == null || !Accepts(obj, ci))
            {
              RhinoApp.WriteLine("Not accepted here: {0}", word);
              return GetResult.NoResult;
            }
            if (first && DeselectAllBeforePostSelect)
              doc.Objects.UnselectAll();
            first = false;
            var pick = Ref(obj, ci);
            pick.m_selection_point = pick_point;
            AppendToPickList(pick);
            post_picked.Add(pick);
            obj.SelectSubObject(ci, true, true);
            return Enough(minimumNumber, maximumNumber) ? GetResult.Object : GetResult.NoResult;
          });
          AcceptsNothing = accept_nothing;
          if (rc == GetResult.NoResult)
          {
            if (Enough(minimumNumber, maximumNumber)) return SetResult(GetResult.Object);
            continue;
          }
          if (rc == GetResult.Nothing)
          {
            if (m_picks.Count > 0 && m_picks.Count >= minimumNumber) return SetResult(GetResult.Object);
            if (accept_nothing) return SetResult(GetResult.Nothing);
            continue;
          }
          if (rc != GetResult.Object && m_unselect_on_exit)
            foreach (var p in post_picked)
              p.Object()?.SelectSubObject(p.GeometryComponentIndex, false, true);
          return SetResult(rc);
        }
      }
      finally
      {
        AcceptsNothing = accept_nothing;
        g_active.Remove(this);
      }
    }

    /// <summary>Picking stops at the maximum, or at the minimum when the maximum is -1; 0 picks until Enter.</summary>
    bool Enough(int minimumNumber, int maximumNumber) =>
      maximumNumber > 0 ? m_picks.Count >= maximumNumber : maximumNumber < 0 && m_picks.Count >= minimumNumber;

    static ObjRef Ref(RhinoObject obj, ComponentIndex ci)
    {
      var rc = new ObjRef(obj);
      rc.SetSelectionComponent(ci);
      return rc;
    }

    /// <summary>Whether the object, or its part, is neither locked nor hidden and passes the geometry filter, sub-object selection and the custom filter.</summary>
    bool Accepts(RhinoObject obj, ComponentIndex ci)
    {
      if (obj.IsLocked || obj.IsHidden)
        return false;
      if (ci.IsUnset)
        return (obj.ObjectType & GeometryFilter) != 0 && PassesAttributeFilter(obj.Geometry) && CustomGeometryFilter(obj, obj.Geometry, ci);
      if (!SubObjectSelect || !(obj.Geometry is Mesh mesh))
        return false;
      ObjectType needed;
      int count;
      switch (ci.ComponentIndexType)
      {
        case ComponentIndexType.MeshFace: needed = ObjectType.MeshFace; count = mesh.Faces.Count; break;
        case ComponentIndexType.MeshNgon: needed = ObjectType.MeshFace; count = mesh.Ngons.Count; break;
        case ComponentIndexType.MeshTopologyEdge: needed = ObjectType.MeshEdge; count = mesh.TopologyEdges.Count; break;
        case ComponentIndexType.MeshTopologyVertex: needed = ObjectType.MeshVertex; count = mesh.TopologyVertices.Count; break;
        case ComponentIndexType.MeshVertex: needed = ObjectType.MeshVertex; count = mesh.Vertices.Count; break;
        default: return false;
      }
      return (GeometryFilter & needed) != 0 && ci.Index >= 0 && ci.Index < count && CustomGeometryFilter(obj, mesh, ci);
    }
  }
}
