/*
 * Builds the settings dialog for a quad-remesh command as three stacked Eto tables, all bound to
 * one QuadRemesherViewModel that the constructor creates from the document and persistent
 * settings. Most control values and their enabled or visible states are carried by data bindings,
 * not event code. Only the two drop-downs and the guide-curve button call view-model methods
 * directly: PreviewClick and GetGuideCurves. When the dialog closes without a Success result, the
 * view model is told it was cancelled.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.UI.Forms;

namespace QuadRemesh.UI
{
  using Eto.Forms;

  public class QuadRemeshDialogUi : CommandDialog
  {
    /// <summary>
    /// Same instance as DataContext; the event handlers below reach the view model through this
    /// field rather than through bindings.
    /// </summary>
    public readonly QuadRemesherViewModel Vm;

    public QuadRemeshDialogUi(
      Rhino.RhinoDoc doc,
      Rhino.PersistentSettings settings)
    {

      // PersistentSettings is set by the object initializer, so it is assigned only after the view
      // model's constructor has returned.
      var vm = new QuadRemesherViewModel(doc)
      {
        PersistentSettings = settings,
      };

      Vm = vm;

      // Every BindDataContext call in the builder methods resolves its QuadRemesherViewModel
      // lambda against this object.
      DataContext = vm;

      // The whole layout is built once here, so controls and bindings exist for the dialog's
      // lifetime.
      Content = CreateMainTable();

      // Closing fires on every close path, so the dialog Result is what tells OK apart from
      // Cancel or the window close box.
      Closing += (sender, args) => {
        // The view model is told the dialog was cancelled only when the dialog was not confirmed
        // with the default button.
        if (Result != Rhino.Commands.Result.Success) {
          Vm?.DialogCancelled();
        }
      };
    }



    /// <summary>
    /// Stacks the sizing section, the checkbox section and the preview statistics, with a separator
    /// row between each pair.
    /// </summary>
    TableLayout CreateMainTable()
    {
      var mainTable = new TableLayout
      {
        Padding = new Padding(10)
      };

      mainTable.Rows.Add(new TableRow(
        new TableCell(WideControlTable(),false)));
      mainTable.Rows.Add(new LabelSeparator());

      mainTable.Rows.Add(new TableRow(
        new TableCell(CheckBoxControlTable(),false)));
      mainTable.Rows.Add(new LabelSeparator());

      mainTable.Rows.Add(new TableRow(
        new TableCell(PreviewInfoTable(),false)));

      return mainTable;
    }

    /// <summary>
    /// Builds the sizing, surface-edge, symmetry and guide-curve rows as a two-column label/control
    /// grid, all placed in the table named symmetryAxisTable.
    /// </summary>
    TableLayout WideControlTable()
    {
      var targetQuadCountRadioButton = new RadioButton
      {
        Text = LOC.STR("Target Quad Count:")
      };
      targetQuadCountRadioButton.BindDataContext(
        c => c.Checked,
        (QuadRemesherViewModel m) => m.EnableTargetQuadCount,
        DualBindingMode.TwoWay);

      // Passing the first radio button as the controller puts both in one group, so checking one
      // unchecks the other. Both Checked states are bound two-way, so each flip updates both
      // view-model flags.
      var targetEdgeLengthRadioButton = new RadioButton(targetQuadCountRadioButton)
      {
        Text = LOC.STR("Target Edge Length:")
      };
      targetEdgeLengthRadioButton.BindDataContext(
        c => c.Checked,
        (QuadRemesherViewModel m) => m.EnableTargetEdgeLength,
        DualBindingMode.TwoWay);

      // The fixed 0.01 minimum applies only until the MinValue binding below supplies
      // MinEdgeLength from the view model.
      var targetEdgeLength = new NumericUpDownWithUnitParsing(true)
      {
        MinValue = 0.01,
        MaxValue = double.MaxValue,
        Increment = 0.01,
        MaximumDecimalPlaces = 2,
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.TextChangeAndLostFocus
      };
      targetEdgeLength.BindDataContext(
          c => c.MinValue,
          (QuadRemesherViewModel m) => m.MinEdgeLength,
          DualBindingMode.TwoWay);
      targetEdgeLength.BindDataContext(
          c => c.Value,
          (QuadRemesherViewModel m) => m.TargetEdgeLength,
          DualBindingMode.TwoWay);
      // The edge-length box is enabled only while its radio button's flag is true, so at most one
      // sizing mode is editable at a time.
      targetEdgeLength.BindDataContext(
          c => c.Enabled,
          (QuadRemesherViewModel m) => m.EnableTargetEdgeLength,
          DualBindingMode.TwoWay);

      // Only a minimum of 1 is set here; range, increment and decimal places are left at the
      // control's defaults.
      var targetQuadCount = new NumericUpDownWithUnitParsing(true)
      {
        MinValue = 1,
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.TextChangeAndLostFocus
      };
      targetQuadCount.BindDataContext(
          c => c.Value,
          (QuadRemesherViewModel m) => m.TargetQuadCount,
          DualBindingMode.TwoWay);
      targetQuadCount.BindDataContext(
          c => c.Enabled,
          (QuadRemesherViewModel m) => m.EnableTargetQuadCount,
          DualBindingMode.TwoWay);

      // Bounded 0 to 100 to match the percentage in its row label.
      var adaptiveSize = new NumericUpDownWithUnitParsing(true)
      {
        MinValue = 0,
        MaxValue = 100,
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.TextChangeAndLostFocus
      };
      adaptiveSize.BindDataContext(
          c => c.Value,
          (QuadRemesherViewModel m) => m.AdaptiveSize,
          DualBindingMode.TwoWay);
      // Adaptive size and adaptive quad count share EnableTargetQuadCount, so they are editable
      // only in quad-count mode.
      adaptiveSize.BindDataContext(
          c => c.Enabled,
          (QuadRemesherViewModel m) => m.EnableTargetQuadCount,
          DualBindingMode.TwoWay);

      var adaptiveQuadCount = new CheckBox();
      adaptiveQuadCount.BindDataContext(c => c.Checked, (QuadRemesherViewModel m) => m.AdaptiveQuadCount);
      adaptiveQuadCount.BindDataContext(
          c => c.Enabled,
          (QuadRemesherViewModel m) => m.EnableTargetQuadCount,
          DualBindingMode.TwoWay);

      var useBrepFacesMenu = new DropDown();
      // The list's item order defines the index values, because SelectedIndex is bound straight to
      // EngineSettings.UseBrepFacesMode.
      useBrepFacesMenu.BindDataContext(c => c.DataStore, (QuadRemesherViewModel m) => m.BrepFaceOptions);
      useBrepFacesMenu.BindDataContext(
          c => c.SelectedIndex,
          (QuadRemesherViewModel m) => m.EngineSettings.UseBrepFacesMode,
          DualBindingMode.TwoWay);
      useBrepFacesMenu.BindDataContext(
          c => c.Enabled,
          (QuadRemesherViewModel m) => m.EnableBrepFacesDropDown,
          DualBindingMode.TwoWay);

      // Besides updating the bound index, each selection change asks the view model for a fresh
      // preview at once.
      useBrepFacesMenu.SelectedIndexChanged += (sender, args) =>
      {
        Vm.PreviewClick();
      };

      var guideCurvesButton = new Button
      {
        Text = LOC.STR("Select Curves")
      };

      // PushPickButton moves the dialog out of the way while the callback runs, so GetGuideCurves
      // can take a selection in the viewports.
      guideCurvesButton.Click += (sender, e) =>
      {
        this.PushPickButton((s, e2) =>
        {
          Vm?.GetGuideCurves();
        });
      };

      var curveTypeListMenu = new DropDown();
      // CurveTypeList supplies the entries, and the chosen position goes to
      // CurveInterpolationTypeSelectedIndex. The list is enabled by CurveTypeControlsEnabled,
      // separately from the guide-curve button.
      curveTypeListMenu.BindDataContext(c => c.DataStore, (QuadRemesherViewModel m) => m.CurveTypeList);
      curveTypeListMenu.BindDataContext(
          c => c.SelectedIndex,
          (QuadRemesherViewModel m) => m.CurveInterpolationTypeSelectedIndex,
          DualBindingMode.TwoWay);
      curveTypeListMenu.BindDataContext(
          c => c.Enabled,
          (QuadRemesherViewModel m) => m.CurveTypeControlsEnabled,
          DualBindingMode.TwoWay);

      // As with the surface-edge list, changing the curve influence triggers an immediate preview.
      curveTypeListMenu.SelectedIndexChanged += (sender, args) =>
      {
        Vm.PreviewClick();
      };

      // The three axis boxes are independent flags, so any combination from none to all three can
      // be set.
      var symmetryX = new CheckBox
      {
        Text = LOC.STR("X")
      };
      symmetryX.BindDataContext(c => c.Checked, (QuadRemesherViewModel m) => m.SymmetryX);

      var symmetryY = new CheckBox
      {
        Text = LOC.STR("Y")
      };
      symmetryY.BindDataContext(c => c.Checked, (QuadRemesherViewModel m) => m.SymmetryY);

      var symmetryZ = new CheckBox
      {
        Text = LOC.STR("Z")
      };
      symmetryZ.BindDataContext(c => c.Checked, (QuadRemesherViewModel m) => m.SymmetryZ);

      var symmetryAxisTable = new TableLayout
      {
        Padding = new Padding(10, 4, 4, 4),
        Spacing = new Size(8, 8)
      };
      // Labels are vertically centred so they line up with the taller numeric and drop-down
      // controls in the same row.
      symmetryAxisTable.Styles.Add<Label>(null, l => l.VerticalAlignment = VerticalAlignment.Center);


      symmetryAxisTable.Rows.Add(new TableRow(
        new TableCell(targetEdgeLengthRadioButton), new TableCell(targetEdgeLength)));
      symmetryAxisTable.Rows.Add(new TableRow(
        new TableCell(targetQuadCountRadioButton), new TableCell(targetQuadCount)));
      symmetryAxisTable.Rows.Add(new TableRow(new TableCell(new Label { Text = LOC.STR("Adaptive Size %:") }), new TableCell(adaptiveSize)));
      symmetryAxisTable.Rows.Add(new TableRow(new TableCell(new Label { Text = LOC.STR("Adaptive Quad Count:") }), new TableCell(adaptiveQuadCount)));

      // A nested one-row table keeps the X, Y and Z boxes side by side; the trailing empty cell
      // takes any spare width.
      var symmetryAxisCheckbox = new TableLayout
      {
        Spacing = new Size(8, 8)
      };
      symmetryAxisCheckbox.Rows.Add(new TableRow(symmetryX, symmetryY, symmetryZ, new TableCell(null)));

      // A row of empty cells whose scaled third cell adds spacing between the sizing rows and the
      // options below.
      symmetryAxisTable.Rows.Add(new TableRow(new TableCell(null), new TableCell(null), new TableCell(null,true)));
      symmetryAxisTable.Rows.Add(new TableRow(new TableCell(new Label { Text = LOC.STR("Use Surface Edges:") }), new TableCell(useBrepFacesMenu)));
      symmetryAxisTable.Rows.Add(new TableRow(new TableCell(new Label { Text = LOC.STR("Symmetry Axis:") }), new TableCell(symmetryAxisCheckbox)));
      symmetryAxisTable.Rows.Add(new TableRow(new TableCell(new Label
      {
        Text = LOC.STR("Guide Curves:")
      }), new TableCell(guideCurvesButton)));
      symmetryAxisTable.Rows.Add(new TableRow(new TableCell(new Label
      {
        Text = LOC.STR("Curve Influence:")
      }), new TableCell(curveTypeListMenu)));

      return symmetryAxisTable;
    }

    /// <summary>
    /// Builds a two-column grid, with hard-edge and SubD options on the left and preview options on
    /// the right.
    /// </summary>
    TableLayout CheckBoxControlTable()
    {
      var detectHardEdges = new CheckBox
      {
        Text = LOC.STR("Detect Hard Edges")
      };
      detectHardEdges.BindDataContext(c => c.Checked, (QuadRemesherViewModel m) => m.DetectHardEdges);

      var convertToSubD = new CheckBox
      {
        Text = LOC.STR("Convert to SubD")
      };
      convertToSubD.BindDataContext(c => c.Checked, (QuadRemesherViewModel m) => m.ConvertToSubD);

      var interpolateSubD = new CheckBox
      {
        Text = LOC.STR("Interpolate SubD")
      };
      interpolateSubD.BindDataContext(c => c.Checked, (QuadRemesherViewModel m) => m.InterpolateSubD);
      // Interpolate SubD is editable only while Convert to SubD is checked; Crease SubD below
      // follows the same rule.
      interpolateSubD.BindDataContext(
          c => c.Enabled,
          (QuadRemesherViewModel m) => m.ConvertToSubD,
          DualBindingMode.TwoWay);

      var preview = new CheckBox
      {
        Text = LOC.STR("Preview")
      };

      if (Eto.EtoEnvironment.Platform.IsWindows)
      {
        // On Windows the Checked-to-Preview update is deferred by 0.1 seconds, so a quick run of
        // toggles reaches the view model as fewer preview changes. Other platforms bind it
        // directly.
        preview.BindDataContext(
          Binding.Property((CheckBox c) => (bool)c.Checked).AfterDelay(0.1, true),
          Binding.Property((QuadRemesherViewModel m) => m.Preview),
          DualBindingMode.TwoWay);
      }
      else
      {
        preview.BindDataContext(c => c.Checked, (QuadRemesherViewModel m) => m.Preview);
      }

      var hideDocObjects = new CheckBox
      {
        Text = LOC.STR("Hide Input Objects")
      };
      hideDocObjects.BindDataContext(c => c.Checked, (QuadRemesherViewModel m) => m.HideDocObjects);
      // Hiding input objects is offered only while preview is on.
      hideDocObjects.BindDataContext(
          c => c.Enabled,
          (QuadRemesherViewModel m) => m.Preview,
          DualBindingMode.TwoWay);

      var subdCrease = new CheckBox
      {
        Text = LOC.STR("Crease SubD")
      };
      subdCrease.BindDataContext(c => c.Checked, (QuadRemesherViewModel m) => m.SubDCrease);
      subdCrease.BindDataContext(
          c => c.Enabled,
          (QuadRemesherViewModel m) => m.ConvertToSubD,
          DualBindingMode.TwoWay);

      var checkboxTable = new TableLayout
      {
        Padding = new Padding(10, 4, 4, 4),
        Spacing = new Size(8, 8)
      };
      checkboxTable.Styles.Add<Label>(null, l => l.VerticalAlignment = VerticalAlignment.Center);

      // The right-hand cells scale, so the left column keeps its natural width and the right
      // column takes the remaining space.
      checkboxTable.Rows.Add(new TableRow(new TableCell(detectHardEdges), new TableCell(preview,true)));
      checkboxTable.Rows.Add(new TableRow(new TableCell(convertToSubD), new TableCell(hideDocObjects,true)));
      checkboxTable.Rows.Add(new TableRow(new TableCell(subdCrease), new TableCell(null, true)));
      checkboxTable.Rows.Add(new TableRow(new TableCell(interpolateSubD), new TableCell(null, true)));

      return checkboxTable;
    }

    /// <summary>
    /// Builds the statistics row, shown only while preview is on.
    /// </summary>
    TableLayout PreviewInfoTable()
    {

      // The literal text is replaced once the binding supplies the view model's FaceCount string.
      var faceCountLabel = new Label()
      {
        Text = "Face count: 0"
      };
      faceCountLabel.BindDataContext(c=>c.Text, (QuadRemesherViewModel m) => m.FaceCount);
      faceCountLabel.BindDataContext(
          c => c.Visible,
          (QuadRemesherViewModel m) => m.Preview,
          DualBindingMode.TwoWay);

      var averageEdgeLabel = new Label()
      {
        Text = "Average Edge: 0"
      };
      // AverageEdgeLength is bound to Text, so the view model supplies the full display string,
      // not a number.
      averageEdgeLabel.BindDataContext(c => c.Text, (QuadRemesherViewModel m) => m.AverageEdgeLength);
      averageEdgeLabel.BindDataContext(
          c => c.Visible,
          (QuadRemesherViewModel m) => m.Preview,
          DualBindingMode.TwoWay);

      var infoPanelTable = new TableLayout
      {
        Padding = new Padding(10, 4, 4, 4),
        Spacing = new Size(6, 6)
      };

      infoPanelTable.Rows.Add(new TableRow(
        new TableCell(averageEdgeLabel,true), new TableCell(faceCountLabel)));
      // Adds an empty label row beneath the statistics as bottom spacing.
      infoPanelTable.Rows.Add(new TableRow(new TableCell(new Label(), false), new TableCell(null, true)));

      return infoPanelTable;
    }
  }
}
