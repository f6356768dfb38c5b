using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using static Rhino.DocObjects.DimensionStyle;

namespace Commands.UI.AnnotationStyles
{
  /// <summary>
  /// The Annotation Styles page on Windows: the list of styles with its buttons. Each style is
  /// edited on its own child page (WindowsStylePanel).
  /// </summary>
  class WindowsMainPanel : Panel
  {
    public WindowsMainPanel(StylesViewModel stylesViewModel)
    {
      DataContext = stylesViewModel;
      var grid = new StylesGridView();
      var buttons = new StylesButtonColumn();
      Content = new TableLayout
      {
        Padding = StandardLayout.Padding,
        Spacing = StandardLayout.Spacing,
        Rows = { new TableRow(new TableCell(grid, true), buttons) { ScaleHeight = true } }
      };
      grid.MouseDoubleClick += (sender, args) => stylesViewModel?.EditSelectedStyle();
    }
  }

  /// <summary>
  /// The editor shared by every style's child page on Windows: a StylePanel whose data context is
  /// the style of the active page.
  /// </summary>
  class WindowsStylePanel : Panel
  {
    public WindowsStylePanel(StylesOptionsDialogPage parentPage, StylesViewModel stylesViewModel, StyleViewModel styleViewModel)
    {
      ParentPage = parentPage;
      StylesViewModel = stylesViewModel;
      StylePanel = new StylePanel(stylesViewModel?.Document);
      Content = StylePanel;
      DataContext = styleViewModel;
    }

    public StylesOptionsDialogPage ParentPage { get; }
    public StylesViewModel StylesViewModel { get; }
    public StylePanel StylePanel { get; }
  }

  /// <summary>
  /// Tolerance settings of a style: display format, resolution, upper and lower values and the
  /// height of the tolerance text.
  /// </summary>
  class TolerancePanel : StyleBasePanel
  {
    public TolerancePanel() : base(true)
    {
      var format = new EnumDropDown<ToleranceDisplayFormat>();
      format.SelectedValueBinding.BindDataContext((StyleViewModel m) => m.ToleranceFormat);
      var resolution = NewNumericStepper(0, 1, 0, 8);
      resolution.ValueBinding.Convert(v => (int)v, i => i).BindDataContext((StyleViewModel m) => m.ToleranceResolution);
      var upper = NewNumericStepper(4, 0.1);
      upper.ValueBinding.BindDataContext((StyleViewModel m) => m.ToleranceUpperValue);
      var lower = NewNumericStepper(4, 0.1);
      lower.ValueBinding.BindDataContext((StyleViewModel m) => m.ToleranceLowerValue);
      var height = NewNumericStepper(2, 0.1, 0.01);
      height.ValueBinding.BindDataContext((StyleViewModel m) => m.ToleranceHeightScale);
      Content = new TableLayout
      {
        Padding = new Padding(0),
        Spacing = StandardLayout.Spacing,
        Rows =
        {
          new TableRow(NewEditControlLabel(Localization.LocalizeString("Tolerance format:", 1035)), format, null),
          new TableRow(NewEditControlLabel(Localization.LocalizeString("Resolution:", 1036)), resolution, null),
          new TableRow(NewEditControlLabel(Localization.LocalizeString("Upper value:", 1037)), upper, null),
          new TableRow(NewEditControlLabel(Localization.LocalizeString("Lower value:", 1038)), lower, null),
          new TableRow(NewEditControlLabel(Localization.LocalizeString("Height scale:", 1039)), height, null),
          null
        }
      };
    }
  }

  /// <summary>
  /// A question with Yes and No, optionally "to all" variants and Cancel; the answer is the
  /// dialog's result (Cancel when closed otherwise).
  /// </summary>
  class YesNoDialog : Dialog<YesNoResult>
  {
    public YesNoDialog(string message, string title, bool canDoToAll, bool canCancel)
    {
      Title = title;
      Result = YesNoResult.Cancel;
      var buttons = new StackLayout { Orientation = Orientation.Horizontal, Spacing = 6 };
      void Add(string text, YesNoResult result)
      {
        var button = new Button { Text = text };
        button.Click += (sender, args) => Close(result);
        buttons.Items.Add(button);
      }
      Add(Localization.LocalizeString("Yes", 1100), YesNoResult.Yes);
      if (canDoToAll)
        Add(Localization.LocalizeString("Yes to All", 1101), YesNoResult.YesToAll);
      Add(Localization.LocalizeString("No", 1102), YesNoResult.No);
      if (canDoToAll)
        Add(Localization.LocalizeString("No to All", 1103), YesNoResult.NoToAll);
      if (canCancel)
        Add(Localization.LocalizeString("Cancel", 1110), YesNoResult.Cancel);
      Content = new TableLayout { Padding = new Padding(10), Spacing = new Size(6, 10), Rows = { new Label { Text = message }, buttons } };
    }

    public static YesNoResult Show(Control parent, string message, string title, bool canDoToAll, bool canCancel)
    {
      using (var dlg = new YesNoDialog(message, title, canDoToAll, canCancel))
        return dlg.ShowModal(parent);
    }
  }
}
