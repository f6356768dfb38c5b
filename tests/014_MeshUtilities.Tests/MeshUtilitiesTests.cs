using System;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Runtime;
using Xunit;

public class MeshUtilitiesTests
{
  static MeshUtilitiesTests()
  {
    StandInHost.LoadPlugIn(typeof(MeshUtilities.MeshUtilitiesPlugIn).Assembly);
  }

  // Each test starts from an empty document.
  public MeshUtilitiesTests()
  {
    foreach (var o in Doc.Objects.ToList()) Doc.Objects.Delete(o, true);
  }

  static RhinoDoc Doc => RhinoDoc.ActiveDoc;

  /// <summary>An nx by ny grid of unit quads in the XY plane, welded, normals up.</summary>
  static Guid AddGrid(int nx, int ny, double dx = 0, double dy = 0, double dz = 0)
  {
    var m = new Mesh();
    for (var j = 0; j <= ny; j++)
      for (var i = 0; i <= nx; i++)
        m.Vertices.Add(i + dx, j + dy, dz);
    for (var j = 0; j < ny; j++)
      for (var i = 0; i < nx; i++)
      {
        var a = j * (nx + 1) + i;
        m.Faces.AddFace(a, a + 1, a + nx + 2, a + nx + 1);
      }
    m.Normals.ComputeNormals();
    return Doc.Objects.AddMesh(m);
  }

  static Mesh MeshOf(Guid id) => (Doc.Objects.FindId(id) as MeshObject)?.MeshGeometry;
  static Mesh OnlyMesh() => Doc.Objects.OfType<MeshObject>().Single().MeshGeometry;
  static void Run(string script) => RhinoApp.RunScript(script, false);

  [Fact]
  public void ThickenOffsetsGridIntoClosedSolid()
  {
    var id = AddGrid(2, 2);
    Run($"_-Thicken {id} Enter 1.5");
    var m = MeshOf(id);
    // The offset copy, the original and a wall quad on each of the 8 naked edges.
    Assert.Equal(18, m.Vertices.Count);
    Assert.Equal(4 + 4 + 8, m.Faces.Count);
    Assert.All(Enumerable.Range(0, m.TopologyEdges.Count), e => Assert.Equal(2, m.TopologyEdges.GetConnectedFaces(e).Length));
    // A positive amount thickens against the normals.
    Assert.Equal(new[] { -1.5, 0.0 }, m.Vertices.Select(v => Math.Round((double)v.Z, 6)).Distinct().OrderBy(z => z));
  }
}
