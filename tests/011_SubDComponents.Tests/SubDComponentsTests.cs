using System;
using System.IO;
using System.Linq;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using QuadRemeshComponents;
using Rhino;
using Rhino.Geometry;
using Rhino.Runtime;
using Xunit;

public class SubDComponentsTests
{
  static SubDComponentsTests()
  {
    StandInHost.LoadPlugIn(typeof(ComponentHostPlugIn).Assembly);
    ComponentHostPlugIn.LoadLibrary(typeof(SubDComponents.SubDBox).Assembly);
  }

  // Each test starts from an empty document.
  public SubDComponentsTests()
  {
    // ToList copies the objects first so the loop does not delete from the collection it is
    // enumerating.
    foreach (var o in Doc.Objects.ToList()) Doc.Objects.Delete(o, true);
  }

  static RhinoDoc Doc => RhinoDoc.ActiveDoc;
  /// <summary>
  /// The last object in the Grasshopper document is the component that the latest script solved.
  /// </summary>
  static GH_Component Last => (GH_Component)ComponentHostPlugIn.Document.Objects.Last();
  /// <summary>
  /// AllData(true) skips null entries across all branches.
  /// </summary>
  static string[] Output(int index) => Last.Params.Output[index].VolatileData.AllData(true).Select(g => g.ToString()).ToArray();
  static string Warnings => string.Join("\n", Last.RuntimeMessages(GH_RuntimeMessageLevel.Warning));

  static string Printed(string script)
  {
    // Console.Out is swapped for a writer and restored in finally, even if the script throws.
    var old = Console.Out;
    var text = new StringWriter();
    Console.SetOut(text);
    try { RhinoApp.RunScript(script, false); }
    finally { Console.SetOut(old); }
    return text.ToString();
  }

  /// <summary>The one selected object (the last output added), or the object given, selected alone.</summary>
  static T Pick<T>(Guid id = default) where T : GeometryBase
  {
    if (id != Guid.Empty) { Doc.Objects.UnselectAll(); Doc.Objects.FindId(id).Select(true); }
    // Single throws when no object or more than one is selected, so a solve that added nothing
    // fails here.
    return (T)Doc.Objects.Single(o => o.IsSelected(false) > 0).Geometry;
  }

  [Fact]
  public void SubDFromMeshAndBackKeepsTheControlNet()
  {
    // Two quads side by side, each with its own vertices: unwelded along the edge they share.
    var mesh = new Mesh();
    // Points (1,0) and (1,1) are added twice, as indices 1 and 4 and indices 2 and 7, giving 8
    // vertices and leaving the shared edge unwelded.
    foreach (var (x, y) in new[] { (0, 0), (1, 0), (1, 1), (0, 1), (1, 0), (2, 0), (2, 1), (1, 1) }) mesh.Vertices.Add(x, y, 0);
    mesh.Faces.AddFace(0, 1, 2, 3);
    mesh.Faces.AddFace(4, 5, 6, 7);
    var mesh_id = Doc.Objects.AddMesh(mesh);

    Pick<Mesh>(mesh_id);
    RhinoApp.RunScript("_-SolveComponent SubDMesh Enter Enter Enter", false);
    var subd = Pick<SubD>();
    // The duplicates are joined: 6 vertices, 7 edges and 2 faces, with only the shared edge
    // smooth.
    Assert.Equal((6, 7, 2), (subd.Vertices.Count, subd.Edges.Count, subd.Faces.Count));
    Assert.Equal(1, subd.Edges.Count(e => e.Tag == SubDEdgeTag.Smooth));

    // Asks for density 9; the warning says it was capped at 6.
    RhinoApp.RunScript("_-SolveComponent MeshSubD 9", false);
    Assert.Contains("capped at a density of 6", Warnings);
    var back = Pick<Mesh>();
    // Converting back gives the control net again: 6 vertices and 2 faces.
    Assert.Equal((6, 2), (back.Vertices.Count, back.Faces.Count));

    // Creases at mesh creases: the unwelded shared edge too; an unknown option warns and creases nothing inside.
    Pick<Mesh>(mesh_id);
    RhinoApp.RunScript("_-SolveComponent SubDMesh 2 Enter Enter", false);
    Assert.Equal(0, Pick<SubD>().Edges.Count(e => e.Tag == SubDEdgeTag.Smooth));
    Pick<Mesh>(mesh_id);
    RhinoApp.RunScript("_-SolveComponent SubDMesh 7 Enter Enter", false);
    Assert.Contains("Invalid crease option", Warnings);
    Assert.Equal(1, Pick<SubD>().Edges.Count(e => e.Tag == SubDEdgeTag.Smooth));
  }

  [Fact]
  public void SubDBoxAndItsParts()
  {
    // Corners (0,0,0) and (2,4,6) with density 0 warn, yet still give the plain box of 8 vertices,
    // 12 edges and 6 faces.
    RhinoApp.RunScript("_-SolveComponent SubDBox 0,0,0,2,4,6 0 No", false);
    Assert.Contains("Box density must be one or higher", Warnings);
    Assert.Equal(new[] { "SubD (8 vertices, 12 edges, 6 faces)" }, Output(0));

    RhinoApp.RunScript("_-SolveComponent SubDBox 0,0,0,2,4,6 2 Yes", false);
    var box = Doc.Objects.Single(o => o.IsSelected(false) > 0).Id;
    // Density 2 splits each of the 6 faces into 4: 24 faces, 48 edges and 26 vertices (26 - 48 +
    // 24 = 2).
    Assert.Equal(new[] { "SubD (26 vertices, 48 edges, 24 faces)" }, Output(0));

    // The creases are the box's own edges, two segments each.
    RhinoApp.RunScript("_-SolveComponent SubDEdges", false);
    // 12 box edges split in two make 24 crease edges; output 3 numbers all 48 edges from 1.
    Assert.Equal(24, Output(2).Count(t => t == "Crease"));
    Assert.Equal(48, Output(1).Length);
    Assert.Equal(Enumerable.Range(1, 48).Select(i => i.ToString()), Output(3));

    Pick<SubD>(box);
    RhinoApp.RunScript("_-SolveComponent SubDFaces", false);
    // Every face reports 4 in output 1, and the first entry of output 3 lists 4 items.
    Assert.All(Output(1), c => Assert.Equal("4", c));
    Assert.Equal(24, Output(0).Distinct().Count());
    Assert.Equal(4, Output(3)[0].Split(',').Length);

    Pick<SubD>(box);
    RhinoApp.RunScript("_-SolveComponent SubDVerts", false);
    Assert.Equal(26, Output(0).Length);
    Assert.Equal("26", Output(1).Last());

    Pick<SubD>(box);
    RhinoApp.RunScript("_-SolveComponent SubDPoly", false);
    Assert.Equal(new[] { "Mesh (26 vertices, 24 faces)" }, Output(0));
  }

  [Fact]
  public void QuadmeshSettingsCastFromCountsAndSettingsAndRoundTrip()
  {
    // Made by its nickname, the parameter takes a typed count as its data, and refuses zero.
    Assert.Contains("QMS (Quadmesh Settings): Target:250,", Printed("_-SolveComponent QMS 250"));
    Assert.Contains("Quadmesh Settings (QMS) takes no 0", Printed("_-SolveComponent QMS 0"));

    var param = new QuadRemeshSettingsParameter();
    var settings = new QuadRemeshParameters { TargetQuadCount = 10, AdaptiveSize = 25, GuideCurveInfluence = 2, SymmetryAxis = QuadRemeshSymmetryAxis.X | QuadRemeshSymmetryAxis.Z };
    param.SetPersistentData(settings);
    var goo = param.PersistentData.AllData(true).Single();
    // Same checks that the goo wraps the very instance that was set, not a copy.
    Assert.Same(settings, goo.Value);
    // The text shows target, size and adaptive only; guide influence and symmetry are not shown.
    Assert.Equal("Target:10, Size:25%, Adaptive:No", goo.ToString());

    var chunk = new GH_LooseChunk("settings");
    Assert.True(goo.Write(chunk));
    var read = new GH_LooseChunk("");
    // The chunk is round-tripped through binary bytes before reading.
    read.Deserialize_Binary(chunk.Serialize_Binary());
    var copy = new QuadRemeshSettingsGoo(new QuadRemeshParameters());
    Assert.True(copy.Read(read));
    Assert.Equal((10, 25.0, 2, QuadRemeshSymmetryAxis.X | QuadRemeshSymmetryAxis.Z),
      (copy.Value.TargetQuadCount, copy.Value.AdaptiveSize, copy.Value.GuideCurveInfluence, copy.Value.SymmetryAxis));
    Assert.True(copy.IsValid);

    chunk = new GH_LooseChunk("settings");
    // An empty goo still writes a chunk; reading it sets Value to null and makes the copy invalid.
    new QuadRemeshSettingsGoo().Write(chunk);
    copy.Read(chunk);
    Assert.Null(copy.Value);
    Assert.False(copy.IsValid);
  }
}
