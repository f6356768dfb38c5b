/*
 * Modal dialog that lists dimension styles, each with an include check box, and returns the styles
 * left ticked. Choose builds the dialog, and its ChooseStylesViewModel wraps each style, sorted by
 * name, in a ChooseStylesStyleViewModel that starts ticked. The grid shows that collection, with
 * the check box column bound to Include. When the dialog ends with Success, GetIncludeList
 * collects the styles whose box is still ticked.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.UI;
using Rhino.UI.Forms;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Commands.UI.AnnotationStyles
{
  class ChooseStyles : CommandDialog
  {
    /// <summary>
    /// Returns true only when the dialog ends with Success and at least one style is still ticked.
    /// </summary>
    public static bool Choose(Control parent, string caption, string label, IEnumerable<DimensionStyle> styles, out List<DimensionStyle> stylesToImport)
    {
      using (var dlg = new ChooseStyles(styles, caption, label))
      {
        // The list is created before the dialog is shown, so on cancel the caller receives an
        // empty list rather than null.
        stylesToImport = new List<DimensionStyle>();
        dlg.ShowModal(parent);
        if (dlg.Result != Result.Success)
          return false;

        stylesToImport.AddRange(dlg.GetIncludeList());
        return stylesToImport.Count > 0;
      }
    }

    private ChooseStyles(IEnumerable<DimensionStyle> styles, string caption, string labelText)
    {
      DataContext = new ChooseStylesViewModel(styles);
      ShowHelpButton = false;
      MinimumSize = new Size(250, 300);
      Title = caption;

      var lbl_label = new Label{ Text=labelText};
      var grid = CreateStyleGrid();
      Content = new TableLayout
      {
        Spacing = StandardLayout.Spacing,
        Padding = StandardLayout.Padding,
        Rows =
        {
            lbl_label,
            new TableRow(grid) { ScaleHeight = true }
        }
      };
    }

    public ChooseStylesViewModel ViewModel => (DataContext as ChooseStylesViewModel);

    private GridView CreateStyleGrid()
    {
      var grid = new GridView();
      // This reads ViewModel, so DataContext must be set before CreateStyleGrid runs, as the
      // constructor does.
      grid.DataStore = ViewModel.Styles;
      grid.ShowHeader = false;
      grid.AllowMultipleSelection = false;

      grid.Columns.Add(new GridColumn
      {
        HeaderText = Rhino.UI.Localization.LocalizeString("Include", 1102),
        DataCell = new CheckBoxCell { Binding = Binding.Property<ChooseStylesStyleViewModel, bool?>(m => m.Include) },
        AutoSize = true,
        Resizable = false,
        Editable = true
      });

      grid.Columns.Add(new GridColumn
      {
        DataCell = new TextBoxCell { Binding = Binding.Delegate((ChooseStylesStyleViewModel m) => m.Name) },
        HeaderText = Rhino.UI.Localization.LocalizeString("Annotation Styles", 1103),
        Resizable = false,
        AutoSize = true,
        Sortable = false,
        Editable = false
      });

      grid.BindDataContext(c => c.SelectedItems, (ChooseStylesViewModel m) => m.Styles, DualBindingMode.OneWay);
      return grid;
    }

    DimensionStyle[] GetIncludeList()
    {
      return ViewModel?.GetIncludeList() ?? new DimensionStyle[0];
    }
  }

  class ChooseStylesStyleViewModel : ViewModel
  {
    public ChooseStylesStyleViewModel(DimensionStyle style)
    {
      Style = style;
    }

    public string Name => Style.Name;

    /// <summary>
    /// Starts as true, so every style is included until the user clears its box.
    /// </summary>
    bool? m_include = true;
    public bool? Include
    {
      get { return m_include; }
      set { SetProperty(value, ref m_include); }
    }

    public DimensionStyle Style { get; }
  }

  class ChooseStylesViewModel : ViewModel
  {
    public ObservableCollection<ChooseStylesStyleViewModel> Styles { get; } = new DataStoreCollection<ChooseStylesStyleViewModel>();

    public ChooseStylesViewModel(IEnumerable<DimensionStyle> styles)
    {
      // OrderBy is stable, so the grid lists styles alphabetically and styles with equal names
      // keep their input order.
      var sorted = styles.OrderBy(item => item.Name);
      foreach (var style in sorted)
        Styles.Add(new ChooseStylesStyleViewModel(style));
    }


    public DimensionStyle[] GetIncludeList()
    {
      // The comparison with true excludes both false and null.
      return Styles.Where(style => (style.Include == true)).Select(style => style.Style).ToArray();
    }
  }
}
