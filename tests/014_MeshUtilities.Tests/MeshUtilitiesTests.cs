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
  /// <summary>A closed band of 10 quads around the Z axis, 2 rows high (rings of 10 vertices at z = 0, 1, 2).</summary>
  static Guid AddTube()
  {
    var m = new Mesh();
    for (var j = 0; j <= 2; j++)
      for (var i = 0; i < 10; i++)
        m.Vertices.Add(Math.Round(Math.Cos(i * Math.PI / 5), 6), Math.Round(Math.Sin(i * Math.PI / 5), 6), j);
    for (var j = 0; j < 2; j++)
      for (var i = 0; i < 10; i++)
        m.Faces.AddFace(j * 10 + i, j * 10 + (i + 1) % 10, (j + 1) * 10 + (i + 1) % 10, (j + 1) * 10 + i);
    return Doc.Objects.AddMesh(m);
  }

  /// <summary>A box of side 2 on the origin, one welded vertex per corner, faces outward.</summary>
  static Guid AddBox()
  {
    var m = new Mesh();
    foreach (var (x, y, z) in new[] { (0, 0, 0), (2, 0, 0), (2, 2, 0), (0, 2, 0), (0, 0, 2), (2, 0, 2), (2, 2, 2), (0, 2, 2) })
      m.Vertices.Add(x, y, z);
    foreach (var f in new[] { (0, 3, 2, 1), (4, 5, 6, 7), (0, 1, 5, 4), (1, 2, 6, 5), (2, 3, 7, 6), (3, 0, 4, 7) })
      m.Faces.AddFace(f.Item1, f.Item2, f.Item3, f.Item4);
    return Doc.Objects.AddMesh(m);
  }

  /// <summary>The typed reference of the mesh edge between two points.</summary>
  static string Edge(Guid id, Point3d a, Point3d b)
  {
    var m = MeshOf(id);
    int Top(Point3d p) => Enumerable.Range(0, m.TopologyVertices.Count).First(t => new Point3d(m.TopologyVertices[t]).DistanceTo(p) < 1e-6);
    return $"{id}/e{m.TopologyEdges.GetEdgeIndex(Top(a), Top(b))}";
  }
  static string Edge(Guid id, double x0, double y0, double x1, double y1) => Edge(id, new Point3d(x0, y0, 0), new Point3d(x1, y1, 0));
  /// <summary>The tube's edge k of the ring at height z, from vertex k to k+1.</summary>
  static string RingEdge(Guid id, int k, double z) =>
    Edge(id, new Point3d(Math.Round(Math.Cos(k * Math.PI / 5), 6), Math.Round(Math.Sin(k * Math.PI / 5), 6), z),
             new Point3d(Math.Round(Math.Cos((k + 1) * Math.PI / 5), 6), Math.Round(Math.Sin((k + 1) * Math.PI / 5), 6), z));
  static int[] SelectedEdges(Guid id) =>
    (Doc.Objects.FindId(id).GetSelectedSubObjects() ?? new ComponentIndex[0]).Where(c => c.ComponentIndexType == ComponentIndexType.MeshTopologyEdge).Select(c => c.Index).OrderBy(i => i).ToArray();
  static int[] EdgeIndices(params string[] refs) => refs.Select(r => int.Parse(r.Substring(r.IndexOf("/e") + 2))).OrderBy(i => i).ToArray();
  static string Edges(Guid id, params (double, double, double, double)[] ends) => string.Join(" ", ends.Select(e => Edge(id, e.Item1, e.Item2, e.Item3, e.Item4)));
  static int[] Corners(MeshFace f) => f.IsQuad ? new[] { f.A, f.B, f.C, f.D } : new[] { f.A, f.B, f.C };
  static Vector3d Normal(Mesh m, int fi) { m.FaceNormals.ComputeFaceNormals(); return m.FaceNormals[fi]; }
  /// <summary>Whether a face of the mesh has a corner at the point.</summary>
  static bool Has(Mesh m, double x, double y, double z) =>
    m.Faces.SelectMany(Corners).Any(v => new Point3d(m.Vertices[v]).DistanceTo(new Point3d(x, y, z)) < 1e-6);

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

    // An n-gon after an undone face and a new one keeps the faces before it.
    Run($"_-Append PolygonType=Triangle 5,0,0 6,0,0 5,1,0 7,0,0 8,0,0 7,1,0 Undo 5,3,0 6,3,0 5,4,0 PolygonType=Ngon {ccw} Enter Enter");
    var kept = OnlyMesh();
    Assert.True(kept.IsValid);
    Assert.Equal(2 + 3, kept.Faces.Count);
    Assert.True(Has(kept, 5, 4, 0) && Has(kept, 3, 1, 0) && !Has(kept, 8, 0, 0));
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
    var right = Edges(a, (3, 0, 3, 1), (3, 1, 3, 2), (3, 2, 3, 3));
    var left = Edges(b, (4, 0, 4, 1), (4, 1, 4, 2), (4, 2, 4, 3));
    Run($"_-Stitch {right} Enter {left} Enter 3,1,0");
    m = OnlyMesh();
    Assert.Equal(28, m.TopologyVertices.Count);
    Assert.Equal(18, m.Faces.Count);
    Assert.True(Has(m, 3, 3, 0) && !Has(m, 4, 3, 0));
    Doc.Objects.Delete(Doc.Objects.Single(), true);

    // Two chains picked at once meet half way.
    a = AddGrid(3, 3);
    b = AddGrid(3, 3, dx: 4);
    right = Edges(a, (3, 0, 3, 1), (3, 1, 3, 2), (3, 2, 3, 3));
    left = Edges(b, (4, 0, 4, 1), (4, 1, 4, 2), (4, 2, 4, 3));
    Run($"_-Stitch {right} {left} Enter Enter");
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

  [Fact]
  public void AppendNgonFollowsAutoPullNormal()
  {
    // With AutoPull the picks land on the target and the new faces turn to face as it does, whichever way they were picked.
    var target = AddGrid(3, 3, dz: 1);
    try
    {
      Run($"_-AutoPullSelect {target} Enter");
      foreach (var points in new[] { "0.5,0.5,0 2,0.5,0 2.5,1.5,0 2,2.5,0 0.5,2.5,0", "0.5,2.5,0 2,2.5,0 2.5,1.5,0 2,0.5,0 0.5,0.5,0" })
      {
        Run($"_-Append PolygonType=Ngon {points} Enter Enter");
        var m = Doc.Objects.OfType<MeshObject>().Single(o => o.Id != target).MeshGeometry;
        Assert.True(m.Vertices.All(v => v.Z == 1));
        Assert.All(Enumerable.Range(0, m.Faces.Count), fi => Assert.Equal(1, Normal(m, fi).Z, 6));
        Doc.Objects.Delete(Doc.Objects.Single(o => o.Id != target), true);
      }
    }
    finally
    {
      Run("_-SubdivideFace AutoPull=Off !");
    }
  }

  [Fact]
  public void BevelSplitsEdgeWithSegmentsSmoothnessAndShape()
  {
    // The box's top front edge (y = 0, z = 2), bevelled by 0.5 into the top and front faces.
    // The middle row of two segments: on the chord, on the curve round the corner, or at the corner itself.
    foreach (var (options, middle) in new[] {
      ("Segments=1", (Y: 0.0, Z: -1.0)),
      ("Segments=2 Smoothness=0 RetainShape=No", (Y: 0.25, Z: 1.75)),
      ("Segments=2 Smoothness=1 RetainShape=No", (Y: 0.125, Z: 1.875)),
      ("Segments=2 Smoothness=1 RetainShape=Yes", (Y: 0.0, Z: 2.0)) })
    {
      var id = AddBox();
      Run($"_-Bevel {Edge(id, new Point3d(0, 0, 2), new Point3d(2, 0, 2))} Enter {options} OffsetMode=Absolute 0.5");
      var m = MeshOf(id);
      Assert.True(m.IsValid);
      Assert.True(Has(m, 0, 0, 1.5) && Has(m, 2, 0, 1.5) && Has(m, 0, 0.5, 2) && Has(m, 2, 0.5, 2));
      Assert.Equal(middle.Z == 2, Has(m, 0, 0, 2));
      Assert.Equal(middle.Z > 0, Has(m, 0, middle.Y, middle.Z) && Has(m, 2, middle.Y, middle.Z));
      Doc.Objects.Delete(id, true);
    }

    // A naked edge has no second face to bevel into: the grid is left as it was.
    var grid = AddGrid(2, 2);
    Run($"_-Bevel {Edge(grid, 0, 0, 1, 0)} Enter OffsetMode=Absolute 0.5");
    Assert.Equal(9, MeshOf(grid).Vertices.Count);
    Assert.Equal(4, MeshOf(grid).Faces.Count);
  }

  [Fact]
  public void BridgeJoinsEqualChainsAndRejectsOthers()
  {
    var a = AddGrid(3, 3);
    var b = AddGrid(3, 3, dx: 4);
    var right = Edges(a, (3, 0, 3, 1), (3, 1, 3, 2), (3, 2, 3, 3));
    var left = Edges(b, (4, 0, 4, 1), (4, 1, 4, 2), (4, 2, 4, 3));
    // Three edges against two: rejected, nothing is added.
    Run($"_-Bridge {right} {Edge(b, 4, 0, 4, 1)} {Edge(b, 4, 1, 4, 2)} Enter");
    Assert.Equal(2, Doc.Objects.Count);

    Run($"_-Bridge {right} {left} Enter Segments=2 JoinOutput=No Enter");
    var bridge = Doc.Objects.OfType<MeshObject>().Single(o => o.Id != a && o.Id != b);
    Assert.Equal(6, bridge.MeshGeometry.Faces.Count);
    Assert.Equal(12, bridge.MeshGeometry.Vertices.Count);
    Assert.True(Has(bridge.MeshGeometry, 3.5, 0, 0) && Has(bridge.MeshGeometry, 3.5, 3, 0));
    Doc.Objects.Delete(bridge, true);

    Run($"_-Bridge {right} {left} Enter Segments=1 JoinOutput=Yes Enter");
    var joined = OnlyMesh();
    Assert.Equal(9 + 9 + 3, joined.Faces.Count);
    Assert.Equal(32, joined.TopologyVertices.Count);
  }

  [Fact]
  public void DissolveEdgeMergesFacesAndRejectsNonManifoldEdges()
  {
    var id = AddGrid(3, 3);
    var edge = Edge(id, 1, 1, 2, 1);
    Run($"_-DissolveEdge {edge} Enter");
    var m = MeshOf(id);
    Assert.True(m.IsValid);
    // The two faces either side become the one quad from (1,0) to (2,2).
    Assert.Contains(m.Faces, f => f.IsQuad && new[] { (1, 0), (2, 0), (2, 2), (1, 2) }.All(c => Corners(f).Any(v => m.Vertices[v].X == c.Item1 && m.Vertices[v].Y == c.Item2)));

    // With EdgeLoop the whole loop through the picked edge goes: the rows either side of y = 1 become one.
    var loop = AddGrid(3, 3);
    Run($"_-DissolveEdge EdgeLoop {Edge(loop, 1, 1, 2, 1)} Enter");
    Assert.Equal(6, MeshOf(loop).Faces.Count);
    Assert.False(Has(MeshOf(loop), 0, 1, 0) || Has(MeshOf(loop), 3, 1, 0));

    // Three faces on one edge: not accepted, the mesh stays as it was.
    var fin = new Mesh();
    foreach (var (x, y, z) in new[] { (0, 0, 0), (1, 0, 0), (1, 1, 0), (0, 1, 0), (1, -1, 0), (0, -1, 0), (1, 0, 1), (0, 0, 1) })
      fin.Vertices.Add(x, y, z);
    fin.Faces.AddFace(0, 1, 2, 3);
    fin.Faces.AddFace(1, 0, 5, 4);
    fin.Faces.AddFace(0, 1, 6, 7);
    var finId = Doc.Objects.AddMesh(fin);
    Run($"_-DissolveEdge {Edge(finId, 0, 0, 1, 0)} Enter");
    Assert.Equal(3, MeshOf(finId).Faces.Count);
    Assert.Equal(8, MeshOf(finId).Vertices.Count);

    // Unwelded quads round a vertex with five edges, dissolved along y = 0: the quad below the line
    // that touches neither edge stays a quad, its corner at the origin moved to (0,2).
    var fan = new Mesh();
    var rim = new[] { (2, 0), (2, 2), (0, 2), (-2, 2), (-2, 0), (-2, -2), (-1, -2), (0, -3), (1, -2), (2, -2) };
    for (var k = 0; k < 10; k += 2)
    {
      var b = fan.Vertices.Count;
      foreach (var (x, y) in new[] { (0, 0), rim[k], rim[k + 1], rim[(k + 2) % 10] }) fan.Vertices.Add(x, y, 0);
      fan.Faces.AddFace(b, b + 1, b + 2, b + 3);
    }
    var fanId = Doc.Objects.AddMesh(fan);
    Run($"_-DissolveEdge {Edge(fanId, 0, 0, 2, 0)} {Edge(fanId, 0, 0, -2, 0)} Enter");
    m = MeshOf(fanId);
    Assert.Equal(3, m.Faces.Count);
    Assert.Contains(m.Faces, f => f.IsQuad && new[] { (0, 2), (-1, -2), (0, -3), (1, -2) }.All(c => Corners(f).Any(v => m.Vertices[v].X == c.Item1 && m.Vertices[v].Y == c.Item2)));
  }

  [Fact]
  public void InsertEdgeAddsLoopsAndRings()
  {
    foreach (var (options, added) in new[] {
      ("Type=Loop Mode=Full {0} Enter OffsetMode=Absolute 0.5", new[] { (0.0, 1.5), (3.0, 1.5) }),
      ("Type=Loop Mode=Full {0} Enter OffsetMode=Absolute -0.5", new[] { (0.0, 0.5), (3.0, 0.5) }),
      ("Type=Loop Mode=Full {0} Enter BothSides=Yes OffsetMode=Absolute 0.25", new[] { (0.0, 0.75), (0.0, 1.25) }),
      ("Type=Ring Mode=Full {0} Enter OffsetMode=Absolute 0.25", new[] { (1.25, 0.0), (1.25, 3.0) }) })
    {
      var id = AddGrid(3, 3);
      Run("_-InsertEdge " + string.Format(options, Edge(id, 1, 1, 2, 1)));
      var m = MeshOf(id);
      Assert.True(m.IsValid);
      Assert.All(added, p => Assert.True(Has(m, p.Item1, p.Item2, 0)));
      Doc.Objects.Delete(id, true);
    }
  }

  [Fact]
  public void InsertEdgeRangeOnClosedLoopKeepsEverySelectedEdge()
  {
    // Picks at ring positions 0, 3, 5 and 9 leave gaps of 2, 1 and 3 edges: the range is the ring less the longest gap.
    var id = AddTube();
    var picks = new[] { 0, 3, 5, 9 }.Select(k => RingEdge(id, k, 1)).ToArray();
    Run($"_-InsertEdge Type=Loop Mode=Range {string.Join(" ", picks)} Enter !");
    Assert.Equal(EdgeIndices(new[] { 9, 0, 1, 2, 3, 4, 5 }.Select(k => RingEdge(id, k, 1)).ToArray()), SelectedEdges(id));
  }

  [Fact]
  public void InsertPointSplitsFacesAlongTheWire()
  {
    var id = AddGrid(3, 3);
    Run($"_-InsertPoint {id} 1.5,0,0 1.5,3,0 Enter");
    var m = MeshOf(id);
    Assert.True(m.IsValid);
    Assert.Equal(12, m.Faces.Count);
    Assert.Equal(20, m.Vertices.Count);
    Assert.True(Enumerable.Range(0, 4).All(y => Has(m, 1.5, y, 0)));
    Assert.All(Enumerable.Range(0, m.TopologyEdges.Count), e => Assert.InRange(m.TopologyEdges.GetConnectedFaces(e).Length, 1, 2));

    // The same wire across the grid turned by 30 degrees: every face it crosses is still split in two.
    var (cos, sin) = (Math.Cos(Math.PI / 6), Math.Sin(Math.PI / 6));
    var turned = AddGrid(3, 3);
    var tm = MeshOf(turned).DuplicateMesh();
    for (var i = 0; i < tm.Vertices.Count; i++) tm.Vertices[i] = new Point3f((float)(cos * tm.Vertices[i].X - sin * tm.Vertices[i].Y), (float)(sin * tm.Vertices[i].X + cos * tm.Vertices[i].Y), 0);
    Doc.Objects.Replace(turned, tm);
    Run($"_-InsertPoint {turned} 1.299,0.75,0 -0.201,3.348,0 Enter");
    Assert.Equal(12, MeshOf(turned).Faces.Count);

    // A dart-shaped face the wire does not reach is kept as it is.
    var dart = AddGrid(3, 3);
    var dm = MeshOf(dart).DuplicateMesh();
    dm.Vertices[5] = new Point3f(1.8f, 1.8f, 0);
    Doc.Objects.Replace(dart, dm);
    Run($"_-InsertPoint {dart} 2.5,0,0 2.5,3,0 Enter");
    Assert.Equal(12, MeshOf(dart).Faces.Count);

    // A wire cutting a corner off an arrowhead leaves a piece with a reflex corner: no face of it is turned over.
    var arrow = AddFace(new Point3d(0, 0, 0), new Point3d(4, 2, 0), new Point3d(0, 4, 0), new Point3d(2, 2, 0));
    Run($"_-InsertPoint {arrow} 1,3.5,0 1,3,0 Enter");
    m = MeshOf(arrow);
    Assert.All(Enumerable.Range(0, m.Faces.Count), fi => Assert.True(Normal(m, fi).Z > 0));
  }

  [Fact]
  public void SlideMovesEdgeAlongItsNeighbours()
  {
    var id = AddGrid(3, 3);
    Run($"_-Slide {Edge(id, 1, 1, 2, 1)} Enter OffsetMode=Absolute Smoothness=0 0.25");
    var m = MeshOf(id);
    Assert.True(Has(m, 1, 1.25, 0) && Has(m, 2, 1.25, 0) && !Has(m, 1, 1, 0));
    Assert.Equal(16, m.Vertices.Count);
  }

  [Fact]
  public void SelectionCommandsSelectLoopsRingsAndFaces()
  {
    var grid = AddGrid(3, 3);
    // An open loop across the grid, and the ring of edges parallel to the picked one.
    Run($"_-SelEdgeLoop {Edge(grid, 1, 1, 2, 1)} Enter");
    Assert.Equal(EdgeIndices(Edge(grid, 0, 1, 1, 1), Edge(grid, 1, 1, 2, 1), Edge(grid, 2, 1, 3, 1)), SelectedEdges(grid));
    Run("SelNone");
    Run($"_-SelEdgeRing {Edge(grid, 1, 1, 2, 1)} Enter");
    Assert.Equal(EdgeIndices(Edge(grid, 1, 0, 2, 0), Edge(grid, 1, 1, 2, 1), Edge(grid, 1, 2, 2, 2), Edge(grid, 1, 3, 2, 3)), SelectedEdges(grid));
    Run("SelNone");
    Run($"_-SelFaceLoop {Edge(grid, 1, 1, 2, 1)} Enter");
    Assert.Equal(new[] { 1, 4, 7 }, Doc.Objects.FindId(grid).GetSelectedSubObjects().Where(c => c.ComponentIndexType == ComponentIndexType.MeshFace).Select(c => c.Index).OrderBy(i => i));
    Run("SelNone");

    // A closed loop goes all round the tube.
    var tube = AddTube();
    Run($"_-SelEdgeLoop {RingEdge(tube, 0, 1)} Enter");
    Assert.Equal(EdgeIndices(Enumerable.Range(0, 10).Select(k => RingEdge(tube, k, 1)).ToArray()), SelectedEdges(tube));
    Run("SelNone");

    // Nested in another command's pick, the loop is handed to it: the grid's bottom edge loop is extruded.
    Run($"_-Extrude 'SelEdgeLoop {Edge(grid, 0, 0, 1, 0)} Enter Enter Basis=WCS Direction=Free 1");
    var m = MeshOf(grid);
    Assert.Equal(9 + 3, m.Faces.Count);
    Assert.True(Enumerable.Range(0, 4).All(x => Has(m, x, 0, 1)));
  }
}
