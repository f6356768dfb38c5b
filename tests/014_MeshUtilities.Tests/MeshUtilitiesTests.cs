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

  /// <summary>A mesh of one face given by its corners.</summary>
  static Guid AddFace(params Point3d[] corners)
  {
    var m = new Mesh();
    foreach (var p in corners) m.Vertices.Add(p);
    if (corners.Length == 4) m.Faces.AddFace(0, 1, 2, 3); else m.Faces.AddFace(0, 1, 2);
    return Doc.Objects.AddMesh(m);
  }

  static Mesh MeshOf(Guid id) => (Doc.Objects.FindId(id) as MeshObject)?.MeshGeometry;
  static Mesh OnlyMesh() => Doc.Objects.OfType<MeshObject>().Single().MeshGeometry;
  static void Run(string script) => RhinoApp.RunScript(script, false);
  static Vector3d Normal(Mesh m, int fi) { m.FaceNormals.ComputeFaceNormals(); return m.FaceNormals[fi]; }
  static bool Has(Mesh m, double x, double y, double z) => m.Vertices.Any(v => new Point3d(v).DistanceTo(new Point3d(x, y, z)) < 1e-6);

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

  [Fact]
  public void AppendMakesFacesFromTypedPoints()
  {
    Run("_-Append PolygonType=Quad 0,0,0 2,0,0 2,1,0 0,1,0 PolygonType=Triangle 2,0,0 3,0,0 2,1,0 Enter");
    var m = OnlyMesh();
    Assert.Equal(2, m.Faces.Count);
    Assert.Equal(1, m.Faces.Count(f => f.IsQuad));
    Assert.True(Has(m, 3, 0, 0));
    // The two faces share the edge from (2,0,0) to (2,1,0).
    Assert.Equal(6, m.TopologyEdges.Count);
  }

  [Fact]
  public void AppendWeldsToTargetWithinWeldAngle()
  {
    // A wall standing on the grid's right edge meets it at 90 degrees.
    foreach (var (angle, vertices) in new[] { (100, 18), (45, 20) })
    {
      var grid = AddGrid(3, 3);
      Run($"_-Append SelectMeshesToAppendTo {grid} Enter PolygonType=Quad WeldAngle={angle} 3,0,0 3,1,0 3,1,1 3,0,1 Enter");
      Assert.Null(MeshOf(grid));
      var m = OnlyMesh();
      Assert.Equal(10, m.Faces.Count);
      Assert.Equal(18, m.TopologyVertices.Count);
      Assert.Equal(vertices, m.Vertices.Count);
      Doc.Objects.Delete(Doc.Objects.Single(), true);
    }
  }

  [Fact]
  public void AppendNgonFacesFollowPickOrder()
  {
    var ccw = "0,0,0 2,0,0 3,1,0 2,2,0 0,2,0";
    var cw = "0,2,0 2,2,0 3,1,0 2,0,0 0,0,0";
    foreach (var (points, z) in new[] { (ccw, 1.0), (cw, -1.0) })
    {
      Run($"_-Append PolygonType=Ngon {points} Enter Enter");
      var m = OnlyMesh();
      Assert.Equal(1, m.Ngons.Count);
      Assert.Equal(5, m.Ngons[0].BoundaryVertexCount);
      Assert.Equal(3, m.Ngons[0].FaceCount);
      Assert.All(Enumerable.Range(0, m.Faces.Count), fi => Assert.Equal(z, Normal(m, fi).Z, 6));
      Doc.Objects.Delete(Doc.Objects.Single(), true);
    }
  }

  [Fact]
  public void ExtrudeMovesFaceAndAddsWalls()
  {
    var id = AddGrid(3, 3);
    Run($"_-Extrude {id}/f4 Enter Basis=WCS Direction=Free 2");
    var m = MeshOf(id);
    // The middle face rises by 2 on its own vertices, with four wall quads around it.
    Assert.Equal(9 + 4, m.Faces.Count);
    Assert.Equal(16 + 4, m.Vertices.Count);
    var f = m.Faces[4];
    Assert.All(new[] { f.A, f.B, f.C, f.D }, vi => Assert.Equal(2, m.Vertices[vi].Z, 6));
    Assert.True(Has(m, 1, 1, 2) && Has(m, 2, 2, 2) && Has(m, 1, 1, 0));
  }

  [Fact]
  public void ExtrudeBasisAndDirectionOptions()
  {
    // A wall in the XZ plane; its faces look along -Y.
    var id = AddGrid(3, 3);
    var wall = MeshOf(id).DuplicateMesh();
    for (var i = 0; i < wall.Vertices.Count; i++) wall.Vertices[i] = new Point3f(wall.Vertices[i].X, 0, wall.Vertices[i].Y);
    Doc.Objects.Replace(id, wall);

    // UVN: a typed distance goes along the face normal.
    Run($"_-Extrude {id}/f4 Enter Basis=UVN Direction=Free 2");
    Assert.True(Has(MeshOf(id), 1, -2, 1) && Has(MeshOf(id), 2, -2, 2));

    // WCS with Direction=X: a picked point counts only by its X offset from the selection's centre (1.5,0,1.5).
    Doc.Objects.Replace(id, wall);
    Run($"_-Extrude {id}/f4 Enter Basis=WCS Direction=X 3,5,5");
    Assert.True(Has(MeshOf(id), 2.5, 0, 1) && Has(MeshOf(id), 3.5, 0, 2));
  }

  [Fact]
  public void SubdivideFaceSplitsFaceAndSelectsNewFaces()
  {
    var id = AddGrid(1, 1);
    Run($"_-SubdivideFace {id}/f0 Enter");
    var m = MeshOf(id);
    Assert.Equal(4, m.Faces.Count);
    Assert.True(Has(m, 0.5, 0.5, 0) && Has(m, 0.5, 0, 0) && Has(m, 1, 0.5, 0));
    Assert.Equal(9, m.TopologyVertices.Count);
    Assert.Equal(4, Doc.Objects.FindId(id).GetSelectedSubObjects().Length);
  }

  [Fact]
  public void StitchJoinsVerticesAndChains()
  {
    // Vertices: the first (3,0,0) moves onto the second (4,0,0), the target by default.
    var a = AddGrid(3, 3);
    var b = AddGrid(3, 3, dx: 4);
    Run($"_-Stitch {a}/v3 Enter {b}/v0 Enter");
    var m = OnlyMesh();
    Assert.Equal(31, m.TopologyVertices.Count);
    Assert.False(Has(m, 3, 0, 0));
    Doc.Objects.Delete(Doc.Objects.Single(), true);

    // Chains: the right edge of one grid and the left edge of the other; a point near (3,y,0) keeps that side.
    a = AddGrid(3, 3);
    b = AddGrid(3, 3, dx: 4);
    Run($"_-Stitch {a}/e8 {a}/e15 {a}/e22 Enter {b}/e3 {b}/e12 {b}/e19 Enter 3,1,0");
    m = OnlyMesh();
    Assert.Equal(28, m.TopologyVertices.Count);
    Assert.Equal(18, m.Faces.Count);
    Assert.True(Has(m, 3, 3, 0) && !Has(m, 4, 3, 0));
    Doc.Objects.Delete(Doc.Objects.Single(), true);

    // Two chains picked at once meet half way.
    a = AddGrid(3, 3);
    b = AddGrid(3, 3, dx: 4);
    Run($"_-Stitch {a}/e8 {a}/e15 {a}/e22 {b}/e3 {b}/e12 {b}/e19 Enter Enter");
    m = OnlyMesh();
    Assert.True(Has(m, 3.5, 0, 0) && Has(m, 3.5, 3, 0) && !Has(m, 3, 0, 0));
  }

  [Fact]
  public void AutoPullSelectAndUpdatePullVerticesOntoTarget()
  {
    var id = AddGrid(3, 3);
    var target = AddGrid(3, 3, dz: 1);
    try
    {
      Run($"_-AutoPullSelect {target} Enter");
      Run($"SelId {id}/v5");
      Run($"SelId {id}/v6");
      Run("_-AutoPullUpdate");
      var m = MeshOf(id);
      Assert.Equal(new[] { 1.0, 1.0 }, new[] { 5, 6 }.Select(tv => (double)m.TopologyVertices[tv].Z));
      Assert.Equal(14, m.Vertices.Count(v => v.Z == 0));
    }
    finally
    {
      // AutoPull stays on for the session; later tests pick points without it.
      Run("_-SubdivideFace AutoPull=Off !");
    }
  }
}
