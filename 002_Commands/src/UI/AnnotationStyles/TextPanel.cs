/*
 * Builds an Eto panel for text placement in an annotation style, with three horizontal and three
 * vertical alignment toggles plus a "horizontal to view" check box. Each control is bound through
 * the data context to its own boolean on StyleViewModel. The panel keeps no alignment state
 * itself, so which toggle in a group stays checked depends on those view model properties.
 * Everything is built in the constructor, and the finished layout becomes the panel's content.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI.Annotations;
using Rhino.UI.Controls;
using ToggleButton = Rhino.UI.Controls.ToggleButton;
#pragma warning disable 1591

namespace Commands.UI.AnnotationStyles
{
  class TextPanel : StyleBasePanel
  {
    public TextPanel() : base(true)
    {
      m_horizontal_to_view = new CheckBox
      {
        Text = Rhino.UI.Localization.LocalizeString("Horizontal to view", 398)
      };
      m_horizontal_to_view.BindDataContext((c) => c.Checked, (StyleViewModel m) => m.TextHorizontalToView);

      // Each toggle binds Checked to a separate property, so a click writes true or false to that
      // one property only.
      var left_toggle = new ToggleButton
      {
        ButtonType = ToggleButtonType.AlignLeft
      };
      left_toggle.BindDataContext((c) => c.Checked, (StyleViewModel m) => m.TextHorizontalAlignmentIsLeft);
      var center_toggle = new ToggleButton
      {
        ButtonType = ToggleButtonType.AlignCenter
      };
      center_toggle.BindDataContext((c) => c.Checked, (StyleViewModel m) => m.TextHorizontalAlignmentIsCenter);
      var right_toggle = new ToggleButton
      {
        ButtonType = ToggleButtonType.AlignRight
      };
      right_toggle.BindDataContext((c) => c.Checked, (StyleViewModel m) => m.TextHorizontalAlignmentIsRight);

      var top_toggle = new ToggleButton
      {
        ButtonType = ToggleButtonType.AlignTop
      };
      top_toggle.BindDataContext((c) => c.Checked, (StyleViewModel m) => m.TextVerticalAlignmentIsTop);
      var mid_toggle = new ToggleButton
      {
        ButtonType = ToggleButtonType.AlignMiddle
      };
      mid_toggle.BindDataContext((c) => c.Checked, (StyleViewModel m) => m.TextVerticalAlignmentIsMiddle);
      var bot_toggle = new ToggleButton
      {
        ButtonType = ToggleButtonType.AlignBottom
      };
      bot_toggle.BindDataContext((c) => c.Checked, (StyleViewModel m) => m.TextVerticalAlignmentIsBottom);

      var alignment_layout = new TableRow();
      alignment_layout.Cells.Add(NewEditControlLabel(Rhino.UI.Localization.LocalizeString("Text alignment:", 1260)));
      alignment_layout.Cells.Add(new TableLayout
      {
        Rows =
        {
          new TableRow
          {
            // The string of spaces becomes a text cell that separates the horizontal group from
            // the vertical group.
            Cells =
            {
              left_toggle,
              center_toggle,
              right_toggle,
              "      ",
              top_toggle,
              mid_toggle,
              bot_toggle,
              null
            }
          }
        }
      });
      // The trailing null cell takes the spare width, so the label and toggle row stay packed to
      // the left.
      alignment_layout.Cells.Add(null);
      
      var layout = new TableLayout
      {
        Padding = new Padding(0),
        Spacing = StandardLayout.Spacing
      };
      layout.Rows.Add(alignment_layout);
      // The null cell after the check box does the same for this row.
      layout.Rows.Add(new TableRow(m_horizontal_to_view, null));
      Content = layout;
    }

    readonly CheckBox m_horizontal_to_view;
  }
}
#pragma warning restore 1591
