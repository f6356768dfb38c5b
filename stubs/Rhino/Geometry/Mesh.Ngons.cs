// Stand-in for the host's mesh n-gons (Rhino.Geometry.MeshNgon, Collections.MeshNgonList): an n-gon names its boundary
// vertices in order and the faces that fill it.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
  public partial class MeshNgon
  {
    uint[] m_vertices = new uint[0];
    uint[] m_faces = new uint[0];

    public static MeshNgon Create(IList<int> meshVertexIndexList, IList<int> meshFaceIndexList)
    {
      var rc = new MeshNgon();
      rc.Set(meshVertexIndexList, meshFaceIndexList);
      return rc;
    }

    public void Set(IList<int> meshVertexIndexList, IList<int> meshFaceIndexList)
    {
      m_vertices = meshVertexIndexList.Select(i => (uint)i).ToArray();
      m_faces = meshFaceIndexList.Select(i => (uint)i).ToArray();
    }

    public uint this[int index] => m_vertices[index];
    public int BoundaryVertexCount => m_vertices.Length;
    public int FaceCount => m_faces.Length;
    public uint[] BoundaryVertexIndexList() => (uint[])m_vertices.Clone();
    public uint[] FaceIndexList() => (uint[])m_faces.Clone();
    public int BoundaryVertexIndex(int index) => (int)m_vertices[index];
    public int FaceIndex(int index) => (int)m_faces[index];
  }

  public partial class Mesh
  {
    internal readonly List<MeshNgon> m_ngons = new List<MeshNgon>();

    public MeshNgonList Ngons => new MeshNgonList(this);
  }
}

namespace Rhino.Geometry.Collections
{
  public partial class MeshNgonList : IEnumerable<MeshNgon>
  {
    readonly Mesh m_mesh;
    internal MeshNgonList(Mesh mesh) { m_mesh = mesh; }
    List<MeshNgon> L => m_mesh.m_ngons;

    public int Count => L.Count;
    public MeshNgon this[int index] => L[index];
    public MeshNgon GetNgon(int index) => L[index];
    public int AddNgon(MeshNgon ngon) { L.Add(ngon); return L.Count - 1; }
    public int AddNgons(IEnumerable<MeshNgon> ngons) { var n = 0; foreach (var g in ngons) { L.Add(g); n++; } return n; }
    public bool SetNgon(int index, MeshNgon ngon)
    {
      if (index < 0 || index > L.Count) return false;
      if (index == L.Count) L.Add(ngon); else L[index] = ngon;
      return true;
    }
    public int RemoveNgons(IEnumerable<int> indices)
    {
      var remove = new HashSet<int>(indices.Where(i => i >= 0 && i < L.Count));
      var kept = L.Where((g, i) => !remove.Contains(i)).ToList();
      L.Clear();
      L.AddRange(kept);
      return remove.Count;
    }
    public void Clear() => L.Clear();

    /// <summary>The n-gon that holds the face, or -1.</summary>
    public int NgonIndexFromFaceIndex(int meshFaceIndex)
    {
      for (var i = 0; i < L.Count; i++)
        if (L[i].FaceIndexList().Contains((uint)meshFaceIndex)) return i;
      return -1;
    }

    public IEnumerator<MeshNgon> GetEnumerator() => L.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
