/*
 * Keeps per-component tags for one mesh, created lazily. Each typed dictionary's Get returns the
 * stored tag for an id, or creates, stores and returns a new one, so repeated Get calls with one
 * id share a single object. TryGetValue and Values only read tags that Get has already created.
 */
using System.Collections.Generic;
using Rhino.Geometry;

namespace MeshUtilities
{
  // Stores tags associated with a face, an edge, or a top vertex
  class TagBase
  {
    Mesh _mesh;
    int _id;
    List<int> _connectedDissolvingEdgeIds;

    public TagBase(Mesh mesh, int id)
    {
      _mesh = mesh;
      _id = id;
      _connectedDissolvingEdgeIds = new List<int>();
    }

    public Mesh Mesh => _mesh;

    public int Id => _id;

    public void ConnectWithDissolvingEdge(int eid)
    {
      // FaceTag.IsFadable counts this list, so each edge id added here can change whether a face
      // is fadable.
      Utilities.AddIfNotIncluded(_connectedDissolvingEdgeIds, eid);
    }

    /// <summary>
    /// Exposes the field's own list object, so changes made through it alter this tag's state.
    /// </summary>
    public IList<int> ConnectedDissolvingEdges => _connectedDissolvingEdgeIds;
  }

  // Stores tags keyed by component id
  class TagDictionaryBase<T>
  {
    protected Mesh _mesh;
    protected Dictionary<int, T> _dict;

    public TagDictionaryBase(Mesh mesh)
    {
      _mesh = mesh;
      _dict = new Dictionary<int, T>();
    }

    public Dictionary<int, T>.ValueCollection Values => _dict.Values;

    public bool TryGetValue(int key, out T value)
    {
      return _dict.TryGetValue(key, out value);
    }
  }

  // Stores tags for mesh faces
  class FaceTagDictionary : TagDictionaryBase<FaceTag>
  {
    public FaceTagDictionary(Mesh mesh) : base(mesh) { }

    public FaceTag Get(int key)
    {
      FaceTag entry;
      // No range check is made here or in the tag constructors, so any int key, even a negative
      // one, gets a new tag.
      if (!_dict.TryGetValue(key, out entry))
      {
        entry = new FaceTag(_mesh, key);
        _dict.Add(key, entry);
      }
      return entry;
    }
  }

  // Stores tags for mesh edges
  class EdgeTagDictionary : TagDictionaryBase<EdgeTag>
  {
    public EdgeTagDictionary(Mesh mesh) : base(mesh) { }

    public EdgeTag Get(int key)
    {
      EdgeTag entry;
      if (!_dict.TryGetValue(key, out entry))
      {
        entry = new EdgeTag(_mesh, key);
        _dict.Add(key, entry);
      }
      return entry;
    }
  }

  // Stores tags for top vertices
  class TopVertexTagDictionary : TagDictionaryBase<TopVertexTag>
  {
    public TopVertexTagDictionary(Mesh mesh) : base(mesh) { }

    public TopVertexTag Get(int key)
    {
      TopVertexTag entry;
      if (!_dict.TryGetValue(key, out entry))
      {
        entry = new TopVertexTag(_mesh, key);
        _dict.Add(key, entry);
      }
      return entry;
    }
  }
}
