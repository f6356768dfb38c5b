// Stand-in for the host's subdivision surfaces (Rhino.Geometry.SubD and its parts): a control net of vertices, edges
// and faces built from a mesh, its coincident vertices joined. Nothing is subdivided: the limit surface is taken to be
// the control net itself, so the limit mesh at any density is the control net mesh.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
  public enum SubDEdgeTag
  {
    Unset = 0,
    Smooth = 1,
    Crease = 2
  }

  public partial class SubDCreationOptions
  {
    public enum InteriorCreaseOption { None = 1, AtMeshCrease = 2, AtMeshEdge = 3 }
    public enum ConvexCornerOption { None = 1, AtMeshCorner = 2 }

    public InteriorCreaseOption InteriorCreaseTest { get; set; } = InteriorCreaseOption.None;
    public ConvexCornerOption ConvexCornerTest { get; set; } = ConvexCornerOption.None;
    /// <summary>Kept; with the limit surface equal to the control net the mesh vertices are interpolated either way.</summary>
    public bool InterpolateMeshVertices { get; set; }
  }

  public partial class SubDVertex
  {
    public uint Id { get; internal set; }
    public Point3d ControlNetPoint { get; internal set; }
    public SubDVertex Next { get; internal set; }
  }

  public partial class SubDEdge
  {
    internal SubDVertex m_from, m_to;
    public uint Id { get; internal set; }
    public SubDEdgeTag Tag { get; internal set; }
    public Line ControlNetLine => new Line(m_from.ControlNetPoint, m_to.ControlNetPoint);

    /// <summary>The edge of the limit surface, which here is the straight control-net edge: a degree-1 curve.</summary>
    public NurbsCurve ToNurbsCurve(bool clampEnds)
    {
      var curve = new NurbsCurve(3, false, 2, 2);
      curve.Points[0] = m_from.ControlNetPoint;
      curve.Points[1] = m_to.ControlNetPoint;
      curve.Knots[1] = 1;
      return curve;
    }
  }

  public partial class SubDFace
  {
    internal readonly List<SubDVertex> m_vertices = new List<SubDVertex>();
    internal readonly List<SubDEdge> m_edges = new List<SubDEdge>();
    public uint Id { get; internal set; }
    public int VertexCount => m_vertices.Count;
    public int EdgeCount => m_edges.Count;
    public SubDVertex VertexAt(int index) => m_vertices[index];
    public SubDEdge EdgeAt(int index) => m_edges[index];
    /// <summary>The centre of the flat control-net face.</summary>
    public Point3d LimitSurfaceCenterPoint =>
      m_vertices.Aggregate(Point3d.Origin, (sum, v) => sum + v.ControlNetPoint) / Math.Max(m_vertices.Count, 1);
  }

  public partial class SubDVertexList
  {
    readonly SubD m_subd;
    internal SubDVertexList(SubD subd) { m_subd = subd; }
    public int Count => m_subd.m_vertices.Count;
    public SubDVertex First => m_subd.m_vertices.FirstOrDefault();
  }

  /// <summary>A SubD's edges or faces.</summary>
  public partial class SubDComponentList<T> : IEnumerable<T>
  {
    readonly List<T> m_list;
    internal SubDComponentList(List<T> list) { m_list = list; }
    public int Count => m_list.Count;
    public IEnumerator<T> GetEnumerator() => m_list.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public partial class SubD : GeometryBase
  {
    internal readonly List<SubDVertex> m_vertices = new List<SubDVertex>();
    internal readonly List<SubDEdge> m_edges = new List<SubDEdge>();
    internal readonly List<SubDFace> m_faces = new List<SubDFace>();

    public SubD()
    {
      Vertices = new SubDVertexList(this);
      Edges = new SubDComponentList<SubDEdge>(m_edges);
      Faces = new SubDComponentList<SubDFace>(m_faces);
    }

    public SubDVertexList Vertices { get; }
    public SubDComponentList<SubDEdge> Edges { get; }
    public SubDComponentList<SubDFace> Faces { get; }
    public override DocObjects.ObjectType ObjectType => DocObjects.ObjectType.SubD;
    public override BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(m_vertices.Select(v => v.ControlNetPoint));

    public override GeometryBase Duplicate()
    {
      var creases = new HashSet<(int, int)>(m_edges.Where(e => e.Tag == SubDEdgeTag.Crease)
        .Select(e => Key(m_vertices.IndexOf(e.m_from), m_vertices.IndexOf(e.m_to))));
      return Build(m_vertices.Select(v => v.ControlNetPoint).ToList(),
        m_faces.Select(f => f.m_vertices.Select(v => m_vertices.IndexOf(v)).ToList()).ToList(), creases.Contains);
    }

    static (int, int) Key(int a, int b) => a < b ? (a, b) : (b, a);

    public static SubD CreateFromMesh(Mesh mesh) => CreateFromMesh(mesh, null);

    /// <summary>
    /// Mesh vertices at one place become one control-net vertex. Boundary edges are creases; an interior edge is a
    /// crease at every mesh edge (AtMeshEdge), or where the faces on its two sides use different mesh vertices
    /// (AtMeshCrease, an unwelded mesh edge).
    /// </summary>
    public static SubD CreateFromMesh(Mesh mesh, SubDCreationOptions options)
    {
      if (mesh == null || mesh.Faces.Count == 0)
        return null;
      options = options ?? new SubDCreationOptions();
      var points = new List<Point3d>();
      var index_at = new Dictionary<Point3f, int>();
      var net_index = mesh.Vertices.Select(p =>
      {
        if (!index_at.TryGetValue(p, out var i)) { i = points.Count; index_at.Add(p, i); points.Add(p); }
        return i;
      }).ToList();
      var faces = new List<List<int>>();
      var mesh_edges = new Dictionary<(int, int), List<(int, int)>>();
      foreach (var f in mesh.Faces)
      {
        var corners = (f.IsQuad ? new[] { f.A, f.B, f.C, f.D } : new[] { f.A, f.B, f.C }).ToList();
        var face = corners.Select(c => net_index[c]).ToList();
        faces.Add(face);
        for (var i = 0; i < face.Count; i++)
        {
          var key = Key(face[i], face[(i + 1) % face.Count]);
          if (!mesh_edges.TryGetValue(key, out var uses)) mesh_edges.Add(key, uses = new List<(int, int)>());
          uses.Add(Key(corners[i], corners[(i + 1) % face.Count]));
        }
      }
      return Build(points, faces, key =>
      {
        var uses = mesh_edges[key];
        if (uses.Count != 2) return true;
        if (options.InteriorCreaseTest == SubDCreationOptions.InteriorCreaseOption.AtMeshEdge) return true;
        return options.InteriorCreaseTest == SubDCreationOptions.InteriorCreaseOption.AtMeshCrease && uses[0] != uses[1];
      });
    }

    /// <summary>The control net of the points and faces (lists of point indices); ids count from 1 in order.</summary>
    static SubD Build(List<Point3d> points, List<List<int>> faces, Func<(int, int), bool> isCrease)
    {
      var subd = new SubD();
      foreach (var p in points)
      {
        var v = new SubDVertex { Id = (uint)subd.m_vertices.Count + 1, ControlNetPoint = p };
        if (subd.m_vertices.Count > 0) subd.m_vertices[subd.m_vertices.Count - 1].Next = v;
        subd.m_vertices.Add(v);
      }
      var edges = new Dictionary<(int, int), SubDEdge>();
      foreach (var corners in faces)
      {
        var face = new SubDFace { Id = (uint)subd.m_faces.Count + 1 };
        for (var i = 0; i < corners.Count; i++)
        {
          var key = Key(corners[i], corners[(i + 1) % corners.Count]);
          if (!edges.TryGetValue(key, out var edge))
          {
            edge = new SubDEdge { Id = (uint)subd.m_edges.Count + 1, m_from = subd.m_vertices[key.Item1], m_to = subd.m_vertices[key.Item2] };
            edge.Tag = isCrease(key) ? SubDEdgeTag.Crease : SubDEdgeTag.Smooth;
            edges.Add(key, edge);
            subd.m_edges.Add(edge);
          }
          face.m_vertices.Add(subd.m_vertices[corners[i]]);
          face.m_edges.Add(edge);
        }
        subd.m_faces.Add(face);
      }
      return subd;
    }
  }

  public partial class Mesh
  {
    /// <summary>The limit surface's mesh; the limit surface is the control net here, whatever the density.</summary>
    public static Mesh CreateFromSubD(SubD subd, int displayDensity) => CreateFromSubDControlNet(subd);

    /// <summary>One mesh vertex per control-net vertex, one face per net face (larger faces as triangle fans).</summary>
    public static Mesh CreateFromSubDControlNet(SubD subd)
    {
      if (subd == null)
        return null;
      var mesh = new Mesh();
      foreach (var v in subd.m_vertices)
        mesh.Vertices.Add(v.ControlNetPoint);
      foreach (var f in subd.m_faces)
      {
        var c = f.m_vertices.Select(v => subd.m_vertices.IndexOf(v)).ToList();
        if (c.Count == 4)
          mesh.Faces.AddFace(c[0], c[1], c[2], c[3]);
        else
          for (var i = 1; i + 1 < c.Count; i++)
            mesh.Faces.AddFace(c[0], c[i], c[i + 1]);
      }
      mesh.Normals.ComputeNormals();
      return mesh;
    }
  }
}
