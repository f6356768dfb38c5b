/*
 * Checks PDF output, read back with PdfPig: first the Export command on a document holding a
 * rectangle, a 3D line and a text, then the FilePdf writer used directly. Page sizes are compared
 * in PDF points, 72 per inch. Drawn shapes are compared through the bounding rectangles of their
 * stroked paths, with Near allowing a small tolerance.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.Runtime;
using UglyToad.PdfPig;
using Xunit;

public class ExportPdfTests
{
  /// <summary>
  /// Loads the export plug-in once, before the first test of this class runs.
  /// </summary>
  static ExportPdfTests()
  {
    StandInHost.LoadPlugIn(typeof(ExportPDF.ExportPdfPlugIn).Assembly);
  }

  /// <summary>
  /// The GUID prefix keeps each output file new, so an old file can't be read by mistake.
  /// </summary>
  static string Temp(string name) => Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + name);

  static void Near(double expected, double actual, double tolerance = 0.5) => Assert.InRange(actual, expected - tolerance, expected + tolerance);

  [Fact]
  public void ExportDrawsEachViewOnALetterPageAndOnlyTheSelectionWhenThereIsOne()
  {
    var doc = RhinoDoc.ActiveDoc;
    doc.Objects.AddPolyline(new[] { new Point3d(0, 0, 0), new Point3d(20, 0, 0), new Point3d(20, 10, 0), new Point3d(0, 10, 0), new Point3d(0, 0, 0) });
    // From the top this line runs corner to corner of the rectangle; from the front it rises 30
    // over 20 across.
    var line = doc.Objects.AddPolyline(new[] { new Point3d(0, 0, 0), new Point3d(20, 10, 30) });
    doc.Objects.Add(TextEntity.Create("Corner", new Plane(new Point3d(20, 10, 0), Vector3d.XAxis, Vector3d.YAxis), null, false, 0, 0), null);
    var path = Temp("all.pdf");
    RhinoApp.RunScript($"_-Export \"{path}\"", false);
    using (var pdf = PdfDocument.Open(path))
    {
      // One page per view.
      Assert.Equal(4, pdf.NumberOfPages);
      var top = pdf.GetPage(1);
      // 792 by 612 points is an 11 by 8.5 inch landscape letter page.
      Assert.Equal(792, top.Width);
      Assert.Equal(612, top.Height);
      Assert.Equal("Corner", top.Text);
      // Seen from the top, the 20 x 10 rectangle fills 90% of the page's width and the line runs along its diagonal.
      var boxes = top.Paths.Where(p => p.IsStroked).Select(p => p.GetBoundingRectangle().Value).OrderBy(b => b.Height).ToList();
      Assert.Equal(2, boxes.Count);
      // 0.9 of 792 is 712.8 points wide; the 2:1 rectangle is then 356.4 high.
      Near(0.9 * 792, boxes[1].Width);
      Near(0.9 * 792 / 2, boxes[1].Height);
      Near(boxes[1].Width, boxes[0].Width);
      // Seen from the front, the line rises 30 over its 20 across: the page's height bounds it.
      var front = pdf.GetPage(2).Paths.Where(p => p.IsStroked).Select(p => p.GetBoundingRectangle().Value).ToList();
      // The 30 rise fills 0.9 of 612, which is 550.8 points, and the 20 across scales to 20/30 of
      // that, 367.2.
      Assert.Contains(front, b => Math.Abs(b.Height - 0.9 * 612) < 0.5 && Math.Abs(b.Width - 0.9 * 612 * 20 / 30) < 0.5);
    }

    doc.Objects.UnselectAll();
    // With only the line selected, the export draws a single stroked path.
    doc.Objects.FindId(line).Select(true);
    var selected = Temp("selected.pdf");
    RhinoApp.RunScript($"_-Export \"{selected}\"", false);
    // Cleared again so the shared document leaves no selection for later tests.
    doc.Objects.UnselectAll();
    using (var pdf = PdfDocument.Open(selected))
      Assert.Single(pdf.GetPage(1).Paths.Where(p => p.IsStroked));
  }

  [Fact]
  public void FilePdfDrawsInDotsAtEachPagesResolutionAndWritesFilesAndStreams()
  {
    var writes = 0;
    // Counts PreWrite raises: one per Write call, two in all for the file and the stream.
    EventHandler count = (s, e) => writes++;
    FilePdf.PreWrite += count;
    var writer = FilePdf.Create();
    // AddPage returns the new page's number, counting from 1; its arguments are width and height
    // in dots, then the dpi.
    Assert.Equal(1, writer.AddPage(1100, 850, 100));
    Assert.Equal(2, writer.AddPage(600, 900, 300));
    var font = new Rhino.DocObjects.Font("DejaVu Sans", Rhino.DocObjects.Font.FontWeight.Normal, Rhino.DocObjects.Font.FontStyle.Upright, false, false);
    writer.DrawText(1, "Hello page", 100, 200, 12, font, Color.Black, Color.Empty, 0, 0, TextHorizontalAlignment.Left, TextVerticalAlignment.Bottom);
    writer.DrawPolyline(1, new[] { new PointF(100, 100), new PointF(500, 100), new PointF(500, 300) }, Color.Empty, Color.Red, 2);
    writer.DrawPolyline(2, new[] { new PointF(300, 0), new PointF(300, 900) }, Color.Empty, Color.Blue, 3);
    writer.DrawBitmap(2, new Bitmap(8, 8), 150, 150, 150, 300, 0);
    var file = Temp("service.pdf");
    writer.Write(file);
    var stream = new MemoryStream();
    writer.Write(stream);
    FilePdf.PreWrite -= count;
    Assert.Equal(2, writes);

    using (var pdf = PdfDocument.Open(file))
    {
      // 1100 x 850 dots at 100 dpi is 11 x 8.5 inches; drawing at 100 dots is an inch (72 points) in.
      var first = pdf.GetPage(1);
      Assert.Equal(792, first.Width);
      Assert.Equal(612, first.Height);
      Assert.Equal("Hello page", first.Text);
      Near(72, first.Letters[0].GlyphRectangle.Left, 2);
      var polyline = first.Paths.Single(p => p.IsStroked).GetBoundingRectangle().Value;
      // Dots run down from the page's top and points run up from its bottom. The polyline's 100 to
      // 500 dots across is 72 to 360 points, and its 100 to 300 down is 612 - 72 to 612 - 216.
      Near(72, polyline.Left); Near(360, polyline.Right); Near(612 - 72, polyline.Top); Near(612 - 216, polyline.Bottom);
      // 600 x 900 dots at 300 dpi is 2 x 3 inches.
      var second = pdf.GetPage(2);
      Assert.Equal(144, second.Width);
      Assert.Equal(216, second.Height);
      // The line at x 300 on the 300 dpi page is one inch, 72 points, in.
      Near(72, second.Paths.Single(p => p.IsStroked).GetBoundingRectangle().Value.Left);
      var image = second.GetImages().Single().Bounds;
      // The bitmap at x 150 dots, 150 wide and 300 high, is 36 points in, 36 wide and 72 high at
      // 300 dpi.
      Near(36, image.Left); Near(36, image.Width); Near(72, image.Height);
    }
    // The bytes written to the stream form a readable PDF with the same first-page text.
    using (var pdf = PdfDocument.Open(stream.ToArray()))
      Assert.Equal("Hello page", pdf.GetPage(1).Text);
  }
}
