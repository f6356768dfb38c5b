/*
 * Builds a panel of angular dimension settings with four rows: angle display format, angle
 * resolution, round-off and zero suppression. Each row pairs a localized label with an editor that
 * is bound two-way to a StyleViewModel. The editors keep no values of their own and read and write
 * the view model through these bindings. The trailing null cells and the final null row are the
 * TableLayout's stretch fillers, which keep the rows packed to the top left.
 */
using Eto.Forms;
using Rhino.UI.Annotations;
using static Rhino.DocObjects.DimensionStyle;

namespace Commands.UI.AnnotationStyles
{
  internal class AngularUnitsPanel : StyleBasePanel
  {
    Label m_ang_units_label;
    Label m_ang_res_label;
    DropDown m_ang_resolution_list;
    Label m_ang_round_label;
    NumericStepper m_ang_round_edit;
    Label m_ang_zero_label;
    ZeroSuppressControl m_ang_zero_control;

    public AngularUnitsPanel() : base(true)
    {
      InitializeComponents();
    }

    protected void InitializeComponents()
    {
      var cmbAngleFormat = new EnumDropDown<AngleDisplayFormat>
      {
        GetText = (v => Names.AngularUnitDescriptions[v]),
        SortAlphabetically = false // Custom sorting for text descriptions
      };
      // AddValue is raised for each enum value before it is listed, and ShouldAdd decides whether
      // it appears, so Grads can never be chosen here.
      cmbAngleFormat.AddValue += (sender, e) => e.ShouldAdd = e.Value != AngleDisplayFormat.Grads;
      cmbAngleFormat.SelectedValueBinding.BindDataContext<StyleViewModel>(m => m.AngleFormat, DualBindingMode.TwoWay);
      m_ang_units_label = NewEditControlLabel(Rhino.UI.Localization.LocalizeString("Angular units:", this, 1002));
      var angle_format_row = new TableRow(
        m_ang_units_label,
        cmbAngleFormat,
        null);

      m_ang_res_label = NewEditControlLabel(Rhino.UI.Localization.LocalizeString("Angular resolution:", this, 1003));
      m_ang_resolution_list = new DropDown();
      // The choices come from the view model's AngleResolutions list, and the selection is stored
      // as an index into that list rather than as a value.
      m_ang_resolution_list.BindDataContext(c => c.DataStore, (StyleViewModel m) => m.AngleResolutions, DualBindingMode.TwoWay);
      m_ang_resolution_list.SelectedIndexBinding.BindDataContext<StyleViewModel>(m => m.AngleResolution, DualBindingMode.TwoWay);
      var angle_res_row = new TableRow(
        m_ang_res_label,
        m_ang_resolution_list,
        null);

      m_ang_round_label = NewEditControlLabel(Rhino.UI.Localization.LocalizeString("Round off:", this, 1004));
      m_ang_round_edit = NewNumericStepper(3, 0.1, 0.0);
      m_ang_round_edit.ValueBinding.BindDataContext<StyleViewModel>(m => m.AngleRoundOff, DualBindingMode.TwoWay);
      var round_row = new TableRow(
        m_ang_round_label,
        m_ang_round_edit,
        null);

      m_ang_zero_label = NewEditControlLabel(Rhino.UI.Localization.LocalizeString("Zero suppression:", this, 1005));
      m_ang_zero_control = new ZeroSuppressControl();
      // The three feet and inch options are filtered out of the zero-suppression choices, leaving
      // the other ZeroSuppression values for angles.
      m_ang_zero_control.AddValue += (sender, e) => e.ShouldAdd = (e.Value != ZeroSuppression.SuppressZeroFeet) && (e.Value != ZeroSuppression.SuppressZeroFeetAndZeroInches) && (e.Value != ZeroSuppression.SuppressZeroInches);
      m_ang_zero_control.SelectedValueBinding.BindDataContext<StyleViewModel>(m => m.AngleZeroSuppress, DualBindingMode.TwoWay);
      var zero_row = new TableRow(
        m_ang_zero_label,
        m_ang_zero_control,
        null);

      // The rows appear top to bottom in the order listed, and the closing null row takes up any
      // leftover height.
      Content = new TableLayout()
      {
        Spacing = StandardLayout.Spacing,
        Padding = new Eto.Drawing.Padding(0),
        Rows =
        {
          angle_format_row,
          angle_res_row,
          round_row,
          zero_row,
          null
        }
      };
    }
  }
}
