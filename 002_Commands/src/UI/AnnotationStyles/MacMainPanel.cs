/*
 * Lays out an annotation style list on the left and a style editor on the right, both bound to one
 * StylesViewModel. Each selection change re-points the editor's DataContext at the single selected
 * style. Before switching, it may write unsaved edits of the previous style back to the style
 * table, and it flags that style while the switch happens. Document dimension-style table events
 * reach the view model only between LoadComplete and UnLoad. StandardLayout supplies the shared
 * Rhino padding and spacing.
 */
using System;

using Eto.Drawing;
using Eto.Forms;

using Rhino;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.Runtime;

namespace Commands.UI.AnnotationStyles
{
    class MacMainPanel : Panel
    {
        public MacMainPanel(StylesViewModel stylesViewModel)
        {
            // DataContext is set first so child controls, which inherit it, bind against the view
            // model.
            DataContext = stylesViewModel;
            NavigaionPanel = new NavigaionPanel();

            // Only vertical padding is applied; horizontal padding is zero.
            var list_panel = new TableLayout
            {
                Padding = new Padding(0, StandardLayout.Padding.Top, 0, StandardLayout.Padding.Bottom),
                Spacing = StandardLayout.Spacing,
                Rows =
                {
                    new TableRow(NavigaionPanel){ScaleHeight = true},
                }
            };

            var style_panel = new StylePanel(stylesViewModel?.Document);
            var main_panel = new TableLayout
            {
                Padding = Padding.Empty,
                Spacing = StandardLayout.Spacing,
                Rows =
                {
                    new TableRow(list_panel, style_panel){ScaleHeight = true}
                }
            };
            Content = main_panel;

            // Called once here so the editor shows a style before any selection event fires.
            SetStylePanelDataContext(stylesViewModel, style_panel);

            // Keep selection not empty:
            stylesViewModel.SelectionChanged += (sender, args) =>
            {
                // If the user clears the selection, the current style, or else the first style, is
                // selected again, so the editor keeps a target.
                if (stylesViewModel.SelectedItems.Count < 1)
                {
                    var menu_selected_style = stylesViewModel.Current ?? stylesViewModel.AnnotationStyles[0];
                    if (menu_selected_style != null)
                    {
                        stylesViewModel.SelectedItems.Add(menu_selected_style);
                    }
                }
                SetStylePanelDataContext(stylesViewModel, style_panel);
            };

            LoadComplete += (sender, args) =>
            {
                // Subscribed on load and removed on unload, so a panel that is not shown does not
                // forward table events to its view model.
                RhinoDoc.DimensionStyleTableEvent += stylesViewModel.OnDimensionStyleTableEvent;
            };

            UnLoad += (sender, args) =>
              {
                  RhinoDoc.DimensionStyleTableEvent -= stylesViewModel.OnDimensionStyleTableEvent;
              };

        }

        NavigaionPanel NavigaionPanel { get; }
        
        void SetStylePanelDataContext(StylesViewModel styles, StylePanel stylePanel)
        {
            // With no view model, the editor is cleared.
            if (styles == null)
            {
                stylePanel.DataContext = null;
                return;
            }

            var previous_style = stylePanel.StyleViewModel;
            // Pending edits of the outgoing style are flushed to the style table only when the
            // static UpdateOnSelectionChange setting is on.
            if (StylesViewModel.UpdateOnSelectionChange && previous_style != null)
            {
                if (previous_style.Modified)
                {
                    previous_style.UpdateStyleTable();
                }
            }
            if (previous_style != null)
            {
                // DataContextIsChaning is true only while the DataContext is reassigned and is
                // reset just after.
                previous_style.DataContextIsChaning = true;
            }

            // With zero or several styles selected, the editor gets null.
            var selected = styles.SelectedItems.Count == 1 ?
                                                    styles.SelectedItems[0] :
                                                    null;

            // Rhino V8 for Mac: Initial selection is empty - needs special case
            if (selected == null && HostUtils.RunningOnOSX && styles.AnnotationStyles.Count > 0)
            {
                // Fallback: the current style, or the first one if there is no current style.
                selected = styles.Current ?? styles.AnnotationStyles[0];
            }
            stylePanel.DataContext = selected;

            if (previous_style != null)
            {
                previous_style.DataContextIsChaning = false;
            }

            if (selected == null)
                return;

            // A rename reloads only that style's grid row; the index comes from the filtered list,
            // so a style hidden by the filter (index -1) causes no reload.
            selected.NameChanged += (sender, e) =>
            {
                var index = styles.FilteredAnnotaionStyles.IndexOf(selected);
                if (index >= 0)
                {
                    NavigaionPanel.StylesGrid.ReloadData(index);
                }
            };
        }
    }

    static class StandardLayout
    {
        public static Padding Padding => RhinoLayout.Padding(RhinoLayout.PaddingType.Control);
        public static Size Spacing => RhinoLayout.Spacing(RhinoLayout.SpacingType.Layout);
    }
}
