// Stand-in for the host's mesh unwelding by angle and normal unifying (Rhino.Geometry.Mesh.Unweld, UnifyNormals):
// edges whose faces meet at more than the angle are unwelded; faces are turned so that neighbours agree
// (Mesh.Parts.cs: the smaller share of each connected piece turns).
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

    public int UnifyNormals() => UnifyNormals(false);
  }

  public partial class NurbsCurvePointList : IEnumerable<ControlPoint>
  {
    public IEnumerator<ControlPoint> GetEnumerator() { for (var i = 0; i < Count; i++) yield return this[i]; }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
