/*
 * Builds a modal Package Manager dialog with an Online tab and an Installed tab, all bound to one
 * PackageManagerViewModel set as the tab control's data context. The constructor lays out the body
 * and then shows the dialog modally over the main window. The Online tab starts as a
 * download-message label; when the view model's OnlinePackagesRefreshed binding sets
 * CustomTab.Refresh to true, that page's content is replaced by a new OnlineLayout. Each tab pairs
 * a single-column package grid with an info panel for the selected row, and a search box whose key
 * presses set a case-insensitive name filter on the view model's filter collection.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Forms;
using System;
using System.Linq;
using Commands.ViewModels;
using Application = Eto.Forms.Application;

namespace Commands.UI
{
  internal sealed class PackageManager : CommandDialog
  {
    private readonly PackageManagerViewModel m_pmvm;

    /// <summary>
    /// Static and reassigned each time InstalledTableLayout runs; the Installed handlers read the
    /// grid and search box through these properties rather than through the sender.
    /// </summary>
    private static SearchBox InstalledPackagesSearchBox { get; set; }

    /// <summary>
    /// Created once for the type and placed into the Installed layout of every dialog that is
    /// built.
    /// </summary>
    private static readonly InstalledInfoPanel g_installed_infopanel = new InstalledInfoPanel();
    private static GridView InstalledGridview { get; set; }

    /// <summary>
    /// Content must be assigned before ShowModal, which is the last step, so construction returns
    /// only after the dialog closes.
    /// </summary>
    public PackageManager(PersistentSettings settings)
    {
      m_pmvm = new PackageManagerViewModel(settings);
      Title = Localization.LocalizeString("Package Manager", 1482);
      MinimumSize = new Size(800, 600);
      Size = new Size(800, 600);
      Resizable = true;
      SavePosition = true;
      Content = Body();
      ShowModal(RhinoEtoApp.MainWindow);
    }

    private Control Body()
    {
      // Child controls inherit this data context, so every BindDataContext below resolves against
      // m_pmvm.
      var tabs = new CustomTab { DataContext = m_pmvm };
      tabs.SelectedIndexChanged += Tabs_SelectedIndexChanged;
      var label = new Label
      {
        TextAlignment = TextAlignment.Center,
        VerticalAlignment = VerticalAlignment.Top,
        Font = Rhino.UI.Fonts.NormalFont.ToEto()
      };
      label.BindDataContext((Label c) => c.Text, (PackageManagerViewModel m) => m.DownloadMessage);

      tabs.Pages.Add(new TabPage
      {
        Padding = new Padding(10, 10),
        Text = Localization.LocalizeString("Online", 1491),
        Content = label
      });
      // When OnlinePackagesRefreshed turns true, CustomTab.Refresh swaps the label on this page
      // for an OnlineLayout.
      tabs.BindDataContext(c => c.Refresh, (PackageManagerViewModel m) => m.OnlinePackagesRefreshed);

      tabs.Pages.Add(new TabPage
      {
        Padding = new Padding(10, 10),
        Text = Localization.LocalizeString("Installed", 1492),
        Content = InstalledTableLayout()
      });

      // The Installed tab's visibility follows the result of HasInstalledPackages().
      tabs.Pages[1].BindDataContext(c => c.Visible, (PackageManagerViewModel m) => m.HasInstalledPackages());

      return tabs;
    }

    /// <summary>
    /// Acts only when the first (Online) tab becomes selected, focusing each TextArea found in that
    /// page's Children. If the sender is not a TabControl, tabs?.SelectedIndex is null, which is
    /// not 0, so the method returns before indexing Pages.
    /// </summary>
    private void Tabs_SelectedIndexChanged(object sender, EventArgs e)
    {
      var tabs = sender as TabControl;
      if (tabs?.SelectedIndex != 0)
        return;
      var page = tabs.Pages[0];
      foreach (var control in page.Children)
      {
        if (control is TextArea)
        {
          control.Focus();
        }
      }
    }

    private TableLayout InstalledTableLayout()
    {
      Label restart_label = new Label
      {
        TextAlignment = TextAlignment.Center,
        Text = Localization.LocalizeString("Application restart required", 1484),
        TextColor = Colors.Red
      };
      restart_label.BindDataContext((Label c) => c.Visible, (PackageManagerViewModel m) => m.GlobalRestartRequired);

      InstalledGridview = new GridView
      {
        ShowHeader = false,
        AllowMultipleSelection = false,
        Columns =
        {
          new GridColumn
          {
            // A single headerless column in which each package is drawn by
            // CustomGridCellPackageStackLayout.
            DataCell = CustomCell.Create
            <CustomGridCellPackageStackLayout>()
          }
        },
      };
      InstalledGridview.BindDataContext((GridView c) => c.DataStore, (PackageManagerViewModel m) => m.InstalledPackagesFilterCollection);
      // Selecting row 0 whenever the data context changes makes the info panel show the first
      // package as soon as data arrives.
      InstalledGridview.DataContextChanged += InstalledGridview_DataContextChanged;
      InstalledGridview.SelectionChanged += InstalledGridview_SelectionChanged;
      InstalledGridview.Width = 435;

      if (HostUtils.RunningOnOSX)
        InstalledGridview.RowHeight = 50;

      // Loaded from an embedded resource name and shown beside the search box; no handler is
      // attached to it.
      Icon filterIcon = Icon.FromResource("Commands.Resources.filter.png", GetType().Assembly);
      InstalledPackagesSearchBox = new SearchBox
      {
        PlaceholderText = Localization.LocalizeString("Search", 1125)
      };
      InstalledPackagesSearchBox.KeyUp += InstalledPackagesSearchBox_KeyUp;

      TableLayout filterPackageLayout = new TableLayout
      {
        Padding = 0,
        Spacing = new Size(10, 10),
        Rows =
        {
          new TableRow(
            new TableCell(InstalledPackagesSearchBox, true),
            new TableCell(filterIcon, false)
          )
        }
      };

      TableLayout allPackagesLayout = new TableLayout
      {
        Spacing = new Size(10, 10),
        Rows =
        {
          new TableRow
          {
            // Lets this row take the spare height; the grid keeps its 435 width while the info
            // panel cell scales horizontally.
            ScaleHeight = true,
            Cells =
            {
              InstalledGridview,
              new TableCell(g_installed_infopanel, true)
            }
          }
        }
      };

      return new TableLayout
      {
        Padding = new Padding(10),
        Spacing = new Size(10, 10),
        Rows =
        {
          new TableLayout(
            new TableRow(
              new TableCell(null, false),
              new TableCell(restart_label, true)
              )
            ),
          filterPackageLayout,
          allPackagesLayout
        }
      };
    }

    /// <summary>
    /// With a selection, the info panel shows that item (null if it is not a PackageInformation).
    /// Without one, the caption stays empty while the grid still has rows and reads "No Search
    /// Results Found." only when the filtered store is empty.
    /// </summary>
    private void InstalledGridview_SelectionChanged(object sender, EventArgs e)
    {
      if (InstalledGridview.SelectedItem != null)
      {
        g_installed_infopanel.DataContext = InstalledGridview.SelectedItem as PackageInformation;
        g_installed_infopanel.NoResults = false;
      }
      else
      {
        g_installed_infopanel.CaptionText = InstalledGridview.DataStore.Any() ? string.Empty : Localization.LocalizeString("No Search Results Found.", 1126);
        g_installed_infopanel.NoResults = true;
      }
    }

    private void InstalledGridview_DataContextChanged(object sender, EventArgs e)
    {
      InstalledGridview.SelectRow(0);
    }

    private void InstalledPackagesSearchBox_KeyUp(object sender, KeyEventArgs e)
    {
      // The predicate captures the search box, so it uses the current text on each evaluation.
      // Both sides are lowercased invariantly, so typing "Mesh" keeps a package named "meshtools",
      // and empty text keeps every package. When nothing matches, the method returns without
      // selecting; otherwise row 0 is selected only if no row is selected yet.
      m_pmvm.InstalledPackagesFilterCollection.Filter = filter => filter.Name.ToLowerInvariant().Contains(InstalledPackagesSearchBox.Text.ToLowerInvariant());
      if (m_pmvm.InstalledPackagesFilterCollection.Count <= 0)
        return;

      if (!InstalledGridview.SelectedRows.Any())
        InstalledGridview.SelectRow(0);
    }
  }

  /// <summary>
  /// Content for the Online tab, created by CustomTab.Refresh; it has no data context of its own
  /// and takes the view model from the tab control it is placed in.
  /// </summary>
  class OnlineLayout : TableLayout
  {
    private readonly GridView m_online_gridview;
    private readonly OnlineInfoPanel m_online_infopanel = new OnlineInfoPanel();

    public OnlineLayout()
    {
      Label restart_label = new Label
      {
        TextAlignment = TextAlignment.Center,
        Text = Localization.LocalizeString("Application restart required", 1485),
        TextColor = Colors.Red
      };
      restart_label.BindDataContext(c => c.Visible, (PackageManagerViewModel m) => m.GlobalRestartRequired);

      m_online_gridview = new GridView
      {
        ShowHeader = false,
        AllowMultipleSelection = false,
        Columns =
        {
          new GridColumn
          {
            DataCell = CustomCell.Create
              <CustomGridCellPackageStackLayout>()
          }
        },
      };
      m_online_gridview.BindDataContext((GridView c) => c.DataStore,
        (PackageManagerViewModel m) => m.OnlinePackagesFilterCollection);
      m_online_gridview.DataContextChanged += Online_gridview_DataContextChanged;
      m_online_gridview.SelectionChanged += M_online_gridview_SelectionChanged;
      m_online_gridview.Width = 435;

      if (HostUtils.RunningOnOSX)
        m_online_gridview.RowHeight = 50;

      Icon filterIcon = Icon.FromResource("Commands.Resources.filter.png", GetType().Assembly);
      var online_packages_searchbox = new SearchBox
      {
        PlaceholderText = Localization.LocalizeString("Search", 1127)
      };
      online_packages_searchbox.KeyUp += OnlinePackagesSearchBox_KeyUp;

      TableLayout filterPackageLayout = new TableLayout
      {
        Padding = 0,
        Spacing = new Size(10, 10),
        Rows =
        {
          new TableRow(
            new TableCell(online_packages_searchbox, true),
            new TableCell(filterIcon, false)
          )
        }
      };

      var chk_prereleases = new CheckBox
      {
        Text = Localization.LocalizeString("Include pre-releases", 1128)
      };
      // Bound to IncludePreReleases; the change handler then selects the first row if none is
      // selected.
      chk_prereleases.BindDataContext(c => c.Checked, (PackageManagerViewModel m) => m.IncludePreReleases);
      chk_prereleases.CheckedChanged += Chk_prereleases_CheckedChanged;
      var sl = new StackLayout { Spacing = 10 };
      // The grid expands to fill the stack's height, with the checkbox placed below it.
      sl.Items.Add(new StackLayoutItem(m_online_gridview, VerticalAlignment.Bottom, true));
      sl.Items.Add(new StackLayoutItem(chk_prereleases));

      var allPackagesLayout = new TableLayout
      {
        Spacing = new Size(10, 10),
        Rows =
        {
          new TableRow(
            new TableCell(sl, false),
            new TableCell(m_online_infopanel, true)
          )
        }
      };

      // Rows appear top to bottom: restart notice, search row, then the grid and info panel.
      Rows.Add(restart_label);
      Rows.Add(filterPackageLayout);
      Rows.Add(allPackagesLayout);
      Padding = new Padding(10);
      Spacing = new Size(10, 10);
    }

    private void Chk_prereleases_CheckedChanged(object sender, EventArgs e)
    {
      if (!m_online_gridview.SelectedItems.Any())
        m_online_gridview.SelectRow(0);
    }

    private void M_online_gridview_SelectionChanged(object sender, EventArgs e)
    {
      if (m_online_gridview.SelectedItem != null)
      {
        m_online_infopanel.DataContext = m_online_gridview?.SelectedItem as PackageInformation;
        m_online_infopanel.NoResults = false;
      }
      else
      {
        m_online_infopanel.CaptionText = m_online_gridview.DataStore.Any() ? string.Empty : Localization.LocalizeString("No Search Results Found", 1129);
        m_online_infopanel.NoResults = true;
      }
    }

    /// <summary>
    /// Unlike the Installed grid, which always selects row 0, this selects it only when no row is
    /// selected, and it does nothing if the sender is not a GridView.
    /// </summary>
    private void Online_gridview_DataContextChanged(object sender, EventArgs e)
    {
      var gridview = sender as GridView;
      if (gridview == null)
        return;
      if (!gridview.SelectedRows.Any())
        gridview.SelectRow(0);
    }

    private void OnlinePackagesSearchBox_KeyUp(object sender, KeyEventArgs e)
    {
      // The view model comes from the search box's inherited data context; the cast throws if that
      // is another type.
      var search_box = (SearchBox)sender;
      var m = (PackageManagerViewModel)search_box.DataContext;
      m.OnlinePackagesFilterCollection.Filter = filter => filter.Name.ToLowerInvariant().Contains(search_box.Text.ToLowerInvariant());
      if (m.OnlinePackagesFilterCollection.Count <= 0)
        return;
      if (!m_online_gridview.SelectedRows.Any())
        m_online_gridview.SelectRow(0);
    }
  }

  /// <summary>
  /// The tab control whose Refresh property rebuilds the Online page when the view model signals
  /// new online data.
  /// </summary>
  class CustomTab : TabControl
  {
    private bool m_refresh;

    public bool Refresh
    {
      get { return m_refresh; }
      set
      {
        if (value)
        {
          // Invoke runs the swap on the UI thread and waits for it, so the bound property may be
          // set from another thread. Every true assignment builds a fresh OnlineLayout that
          // replaces page 0's content, while false only stores the value.
          Application.Instance.Invoke(() =>
          {
            TabPage page = Pages[0];
            OnlineLayout onlinelayout = new OnlineLayout();
            Control control = onlinelayout;
            page.Content = onlinelayout;
            return control;
          });
        }
        m_refresh = value;
      }
    }
  }
}
