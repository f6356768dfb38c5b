/*
 * Runs annotation commands as scripts and checks what they leave in the document: dots,
 * arrowheads, leaders, texts, glyph outlines and dimensions. Each test runs a script and reads the
 * new or edited geometry back by id. Edit commands that open a CommandDialog are answered through
 * WithDialog. WithDialog hooks EtoPlatform.ModalShowing for the length of one run, fills the
 * dialog, moves the control values into its bindings and presses OK. It always unhooks afterwards.
 */
using System;
using System.Linq;
using Eto.Forms;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Runtime;
using Rhino.UI.Forms;
using Xunit;
using static CommandsTests;

public class AnnotationTests
{
  /// <summary>Runs the script; when its dialog shows, the action fills it in and OK is pressed.</summary>
  static T WithDialog<T>(Action<CommandDialog> fill, Func<T> run)
  {
    // Windows other than a CommandDialog are passed over, so any other modal window shown during
    // the run is left to itself.
    void Showing(Window w)
    {
      if (!(w is CommandDialog dialog)) return;
      fill(dialog);
      // A platform tells the bindings when a control's value changes; the stand-in platform is told here.
      dialog.UpdateBindings(BindingUpdateMode.Source);
      // OK is pressed only after the bindings have taken the filled-in values, so the command
      // reads the new text rather than the one the dialog opened with.
      dialog.OkButton.PerformClick();
    }
    EtoPlatform.ModalShowing += Showing;
    // The handler is removed even when the run throws, so a failed test leaves nothing to answer
    // the dialogs of later tests.
    try { return run(); }
    finally { EtoPlatform.ModalShowing -= Showing; }
  }

  /// <summary>
  /// The dialog's content must be an AnnotationPanel; any other content makes the cast throw.
  /// </summary>
  static TextArea TextBoxOf(Control content) => ((Rhino.UI.Controls.AnnotationPanel)content).TextBox;

  [Fact]
  public void DotIsPlacedWithItsTextsAndDotDcEditChangesItBySerialNumber()
  {
    // The text options are typed before the point, and each must land in its own field:
    // DisplayText becomes Text, SecondaryText stays secondary, and Height becomes FontHeight.
    var obj = (TextDotObject)Run("_-Dot SecondaryText second Height 20 DisplayText first 4,5,6").Single();
    var dot = obj.TextDotGeometry;
    Assert.Equal("first", dot.Text);
    Assert.Equal("second", dot.SecondaryText);
    Assert.Equal(20, dot.FontHeight);
    Assert.Equal(new Point3d(4, 5, 6), dot.Point);
    // DotDCEdit finds the dot by its runtime serial number, not its id, and replaces only the
    // text; the point stays at 4,5,6.
    RhinoApp.RunScript($"_-DotDCEdit {obj.RuntimeSerialNumber} changed", false);
    var edited = (TextDot)Doc.Objects.FindId(obj.Id).Geometry;
    Assert.Equal("changed", edited.Text);
    Assert.Equal(new Point3d(4, 5, 6), edited.Point);
    // A serial number no object has leaves the script with no objects.
    Assert.Empty(Run("_-DotDCEdit 999999 x"));
  }

  [Fact]
  public void ArrowheadTogglesTheEndNearestThePick()
  {
    var id = Doc.Objects.AddLine(new Line(new Point3d(0, 0, 0), new Point3d(10, 0, 0)));
    // The line runs from 0 to 10 on x, so a pick at x = 9 is nearer the end and puts the arrowhead
    // there.
    RhinoApp.RunScript($"_SelNone _-Arrowhead <{id}>@9,0,0", false);
    Assert.Equal(ObjectDecoration.EndArrowhead, Doc.Objects.FindId(id).Attributes.ObjectDecoration);
    // Trace: a pick at 1 adds the start arrowhead to the end one, then a pick at 9 toggles the end
    // off, leaving only StartArrowhead.
    RhinoApp.RunScript($"_SelNone _-Arrowhead <{id}>@1,0,0 _SelNone _-Arrowhead <{id}>@9,0,0", false);
    Assert.Equal(ObjectDecoration.StartArrowhead, Doc.Objects.FindId(id).Attributes.ObjectDecoration);
  }

  [Fact]
  public void LeaderTakesItsPointsAndTextAndRLeaderEditChangesTheText()
  {
    // Enter ends point input after three points, and the quoted text, space included, becomes the
    // leader's text.
    var leader = (LeaderObject)Run("_-Leader 0,0,0 5,5,0 10,5,0 Enter \"see here\"").Single();
    Assert.Equal("see here", leader.LeaderGeometry.PlainText);
    Assert.Equal(new[] { new Point3d(0, 0, 0), new Point3d(5, 5, 0), new Point3d(10, 5, 0) }, leader.LeaderGeometry.Points3D, new PointComparer());
    // A single point followed by a cancel creates no leader.
    Assert.Empty(Run("_-Leader 0,0,0 Enter !"));
    // Undo drops 0,0,5, so the leader holds only the two points typed after it.
    var undone = (LeaderObject)Run("_-Leader 0,0,5 Undo 0,0,0 5,5,0 Enter text").Single();
    Assert.Equal(new[] { new Point3d(0, 0, 0), new Point3d(5, 5, 0) }, undone.LeaderGeometry.Points3D, new PointComparer());
    WithDialog(d => TextBoxOf(d.Content).Text = "edited", () => Run($"_SelNone _-RLeaderEdit <{leader.Id}>"));
    Assert.Equal("edited", ((Leader)Doc.Objects.FindId(leader.Id).Geometry).PlainText);
  }

  [Fact]
  public void DimCurveLengthAndDimAreaShowTheObjectsMeasuresAsFields()
  {
    // The square is 4 by 4, so its length (4 × 4 = 16) and its area (4 × 4 = 16) both display as
    // 16.000.
    var square = Doc.Objects.AddPolyline(new[] { new Point3d(0, 0, 0), new Point3d(4, 0, 0), new Point3d(4, 4, 0), new Point3d(0, 4, 0), new Point3d(0, 0, 0) });
    var length = (TextObject)Run($"_SelNone _-DimCurveLength Type=Text <{square}> 10,10,0").Single();
    // The stored text is a field naming the curve by id; DisplayText is that field evaluated to
    // three decimals.
    Assert.Equal($"%<CurveLength(\"{square}\")>%", length.TextGeometry.PlainText);
    Assert.Equal("16.000", length.DisplayText);
    Assert.Equal(new Point3d(10, 10, 0), length.TextGeometry.Plane.Origin);
    var area = (LeaderObject)Run($"_SelNone _-DimArea <{square}> 2,2,0 8,8,0 Enter").Single();
    Assert.Equal("16.000", area.DisplayText);
    // An open curve has no area: DimArea does not take it.
    var open = Doc.Objects.AddLine(new Line(new Point3d(0, 0, 0), new Point3d(1, 0, 0)));
    // An open line gets no area dimension; the cancel ends the prompt that is left.
    Assert.Empty(Run($"_SelNone _-DimArea <{open}> !"));
  }

  [Fact]
  public void LeadersWhoseFirstPointIsOnACurveFollowItWhenItMoves()
  {
    var line = Doc.Objects.AddLine(new Line(new Point3d(0, 0, 0), new Point3d(10, 0, 0)));
    // The first point is snapped onto the line at 4,0,0, which ties the leader to the curve.
    var measured = (LeaderObject)Run($"_SelNone _-DimCurveLength Type=Leader <{line}> 4,0,0@<{line}> 8,5,0 Enter").Single();
    var plain = (LeaderObject)Run($"_-Leader 6,0,0@<{line}> 9,5,0 Enter note").Single();
    var free = (LeaderObject)Run("_-Leader 6,0,0 9,5,0 Enter free").Single();
    Doc.Objects.Transform(line, Transform.Translation(0, 3, 0), true);
    var moved = (Leader)Doc.Objects.FindId(measured.Id).Geometry;
    // Trace: moving the line by 3 on y moves the whole leader, so the origin 4,0,0 becomes 4,3,0
    // and the last point 8,5,0 becomes 8,8,0. The length stays 10 because a translation does not
    // change it.
    Assert.Equal(new Point3d(4, 3, 0), moved.Plane.Origin, new PointComparer());
    Assert.Equal(new Point3d(8, 8, 0), moved.Points3D.Last(), new PointComparer());
    Assert.Equal("10.000", ((LeaderObject)Doc.Objects.FindId(measured.Id)).DisplayText);
    Assert.Equal(new Point3d(6, 3, 0), ((Leader)Doc.Objects.FindId(plain.Id).Geometry).Plane.Origin, new PointComparer());
    // A leader started in space has no history: it stays.
    Assert.Equal(new Point3d(6, 0, 0), ((Leader)Doc.Objects.FindId(free.Id).Geometry).Plane.Origin, new PointComparer());
  }

  [Fact]
  public void TextPlacesAnnotationTextAndRTextEditCommitsOrReverts()
  {
    // The quoted text keeps its space; Height sets TextHeight and the point sets the plane's
    // origin.
    var text = (TextObject)Run("_-Text Height=2 \"two words\" 3,4,0").Single();
    Assert.Equal("two words", text.TextGeometry.PlainText);
    Assert.Equal(2, text.TextGeometry.TextHeight);
    Assert.Equal(new Point3d(3, 4, 0), text.TextGeometry.Plane.Origin);
    WithDialog(d => TextBoxOf(d.Content).Text = "new", () => Run($"_SelNone _-RTextEdit <{text.Id}>"));
    Assert.Equal("new", ((TextEntity)Doc.Objects.FindId(text.Id).Geometry).PlainText);
    // An emptied text is not committed.
    WithDialog(d => TextBoxOf(d.Content).Text = " ", () => Run($"_SelNone _-RTextEdit <{text.Id}>"));
    // After the blank edit the text is still the one committed before it.
    Assert.Equal("new", ((TextEntity)Doc.Objects.FindId(text.Id).Geometry).PlainText);
    // A typed rotation turns the text in the same run.
    Assert.True(((TextEntity)Run("_-Text Rotation=90 \"abcdef\" 0,0,0").Single().Geometry).Plane.XAxis.IsParallelTo(Vector3d.YAxis) == 1);
    Assert.True(((TextEntity)Run("_-Text Rotation=0 \"abcdef\" 0,0,0").Single().Geometry).Plane.XAxis.IsParallelTo(Vector3d.XAxis) == 1);
  }

  [Fact]
  public void TextObjectMakesGlyphOutlinesAsCurvesSurfacesOrSolids()
  {
    // L has one outline, O an outer and an inner one.
    var curves = Run("_-TextObject Height=10 CreateGeometry=Curves GroupOutput=Yes \"LO\" 0,0,0");
    // One outline for L plus two for O gives 3 closed curves.
    Assert.Equal(3, curves.Count);
    Assert.All(curves, c => Assert.True(((Curve)c.Geometry).IsClosed));
    // The height over all outlines, from lowest to highest, is checked against 10 to zero
    // decimals.
    Assert.Equal(10, curves.Max(c => c.Geometry.GetBoundingBox(true).Max.Y) - curves.Min(c => c.Geometry.GetBoundingBox(true).Min.Y), 0);
    // GroupOutput=Yes puts all three curves in one group.
    Assert.All(curves, c => Assert.Equal(1, c.Attributes.GroupCount));
    var again = Run("_-TextObject CreateGeometry=Curves GroupOutput=Yes \"LO\" 0,0,0");
    // A second run without Height still groups each curve once, with a group index of 0 or more.
    Assert.All(again, c => Assert.True(c.Attributes.GetGroupList().Single() >= 0));
    var solids = Run("_-TextObject CreateGeometry=Solids GroupOutput=No \"O\" 0,0,0");
    // CreateGeometry=Solids gives extrusion objects.
    Assert.All(solids, s => Assert.Equal(ObjectType.Extrusion, s.ObjectType));
  }

  [Fact]
  public void DimensionEditReplacesEachPickedDimensionWithTheSharedEdits()
  {
    var plane = Plane.WorldXY;
    // Dimension a measures 0 to 5 and b measures 0 to 8.
    var a = Doc.Objects.AddLinearDimension(new LinearDimension(plane, new Point2d(0, 0), new Point2d(5, 0), new Point2d(2, 2)));
    var b = Doc.Objects.AddLinearDimension(new LinearDimension(plane, new Point2d(0, 10), new Point2d(8, 10), new Point2d(2, 12)));
    // Both dimensions are picked and Enter ends the picking; the dialog's text, where <> stands
    // for the measured value, goes to each of them.
    WithDialog(d => TextBoxOf(d.Content).Text = "<> mm", () => Run($"_SelNone _-LinearDimensionEdit <{a}> <{b}> Enter !"));
    var da = (LinearDimension)Doc.Objects.FindId(a).Geometry;
    var db = (LinearDimension)Doc.Objects.FindId(b).Geometry;
    Assert.Equal("<> mm", da.PlainText);
    Assert.Equal("<> mm", db.PlainText);
    // b still measures 8, so the replacement keeps each dimension's own points.
    Assert.Equal(8, db.NumericValue, 9);
  }
}
