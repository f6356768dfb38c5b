using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Forms;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Runtime;
using Xunit;
using static CommandsTests;

public class Make2DTests
{
  /// <summary>A 10 by 10 by 5 box from the corner, nothing selected.</summary>
  static Guid Box(Point3d corner)
  {
    var id = Run($"_-MeshBox XFaces=1 YFaces=1 ZFaces=1 {corner} {corner + new Vector3d(10, 10, 0)} 5").Single().Id;
    Doc.Objects.UnselectAll();
    return id;
  }

  static void Near(Point3d expected, Point3d actual) => Assert.True(expected.DistanceTo(actual) < 1e-9, $"{actual} is not {expected}");

  static string LayerPath(RhinoObject o) => Doc.Layers[o.Attributes.LayerIndex].FullPath;

  static BoundingBox Box(IEnumerable<RhinoObject> objects)
  {
    var box = BoundingBox.Empty;
    foreach (var o in objects) box.Union(o.Geometry.GetBoundingBox(true));
    return box;
  }

  [Fact]
  public void ViewDrawingOfABoxAndADotLandsFlatOnItsOutputLayers()
  {
    var box = Box(new Point3d(50, 50, 0));
    var dot = Doc.Objects.AddTextDot("label", new Point3d(55, 55, 5));
    var added = Run($"_-Make2D {box} {dot} Enter Layout=View Properties=ByOutputLayers CreateHiddenLines=No GroupOutput=No LayerName Plan Enter");
    var curves = added.Where(o => o.Geometry is Curve).ToList();
    // The top view sees the box's top square, placed from the view's lower left corner (0,-0.6) as the view shows it.
    Assert.Equal(4, curves.Count);
    Assert.All(curves, c => Assert.Equal("Plan::Visible::Curves", LayerPath(c)));
    Assert.All(curves, c => Assert.Equal(ObjectColorSource.ColorFromLayer, c.Attributes.ColorSource));
    Near(new Point3d(50, 50.6, 0), Box(curves).Min);
    Near(new Point3d(60, 60.6, 0), Box(curves).Max);
    var copy = added.Single(o => o is TextDotObject);
    Assert.Equal("Plan::Visible::Dots", LayerPath(copy));
    Near(new Point3d(55, 55.6, 0), ((TextDot)copy.Geometry).Point);
    Assert.Equal(0, Doc.Objects.Find(box).IsSelected(false));
  }

  [Fact]
  public void ThirdAngleLayoutPlacesFrontRightTopAndPerspectiveOnSourceLayersInGroups()
  {
    var box = Box(new Point3d(0, 0, 20));
    var groups = Doc.Groups.Count;
    var curves = Run($"_-Make2D {box} Enter Layout=ThirdAngleProjection Properties=MaintainSourceLayers GroupOutput=Yes LayerName Sheet Enter");
    Assert.All(curves, c => Assert.Equal("Sheet::Visible::Curves::Default", LayerPath(c)));
    // Front (10 by 5) at the origin, right beside it and top above it, a fifth of the front's diagonal apart.
    var gap = Math.Sqrt(125) / 5;
    Assert.Equal(4, curves.Count(c => Within(c, 0, 10, 0, 5)));
    Assert.Equal(4, curves.Count(c => Within(c, 10 + gap, 20 + gap, 0, 5)));
    Assert.Equal(4, curves.Count(c => Within(c, 0, 10, 5 + gap, 15 + gap)));
    // The perspective (its outline and the three edges it sees) fills the quadrant beside the top view.
    var perspective = curves.Where(c => c.Geometry.GetBoundingBox(true).Min.X > 10 && c.Geometry.GetBoundingBox(true).Min.Y > 5).ToList();
    Assert.Equal(9, perspective.Count);
    Assert.Equal(4 + 4 + 4 + 9, curves.Count);
    // One group per view of the box.
    Assert.Equal(groups + 4, Doc.Groups.Count);
    Assert.All(curves, c => Assert.Equal(1, c.Attributes.GroupCount));
    // The box itself stays on its layer and in no group.
    Assert.Equal("Default", LayerPath(Doc.Objects.Find(box)));
    Assert.Equal(0, Doc.Objects.Find(box).Attributes.GroupCount);
  }

  static bool Within(RhinoObject o, double x0, double x1, double y0, double y1)
  {
    var b = o.Geometry.GetBoundingBox(true);
    const double t = 1e-9;
    return b.Min.X >= x0 - t && b.Max.X <= x1 + t && b.Min.Y >= y0 - t && b.Max.Y <= y1 + t;
  }

  [Fact]
  public void DialogOptionsAreUsedAndKeptForTheNextRun()
  {
    var box = Box(new Point3d(0, 0, -40));
    Action<Window> answer = w =>
    {
      // The layout (the view first) and the object properties (by output layers second), in the dialog's order.
      var lists = w.Children.OfType<RadioButtonList>().ToList();
      lists[0].SelectedIndex = 0;
      lists[1].SelectedIndex = 1;
      w.Children.OfType<TextBox>().Single().Text = "Drawing";
      w.Children.OfType<CheckBox>().Single(c => c.Text == "Create hidden lines").Checked = true;
      w.UpdateBindings(BindingUpdateMode.Source);
      ((Dialog<Rhino.Commands.Result>)w).DefaultButton.PerformClick();
    };
    EtoPlatform.ModalShowing += answer;
    List<RhinoObject> first;
    try { first = Run($"_Make2D {box} Enter"); }
    finally { EtoPlatform.ModalShowing -= answer; }
    Assert.Equal(4, first.Count);
    Assert.All(first, c => Assert.Equal("Drawing::Visible::Curves", LayerPath(c)));
    Doc.Objects.UnselectAll();
    Assert.All(Run($"_-Make2D {box} Enter"), c => Assert.Equal("Drawing::Visible::Curves", LayerPath(c)));
  }

  [Fact]
  public void ElevationDrawsTheSideSeenFromTheOriginFlatOnWorldXY()
  {
    var box = Box(new Point3d(0, 0, 60));
    // From a point in front of the box, looking along +Y, up along Z (Enter takes the construction plane's normal).
    var curves = Run($"_-Elevation {box} Enter 5,-20,60 5,-10,60 Enter LayerName Side Enter");
    Assert.Equal(4, curves.Count);
    Assert.All(curves, c => Assert.Equal("Side::Visible::Curves", LayerPath(c)));
    Near(new Point3d(0, 0, 0), Box(curves).Min);
    Near(new Point3d(10, 5, 0), Box(curves).Max);
  }
}
