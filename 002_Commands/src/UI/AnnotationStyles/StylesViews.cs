/*
 * Two Eto controls bound to a StylesViewModel through their inherited DataContext. StylesGridView
 * lists the filtered annotation styles, with a radio-button "Current" column and a read-only name
 * column. It also reloads single rows when the model reports a modified style. StylesButtonColumn
 * stacks action buttons that call view model methods, with their enabled states and two scaling
 * checkboxes bound to view model properties. Multiple selection and the Edit button are offered
 * only on Windows.
 */
using System;

using Eto.Drawing;
using Eto.Forms;

using Rhino;
using Rhino.DocObjects.Tables;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.Runtime;

namespace Commands.UI.AnnotationStyles
{
    class StylesGridView : GridView
    {
        public StylesGridView()
        {
            ShowHeader = true;
            // Multiple selection is allowed only on Windows; on other platforms the grid selects
            // one row at a time.
            AllowMultipleSelection = HostUtils.RunningOnWindows;
            Columns.Add(new GridColumn
            {
                HeaderText = Localization.LocalizeString("Current", 1134),
                DataCell = new CurrentCheckBoxCell(),
                AutoSize = true,
                Resizable = false,
                Editable = true
            });

            Columns.Add(new GridColumn
            {
                DataCell = new TextBoxCell { Binding = Binding.Delegate<StyleViewModel, string>(m => m.Name) },
                HeaderText = Localization.LocalizeString("Annotation Styles", 1135),
                Resizable = false, AutoSize = true, Sortable = false, Editable = false
            });
          
            // Rows come from FilteredAnnotaionStyles, so a row index is an index into that list;
            // the StyleModified handler below relies on this.
            this.BindDataContext(c => c.DataStore, (StylesViewModel m) => m.FilteredAnnotaionStyles);
            this.BindDataContext(c => c.SelectedItems, (StylesViewModel m) => m.SelectedObjects);
        }

        protected override void OnDataContextChanged(EventArgs e)
        {
            base.OnDataContextChanged(e);
            // A StyleModified handler is attached each time a StylesViewModel becomes the
            // DataContext. It redraws just the affected row; a null Styles or a style not in the
            // filtered list yields -1 and nothing is reloaded.
            if (DataContext is StylesViewModel model)
            {
                model.StyleModified += (sender, args) =>
                {
                    var index = args.Styles?.FilteredAnnotaionStyles.IndexOf(args.Style) ?? -1;
                    if (index >= 0)
                    {
                        ReloadData(index);
                    }
                };
            }
        }

        class CurrentCheckBoxCell : CustomCell
        {
            protected override Control OnCreateCell(CellEventArgs args)
            {
                var rb = new RadioButton();
                // Inside a cell the DataContext is the row's StyleViewModel, so each radio button
                // reflects that style's IsCurrentStyle.
                rb.BindDataContext(c => c.Checked, (StyleViewModel m) => m.IsCurrentStyle);

                // The radio button is wrapped in a StackLayout so it can be centered in the cell.
                return new StackLayout
                {
                    Padding = Padding.Empty,
                    Items =
                    {
                        new StackLayoutItem(rb)
                        {
                            HorizontalAlignment = HorizontalAlignment.Center
                        }
                    }
                };
            }
        }
    }


    class StylesButtonColumn : StackLayout
    {
        public StylesButtonColumn()
        {
            Padding = Padding.Empty;
            // The column stacks vertically, so only the height of the layout spacing is used.
            Spacing = StandardLayout.Spacing.Height;
            ButtonNew   = new Button { Text = Localization.LocalizeString("New...", this, 1043) };
            // Handlers use the null-conditional call, so clicks while the DataContext is not a
            // StylesViewModel do nothing.
            ButtonNew.Click += (sender, args) => StylesViewModel?.CreateNewStyle();
            ButtonMatch = new Button { Text = Localization.LocalizeString("Match...", this, 1044) };
            ButtonMatch.BindDataContext(c => c.Enabled, (StylesViewModel m) => m.EnableMatch);
            ButtonMatch.Click += (sender, args) => StylesViewModel?.SelectedItemsMatch();
            ButtonImport = new Button { Text = Localization.LocalizeString("Import...", this, 1045) };
            ButtonImport.Click += (sender, args) => StylesViewModel?.Import();
            ButtonEdit = new Button { Text = Localization.LocalizeString("Edit...", this, 1143) };
            ButtonEdit.BindDataContext(c => c.Enabled, (StylesViewModel m) => m.EnableEdit);
            ButtonEdit.Click += (sender, args) => StylesViewModel?.EditSelectedStyle();
            ButtonDelete = new Button { Text = Localization.LocalizeString("Delete...", this, 1144) };
            ButtonDelete.Click += (sender, args) => StylesViewModel?.DeleteSelectedItems();
            ButtonDelete.BindDataContext(c => c.Enabled, (StylesViewModel m) => m.EnableDelete);

            // ThreeState is false, so the box is only checked or unchecked to match the bound
            // boolean.
            ModelScaleCheck = new CheckBox { Text = Localization.LocalizeString("Enable model space scaling", 91), ThreeState = false };
            ModelScaleCheck.BindDataContext(c => c.Checked, (StylesViewModel m) => m.ModelSpaceAnnotationScalingEnabled);
            LayoutScaleCheck = new CheckBox { Text = Localization.LocalizeString("Enable layout space scaling", 1263), ThreeState = false };
            LayoutScaleCheck.BindDataContext(c => c.Checked, (StylesViewModel m) => m.LayoutSpaceAnnotationScalingEnabled);

            Items.Add(ButtonNew);
            Items.Add(ButtonMatch);
            Items.Add(ButtonImport);
            // ButtonEdit is built and bound on every platform but shown only on Windows.
            if (HostUtils.RunningOnWindows)
                Items.Add(ButtonEdit);
            Items.Add(ButtonDelete);
            // A 20-pixel divider separates the action buttons from the scaling checkboxes.
            Items.Add(new Divider { Height = 20 });
            Items.Add(ModelScaleCheck);
            Items.Add(LayoutScaleCheck);
        }

        /// <summary>
        /// Resolved on each access; null whenever the DataContext is not a StylesViewModel.
        /// </summary>
        StylesViewModel StylesViewModel => DataContext as StylesViewModel;

        public Button ButtonNew { get; }
        public Button ButtonMatch { get; }
        public Button ButtonImport { get; }
        public Button ButtonEdit { get; }
        public Button ButtonDelete { get; }
        public CheckBox ModelScaleCheck { get; }
        public CheckBox LayoutScaleCheck { get; }
    }
}
