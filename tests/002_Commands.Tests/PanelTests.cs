/*
 * Opens the plug-in's panels through their commands or the Panels API and checks what their
 * controls do to the document and host settings. The panels are shared host state, so each test
 * acts on whatever instance is open. The Find here gives null rather than throwing when no control
 * matches.
 */
using System;
using System.Linq;
using Eto.Forms;
using Rhino;
using Rhino.Geometry;
using Rhino.UI;
using Xunit;

public class PanelTests
{
  static PanelTests() { _ = CommandsTests.Doc; }

  static T Find<T>(Control root, Func<T, bool> match = null) where T : Control =>
    (root as Container)?.Children.OfType<T>().FirstOrDefault(c => match == null || match(c));

  [Fact]
  public void MacroEditorRunsTheTextAsAMacro()
  {
    RhinoApp.RunScript("_MacroEditor", false);
    // The panel is fetched by its id after the command has opened it.
    var panel = (Control)Panels.GetPanel(Commands.Commands.MacroEditorCommand.MacroEditorPanel.PanelId);
    Find<TextArea>(panel).Text = "_-MeshBox 0,0,0 2,2,0 2";
    Find<Rhino.UI.Controls.ImageButton>(panel).PerformClick();
    // Only the macro's box has its top at z 2, so exactly one such mesh must exist.
    Assert.Single(CommandsTests.Doc.Objects.Where(o => o.Geometry is Mesh m && m.GetBoundingBox(true).Max.Z == 2));
  }

  [Fact]
  public void NotificationsPanelOpensForAWarningAndAModalNotificationIsShownWithItsButtons()
  {
    var id = Commands.UI.NotificationsPanel.PanelId;
    RhinoApp.RunScript("_Notifications Show", false);
    Assert.True(Panels.IsPanelVisible(id));
    // Toggle hides the panel that Show opened.
    RhinoApp.RunScript("_Notifications Toggle", false);
    Assert.False(Panels.IsPanelVisible(id));

    var n = new Rhino.Runtime.Notifications.Notification { Title = "Disk", Message = "Low on space", ConfirmButtonTitle = "Clean", SeverityLevel = Rhino.Runtime.Notifications.Notification.Severity.Warning };
    var pressed = new System.Collections.Generic.List<Rhino.Runtime.Notifications.ButtonType>();
    n.ButtonClicked = b => pressed.Add(b);
    // Adding a warning notification to the shared centre reopens the hidden panel.
    Rhino.Runtime.Notifications.NotificationCenter.Notifications.Add(n);
    Assert.True(Panels.IsPanelVisible(id));

    // The default button is clicked and then the abort button. These are recorded as Confirm and
    // then Default.
    Action<Window> click = w => { ((Dialog<bool>)w).DefaultButton.PerformClick(); ((Dialog<bool>)w).AbortButton.PerformClick(); };
    Rhino.Runtime.EtoPlatform.ModalShowing += click;
    try { n.ShowModal(); }
    finally { Rhino.Runtime.EtoPlatform.ModalShowing -= click; }
    Assert.Equal(new[] { Rhino.Runtime.Notifications.ButtonType.Confirm, Rhino.Runtime.Notifications.ButtonType.Default }, pressed.ToArray());
    // Removing the notification keeps it out of the shared centre for later tests.
    Rhino.Runtime.Notifications.NotificationCenter.Notifications.Remove(n);
  }

  [Fact]
  public void TutorialsOpensItsPanel()
  {
    RhinoApp.RunScript("_Tutorials", false);
    Assert.True(Panels.IsPanelVisible(Rhino.UI.DialogPanels.TutorialsPanel.Id));
  }

  [Fact]
  public void NamedSelectionSetsRecordAndRestoreTheSelection()
  {
    RhinoApp.RunScript("_NamedSelectionSets", false);
    var grid = Commands.Commands.NamedSelectionSets.Grid;
    var sets = Commands.Commands.NamedSelectionSets.SelectionSetCollection;
    // A cell built from the first column's template gives the per-row buttons. By their effects
    // below, they record, restore and delete a set.
    var row = (Container)((CustomCell)grid.Columns[0].DataCell).CreateCell(null);
    var buttons = row.Children.OfType<Button>().ToList();
    var a = CommandsTests.Run("_-MeshBox 0,0,0 1,1,0 1").Single();
    var b = CommandsTests.Run("_-MeshBox 5,0,0 6,1,0 1").Single();
    CommandsTests.Doc.Objects.UnselectAll();
    a.Select(true);
    b.Select(true);
    grid.SelectRow(0);
    // With row 0 selected, the two selected boxes are recorded as SelSet1. The New Selection Set
    // row stays last.
    buttons[0].PerformClick();
    Assert.Equal(new[] { "SelSet1", "New Selection Set" }, sets.Select(s => s.Name));
    Assert.Equal(2, sets[0].ObjectCount);

    CommandsTests.Doc.Objects.UnselectAll();
    row.DataContext = sets[0];
    // The row is bound to the recorded set, so restore selects a and b again.
    buttons[1].PerformClick();
    Assert.Equal(new[] { a.Id, b.Id }, CommandsTests.Doc.Objects.GetSelectedObjects(false, false).Select(o => o.Id));
    buttons[2].PerformClick();
    Assert.Single(sets);
    grid.UnselectAll();
    // With no grid row selected, restore and delete leave the single remaining set untouched.
    buttons[1].PerformClick();
    buttons[2].PerformClick();
    Assert.Single(sets);
  }

  [Fact]
  public void EdgeContinuityPanelSetsTheAnalysisLabelsItShows()
  {
    Panels.OpenPanel(typeof(Commands.UI.EdgeContinuity.EdgeContinuityPanel).GUID);
    var panel = (Control)Panels.GetPanel(typeof(Commands.UI.EdgeContinuity.EdgeContinuityPanel).GUID);
    // The tangency flag is read first to prove that toggling the distance box leaves it alone.
    var tangency = UnsafeNativeMethods.CRhEdgeContinuity_ShowTangency();
    var distance = Find<CheckBox>(panel, c => c.Text == "Show distance");
    distance.Checked = !distance.Checked;
    // The native flag follows the check box at once.
    Assert.Equal(distance.Checked, UnsafeNativeMethods.CRhEdgeContinuity_ShowDistance());
    Assert.Equal(tangency, UnsafeNativeMethods.CRhEdgeContinuity_ShowTangency());
  }
}
