// Stand-in for the host's object reference (Rhino.DocObjects.ObjRef): an object of the active document, or a part of
// it, by id and component index. Also reads the typed references of the stand-in's command line: an object id
// ("<guid>" or bare), or a part of a mesh: "<guid>/f3" face 3, "/e3" topology edge 3, "/v3" topology vertex 3; either
// may end in "@x,y,z", the point where the object was picked.
using System;
using System.Globalization;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
  public partial class ObjRef : IDisposable
  {
    readonly RhinoDoc m_doc;

    public ObjRef(Guid id) : this(RhinoDoc.ActiveDoc, id) { }
    public ObjRef(RhinoDoc doc, Guid id) { m_doc = doc; ObjectId = id; }
    public ObjRef(RhinoObject rhinoObject) : this(rhinoObject?.Document ?? RhinoDoc.ActiveDoc, rhinoObject?.Id ?? Guid.Empty) { }

    public Guid ObjectId { get; }
    public ComponentIndex GeometryComponentIndex { get; private set; } = ComponentIndex.Unset;
    public RhinoDoc Document => m_doc;

    public void SetSelectionComponent(ComponentIndex componentIndex) { GeometryComponentIndex = componentIndex; }

    public RhinoObject Object() => m_doc?.Objects.FindId(ObjectId);
    public GeometryBase Geometry() => Object()?.Geometry;
    public Mesh Mesh() => Geometry() as Mesh;
    public Brep Brep() => Geometry() as Brep;
    public Surface Surface() => Geometry() as Surface;
    public Curve Curve() => Geometry() as Curve;

    public void Dispose() { }

    public override string ToString() => TypedText(ObjectId, GeometryComponentIndex);

    /// <summary>The typed form of a reference: "&lt;guid&gt;", or "&lt;guid&gt;/f3", "/e3", "/v3" for a mesh face, edge or vertex.</summary>
    internal static string TypedText(Guid id, ComponentIndex ci)
    {
      var text = "<" + id + ">";
      switch (ci.ComponentIndexType)
      {
        case ComponentIndexType.MeshFace: return text + "/f" + ci.Index;
        case ComponentIndexType.MeshTopologyEdge: return text + "/e" + ci.Index;
        case ComponentIndexType.MeshTopologyVertex: return text + "/v" + ci.Index;
      }
      return text;
    }

    /// <summary>
    /// Reads a typed reference. False when the word is none; otherwise the object (null when no object has the id)
    /// and the component (Unset for the whole object, or an index that may be out of range).
    /// </summary>
    internal static bool TryParse(RhinoDoc doc, string word, out RhinoObject rhinoObject, out ComponentIndex componentIndex) =>
      TryParse(doc, word, out rhinoObject, out componentIndex, out _);

    /// <summary>As TryParse; a reference may end in "@x,y,z", the point where the object was picked.</summary>
    internal static bool TryParse(RhinoDoc doc, string word, out RhinoObject rhinoObject, out ComponentIndex componentIndex, out Point3d pickPoint)
    {
      pickPoint = Point3d.Unset;
      var at = word.IndexOf('@');
      if (at >= 0)
      {
        if (!Input.Custom.GetPoint.TryParsePoint(word.Substring(at + 1), out pickPoint)) { rhinoObject = null; componentIndex = ComponentIndex.Unset; return false; }
        word = word.Substring(0, at);
      }
      rhinoObject = null;
      componentIndex = ComponentIndex.Unset;
      var text = word.Replace("<", "").Replace(">", "");
      var slash = text.IndexOf('/');
      if (!Guid.TryParse(slash < 0 ? text : text.Substring(0, slash), out var id))
        return false;
      if (slash >= 0)
      {
        var part = text.Substring(slash + 1);
        if (part.Length < 2 || !int.TryParse(part.Substring(1), NumberStyles.None, CultureInfo.InvariantCulture, out var index))
          return false;
        switch (char.ToLowerInvariant(part[0]))
        {
          case 'f': componentIndex = new ComponentIndex(ComponentIndexType.MeshFace, index); break;
          case 'e': componentIndex = new ComponentIndex(ComponentIndexType.MeshTopologyEdge, index); break;
          case 'v': componentIndex = new ComponentIndex(ComponentIndexType.MeshTopologyVertex, index); break;
          default: return false;
        }
      }
      rhinoObject = doc.Objects.FindId(id);
      return true;
    }
  }
}
