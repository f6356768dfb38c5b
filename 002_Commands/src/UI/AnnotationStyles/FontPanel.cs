/*
 * Builds an Eto panel for the font part of an annotation style. Each control is bound through the
 * data context to a StyleViewModel property, and the panel never reads or writes those values
 * itself. InitializeComponents runs once from the constructor and creates the font, height and gap
 * editors. It then calls CreateFormatButtons and CreateMaskControls, which fill the bold and mask
 * fields and return their own table layouts to nest in the content. Nothing here sets the data
 * context, so the controls show values only after a StyleViewModel is assigned from outside.
 */
using System;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI.Annotations;
using Rhino.UI.Controls;
using ToggleButton = Rhino.UI.Controls.ToggleButton;

#pragma warning disable 1591
namespace Commands.UI.AnnotationStyles
{
  class FontPanel : StyleBasePanel
  {
    public FontPanel() : base(true)
    {
      InitializeComponents();
    }

    DropDown m_font_drop_down;
    NumericStepper m_height_up_down;
    NumericStepper m_gap_up_down;
    CheckBox m_draw_forward_check;
    ToggleButton m_bold_button;
    NumericStepper m_mask_offset;
    DropDown m_mask_type_dropdown;
    ColorPicker m_mask_color_button;

    void InitializeComponents()
    {
      // Key and text both come from QuartetName, so the bound FontName selects an item only when
      // it equals a quartet name exactly.
      m_font_drop_down = new DropDown
      {
        DataStore = Functions.FontQuartets,
        ItemKeyBinding = Binding.Delegate((AnnotationFontQuartet f) => f.QuartetName),
        ItemTextBinding = Binding.Delegate((AnnotationFontQuartet f) => f.QuartetName)
      };
      m_font_drop_down.SelectedKeyBinding
        .BindDataContext((StyleViewModel m) => m.FontName);

      // MinValue of 0.0001 keeps the text height above zero; the value shows four decimals and
      // steps by 0.1.
      m_height_up_down = new NumericStepper
        {DecimalPlaces = 4, Increment = 0.1, MinValue = 0.0001};
      m_height_up_down.ValueBinding.BindDataContext((StyleViewModel m) => m.TextHeight);

      m_gap_up_down = NewNumericStepper(3, .1);
      // Lets the gap show up to six decimals when a value needs them.
      m_gap_up_down.MaximumDecimalPlaces = 6;
      m_gap_up_down.BindDataContext((NumericStepper c) => c.Value, (StyleViewModel m) => m.TextGap);

      m_draw_forward_check = NewCheckBox(Rhino.UI.Localization.LocalizeString("Orient text toward reader when viewed from behind", 397), false);
      m_draw_forward_check.CheckedBinding.BindDataContext((StyleViewModel m) => m.DrawForward);

      var font_label = NewEditControlLabel(Rhino.UI.Localization.LocalizeString("Font:", this, 1055));
      // Each row is label, editor, then a null cell that takes the spare width so the editors keep
      // their own size.
      TableLayout tablelayout1 = WrapControlsInTableLayout(new TableCell[]
      {
        font_label,
        m_font_drop_down,
        null
      });
      tablelayout1.Rows.Add(new TableRow(new TableCell[]
      {
        NewEditControlLabel(Rhino.UI.Localization.LocalizeString("Height:", this, 1056)),
        m_height_up_down,
        null
      }));
      tablelayout1.Rows.Add(new TableRow(new TableCell[]
      {
        NewEditControlLabel(Rhino.UI.Localization.LocalizeString("Text gap:", 1051)),
        m_gap_up_down,
        null
      }));
      
      // Places the font grid and the bold button side by side in one row.
      TableLayout tablelayout = WrapControlsInTableLayout(new TableCell[]
      {
        tablelayout1,
        CreateFormatButtons(),
        null
      });

      var layout = new TableLayout
      {
        Padding = new Padding(0),
        Spacing = StandardLayout.Spacing
      };
      layout.Rows.Add(tablelayout);
      layout.Rows.Add(new TableRow(m_draw_forward_check, null));
      layout.Rows.Add(CreateMaskControls());
      // The null row takes the leftover height, so the rows above stay at the top of the panel.
      layout.Rows.Add(null);

      Content = layout;
    }

    /// <summary>
    /// Assigns m_bold_button as a side effect and returns a layout holding it.
    /// </summary>
    TableLayout CreateFormatButtons()
    {
      m_bold_button = new ToggleButton
      {
       ButtonType = ToggleButtonType.Bold
      };
      m_bold_button.CheckedBinding.BindDataContext((StyleViewModel m) => m.FontBold);

      var tablelayout = WrapControlsInTableLayout(new TableCell[]
      {
        m_bold_button, null
      });
      // The null row below the button keeps it at the top of its cell next to the taller font
      // grid.
      tablelayout.Rows.Add(null);

      return tablelayout;
    }

    TableLayout CreateMaskControls()
    {
      m_mask_type_dropdown = new DropDown();
      // Both the list of mask types and the selected index come from the view model, so the
      // choices shown are whatever MaskTypeList holds.
      m_mask_type_dropdown.BindDataContext((DropDown c) => c.DataStore, (StyleViewModel m) => m.MaskTypeList);
      m_mask_type_dropdown.SelectedIndexBinding.BindDataContext((StyleViewModel m) => m.SelectedMaskTypeIndex);
      m_mask_type_dropdown.Width = StylePanel.EditWidth;
      m_mask_color_button = new ColorPicker();
      m_mask_color_button.BindDataContext((ColorPicker c) => c.Value, (StyleViewModel m) => m.EtoMaskColor);
      // The color picker shows only for the mask type that uses a color, while the margin label
      // and stepper below show for any type other than none.
      m_mask_color_button.BindDataContext((ColorPicker c) => c.Visible, (StyleViewModel m) => m.MaskTypeIsMaskColor);

      var label = NewEditControlLabel(Rhino.UI.Localization.LocalizeString("Mask margins:", 1058));
      label.BindDataContext((c) => c.Visible, (StyleViewModel m) => m.MaskTypeIsNotNone);
      m_mask_offset = NewNumericStepper(3, .1);
      m_mask_offset.MaximumDecimalPlaces = 6;
      // MinValue of 0 stops the margin from going negative.
      m_mask_offset.MinValue = 0;
      m_mask_offset.ValueBinding.BindDataContext((StyleViewModel m) => m.MaskOffset);
      m_mask_offset.BindDataContext((c) => c.Visible, (StyleViewModel m) => m.MaskTypeIsNotNone);

      var tablelayout = WrapControlsInTableLayout(new TableCell[]
      {
        NewEditControlLabel(Rhino.UI.Localization.LocalizeString("Mask:", 1074) + new string(' ', label.Text.Length)),
        m_mask_type_dropdown,
        m_mask_color_button,
        null
      });
      tablelayout.Rows.Add(new TableRow(new TableCell[]
      {
        label, m_mask_offset,
        "",
        null
      }));

      return tablelayout;
    }
  }
}
#pragma warning restore 1591
