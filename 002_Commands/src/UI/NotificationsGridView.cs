/*
 * Displays an observable set of notifications in a grid with severity icon, local update time and
 * description columns. Selecting a row enables a Details button. Both that button and a
 * double-click open the notification's own modal. Clicking a column header flips that column's
 * sort direction and sorts the collection itself, which is the grid's DataStore. The panel swaps
 * between the grid and an empty-state message whenever the collection's count changes.
 */
using Eto.Forms;
using Rhino.Runtime.Notifications;
using System.Globalization;
using System.Reflection;
using Notification = Rhino.Runtime.Notifications.Notification;

namespace Commands.UI
{
    public class NotificationsGridView : Panel
    {
        Control _emptyContent;
        Control _gridViewContent;
        public NotificationsGridView(TrulyObservableOrderedSet<Notification> collection)
        {
            // The collection is bound directly as DataStore, so sorting or changing it affects
            // what the grid shows.
            var grid = new GridView()
            {
                DataStore = collection,
                GridLines = GridLines.None,
                AllowMultipleSelection = false,
                AllowColumnReordering = false,
                RowHeight = 24
            };
            var severityColumn = new GridColumn
            {
                Resizable = false,
                Editable = false,
                Sortable = true,
                DataCell = new ImageViewCell
                {
                    ImageInterpolation = Eto.Drawing.ImageInterpolation.High,
                    Binding = Binding.Property<Notification, Notification.Severity>(n => n.SeverityLevel).Convert(r =>
                    {
                        string s = "info";
                        switch (r)
                        {
                            case Notification.Severity.Debug:
                                s = "debug";
                                break;
                            case Notification.Severity.Information:
                                s = "info";
                                break;
                            case Notification.Severity.Warning:
                                s = "warning";
                                break;
                            case Notification.Severity.Serious:
                                s = "serious";
                                break;
                            case Notification.Severity.Critical:
                                s = "critical";
                                break;
                            default:
                                s = "info";
                                break;
                        }

                        Eto.Drawing.Image icon = Eto.Drawing.Icon.FromResource($"Commands.Resources.{s}128_128.png", this.GetType().Assembly);
                        return icon;
                    })
                },
                HeaderText = Rhino.UI.Localization.LocalizeString("Severity", 1297)
            };
            grid.Columns.Add(severityColumn);

            var dateColumn = new GridColumn
            {
                Resizable = false,
                Editable = false,
                Sortable = true,
                DataCell = new TextBoxCell
                {
                    Binding = Binding.Property<Notification, System.DateTime>(n => n.DateUpdated).Convert(r =>
                    {
                        // Converts DateUpdated to local time and formats it with the current
                        // culture's "g" pattern (short date plus short time), followed by a
                        // trailing space.
                        var s = string.Format(CultureInfo.CurrentCulture, "{0:g} ", r.ToLocalTime());
                        return s;
                    })
                },
                HeaderText = Rhino.UI.Localization.LocalizeString("Date", 1298)
            };
            grid.Columns.Add(dateColumn);

            var titleColumn = new GridColumn
            {
                Resizable = false,
                Editable = false,
                Sortable = true,
                DataCell = new TextBoxCell
                {
                    Binding = Binding.Property<Notification, string>(r => r.Description)
                },
                HeaderText = Rhino.UI.Localization.LocalizeString("Description", 1299)
            };
            grid.Columns.Add(titleColumn);

            // Starts disabled because no row is selected initially; the SelectedRowsChanged
            // handler below keeps it in step.
            var detailsButton = new Button()
            {
                Text = Rhino.UI.Localization.LocalizeString("Details", 1300),
                Enabled = false,
            };

            detailsButton.Click += (sender, e) =>
            {
                // Guards against clicks while nothing is selected.
                if (grid.SelectedItem != null)
                {
                    ((Notification)grid.SelectedItem).ShowModal();
                }
            };
            
            grid.CellDoubleClick += (sender, e) =>
            {
                ((Notification)e.Item).ShowModal();
            };

            grid.SelectedRowsChanged += (sender, e) =>
            {
                detailsButton.Enabled = grid.SelectedItem != null;
            };

            grid.ColumnHeaderClick += (sender, e) =>
            {
                // Each column keeps its own SortDesc flag in its Properties. The first click finds
                // no key and stores true (descending), the next stores false, then true again.
                e.Column.Properties["SortDesc"] = (e.Column.Properties.ContainsKey("SortDesc") && (bool)e.Column.Properties["SortDesc"] ? false : true);

                if (e.Column.Equals(severityColumn))
                {
                    // Sorts the bound collection in place rather than the grid's view, so the new
                    // order lives in the shared collection.
                    collection.Sort(n => n.SeverityLevel, (bool)e.Column.Properties["SortDesc"]);
                }
                else if (e.Column.Equals(dateColumn))
                {
                    collection.Sort(n => n.DateUpdated, (bool)e.Column.Properties["SortDesc"]);
                }
                else if (e.Column.Equals(titleColumn))
                {
                    collection.Sort(n => n.Description, (bool)e.Column.Properties["SortDesc"]);
                }
            };

            // The grid expands to fill the space, and the Details button is pushed to the right by
            // the null entry before it.
            _gridViewContent = new StackLayout
            {
                Orientation = Orientation.Vertical,
                Padding = 0,
                Spacing = 0,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                Items =
                {
                    new StackLayoutItem(grid, expand: true),
                    new StackLayout
                    {
                        Spacing = 10,
                        Padding = 14,
                        Orientation = Orientation.Horizontal,
                        VerticalContentAlignment = VerticalAlignment.Stretch,
                        Items =
                        {
                            null,
                            detailsButton,
                        }
                    }
                }
            };

            _emptyContent = new StackLayout
            {
                Orientation = Orientation.Vertical,
                Padding = 60,
                Spacing = 0,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                Items =
                {
                    Rhino.UI.Localization.LocalizeString("There are no notifications at this time.", 1301)
                }
            };

            // Re-evaluated on every collection change, so removing the last notification shows the
            // empty message and adding one brings the grid back.
            collection.CollectionChanged += (sender, e) =>
            {
                this.Content = collection.Count > 0 ? _gridViewContent : _emptyContent;
            };

            // Sets the initial content, because the handler above only runs on later changes.
            this.Content = collection.Count > 0 ? _gridViewContent : _emptyContent;
        }
    }
}
