using System;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Runtime;
using Xunit;

public class MeshCommandsTests
{
  static MeshCommandsTests()
  {
    StandInHost.LoadPlugIn(typeof(MeshCommands.MeshCommandsPlugIn).Assembly);
  }

  static RhinoDoc Doc => RhinoDoc.ActiveDoc;

  static Guid Add(Point3d[] points, params int[][] faces)
  {
    var m = new Mesh();
    foreach (var p in points) m.Vertices.Add(p);
    foreach (var f in faces)
      if (f.Length == 4) m.Faces.AddFace(f[0], f[1], f[2], f[3]); else m.Faces.AddFace(f[0], f[1], f[2]);
    Doc.Objects.UnselectAll();
    return Doc.Objects.AddMesh(m);
  }

  static Guid AddQuad() => Add(new[] { new Point3d(0, 0, 0), new Point3d(4, 0, 0), new Point3d(4, 3, 0), new Point3d(0, 3, 0) }, new[] { 0, 1, 2, 3 });

  static Mesh MeshOf(Guid id) => ((MeshObject)Doc.Objects.FindId(id)).MeshGeometry;

  [Fact]
  public void RefineLoopReplacesTheMeshWithFourTrianglesForEachPerLevel()
  {
    var id = AddQuad();
    RhinoApp.RunScript($"_-TestMeshRefineLoop Level=2 {id} Enter", false);
    var mesh = MeshOf(id);
    Assert.Equal(2 * 4 * 4, mesh.Faces.Count);
    Assert.All(mesh.Faces, f => Assert.True(f.IsTriangle));
    Assert.Equal(1, Doc.Objects.Count(o => o.Id == id));
  }

  [Fact]
  public void FormulaAndNakedEdgeOptionsMoveTheOldVertices()
  {
    // An octahedron: every vertex has 4 neighbours summing to zero, so it moves to (1 - 4 beta) of itself.
    var points = new[] { new Point3d(1, 0, 0), new Point3d(0, 1, 0), new Point3d(-1, 0, 0), new Point3d(0, -1, 0), new Point3d(0, 0, 1), new Point3d(0, 0, -1) };
    int[][] faces = { new[] { 0, 1, 4 }, new[] { 1, 2, 4 }, new[] { 2, 3, 4 }, new[] { 3, 0, 4 }, new[] { 1, 0, 5 }, new[] { 2, 1, 5 }, new[] { 3, 2, 5 }, new[] { 0, 3, 5 } };
    var centroid = Add(points, faces);
    RhinoApp.RunScript($"_-TestMeshRefineLoop Level=1 {centroid} Enter", false);
    Assert.Equal(0.2, MeshOf(centroid).Vertices[0].X, 5);
    var loop = Add(points, faces);
    RhinoApp.RunScript($"_-TestMeshRefineLoop Formula=Loop {loop} Enter", false);
    Assert.Equal(0.515625, MeshOf(loop).Vertices[0].X, 5);

    // A corner between two naked edges moves along them unless they are fixed.
    var auto = AddQuad();
    RhinoApp.RunScript($"_-TestMeshRefineLoop {auto} Enter", false);
    Assert.Equal(new Point3f(0.5f, 0.375f, 0), MeshOf(auto).Vertices[0]);
    var fixedEdges = AddQuad();
    RhinoApp.RunScript($"_-TestMeshRefineLoop NakedEdges=Fixed {fixedEdges} Enter", false);
    Assert.Equal(new Point3f(0, 0, 0), MeshOf(fixedEdges).Vertices[0]);
  }
}
