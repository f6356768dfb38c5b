/*
 * Builds Eto side panels for a package list, driven by data binding against a PackageInformation
 * view model. A details panel binds its controls to whatever PackageInformation is its
 * DataContext. Its Update button installs the selected version through a YakClient, reports
 * progress in a label and, on success, flags a restart on the plug-in and on the parent
 * PackageManagerViewModel. Two wrapper panels swap their content between a details panel and a
 * centred caption panel through their NoResults setter. A separate stack layout renders one
 * package as a grid cell.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.Runtime;
using Rhino.UI;
using System;
using System.Diagnostics;
using System.Web;
using System.Web.Script.Serialization;
using Yak;

namespace Commands.UI
{
  /// <summary>
  /// Every bound control reads from the panel's DataContext, which Eto passes down to child
  /// controls, so assigning a new PackageInformation refreshes all fields at once.
  /// </summary>
  class InstalledPackagesSidePanel : Panel
  {
    /// <summary>
    /// Written from three places: progress reports, install errors, and the DataContext handler
    /// that clears it.
    /// </summary>
    Label Progresslabel { get; }
    public InstalledPackagesSidePanel()
    {
      // Subscribed first so that every context switch clears stale progress text from a previous
      // package.
      DataContextChanged += InstalledPackagesSidePanel_DataContextChanged;
      var name_label = new Label();
      name_label.BindDataContext((Label c) => c.Text, (ViewModels.PackageInformation m) => m.Name);

      var url_label = new LinkButton();
      url_label.BindDataContext((LinkButton c) => c.Text, (ViewModels.PackageInformation m) => m.Url);
      url_label.Click += (sender, e) =>
      {
        if (!string.IsNullOrEmpty(url_label.Text)
            && Uri.TryCreate(url_label.Text, UriKind.Absolute, out var uri)
            && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
        {
          Process.Start(uri.AbsoluteUri);
        }
      };

      var author_label = new Label();
      author_label.BindDataContext((Label c) => c.Text, (ViewModels.PackageInformation m) => m.Authors);

      var updated_label = new Label();
      updated_label.BindDataContext((Label c) => c.Text, (ViewModels.PackageInformation m) => m.UpdatedAt);

      var description_label = new TextArea();
      description_label.BindDataContext((TextArea c) => c.Text, (ViewModels.PackageInformation m) => m.Description);
      description_label.Wrap = true;
      description_label.ReadOnly = true;

      var version_label = new Label();
      version_label.BindDataContext((Label c) => c.Text, (ViewModels.PackageInformation m) => m.Version);
      version_label.BindDataContext((Label c) => c.TextColor, (ViewModels.PackageInformation m) => m.VersionUpdateColor);

      var update_label = new Label() { Text = Localization.LocalizeString(" update available", 1753) };
      update_label.BindDataContext((Label c) => c.TextColor, (ViewModels.PackageInformation m) => m.VersionUpdateColor);
      // Shown only while UpdateAvailable is true, and coloured with the same VersionUpdateColor as
      // the installed version beside it.
      update_label.BindDataContext((Label c) => c.Visible, (ViewModels.PackageInformation m) => m.UpdateAvailable);

      var dropdown = new DropDown();
      dropdown.BindDataContext((DropDown c) => c.DataStore, (ViewModels.PackageInformation m) => m.Versions);
      dropdown.SelectedIndexBinding.BindDataContext((ViewModels.PackageInformation m) => m.DropDownIndex);

      Progresslabel = new Label();
      // Reports may arrive off the UI thread during the install, so each one is marshalled through
      // Application.Instance.Invoke before touching the label.
      var progress_handler = new Progress<string>((string value) =>
      {
        Application.Instance.Invoke(() => Progresslabel.Text = value);
      });

      var update_button = new Button { Text = Localization.LocalizeString("Update", 1543) };
      // Enabled only when the package has at least one version to choose from. With Count 0 there
      // is nothing to pass as SelectedVersion.
      update_button.BindDataContext((Button c) => c.Enabled, (ViewModels.PackageInformation m) => m.Versions.Count > 0);

      update_button.Click += async (sender, e) =>
      {
        // The button inherits the panel's DataContext, so this is the package currently shown. A
        // null or foreign context stops the handler before any client is created.
        var pkg_info = (sender as Button)?.DataContext as ViewModels.PackageInformation;
        if (pkg_info is null) return;
        var client = new YakClient
        {
          PackageFolder = HostUtils.AutoInstallPlugInFolder(true)
        };

        try
        {
          // Installs by package name and the version picked in the dropdown, whose index is
          // two-way bound to DropDownIndex.
          await client.Install(pkg_info.Name, pkg_info.SelectedVersion, progress_handler);
        }
        catch (Exception ex)
        {
          // Any install failure is shown in place of the progress text. The early return keeps the
          // restart flags untouched.
          Progresslabel.Text = ex.Message;
          return;
        }

        // Parent is read only after the install finishes; if the panel is no longer attached to a
        // parent by then, or that parent's DataContext is not a PackageManagerViewModel, the
        // install stays done but no restart is flagged.
        var parent = Parent?.DataContext as ViewModels.PackageManagerViewModel;
        if (parent is null) return;
        // Both flags are set together: one on the plug-in and one on the parent view model.
        CommandsPlugIn.PackageManagerApplicationRestartRequired = true;
        parent.GlobalRestartRequired = true;
      };

      var smallerFont = Rhino.UI.Fonts.GetUiFont(Rhino.UI.Fonts.Style.Bold, Rhino.UI.Fonts.Size.XSmall).ToEto();
      
      Content = new TableLayout
      {
        Rows =
        {
          new TableRow
          (
            new TableCell
            (
              // Package main
              new TableLayout
              {
                Padding = 5,
                Spacing = new Size(5, 5),
                Rows =
                {
                  new TableRow
                  (
                    new Label{Text = Localization.LocalizeString("Name:", 1497), Font = smallerFont},
                    name_label
                  ),
                  new TableRow
                  (
                    new Label{Text = Localization.LocalizeString("Author:", 1544), Font = smallerFont},
                    author_label
                  ),
                  new TableRow
                  (
                    new Label{Text = Localization.LocalizeString("Installed:", 1499), Font = smallerFont},
                    new TableLayout
                    {
                      Rows =
                      {
                        new TableRow
                        (
                          new TableCell(version_label, false),
                          new TableCell(update_label, false)
                        )
                      }
                    }
                  ),
                  new TableRow
                  (
                    new Label{Text = Localization.LocalizeString("Version:", 1494), Font = smallerFont},
                    TableLayout.AutoSized(dropdown)
                  ),
                  new TableRow
                  (
                    new Label{Text = Localization.LocalizeString("Updated: ", 1754), Font = smallerFont},
                    updated_label
                  ),
                  new TableRow
                  (
                    new Label{Text = Localization.LocalizeString("Url:", 1755), Font = smallerFont},
                    url_label
                  ),
                }
              }
            ) 
          ),    

          new TableRow
          (
            new TableCell
            (
              // Description panel
              new TableLayout
              {
                Padding = 5,
                Spacing = new Size(5, 5),
                Rows =
                {
                  new TableRow
                  (
                    new Label{Text = Localization.LocalizeString("Description:", 1756), Font = smallerFont}
                  ),
                  new TableRow
                  (
                    new TableCell(description_label)
                  )
                  {
                    ScaleHeight = true
                  }
                }
              }
            )
          )
          {
            // This row takes the spare vertical height, so the description area grows with the
            // panel while the header and footer keep their natural size.
            ScaleHeight = true
          },

          // Footer firing buttons and update progress info
          new TableRow
          ( 
            new TableCell
            (
              new StackLayout
              {
                Orientation = Orientation.Vertical,
                Padding = 5,
                Spacing = 5,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                Items =
                {
                  new StackLayoutItem(Progresslabel, HorizontalAlignment.Left, expand: false),
                  new StackLayoutItem(update_button, VerticalAlignment.Bottom, expand: true)
                }
              }
            )
          )
        },
      }; 
    }

    /// <summary>
    /// Runs on every DataContext change, including changes to null.
    /// </summary>
    private void InstalledPackagesSidePanel_DataContextChanged(object sender, EventArgs e)
    {
      Progresslabel.Text = string.Empty;
    }
  }

  /// <summary>
  /// Shows one caption centred both ways. The StackLayoutItem's expand flag lets the label fill the
  /// height, so VerticalAlignment.Center has room to act.
  /// </summary>
  class NoSearchResultsSidePanel : Panel
  {
    public NoSearchResultsSidePanel(string lblcaption)
    {
      var sl = new StackLayout();
      var description_label = new Label()
      {
        Text = lblcaption,
        TextAlignment = TextAlignment.Center,
        VerticalAlignment = VerticalAlignment.Center
      };

      sl.Orientation = Orientation.Vertical;
      sl.Items.Add(new StackLayoutItem(description_label, HorizontalAlignment.Center, true));

      Content = sl;
    }
  }

  class InstalledInfoPanel : Panel
  {
    private bool m_no_results;
    /// <summary>
    /// Each assignment builds a new content panel, even if the value is unchanged, so any progress
    /// text in the old details panel is lost. Set CaptionText before assigning true, because the
    /// caption is read only at that moment.
    /// </summary>
    public bool NoResults 
    {
      private get { return m_no_results; }
      set
      {
        if(value)
        {
          Content = new NoSearchResultsSidePanel(CaptionText);
        }
        else
        {
          Content = new InstalledPackagesSidePanel();
        }
        m_no_results = value;
      }
    }
    public string CaptionText { get; set; }
    /// <summary>
    /// m_no_results is still false here, so construction always starts with a details panel.
    /// </summary>
    public InstalledInfoPanel()
    {
      if (NoResults) { Content = new NoSearchResultsSidePanel(CaptionText); }
      else { Content = new InstalledPackagesSidePanel(); }
    }
  }

  /// <summary>
  /// Same swap logic as InstalledInfoPanel, but the false case shows an OnlinePackagesSidePanel.
  /// </summary>
  class OnlineInfoPanel : Panel
  {
    private bool m_no_results;
    public bool NoResults 
    {
      private get { return m_no_results; }
      set
      {
        if (value)
        {
          Content = new NoSearchResultsSidePanel(CaptionText);
        }
        else
        {
          Content = new OnlinePackagesSidePanel();
        }
        m_no_results = value;
      }
    }
    public string CaptionText { get; set; }
    public OnlineInfoPanel()
    {
      if (NoResults) { Content = new NoSearchResultsSidePanel(CaptionText); }
      else { Content = new OnlinePackagesSidePanel(); }
    }
  }
  
  /// <summary>
  /// Lays out an icon 32 wide, then name and truncated description in the only width-scaling cell,
  /// then version and update marker, all within a 400-wide table.
  /// </summary>
  class CustomGridCellPackageStackLayout: StackLayout
  {
    public CustomGridCellPackageStackLayout()
    {
      var label_name = new Eto.Forms.Label()
          .BindDataContext(c => c.Text, (ViewModels.PackageInformation m) => m.Name);
      label_name.Font = Rhino.UI.Fonts.BoldHeadingFont.ToEto();

      var label_description = new Eto.Forms.Label()
          .BindDataContext(c => c.Text, (ViewModels.PackageInformation m) => m.TruncatedDescription);
      label_description.Wrap = Eto.Forms.WrapMode.Word;

      var image = new ImageView
      {
        Width = 32
      }
      .BindDataContext(c => c.Image, (ViewModels.PackageInformation m) => m.Icon);

      // Prefixes the version for display; a Version of "1.2.0" shows as "v1.2.0".
      var label_version = new Label
      {
      }
      .BindDataContext(c => c.Text, (ViewModels.PackageInformation m) => $"v{m.Version}")
      .BindDataContext(c => c.TextColor, (ViewModels.PackageInformation m) => m.OnlineBrowserVersionColor);

      // Visible only while UpdateAvailable is true, coloured with VersionUpdateColor.
      var update_label = new Label() { Text = Localization.LocalizeString(" update available", 1757) }
      .BindDataContext(c => c.TextColor, (ViewModels.PackageInformation m) => m.VersionUpdateColor)
      .BindDataContext(c => c.Visible, (ViewModels.PackageInformation m) => m.UpdateAvailable);

      var detail_panel = new StackLayout()
      {
        Padding = 5
      };
      detail_panel.Items.Add(label_name);
      detail_panel.Items.Add(label_description);

      var layout = new TableLayout()
      {
        Width = 400,
        Spacing = new Size(5, 5),
        Rows = {
          new TableRow(
            new TableCell(image),
            new TableCell(detail_panel, true),
            new TableCell(
              new TableLayout(
                new TableRow(
                  new TableCell(label_version),
                  new TableCell(update_label)))
            )
          )
        }
      };

      Items.Add(layout);

      this.Padding = 5;
      Orientation = Orientation.Vertical;
      Spacing = 5;
    }
  }
}
