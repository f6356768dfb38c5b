using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Runtime;
using Rhino.UI;
using Xunit;

public class CommandsTests
{
  static CommandsTests()
  {
    StandInHost.LoadPlugIn(typeof(Commands.CommandsPlugIn).Assembly);
  }

  internal static RhinoDoc Doc => RhinoDoc.ActiveDoc;

  /// <summary>Runs the script and gives the objects it added.</summary>
  internal static List<RhinoObject> Run(string script)
  {
    // Ids present before the script; anything new afterwards counts as added, so objects changed
    // in place or deleted never show up.
    var before = Doc.Objects.Select(o => o.Id).ToList();
    RhinoApp.RunScript(script, false);
    return Doc.Objects.Where(o => !before.Contains(o.Id)).ToList();
  }

  /// <summary>Runs the script and gives what it printed.</summary>
  internal static string Printed(string script)
  {
    var old = Console.Out;
    var writer = new StringWriter();
    // Output goes to a buffer and is restored in finally, so a throwing script cannot leave later
    // tests writing into it.
    Console.SetOut(writer);
    try { RhinoApp.RunScript(script, false); }
    finally { Console.SetOut(old); }
    return writer.ToString();
  }

  [Fact]
  public void PlugInLoadsAndRegistersItsPanelsAndCommands()
  {
    var plugin = StandInHost.PlugIns.Single(p => p is Commands.CommandsPlugIn);
    Assert.Same(plugin, Commands.CommandsPlugIn.Instance);
    Assert.Contains(typeof(Commands.UI.UserStringsPanelControl), Panels.RegisteredPanelTypes);
    Assert.Contains(typeof(Commands.Commands.MacroEditorCommand.MacroEditorPanel), Panels.RegisteredPanelTypes);
    Assert.Contains(typeof(Commands.UI.EdgeContinuity.EdgeContinuityPanel), Panels.RegisteredPanelTypes);
    Assert.Contains("MeshBox", Rhino.PlugIns.PlugIn.GetEnglishCommandNames(plugin.Id));
    Assert.Contains(plugin.GetDocumentPropertiesDialogPages(Doc), p => p.GetType().Name == "StylesOptionsDialogPage");
  }

  [Fact]
  public void MeshBoxMakesAClosedBoxWithTheFaceCountsAndRemembersThem()
  {
    var mesh = (Mesh)Run("_-MeshBox XFaces=2 YFaces=3 ZFaces=4 0,0,0 10,6,0 8").Single().Geometry;
    // Top and bottom have 2*3 faces, front and back 2*4, the ends 3*4: 2*(6+8+12) = 52.
    Assert.Equal(2 * (2 * 3 + 3 * 4 + 2 * 4), mesh.Faces.Count);
    // A 3*4*5 grid of vertices without its 1*2*3 interior points: 60 - 6 = 54.
    Assert.Equal(3 * 4 * 5 - 1 * 2 * 3, mesh.Vertices.Count);
    var center = new Point3d(5, 3, 4);
    foreach (var f in mesh.Faces)
    {
      Point3d a = mesh.Vertices.Point3dAt(f.A), b = mesh.Vertices.Point3dAt(f.B), c = mesh.Vertices.Point3dAt(f.C);
      // The center is (5,3,4) for the 10 by 6 by 8 box; a positive dot product means the face's
      // normal points away from it.
      Assert.True(Vector3d.CrossProduct(b - a, c - a) * (a - center) > 0);
    }
    // The counts come back from the command's settings on the next run.
    var again = (Mesh)Run("_-MeshBox 0,0,0 -1,-1,0 -1").Single().Geometry;
    Assert.Equal(52, again.Faces.Count);
    // A height of 0 adds no object, so SingleOrDefault gives null.
    Assert.Null(Run("_-MeshBox 0,0,0 5,5,0 0").SingleOrDefault());
  }
}
