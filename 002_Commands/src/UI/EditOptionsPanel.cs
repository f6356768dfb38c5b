using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using Commands.ViewModels;

namespace Commands.UI
{
  /// <summary>
  /// The "Advanced" options page content: a search box over a grid of setting names and editable
  /// values, bound to an EditOptionsViewModel data context.
  /// </summary>
  class EditOptionsPanel : Panel
  {
    public EditOptionsPanel()
    {
      var search = new SearchBox { PlaceholderText = Localization.LocalizeString("Search", 1853) };
      search.TextBinding.BindDataContext((EditOptionsViewModel m) => m.Filter);

      var grid = new GridView();
      grid.BindDataContext(c => c.DataStore, (EditOptionsViewModel m) => m.FilteredSettings);
      grid.Columns.Add(new GridColumn { HeaderText = Localization.LocalizeString("Name", 1337), DataCell = new TextBoxCell { Binding = Binding.Property((EditOptionsViewModel.SettingItem s) => s.Name) } });
      grid.Columns.Add(new GridColumn { HeaderText = Localization.LocalizeString("Value", 1338), Editable = true, DataCell = new TextBoxCell { Binding = Binding.Property((EditOptionsViewModel.SettingItem s) => s.Value) } });

      Content = new TableLayout
      {
        Padding = new Padding(4),
        Spacing = new Size(4, 4),
        Rows = { search, new TableRow(grid) { ScaleHeight = true } }
      };
    }
  }
}
