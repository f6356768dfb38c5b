/*
 * Drives the BoxEdit panel and the numeric control test dialog through their controls. SelectedBox
 * makes a mesh box and leaves only it selected, so the panel reads and transforms that box.
 * Control values that are set directly reach the bindings only through UpdateBindings, so the
 * tests call it before acting.
 */
using System;
using System.Linq;
using Eto.Forms;
using Rhino.Geometry;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Controls;
using Xunit;
using static CommandsTests;

public class BoxEditTests
{
  /// <summary>
  /// The panel id is the GUID of the BoxEditPanel type, which is found by name; a type that is not
  /// found gives null and the GUID read throws.
  /// </summary>
  static readonly Guid PanelId = typeof(Commands.Commands.BoxEdit.BoxEditCommand).Assembly.GetType("Commands.Commands.BoxEdit.BoxEditPanel").GUID;

  static Guid SelectedBox(Point3d corner)
  {
    // The corners are 10 apart on x and y, with a height of 5: at 100,0,0 the box spans 100 to
    // 110, 0 to 10 and 0 to 5.
    var id = Run($"_-MeshBox {corner} {corner + new Vector3d(10, 10, 0)} 5").Single().Id;
    Doc.Objects.UnselectAll();
    Doc.Objects.Select(id);
    return id;
  }

  [Fact]
  public void PanelSizeAndPositionAppliedTransformTheSelection()
  {
    var id = SelectedBox(new Point3d(100, 0, 0));
    Run("_BoxEdit");
    var panel = (Panel)Panels.GetPanel(PanelId);
    try
    {
      var boxes = panel.Children.OfType<NumericUpDownWithUnitParsing>().ToList();
      Assert.Equal(10, boxes[0].Value);
      // Size X (the pivot is the box's minimum) and position Z (the pivot's).
      boxes[0].Value = 20;
      // Trace: size X of 20 from the minimum gives x 100 to 120, and position Z of 3 gives z 3 to
      // 8.
      boxes[8].Value = 3;
      panel.Children.OfType<Button>().Single(b => b.Text == "Apply").PerformClick();
      var box = Doc.Objects.Find(id).Geometry.GetBoundingBox(true);
      Assert.Equal(new Point3d(100, 0, 3), box.Min);
      Assert.Equal(new Point3d(120, 10, 8), box.Max);
      // The panel reads the moved selection again; a scale of 0.5 with copies keeps the original.
      Assert.Equal(20, boxes[0].Value);
      panel.Children.OfType<CheckBox>().Single(c => c.Text == "Copy objects").Checked = true;
      panel.UpdateBindings(BindingUpdateMode.Source);
      // The copy's maximum x of 110 shows this scale works on x only, from the minimum at 100: 20
      // × 0.5 = 10.
      boxes[3].Value = 0.5;
      panel.Children.OfType<Button>().Single(b => b.Text == "Apply").PerformClick();
      var copy = Doc.Objects.Last();
      Assert.NotEqual(id, copy.Id);
      Assert.Equal(new Point3d(110, 10, 8), copy.Geometry.GetBoundingBox(true).Max);
      Assert.Equal(new Point3d(120, 10, 8), Doc.Objects.Find(id).Geometry.GetBoundingBox(true).Max);
    }
    finally
    {
      // The copy option is cleared and the panel hidden, so later uses of the panel neither copy
      // nor find it shown.
      panel.Children.OfType<CheckBox>().Single(c => c.Text == "Copy objects").Checked = false;
      panel.UpdateBindings(BindingUpdateMode.Source);
      Run("_-BoxEdit Visible=No");
    }
    Assert.False(Panels.IsPanelVisible(PanelId));
    Run("_-BoxEdit Visible=Toggle");
    Assert.True(Panels.IsPanelVisible(PanelId));
    Run("_-BoxEdit Visible=Toggle");
    Assert.False(Panels.IsPanelVisible(PanelId));
  }

  [Fact]
  public void NumericControlTestDialogHandsTypedValuesToItsModel()
  {
    Action<Window> answer = w =>
    {
      // The first numeric box of whatever modal window shows is set to 2.5.
      var box = w.Children.OfType<NumericUpDownWithUnitParsing>().First();
      box.Value = 2.5;
      w.UpdateBindings(BindingUpdateMode.Source);
    };
    EtoPlatform.ModalShowing += answer;
    string printed;
    try { printed = Printed("_TestBoxEditNumericControl"); }
    finally { EtoPlatform.ModalShowing -= answer; }
    Assert.Contains("Value.set(2.5)", printed);
    // A second run reads 2.5 back, so the model keeps the value between runs.
    Assert.Contains("Value.get(2.5)", Printed("_TestBoxEditNumericControl"));
  }
}
