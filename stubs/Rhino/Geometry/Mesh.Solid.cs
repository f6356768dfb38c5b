// Stand-in for the host's mesh closedness and repairs (Mesh.IsClosed, SolidOrientation, HealNakedEdges, Translate,
// MeshVertexList.CombineIdentical): computed on the mesh's topology.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
  public partial class Mesh
  {
    /// <summary>True when every topology edge lies between exactly two faces.</summary>
    public bool IsClosed
    {
      get
      {
        var edges = TopologyEdges;
        return edges.Count > 0 && Enumerable.Range(0, edges.Count).All(e => edges.GetConnectedFaces(e).Length == 2);
      }
    }

    /// <summary>+1 for a closed mesh whose normals point out, -1 when they point in, 0 when the mesh is not closed.</summary>
    public int SolidOrientation()
    {
      if (!IsClosed) return 0;
      var volume = 0.0;
      foreach (var f in Faces)
      {
        Vector3d a = (Vector3d)(Point3d)Vertices[f.A], b = (Vector3d)(Point3d)Vertices[f.B], c = (Vector3d)(Point3d)Vertices[f.C];
        volume += a * Vector3d.CrossProduct(b, c);
        if (f.IsQuad) volume += a * Vector3d.CrossProduct(c, (Vector3d)(Point3d)Vertices[f.D]);
      }
      return volume > 0 ? 1 : volume < 0 ? -1 : 0;
    }

    /// <summary>Moves each vertex on a naked edge onto an earlier one within the distance; true when any moved.</summary>
    public bool HealNakedEdges(double distance)
    {
      var top = TopologyVertices;
      var edges = TopologyEdges;
      var naked = new List<int>();
      for (var e = 0; e < edges.Count; e++)
        if (edges.GetConnectedFaces(e).Length == 1)
          foreach (var t in edges.GetTopologyVertices(e))
            if (!naked.Contains(t)) naked.Add(t);
      var moved = false;
      for (var i = 1; i < naked.Count; i++)
      {
        var to = naked.Take(i).Cast<int?>().FirstOrDefault(j => top[j.Value].DistanceTo(top[naked[i]]) <= distance);
        if (to == null || top[to.Value] == top[naked[i]]) continue;
        foreach (var v in top.MeshVertexIndices(naked[i])) Vertices.SetVertex(v, top[to.Value]);
        moved = true;
      }
      return moved;
    }

    public bool Translate(Vector3d translationVector) => Transform(Geometry.Transform.Translation(translationVector));
  }
}

namespace Rhino.Geometry.Collections
{
  public partial class MeshVertexList
  {
    /// <summary>Joins vertices at one location into the first of them; returns whether any were joined.</summary>
    public bool CombineIdentical(bool ignoreNormals, bool ignoreAdditional)
    {
      var first = new Dictionary<Point3f, int>();
      var map = Enumerable.Range(0, m_list.Count).Select(i => first.TryGetValue(m_list[i], out var j) ? j : (first[m_list[i]] = i)).ToArray();
      if (map.Select((j, i) => j == i).All(same => same)) return false;
      for (var fi = 0; fi < Owner.Faces.Count; fi++)
      {
        var f = Owner.Faces[fi];
        Owner.Faces[fi] = new MeshFace(map[f.A], map[f.B], map[f.C], map[f.D]);
      }
      CullUnused();
      return true;
    }
  }
}
