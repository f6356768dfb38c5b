/*
 * Builds the leader settings page of the annotation style editor. Every control binds to a
 * property of the StyleViewModel set as DataContext, so the panel reads and writes only through
 * that view model. Passing true to the base constructor makes the panel disable itself for styles
 * whose view model does not allow panel edits. The rows hold curve type, landing, leader text
 * orientation, horizontal alignment, and vertical attachment with text angle.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Collections;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.UI;
using Rhino.UI.Annotations;
using Rhino.UI.Controls;

namespace Commands.UI.AnnotationStyles
{
  class LeaderPanel : StyleBasePanel
  {
    private Label m_ldr_location_label;
    private CheckBox m_ldr_horizontal_to_view;
    private EnumDropDown<DimensionStyle.LeaderContentAngleStyle> m_ldr_alignment_list;
    private EnumDropDown<TextVerticalAlignment> m_vert_align_control;
    private Label m_curvetype_label;
    private EnumDropDown<DimensionStyle.LeaderCurveStyle> m_curvetype_control;
    private CheckBox m_has_landing_check;
    private NumericStepper m_landing_length_up_down;
    private Label m_horizontal_alignment_label;

    public LeaderPanel()
      : base(true)
    {
      // landing
      m_curvetype_label = NewEditControlLabel(Localization.LocalizeString("Curve type:", this, 1011));
      m_curvetype_control = new EnumDropDown<DimensionStyle.LeaderCurveStyle>
      {
        GetText = s => StyleViewModel.LeaderCurveStyleDescriptions[s]
      };
      // The selection reads and writes LeaderCurveStyle on whichever view model is the current
      // DataContext.
      m_curvetype_control.SelectedValueBinding.BindDataContext((StyleViewModel m) => m.LeaderCurveStyle);

      m_has_landing_check = NewCheckBox(Localization.LocalizeString("Landing:", this, 1012));
      m_has_landing_check.CheckedBinding.BindDataContext((StyleViewModel m) => m.LeaderHasLanding);
      // Three decimals are shown, with steps of 0.1 and a lower bound of 0.0001, so the landing
      // length cannot be set to zero or below.
      m_landing_length_up_down = NewNumericStepper(3, .1, 0.0001);
      // Lets the stepper show up to six decimals when the value has them, beyond the three it
      // always shows.
      m_landing_length_up_down.MaximumDecimalPlaces = 6;
      m_landing_length_up_down.ValueBinding.BindDataContext((StyleViewModel m) => m.LeaderLandingLength);

      // leader
      m_ldr_location_label = NewEditControlLabel(Localization.LocalizeString("Leader text:", this, 113));
      m_ldr_horizontal_to_view = new CheckBox
      {
        Text = Localization.LocalizeString("Horizontal to view", 399)
      };
      m_ldr_horizontal_to_view.BindDataContext(c => c.Checked, (StyleViewModel m) => m.LeaderHorizontalToView);

      // A label with no text fills the label column, so the alignment buttons line up under the
      // other edit controls.
      m_horizontal_alignment_label = NewEditControlLabel("");
      var ali_left = new Rhino.UI.Controls.ToggleButton { ButtonType = ToggleButtonType.LeftAlign };
      // Each of the three toggle buttons binds to its own boolean on the view model, so the view
      // model decides which one appears pressed.
      ali_left.BindDataContext(c => c.Checked, (StyleViewModel m) => m.LeaderHorizontalAlignmentIsLeft);
      var ali_center = new Rhino.UI.Controls.ToggleButton { ButtonType = ToggleButtonType.CenterAlign };
      ali_center.BindDataContext(c => c.Checked, (StyleViewModel m) => m.LeaderHorizontalAlignmentIsCenter);
      var ali_right = new Rhino.UI.Controls.ToggleButton { ButtonType = ToggleButtonType.RightAlign };
      ali_right.BindDataContext(c => c.Checked, (StyleViewModel m) => m.LeaderHorizontalAlignmentIsRight);
      var tr = new TableRow();
      tr.Cells.Add(m_horizontal_alignment_label);
      tr.Cells.Add(new TableLayout
      {
        Rows =
        {
          new TableRow
          {
            Cells =
            {
              ali_left,
              ali_center,
              ali_right,
              null
            }
          }
        }
      });
      // The trailing null cell takes the spare width and keeps the button group at its natural
      // size; the other rows end in null for the same reason.
      tr.Cells.Add(null);

      m_vert_align_control = new EnumDropDown<TextVerticalAlignment>();
      // Keeps the enum order instead of sorting by display text.
      m_vert_align_control.SortAlphabetically = false;
      m_vert_align_control.GetText = s => Rhino.UI.Annotations.Names.LeaderAttachStyleDescriptions[s];
      m_vert_align_control.SelectedValueBinding.BindDataContext((StyleViewModel m) => m.LeaderAttachStyle);
      // Vertical attachment only applies when text is not forced horizontal to the view, so this
      // drop-down is disabled while that box is checked; the text angle list below follows the
      // same rule.
      m_vert_align_control.BindDataContext(c => c.Enabled, (StyleViewModel m) => m.notLeaderHorizontalToView);

      m_ldr_alignment_list = new EnumDropDown<DimensionStyle.LeaderContentAngleStyle>
      {
        GetText = s => StyleViewModel.LeaderContentAlignmentDescriptions[s]
      };
      m_ldr_alignment_list.AddValue += (s, e) =>
      {
        // Only Aligned and Horizontal are offered; every other LeaderContentAngleStyle value is
        // left out of the list.
        e.ShouldAdd = e.Value == DimensionStyle.LeaderContentAngleStyle.Aligned ||
                      e.Value == DimensionStyle.LeaderContentAngleStyle.Horizontal;
      };
      m_ldr_alignment_list.SelectedValueBinding.BindDataContext((StyleViewModel m) => m.LeaderTextAlignment);
      m_ldr_alignment_list.BindDataContext(c => c.Enabled, (StyleViewModel m) => m.notLeaderHorizontalToView);

      // The final null row takes the spare height, so the rows stay packed at the top.
      var overall_layout = new TableLayout
      {
        Spacing = StandardLayout.Spacing,
        Padding = new Padding(0),
        Rows =
        {
          new TableRow(m_curvetype_label, m_curvetype_control, null),
          new TableRow(m_has_landing_check, m_landing_length_up_down, null),
          new TableRow(
            m_ldr_location_label,
            m_ldr_horizontal_to_view,
            new Label {Text = ""},
            null
            ),
          tr,
          new TableRow(new Label {Text = ""}, m_vert_align_control, m_ldr_alignment_list, null),
          null
        }
      };
      Content = overall_layout;
    }
  }
}
