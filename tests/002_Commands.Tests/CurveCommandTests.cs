using System;
using System.Linq;
using Eto.Forms;
using Rhino;
using Rhino.Geometry;
using Rhino.Runtime;
using Xunit;
using static CommandsTests;

public class CurveCommandTests
{
  [Fact]
  public void RibbonOffsetAddsTheOffsetItsCrossSectionsAndTheSweptRibbon()
  {
    var square = Doc.Objects.AddPolyline(new[] { new Point3d(0, 0, 0), new Point3d(10, 0, 0), new Point3d(10, 10, 0), new Point3d(0, 10, 0), new Point3d(0, 0, 0) });
    Doc.Objects.UnselectAll();
    Action<Window> answer = w =>
    {
      // Offset distance 2 (the first number box), surfaces by two-rail sweep, previewed, cross sections output.
      w.Children.OfType<NumericStepper>().First().Value = 2;
      w.Children.OfType<DropDown>().Single().SelectedIndex = 2;
      w.Children.OfType<CheckBox>().Single(c => c.Text == "Preview").Checked = true;
      w.Children.OfType<CheckBox>().Single(c => c.Text == "Output cross sections").Checked = true;
      w.UpdateBindings(BindingUpdateMode.Source);
      ((Dialog<Rhino.Commands.Result>)w).DefaultButton.PerformClick();
    };
    EtoPlatform.ModalShowing += answer;
    System.Collections.Generic.List<Rhino.DocObjects.RhinoObject> added;
    try { added = Run($"_RibbonOffset {square} 5,5,0"); }
    finally { EtoPlatform.ModalShowing -= answer; }
    // The side picked inside the square: the offset is the square 2 inside it, with a section at each corner.
    var curves = added.Select(o => o.Geometry).OfType<Curve>().ToList();
    var offset = curves.Single(c => c.IsClosed);
    Assert.Equal(new BoundingBox(new Point3d(2, 2, 0), new Point3d(8, 8, 0)), offset.GetBoundingBox(true));
    var sections = curves.Where(c => !c.IsClosed).ToList();
    Assert.Equal(4, sections.Count);
    Assert.All(sections, c => Assert.Equal(2 * Math.Sqrt(2), c.GetLength(), 9));
    var ribbon = (Brep)added.Single(o => o.Geometry is Brep).Geometry;
    Assert.Equal(new BoundingBox(new Point3d(0, 0, 0), new Point3d(10, 10, 0)), ribbon.GetBoundingBox(true));
  }

  [Fact]
  public void MatchCrvMovesTheFirstCurvesPickedEndOntoTheSecondAndPicksAHandle()
  {
    var first = Doc.Objects.AddCurve(Curve.CreateControlPointCurve(new[] { new Point3d(0, 0, 0), new Point3d(3, 0, 0), new Point3d(6, 0, 0), new Point3d(9, 0, 0) }, 3));
    var second = Doc.Objects.AddLine(new Line(new Point3d(10, 2, 0), new Point3d(20, 2, 0)));
    Doc.Objects.UnselectAll();
    // Each curve is picked near the end to match; then the handle next to the end is chosen.
    Run($"_MatchCrv {first}@8,0,0 {second}@11,2,0 7.1,2,0");
    var matched = (Curve)Doc.Objects.Find(first).Geometry;
    Assert.Equal(new Point3d(10, 2, 0), matched.PointAtEnd);
    Assert.True(matched.TangentAt(matched.Domain.T1).IsParallelTo(Vector3d.XAxis, 1e-6) == 1);
    Assert.Equal(new Point3d(0, 0, 0), matched.PointAtStart);
    Assert.Equal("Index: 1", RhinoApp.CommandPrompt);
    Assert.Equal(new Point3d(20, 2, 0), ((Curve)Doc.Objects.Find(second).Geometry).PointAtEnd);
    // A scripted run on other curves leaves nothing of the first run's result on them.
    var third = Doc.Objects.AddLine(new Line(new Point3d(0, 10, 0), new Point3d(9, 10, 0)));
    var fourth = Doc.Objects.AddLine(new Line(new Point3d(10, 12, 0), new Point3d(20, 12, 0)));
    Run($"_-MatchCrv {third}@8,10,0 {fourth}@11,12,0");
    Assert.Equal(new Point3d(0, 10, 0), ((Curve)Doc.Objects.Find(third).Geometry).PointAtStart);
  }
}
