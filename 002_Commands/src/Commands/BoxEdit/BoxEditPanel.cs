/*
 * Builds the BoxEdit panel's Eto controls and binds them to one BoxEditViewModel, created for the
 * panel's document serial number and set as its DataContext. Size, scale, position and rotation
 * each get a row with three number boxes, driven by the view model's per-axis field view models,
 * and a lock check box. Drop-downs, radio lists and check boxes bind by index or bool to
 * view-model properties. Apply and Reset both end with UpdatePanelControls(true), and the shown,
 * hidden and closing callbacks hook events, stop drawing and unhook events.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using Rhino.UI.Controls;

namespace Commands.Commands.BoxEdit
{
  /// <summary>
  /// The BoxEdit panel: size, scale, position and rotation of the selection's box in X, Y and Z
  /// (each row with its lock, the locked rows following one axis), the pivot per axis, per-object
  /// and construction-plane modes, and Apply and Reset. Its BoxEditViewModel, made for the
  /// panel's document, does the work; Apply hands the staged transforms to ApplyBoxEdit.
  /// </summary>
  [Guid("C4B2A9E3-5D71-4F08-9B6A-2E81D3F47C15")]
  class BoxEditPanel : Panel, IPanel
  {
    /// <summary>
    /// The panel ID comes from the class's Guid attribute, so that attribute is the only place it
    /// is set.
    /// </summary>
    public static Guid PanelId => typeof(BoxEditPanel).GUID;

    public BoxEditPanel(uint documentSerialNumber)
    {
      ViewModel = new BoxEditViewModel(documentSerialNumber);
      // Controls added below inherit this DataContext, so their BindDataContext calls read and
      // write this view model.
      DataContext = ViewModel;

      var apply = new Button { Text = Localization.LocalizeString("Apply", 874) };
      apply.Click += (sender, e) => Apply();
      var reset = new Button { Text = Localization.LocalizeString("Reset", 875) };
      // Reset only re-reads the controls through the view model, the same call Apply ends with.
      reset.Click += (sender, e) => ViewModel.UpdatePanelControls(true);

      var selected = new Label();
      selected.TextBinding.BindDataContext((BoxEditViewModel m) => m.SelectedObjectText);

      // The selected index stands for the axis in UniformConstraint: 0 is X, 1 is Y, 2 is Z.
      var uniform = new RadioButtonList { Orientation = Orientation.Horizontal, Items = { "X", "Y", "Z" } };
      uniform.SelectedIndexBinding.BindDataContext((BoxEditViewModel m) => m.UniformConstraint);
      uniform.BindDataContext(c => c.Enabled, (BoxEditViewModel m) => m.EnableUniformConstraint);

      var pivots = new TableLayout { Spacing = new Size(4, 4) };
      // Each axis gets its own drop-down; index 0 is Min, 1 is Center, 2 is Max.
      pivots.Rows.Add(new TableRow(new Label { Text = Localization.LocalizeString("Pivot", 876) }, Pivot(m => m.PivotX), Pivot(m => m.PivotY), Pivot(m => m.PivotZ)));
      pivots.BindDataContext(c => c.Enabled, (BoxEditViewModel m) => m.EnablePivots);

      var pivot_mode = new DropDown
      {
        Items =
        {
          Localization.LocalizeString("Bounding box", 880),
          Localization.LocalizeString("Gumball", 881),
          Localization.LocalizeString("Block insertion point", 882)
        }
      };
      // PivotMode follows the item order: 0 is bounding box, 1 is gumball, 2 is block insertion
      // point.
      pivot_mode.SelectedIndexBinding.BindDataContext((BoxEditViewModel m) => m.PivotMode);

      var local = Check("Transform objects individually", 883, m => m.LocalMode);
      local.BindDataContext(c => c.Enabled, (BoxEditViewModel m) => m.EnableLocal);
      var cplane = new RadioButtonList
      {
        Orientation = Orientation.Horizontal,
        Items = { Localization.LocalizeString("World", 884), Localization.LocalizeString("CPlane", 885) }
      };
      // CPlaneMode 0 is World and 1 is CPlane.
      cplane.SelectedIndexBinding.BindDataContext((BoxEditViewModel m) => m.CPlaneMode);

      // In the header row, the leading null sits over the label column and the trailing null over
      // the lock column, so X, Y and Z line up with the three boxes.
      var fields = new TableLayout
      {
        Spacing = new Size(4, 4),
        Rows =
        {
          new TableRow(null, new Label { Text = "X" }, new Label { Text = "Y" }, new Label { Text = "Z" }, null),
          Row("Size", 886, ViewModel.SizeXViewModel, ViewModel.SizeYViewModel, ViewModel.SizeZViewModel, m => m.SizeIncrement, m => m.SizeLock),
          Row("Scale", 887, ViewModel.ScaleXViewModel, ViewModel.ScaleYViewModel, ViewModel.ScaleZViewModel, m => m.ScaleIncrement, m => m.ScaleLock),
          Row("Position", 888, ViewModel.PositionXViewModel, ViewModel.PositionYViewModel, ViewModel.PositionZViewModel, m => m.PositionIncrement, m => m.PositionLock),
          Row("Rotation", 889, ViewModel.RotationXViewModel, ViewModel.RotationYViewModel, ViewModel.RotationZViewModel, m => m.RotationIncrement, m => m.RotationLock),
          new TableRow(new Label { Text = Localization.LocalizeString("Lock to", 890) }, new TableCell(uniform), null)
        }
      };
      // One binding enables or disables the whole grid, locks and lock-to choice included.
      fields.BindDataContext(c => c.Enabled, (BoxEditViewModel m) => m.EnableUi);

      // The final null row takes the leftover height, keeping the rows packed at the top.
      Content = new TableLayout
      {
        Padding = new Padding(6),
        Spacing = new Size(6, 6),
        Rows =
        {
          selected,
          fields,
          new LabelSeparator { Text = Localization.LocalizeString("Pivot", 876) },
          pivot_mode,
          pivots,
          new LabelSeparator { Text = Localization.LocalizeString("Options", 891) },
          local,
          cplane,
          Check("Show bounding box", 892, m => m.ShowBbox),
          Check("Copy objects", 893, m => m.CopyObjects),
          Check("Select copied objects", 894, m => m.SelectCopiedObjects),
          new TableRow(new StackLayout { Orientation = Orientation.Horizontal, Spacing = 6, Items = { apply, reset } }),
          null
        }
      };
    }

    internal BoxEditViewModel ViewModel { get; }

    /// <summary>
    /// Hands the staged transforms to ApplyBoxEdit (which the view model runs) with the copy
    /// options, then reads the selection's box again.
    /// </summary>
    void Apply()
    {
      // OnApply is true only while TransformObjects runs, and the finally block clears it even
      // when the transform throws. In that case the refresh below is skipped.
      ViewModel.OnApply = true;
      try
      {
        ViewModel.TransformObjects(ViewModel.CopyObjects, ViewModel.SelectCopiedObjects);
      }
      finally
      {
        ViewModel.OnApply = false;
      }
      ViewModel.UpdatePanelControls(true);
    }

    TableRow Row(string text, int id, BoxEditNumericUpDownViewModel x, BoxEditNumericUpDownViewModel y, BoxEditNumericUpDownViewModel z,
      Expression<Func<BoxEditViewModel, double>> increment, Expression<Func<BoxEditViewModel, bool>> locked)
    {
      var row = new TableRow(new Label { Text = Localization.LocalizeString(text, id) });
      foreach (var field in new[] { x, y, z })
      {
        // Two decimals are shown, while typed values keep up to the view model's
        // MaximumDecimalPlaces.
        var box = new BoxEditNumericUpDown(field) { DecimalPlaces = 2, MaximumDecimalPlaces = ViewModel.MaximumDecimalPlaces };
        // All three boxes in a row share one increment property.
        box.BindDataContext(c => c.Increment, increment);
        row.Cells.Add(box);
      }
      var lock_box = new CheckBox { ToolTip = Localization.LocalizeString("Lock", 895) };
      // The check box works with a nullable bool; an indeterminate null is written back as false.
      lock_box.CheckedBinding.BindDataContext(Binding.Property(locked).Convert(v => (bool?)v, v => v ?? false));
      row.Cells.Add(lock_box);
      return row;
    }

    static CheckBox Check(string text, int id, Expression<Func<BoxEditViewModel, bool>> property)
    {
      var check = new CheckBox { Text = Localization.LocalizeString(text, id) };
      check.CheckedBinding.BindDataContext(Binding.Property(property).Convert(v => (bool?)v, v => v ?? false));
      return check;
    }

    static DropDown Pivot(Expression<Func<BoxEditViewModel, int>> axis)
    {
      var pivot = new DropDown
      {
        Items =
        {
          Localization.LocalizeString("Min", 896),
          Localization.LocalizeString("Center", 897),
          Localization.LocalizeString("Max", 898)
        }
      };
      pivot.SelectedIndexBinding.BindDataContext(axis);
      return pivot;
    }

    /// <summary>
    /// Events are hooked before the refresh, so the controls start from the current selection.
    /// </summary>
    public void PanelShown(uint documentSerialNumber, ShowPanelReason reason)
    {
      ViewModel.HookEvents();
      ViewModel.UpdatePanelControls(true);
    }

    public void PanelHidden(uint documentSerialNumber, ShowPanelReason reason)
    {
      // Hiding only stops drawing; the events stay hooked until PanelClosing.
      ViewModel.EnableDraw(false);
    }

    public void PanelClosing(uint documentSerialNumber, bool onCloseDocument)
    {
      ViewModel.EnableDraw(false);
      ViewModel.UnHookEvents();
    }
  }
}
