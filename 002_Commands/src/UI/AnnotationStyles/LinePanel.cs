/*
 * Builds the dimension-line page of the annotation style editor. Each control is created and then
 * bound by expression to a property of the StyleViewModel it gets as its data context. All
 * controls are then placed in one table. Values move between the controls and the view model only
 * through these bindings, in both directions; nothing here assigns them directly. Several controls
 * take their Enabled state from view-model flags. Ticking horizontal to view or fixed length
 * extension therefore greys out the controls that no longer apply.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq; // linq for enums
using System.Linq.Expressions; // Needed for associating controls with data fields
using Eto.Drawing;
using Eto.Forms;
using Rhino.DocObjects.Custom;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;
using Rhino.UI;
using Rhino.UI.Annotations;
using Rhino;
using Rhino.DocObjects;

namespace Commands.UI.AnnotationStyles
{
  /// <summary>
  /// Panel set up entirely in its constructor; the fields hold the controls so that the
  /// constructor's later steps can reach them.
  /// </summary>
  class LinePanel : StyleBasePanel
  {
    /// <summary>
    /// Sets the Dimension Style horisontal to view.
    /// </summary>
    private EnumDropDown<DimensionStyle.LeaderContentAngleStyle> m_dim_alignment_list;
    private Label m_dim_location_label;
    private EnumDropDown<DimensionStyle.TextLocation> m_dim_location_list;
    private CheckBox m_dim_horizontal_to_view;
    /// <summary>
    /// Sets the Radial Dimension Style horisontal to view.
    /// </summary>
    private EnumDropDown<DimensionStyle.LeaderContentAngleStyle> m_dimradial_alignment_list;
    private Label m_dimradial_location_label;
    private EnumDropDown<DimensionStyle.TextLocation> m_dimradial_location_list;
    private CheckBox m_dimradial_horizontal_to_view;
    /// <summary>
    /// Sets the Dimension Line Extension.
    /// </summary>
    private Label m_dle_label;
    private NumericStepper m_dimension_extend;
    /// <summary>
    /// Sets the Extension Line Extension in model units.
    /// </summary>
    private Label m_exe_label;
    private NumericStepper m_extension_extend;
    /// <summary>
    /// Sets the Extension Line Offset in model units.
    /// </summary>
    private Label m_exo_label;
    private NumericStepper m_extension_offset;
    /// <summary>
    /// Sets the Fixed Length Extension
    /// </summary>
    private NumericStepper m_fixed_extension_length_up_down;
    private CheckBox m_fixed_extension_check;
    /// <summary>
    /// The dimension baseline spacing
    /// </summary>
    private Label m_dli_label;
    private NumericStepper m_baseline_spacing;
    /// <summary>
    /// The centermark approximate size.
    /// </summary>
    private Label m_cm_size_label;
    private NumericStepper m_cm_size_up_down;
    /// <summary>
    /// The centermark type.
    /// </summary>
    private Label m_cm_style_label;
    private EnumDropDown<DimensionStyle.CenterMarkStyle> m_cm_style_control;
    /// <summary>
    /// Dictates whether to suppress extension line #1.
    /// </summary>
    private CheckBox m_suppress_ext1;
    /// <summary>
    /// Dictates whether to suppress extension line #2.
    /// </summary>
    private CheckBox m_suppress_ext2;


    public LinePanel() : base(true)
    {
      #region Dimension page

      m_dim_location_label = NewEditControlLabel(Localization.LocalizeString("Dimension text:", this, 23));
      m_dim_horizontal_to_view = new CheckBox { Text = Localization.LocalizeString("Horizontal to view", 24) };
      // The drop-downs below take their Enabled state from notDimHorizontalToView, so they react
      // to this checkbox through the view model rather than through an event handler here.
      m_dim_horizontal_to_view.BindDataContext(c => c.Checked, (StyleViewModel m) => m.DimHorizontalToView);

      // SortAlphabetically is false, so entries keep the enum's declaration order. GetText indexes
      // TextLocationDict.Location, so every value the filter lets through needs a key there.
      m_dim_location_list = new EnumDropDown<DimensionStyle.TextLocation>
      {
        GetText = v => TextLocationDict.Location[v],
        SortAlphabetically = false,
      };
      // AddValue is raised for each enum value while the list is filled, and setting ShouldAdd to
      // false leaves InLine out of the list.
      m_dim_location_list.AddValue += (sender, e) => { e.ShouldAdd = e.Value != DimensionStyle.TextLocation.InLine; };
      m_dim_location_list.SelectedValueBinding.BindDataContext((StyleViewModel m) => m.DimTextLocation);
      m_dim_location_list.BindDataContext(c => c.Enabled, (StyleViewModel m) => m.notDimHorizontalToView);

      m_dim_alignment_list = new EnumDropDown<DimensionStyle.LeaderContentAngleStyle>
      {
        GetText = s => StyleViewModel.LeaderContentAlignmentDescriptions[s]
      };
      // Only Aligned and Horizontal pass this filter; every other LeaderContentAngleStyle value is
      // left out.
      m_dim_alignment_list.AddValue += (s, e) =>
      {
        e.ShouldAdd = e.Value == DimensionStyle.LeaderContentAngleStyle.Aligned || e.Value == DimensionStyle.LeaderContentAngleStyle.Horizontal;
      };
      m_dim_alignment_list.SelectedValueBinding.BindDataContext((StyleViewModel m) => m.DimTextAlignment);
      m_dim_alignment_list.BindDataContext(c => c.Enabled, (StyleViewModel m) => m.notDimHorizontalToView);

      #endregion


      #region Radial Dimension Settings
      // Same arrangement as the dimension group, bound to the radial properties instead, so the
      // two groups are set independently.
      m_dimradial_location_label = NewEditControlLabel(Localization.LocalizeString("Radial dimension text:", this, 25));
      m_dimradial_horizontal_to_view = new CheckBox { Text = Localization.LocalizeString("Horizontal to view", 160) };
      m_dimradial_horizontal_to_view.BindDataContext(c => c.Checked, (StyleViewModel m) => m.DimRadialHorizontalToView);

      m_dimradial_location_list = new EnumDropDown<DimensionStyle.TextLocation>
      {
        GetText = v => TextLocationDict.Location[v],
        SortAlphabetically = false,
      };
      m_dimradial_location_list.AddValue += (sender, e) => { e.ShouldAdd = e.Value != DimensionStyle.TextLocation.InLine; };
      m_dimradial_location_list.SelectedValueBinding.BindDataContext((StyleViewModel m) => m.DimRadialTextLocation);
      m_dimradial_location_list.BindDataContext(c => c.Enabled, (StyleViewModel m) => m.notDimRadialHorizontalToView);

      m_dimradial_alignment_list = new EnumDropDown<DimensionStyle.LeaderContentAngleStyle>
      {
        GetText = s => StyleViewModel.LeaderContentAlignmentDescriptions[s]
      };
      m_dimradial_alignment_list.AddValue += (s, e) =>
      {
        e.ShouldAdd = e.Value == DimensionStyle.LeaderContentAngleStyle.Aligned || e.Value == DimensionStyle.LeaderContentAngleStyle.Horizontal;
      };
      m_dimradial_alignment_list.SelectedValueBinding.BindDataContext((StyleViewModel m) => m.DimRadialTextAlignment);
      m_dimradial_alignment_list.BindDataContext(c => c.Enabled, (StyleViewModel m) => m.notDimRadialHorizontalToView);
      #endregion



      #region Lines styles

      m_dle_label = NewEditControlLabel(Localization.LocalizeString("Dimension line extension:", 335));
      // Each stepper binds Value to one length on the view model; the binding is two-way, so a
      // changed value is written back to the view model.
      m_dimension_extend = NewNumericStepper(3, 0.1);
      m_dimension_extend.BindDataContext(c => c.Value, (StyleViewModel m) => m.DimensionLineExtension);

      m_exe_label = NewEditControlLabel(Localization.LocalizeString("Extension line extension:", 357));
      m_extension_extend = NewNumericStepper(3, 0.1);
      m_extension_extend.BindDataContext(c => c.Value, (StyleViewModel m) => m.ExtensionLineExtension);

      m_exo_label = NewEditControlLabel(Localization.LocalizeString("Extension line offset:", 385));
      m_extension_offset = NewNumericStepper(3, 0.1);
      m_extension_offset.BindDataContext(c => c.Value, (StyleViewModel m) => m.ExtensionLineOffset);
      // Offset is enabled only while FixedLengthExtension is false. The fixed length stepper is
      // enabled only while it is true. So exactly one of the two is editable at a time.
      m_extension_offset.BindDataContext(c => c.Enabled, (StyleViewModel m) => !m.FixedLengthExtension);

      m_fixed_extension_length_up_down = NewNumericStepper(3, 0.1);
      // ValueBinding.BindDataContext makes the same data-context hookup as BindDataContext(c =>
      // c.Value, ...), written through the control's binding property.
      m_fixed_extension_length_up_down.ValueBinding.BindDataContext((StyleViewModel m) => m.FixedExtensionLength);
      m_fixed_extension_length_up_down.BindDataContext(c => c.Enabled, (StyleViewModel m) => m.FixedLengthExtension);

      m_fixed_extension_check = NewCheckBox(Localization.LocalizeString("Fixed length extension:", 1038));
      m_fixed_extension_check.CheckedBinding.BindDataContext((StyleViewModel m) => m.FixedLengthExtension);
      // UpdateBindings in Destination mode re-reads the bound view-model values into each control.
      // This refreshes both Enabled states right after the checkbox toggles.
      m_fixed_extension_check.CheckedChanged += (o, ea) =>
      {
        // This hack is done to prevent an exception later, that can't be catched.
        // Updates the controls bound to this property.
        // The value is automatically updated but the binding is not executed.
        m_extension_offset.UpdateBindings(BindingUpdateMode.Destination);
        m_fixed_extension_length_up_down.UpdateBindings(BindingUpdateMode.Destination);
      };

      m_dli_label = NewEditControlLabel(Localization.LocalizeString("Baseline spacing:", this, 172));
      m_baseline_spacing = NewNumericStepper(3, 0.1);
      m_baseline_spacing.BindDataContext(c => c.Value, (StyleViewModel m) => m.BaselineSpacing);

      m_cm_size_label = NewEditControlLabel(Localization.LocalizeString("Centermark size:", this, 1039));
      m_cm_size_up_down = NewNumericStepper(3, 0.1);
      m_cm_size_up_down.ValueBinding.BindDataContext((StyleViewModel m) => m.CentermarkSize);

      m_cm_style_label = NewEditControlLabel(Localization.LocalizeString("Centermark style:", this, 1040));
      // No AddValue filter here, so every CenterMarkStyle value is listed, and each needs a key in
      // CentermarkStyleDescriptions.
      m_cm_style_control = new EnumDropDown<DimensionStyle.CenterMarkStyle>
      {
        GetText = s => StyleViewModel.CentermarkStyleDescriptions[s]
      };
      m_cm_style_control.SelectedValueBinding.BindDataContext((StyleViewModel m) => m.CentermarkStyle);

      m_suppress_ext1 = NewCheckBox(Localization.LocalizeString("Suppress extension 1:", this, 1041));
      m_suppress_ext1.BindDataContext(c => c.Checked, (StyleViewModel m) => m.SuppressExtension1);

      m_suppress_ext2 = NewCheckBox(Localization.LocalizeString("Suppress extension 2:", this, 1042));
      m_suppress_ext2.BindDataContext(c => c.Checked, (StyleViewModel m) => m.SuppressExtension2);


      #endregion

      #region Layout lines panel

      // Rows use four cells: a label or checkbox, the main control, a third cell holding the
      // second drop-down or an empty label, and a trailing null cell left empty.
      var content = new TableLayout();
      content.Spacing = global::Commands.UI.AnnotationStyles.StandardLayout.Spacing;
      content.Padding = new Padding(0);

      TableRow row;

      // The caption and checkbox share this row; the two drop-downs go on the next row, pushed
      // under the checkbox by an empty first cell.
      row = new TableRow(m_dim_location_label, m_dim_horizontal_to_view, new Label { Text = "" }, null);
      content.Rows.Add(row);

      row = new TableRow(new Label { Text = "" }, m_dim_location_list, m_dim_alignment_list, null);
      content.Rows.Add(row);

      row = new TableRow(m_dimradial_location_label, m_dimradial_horizontal_to_view, new Label { Text = "" }, null);
      content.Rows.Add(row);

      row = new TableRow(new Label { Text = "" }, m_dimradial_location_list, m_dimradial_alignment_list, null);
      content.Rows.Add(row);


      row = new TableRow(m_dle_label, m_dimension_extend, new Label { Text = "" }, null);
      content.Rows.Add(row);

      row = new TableRow(m_exe_label, m_extension_extend, new Label { Text = "" }, null);
      content.Rows.Add(row);

      row = new TableRow(m_exo_label, m_extension_offset, new Label { Text = "" }, null);
      content.Rows.Add(row);

      // The checkbox takes the label column and its stepper sits beside it, so the checkbox
      // doubles as the caption for that value.
      row = new TableRow(m_fixed_extension_check, m_fixed_extension_length_up_down, new Label { Text = "" }, null);
      content.Rows.Add(row);

      // Both suppress checkboxes share one row, filling the label and control columns.
      row = new TableRow(m_suppress_ext1, m_suppress_ext2, new Label { Text = "" }, null);
      content.Rows.Add(row);

      row = new TableRow(m_dli_label, m_baseline_spacing, new Label { Text = "" }, null);
      content.Rows.Add(row);

      row = new TableRow(m_cm_size_label, m_cm_size_up_down, new Label { Text = "" }, null);
      content.Rows.Add(row);

      row = new TableRow(m_cm_style_label, m_cm_style_control, new Label { Text = "" }, null);
      content.Rows.Add(row);

      content.Rows.Add(null); // the filler

      // Assigning Content last places the finished table in the panel.
      Content = content;
      #endregion
    }
  }
}
