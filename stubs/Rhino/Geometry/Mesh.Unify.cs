// Stand-in for the host's mesh unwelding by angle and normal unifying (Rhino.Geometry.Mesh.Unweld, UnifyNormals):
// edges whose faces meet at more than the angle are unwelded; faces are turned so that neighbours agree, spreading
// from the first face of each connected piece (the first face keeps its direction).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
  public partial class Mesh
  {
    public bool Unweld(double angleToleranceRadians, bool modifyNormals)
    {
      FaceNormals.ComputeFaceNormals();
      var edges = TopologyEdges;
      var cut = new List<int>();
      for (var e = 0; e < edges.Count; e++)
      {
        var faces = edges.GetConnectedFaces(e);
        if (faces.Length != 2) continue;
        var angle = Vector3d.VectorAngle(new Vector3d(FaceNormals[faces[0]]), new Vector3d(FaceNormals[faces[1]]));
        if (angle > angleToleranceRadians) cut.Add(e);
      }
      return cut.Count == 0 || UnweldEdge(cut, modifyNormals);
    }

    /// <summary>Turns faces to agree with their neighbours; returns how many were turned.</summary>
    public int UnifyNormals()
    {
      var edges = TopologyEdges;
      var faces_of_edge = Enumerable.Range(0, edges.Count).Select(e => edges.GetConnectedFaces(e, out var same)).ToArray();
      var orientations = Enumerable.Range(0, edges.Count).Select(e => { edges.GetConnectedFaces(e, out var same); return same; }).ToArray();
      var neighbours = new List<(int Face, int Edge)>[Faces.Count];
      for (var f = 0; f < Faces.Count; f++) neighbours[f] = new List<(int, int)>();
      for (var e = 0; e < edges.Count; e++)
        foreach (var f in faces_of_edge[e]) neighbours[f].Add((-1, e));
      var flip = new bool?[Faces.Count];
      var flipped = 0;
      for (var start = 0; start < Faces.Count; start++)
      {
        if (flip[start].HasValue) continue;
        flip[start] = false;
        var queue = new Queue<int>();
        queue.Enqueue(start);
        while (queue.Count > 0)
        {
          var f = queue.Dequeue();
          foreach (var (_, e) in neighbours[f])
          {
            var faces = faces_of_edge[e];
            if (faces.Length != 2) continue;
            int i = Array.IndexOf(faces, f), other = faces[1 - i];
            // Two faces agree when they run along the shared edge in opposite directions.
            var same_way = orientations[e][0] == orientations[e][1];
            var want = flip[f].Value ^ same_way;
            if (flip[other].HasValue) continue;
            flip[other] = want;
            queue.Enqueue(other);
          }
        }
      }
      for (var f = 0; f < Faces.Count; f++)
        if (flip[f] == true) { Faces[f] = Faces[f].Flip(); flipped++; }
      if (flipped > 0)
      {
        DestroyTopology();
        if (Normals.Count > 0) Normals.ComputeNormals();
        if (FaceNormals.Count > 0) FaceNormals.ComputeFaceNormals();
      }
      return flipped;
    }
  }

  public partial class NurbsCurvePointList : IEnumerable<ControlPoint>
  {
    public IEnumerator<ControlPoint> GetEnumerator() { for (var i = 0; i < Count; i++) yield return this[i]; }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
