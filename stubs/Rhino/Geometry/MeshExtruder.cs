// Stand-in for the host's mesh extruder (Rhino.Geometry.MeshExtruder): the chosen faces (n-gons count as their faces)
// move by the transform on copies of their vertices, joined to where they were by a wall of quads along the border of
// the chosen region; chosen edges that border no chosen face each sweep out one quad. With UVN the transform's
// translation is read in each vertex's own frame (z along the normal of the chosen faces or edges around it).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
  public partial class MeshExtruder
  {
    readonly Mesh m_mesh;
    readonly List<ComponentIndex> m_components;

    public MeshExtruder(Mesh inputMesh, IEnumerable<ComponentIndex> componentIndices)
    {
      m_mesh = inputMesh;
      m_components = componentIndices.ToList();
    }

    public Transform Transform { get; set; } = Transform.Identity;
    public bool UVN { get; set; }

    /// <summary>Where the border edges go: the moved copy of each and the lines joining it to where it was.</summary>
    public Line[] PreviewLines
    {
      get
      {
        var lines = new List<Line>();
        if (Build(out var mesh, out var walls))
          foreach (var w in walls)
          {
            lines.Add(new Line(mesh.Vertices.Point3dAt(w[2]), mesh.Vertices.Point3dAt(w[3])));
            lines.Add(new Line(mesh.Vertices.Point3dAt(w[0]), mesh.Vertices.Point3dAt(w[3])));
          }
        return lines.ToArray();
      }
    }

    public bool ExtrudedMesh(out Mesh extrudedMesh)
    {
      var ok = Build(out extrudedMesh, out _);
      if (!ok) extrudedMesh = null;
      return ok;
    }

    /// <summary>Builds the result; each wall is (a, b, b', a') with a, b where the border was and a', b' their moved copies.</summary>
    bool Build(out Mesh rc, out List<int[]> walls)
    {
      rc = m_mesh.DuplicateMesh();
      walls = new List<int[]>();
      var faces = new HashSet<int>();
      var edges = new List<int>();
      foreach (var ci in m_components)
      {
        if (ci.ComponentIndexType == ComponentIndexType.MeshFace && ci.Index >= 0 && ci.Index < m_mesh.Faces.Count) faces.Add(ci.Index);
        else if (ci.ComponentIndexType == ComponentIndexType.MeshNgon && ci.Index >= 0 && ci.Index < m_mesh.Ngons.Count)
          foreach (var f in m_mesh.Ngons[ci.Index].FaceIndexList()) faces.Add((int)f);
        else if (ci.ComponentIndexType == ComponentIndexType.MeshTopologyEdge && ci.Index >= 0 && ci.Index < m_mesh.TopologyEdges.Count) edges.Add(ci.Index);
      }
      if (faces.Count == 0 && edges.Count == 0) return false;

      var top = m_mesh.Topology;
      // Normals for UVN: around each topology vertex, the sum of the chosen faces' normals (or the edges' faces').
      var normals = new Dictionary<int, Vector3d>();
      void AddNormal(int tv, Vector3d n) { normals.TryGetValue(tv, out var s); normals[tv] = s + n; }
      foreach (var fi in faces)
        foreach (var v in m_mesh.Faces[fi].Corners) AddNormal(top.VertexToTop[v], Mesh.FaceNormal(m_mesh, m_mesh.Faces[fi]));
      foreach (var ei in edges)
        foreach (var fi in top.EdgeFaces[ei])
        {
          AddNormal(top.Edges[ei].I, Mesh.FaceNormal(m_mesh, m_mesh.Faces[fi]));
          AddNormal(top.Edges[ei].J, Mesh.FaceNormal(m_mesh, m_mesh.Faces[fi]));
        }

      var moved = new Dictionary<int, int>();      // mesh vertex -> its moved copy
      var moved_top = new Dictionary<int, int>();  // topology vertex -> the first moved copy there
      var mesh = rc;
      int Moved(int vi)
      {
        if (moved.TryGetValue(vi, out var copy)) return copy;
        var tv = top.VertexToTop[vi];
        var p = m_mesh.Vertices.Point3dAt(vi);
        if (UVN)
        {
          normals.TryGetValue(tv, out var n);
          var frame = new Plane(p, n.IsZero ? Vector3d.ZAxis : n);
          p = p + Transform.M03 * frame.XAxis + Transform.M13 * frame.YAxis + Transform.M23 * frame.ZAxis;
        }
        else p = Transform * p;
        copy = mesh.Vertices.Add(p);
        moved[vi] = copy;
        if (!moved_top.ContainsKey(tv)) moved_top[tv] = copy;
        return copy;
      }

      // Border edges of the chosen region, as the chosen face runs them.
      foreach (var fi in faces)
      {
        var corners = m_mesh.Faces[fi].Corners;
        for (var k = 0; k < corners.Length; k++)
        {
          var ei = top.FaceEdges[fi][k];
          if (ei < 0 || top.EdgeFaces[ei].Count(f => faces.Contains(f)) != 1) continue;
          int a = corners[(k + corners.Length - 1) % corners.Length], b = corners[k];
          walls.Add(new[] { a, b, Moved(b), Moved(a) });
        }
      }
      foreach (var fi in faces)
      {
        var f = m_mesh.Faces[fi];
        rc.Faces[fi] = f.IsQuad ? new MeshFace(Moved(f.A), Moved(f.B), Moved(f.C), Moved(f.D)) : new MeshFace(Moved(f.A), Moved(f.B), Moved(f.C));
      }
      // Chosen edges away from the chosen faces: a quad turned against the first face on the edge.
      foreach (var ei in edges)
      {
        if (top.EdgeFaces[ei].Any(f => faces.Contains(f))) continue;
        var fi = top.EdgeFaces[ei][0];
        var corners = m_mesh.Faces[fi].Corners;
        var k = Array.IndexOf(top.FaceEdges[fi], ei);
        int a = corners[(k + corners.Length - 1) % corners.Length], b = corners[k];
        int ma = moved_top.TryGetValue(top.VertexToTop[a], out var x) ? x : Moved(a);
        int mb = moved_top.TryGetValue(top.VertexToTop[b], out var y) ? y : Moved(b);
        walls.Add(new[] { b, a, ma, mb });
      }
      foreach (var w in walls) rc.Faces.AddFace(w[0], w[1], w[2], w[3]);

      for (var gi = 0; gi < rc.m_ngons.Count; gi++)
      {
        var g = rc.m_ngons[gi];
        if (g.FaceIndexList().All(f => faces.Contains((int)f)))
          rc.m_ngons[gi] = MeshNgon.Create(g.BoundaryVertexIndexList().Select(v => moved.TryGetValue((int)v, out var c) ? c : (int)v).ToList(),
                                          g.FaceIndexList().Select(f => (int)f).ToList());
      }
      rc.Normals.Clear();
      rc.Vertices.CullUnused();
      rc.RebuildNormals();
      return true;
    }
  }
}
