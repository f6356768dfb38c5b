/*
 * Builds the length-units page of an annotation style editor as a single table of labelled
 * controls, each bound to a property of a StyleViewModel taken from the data context. The top
 * block edits the primary length display: units, length factor, resolution, round-off, prefix,
 * suffix and zero suppression. The middle block repeats these for alternate units, and each of its
 * controls binds Enabled to AltUnitsDisplay, so unticking the checkbox greys them out rather than
 * hiding them. The last block sets how fractions are stacked and their height scale. All wiring
 * happens once, from the constructor, and the finished table becomes the panel's Content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Rhino;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.Geometry;
using Rhino.DocObjects;

using Eto.Forms;
using Eto.Drawing;

using Rhino.UI.Annotations;

namespace Commands.UI.AnnotationStyles
{
  /// <summary>
  /// Keeps the controls whose bindings or state are touched after creation in fields, while rows
  /// used only for layout stay local to InitializeComponents.
  /// </summary>
  class LengthUnitsPanel : StyleBasePanel
  {
    /// <summary>
    /// The rhino_doc argument is handed to InitializeComponents, which does not read it; every
    /// value shown comes from the bound StyleViewModel.
    /// </summary>
    public LengthUnitsPanel(RhinoDoc rhino_doc) : base(true)
    {
    	InitializeComponents(rhino_doc);
    }

    /// <summary>
    /// Field order follows no rule; the order of rows on screen is set only by the Rows.Add calls
    /// at the end of InitializeComponents.
    /// </summary>
    private Label m_lin_units_label;
    private Label m_lin_res_label;
    private DropDown m_lin_resolution_list;
    private Label m_lin_round_label;
    private NumericStepper m_lin_round_edit;
    private Label m_lin_prefix_label;
    private TextBox m_lin_prefix_edit;
    private Label m_lin_suffix_label;
    private TextBox m_lin_suffix_edit;
    private Label m_lin_zero_label;
    private DropDown m_lin_zero_suppression_control;
    private Label m_alt_lin_res_label;
    private DropDown m_alt_lin_resolution_list;
    private Label m_alt_lin_zero_label;
    private DropDown m_alt_lin_zero_suppression_control;
    private CheckBox m_use_alt_units;
    private Label m_alt_lin_units_label;
    private Label m_alt_lin_round_label;
    private NumericStepper m_alt_lin_round_edit;
    private Label m_alt_lin_prefix_label;
    private TextBox m_alt_lin_prefix_edit;
    private Label m_alt_lin_suffix_label;
    private TextBox m_alt_lin_suffix_edit;
    private CheckBox m_alt_below_line;
    private Label m_stack_display_formats_label;
    private DropDown m_stack_display_formats_control;
    private Label m_stack_height_scale_label;
    private NumericStepper m_stack_height_scale_control;

    /// <summary>
    /// InitializeComponents
    /// </summary>
    protected void InitializeComponents(RhinoDoc rhino_doc)
    {
      // Each units dropdown uses DimensionLengthDisplayName as the item key and
      // LocalizedDescription as the shown text, so the selection is stored by its fixed name, not
      // by the translated text.
      m_lin_units_label = NewEditControlLabel(Localization.LocalizeString("Units - formats:", 1015));
      var lin_units_list = new DropDown()
      {
        ItemKeyBinding = Binding.Delegate<DimensionLengthDisplayInfo, string>(lu => lu.DimensionLengthDisplayName),
        ItemTextBinding = Binding.Delegate<DimensionLengthDisplayInfo, string>(lu => lu.LocalizedDescription),
      };
      // The item list and the selection are both bound to the data context, so the dropdown fills
      // and selects itself whenever a StyleViewModel is set as DataContext.
      lin_units_list.BindDataContext((DropDown c) => c.DataStore, (StyleViewModel m) => m.DimensionLengthDisplayInfos);
      lin_units_list.SelectedKeyBinding.BindDataContext((StyleViewModel m) => m.PrimaryDimensionLengthDisplay);
      var lin_units_row = new TableRow(m_lin_units_label, lin_units_list, null);

      var lin_factor_label = NewEditControlLabel(Localization.LocalizeString("Length factor:", 1503));
      // A minimum of 0 keeps the stepper from going below zero; the same setup is used for the
      // primary round-off and the alternate length factor.
      var lin_factor_control = NewNumericStepper(5, increment: 0.1, min: 0);
      lin_factor_control.ValueBinding.BindDataContext((StyleViewModel m) => m.LengthFactor);
      var lin_factor_row = new TableRow(lin_factor_label, lin_factor_control, null);

      m_lin_res_label = NewEditControlLabel(Localization.LocalizeString("Linear resolution:", this, 1018));
      m_lin_resolution_list = new DropDown();
      m_lin_resolution_list.BindDataContext((DropDown c) => c.DataStore, (StyleViewModel m) => m.PrimaryLinearResolutions);
      // Resolution is bound by SelectedIndex rather than by key, so LengthResolution is a position
      // in PrimaryLinearResolutions; if that list's order changes, the stored index points to a
      // different entry.
      m_lin_resolution_list.SelectedIndexBinding.BindDataContext((StyleViewModel m) => m.LengthResolution);
      var lin_res_row = new TableRow(m_lin_res_label, m_lin_resolution_list, null);

      m_lin_round_label = NewEditControlLabel(Localization.LocalizeString("Round off:", this, 1019));
      m_lin_round_edit = NewNumericStepper(5, increment: 0.1, min: 0);
      m_lin_round_edit.ValueBinding.BindDataContext((StyleViewModel m) => m.LengthRoundOff);
      var lin_round_row = new TableRow(m_lin_round_label, m_lin_round_edit, null);

      m_lin_prefix_label = NewEditControlLabel(Localization.LocalizeString("Prefix:", this, 1020));
      m_lin_prefix_edit = new TextBox();
      m_lin_prefix_edit.BindDataContext((TextBox c) => c.Text, (StyleViewModel m) => m.Prefix);

      var lin_prefix_row = new TableRow(m_lin_prefix_label, m_lin_prefix_edit, null);

      m_lin_suffix_label = NewEditControlLabel(Localization.LocalizeString("Suffix:", this, 1021));
      m_lin_suffix_edit = new TextBox();
      m_lin_suffix_edit.BindDataContext((TextBox c) => c.Text, (StyleViewModel m) => m.Suffix);
      var lin_suffix_row = new TableRow(m_lin_suffix_label, m_lin_suffix_edit, null);

      m_lin_zero_label = NewEditControlLabel(Localization.LocalizeString("Zero suppression:", this, 1022));
      // Label and dropdown both follow PrimaryDimensionLengthDisplayCanBeZeroSuppressed, so
      // picking a units format that cannot be zero-suppressed greys out the whole row.
      m_lin_zero_label.BindDataContext((Label c) => c.Enabled, (StyleViewModel m) => m.PrimaryDimensionLengthDisplayCanBeZeroSuppressed);
      m_lin_zero_suppression_control = new DropDown();
      m_lin_zero_suppression_control.BindDataContext((DropDown c) => c.Enabled, (StyleViewModel m) => m.PrimaryDimensionLengthDisplayCanBeZeroSuppressed);
      m_lin_zero_suppression_control.BindDataContext((DropDown c) => c.DataStore, (StyleViewModel m) => m.ZeroSuppressionOptions);
      // Options are keyed by Id and show Description, and SelectedKey binds to
      // LengthSuppressionOption, so that property holds an option Id.
      m_lin_zero_suppression_control.ItemKeyBinding = Binding.Delegate((StyleViewModel.ZeroSuppressionOption so) => so.Id);
      m_lin_zero_suppression_control.ItemTextBinding = Binding.Delegate((StyleViewModel.ZeroSuppressionOption so) => so.Description);
      m_lin_zero_suppression_control.BindDataContext((DropDown c) => c.SelectedKey, (StyleViewModel m) => m.LengthSuppressionOption);
      var lin_zero_row = new TableRow(m_lin_zero_label, m_lin_zero_suppression_control, null);

      // The alternate zero-suppression label and dropdown are created here, before the checkbox,
      // and get their bindings further down.
      m_alt_lin_zero_label = NewEditControlLabel(Localization.LocalizeString("Zero suppression:", this, 1023));
      m_alt_lin_zero_suppression_control = new DropDown();
      m_use_alt_units = NewCheckBox(Localization.LocalizeString("Use alternate units:", this, 1024), false);
      m_use_alt_units.CheckedBinding.BindDataContext((StyleViewModel m) => m.AltUnitsDisplay);
      // When the checkbox changes, the handler re-reads the bindings of these three controls so
      // their Enabled state follows the new AltUnitsDisplay at once. The other alternate controls
      // are not refreshed here and rely on their own bindings to AltUnitsDisplay.
      m_use_alt_units.CheckedChanged += (object o, EventArgs ea) =>
      {
        m_alt_lin_zero_label.UpdateBindings();
        m_alt_lin_zero_suppression_control.UpdateBindings();
        m_alt_below_line.UpdateBindings();
      };

      m_alt_lin_units_label = NewEditControlLabel(Localization.LocalizeString("Units - formats:", 1016));
      // From here on every alternate-unit label and editor binds Enabled to AltUnitsDisplay, so
      // they are greyed out while the checkbox is clear; the values stay in the view model.
      m_alt_lin_units_label.BindDataContext((Label c) => c.Enabled, (StyleViewModel m) => m.AltUnitsDisplay);
      var alt_lin_units_list = new DropDown()
      {
        ItemKeyBinding = Binding.Delegate<DimensionLengthDisplayInfo, string>(lu => lu.DimensionLengthDisplayName),
        ItemTextBinding = Binding.Delegate<DimensionLengthDisplayInfo, string>(lu => lu.LocalizedDescription),
      };
      alt_lin_units_list.BindDataContext((DropDown c) => c.DataStore, (StyleViewModel m) => m.DimensionLengthDisplayInfos);
      alt_lin_units_list.SelectedKeyBinding.BindDataContext((StyleViewModel m) => m.AltDimensionLengthDisplay);
      alt_lin_units_list.BindDataContext((DropDown c) => c.Enabled, (StyleViewModel m) => m.AltUnitsDisplay);
      var alt_lin_units_row = new TableRow(m_alt_lin_units_label, alt_lin_units_list, null);

      var alt_lin_factor_label = NewEditControlLabel(Localization.LocalizeString("Length factor:", 1504));
      alt_lin_factor_label.BindDataContext((Label c) => c.Enabled, (StyleViewModel m) => m.AltUnitsDisplay);
      var alt_lin_factor_control = NewNumericStepper(5, increment: 0.1, min: 0);
      alt_lin_factor_control.ValueBinding.BindDataContext((StyleViewModel m) => m.AltLengthFactor);
      alt_lin_factor_control.BindDataContext((NumericStepper c) => c.Enabled, (StyleViewModel m) => m.AltUnitsDisplay);
      var alt_lin_factor_row = new TableRow(alt_lin_factor_label, alt_lin_factor_control, null);

      m_alt_lin_res_label = NewEditControlLabel(Localization.LocalizeString("Linear resolution:", this, 1029));
      m_alt_lin_res_label.BindDataContext((Label c) => c.Enabled, (StyleViewModel m) => m.AltUnitsDisplay);
      m_alt_lin_resolution_list = new DropDown();
      m_alt_lin_resolution_list.BindDataContext((DropDown c) => c.Enabled, (StyleViewModel m) => m.AltUnitsDisplay);
      m_alt_lin_resolution_list.BindDataContext((DropDown c) => c.DataStore, (StyleViewModel m) => m.AlternateLinearResolutions);
      // As with the primary list, AltLengthResolution is an index into AlternateLinearResolutions,
      // not a resolution value.
      m_alt_lin_resolution_list.SelectedIndexBinding.BindDataContext((StyleViewModel m) => m.AltLengthResolution);
      var alt_lin_res_row = new TableRow(m_alt_lin_res_label, m_alt_lin_resolution_list, null);

      m_alt_lin_round_label = NewEditControlLabel(Localization.LocalizeString("Round off:", this, 1030));
      m_alt_lin_round_label.BindDataContext((Label c) => c.Enabled, (StyleViewModel m) => m.AltUnitsDisplay);
      // This stepper is created with 4 as its first argument where the other length steppers use
      // 5; otherwise it is set up like the primary round-off.
      m_alt_lin_round_edit = NewNumericStepper(4, increment: 0.1, min: 0);
      m_alt_lin_round_edit.ValueBinding.BindDataContext((StyleViewModel m) => m.AltLengthRoundOff);
      m_alt_lin_round_edit.BindDataContext((NumericStepper c) => c.Enabled, (StyleViewModel m) => m.AltUnitsDisplay);
      var alt_lin_round_row = new TableRow(m_alt_lin_round_label, m_alt_lin_round_edit, null);

      m_alt_lin_prefix_label = NewEditControlLabel(Localization.LocalizeString("Prefix:", this, 1031));
      m_alt_lin_prefix_label.BindDataContext((Label c) => c.Enabled, (StyleViewModel m) => m.AltUnitsDisplay);
      m_alt_lin_prefix_edit = new TextBox();
      m_alt_lin_prefix_edit.BindDataContext((TextBox c) => c.Text, (StyleViewModel m) => m.AltPrefix);
      m_alt_lin_prefix_edit.BindDataContext((TextBox c) => c.Enabled, (StyleViewModel m) => m.AltUnitsDisplay);
      var alt_lin_prefix_row = new TableRow(m_alt_lin_prefix_label, m_alt_lin_prefix_edit, null);

      m_alt_lin_suffix_label = NewEditControlLabel(Localization.LocalizeString("Suffix:", this, 1032));
      m_alt_lin_suffix_label.BindDataContext((Label c) => c.Enabled, (StyleViewModel m) => m.AltUnitsDisplay);
      m_alt_lin_suffix_edit = new TextBox();
      m_alt_lin_suffix_edit.BindDataContext((TextBox c) => c.Text, (StyleViewModel m) => m.AltSuffix);
      m_alt_lin_suffix_edit.BindDataContext((TextBox c) => c.Enabled, (StyleViewModel m) => m.AltUnitsDisplay);
      var alt_lin_suffix_row = new TableRow(m_alt_lin_suffix_label, m_alt_lin_suffix_edit, null);

      // This row is enabled only when the combined
      // AltDimensionLengthDisplayCanBeZeroSuppressedAntAltUnitsDisplay is true, that is when
      // alternate units are on and their format allows zero suppression.
      m_alt_lin_zero_label.BindDataContext((Label c) => c.Enabled, (StyleViewModel m) => m.AltDimensionLengthDisplayCanBeZeroSuppressedAntAltUnitsDisplay);
      m_alt_lin_zero_suppression_control.BindDataContext((DropDown c) => c.Enabled, (StyleViewModel m) => m.AltDimensionLengthDisplayCanBeZeroSuppressedAntAltUnitsDisplay);
      m_alt_lin_zero_suppression_control.BindDataContext((DropDown c) => c.DataStore, (StyleViewModel m) => m.AltZeroSuppressionOptions);
      m_alt_lin_zero_suppression_control.ItemKeyBinding = Binding.Delegate((StyleViewModel.ZeroSuppressionOption so) => so.Id);
      m_alt_lin_zero_suppression_control.ItemTextBinding = Binding.Delegate((StyleViewModel.ZeroSuppressionOption so) => so.Description);
      // The selected key is an option Id stored in LengthAlternateSuppressionOption, taken from
      // AltZeroSuppressionOptions rather than the primary option list.
      m_alt_lin_zero_suppression_control.BindDataContext((DropDown c) => c.SelectedKey, (StyleViewModel m) => m.LengthAlternateSuppressionOption);
      var alt_lin_zero_row = new TableRow(m_alt_lin_zero_label, m_alt_lin_zero_suppression_control, null);

      m_alt_below_line = NewCheckBox(Localization.LocalizeString("Alternate units below", this, 171), false);
      m_alt_below_line.CheckedBinding.BindDataContext((StyleViewModel m) => m.AlternateBelowLine);
      // Enabled is built with Binding.Delegate from a getter only, so it reads AltUnitsDisplay and
      // never writes back to it.
      m_alt_below_line.BindDataContext((CheckBox c) => c.Enabled, Binding.Delegate((StyleViewModel m) => m.AltUnitsDisplay));
      var alt_below_line_row = new TableRow(m_alt_below_line, null);

      m_stack_display_formats_label = NewEditControlLabel(Localization.LocalizeString("Fraction stacking format:", this, 1033));
      // Items are the pairs of StackFormatDict.DisplayFormats: the pair's value is the shown text,
      // and the key is the enum member turned into its name with ToString.
      m_stack_display_formats_control = new DropDown()
      {
        ItemTextBinding = Binding.Property((KeyValuePair<DimensionStyle.StackDisplayFormat, string> f) => f.Value),
        ItemKeyBinding = Binding.Property((KeyValuePair<DimensionStyle.StackDisplayFormat, string> f) => f.Key).Convert(f => f.ToString()),
        DataStore = StackFormatDict.DisplayFormats.Cast<object>()
      };
      // Converts between the dropdown's string key and the StackFormat enum: a selected key is
      // parsed back into DimensionStyle.StackDisplayFormat by name, a null key stays null, and a
      // model value is turned into its name so it matches the item keys. For example, a model
      // value whose name is "Horizontal" selects the item whose key is "Horizontal".
      m_stack_display_formats_control.SelectedKeyBinding
          .Convert(f => f==null?null:Enum.Parse(typeof(DimensionStyle.StackDisplayFormat), f), e => e?.ToString())
          .BindDataContext((StyleViewModel m) => m.StackFormat);

      var stack_display_formats_row = new TableRow(m_stack_display_formats_label, m_stack_display_formats_control);

      m_stack_height_scale_label = NewEditControlLabel(Localization.LocalizeString("Stack height scale (%):", this, 1034));
      // This stepper is created with the arguments 2, 10, 1 and 100 in place of the named
      // increment and min used by the other steppers.
      m_stack_height_scale_control = NewNumericStepper(2,10,1,100);

      // The stepper shows a percentage while StackHeightScale holds a fraction. A value typed into
      // the control is divided by 100 on its way to the model, and a model value is multiplied by
      // 100 on its way back. For example, 70 typed in stores 0.7, and a stored 0.5 shows as 50.
      m_stack_height_scale_control.ValueBinding
        .Convert(d => d / 100, d => d*100 )
        .BindDataContext((StyleViewModel m) => m.StackHeightScale);

      var stack_height_scale_row = new TableRow(m_stack_height_scale_label, m_stack_height_scale_control, null);

      // Assemble the children into the main layout.
      var gl_main = new TableLayout();
      // Padding is zero, so only the standard spacing between cells separates the rows.
      gl_main.Spacing = StandardLayout.Spacing;
      gl_main.Padding = new Padding(0);
      gl_main.Rows.Add(lin_units_row);
      gl_main.Rows.Add(lin_factor_row);
      gl_main.Rows.Add(lin_res_row);
      gl_main.Rows.Add(lin_round_row);
      gl_main.Rows.Add(lin_prefix_row);
      gl_main.Rows.Add(lin_suffix_row);
      gl_main.Rows.Add(lin_zero_row);
      // Dividers split the page into three blocks: primary units, alternate units (headed by the
      // checkbox row), and fraction stacking.
      gl_main.Rows.Add(new Divider());
      gl_main.Rows.Add(new TableRow(m_use_alt_units, null));
      gl_main.Rows.Add(alt_lin_units_row);
      gl_main.Rows.Add(alt_lin_factor_row);
      gl_main.Rows.Add(alt_lin_res_row);
      gl_main.Rows.Add(alt_lin_round_row);
      gl_main.Rows.Add(alt_lin_prefix_row);
      gl_main.Rows.Add(alt_lin_suffix_row);
      gl_main.Rows.Add(alt_lin_zero_row);
      gl_main.Rows.Add(alt_below_line_row);
      gl_main.Rows.Add(new Divider());
      gl_main.Rows.Add(stack_display_formats_row);
      gl_main.Rows.Add(stack_height_scale_row);
      // Setting Content shows the finished table; the controls get their values only once a
      // StyleViewModel becomes the DataContext that the bindings read.
      Content = gl_main;
    }
  }
}
