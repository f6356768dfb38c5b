/*
 * Shows one package's details from a PackageInformation data context and lets the user install the
 * chosen version. Each display control is bound to that data context, so assigning a new
 * PackageInformation to the panel updates them together. The install button runs YakClient.Install
 * into the auto-install plug-in folder and streams progress text into a shared progress label on
 * the UI thread. After a successful install it flags a restart on the plug-in and on the
 * grandparent's PackageManagerViewModel. A data context change clears that label.
 */
using Commands.ViewModels;
using Eto.Drawing;
using Eto.Forms;
using System.Diagnostics;
using Rhino.UI;
using System;
using Yak;

namespace Commands.UI
{
    //panel with the package details and options to install
    class OnlinePackagesSidePanel : Panel
    {
        public OnlinePackagesSidePanel()
        {
            DataContextChanged += PackagesInfoSidePanel_DataContextChanged;

            var nameLabel = new Label().BindDataContext((Label c) => c.Text, (PackageInformation m) => m.Name);
            var authorLabel = new Label().BindDataContext((Label c) => c.Text, (PackageInformation m) => m.Authors);

            var urlButton = new LinkButton().BindDataContext((LinkButton c) => c.Text, (PackageInformation m) => m.Url);
            // Enabled follows IsUrlValid, so the link cannot be clicked while the model reports
            // the URL as invalid.
            urlButton
                .BindDataContext((LinkButton c) => c.Enabled,
                (PackageInformation m) => m.IsUrlValid);
            // The handler reads the button's displayed text rather than the model, so it opens
            // whatever URL the binding last wrote.
            urlButton.Click += (sender, e) =>
            {
                // Packages with no URL leave the text empty, and the empty check skips
                // Process.Start for them.
                if (!string.IsNullOrEmpty(urlButton.Text))
                    Process.Start(urlButton.Text);
            };

            var updatedLabel = new Label().BindDataContext((Label c) => c.Text, (PackageInformation m) => m.UpdatedAt);

            var versionDropDown = new DropDown();
            versionDropDown.BindDataContext((DropDown c) => c.DataStore, (PackageInformation m) => m.Versions);
            // The selected index is bound as well as the item list, so the user's choice is
            // written back to DropDownIndex on the model.
            versionDropDown.SelectedIndexBinding.BindDataContext((PackageInformation m) => m.DropDownIndex);

            var descriptionTextArea = new TextArea() { Wrap = true, ReadOnly = true }
            .BindDataContext((TextArea c) => c.Text, (PackageInformation m) => m.Description);

            // Text and color are bound separately; the update label below uses the same
            // VersionUpdateColor so both read as one line.
            var installedVersionLabel = new Label()
.BindDataContext((Label c) => c.Text, (PackageInformation m) => m.InstalledVersion)
.BindDataContext((Label c) => c.TextColor, (PackageInformation m) => m.VersionUpdateColor);

            // Only the visibility comes from the model; the text is a fixed localized string shown
            // whenever UpdateAvailable is true.
            var updateAvailableLabel = new Label()
            {
                Text = Localization.LocalizeString(" update available", 1483)
            }
           .BindDataContext((Label c) => c.TextColor, (PackageInformation m) => m.VersionUpdateColor)
           .BindDataContext((Label c) => c.Visible, (PackageInformation m) => m.UpdateAvailable);

            // The label is bound to ProgressText but also written directly by the progress
            // reporter, the install error path and the data context handler. A direct write
            // replaces the shown text until the binding next pushes a value.
            Progresslabel = new Label()
            {

            }.BindDataContext((Label c) => c.Text, (PackageInformation m) => m.ProgressText);
            // Install reports from wherever it runs, so each string is marshalled through
            // Application.Instance.Invoke before touching the label.
            var progress_handler = new Progress<string>(value =>
            {
                Application.Instance.Invoke(() => Progresslabel.Text = value);
            });

            var downloadButton = new Button()
            {
                Text = Localization.LocalizeString("Download and Install", 1496)
            };

            // The handler is async void, so any exception escaping it would not reach the caller;
            // the install call is therefore wrapped in try/catch.
            downloadButton.Click += async (sender, e) =>
            {
                // The button inherits the panel's data context. A null or non-PackageInformation
                // context, such as when no package is selected, ends the click silently.
                if (!((sender as Button)?.DataContext is PackageInformation packageInfo))
                    return;

                // A new client is created per click, targeting the folder returned by
                // AutoInstallPlugInFolder(true).
                var yakClient = new YakClient
                {
                    PackageFolder = Rhino.Runtime.HostUtils.AutoInstallPlugInFolder(true)
                };

                try
                {
                    // Installs by package name and the version chosen in the dropdown, feeding
                    // progress text to the label.
                    await yakClient.Install(packageInfo.Name, packageInfo.SelectedVersion, progress_handler);
                }
                catch (Exception ex)
                {
                    // The failure message replaces the progress text, and the early return keeps
                    // the restart flags unset.
                    Application.Instance.Invoke(() => Progresslabel.Text = ex.Message);
                    return;
                }

                // The restart flags are set only when the grandparent's DataContext is a
                // PackageManagerViewModel. If the panel is hosted elsewhere, or was detached while
                // the install ran, the install still runs but no restart is flagged.
                if (!(Parent?.Parent?.DataContext is PackageManagerViewModel manager))
                    return;

                // Two flags are set: a static one on the plug-in and one on the manager view
                // model.
                CommandsPlugIn.PackageManagerApplicationRestartRequired = true;
                manager.GlobalRestartRequired = true;
            };
            // One bold small UI font is shared by every caption label in the layout.
            var bold_font = Rhino.UI.Fonts.GetUiFont(Rhino.UI.Fonts.Style.Bold, Rhino.UI.Fonts.Size.Small).ToEto();
            //Layout
            var content = new TableLayout
            {
                Rows = {
                   new TableRow(new TableCell()
                   {
                        Control = new TableLayout
                        {
                            Padding = 5,
                            Spacing = new Size(5,5),
                            Rows = {
                                //name
                                new TableRow(new TableCell(){ Control = new Label() { Text = Localization.LocalizeString("Name:", 1493) , Font = bold_font } },new TableCell(){ Control = nameLabel, ScaleWidth = true }),
                                new TableRow(new TableCell(){ Control = new Label() { Text = Localization.LocalizeString("Author:", 1498) , Font = bold_font } },new TableCell(){ Control =  authorLabel, ScaleWidth = true }),
                                new TableRow(new TableCell(){ Control = new Label() {Text = Localization.LocalizeString("Installed: ", 1495), Font = bold_font } },new TableCell() { Control = new TableLayout(new TableRow(
                                    new TableCell(){ Control = installedVersionLabel,ScaleWidth = false},
                                    new TableCell(){ Control = updateAvailableLabel,ScaleWidth = false}
                                    )) }),
                                new TableRow(new TableCell(){ Control = new Label {Text = Localization.LocalizeString("Version:", 1494) , Font = bold_font } },
                                    TableLayout.AutoSized(versionDropDown)),
                                new TableRow(
                                new TableCell(){ Control = new Label {Text = Localization.LocalizeString("Updated: ", 1751), Font = bold_font } },
                                updatedLabel
                                ),
                                new TableRow(
                                    new TableCell(){ Control = new Label {Text = Localization.LocalizeString("Url: ", 1752), Font = bold_font }, ScaleWidth = false },
                                    new TableCell(){ Control = urlButton, ScaleWidth = false}
                                    )
                            }
                        }
                   }),
                   new TableRow(new TableCell()
                   {
                       Control = new TableLayout
                       {
                           Padding =5,
                           Spacing = new Eto.Drawing.Size(5,5),
                           Rows ={
                               new Label(){ Text = "Description:", Font = bold_font },
                               new TableRow(new TableCell(){Control = descriptionTextArea}){ScaleHeight = true}
                           }
                       }
                   }){ScaleHeight = true},
                },
            };
            // Items are right-aligned by default; the progress label overrides this to the left,
            // and the button expands to sit at the bottom.
            var layout = new StackLayout
            {
                HorizontalContentAlignment = HorizontalAlignment.Right,
                Orientation = Orientation.Vertical,
                Padding = 5,
                Spacing = 5,
                Items =
                {
                    new StackLayoutItem(Progresslabel, HorizontalAlignment.Left, false),
                    new StackLayoutItem(downloadButton, VerticalAlignment.Bottom, expand: true)
                }
            };
            // The progress label and button stack become the last row, below the description.
            content.Rows.Add(new TableRow(layout));
            this.Content = content;

        }

        private Label Progresslabel { get; }

        /// <summary>
        /// Clears leftover progress or error text so it doesn't appear against a newly selected
        /// package.
        /// </summary>
        private void PackagesInfoSidePanel_DataContextChanged(object sender, EventArgs e)
        {
            Progresslabel.Text = string.Empty;
        }
    }
}
