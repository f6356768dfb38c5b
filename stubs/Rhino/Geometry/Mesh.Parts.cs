// Stand-in for the host's mesh part operations (Rhino.Geometry.Mesh): faces taken out into a mesh of their own,
// compacting, and making face directions agree (UnifyNormals turns the faces that run against the larger share of
// their connected piece, across edges shared by two faces; or only counts them).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
  public partial class Mesh
  {
    /// <summary>Removes the faces the mesh cannot use and the vertices no face uses.</summary>
    public bool Compact()
    {
      Faces.DeleteFaces(Enumerable.Range(0, Faces.Count).Where(fi => !Faces[fi].IsValid(Vertices.Count)));
      Vertices.CullUnused();
      return true;
    }

    /// <summary>The number of faces that run against the rest of their piece; unless countOnly, they are turned.</summary>
    public int UnifyNormals(bool countOnly)
    {
      var edges = TopologyEdges;
      var turn = new int[Faces.Count];   // 0 not reached, 1 kept, 2 turned, relative to the piece's first face
      var to_turn = new List<int>();
      for (var seed = 0; seed < Faces.Count; seed++)
      {
        if (turn[seed] != 0) continue;
        var piece = new List<int> { seed };
        turn[seed] = 1;
        for (var i = 0; i < piece.Count; i++)
          foreach (var ei in edges.GetEdgesForFace(piece[i]).Where(e => e >= 0))
          {
            var faces = edges.GetConnectedFaces(ei, out var along);
            if (faces.Length != 2) continue;
            var k = faces[0] == piece[i] ? 1 : 0;
            if (turn[faces[k]] != 0) continue;
            // Faces that agree run along their shared edge in opposite directions.
            var same = along[0] != along[1];
            turn[faces[k]] = same ? turn[piece[i]] : 3 - turn[piece[i]];
            piece.Add(faces[k]);
          }
        var turned = piece.Where(f => turn[f] == 2).ToList();
        to_turn.AddRange(turned.Count * 2 > piece.Count ? piece.Except(turned) : turned);
      }
      if (!countOnly && to_turn.Count > 0)
      {
        foreach (var fi in to_turn) Faces[fi] = Faces[fi].Flip();
        DestroyTopology();
        if (Normals.Count > 0) Normals.ComputeNormals();
        if (FaceNormals.Count > 0) FaceNormals.ComputeFaceNormals();
      }
      return to_turn.Count;
    }
  }
}

namespace Rhino.Geometry.Collections
{
  public partial class MeshFaceList
  {
    /// <summary>Takes the faces out of this mesh (culling the vertices left unused) and gives them as a mesh.</summary>
    public Mesh ExtractFaces(IEnumerable<int> faceIndices)
    {
      var take = new HashSet<int>(faceIndices.Where(i => i >= 0 && i < Count));
      var part = Owner.DuplicateMesh();
      part.Faces.DeleteFaces(Enumerable.Range(0, Count).Where(fi => !take.Contains(fi)), true);
      DeleteFaces(take, true);
      return part;
    }
  }
}
