/*
 * Shows the installed Rhino plug-ins in a filterable grid, with a detail panel, context menus, an
 * install button and a load-protection option. The constructor loads the icons and fills the
 * filter drop-down. It then builds one PluginInformation per installed plug-in into m_plugins, a
 * FilterCollection that serves as the grid's DataStore. The drop-down and the search box both
 * filter by replacing m_plugins.Filter. Selection changes record the first selected row in
 * m_selected_plugin, which drives the info panel, the context menu that is rebuilt for each
 * selection, and the dialogs. Menu actions call the PlugIn API and then rebuild the affected
 * entries from fresh data.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using System.Collections.Generic;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.DocObjects;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.PlugIns;
namespace Commands.UI
{
  [System.Runtime.InteropServices.Guid("2109225A-32DB-48A1-85EA-B5E60E69683F")]
  public class PluginManagerPanel : Panel
  {
    /// <summary>
    /// Master list of plug-in entries, bound to the grid. The drop-down and the search box filter
    /// it by assigning its Filter. GetPlugins replaces it with a new instance each time it rebuilds
    /// the list.
    /// </summary>
    private FilterCollection<PluginInformation> m_plugins;
    private readonly DropDown m_cbo_box;
    private GridView m_grid;
    /// <summary>
    /// Index of the first selected grid row. Single-selection actions and dialogs use it to index
    /// m_plugins. The value -1 is treated as no selection; the field starts at 0.
    /// </summary>
    private int m_selected_plugin;
    /// <summary>
    /// Detail panel beside the grid; its PluginInfo or DataContext is set from the selected entry.
    /// </summary>
    private PluginInfoPanel m_pinfo_panel;
    /// <summary>
    /// Close button shared by every commands/file-types dialog; its click closes whichever dialog
    /// currently hosts it.
    /// </summary>
    private readonly Button m_btn_cancel;
    private readonly Button m_btn_install;
    private readonly Button m_btn_properties;
    private readonly Button m_btn_properties_cancel;

    /// <summary>
    /// Static search box; the constructor replaces it with a new box whose TextChanged is wired to
    /// this panel's filter.
    /// </summary>
    private static SearchBox g_search_txt = new SearchBox();
    private static readonly string g_close = Localization.LocalizeString("Close", 1315);

    #region Icons

    /// <summary>
    /// Filled by LoadIcons from embedded resources. PluginTypeIcon chooses among the type icons,
    /// and the rest decorate context menu items.
    /// </summary>
    private Icon m_img_digitizer;
    private Icon m_img_diplay_engine;
    private Icon m_img_diplay_pipeline;
    private Icon m_img_file_export;
    private Icon m_img_file_import;
    private Icon m_img_render;
    private Icon m_img_utility;
    private Icon m_img_lock;
    private Icon m_img_rhp;
    private Icon m_img_prop_detail;
    private Icon m_img_checkmark;
    private Icon m_filterico;
    private Icon m_img_commands;
    private Icon m_img_document;
    private Icon m_img_plugin;

    #endregion

    #region ComboBox

    /// <summary>
    /// Fills the filter drop-down. The item order must match the case numbers in
    /// CboBox_SelectedIndexChanged: 0 is all plug-ins and 11 is .NET plug-ins.
    /// </summary>
    private void CreateComboItems()
    {
      m_cbo_box.Items.Add(Localization.LocalizeString("All Plug-ins", 1316));
      m_cbo_box.Items.Add(Localization.LocalizeString("Loaded Plug-ins", 1317));
      m_cbo_box.Items.Add(Localization.LocalizeString("Unloaded Plug-ins", 1318));
      m_cbo_box.Items.Add(Localization.LocalizeString("Plug-ins that do not ship with Rhino", 1319));
      m_cbo_box.Items.Add(Localization.LocalizeString("Enabled Plug-ins", 1320));
      m_cbo_box.Items.Add(Localization.LocalizeString("Disabled Plug-ins", 1321));
      m_cbo_box.Items.Add(Localization.LocalizeString("Digitizer Plug-ins", 1322));
      m_cbo_box.Items.Add(Localization.LocalizeString("Import Plug-ins", 1325));
      m_cbo_box.Items.Add(Localization.LocalizeString("Export Plug-ins", 1326));
      m_cbo_box.Items.Add(Localization.LocalizeString("Render Plug-ins", 1327));
      m_cbo_box.Items.Add(Localization.LocalizeString("Utility Plug-ins", 1328));
      m_cbo_box.Items.Add(Localization.LocalizeString(".Net Plug-Ins", 1329));
      m_cbo_box.Width = 200;
      // Index 0 is set before the handler is attached, so this first selection doesn't run the
      // filter code. The next assignment restores SelectedFilter and fires the handler only when
      // that value is not 0.
      m_cbo_box.SelectedIndex = 0;
      m_cbo_box.SelectedIndexChanged += CboBox_SelectedIndexChanged;
      m_cbo_box.SelectedIndex = SelectedFilter;
    }

    /// <summary>
    /// Shows a modal read-only list for the plug-in at m_selected_plugin: its command names when
    /// showCommands is true, otherwise its file type descriptions, one per line.
    /// </summary>
    private void ShowPluginCommandsAndFileTypesDialog(bool showCommands)
    {
      // No dialog opens when no row is recorded.
      if (m_selected_plugin == -1)
        return;
      var txtAreaInfo = new TextArea {ReadOnly = true};
      if (showCommands)
      {
        var commands = new System.Text.StringBuilder();
        foreach (var command in m_plugins[m_selected_plugin].Commands)
          commands.AppendLine(command);
        txtAreaInfo.Text = commands.ToString();
      }
      else
      {
        var types = new System.Text.StringBuilder();
        foreach (var type in m_plugins[m_selected_plugin].Info.FileTypeDescriptions)
          types.AppendLine(type);
        txtAreaInfo.Text = types.ToString();
      }
      var msg = Localization.LocalizeString(!showCommands ? "File Types" : "Command List", 1368);
      var dialog = new Dialog
      {
        DefaultButton = m_btn_cancel,
        AbortButton = m_btn_cancel,
        Title = msg,
        ClientSize = new Size(310, 350),

        Content = new TableLayout
        {
          Rows =
          {
            new TableLayout
            {
              Padding = new Padding(10, 10),
              Spacing = new Size(10, 10),
              Rows =
              {
                new TableRow
                {
                  Cells =
                  {
                    new Label {Text = m_plugins[m_selected_plugin].Name}
                  }
                },
                new TableRow
                {
                  ScaleHeight = true,
                  Cells = {new TableCell(txtAreaInfo, true)}
                },
                new TableRow
                {
                  Cells =
                  {
                    new TableLayout
                    {
                      Rows =
                      {
                        new TableRow
                        {
                          // The empty first cell sits left of the Close button in the bottom row.
                          Cells =
                          {
                            null,
                            new TableCell(m_btn_cancel)
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
      };
      // Modal over the Rhino main window; the Close click, Enter and Escape all go through
      // m_btn_cancel.
      dialog.ShowModal(RhinoEtoApp.MainWindow);
    }
    #endregion

    #region constructor
    /// <summary>
    /// Order matters here. Icons must exist before GetPlugins builds entries that use them. The
    /// menu commands must exist before SelectRow(0) fires the selection handler that builds the
    /// context menu around them.
    /// </summary>
    public PluginManagerPanel()
    {
      m_plugins = new FilterCollection<PluginInformation>();
      m_cbo_box = new DropDown();
      m_grid = new GridView();
      m_btn_cancel = new Button {Text = g_close};
      m_btn_install = new Button();
      m_btn_properties = new Button();
      m_btn_properties_cancel = new Button {Text = g_close};

      m_btn_cancel.Click += Btn_cancel_Click;
      m_btn_properties_cancel.Click += Btn_properties_cancel_Click;
      m_btn_install.Click += M_btn_install_Click;

      g_search_txt = new SearchBox();
      g_search_txt.TextChanged += G_search_txt_TextChanged;
      g_search_txt.TextAlignment = TextAlignment.Left;
      g_search_txt.PlaceholderText = Localization.LocalizeString("Search", 1853);
      
      LoadIcons();
      CreateComboItems();
      GetPlugins();
      // CreateGridView makes a new grid bound to the list GetPlugins just built.
      // CreatePluginManagerUi must follow it so its selection handler and layout use that grid
      // rather than the one created above.
      CreateGridView();
      CreatePluginManagerUi();
      CreateContextMenuHandlers();
      if (m_plugins.Any())
        m_grid.SelectRow(0);
    }

    /// <summary>
    /// Sets up the buttons and the load-protection check box, then builds a platform-specific
    /// layout around the grid and the info panel.
    /// </summary>
    void CreatePluginManagerUi()
    {
      m_btn_properties.Text = Localization.LocalizeString("Properties...", 1333);
      m_btn_properties.Enabled = false;
      m_btn_properties.Click += M_btn_properties_Click;
      m_btn_install.Text = Localization.LocalizeString("Install...", 1334);
      var chkbox = new CheckBox
      {
        Text = Localization.LocalizeString("Ask to load disabled plug-ins", 1335),
      };
      chkbox.CheckedChanged += Chk_ask_to_load_CheckedChanged;
      // The handler is attached first, so when the stored value differs from the check box default
      // it is written straight back through the handler.
      chkbox.Checked = PlugIn.AskOnLoadProtection;

      m_pinfo_panel = new PluginInfoPanel();

      // Binds the info panel to the selected entry; an empty selection (SelectedRow -1) leaves the
      // panel as it was.
      m_grid.SelectionChanged += (sender, args) =>
      {
        if (m_grid.SelectedRow >= 0)
          m_pinfo_panel.DataContext = m_grid.SelectedItem as PluginInformation;
      };
      // main content
      var tableLayout = new TableLayout();
      // construct for windows, mac
      if (HostUtils.RunningOnWindows)
      {
        // Windows layout, from top to bottom: the drop-down beside a stretching search box; the
        // grid beside the info panel, taking the extra height; the Install button, held left by a
        // stretching empty cell; the check box.
        m_grid.Width = 280;
        m_grid.Columns[0].Width = 165;

        tableLayout = new TableLayout
        {
          Rows =
          {
            new TableLayout
            {
              Padding = new Padding(0, 11, 0, 10),
              Spacing = new Size(4, 4),
              Rows =
              {
                new TableRow
                {
                  Cells = {new TableCell(m_cbo_box), new TableCell(g_search_txt,true)}
                },
                new TableRow
                {
                  Cells = {new TableCell(m_grid), new TableCell(m_pinfo_panel)},
                  ScaleHeight = true
                },
                new TableRow
                {
                  Cells =
                  {
                    new TableLayout
                    {
                      Padding = 0,
                      Spacing = new Size(0, 0),
                      Rows =
                      {
                        new TableRow
                        {
                          Cells = {new TableCell(m_btn_install), new TableCell(null, true)}
                        }
                      }
                    }
                  }
                },
                new TableRow
                {
                  Cells =
                  {
                    new TableCell(chkbox)
                  },
                  ScaleHeight = false
                }
              }
            }
          }
        };
      }
      else if (HostUtils.RunningOnOSX) 
      {
        // The macOS layout has the same filter, grid and info rows plus the check box, but it
        // places no Install button. On any other platform the panel gets the empty TableLayout
        // created above.
        m_grid.Columns[0].Width = 200;

        tableLayout = new TableLayout
        {
          Rows =
          {
            new TableLayout
            {
              Padding = new Padding(0, 4),
              Spacing = new Size(4, 4),
              Rows =
              {
                new TableLayout {
                  Padding = new Padding(6, 0),
                  Spacing = new Size(4,4),
                  Rows = {
                    new TableRow
                    {
                      Cells = {new TableCell(m_cbo_box), new TableCell(g_search_txt,true)}
                    },
                    new TableRow
                    {
                      Cells = {new TableCell(m_grid), new TableCell(m_pinfo_panel)},
                      ScaleHeight = true
                    }
                  }
                },
                new TableLayout {
                  Padding = new Padding(6, 0),
                  Rows = {
                    new TableRow
                    {
                      ScaleHeight = false,
                      Cells =
                      {
                        new TableCell(chkbox)
                      }
                    }
                  }
                }
              }
            }
          }
        };
        tableLayout.Padding = new Padding(14, 20);
        tableLayout.Width = 600;
      }

      Padding = new Padding(0, 0, 0, 0);
      this.Content = tableLayout;
    }

    /// <summary>
    /// Asks for a plug-in file and loads it, then rebuilds the whole list. Unless loading returned
    /// ErrorUnknown, it selects the entry whose file name equals the chosen path.
    /// </summary>
    void InstallPlugin()
    {
      var path = BrowseForPlugin();
      if (path == null)
        return;

      Guid id;
      var result = PlugIn.LoadPlugIn(path, out id);
      // The list is rebuilt even when loading fails, so the grid matches the current install
      // state.
      GetPlugins();
      if (result != LoadPlugInResult.ErrorUnknown)
        SelectPlugin(path);
    }

    /// <summary>
    /// Selects and scrolls to the first entry whose Info.FileName equals filename exactly. No match
    /// leaves the selection unchanged, and any exception is printed to the command line rather than
    /// thrown.
    /// </summary>
    void SelectPlugin(string filename)
    {
      try
      {
        var result = m_plugins.FirstOrDefault(x => x.Info.FileName == filename);
        // With no match, result is null and IndexOf gives -1, which ends the method here.
        var idx = m_plugins.IndexOf(result);
        if (idx < 0)
          return;
        m_grid.UnselectAll();
        // Pushes pending grid values to the bound items before the selection moves.
        m_grid.UpdateBindings(BindingUpdateMode.Source);
        m_grid.ScrollToRow(idx);
        m_grid.SelectRow(idx);
      }
      catch (Exception ex)
      {
        RhinoApp.WriteLine(ex.Message);
      }
    }

    /// <summary>
    /// Returns the chosen path, or null when the file dialog yields null or an empty string.
    /// </summary>
    private string BrowseForPlugin()
    {
      var path = RhinoGet.GetFileName(GetFileNameMode.LoadRhinoPlugIn, string.Empty, Localization.LocalizeString("Load Plug-in", 1375), RhinoEtoApp.MainWindow);
      if (!String.IsNullOrEmpty(path))
        return path;
      return null;
    }

    /// <summary>
    /// Builds a three-column grid over m_plugins: icon and name, the Loaded text, and an Enabled
    /// check box. Every column is sortable, and several rows can be selected at once.
    /// </summary>
    private void CreateGridView()
    {
      m_grid = new GridView
      {
        DataStore = m_plugins,
        AllowColumnReordering = false,
        AllowMultipleSelection = true,
        Width = 320
      };
      m_grid.SelectedRowsChanged += M_grid_SelectedRowsChanged;
      m_grid.CellDoubleClick += M_grid_CellDoubleClick;
      //icon + name
      m_grid.Columns.Add(new GridColumn
      {
        DataCell = new ImageTextCell
        {
          ImageBinding = Binding.Property<PluginInformation, Image>(i => i.IconImage),
          TextBinding = Binding.Property<PluginInformation, string>(r => r.Name)
        },
        HeaderText = Localization.LocalizeString("Name", 1330),
        AutoSize = true
      });
      m_grid.Columns.Add(new GridColumn
      {
        DataCell = new TextBoxCell {Binding = Binding.Property<PluginInformation, string>(r => r.LoadedString)},
        HeaderText = Localization.LocalizeString("Loaded", 1331),
        AutoSize = true
      });
      //enabled/disabled
      m_grid.Columns.Add(new GridColumn
      {
        DataCell = new CheckBoxCell { Binding = Binding.Property<PluginInformation, bool?>(r => r.Enabled) },
        HeaderText = Localization.LocalizeString("Enabled", 1332),
        AutoSize = true
      });
      //editable columns
      m_grid.Columns[0].Editable = false;
      m_grid.Columns[1].Editable = false;
      // Only the Enabled column is editable; its check box writes through the binding to the
      // entry's Enabled property.
      m_grid.Columns[2].Editable = true;
      //Sortable
      m_grid.Columns[0].Sortable = true;
      m_grid.Columns[1].Sortable = true;
      m_grid.Columns[2].Sortable = true;
      m_grid.Height = 200;
    }

    /// <summary>
    /// Rebuilds the context menu for the current selection: no menu for zero rows, the
    /// single-plug-in menu for one, the bulk menu for more. Properties is enabled only for exactly
    /// one row.
    /// </summary>
    void CalculateSelectedRowsContextMenus()
    {
      var selectedRows = m_grid.SelectedItems.ToList();
      // Cleared first so an empty selection keeps no stale menu.
      m_grid.ContextMenu = null;
      m_btn_properties.Enabled = selectedRows.Count == 1;
      if (selectedRows.Count == 1)
        ShowContextMenu();
      if (selectedRows.Count > 1)
        ShowMultiSelectionContextMenu();
    }

    /// <summary>
    /// Records the first selected row and shows its details only when exactly one row is selected;
    /// with several rows the info panel stays cleared. With no selection it returns early and keeps
    /// the previous state.
    /// </summary>
    private void M_grid_SelectedRowsChanged(object sender, EventArgs e)
    {
      if (m_grid.SelectedRow < 0)
        return;

      // The panel is cleared before anything else, which is what leaves it empty for multi-row
      // selections.
      m_pinfo_panel.PluginInfo = null;
      m_pinfo_panel.Refresh();
      if (m_grid.SelectedRows.Any())
      {
        // First index the grid reports among the selected rows; for a selection of rows 4 and 7
        // reported in that order, this is 4.
        m_selected_plugin = m_grid.SelectedRows.FirstOrDefault();
        if (m_grid.SelectedRows.ToList().Count == 1)
        {
          m_pinfo_panel.PluginInfo = m_selected_plugin != -1 ? m_plugins[m_selected_plugin] : null;
          m_pinfo_panel.Refresh();
        }
      }

      m_btn_properties.Enabled = m_selected_plugin >= 0;
      CalculateSelectedRowsContextMenus();
    }


    /// <summary>
    /// Double-clicking a cell points m_selected_plugin at that row and opens the properties dialog
    /// for it.
    /// </summary>
    private void M_grid_CellDoubleClick(object sender, GridCellMouseEventArgs e)
    {
      m_pinfo_panel.PluginInfo = null;
      m_selected_plugin = e.Row;
      // A row of -1 gives the info panel a null PluginInfo.
      m_pinfo_panel.PluginInfo = m_selected_plugin != -1 ? m_plugins[m_selected_plugin] : null;
      m_pinfo_panel.ShowPluginPropertiesDialog();
    }

    private void G_search_txt_TextChanged(object sender, EventArgs e)
    {
      FilterPluginList();
    }

    /// <summary>
    /// Filters by the search text against command names and plug-in names, ignoring case; a match
    /// on either keeps the entry. Example: "mesh" keeps a plug-in whose name lacks it if one of its
    /// commands contains "Mesh".
    /// </summary>
    private void FilterPluginList()
    {
      if (string.IsNullOrEmpty(g_search_txt.Text))
      {
        // Empty text clears the filter and reselects the first row.
        m_plugins.Filter = null;
        m_grid.UnselectAll();
        if (m_plugins.Any())
          m_grid.SelectRow(0);
      }
      else
      {
        // A non-empty search resets the drop-down to All. Its handler clears any category filter,
        // so the search covers the full list.
        m_cbo_box.SelectedIndex = 0;
      }

      // This filter replaces whatever either branch above set. Commands are matched with ordinal
      // case-insensitive IndexOf, and Name by comparing lower-invariant copies.
      m_plugins.Filter = filter => filter.Commands.FindAll(x =>
        x.IndexOf(g_search_txt.Text, StringComparison.OrdinalIgnoreCase) >= 0).Count > 0 
        || filter.Name.ToLowerInvariant().Contains(g_search_txt.Text.ToLowerInvariant());
      // Keeps row 0 selected after refiltering so the info panel shows the first match.
      if (m_plugins.Any() && !m_grid.SelectedRows.Contains(0))
        m_grid.SelectRow(0);
      m_pinfo_panel.SelectCommand(g_search_txt.Text);
    }

    private void M_btn_install_Click(object sender, EventArgs e)
    {
      InstallPlugin();
    }

    void M_btn_properties_Click(object sender, EventArgs e)
    {
      m_pinfo_panel.ShowPluginPropertiesDialog();
    }

    /// <summary>
    /// Checked is a nullable bool; an indeterminate (null) state is stored as false.
    /// </summary>
    private void Chk_ask_to_load_CheckedChanged(object sender, EventArgs e)
    {
      if (!(sender is CheckBox control))
        return;
      PlugIn.AskOnLoadProtection = control.Checked != null 
          && (bool)control.Checked;
    }

    /// <summary>
    /// Closes the dialog owning the clicked button; a button outside a Dialog does nothing.
    /// </summary>
    void Btn_properties_cancel_Click(object sender, EventArgs e)
    {
      var btn = sender as Button;
      var dialog = btn?.ParentWindow as Dialog;
      dialog?.Close();
    }

    /// <summary>
    /// Same as the properties close handler, used by the commands/file-types dialog.
    /// </summary>
    private void Btn_cancel_Click(object sender, EventArgs e)
    {
      var btn = sender as Button;
      var dialog = btn?.ParentWindow as Dialog;
      dialog?.Close();
    }
    #endregion

    #region combobox
    /// <summary>
    /// Last drop-down index applied; CreateComboItems restores it after filling the items.
    /// </summary>
    private int SelectedFilter { get; set; }

    /// <summary>
    /// Maps the drop-down index to a predicate on m_plugins, following the item order in
    /// CreateComboItems. Any index outside 0–11 clears the filter, as 0 does.
    /// </summary>
    private void CboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
      switch (m_cbo_box.SelectedIndex)
      {
        case 0:
          m_plugins.Filter = null;
          break;
        case 1: // Loaded
          m_plugins.Filter = (filter => filter.Info.IsLoaded);
          break;
        case 2: // Unloaded
          m_plugins.Filter = (filter => !filter.Info.IsLoaded);
          break;
        case 3: // Ships with Rhino = false
          m_plugins.Filter = (filter => !filter.Info.ShipsWithRhino);
          break;
        case 4: // Enable=true
          m_plugins.Filter = (filter => filter.Enabled);
          break;
        case 5: // Enable=false
          m_plugins.Filter = (filter => !filter.Enabled);
          break;
        case 6: // Digitizer
          m_plugins.Filter = (filter => filter.Type == PlugInType.Digitizer);
          break;
        case 7: // File Import
          m_plugins.Filter = (filter => filter.Type == PlugInType.FileImport);
          break;
        case 8: // File Export
          m_plugins.Filter = (filter => filter.Type == PlugInType.FileExport);
          break;
        case 9: // Render
          m_plugins.Filter = (filter => filter.Type == PlugInType.Render);
          break;
        case 10: // Utility
          m_plugins.Filter = (filter => filter.Type == PlugInType.Utility);
          break;
        case 11: // .Net Plug-ins
          m_plugins.Filter = (filter => filter.Info.IsDotNet);
          break;
        default:
          m_plugins.Filter = null;
          break;
      }
      // Refreshes the filtered view and reassigns it as DataStore so the grid redraws with the new
      // subset, then records the index.
      m_plugins.Refresh();
      m_grid.DataStore = m_plugins;
      SelectedFilter = m_cbo_box.SelectedIndex;
    }
    #endregion

    /// <summary>
    /// Always reports success; nothing is stored on apply.
    /// </summary>
    public bool OnApply()
    {
      return true;
    }

    #region Commands

    ICommand MenuCommands { get; set; }
    ICommand MenuFileTypes { get; set; }
    ICommand MenuProperties { get; set; }
    ICommand MenuEnableLoadProtection { get; set; }
    ICommand MenuDisableLoadProtection { get; set; }
    ICommand MenuLoadPlugin { get; set; }
    ICommand MenuOpenContaingFolder { get; set; }

    /// <summary>
    /// Wraps each menu action in a RelayCommand that ignores its parameter. These must exist before
    /// any context menu is built, since menu items hold these command references.
    /// </summary>
    void CreateContextMenuHandlers()
    {
      MenuCommands = new RelayCommand<object>(obj =>
      {
        MenuCommands_Click();
      });

      MenuFileTypes = new RelayCommand<object>(obj =>
      {
        MenuFileTypes_Click();
      });

      MenuProperties = new RelayCommand<object>(obj =>
      {
        MenuProperties_Click();
      });
      MenuLoadPlugin = new RelayCommand<object>(obj =>
      {
        MenuLoadPlugin_Click();
      });
      MenuEnableLoadProtection = new RelayCommand<object>(obj =>
      {
        MenuEnableLoadProtection_Click();
      });
      MenuDisableLoadProtection = new RelayCommand<object>(obj =>
      {
        MenuDisableLoadProtection_Click();
      });
      MenuOpenContaingFolder = new RelayCommand<object>(obj =>
      {
        MenuOpenContainingFolder_Click();
      });
    }

    /// <summary>
    /// Builds the menu for several selected rows from fresh PlugIn.GetPlugInInfo data. Load appears
    /// if any row is unloaded, Enable Load Protection if any row reports protected, and Disable
    /// Load Protection if any doesn't. Example: three rows, one protected and two not, get both
    /// protection items.
    /// </summary>
    void ShowMultiSelectionContextMenu()
    {
      var selectedRows = m_grid.SelectedItems.ToList();
      if (selectedRows.Count <= 1)
        return;
      var unloaded = 0;
      var isLoadProtected = 0;
      var noLoadProtection = 0;
      foreach (var item in selectedRows)
      {
        var pluginInfo = item as PluginInformation;
        // Items that are not PluginInformation are skipped and counted nowhere.
        if (pluginInfo == null)
          continue;
        // Load and protection state come from Rhino here, not from the cached entry fields.
        var info = PlugIn.GetPlugInInfo(pluginInfo.Id);
        if (!info.IsLoaded)
          unloaded++;
        info.IsLoadProtected(out var isProtected);
        if (isProtected)
          isLoadProtected++;
        else
          noLoadProtection++;
      }
      var contextMuneItems = new List<MenuItem>();
      if (unloaded > 0)
      {
        contextMuneItems.Add(new ButtonMenuItem
        {
          Text = Localization.LocalizeString("Load plug-in", 1339),
          Image = m_img_checkmark,
          Command = MenuLoadPlugin,
        });
      }
      if (isLoadProtected > 0)
      {
        contextMuneItems.Add(new SeparatorMenuItem());
        contextMuneItems.Add(new ButtonMenuItem
        {
          Text = Localization.LocalizeString("Enable Load Protection", 1340),
          ID = "Enable",
          Image = m_img_lock,
          Command = MenuEnableLoadProtection,
        });
      }
      if (noLoadProtection > 0)
      {
        contextMuneItems.Add(new SeparatorMenuItem());
        contextMuneItems.Add(new ButtonMenuItem
        {
          Text = Localization.LocalizeString("Disable Load Protection", 1341),
          ID = "Disable",
          Image = m_img_lock,
          Command = MenuDisableLoadProtection,
        });
      }
      m_grid.ContextMenu = new ContextMenu(contextMuneItems);
    }

    /// <summary>
    /// Builds the menu for one selected plug-in. Commands and File Types appear only when the
    /// plug-in has some. Properties always appears, and Load only when the plug-in is not loaded.
    /// One protection item and Open Containing Folder follow.
    /// </summary>
    private void ShowContextMenu()
    {
      var selectedRows = m_grid.SelectedItems.ToList();
      if (selectedRows.Count != 1)
        return;
      var pluginInformation = selectedRows.FirstOrDefault() as PluginInformation;
      if (pluginInformation == null)
        return;
      var contextMuneItems = new List<MenuItem>();
      if (pluginInformation.Commands.Any())
      {
        contextMuneItems.Add(new ButtonMenuItem
        {
          Text = Localization.LocalizeString("Commands...", 1336),
          ID = "Commands",
          Image = m_img_prop_detail,
          Command = MenuCommands,
        });
        contextMuneItems.Add(new SeparatorMenuItem());
      }
      if (pluginInformation.Info.FileTypeDescriptions.Any())
      {
        contextMuneItems.Add(new ButtonMenuItem
        {
          Text = Localization.LocalizeString("File Types...", 1337),
          ID = "FileTypes",
          Image = m_img_file_import,
          Command = MenuFileTypes
        });
        contextMuneItems.Add(new SeparatorMenuItem());
      }
      contextMuneItems.Add(new ButtonMenuItem
      {
        Text = Localization.LocalizeString("Properties...", 1338),
        ID = "Properties",
        Image = m_img_rhp,
        Command = MenuProperties,
      });

      // Loaded is the flag read from PlugInExists when the entry was built.
      if (!pluginInformation.Loaded)
      {
        contextMuneItems.Add(new SeparatorMenuItem());
        contextMuneItems.Add(new ButtonMenuItem
        {
          Text = Localization.LocalizeString("Load plug-in", 1339),
          Image = m_img_checkmark,
          Command = MenuLoadPlugin,
        });
      }

      contextMuneItems.Add(new SeparatorMenuItem());
      // The choice follows the entry's Enabled flag: a non-enabled entry gets Disable Load
      // Protection, an enabled one gets Enable Load Protection.
      contextMuneItems.Add(!pluginInformation.Enabled ? new ButtonMenuItem
        {
          Text = Localization.LocalizeString("Disable Load Protection", 1341),
          ID = "Disable",
          Image = m_img_lock,
          Command = MenuDisableLoadProtection,
        }
      : new ButtonMenuItem
      {
          Text = Localization.LocalizeString("Enable Load Protection", 1340),
          ID = "Enable",
          Image = m_img_lock,
          Command = MenuEnableLoadProtection,
      });
      contextMuneItems.Add(new SeparatorMenuItem());
      contextMuneItems.Add(new ButtonMenuItem
      {
        Text = Localization.LocalizeString("Open Containing Folder", 1342),
        Image = m_img_file_import,
        Command = MenuOpenContaingFolder,
      });
      contextMuneItems.Add(new SeparatorMenuItem());
      m_grid.ContextMenu = new ContextMenu(contextMuneItems);
    }

    private void MenuCommands_Click()
    {
      ShowPluginCommandsAndFileTypesDialog(true);
    }

    private void MenuFileTypes_Click()
    {
      ShowPluginCommandsAndFileTypesDialog(false);
    }

    private void MenuProperties_Click()
    {
      m_pinfo_panel.ShowPluginPropertiesDialog();
    }

    /// <summary>
    /// Loads each selected plug-in and refreshes its entry in turn; non-PluginInformation items are
    /// skipped.
    /// </summary>
    private void MenuLoadPlugin_Click()
    {
      var selectedRows = m_grid.SelectedItems.ToList();
      if (selectedRows.Count == 0)
        return;
      foreach (var item in selectedRows)
      {
        var pluginInfo = item as PluginInformation;
        if (pluginInfo == null) continue;
        PlugIn.LoadPlugIn(pluginInfo.Id, false, true);
        UpdatePluginData(pluginInfo);
      }
    }

    /// <summary>
    /// Shows the restart notice only when the entry at m_selected_plugin is already loaded; with
    /// several rows selected it checks only that first row.
    /// </summary>
    private void ShowLoadProtectionWarning()
    {
      if(m_plugins[m_selected_plugin].Loaded) 
        MessageBox.Show(RhinoEtoApp.MainWindow, Localization.LocalizeString("Plug-in is already loaded. Restart Rhino for this change to take effect.", 1344),
        Localization.LocalizeString("Rhinoceros Plug-in Load Protection", 1346),
        MessageBoxButtons.OK, MessageBoxType.Information);
    }

    /// <summary>
    /// Calls SetLoadProtection with false: through m_selected_plugin for one selected row, or for
    /// each selected item when there are more. Zero rows do nothing, and the warning shows once
    /// before any change.
    /// </summary>
    private void MenuEnableLoadProtection_Click()
    {
      var selectedRows = m_grid.SelectedItems.ToList();
      if (selectedRows.Count == 1)
      {
        ShowLoadProtectionWarning();
        // The single-row path reads the entry through m_selected_plugin rather than through the
        // selected item.
        PlugIn.SetLoadProtection(m_plugins[m_selected_plugin].Id, false);
        UpdatePluginData();
      }
      // Single selection was handled above, so only two or more rows continue.
      if (selectedRows.Count <= 1) 
        return;
      ShowLoadProtectionWarning();
      foreach (var item in selectedRows)
      {
        var pluginInfo = item as PluginInformation;
        if (pluginInfo == null) continue;
        PlugIn.SetLoadProtection(pluginInfo.Id, false);
        UpdatePluginData(pluginInfo);
      }
    }

    /// <summary>
    /// Same shape as MenuEnableLoadProtection_Click, but it passes true and shows no warning.
    /// </summary>
    private void MenuDisableLoadProtection_Click()
    {
      var selectedRows = m_grid.SelectedItems.ToList();
      if (selectedRows.Count == 1)
      {
        PlugIn.SetLoadProtection(m_plugins[m_selected_plugin].Id, true);
        UpdatePluginData();
      }
      if (selectedRows.Count <= 1)
        return;
      foreach (var item in selectedRows)
      {
        var pluginInfo = item as PluginInformation;
        if (pluginInfo == null) continue;
        PlugIn.SetLoadProtection(pluginInfo.Id, true);
        UpdatePluginData(pluginInfo);
      }
    }

    /// <summary>
    /// Reveals the file of the entry at m_selected_plugin in the system file browser. On Windows it
    /// checks that the file exists and runs Explorer with /select; on macOS it runs open -R. Other
    /// platforms get no action.
    /// </summary>
    private void MenuOpenContainingFolder_Click()
    {
      var path = m_plugins[m_selected_plugin].Info.FileName;
      if (HostUtils.RunningOnWindows)
      {
        if (!File.Exists(path))
        {
          RhinoApp.WriteLine(Localization.LocalizeString("Plug-in path not found", 1347));
          return;
        }
        System.Diagnostics.Process.Start("explorer.exe", $"/select,\"{path}\"");
      }
      else if (HostUtils.RunningOnOSX)
      {
        // Double quotes are backslash-escaped inside the quoted argument, so a path containing a"b
        // is passed as a\"b.
        var escapedPath = path?.Replace("\"", "\\\"");
        System.Diagnostics.Process.Start("open", $"-R \"{escapedPath}\"");
      }
    }

    /// <summary>
    /// Finds the first entry with the same Id and rebuilds its data from the plug-in API by name
    /// and type. It updates that entry in place and rebinds the grid; with no match the list is
    /// untouched.
    /// </summary>
    private void UpdatePluginData(PluginInformation plug)
    {
      var id = plug.Id;
      var count = m_plugins.Count;
      for (var i = 0; i < count; i++)
      {
        if (id != m_plugins[i].Id)
          continue;
        var info = GetPluginInfo(plug.Name, plug.Type);
        m_plugins[i].Update(info);
        m_plugins.Refresh();
        m_grid.DataStore = m_plugins;
        break;
      }
    }

    /// <summary>
    /// Same rebuild for the single selected entry; does nothing unless exactly one
    /// PluginInformation row is selected.
    /// </summary>
    private void UpdatePluginData()
    {
      var selectedRows = m_grid.SelectedItems.ToList();
      if (selectedRows.Count != 1)
        return;
      if (!(selectedRows.FirstOrDefault() is PluginInformation plug))
        return;
      var info = GetPluginInfo(plug.Name, plug.Type);
      plug.Update(info);
      m_plugins.Refresh();
      m_grid.DataStore = m_plugins;
    }

    #endregion

    #region Get PlugIn Info
    /// <summary>
    /// Loads each icon from this assembly's embedded resources. This must run before GetPlugins,
    /// because entries take their type icons from these fields.
    /// </summary>
    void LoadIcons()
    {
      var assembly = GetType().Assembly;
      m_img_digitizer = Icon.FromResource("Commands.Resources.plugin-digitize.png", assembly);
      m_img_diplay_engine = Icon.FromResource("Commands.Resources.plugin-display-engine.png", assembly);
      m_img_diplay_pipeline = Icon.FromResource("Commands.Resources.plugin-display-pipeline.png", assembly);
      m_img_file_export = Icon.FromResource("Commands.Resources.plugin-export.png", assembly);
      m_img_file_import = Icon.FromResource("Commands.Resources.plugin-import.png", assembly);
      m_img_render = Icon.FromResource("Commands.Resources.plugin-render.png", assembly);
      m_img_utility = Icon.FromResource("Commands.Resources.plugin-utility.png", assembly);
      m_img_lock = Icon.FromResource("Commands.Resources.lock.png", assembly);
      m_img_rhp = Icon.FromResource("Commands.Resources.rhp_file.png", assembly);
      m_img_prop_detail = Icon.FromResource("Commands.Resources.prop_detail.png", assembly);
      m_img_checkmark = Icon.FromResource("Commands.Resources.checkmark.png", assembly);
      m_filterico = Icon.FromResource("Commands.Resources.filter.png", assembly);
      m_img_commands = Icon.FromResource("Commands.Resources.commands.png", assembly);
      m_img_document = Icon.FromResource("Commands.Resources.folderopen.png", assembly);
      m_img_plugin = Icon.FromResource("Commands.Resources.rhp_file75px.png", assembly);
    }

    /// <summary>
    /// Rebuilds the list from scratch. For each PlugInType except Any and None, it asks Rhino for
    /// installed plug-in names and turns each into an entry. It then sorts the entries by name and
    /// binds the new collection to the grid.
    /// </summary>
    private void GetPlugins()
    {
      m_plugins.Clear();
      m_plugins.Filter = null;
      var plugins = new List<PluginInformation>();
      foreach (PlugInType ptype in Enum.GetValues(typeof(PlugInType)))
      {
        if (ptype == PlugInType.Any || ptype == PlugInType.None)
          continue;
        // A name returned for more than one type produces one entry per type.
        var names = PlugIn.GetInstalledPlugInNames(ptype, true, true);
        plugins.AddRange(names.Select(p => GetPluginInfo(p, ptype)));
      }
      // m_plugins becomes a new collection here, so filters set on the previous one do not carry
      // over.
      m_plugins = SortCollection(plugins);
      m_plugins.Refresh();
      m_plugins.Filter = null;
      m_plugins.Refresh();
      m_grid.DataStore = m_plugins;
    }

    /// <summary>
    /// Returns the localized Yes for true and an empty string for false, so the Loaded column shows
    /// text only for loaded plug-ins.
    /// </summary>
    private static string YesNoString(bool value)
    {
      return value ? Localization.LocalizeString("Yes", 1560) : string.Empty;
    }

    /// <summary>
    /// Type icon for an entry; any type without its own case, including unknown values, gets the
    /// utility icon.
    /// </summary>
    private Icon PluginTypeIcon(PlugInType pluginType)
    { 
      Icon icon;
      switch (pluginType)
      {
        case PlugInType.Digitizer:
          icon = m_img_digitizer;
          break;
        case PlugInType.DisplayEngine:
          icon = m_img_diplay_engine;
          break;
        case PlugInType.DisplayPipeline:
          icon = m_img_diplay_pipeline;
          break;
        case PlugInType.FileExport:
          icon = m_img_file_export;
          break;
        case PlugInType.FileImport:
          icon = m_img_file_import;
          break;
        case PlugInType.Render:
          icon = m_img_render;
          break;
        case PlugInType.Utility:
          icon = m_img_utility;
          break;
        default:
          icon = m_img_utility;
          break;
      }
      return icon;
    }

    /// <summary>
    /// Builds one entry from the plug-in API: the id from the name, the loaded and disabled flags,
    /// Info, sorted English command names, the Loaded text and icons. The type icon is the default
    /// image, replaced by the plug-in's own 16×16 icon when that converts to an Eto image.
    /// </summary>
    PluginInformation GetPluginInfo(string pluginName, PlugInType pluginType)
    {
      var pi = new PluginInformation();
      var id = PlugIn.IdFromName(pluginName);
      PlugIn.PlugInExists(id, out var loaded, out var disabled);
      PlugIn.GetLoadProtection(id, out var isProtected);
      var enabledString = YesNoString(!isProtected);
      pi.Info = PlugIn.GetPlugInInfo(id);
      pi.Commands = PlugIn.GetEnglishCommandNames(id).ToList();
      // Sorted in place so the commands dialog lists them alphabetically.
      pi.Commands.Sort();
      pi.Id = id;
      pi.Name = pluginName;
      pi.Type = pluginType;
      pi.Loaded = loaded;
      pi.LoadedString = YesNoString(pi.Info.IsLoaded);
      pi.IconImage = PluginTypeIcon(pi.Type);
      pi.IconTypeImage = PluginTypeIcon(pi.Type);
      var bitmapImage = pi.Info.Icon(new System.Drawing.Size(16, 16));
      var image = bitmapImage?.ToEto();
      if (image != null)
        pi.IconImage = image;
      // Enabled comes from the disabled flag of PlugInExists, not from the load-protection state
      // read above.
      pi.Enabled = !disabled;
      return pi;
    }

    /// <summary>
    /// Copies the list into a new FilterCollection ordered by Name with the default string
    /// comparer. OrderBy is stable, so entries with equal names keep their input order.
    /// </summary>
    FilterCollection<PluginInformation> SortCollection(List<PluginInformation> collection)
    {
      var sortedList = collection.OrderBy(x => x.Name).ToList();
      var filterCollection = new FilterCollection<PluginInformation>();
      foreach (var item in sortedList)
        filterCollection.Add(item);
      return filterCollection;
    }
    #endregion
  }
}
