/*
 * Runs the QuadRemesh command, both scripted and through its dialog, on a 4 by 3 quad, and checks
 * the added meshes, the printed report and the saved settings. The static constructor loads the
 * plug-in once; the instance constructor clears the document and turns sizing by quad count back
 * on, because the dialog test saves edge-length sizing. Run calls RunScript with echo on and
 * captures the console, and Added returns the single object that is not the source quad.
 */
using System;
using System.IO;
using System.Linq;
using Eto.Forms;
using QuadRemesh;
using QuadRemesh.UI;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Runtime;
using Rhino.UI.Controls;
using Xunit;

public class QuadRemeshTests
{
  static QuadRemeshTests()
  {
    StandInHost.LoadPlugIn(typeof(QuadRemeshPlugIn).Assembly);
  }

  // Each test starts from an empty document, sizing by quad count (the dialog test saves edge length sizing).
  public QuadRemeshTests()
  {
    foreach (var o in Doc.Objects.ToList()) Doc.Objects.Delete(o, true);
    QuadRemeshCmd.Instance.Settings.SetBool("QRE_EnableTargetQuadCount", true);
  }

  static RhinoDoc Doc => RhinoDoc.ActiveDoc;

  /// <summary>A 4 by 3 quad in the XY plane (area 12), or one of that shape scaled.</summary>
  static Guid AddQuad(double scale = 1)
  {
    var m = new Mesh();
    // Each point is multiplied by scale, so AddQuad(0.5) gives a 2 by 1.5 quad.
    foreach (var p in new[] { new Point3d(0, 0, 0), new Point3d(4, 0, 0), new Point3d(4, 3, 0), new Point3d(0, 3, 0) }) m.Vertices.Add(p * scale);
    m.Faces.AddFace(0, 1, 2, 3);
    return Doc.Objects.AddMesh(m);
  }

  /// <summary>
  /// Single fails when the command added no object or more than one.
  /// </summary>
  static RhinoObject Added(Guid source) => Doc.Objects.Single(o => o.Id != source);

  /// <summary>Runs the script with the command results echoed, and gives what was printed.</summary>
  static string Run(string script)
  {
    var old = Console.Out;
    var text = new StringWriter();
    Console.SetOut(text);
    try { RhinoApp.RunScript(script, true); }
    finally { Console.SetOut(old); }
    return text.ToString();
  }

  [Fact]
  public void ScriptedRemeshAddsQuadMeshesNearTheTargetCount()
  {
    var id = AddQuad();
    // A target of 10 gives a 4 by 4 grid: 16 faces and 25 vertices, with edges of 1 and 0.75,
    // averaging 0.875.
    var printed = Run($"_-QuadRemesh {id} TargetQuadCount=10 ToSubD=Off Enter");
    var mesh = (Mesh)Added(id).Geometry;
    Assert.Equal(16, mesh.Faces.Count);
    Assert.All(mesh.Faces, f => Assert.True(f.IsQuad));
    Assert.Contains("average edge length 0.875 mm, 16 faces and 25 vertices", printed);

    // Each of several preselected objects is reported with its own average edge.
    Doc.Objects.Select(new[] { id, AddQuad(0.5) });
    printed = Run("_-QuadRemesh Enter");
    Assert.Contains("average edge length 0.875 mm", printed);
    // The half-size quad halves the average to 0.4375, printed as 0.438.
    Assert.Contains("average edge length 0.438 mm", printed);
  }

  [Fact]
  public void DialogPreviewAndOkAddTheMeshSizedByTheTargetEdgeLength()
  {
    var id = AddQuad();
    string preview_faces = null;
    Action<Window> answer = w =>
    {
      var dialog = (QuadRemeshDialogUi)w;
      var radios = dialog.Children.OfType<RadioButton>().ToList();
      // Switches sizing from quad count to edge length.
      radios.Single(r => r.Text == "Target Quad Count:").Checked = false;
      radios.Single(r => r.Text == "Target Edge Length:").Checked = true;
      // The edge length box is the spinner whose increment is 0.01; it is set to 0.5.
      dialog.Children.OfType<NumericUpDownWithUnitParsing>().First(n => n.Increment == 0.01).Value = 0.5;
      dialog.Children.OfType<CheckBox>().Single(c => c.Text == "Preview").Checked = true;
      // Pushes the control values into the view model before the face count is read.
      dialog.UpdateBindings(BindingUpdateMode.Source);
      preview_faces = dialog.Vm.FaceCount;
      dialog.DefaultButton.PerformClick();
    };
    EtoPlatform.ModalShowing += answer;
    try
    {
      var printed = Run($"_QuadRemesh {id} Enter");
      Assert.DoesNotContain("Cancel", printed);
    }
    finally
    {
      EtoPlatform.ModalShowing -= answer;
    }
    // Area 12 at edges of 0.5 asks for 48 quads; the plain remesher's nearest count is 64.
    Assert.Equal("Face Count:  64", preview_faces);
    Assert.Equal(64, ((Mesh)Added(id).Geometry).Faces.Count);
  }

  [Fact]
  public void ClosingTheDialogIsACancelAndAddsNothing()
  {
    var id = AddQuad();
    // With no handler attached, the dialog closes as a cancel, and only the source quad remains.
    Assert.Contains("QuadRemesh: Cancel", Run($"_QuadRemesh {id} Enter"));
    Assert.Single(Doc.Objects);
  }

  [Fact]
  public void ScriptedOptionsMakeASubDAndAreSavedForTheNextRun()
  {
    var id = AddQuad();
    Run($"_-QuadRemesh {id} TargetQuadCount=10 ToSubD=On InterpSubD=On DetectEdges=Off SurfaceFaceMode=Strict Symmetry_X=On Symmetry_Z=On Enter");
    Assert.Equal(16, ((SubD)Added(id).Geometry).Faces.Count);
    var settings = QuadRemeshCmd.Instance.Settings;
    Assert.True(settings.GetBool("QRE_InterpolateSubD", false));
    Assert.False(settings.GetBool("QRE_DetectHardEdges", true));
    // SurfaceFaceMode=Strict is saved as 2.
    Assert.Equal(2, settings.GetInteger("QRE_UseBrepFacesMode", 0));
    // Symmetry on X and Z is saved as "XZ".
    Assert.Equal("XZ", settings.GetString("QRE_SymmetryAxis", ""));

    // The next run starts from them.
    Run($"_-QuadRemesh {id} Symmetry_Z=Off Enter");
    // Turning Z off leaves "X", and the second run adds a second SubD, as ToSubD was kept from the
    // first run.
    Assert.Equal("X", settings.GetString("QRE_SymmetryAxis", ""));
    Assert.Equal(2, Doc.Objects.Count(o => o.Geometry is SubD));
  }
}
