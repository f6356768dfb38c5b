/*
 * Imports SVG text through the scripted Import command and checks the objects added: shapes,
 * groups, uses, hatches, surfaces, text and styles. SVG's y axis points down, so imported y values
 * come out negated, with (10,10) landing at (10,-10). Each test reads objects in the order the
 * importer added them, as Import returns them.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Runtime;
using Xunit;

public class ImportSvgTests
{
  static ImportSvgTests()
  {
    // Loads the import plug-in once, before the class's first test.
    StandInHost.LoadPlugIn(typeof(Import_SVG.ImportSvgPlugIn).Assembly);
  }

  // Writes the SVG, imports it scripted with the options given and returns the objects it added.
  static RhinoObject[] Import(string body, string options = "")
  {
    var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".svg");
    // The root declares the xlink namespace so use elements can name their targets with
    // xlink:href.
    File.WriteAllText(path, "<svg xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" id=\"svg1\" width=\"100mm\" height=\"100mm\">" + body + "</svg>");
    var before = RhinoDoc.ActiveDoc.Objects.Count;
    RhinoApp.RunScript($"_-Import \"{path}\" {options} Enter", false);
    // Objects past the count taken before the import are the ones this import made.
    return RhinoDoc.ActiveDoc.Objects.Skip(before).ToArray();
  }

  /// <summary>
  /// Throws when the curve isn't a NurbsCurve; index picks a control point.
  /// </summary>
  static Point3d Cv(Curve curve, int index) => ((NurbsCurve)curve).Points[index].Location;

  [Fact]
  public void PathRectCircleUseAndGroupReachTheDocument()
  {
    var objects = Import(
      "<defs><rect id=\"sq\" width=\"2\" height=\"2\"/></defs>" +
      "<path d=\"M 0,0 L 10,0 L 10,10 Z\"/>" +
      "<rect x=\"20\" y=\"0\" width=\"10\" height=\"5\"/>" +
      "<circle cx=\"50\" cy=\"10\" r=\"5\"/>" +
      "<g id=\"grp\"><line x1=\"0\" y1=\"20\" x2=\"10\" y2=\"20\"/><ellipse cx=\"30\" cy=\"20\" rx=\"4\" ry=\"2\"/></g>" +
      "<g transform=\"scale(2)\"><rect x=\"10\" y=\"10\" width=\"2\" height=\"2\"/><use xlink:href=\"#sq\" x=\"10\" y=\"10\"/></g>" +
      "<circle cx=\"10\" cy=\"10\" r=\"5\" transform=\"scale(2,1)\"/>", "ObjectType=Curves");
    // The defs rect makes no object of its own. The eight are the path, rect, circle, line,
    // ellipse, scaled rect, use and stretched circle.
    Assert.Equal(8, objects.Length);

    var path = (PolyCurve)objects[0].Geometry;
    Assert.True(path.IsClosed);
    Assert.Equal(3, path.SegmentCount);
    Assert.Equal(new Point3d(10, -10, 0), path.SegmentCurve(1).PointAtEnd);
    // A closed 10 by 5 rectangle measures 30; anything else yields 0 and fails.
    Assert.Equal(30, objects[1].Geometry is PolyCurve rect && rect.IsClosed ? rect.GetLength() : 0, 6);
    var circle = (NurbsCurve)objects[2].Geometry;
    // The circle starts at cx + r on the x axis: (55, -10).
    Assert.Equal(new Point3d(55, -10, 0), circle.PointAtStart);
    Assert.Equal(2 * Math.PI * 5, circle.GetLength(), 6);

    // The group takes its name from the g element's id.
    var group = RhinoDoc.ActiveDoc.Groups.Find("grp");
    Assert.Equal(new[] { group }, objects[3].Attributes.GetGroupList());
    Assert.Equal(new[] { group }, objects[4].Attributes.GetGroupList());

    // The use lands where the same rect drawn in its group lands: 20..24.
    var use = (InstanceObject)objects[6];
    Assert.Equal("sq", use.InstanceDefinition.Name);
    var placed = use.InstanceDefinition.GetObjects()[0].Geometry.Duplicate();
    placed.Transform(use.InstanceXform);
    // The rect at 10 to 12, doubled, spans 20 to 24, with y flipped to -24 to -20.
    Assert.Equal(new BoundingBox(new Point3d(20, -24, 0), new Point3d(24, -20, 0)), objects[5].Geometry.GetBoundingBox(true));
    Assert.Equal(objects[5].Geometry.GetBoundingBox(true), placed.GetBoundingBox(true));

    // A circle stretched by its transform comes in as the ellipse it is.
    var stretched = objects[7].Geometry.GetBoundingBox(true);
    // x from 5 to 15 doubled is 10 to 30; y from 5 to 15, unscaled and flipped, is -15 to -5.
    Assert.True(stretched.Min.EpsilonEquals(new Point3d(10, -15, 0), 1e-9) && stretched.Max.EpsilonEquals(new Point3d(30, -5, 0), 1e-9));
  }

  [Fact]
  public void FilledShapesBecomeHatchesOrSurfaces()
  {
    // The red path has an outer 40 square and an inner 20 square that becomes a hole; the circle
    // has no fill attribute.
    const string shapes = "<path fill=\"red\" d=\"M0,0 H40 V40 H0 Z M10,10 H30 V30 H10 Z\"/><circle r=\"1\"/>" +
      "<rect fill=\"blue\" x=\"50\" y=\"10\" width=\"20\" height=\"10\" rx=\"3\"/>";
    var hatches = Import(shapes, "ObjectType=Hatches");
    var hatch = (Hatch)hatches[0].Geometry;
    // true asks for outer loops and false for inner ones: one outer loop, and a hole with a
    // perimeter of 80.
    Assert.Equal(1, hatch.Get3dCurves(true).Length);
    Assert.Equal(20 * 4, hatch.Get3dCurves(false)[0].GetLength(), 6);
    // The circle comes in as a plain curve, not a hatch.
    Assert.IsType<NurbsCurve>(hatches[1].Geometry);
    // A rounded rect off the origin closes: sides of 14 and 4, corners of radius 3.
    Assert.Equal(36 + 6 * Math.PI, ((Hatch)hatches[2].Geometry).Get3dCurves(true)[0].GetLength(), 6);

    var surfaces = Import(shapes, "ObjectType=Surfaces");
    // The red fill, found by its red channel, becomes a Brep.
    Assert.IsType<Brep>(surfaces.Single(o => o.Attributes.ObjectColor.R == 255).Geometry);
  }

  [Fact]
  public void ATruncatedFileIsReportedAndTheNextCommandRuns()
  {
    // GetTempFileName makes a new file; only its name, with an svg extension, is used.
    var path = Path.ChangeExtension(Path.GetTempFileName(), "svg");
    File.WriteAllText(path, "<svg><rect x=\"1\"");
    var old = Console.Out;
    var printed = new StringWriter();
    // The console is captured to read the command's messages and restored in finally.
    Console.SetOut(printed);
    // Echo on makes the next command's line print, showing that _SelNone ran after the failed
    // import.
    try { RhinoApp.RunScript($"_-Import \"{path}\" Enter _SelNone", true); }
    finally { Console.SetOut(old); }
    Assert.Contains("Unexpected end of file", printed.ToString());
    Assert.Contains("Import: Failure", printed.ToString());
    Assert.Contains("Command: _SelNone", printed.ToString());
  }

  [Fact]
  public void PathCommandsFollowTheSvgRules()
  {
    // Both arcs span (70,0) to (80,0) with radius 5, a chord equal to the diameter, so the flags
    // alone decide which side each bulges.
    var objects = Import(
      "<path d=\"M 70 0 A 5 5 0 0 1 80 0\"/><path d=\"M 70 0 A 5 5 0 1 0 80 0\"/>" +
      "<path d=\"M 0 0 L 10 0 S 20 10 30 0\"/><path d=\"M 0 0 L 10 0 T 30 0\"/>" +
      "<rect width=\"10\" height=\"4\" rx=\"8\"/>");
    // Sweep 1 runs clockwise on the page, which is above the chord once y points up.
    Assert.True(Cv(((PolyCurve)objects[0].Geometry).SegmentCurve(0), 1).Y > 0);
    // Large arc 1 with sweep 0 bulges the other way, below the chord.
    Assert.True(Cv(((PolyCurve)objects[1].Geometry).SegmentCurve(0), 1).Y < 0);
    // After a line, S and T start from the current point.
    Assert.Equal(new Point3d(10, 0, 0), Cv(((PolyCurve)objects[2].Geometry).SegmentCurve(1), 1));
    Assert.Equal(new Point3d(10, 0, 0), Cv(((PolyCurve)objects[3].Geometry).SegmentCurve(1), 1));
    // Radii beyond half the sides leave only the four corner arcs: an ellipse of 5 by 2.
    var rect = (PolyCurve)objects[4].Geometry;
    Assert.Equal(4, rect.SegmentCount);
    // The first corner arc ends 2 down the side, with y flipped to -2.
    Assert.Equal(new Point3d(10, -2, 0), rect.SegmentCurve(0).PointAtEnd);
  }

  [Fact]
  public void StylesColoursAndTextAnchors()
  {
    var objects = Import(
      "<style>\n.red {\n  fill: #f00;\n}\npath { stroke: #00f }\n</style>" +
      "<rect class=\"red\" width=\"1\" height=\"1\"/><path d=\"M0,0 L1,1\"/>" +
      "<text x=\"5\" y=\"40\" text-anchor=\"end\">Hi</text>");
    // The rect's colour comes from its fill.
    Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), objects[0].Attributes.ObjectColor.ToArgb());
    // The path's colour comes from its stroke.
    Assert.Equal(Color.FromArgb(0, 0, 255).ToArgb(), objects[1].Attributes.ObjectColor.ToArgb());
    var text = (TextEntity)objects[2].Geometry;
    Assert.Equal("Hi", text.PlainText);
    // text-anchor end becomes right alignment, held in the text's dimension style.
    Assert.Equal(TextHorizontalAlignment.Right, RhinoDoc.ActiveDoc.DimStyles.Find(text.DimensionStyleId, true).TextHorizontalAlignment);
  }
}
