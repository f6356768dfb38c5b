// Stand-in for more of the host's mesh lists (Rhino.Geometry.Collections): face normals, texture coordinates, and the
// vertex and face edits the code calls. Deleting faces or culling vertices renumbers what refers to them (faces,
// n-gons, per-vertex and per-face data); an n-gon that loses a face is removed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
  public partial struct MeshFace
  {
    public static MeshFace Unset => new MeshFace(-1, -1, -1);
    public bool IsValid() => A >= 0 && B >= 0 && C >= 0 && D >= 0 && A != B && B != C && (IsTriangle ? C != A : C != D && D != A && A != C && B != D);
    public bool IsValid(int vertexCount) => IsValid() && A < vertexCount && B < vertexCount && C < vertexCount && D < vertexCount;

    /// <summary>The face with its corners in the opposite order, keeping the first.</summary>
    public MeshFace Flip() => IsQuad ? new MeshFace(A, D, C, B) : new MeshFace(A, C, B);
  }

  public partial class Mesh
  {
    MeshFaceNormalList m_face_normals;
    MeshTextureCoordinateList m_texture_coordinates;

    public MeshFaceNormalList FaceNormals => m_face_normals ?? (m_face_normals = new MeshFaceNormalList(this));
    public MeshTextureCoordinateList TextureCoordinates => m_texture_coordinates ?? (m_texture_coordinates = new MeshTextureCoordinateList());

    /// <summary>The rest of Append: n-gons and face normals of the appended mesh, renumbered.</summary>
    void AppendParts(Mesh other, int vertexOffset, int faceOffset)
    {
      foreach (var g in other.m_ngons)
        m_ngons.Add(MeshNgon.Create(g.BoundaryVertexIndexList().Select(i => (int)i + vertexOffset).ToList(),
                                    g.FaceIndexList().Select(i => (int)i + faceOffset).ToList()));
      if (FaceNormals.Count == faceOffset && other.FaceNormals.Count == other.Faces.Count)
        foreach (var n in other.FaceNormals) FaceNormals.AddFaceNormal(n);
      else
        FaceNormals.Clear();
      if (TextureCoordinates.Count == vertexOffset && other.TextureCoordinates.Count == other.Vertices.Count)
        foreach (var t in other.TextureCoordinates) TextureCoordinates.Add(t);
      else
        TextureCoordinates.Clear();
    }

    /// <summary>Renumbers the faces (old index to new, -1 for gone) in the face normals and n-gons.</summary>
    internal void RenumberFaces(int[] map)
    {
      if (FaceNormals.Count == map.Length)
      {
        var normals = FaceNormals.ToList();
        FaceNormals.Clear();
        for (var i = 0; i < map.Length; i++)
          if (map[i] >= 0) FaceNormals.AddFaceNormal(normals[i]);
      }
      var ngons = m_ngons.ToList();
      m_ngons.Clear();
      foreach (var g in ngons)
      {
        var faces = g.FaceIndexList().Select(f => f < map.Length ? map[f] : -1).ToList();
        if (faces.All(f => f >= 0))
          m_ngons.Add(MeshNgon.Create(g.BoundaryVertexIndexList().Select(v => (int)v).ToList(), faces));
      }
    }

    /// <summary>Renumbers the vertices (old index to new, -1 for gone) in the faces, n-gons and per-vertex data.</summary>
    internal void RenumberVertices(int[] map)
    {
      for (var fi = 0; fi < Faces.Count; fi++)
      {
        var f = Faces[fi];
        Faces[fi] = new MeshFace(map[f.A], map[f.B], map[f.C], map[f.D]);
      }
      var ngons = m_ngons.ToList();
      m_ngons.Clear();
      foreach (var g in ngons)
        m_ngons.Add(MeshNgon.Create(g.BoundaryVertexIndexList().Select(v => map[v]).ToList(), g.FaceIndexList().Select(f => (int)f).ToList()));
      T[] Keep<T>(IEnumerable<T> list) => list.Where((x, i) => i < map.Length && map[i] >= 0).ToArray();
      if (Normals.Count == map.Length) { var n = Keep(Normals); Normals.Clear(); foreach (var x in n) Normals.Add(x); }
      if (VertexColors.Count == map.Length) { var c = Keep(VertexColors); VertexColors.Clear(); foreach (var x in c) VertexColors.Add(x); }
      if (TextureCoordinates.Count == map.Length) { var t = Keep(TextureCoordinates); TextureCoordinates.Clear(); foreach (var x in t) TextureCoordinates.Add(x); }
    }
  }
}

namespace Rhino.Geometry.Collections
{
  public partial class MeshVertexList
  {
    internal Mesh Owner;

    void SetCount(int value)
    {
      if (value < m_list.Count) m_list.RemoveRange(value, m_list.Count - value);
      while (m_list.Count < value) m_list.Add(new Point3f());
      Version++;
    }

    /// <summary>
    /// This stub only stores the flag, and vertices stay single-precision Point3f whatever its
    /// value; in Rhino, setting it to true makes the list keep double-precision vertices.
    /// </summary>
    public bool UseDoublePrecisionVertices { get; set; }

    public bool SetVertex(int index, Point3d vertex) => SetVertex(index, vertex.X, vertex.Y, vertex.Z);
    /// <summary>
    /// This stub always rounds the coordinates to float, even when UseDoublePrecisionVertices is
    /// true, whereas Rhino keeps the double values in that mode.
    /// </summary>
    public bool SetVertex(int index, double x, double y, double z)
    {
      if (index < 0 || index >= m_list.Count) return false;
      this[index] = new Point3f((float)x, (float)y, (float)z);
      return true;
    }

    /// <summary>The faces that use the vertex.</summary>
    public int[] GetVertexFaces(int vertexIndex) =>
      Enumerable.Range(0, Owner.Faces.Count).Where(fi => Owner.Faces[fi].Corners.Contains(vertexIndex)).ToArray();

    /// <summary>Removes the vertices no face uses; returns how many.</summary>
    public int CullUnused()
    {
      var used = new bool[m_list.Count];
      foreach (var f in Owner.Faces) foreach (var v in f.Corners) used[v] = true;
      var map = new int[m_list.Count];
      var kept = new List<Point3f>();
      for (var i = 0; i < m_list.Count; i++)
      {
        map[i] = used[i] ? kept.Count : -1;
        if (used[i]) kept.Add(m_list[i]);
      }
      var removed = m_list.Count - kept.Count;
      if (removed == 0) return 0;
      m_list.Clear();
      m_list.AddRange(kept);
      Version++;
      Owner.RenumberVertices(map);
      return removed;
    }
  }

  public partial class MeshFaceList
  {
    internal Mesh Owner;

    /// <summary>Cuts the list short, or adds empty faces that SetFace fills in.</summary>
    void SetCount(int value)
    {
      if (value < m_list.Count) DeleteFaces(Enumerable.Range(value, m_list.Count - value));
      while (m_list.Count < value) m_list.Add(new MeshFace());
      Version++;
    }

    public bool SetFace(int index, MeshFace face)
    {
      if (index < 0 || index >= m_list.Count) return false;
      this[index] = face;
      return true;
    }
    public bool SetFace(int index, int vertex1, int vertex2, int vertex3) => SetFace(index, new MeshFace(vertex1, vertex2, vertex3));
    public bool SetFace(int index, int vertex1, int vertex2, int vertex3, int vertex4) => SetFace(index, new MeshFace(vertex1, vertex2, vertex3, vertex4));

    public Point3d GetFaceCenter(int faceIndex)
    {
      var corners = m_list[faceIndex].Corners;
      var c = new Point3d();
      foreach (var v in corners) c += Owner.Vertices.Point3dAt(v);
      return c / corners.Length;
    }

    /// <summary>The topology vertices at the face's four corners (a triangle repeats the third).</summary>
    public int[] GetTopologicalVertices(int faceIndex)
    {
      var f = m_list[faceIndex];
      var tv = Owner.TopologyVertices;
      return new[] { tv.TopologyVertexIndex(f.A), tv.TopologyVertexIndex(f.B), tv.TopologyVertexIndex(f.C), tv.TopologyVertexIndex(f.D) };
    }

    public int DeleteFaces(IEnumerable<int> faceIndices) => DeleteFaces(faceIndices, false);

    public int DeleteFaces(IEnumerable<int> faceIndices, bool compact)
    {
      var remove = new HashSet<int>(faceIndices.Where(i => i >= 0 && i < m_list.Count));
      if (remove.Count == 0) return 0;
      var map = new int[m_list.Count];
      var kept = new List<MeshFace>();
      for (var i = 0; i < m_list.Count; i++)
      {
        map[i] = remove.Contains(i) ? -1 : kept.Count;
        if (!remove.Contains(i)) kept.Add(m_list[i]);
      }
      m_list.Clear();
      m_list.AddRange(kept);
      Version++;
      Owner.RenumberFaces(map);
      if (compact) Owner.Vertices.CullUnused();
      return remove.Count;
    }

    public void RemoveAt(int index) => DeleteFaces(new[] { index });
  }

  public partial class MeshVertexNormalList
  {
    public bool SetNormal(int index, Vector3d normal) => SetNormal(index, (Vector3f)normal);
    public bool SetNormal(int index, Vector3f normal)
    {
      if (index < 0 || index >= m_list.Count) return false;
      m_list[index] = normal;
      return true;
    }
  }

  public class MeshFaceNormalList : IEnumerable<Vector3f>
  {
    readonly Mesh m_mesh;
    readonly List<Vector3f> m_list = new List<Vector3f>();
    internal MeshFaceNormalList(Mesh mesh) { m_mesh = mesh; }

    public int Count => m_list.Count;
    public Vector3f this[int index] { get => m_list[index]; set => m_list[index] = value; }
    public int AddFaceNormal(Vector3f normal) { m_list.Add(normal); return m_list.Count - 1; }
    public int AddFaceNormal(Vector3d normal) => AddFaceNormal((Vector3f)normal);
    public int AddFaceNormal(double x, double y, double z) => AddFaceNormal(new Vector3d(x, y, z));
    public bool SetFaceNormal(int index, Vector3d normal) => SetFaceNormal(index, (Vector3f)normal);
    public bool SetFaceNormal(int index, Vector3f normal)
    {
      if (index < 0 || index > m_list.Count) return false;
      if (index == m_list.Count) m_list.Add(normal); else m_list[index] = normal;
      return true;
    }
    public void Clear() => m_list.Clear();

    /// <summary>Unit normals by the right-hand rule: a quad's from its two diagonals.</summary>
    public bool ComputeFaceNormals()
    {
      m_list.Clear();
      foreach (var f in m_mesh.Faces)
        m_list.Add((Vector3f)Mesh.FaceNormal(m_mesh, f));
      return m_mesh.Faces.Count > 0;
    }

    public IEnumerator<Vector3f> GetEnumerator() => m_list.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public class MeshTextureCoordinateList : IEnumerable<Point2f>
  {
    readonly List<Point2f> m_list = new List<Point2f>();
    public int Count => m_list.Count;
    public Point2f this[int index] { get => m_list[index]; set => m_list[index] = value; }
    public int Add(Point2f tc) { m_list.Add(tc); return m_list.Count - 1; }
    public int Add(float s, float t) => Add(new Point2f(s, t));
    public int Add(double s, double t) => Add(new Point2f(s, t));
    public void Clear() => m_list.Clear();
    public IEnumerator<Point2f> GetEnumerator() => m_list.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
