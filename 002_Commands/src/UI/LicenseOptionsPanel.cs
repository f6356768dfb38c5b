/*
 * Builds a vertical list of licenses from a LicenseOptionsViewModel, with one row per license. The
 * constructor makes the view model the panel's DataContext, creates the stack layout and then
 * calls InitLicenseList, which clears that layout and refills it from the view model's license
 * collection. LicenseItem builds each row and binds its labels and buttons to one license through
 * that row's own DataContext. Button clicks call methods on the same license object directly.
 */
using Eto.Forms;
using Rhino;
using Rhino.DocObjects;
using Rhino.UI;
using Rhino.UI.Controls;

namespace Commands.UI
{
#pragma warning disable CS0618 // Type or member is obsolete
    internal class LicenseOptionsPanel : Panel
    {
        public LicenseOptionsPanel()
        {
            DataContext = new ViewModels.LicenseOptionsViewModel();

            Padding = new Eto.Drawing.Padding(4, 4);

            Layout = new StackLayout { Orientation = Orientation.Vertical, HorizontalContentAlignment = HorizontalAlignment.Stretch, Spacing = 4 };


            if (Rhino.Runtime.HostUtils.RunningOnOSX)
            {
                // On macOS the list gets a fixed width of 675; other platforms leave the width
                // unset.
                Layout.Width = 675;
            }

            InitLicenseList();

            Content = Layout;
        }

        /// <summary>
        /// Getter-only, so it is assigned once in the constructor; InitLicenseList rebuilds its
        /// items rather than replacing it.
        /// </summary>
        StackLayout Layout { get; }

        /// <summary>
        /// Rebuilds the list from scratch on every call: old rows are removed, the collection is
        /// re-initialized, and the header (Windows only), rows and dividers are added again.
        /// </summary>
        internal void InitLicenseList()
        {
            Layout.Items.Clear();

            var vm = DataContext as ViewModels.LicenseOptionsViewModel;
            var licenseCollection = vm?.LicenseCollection;

            // Initialize runs before enumeration on every rebuild. Without a view model the
            // collection is null, no rows are added, and the method falls through to the
            // empty-list label.
            licenseCollection?.Initialize();

            if (Rhino.Runtime.HostUtils.RunningOnWindows)
                Layout.Items.Add(LabelSeparatorItem(Localization.LocalizeString("Licenses", 606)));

            // Counting after the optional header lets the empty check below ignore it. On Windows
            // with no licenses the count stays at 1, so the placeholder label appears under the
            // header.
            var start_count = Layout.Items.Count;

            if (licenseCollection != null)
            {
                foreach (var license in licenseCollection)
                {
                    // Null entries are skipped and get neither a row nor a divider.
                    if (license == null)
                        continue;

                    Layout.Items.Add(LicenseItem(license));
                    // Each license row is followed by its own divider, so the last row also has
                    // one below it.
                    Layout.Items.Add(SeparatorItem());
                }
            }

            if (Layout.Items.Count == start_count)
                Layout.Items.Add(new Label { Text = Localization.LocalizeString("There are no licenses to display", 1851) });
        }

        static StackLayoutItem SeparatorItem()
        {
            var rule = new Divider();
            return new StackLayoutItem(rule, HorizontalAlignment.Stretch);
        }

        static StackLayoutItem LabelSeparatorItem(string text)
        {
            var sep = new LabelSeparator { Text = text };
            return new StackLayoutItem(sep, HorizontalAlignment.Stretch);
        }

        static StackLayoutItem LicenseItem(ViewModels.License license)
        {
            // The BindDataContext calls below resolve against this DataContext, so every child in
            // the row binds to this license and not to the panel's view model.
            var outer_layout = new StackLayout() { DataContext = license, Orientation = Orientation.Horizontal, Padding = new Eto.Drawing.Padding(4), Spacing = 4 };

            var icon = new ImageView { Image = license.ProductIcon };

            var title_label = new Label();
            title_label.BindDataContext(c => c.Text, (ViewModels.License m) => m.LicenseTitle);

            var font_details = title_label.Font;
            // The title font is rebuilt with the same family, size and decoration, changing only
            // the style to bold.
            title_label.Font = new Eto.Drawing.Font(font_details.Family, font_details.Size, Eto.Drawing.FontStyle.Bold, font_details.FontDecoration);


            var serial_number_box = new TextBox
                {
                    ShowBorder = false,
                    ReadOnly = true,
                    Width = 380,
                };

            // macOS uses the system window background and Windows a fixed grey of 240,240,240;
            // other platforms keep the text box's default colour.
            if (Rhino.Runtime.HostUtils.RunningOnOSX)
                serial_number_box.BackgroundColor = Eto.Drawing.SystemColors.WindowBackground;
            else if (Rhino.Runtime.HostUtils.RunningOnWindows)
                serial_number_box.BackgroundColor = Eto.Drawing.Color.FromArgb(240, 240, 240);

            serial_number_box.BindDataContext(c => c.Text, (ViewModels.License m) => m.SerialNumber);

            var license_type_label = new Label();
            license_type_label.BindDataContext(c => c.Text, (ViewModels.License m) => m.LicenseType);

            // Buy Button
            var buy_button = new Button();
            // Clicks call the captured license directly, while the button's text and visibility
            // come from bindings on the row's DataContext, which is the same license.
            buy_button.Click += (sender, e) =>
                {
                    license.BuyButtonClicked();
                };
            buy_button.TextBinding.BindDataContext((ViewModels.License m) => m.BuyButtonText);
            // Visibility follows BuyButtonEnabled, so an unavailable action is hidden rather than
            // shown disabled; the check-out, check-in and change buttons below follow the same
            // pattern.
            buy_button.BindDataContext(c => c.Visible, (ViewModels.License m) => m.BuyButtonEnabled);

            // Check Out Button
            var check_out_button = new Button();
            check_out_button.Click += (sender, e) =>
                {
                    license.CheckOutButtonClicked();
                };
            check_out_button.BindDataContext(c => c.Text, (ViewModels.License m) => m.CheckOutButtonText);
            check_out_button.BindDataContext(c => c.Visible, (ViewModels.License m) => m.CheckOutButtonEnabled);

            // Check In Button
            var check_in_button = new Button();
            check_in_button.Click += (sender, e) =>
                {
                    license.CheckInButtonClicked();
                };
            check_in_button.BindDataContext(c => c.Text, (ViewModels.License m) => m.CheckInButtonText);
            check_in_button.BindDataContext(c => c.Visible, (ViewModels.License m) => m.CheckInButtonEnabled);

            // Change Button
            var change_button = new Button();
            change_button.Click += (sender, e) =>
                {
                    license.ChangeButtonClicked();
                };
            change_button.BindDataContext(c => c.Text, (ViewModels.License m) => m.ChangeButtonText);
            change_button.BindDataContext(c => c.Visible, (ViewModels.License m) => m.ChangeButtonEnabled);

            // Button Layout
            var buttons_layout = new StackLayout
                {
                    Orientation = Orientation.Horizontal,
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    Padding = new Eto.Drawing.Padding(2),
                    Spacing = 2,
                    Items = { buy_button, check_out_button, check_in_button, change_button }
                };

            // Labels and seral number layout
            var labels_layout = new StackLayout
                {
                    Orientation = Orientation.Vertical,
                    Padding = new Eto.Drawing.Padding(0),
                    Spacing = 2,
                    Items = { title_label, license_type_label, serial_number_box, buttons_layout}
                };

            outer_layout.Items.Add(icon);
            outer_layout.Items.Add(labels_layout);

            return new StackLayoutItem(outer_layout, HorizontalAlignment.Stretch);
        }
    }
#pragma warning restore CS0618 // Type or member is obsolete
}
