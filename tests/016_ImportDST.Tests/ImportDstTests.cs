/*
 * Tests the embroidery importer through the host's Import command. Each test writes a DST or EXP
 * file under a random name in the temp folder, runs the command, and reads back the polylines it
 * added to the active document. The static constructor loads the importer's plug-in once, before
 * any test runs. The plug-in's ImportJumps setting stays stored between imports, so each test that
 * depends on it sets it before importing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Eto.Forms;
using Rhino;
using Rhino.Geometry;
using Rhino.Runtime;
using Xunit;

public class ImportDstTests
{
  static ImportDstTests()
  {
    StandInHost.LoadPlugIn(typeof(Import_DST.ImportDstPlugIn).Assembly);
  }

  // Stitch +9 x, stitch +9 y, jump +81 x, stitch -9 x, colour change, stitch +9 x +9 y, end.
  static readonly byte[] g_dst_records = { 0x04, 0, 0x03, 0x20, 0, 0x03, 0, 0, 0x87, 0x08, 0, 0x03, 0, 0, 0xC3, 0x24, 0, 0x03, 0, 0, 0xF3 };

  static string Write(string extension, byte[] bytes)
  {
    // A fresh GUID name keeps test files from colliding with each other or with files left by
    // earlier runs.
    var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
    File.WriteAllBytes(path, bytes);
    return path;
  }

  /// <summary>
  /// The header is padded with spaces to 512 characters before the records are appended. Casting
  /// each char to a byte keeps only its low byte, which is exact for an ASCII header. The default
  /// header starts with "LA:", and the refusal test contrasts it with "XX:".
  /// </summary>
  static string Dst(string header = "LA:test\r") =>
    Write(".dst", header.PadRight(512).Select(c => (byte)c).Concat(g_dst_records).ToArray());

  // Runs the script and gives the polylines it added, as "x,y x,y …" in millimetres.
  static List<string> Import(string script)
  {
    // Skip(before) assumes that new objects are appended after the existing ones. The
    // PolylineCurve cast throws if the importer adds any other kind of object.
    var before = RhinoDoc.ActiveDoc.Objects.Count;
    RhinoApp.RunScript(script, false);
    return RhinoDoc.ActiveDoc.Objects.Skip(before).Select(o => (PolylineCurve)o.Geometry)
      .Select(c => string.Join(" ", Enumerable.Range(0, c.PointCount).Select(i => FormattableString.Invariant($"{c.Point(i).X:0.##},{c.Point(i).Y:0.##}"))))
      .ToList();
  }

  [Fact]
  public void DstStitchRunsBecomePolylinesAndJumpsOnlyWhenAsked()
  {
    var path = Dst();
    // A +9 record step shows up as 0.9, so record units come out as tenths of a millimetre.
    // Without jumps, the run "0.9,0.9 9,0.9" is missing, yet the next polyline still starts at
    // 9,0.9: the jump moves the pen without drawing.
    Assert.Equal(new[] { "0,0 0.9,0 0.9,0.9", "9,0.9 8.1,0.9", "8.1,0.9 9,1.8" }, Import($"_-Import \"{path}\" ImportJumps=No Enter"));
    Assert.Equal(new[] { "0,0 0.9,0 0.9,0.9", "0.9,0.9 9,0.9", "9,0.9 8.1,0.9", "8.1,0.9 9,1.8" }, Import($"_-Import \"{path}\" ImportJumps=Yes Enter"));
    // The Yes given on the command line is kept on the plug-in after the import.
    Assert.True(Import_DST.ImportDstPlugIn.Instance.ImportJumps);
  }

  [Fact]
  public void ExpAlwaysImportsJumps()
  {
    // Turned off here so that the jump segment in the result can only come from the EXP reader's
    // own behaviour.
    Import_DST.ImportDstPlugIn.Instance.ImportJumps = false;
    // Stitch +10 x, jump +30 x, stitch -10 y, colour change moving +5 y, stitch +5 x, trim, stitch +5 x.
    var path = Write(".exp", new byte[] { 10, 0, 0x80, 0x04, 30, 0, 0, 0xF6, 0x80, 0x01, 0, 5, 5, 0, 0x80, 0x80, 0, 0, 5, 0 });
    // As with DST, a step of 10 becomes 1 mm. The colour change and the trim also end a polyline,
    // so six single-segment polylines result, each starting at the previous end.
    Assert.Equal(new[] { "0,0 1,0", "1,0 4,0", "4,0 4,-1", "4,-1 4,-0.5", "4,-0.5 4.5,-0.5", "4.5,-0.5 5,-0.5" }, Import($"_-Import \"{path}\""));
  }

  [Fact]
  public void ShortOrBadHeaderIsRefused()
  {
    // A three-byte file is shorter than the 512-byte header, and "XX:" replaces the "LA:" prefix.
    // Neither file adds any objects.
    Assert.Empty(Import($"_-Import \"{Write(".dst", new byte[] { (byte)'L', (byte)'A', (byte)':' })}\" Enter"));
    Assert.Empty(Import($"_-Import \"{Dst("XX:test")}\" Enter"));
  }

  [Fact]
  public void OptionsDialogTurnsTheImportDialogOn()
  {
    var plugin = Import_DST.ImportDstPlugIn.Instance;
    plugin.ImportJumps = false;
    plugin.ShowOptionsDialog = false;
    // Gets one entry, the state of the second check box, each time a modal dialog appears. An
    // empty list therefore means that no dialog was shown.
    var do_not_show = new List<bool?>();
    Action<Window> answer = w =>
    {
      // The test treats box 0 as the jump choice, since ticking it yields the four-polyline
      // result, and box 1 as "do not show".
      var boxes = ((Dialog<Rhino.Commands.Result>)w).Children.OfType<CheckBox>().ToList();
      do_not_show.Add(boxes[1].Checked);
      boxes[0].Checked = true;
      boxes[1].Checked = !boxes[1].Checked;
      ((Dialog<Rhino.Commands.Result>)w).DefaultButton.PerformClick();
    };
    EtoPlatform.ModalShowing += answer;
    try
    {
      var path = Dst();
      // With ShowOptionsDialog off, a plain import shows no dialog and jumps stay off, which gives
      // three polylines.
      Assert.Equal(3, Import($"_Import \"{path}\"").Count);
      Assert.Empty(do_not_show);

      // The Options button: untick "do not show", so the next import asks again; there it is ticked again.
      StandInHost.ShowImportOptions("dst");
      Assert.True(plugin.ShowOptionsDialog);
      Assert.Equal(4, Import($"_Import \"{path}\"").Count);
      Assert.Equal(4, Import($"_Import \"{path}\"").Count);
      // Trace: the Options dialog shows box 1 ticked (true) and the handler unticks it, so
      // ShowOptionsDialog turns on. The second import's dialog shows it unticked (false), ticks
      // box 0 and re-ticks box 1. The third import therefore shows no dialog but keeps the stored
      // jump choice.
      Assert.Equal(new bool?[] { true, false }, do_not_show);
    }
    finally
    {
      // Unsubscribing stops this handler from answering dialogs in later tests.
      EtoPlatform.ModalShowing -= answer;
    }
  }
}
