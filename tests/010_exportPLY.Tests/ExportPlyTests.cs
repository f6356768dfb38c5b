/*
 * Exports one coloured quad through the PLY export plug-in and reads back the files. The static
 * constructor loads the plug-in and adds the mesh to the active document once for the class, and
 * each export writes to its own temp file. The first test scripts an ASCII export with normals and
 * colours, then a binary export without them, and checks header and body values. The second
 * answers the options dialog, ticks "do not show again", and checks that the dialog stays off on
 * the next export until the message boxes are reset.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using Eto.Forms;
using Rhino;
using Rhino.Geometry;
using Rhino.Runtime;
using Xunit;

public class ExportPlyTests
{
  static ExportPlyTests()
  {
    StandInHost.LoadPlugIn(typeof(export_PLY.ExportPlyPlugIn).Assembly);
    var mesh = new Mesh();
    // Vertices 0 to 3 trace a 2 by 3 rectangle, coloured red, green, blue and white in that order.
    mesh.Vertices.Add(0, 0, 0);
    mesh.Vertices.Add(2, 0, 0);
    mesh.Vertices.Add(2, 3, 0);
    mesh.Vertices.Add(0, 3, 0);
    mesh.Faces.AddFace(0, 1, 2, 3);
    foreach (var c in new[] { Color.Red, Color.Green, Color.Blue, Color.White })
      mesh.VertexColors.Add(c);
    RhinoDoc.ActiveDoc.Objects.AddMesh(mesh);
  }

  static string Temp(string name) => Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + name);

  [Fact]
  public void ScriptedExportWritesAsciiAndBinaryPly()
  {
    var ascii = Temp("a.ply");
    RhinoApp.RunScript($"_-Export \"{ascii}\" ExportType=ASCII ExportNormals=Yes ExportColors=Yes _Enter", false);
    var lines = File.ReadAllLines(ascii);
    Assert.Equal("format ascii 1.0", lines[1]);
    Assert.Contains("element vertex 4", lines);
    Assert.Contains("property float nx", lines);
    Assert.Contains("property uchar red", lines);
    var body = lines.SkipWhile(l => l != "end_header").Skip(1).ToArray();
    // body[2] is vertex 2: position 2 3 0, normal 0 0 1, then blue as 0 0 255.
    Assert.Equal("2 3 0 0 0 1 0 0 255", body[2]);
    // The four vertex lines come first, so body[4] is the face: a count of 4, then the indices.
    Assert.Equal("4 0 1 2 3", body[4]);

    var binary = Temp("b.ply");
    RhinoApp.RunScript($"_-Export \"{binary}\" ExportType=Binary ExportNormals=No ExportColors=No _Enter", false);
    var bytes = File.ReadAllBytes(binary);
    // Reads at most 300 bytes as ASCII, enough to hold the header; the binary body that follows is
    // read separately.
    var header = Encoding.ASCII.GetString(bytes, 0, Math.Min(300, bytes.Length));
    Assert.Contains("format binary_little_endian 1.0", header);
    Assert.DoesNotContain("nx", header);
    // The binary body begins right after "end_header\n".
    var body_start = header.IndexOf("end_header\n") + "end_header\n".Length;
    using (var reader = new BinaryReader(new MemoryStream(bytes, body_start, bytes.Length - body_start)))
    {
      // 12 floats are 4 vertices times x, y, z, with no normals or colours; floats 6 to 8 are
      // vertex 2.
      var coords = Enumerable.Range(0, 12).Select(i => reader.ReadSingle()).ToArray();
      Assert.Equal(new float[] { 2, 3, 0 }, coords.Skip(6).Take(3));
      // Each face starts with a one-byte count of 4, followed by four int32 indices.
      Assert.Equal(4, reader.ReadByte());
      Assert.Equal(new[] { 0, 1, 2, 3 }, Enumerable.Range(0, 4).Select(i => reader.ReadInt32()));
    }
  }

  [Fact]
  public void DoNotShowAgainTurnsTheDialogOffUntilReset()
  {
    StandInHost.ResetMessageBoxes();
    var shown = new List<string>();
    Action<Window> answer = w =>
    {
      var dlg = (Dialog<Rhino.Commands.Result>)w;
      // The last checkbox is taken to be "do not show again"; the notice has no checkbox.
      var do_not_show = dlg.Children.OfType<CheckBox>().LastOrDefault();
      // The options dialog says whether "do not show again" was ticked when it opened; the notice says "notice".
      shown.Add(do_not_show == null ? "notice" : do_not_show.Checked.ToString());
      if (do_not_show != null)
      {
        // Index 1 selects the binary choice, which is why the file below starts "ply\nformat
        // binary".
        dlg.Children.OfType<RadioButtonList>().Single().SelectedIndex = 1;
        do_not_show.Checked = true;
        dlg.DefaultButton.PerformClick();
      }
    };
    EtoPlatform.ModalShowing += answer;
    try
    {
      var path = Temp("c.ply");
      RhinoApp.RunScript($"_Export \"{path}\"", false);
      // The options dialog, unticked, then the notice that it has been turned off.
      Assert.Equal(new[] { "False", "notice" }, shown);
      Assert.StartsWith("ply\nformat binary", File.ReadAllText(path));

      shown.Clear();
      RhinoApp.RunScript($"_Export \"{Temp("d.ply")}\"", false);
      // With the dialog turned off, the second export shows no modal at all.
      Assert.Empty(shown);

      // The Options button still shows it; the reset brings it back on export.
      StandInHost.ShowExportOptions("ply");
      // The options dialog still opens from the Options path, now showing the box ticked.
      Assert.Equal(new[] { "True" }, shown);
      StandInHost.ResetMessageBoxes();
      shown.Clear();
      RhinoApp.RunScript($"_Export \"{Temp("e.ply")}\"", false);
      // After the reset, the export shows the unticked dialog and the notice again.
      Assert.Equal(new[] { "False", "notice" }, shown);
    }
    finally
    {
      EtoPlatform.ModalShowing -= answer;
    }
  }
}
