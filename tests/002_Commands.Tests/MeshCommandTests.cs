/*
 * Runs the plug-in's mesh commands as scripts against the shared document and checks the geometry,
 * selections and printed reports they leave behind. Run, Printed and Doc come from CommandsTests.
 * Judging by their use here, Run yields the objects a command added and Printed yields the
 * command-line text. The static helpers build the input meshes: Grid makes flat quad grids,
 * TwoQuads pairs a warped quad with a flat one, and DeviationScene makes a mesh with points above
 * it. Dialog variants attach a handler to EtoPlatform.ModalShowing that plays the user. They
 * detach it in finally so that later modal dialogs are not answered by it.
 */
using System;
using System.Linq;
using Eto.Forms;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Runtime;
using Rhino.UI.Controls;
using Xunit;
using static CommandsTests;

public class MeshCommandTests
{
  /// <summary>
  /// xUnit builds a new instance for every test, so this runs before each one. Clearing the
  /// selection stops objects left selected by earlier tests from being taken as preselected input.
  /// </summary>
  public MeshCommandTests()
  {
    Doc.Objects.UnselectAll();
  }

  /// <summary>
  /// Builds count by count unit quads spanning 0..count in x and y at height z, with (count+1)²
  /// vertices. For example, Grid(2) has 4 faces and 9 vertices. Its X and Y axes give the plane a
  /// +Z normal.
  /// </summary>
  static Mesh Grid(int count, double z = 0) =>
    Mesh.CreateFromPlane(new Plane(new Point3d(0, 0, z), Vector3d.XAxis, Vector3d.YAxis), new Interval(0, count), new Interval(0, count), count, count);

  /// <summary>
  /// FindId gives null for a deleted object, so this throws on the Geometry access if the id is
  /// gone. The cast fails if the object is not a mesh.
  /// </summary>
  static Mesh MeshOf(Guid id) => (Mesh)Doc.Objects.FindId(id).Geometry;

  [Fact]
  public void OffsetMeshScriptedGoesAgainstTheNormalsOrMakesASolidAndDeletesTheInput()
  {
    var id = Doc.Objects.AddMesh(Grid(2));
    // The two picked points set the distance to 2. Vertices landing at z -2 show the offset went
    // opposite the grid's +Z normals.
    var offset = (Mesh)Run($"_-OffsetMesh {id} Enter PickOffsetDistance 0,0,0 0,0,2 Solid=No BothSides=No DeleteInput=No Enter").Single().Geometry;
    Assert.Equal(4, offset.Faces.Count);
    Assert.All(offset.Vertices, v => Assert.Equal(-2, v.Z, 6));

    // Solid on both sides: a shell at -1 closed to one at +1 by a wall along the 8 naked edges.
    var solid = (Mesh)Run($"_-OffsetMesh {id} Enter 1 Solid=Yes BothSides=Yes DeleteInput=Yes Enter").Single().Geometry;
    // 4 faces on each shell plus 8 wall quads, one per naked edge of the 2 by 2 grid, make 16.
    Assert.Equal(16, solid.Faces.Count);
    // Rounding to 6 places absorbs floating-point noise before Distinct, so each shell collapses
    // to a single height.
    Assert.Equal(new[] { -1.0, 1.0 }, solid.Vertices.Select(v => Math.Round(v.Z, 6)).Distinct().OrderBy(z => z));
    // DeleteInput=Yes removed the source mesh.
    Assert.Null(Doc.Objects.FindId(id));

    // A zero distance makes nothing and fails.
    var other = Doc.Objects.AddMesh(Grid(1));
    // Grid(1) gives a fresh input because the first mesh was deleted above.
    Assert.Empty(Run($"_-OffsetMesh {other} Enter 0 Enter"));
  }

  [Fact]
  public void OffsetMeshDialogFlipsTowardsTheNormalsAndCancelAddsNothing()
  {
    var id = Doc.Objects.AddMesh(Grid(1));
    // The handler stands in for the user. It sets the first stepper to a distance of 3 and clears
    // every check box. UpdateBindings with Source pushes those control values into their bound
    // model before the buttons are pressed. It then flips and confirms with the default button.
    Action<Window> user = w =>
    {
      var content = (Panel)((Rhino.UI.Forms.CommandDialog)w).Content;
      content.Children.OfType<NumericStepper>().First().Value = 3;
      foreach (var box in content.Children.OfType<CheckBox>()) box.Checked = false;
      w.UpdateBindings(BindingUpdateMode.Source);
      content.Children.OfType<Button>().Single(b => b.Text == "Flip all").PerformClick();
      ((Dialog)w).DefaultButton.PerformClick();
    };
    // The handler must be detached even if Run throws, or it would answer modal dialogs in later
    // tests.
    EtoPlatform.ModalShowing += user;
    Mesh offset;
    try { offset = (Mesh)Run($"_OffsetMesh {id} Enter").Single().Geometry; }
    finally { EtoPlatform.ModalShowing -= user; }
    // The distance of 3 lands on the +Z side, towards the normals, because of Flip all.
    Assert.All(offset.Vertices, v => Assert.Equal(3, v.Z, 6));

    // No handler is attached this time, so the dialog is not confirmed. The test expects no new
    // object and the input kept.
    Assert.Empty(Run($"_OffsetMesh {id} Enter"));
    Assert.NotNull(Doc.Objects.FindId(id));
  }

  [Fact]
  public void ExtractMeshPartTakesOrCopiesTheConnectedPieceAndSelMeshPartSelectsIt()
  {
    // The mesh has two disjoint pieces: the 2 by 2 grid at z 0 holds faces 0 to 3, and the
    // appended 1 by 1 grid at z 5 is face 4.
    var mesh = Grid(2);
    mesh.Append(Grid(1, 5));
    var id = Doc.Objects.AddMesh(mesh);

    // The /f4 suffix picks face 4 as a subobject, so the connected piece is the lone quad at z 5.
    var part = (Mesh)Run($"_-ExtractMeshPart Copy=No {id}/f4 Enter").Single().Geometry;
    Assert.Single(part.Faces);
    Assert.All(part.Vertices, v => Assert.Equal(5, v.Z));
    Assert.Equal(4, MeshOf(id).Faces.Count);
    // 9 vertices remain, so the 4 vertices of the moved piece left the source along with its face.
    Assert.Equal(9, MeshOf(id).Vertices.Count);

    // Face 1 lies in the 2 by 2 piece, so all 4 of its faces are copied and the source keeps them.
    var copy = (Mesh)Run($"_-ExtractMeshPart Copy=Yes {id}/f1 Enter").Single().Geometry;
    Assert.Equal(4, copy.Faces.Count);
    Assert.Equal(4, MeshOf(id).Faces.Count);

    // Extracting the whole mesh leaves nothing behind.
    Run($"_-ExtractMeshPart Copy=No {id}/f0 Enter");
    Assert.Null(Doc.Objects.FindId(id));

    // Order reversed from above: face 0 is the lone quad and faces 1 to 4 are the grid at z 5.
    // Picking face 2 must select only faces 1 to 4.
    var two = Grid(1);
    two.Append(Grid(2, 5));
    var sel = Doc.Objects.AddMesh(two);
    // SelMeshPart adds no object, so Run yields nothing. The selection is read back as subobject
    // face indices.
    Assert.Empty(Run($"_-SelMeshPart {sel}/f2 Enter"));
    Assert.Equal(new[] { 1, 2, 3, 4 }, Doc.Objects.FindId(sel).GetSelectedSubObjects().Select(c => c.Index).OrderBy(i => i));
  }

  /// <summary>A quad lifted 0.5 at one corner beside a flat one; the lifted quad's diagonal A-C is the shorter.</summary>
  static Guid TwoQuads()
  {
    // Grid(1) supplies vertices 0 to 3, which are left unused once face 0 is re-pointed at the
    // added vertices 4 to 7. In that order they are A, B, C and D, with B lifted. The appended
    // flat grid at z 3 becomes face 1.
    var mesh = Grid(1);
    mesh.Vertices.Add(2, 0, 0);
    mesh.Vertices.Add(2, 1, 0.5);
    mesh.Vertices.Add(0, 1, 0);
    mesh.Vertices.Add(0, 0, 0);
    mesh.Faces.SetFace(0, 4, 5, 6, 7);
    mesh.Append(Grid(1, 3));
    return Doc.Objects.AddMesh(mesh);
  }

  [Fact]
  public void TriangulateNonPlanarQuadsSplitsTheQuadsOutOfPlaneBeyondTheCriterion()
  {
    var id = TwoQuads();
    // A Distance of 0.1 is below the lifted quad's out-of-plane distance, so only that quad
    // splits.
    Assert.Contains("Triangulated 1 quads.", Printed($"_-TriangulateNonPlanarQuads {id} SelectBy=Distance Distance=0.1 SplitMethod=ShortestDiagonal Enter"));
    var mesh = MeshOf(id);
    // 3 faces are the untouched flat quad plus the two triangles from the split.
    Assert.Equal(3, mesh.Faces.Count);
    Assert.Single(mesh.Faces, f => f.IsQuad);
    // The diagonal from (2,0,0) to (0,1,0) is the shorter one.
    Assert.Equal(2, mesh.Faces.Count(f => f.IsTriangle && new[] { f.A, f.B, f.C }.Contains(4) && new[] { f.A, f.B, f.C }.Contains(6)));
  }

  [Fact]
  public void TriangulateNonPlanarQuadsCriteriaSplitMethodsAndCancel()
  {
    // Beyond the quad's out-of-plane distance nothing is split; cancelling keeps the mesh and the settings.
    var id = TwoQuads();
    // At 0.3 the quad is not beyond the criterion, so the face count stays at 2.
    Run($"_-TriangulateNonPlanarQuads {id} SelectBy=Distance Distance=0.3 Enter");
    Assert.Equal(2, MeshOf(id).Faces.Count);
    // The trailing ! cancels. Angle=1 would otherwise have split the quad, so the unchanged count
    // shows that nothing ran.
    Run($"_-TriangulateNonPlanarQuads {id} SelectBy=Angle Angle=1 !");
    Assert.Equal(2, MeshOf(id).Faces.Count);
    // Enter alone reuses the remembered settings. These are still Distance 0.3 from before the
    // cancelled run, which proves the cancel did not store Angle=1.
    Run($"_-TriangulateNonPlanarQuads {id} Enter");
    Assert.Equal(2, MeshOf(id).Faces.Count);

    // Both criteria must hold: the quad folds by about 29 degrees.
    Run($"_-TriangulateNonPlanarQuads {id} SelectBy=Both Distance=0.1 Angle=30 Enter");
    Assert.Equal(2, MeshOf(id).Faces.Count);
    // An Angle of 20 is under the roughly 29-degree fold and 0.1 is under the distance, so both
    // hold. LongestDiagonal cuts along B-D, vertices 5 and 7, instead of A-C.
    Run($"_-TriangulateNonPlanarQuads {id} SelectBy=Both Distance=0.1 Angle=20 SplitMethod=LongestDiagonal Enter");
    var mesh = MeshOf(id);
    Assert.Equal(3, mesh.Faces.Count);
    Assert.Equal(2, mesh.Faces.Count(f => f.IsTriangle && new[] { f.A, f.B, f.C }.Contains(5) && new[] { f.A, f.B, f.C }.Contains(7)));

    // Select Quad measures a picked quad, in place of the distance 0.1 kept from the last run: its own
    // distance is not beyond itself.
    var other = TwoQuads();
    // SelectQuad takes face 0 of the new mesh as the quad to measure.
    Run($"_-TriangulateNonPlanarQuads {other} SelectBy=Distance SelectQuad {other}/f0 Enter");
    Assert.Equal(2, MeshOf(other).Faces.Count);
  }

  [Fact]
  public void TriangulateNonPlanarQuadsDialogMeasuresAPickedQuadByTheCheckedCriterion()
  {
    var id = TwoQuads();
    // All radios are cleared before Angle is checked, so exactly one criterion is set. Select Quad
    // then takes its pick from the script.
    Action<Window> user = w =>
    {
      var content = (Panel)((Rhino.UI.Forms.CommandDialog)w).Content;
      var radios = content.Children.OfType<RadioButton>().ToList();
      radios.ForEach(r => r.Checked = false);
      radios.Single(r => r.Text == "Angle").Checked = true;
      // The lifted quad's own angle becomes the criterion, so it is not beyond it.
      content.Children.OfType<Button>().Single(b => b.Text == "Select Quad").PerformClick();
      ((Dialog)w).DefaultButton.PerformClick();
    };
    EtoPlatform.ModalShowing += user;
    // The first id selects the mesh. The /f0 token answers the Select Quad pick made inside the
    // dialog.
    try { RhinoApp.RunScript($"_TriangulateNonPlanarQuads {id} {id}/f0", false); }
    finally { EtoPlatform.ModalShowing -= user; }
    Assert.Equal(2, MeshOf(id).Faces.Count);
  }

  [Fact]
  public void TestMeshSphereMakesTheStyleAtTheRadiusAndRemembersIt()
  {
    var center = new Point3d(1, 2, 3);
    // The center is 1,2,3 and the second point is 1.5 above it, giving a radius of 1.5. A cube
    // with each of its 6 faces split into 4 gives 24 quads.
    var quads = (Mesh)Run("_TestMeshSphere Style=Quads Subdivisions=1 1,2,3 1,2,4.5").Single().Geometry;
    Assert.Equal(24, quads.Faces.Count);
    Assert.All(quads.Faces, f => Assert.True(f.IsQuad));
    Assert.All(quads.Vertices, v => Assert.Equal(1.5, center.DistanceTo(new Point3d(v)), 5));

    // Enter keeps the remembered radius of 1.5. An icosahedron's 20 triangles split once into 4
    // each give 80.
    var ico = (Mesh)Run("_TestMeshSphere Style=Triangles Subdivisions=1 0,0,0 Enter").Single().Geometry;
    Assert.Equal(80, ico.Faces.Count);
    Assert.All(ico.Vertices, v => Assert.Equal(1.5, new Point3d(v).DistanceTo(Point3d.Origin), 5));

    // 4 vertical by 6 around gives 24 faces. The radius typed as -3 still gives a top at z 3.
    var uv = (Mesh)Run("_TestMeshSphere Style=UV VerticalFaces=4 AroundFaces=6 0,0,0 -3").Single().Geometry;
    Assert.Equal(24, uv.Faces.Count);
    Assert.Equal(3, uv.GetBoundingBox(true).Max.Z, 5);
    // Cancelling at the radius prompt adds no sphere.
    Assert.Empty(Run("_TestMeshSphere 0,0,0 !"));
  }

  [Fact]
  public void TestInsertMeshEdgeSplitsAQuadAndRefusesATriangle()
  {
    var id = Doc.Objects.AddMesh(Grid(2));
    // Quad face 1 becomes two triangles, so the face count goes from 4 to 5, 2 of them triangles.
    Assert.Contains("Got a quad face", Printed($"_TestInsertMeshEdge {id}/f1"));
    var mesh = MeshOf(id);
    Assert.Equal(5, mesh.Faces.Count);
    Assert.Equal(2, mesh.Faces.Count(f => f.IsTriangle));

    // After the split, face 4 is a triangle, so the command refuses it and the count stays 5.
    var printed = Printed($"_TestInsertMeshEdge {id}/f4");
    Assert.Contains("Got a tri face", printed);
    Assert.Equal(5, MeshOf(id).Faces.Count);
  }

  [Fact]
  public void TestTalvetoUnifiesTheFacesThatRunAgainstTheRest()
  {
    var mesh = Grid(2);
    // Reversing face 3 makes it the one face against the +Z orientation of the others.
    mesh.Faces[3] = mesh.Faces[3].Flip();
    var id = Doc.Objects.AddMesh(mesh);
    Assert.Contains("Reversed the orientation of 1 faces.", Printed($"_TestTalveto_UMN {id}"));
    mesh = MeshOf(id);
    // Face normals are recomputed from the stored mesh so they reflect the unified orientation.
    mesh.FaceNormals.ComputeFaceNormals();
    Assert.All(mesh.FaceNormals, n => Assert.Equal(1, n.Z, 6));

    var before = Doc.Objects.FindId(id);
    Assert.Contains("already oriented in the same direction", Printed($"_TestTalveto_UMN {id}"));
    // The same RhinoObject instance shows the object was not replaced when nothing needed
    // reversing.
    Assert.Same(before, Doc.Objects.FindId(id));
  }

  [Fact]
  public void TestMeshPatchFillsAPolylineAndACancelledPickAddsNothing()
  {
    var square = Doc.Objects.AddPolyline(new[] { new Point3d(0, 0, 0), new Point3d(4, 0, 0), new Point3d(4, 4, 0), new Point3d(0, 4, 0), new Point3d(0, 0, 0) });
    // The closed square with 4 distinct corners fills as 2 triangles on those 4 vertices.
    var patch = (Mesh)Run($"_TestRhinoCommonMeshPatch {square}").Single().Geometry;
    Assert.Equal(2, patch.Faces.Count);
    Assert.Equal(4, patch.Vertices.Count);
    // The polyline may still be selected, and it would then be taken as preselected input.
    // Clearing the selection makes the command prompt, so ! can cancel the pick.
    Doc.Objects.UnselectAll();
    Assert.Empty(Run("_TestRhinoCommonMeshPatch !"));
  }

  /// <summary>A 10 by 10 mesh at z 0 and points 0.05, 0.5, 2 and 20 above it, and one off its side.</summary>
  static (Guid Mesh, Guid[] Points) DeviationScene()
  {
    // Every point sits at x 5, y 5 over the mesh's middle. The extra point at x 15 lies beyond the
    // mesh's 0..10 x extent.
    var mesh = Doc.Objects.AddMesh(Grid(10));
    var points = new[] { 0.05, 0.5, 2, 20 }.Select(z => Doc.Objects.AddPoint(new Point3d(5, 5, z))).ToList();
    points.Add(Doc.Objects.AddPoint(new Point3d(15, 5, 1)));
    return (mesh, points.ToArray());
  }

  [Fact]
  public void PointDeviationScriptedReportsTheCountedDistancesAndMakesHairsPermanent()
  {
    var (mesh, points) = DeviationScene();
    // A GoodPoint of 0.1, a BadPoint of 1 and an Ignore of 10 set the colour bands and the cutoff.
    // With HairScale at 2, each hair is twice its point's distance.
    var script = $"_-PointDeviation {string.Join(" ", points)} Enter {mesh} Enter Deviations GoodPoint=0.1 BadPoint=1 Ignore=10 Enter " +
      "ProximityAngle=10 HairScale=2 MakeHairPermanent=Yes Enter";
    var before = Doc.Objects.Count();
    var printed = Printed(script);
    // 20 is ignored and the point off the side meets the mesh at its edge, beyond the proximity angle.
    Assert.Contains("Point count: 3, Mean distance: 0.850, Median distance: 0.500, Standard deviation: 0.834", printed);
    // The objects past the earlier count are the permanent hairs.
    var hairs = Doc.Objects.Skip(before).Select(o => (Curve)o.Geometry).ToList();
    // 0.05, 0.5 and 2 doubled by HairScale give 0.1, 1 and 4.
    Assert.Equal(new[] { 0.1, 1, 4 }, hairs.Select(c => Math.Round(c.GetLength(), 6)));
    // The last hair belongs to distance 2, which exceeds the BadPoint of 1 and is drawn red.
    Assert.Equal(System.Drawing.Color.Red.ToArgb(), Doc.Objects.Last().Attributes.ObjectColor.ToArgb());

    // Cancelled at the options, nothing is reported or added.
    before = Doc.Objects.Count();
    printed = Printed($"_-PointDeviation {points[0]} Enter {mesh} Enter !");
    Assert.DoesNotContain("Point count", printed);
    Assert.Equal(before, Doc.Objects.Count());
  }

  [Fact]
  public void PointDeviationPanelShowsTheStatisticsAndAppliesEditedDistances()
  {
    var (mesh, points) = DeviationScene();
    // Only the first three points, with distances 0.05, 0.5 and 2, are sent.
    Run($"_PointDeviation {string.Join(" ", points.Take(3))} Enter {mesh} Enter");
    // The panel is looked up by the document's runtime serial number.
    var panel = Commands.Commands.PointDeviationCommand.PointDeviationPanel.FromDocument(Doc.RuntimeSerialNumber);
    var labels = panel.Children.OfType<Label>().Select(l => l.Text).ToList();
    // Each caption label is followed by the label holding its value.
    string After(string label) => labels[labels.IndexOf(label) + 1];
    Assert.Equal("3", After("Point count:"));
    Assert.Equal("0.850", After("Mean distance:"));

    // The ignore distance edited in the panel applies at once: 2 is no longer counted.
    panel.Children.OfType<NumericUpDownWithUnitParsing>().First().CommitValue(1);
    labels = panel.Children.OfType<Label>().Select(l => l.Text).ToList();
    Assert.Equal("2", After("Point count:"));
    // With the ignore distance at 1, the counted distances are 0.05 and 0.5, so the mean is 0.55/2
    // = 0.275.
    Assert.Equal("0.275", After("Mean distance:"));

    // End finishes the test and clears the panel.
    panel.OnPushButton();
    labels = panel.Children.OfType<Label>().Select(l => l.Text).ToList();
    Assert.Equal("", After("Point count:"));
  }

  static ObjRef[] Refs(params Guid[] ids) => ids.Select(id => new ObjRef(id)).ToArray();

  [Fact]
  public void MeshCheckReportsGoodAndBadMeshesAndCountsTheirProblems()
  {
    // One division per side gives a closed six-quad box, the good mesh.
    var box = Doc.Objects.AddMesh(Mesh.CreateFromBox(new BoundingBox(Point3d.Origin, new Point3d(1, 2, 3)), 1, 1, 1));
    var bad = Grid(2);
    // Adding face 0 again gives 5 faces on 9 vertices.
    bad.Faces.AddFace(bad.Faces[0]);
    var bad_id = Doc.Objects.AddMesh(bad);
    var point = Doc.Objects.AddPoint(Point3d.Origin);
    var output = new Commands.Models.CRhCheckMeshOutput();
    // The point is passed among the meshes to reach the not-a-mesh branch. Output is passed by ref
    // so it collects totals across every object.
    Assert.True(Commands.Commands.MeshRepairTools.RhCheckMesh(Refs(box, bad_id, point), out var log, ref output));
    var text = log.ToString();
    Assert.Contains("This is a good mesh.", text);
    Assert.Contains("This is a bad mesh.", text);
    Assert.Contains("Mesh has 1 duplicate face.", text);
    // The repeated face doubles two naked edges and makes two inner edges non-manifold.
    Assert.Contains("Mesh has 2 non manifold edges.", text);
    // The 8 boundary edges of the grid minus the 2 on face 0, which are now used twice, leave 6
    // naked edges.
    Assert.Contains("Mesh has 6 naked edges.", text);
    Assert.Contains("Skipping face direction check", text);
    Assert.Contains("Object is not a mesh.", text);

    // The box contributes nothing, so the totals match the bad mesh's counts alone.
    var totals = Commands.Commands.MeshRepairTools.CheckStoredMesh(Refs(box, bad_id), "");
    Assert.Equal((1, 2, 6), (totals.TotalDuplicateFaceCt, totals.TotalNonManifoldEdgeCt, totals.TotalNakedEdgeCt));

    // The abbreviated check writes only the validity and the description.
    output = new Commands.Models.CRhCheckMeshOutput { AbbreviatedVersion = true };
    // This returns false with only the bad mesh, while above it returned true with the good box
    // included.
    Assert.False(Commands.Commands.MeshRepairTools.RhCheckMesh(Refs(bad_id), out log, ref output));
    Assert.DoesNotContain("bad mesh", log.ToString());
    Assert.Contains("Open mesh: 9 vertices, 5 faces", log.ToString());
  }

  [Fact]
  public void MeshCheckAddsUpTheClashingFacesOfEveryMesh()
  {
    // Two triangles, one standing through the other.
    Guid Crossing(double x)
    {
      // Vertices 0 to 2 form a flat triangle at z 0. Vertices 3 to 5 form an upright one in the
      // plane y 0.5 that runs from z -1 to z 1 through the first. The two share no vertex, so each
      // mesh holds 2 disjoint pieces.
      var mesh = new Mesh();
      foreach (var p in new[] { new Point3d(x, 0, 0), new Point3d(x + 2, 0, 0), new Point3d(x, 2, 0), new Point3d(x + 0.5, 0.5, -1), new Point3d(x + 0.5, 0.5, 1), new Point3d(x + 1.5, 0.5, 0) })
        mesh.Vertices.Add(p);
      mesh.Faces.AddFace(0, 1, 2);
      mesh.Faces.AddFace(3, 5, 4);
      return Doc.Objects.AddMesh(mesh);
    }
    var output = new Commands.Models.CRhCheckMeshOutput();
    // The second mesh is offset by 10 in x so the two meshes do not touch each other.
    Commands.Commands.MeshRepairTools.RhCheckMesh(Refs(Crossing(0), Crossing(10)), out var log, ref output);
    Assert.Contains("Mesh has 1 pair of face that intersect each other.", log.ToString());
    // One clashing pair in each of the two meshes totals 2. Two disjoint pieces in each give 4.
    Assert.Equal(2, output.TotalClashingPairsCt);
    Assert.Equal(4, output.TotalDisjointMeshCt);
  }
}
