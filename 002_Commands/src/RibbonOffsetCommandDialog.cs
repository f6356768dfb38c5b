/*
 * Builds the options dialog for the ribbon offset command and connects every control to a
 * RibbonOffsetViewModel, which becomes the dialog's DataContext. The view model is filled from the
 * constructor arguments, and each control is bound to one of its properties, most of them two-way.
 * Several bindings push control changes only after a short delay, so a burst of edits reaches the
 * model once. When the dialog is shown, the model is asked to build the offset if it has no offset
 * curve yet. On closing, the model's preview conduit is reset and the views are redrawn. The
 * controls are arranged in three sections, each headed by a labelled separator.
 */
using System;
using System.ComponentModel;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Geometry;
using Rhino.UI.Controls;
using Label = Eto.Forms.Label;

namespace Commands
{
  namespace UI
  {
    class RibbonOffsetCommandDialog : Rhino.UI.Forms.CommandDialog
    {
      public RibbonOffsetCommandDialog(RhinoDoc doc, Curve inputCurve, Rhino.PersistentSettings settings, Point3d offsetSideLocation, Vector3d directionVector3D)
      {
        
        Title = Rhino.UI.LOC.STR( "Ribbon offset options");

        // All BindDataContext calls below resolve their model properties against this object, so
        // the view model is where the command reads the chosen options.
        DataContext = new RibbonOffsetViewModel
        {
          Document = doc,
          InputCurve = inputCurve,
          OffsetSideLocation = offsetSideLocation,
          Settings = settings,
          DirectionVector3D = directionVector3D
        };

        // Shown starts the first computation, and Closing clears the preview; both handlers do
        // nothing unless DataContext is still a RibbonOffsetViewModel.
        Shown += RibbonOffsetCommandDialog_Shown;
        Closing += RibbonOffsetCommandDialog_Closing;

        var offsetDistanceLabel = new Label {Text = Rhino.UI.LOC.STR("Offset distance:")};
        // The distance is limited to zero or more and steps by 1 with two decimals.
        var offsetDistance = new Eto.Forms.NumericStepper
        {
          MinValue = 0.0,
          Value = 1.0,
          Increment = 1.0,
          DecimalPlaces = 2
        };
        // AfterDelay with reset set to true restarts the 0.2 s timer on every change. Rapid clicks
        // or typing therefore reach OffsetDistance as a single update once the value settles.
        offsetDistance.BindDataContext(Binding.Property((NumericStepper control) => control.Value).AfterDelay(0.2, true),
          Binding.Property((RibbonOffsetViewModel m) => m.OffsetDistance), DualBindingMode.TwoWay);

        var blendRadiusLabel = new Label {Text = Rhino.UI.LOC.STR("Blend radius:")};
        // A minimum of 0.01 keeps the blend radius above zero.
        var blendRadius = new Eto.Forms.NumericStepper
        {
          Value = 1.0,
          Increment = 0.1,
          DecimalPlaces = 2,
          MinValue = 0.01
        };
        blendRadius.BindDataContext(Binding.Property((NumericStepper control) => control.Value).AfterDelay(0.2, true),
          Binding.Property((RibbonOffsetViewModel m) => m.BlendRadius), DualBindingMode.TwoWay);

        // This first radio button anchors the group. The other two pass it to their constructors,
        // so checking one unchecks the rest. Each button's Checked state is bound to its own
        // boolean on the model.
        var notChangeRadio = new Eto.Forms.RadioButton {Text = Rhino.UI.LOC.STR("Do not change offset curve") };
        notChangeRadio.BindDataContext((RadioButton r) => r.Checked, (RibbonOffsetViewModel vm) => vm.DoNotRebuild, DualBindingMode.TwoWay);

        var rebuildRadio = new Eto.Forms.RadioButton(notChangeRadio) {Text = Rhino.UI.LOC.STR("Rebuild offset curve with")};
        rebuildRadio.BindDataContext((RadioButton r) => r.Checked, (RibbonOffsetViewModel vm) => vm.RebuildCurve, DualBindingMode.TwoWay);
        
        // The control point count is a whole number, with 5 as the lowest allowed value.
        var rebuildCurveControlPoints = new Eto.Forms.NumericStepper {MinValue = 5d, DecimalPlaces = 0, Increment = 1, Value = 5};
        // Enabled follows RebuildCurve, so the count can be edited only while the rebuild option
        // is selected.
        rebuildCurveControlPoints.BindDataContext((Eto.Forms.NumericStepper c) => c.Enabled, (RibbonOffsetViewModel vm) => vm.RebuildCurve, DualBindingMode.TwoWay);
        rebuildCurveControlPoints.BindDataContext(Binding.Property((Eto.Forms.NumericStepper c) => c.Value).AfterDelay(0.1, true), Binding.Property((RibbonOffsetViewModel m) => m.ControlPointCount), DualBindingMode.TwoWay);

        var refitCurveRadio = new Eto.Forms.RadioButton(notChangeRadio) {Text = Rhino.UI.LOC.STR("Refit offset curve within") };
        refitCurveRadio.BindDataContext((RadioButton r) => r.Checked, (RibbonOffsetViewModel vm) => vm.RefitCurve, DualBindingMode.TwoWay);
        
        // The refit tolerance can go down to 0, in steps of 0.1 with two decimals.
        var refitCurveTolerance = new Eto.Forms.NumericStepper { MinValue = 0d, Increment = 0.1, DecimalPlaces = 2, Value = 0.01};
        refitCurveTolerance.BindDataContext(Binding.Property((Eto.Forms.NumericStepper c) => c.Value).AfterDelay(0.1, true), Binding.Property((RibbonOffsetViewModel m) => m.RefitValue), DualBindingMode.TwoWay);
        // Enabled follows RefitCurve, in the same way as the control point stepper follows
        // RebuildCurve.
        refitCurveTolerance.BindDataContext((Eto.Forms.NumericStepper c) => c.Enabled, (RibbonOffsetViewModel vm) => vm.RefitCurve, DualBindingMode.TwoWay);

        // Only the selected index is stored in RibbonGenerationIndex, so the order of the items
        // defines its meaning: 0 None, 1 Loft, 2 Sweep 2 Rail, 3 Mixed. Reordering or inserting
        // items changes what each stored index selects.
        var ribbonTypeDropdown = new Eto.Forms.DropDown();
        ribbonTypeDropdown.Items.Clear();
        ribbonTypeDropdown.Items.Add(Rhino.UI.LOC.STR("None"));
        ribbonTypeDropdown.Items.Add(Rhino.UI.LOC.STR("Loft"));
        ribbonTypeDropdown.Items.Add(Rhino.UI.LOC.STR("Sweep 2 Rail"));
        ribbonTypeDropdown.Items.Add(Rhino.UI.LOC.STR("Mixed Sweep2 / NetworkSrf"));
        ribbonTypeDropdown.BindDataContext(Binding.Property((DropDown c) => c.SelectedIndex).AfterDelay(0.1, true), Binding.Property((RibbonOffsetViewModel m) => m.RibbonGenerationIndex), DualBindingMode.TwoWay);
        

        var crossSectionsSimpleCheckbox = new Eto.Forms.CheckBox {Text = Rhino.UI.LOC.STR("Ruled cross sections"), Checked = false};
        // Checkbox changes go through a shorter 0.05 s delay than the numeric steppers.
        crossSectionsSimpleCheckbox.BindDataContext(Binding.Property((CheckBox c) => c.Checked).AfterDelay(0.05, true), Binding.Property((RibbonOffsetViewModel m) => m.SimpleCrossSections), DualBindingMode.TwoWay);
        
        var generateResultCheckbox = new Eto.Forms.CheckBox {Text = Rhino.UI.LOC.STR("Preview")};
        generateResultCheckbox.BindDataContext(Binding.Property((CheckBox c) => c.Checked).AfterDelay(0.05, true), Binding.Property((RibbonOffsetViewModel m) => m.ShowPreview), DualBindingMode.TwoWay);

        var crossSectionsOutputCheckbox = new Eto.Forms.CheckBox {Text = Rhino.UI.LOC.STR("Output cross sections")};
        // This checkbox and the next one give no binding mode and no delay, so they use the
        // default mode and update the model immediately.
        crossSectionsOutputCheckbox.BindDataContext(c => c.Checked, (RibbonOffsetViewModel m) => m.ExportCrossSections);

        var segmentsOutputCheckbox = new Eto.Forms.CheckBox {Text = $"Output curve segments"};
        segmentsOutputCheckbox.BindDataContext(c => c.Checked, (RibbonOffsetViewModel m) => m.ExportSegments);


        // This is the outer layout that stacks the three sections. The tables below are built
        // first and added to it at the end.
        var layout = new Eto.Forms.TableLayout
        {
          Spacing = new Size(4, 4),
          Padding = new Padding(10)
        };

        var dialogLayout = new Eto.Forms.TableLayout
        {
          Spacing = new Size(4, 4),
          Padding = new Padding(4, 0, 0, 0)
        };
        // The third cell is null and scales horizontally, so it absorbs the extra width and the
        // label and stepper keep their natural size.
        dialogLayout.Rows.Add(new TableRow(new TableCell(offsetDistanceLabel), new TableCell(offsetDistance), new TableCell(null, true)));
        dialogLayout.Rows.Add(new TableRow(new TableCell(blendRadiusLabel), new TableCell(blendRadius)));


        var offsetCurveTable = new Eto.Forms.TableLayout
        {
          Spacing = new Size(4, 4),
          Padding = new Padding(4, 8, 0, 0)
        };
        offsetCurveTable.Rows.Add(new TableRow(new TableCell(notChangeRadio)));
        // The rebuild row has three cells: the radio button, the count stepper and a trailing
        // "control points" label, which read as one phrase.
        offsetCurveTable.Rows.Add(new TableRow(new TableCell(rebuildRadio), new TableCell(rebuildCurveControlPoints), new TableCell(new Label {Text = Rhino.UI.LOC.STR("control points")})));
        offsetCurveTable.Rows.Add(new TableRow(new TableCell(refitCurveRadio), new TableCell(refitCurveTolerance)));

        var ribbonSurfaceTable = new Eto.Forms.TableLayout
        {
          Spacing = new Size(4, 4),
          Padding = new Padding(4, 8, 0, 0)
        };
        // The dropdown cell does not scale, so the dropdown keeps its own width instead of
        // stretching across the dialog.
        ribbonSurfaceTable.Rows.Add(new TableRow(new TableCell(new Label{Text = Rhino.UI.LOC.STR("Surface creation method:")}), new TableCell(ribbonTypeDropdown, false)));
        // This row of two empty cells adds a blank gap between the dropdown and the checkboxes.
        ribbonSurfaceTable.Rows.Add(new TableRow(new TableCell(), new TableCell()));
        // The checkboxes sit in the second column, aligned under the dropdown, while the first
        // cell stays empty.
        ribbonSurfaceTable.Rows.Add(new TableRow(new TableCell(null), new TableCell(crossSectionsSimpleCheckbox)));
        ribbonSurfaceTable.Rows.Add(new TableRow(new TableCell(), new TableCell(generateResultCheckbox)));

        var additionalOutputTable = new Eto.Forms.TableLayout
        {
          Spacing = new Size(4, 4),
          Padding = new Padding(4, 8, 0, 0)
        };
        additionalOutputTable.Rows.Add(new TableRow(new TableCell(crossSectionsOutputCheckbox)));
        additionalOutputTable.Rows.Add(new TableRow(new TableCell(segmentsOutputCheckbox)));
       

        // Each section header is a LabelSeparator wrapped in its own TableLayout, which gives it
        // 10 units of bottom padding.
        layout.Rows.Add(new TableRow(new TableCell(new TableLayout(new LabelSeparator{Text = Rhino.UI.LOC.STR("Offset curve options")}){Padding = new Padding(0,0,0,10)})));
        layout.Rows.Add(new TableRow(new TableCell(dialogLayout, true)));
        layout.Rows.Add(new TableRow(new TableCell(offsetCurveTable)));
        layout.Rows.Add(new TableRow(new TableCell(new TableLayout(new LabelSeparator { Text = Rhino.UI.LOC.STR("Ribbon surface options") }){Padding = new Padding(0, 0, 0, 10)})));
        layout.Rows.Add(new TableRow(new TableCell(ribbonSurfaceTable)));
        layout.Rows.Add(new TableRow(new TableCell(new TableLayout(new LabelSeparator {Text = Rhino.UI.LOC.STR("Additional output options")}){Padding = new Padding(0, 0, 0, 10)})));
        // The output table is added directly rather than wrapped in a TableCell like the other
        // rows.
        layout.Rows.Add(additionalOutputTable);
        
        Content = layout;
      }

      /// <summary>
      /// The preview is built only when the model has no offset curve yet; a model that already
      /// holds one is left as it is.
      /// </summary>
      private void RibbonOffsetCommandDialog_Shown(object sender, EventArgs e)
      {
        if (!(DataContext is RibbonOffsetViewModel vm))
          return;
        if (vm.OffsetCurve == null) 
          vm.CreateRibbonOffset();
        
      }

      private void RibbonOffsetCommandDialog_Closing(object sender, CancelEventArgs e)
      {
        if (!(DataContext is RibbonOffsetViewModel vm))
          return;
        // Resetting clears the conduit's geometry and disables it. The redraw that follows removes
        // the preview still visible in the views, which would otherwise remain until the next
        // redraw.
        vm.DrawOffsetPreviewConduit.Reset();
        vm.Document.Views.Redraw();
      }
    }
  }
}
