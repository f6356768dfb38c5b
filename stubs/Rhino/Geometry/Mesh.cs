// Stand-in for the host's geometry base and mesh (Rhino.Geometry): a mesh that really holds vertices, faces,
// normals and colours.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
  public abstract partial class GeometryBase
  {
    public abstract DocObjects.ObjectType ObjectType { get; }
    public abstract GeometryBase Duplicate();
  }

  public class MeshingParameters
  {
    public static MeshingParameters Default => new MeshingParameters();
  }

  public partial struct MeshFace
  {
    public int A, B, C, D;
    public MeshFace(int a, int b, int c) { A = a; B = b; C = c; D = c; }
    public MeshFace(int a, int b, int c, int d) { A = a; B = b; C = c; D = d; }
    public bool IsTriangle => C == D;
    public bool IsQuad => C != D;
  }

  public partial class Mesh : GeometryBase
  {
    public Mesh()
    {
      Vertices = new MeshVertexList { Owner = this };
      Faces = new MeshFaceList { Owner = this };
      Normals = new MeshVertexNormalList(this);
      VertexColors = new MeshVertexColorList();
    }

    public MeshVertexList Vertices { get; }
    public MeshFaceList Faces { get; }
    public MeshVertexNormalList Normals { get; }
    public MeshVertexColorList VertexColors { get; }
    public override DocObjects.ObjectType ObjectType => DocObjects.ObjectType.Mesh;

    public override GeometryBase Duplicate() => DuplicateMesh();

    public Mesh DuplicateMesh()
    {
      var rc = new Mesh();
      rc.Append(this);
      return rc;
    }

    public void Append(Mesh other)
    {
      var offset = Vertices.Count;
      var face_offset = Faces.Count;
      foreach (var v in other.Vertices) Vertices.Add(v.X, v.Y, v.Z);
      foreach (var f in other.Faces) Faces.AddFace(f.A + offset, f.B + offset, f.C + offset, f.D + offset);
      // Per-vertex data stays only when both meshes have it.
      if (Normals.Count == offset && other.Normals.Count == other.Vertices.Count)
        foreach (var n in other.Normals) Normals.Add(n);
      else
        Normals.Clear();
      if (VertexColors.Count == offset && other.VertexColors.Count == other.Vertices.Count)
        foreach (var c in other.VertexColors) VertexColors.Add(c);
      else
        VertexColors.Clear();
      AppendParts(other, offset, face_offset);
    }
  }
}

namespace Rhino.Geometry.Collections
{
  public partial class MeshVertexList : IEnumerable<Point3f>
  {
    readonly List<Point3f> m_list = new List<Point3f>();
    public int Count { get => m_list.Count; set => SetCount(value); }
    public Point3f this[int index] { get => m_list[index]; set { m_list[index] = value; Version++; } }
    public int Add(float x, float y, float z) { m_list.Add(new Point3f(x, y, z)); Version++; return m_list.Count - 1; }
    public int Add(double x, double y, double z) => Add((float)x, (float)y, (float)z);
    public int Add(Point3d p) => Add(p.X, p.Y, p.Z);
    public int Add(Point3f p) => Add(p.X, p.Y, p.Z);
    public Point3d Point3dAt(int index) => new Point3d(m_list[index]);
    public IEnumerator<Point3f> GetEnumerator() => m_list.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public partial class MeshFaceList : IEnumerable<MeshFace>
  {
    readonly List<MeshFace> m_list = new List<MeshFace>();
    public int Count { get => m_list.Count; set => SetCount(value); }
    public MeshFace this[int index] { get => m_list[index]; set { m_list[index] = value; Version++; } }
    public int AddFace(MeshFace face) { m_list.Add(face); Version++; return m_list.Count - 1; }
    public int AddFace(int a, int b, int c) => AddFace(new MeshFace(a, b, c));
    public int AddFace(int a, int b, int c, int d) => AddFace(new MeshFace(a, b, c, d));
    public IEnumerator<MeshFace> GetEnumerator() => m_list.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public partial class MeshVertexNormalList : IEnumerable<Vector3f>
  {
    readonly Mesh m_mesh;
    readonly List<Vector3f> m_list = new List<Vector3f>();
    internal MeshVertexNormalList(Mesh mesh) { m_mesh = mesh; }
    public int Count => m_list.Count;
    public Vector3f this[int index] { get => m_list[index]; set => m_list[index] = value; }
    public int Add(float x, float y, float z) { m_list.Add(new Vector3f(x, y, z)); return m_list.Count - 1; }
    public int Add(Vector3f n) => Add(n.X, n.Y, n.Z);
    public int Add(Vector3d n) => Add((float)n.X, (float)n.Y, (float)n.Z);
    public void Clear() => m_list.Clear();

    /// <summary>Area-weighted average of the normals of the faces around each vertex.</summary>
    public bool ComputeNormals()
    {
      var sums = new Vector3d[m_mesh.Vertices.Count];
      foreach (var f in m_mesh.Faces)
      {
        var a = m_mesh.Vertices.Point3dAt(f.A);
        var n = Vector3d.CrossProduct(m_mesh.Vertices.Point3dAt(f.B) - a, m_mesh.Vertices.Point3dAt(f.C) - a);
        if (f.IsQuad)
          n += Vector3d.CrossProduct(m_mesh.Vertices.Point3dAt(f.C) - a, m_mesh.Vertices.Point3dAt(f.D) - a);
        foreach (var vi in f.IsQuad ? new[] { f.A, f.B, f.C, f.D } : new[] { f.A, f.B, f.C })
          sums[vi] += n;
      }
      m_list.Clear();
      foreach (var s in sums)
      {
        var n = s;
        n.Unitize();
        Add(n);
      }
      return m_mesh.Faces.Count > 0;
    }

    public IEnumerator<Vector3f> GetEnumerator() => m_list.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public partial class MeshVertexColorList : IEnumerable<Color>
  {
    readonly List<Color> m_list = new List<Color>();
    public int Count => m_list.Count;
    public Color this[int index] { get => m_list[index]; set => m_list[index] = value; }
    public int Add(Color c) { m_list.Add(c); return m_list.Count - 1; }
    public int Add(int red, int green, int blue) => Add(Color.FromArgb(red, green, blue));
    public void Clear() => m_list.Clear();
    public IEnumerator<Color> GetEnumerator() => m_list.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
