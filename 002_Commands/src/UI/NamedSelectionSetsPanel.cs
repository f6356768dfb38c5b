/*
 * Hosts the shared named-selection-sets grid in a panel whose id is taken from the Guid attribute.
 * Building the panel replaces the static SelectionSetCollection with a new collection holding a
 * single disabled "New Selection Set" entry. It then shows that collection in the grid through one
 * custom-cell column.
 */
using Eto.Forms;
using Rhino;
using Rhino.UI;
using System.Runtime.InteropServices;
using Rhino.DocObjects;

namespace Commands.UI
{
    [Guid("8924AF1A-5361-410F-AAD1-39C6E00B91E9")]
#pragma warning disable CS0618 // Type or member is obsolete
    public class NamedSelectionSetsPanel : Panel
#pragma warning restore CS0618 // Type or member is obsolete
    {
        public static System.Guid PanelId
        {
            get { return typeof(NamedSelectionSetsPanel).GUID; }
        }

        public NamedSelectionSetsPanel()
        {
            var grid = Commands.NamedSelectionSets.Grid;
            grid.RowHeight = 32;
            // Any earlier collection is discarded here, so each new panel starts from just this
            // placeholder at index 0.
            Commands.NamedSelectionSets.SelectionSetCollection = new FilterCollection<NamedSelectionSetItem> {
                new NamedSelectionSetItem { Enabled = false, Name = "New Selection Set", Index = 0 }
            };
            var layout = new StackLayout
            {
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                VerticalContentAlignment = VerticalAlignment.Stretch,
                Padding = new Eto.Drawing.Padding(10, 10),
                
            };
            layout.Items.Add(new StackLayoutItem(grid, VerticalAlignment.Stretch, true ));

            Content = layout;

            // The grid is a shared static instance, so existing columns are cleared before the
            // single column is added.
            grid.Columns.Clear();
            var column = new GridColumn
            {
                DataCell = CustomCell.Create<SelSetRow>(),
                Width = 220,
            };
            grid.Columns.Add(column);
            grid.DataStore = Commands.NamedSelectionSets.SelectionSetCollection;
        }
    }
}
