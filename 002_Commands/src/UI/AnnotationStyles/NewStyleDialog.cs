/*
 * Lets the user create an annotation style by picking a document or built-in style to copy from
 * and typing a unique name, or, in match mode, by only picking a style. GetNewStyle builds a
 * NewStylesViewModel, shows the modal dialog and, on success, duplicates the selected source style
 * under the chosen name. NewStylesViewModel holds the list of NewStyleViewModel entries and the
 * selection, and changing the selection proposes a fresh unused name. The Closing handler rejects
 * blank or duplicate names. Disposing the dialog disposes the built-in styles the list holds.
 * UnitSystemDropDown is a separate unit picker that leaves out custom units.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.UI;
using Rhino.UI.Forms;
using Rhino.DocObjects;

namespace Commands.UI.AnnotationStyles
{
  internal class NewStyleDialog : CommandDialog
  {
    /// <summary>
    /// Returns null when the user cancels, when no style is selected, or when anything throws;
    /// otherwise it returns a DimensionStyle duplicated from the selection.
    /// </summary>
    public static DimensionStyle GetNewStyle(StylesViewModel styles, Control parent, IEnumerable<StyleViewModel> matchStyles)
    {
      try
      {
        using (var dlg = new NewStyleDialog(styles, matchStyles))
        {
          Rhino.Commands.Result result = dlg.ShowModal(parent);
          if (result != Rhino.Commands.Result.Success)
            return null;

          var props = dlg.NewStyle;
          if (props == null)
            return null;

          // The copy must be made inside the using block, because disposing the dialog disposes
          // the built-in styles in the list. The copy takes the name typed in the dialog and a new
          // Guid.
          var dimstyle = props.Style.Duplicate(dlg.StylesViewModel.Name, System.Guid.NewGuid(), System.Guid.Empty);
          return dimstyle;
        }
      }
      catch (Exception e)
      {
        for (Exception ex = e; ex != null; ex = ex.InnerException)
        {
        }
        return null;
      }
    }

    private NewStyleDialog(StylesViewModel styles, IEnumerable<StyleViewModel> matchStyles)
    {
      var viewModel = new NewStylesViewModel(styles, matchStyles);
      DataContext = viewModel;
      InitializeComponents(matchStyles != null);
      HelpButtonClick += (sender, args) => { RhinoHelp.Show("documentproperties/annotation.htm"); };

      // The name checks are hooked up only when the match list is null or its first entry is null;
      // in match mode no name is entered.
      if (matchStyles?.First() == null)
        this.Closing += (sender, args) =>
        {
          // Checks run only for OK; closing any other way skips them.
          if (Result != Rhino.Commands.Result.Success)
            return; // no error if user canceled the dialog

          // don't allow an unnamed style
          var name = StylesViewModel.Name?.Trim();
          if (string.IsNullOrWhiteSpace(name))
          {
            ErrorMessage(Localization.LocalizeString("Annotation style name can not be blank.", 1088));
            args.Cancel = true;
            return;
          }

          // don't allow a style with the same name
          if (!StylesViewModel.StylesViewModel.ContainsStyleNamed(name)) return;
          // Reached only when the name clashes with an existing document style; cancelling the
          // close keeps the dialog open after the warning.
          ErrorMessage(Localization.LocalizeString("Annotation style name is already in use.", 1089));
          args.Cancel = true;
        };
    }

    /// <summary>
    /// Each NewStyleViewModel disposes only a DimensionStyle it was built from, so built-in entries
    /// are released and entries wrapping document view models are left alone; the list is then
    /// emptied.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
      foreach (var vm in StylesViewModel.Styles)
      {
        vm.Dispose();
      }
      StylesViewModel.Styles.Clear();
    }

    /// <summary>
    /// The source entry picked in the list, or null if none is selected.
    /// </summary>
    public NewStyleViewModel NewStyle
    {
      get { return StylesViewModel?.CurrentStyle; }
    }

    private void ErrorMessage(string message)
    {
      Dialogs.ShowMessage(
        this,
        message,
        Localization.LocalizeString("New Annotation Style Error", this, 1090),
        ShowMessageButton.OK,
        ShowMessageIcon.Warning,
        ShowMessageDefaultButton.Button1,
        ShowMessageOptions.None,
        ShowMessageMode.TaskModal);
    }
    private NewStylesViewModel StylesViewModel { get { return DataContext as NewStylesViewModel; } }

    private void InitializeComponents(bool inMatchMode)
    {
      MinimumSize = new Eto.Drawing.Size(300, 350);
      Title = inMatchMode ? Localization.LocalizeString("Match Annotation Style", 1091) : Localization.LocalizeString("New Annotation Style", 1092);
      if (inMatchMode && DefaultButton != null)
      {
        DefaultButton.Text = Localization.LocalizeString("Match", 1093);
      }

      var panel = new NewStyleDialogPanel(StylesViewModel, inMatchMode);

      Content = panel;
      // Double-clicking an entry acts like pressing OK, so the Closing checks still run.
      panel.ListBoxCopyFrom.MouseDoubleClick += (sender, args) =>
      {
        Result = Rhino.Commands.Result.Success;
        Close();
      };
    }
  }

  internal class NewStyleDialogPanel : Panel
  {
    public NewStyleDialogPanel(NewStylesViewModel viewModel, bool inMatchMode)
    {
      DataContext = viewModel;
      InitializeComponents(inMatchMode);
    }

    public NewStylesViewModel ViewModel => DataContext as NewStylesViewModel;

    private void InitializeComponents(bool inMatchMode)
    {
      // Match mode asks for no name, so the name label and text box are hidden.
      m_label_name = new Label {Text = Localization.LocalizeString("Name", 1094), Visible = !inMatchMode};
      m_text_box_name = new TextBox
      {
        Visible = !inMatchMode
      };
      // The text box edits NewStylesViewModel.Name, which is overwritten again whenever the
      // selection changes.
      m_text_box_name.TextBinding.BindDataContext((NewStylesViewModel m) => m.Name);
      m_lable_copy_from = new Label {Text = Localization.LocalizeString("Copy settings from", 1095)};

      var names = ViewModel.Styles;
      ListBoxCopyFrom = new ListBox
      {
        DataStore = names,
        ItemTextBinding = Binding.Delegate((NewStyleViewModel m) => m.Name)
      };
      // Selecting an entry sets CurrentStyle, which in turn proposes a new name.
      ListBoxCopyFrom.SelectedValueBinding.BindDataContext((NewStylesViewModel m) => m.CurrentStyle);

      // The list row scales in height, so the list takes the remaining dialog space.
      var layout = new TableLayout
      {
        Padding = StandardLayout.Padding,
        Spacing = StandardLayout.Spacing,
        Rows =
        {
          m_label_name,
          m_text_box_name,
          m_lable_copy_from,
          new TableRow(ListBoxCopyFrom) {ScaleHeight = true},
        }
      };
      Content = layout;
    }

    public ListBox ListBoxCopyFrom { get; private set; }

    private Label m_label_name;
    private TextBox m_text_box_name;
    private Label m_lable_copy_from;
  }

  /// <summary>
  /// Wraps one entry of the copy-from list: either a document style's view model or a built-in
  /// DimensionStyle, depending on which constructor was used.
  /// </summary>
  internal class NewStyleViewModel : Rhino.UI.ViewModel, IDisposable
  {
    DimensionStyle m_dimension_style;

    public NewStyleViewModel(StyleViewModel styleViewModel)
    {
      ViewModel = styleViewModel;
    }

    public NewStyleViewModel(DimensionStyle dimensionStyle)
    {
      m_dimension_style = dimensionStyle;
    }

    public bool IsBuiltInStyle
    {
      // True only for entries built from a DimensionStyle, and false again once Dispose has
      // cleared it.
      get { return m_dimension_style != null; }
    }

    public string UndecoratedName
    {
      // Falls back to a localized generic name when no style is available.
      get { return Style?.Name ?? Localization.LocalizeString("Annotation Style", 1096); }
    }

    public string Name
    {
      get { return (IsBuiltInStyle ? Localization.LocalizeString("(built in) ", 1097) : "") + UndecoratedName; }
    }

    public StyleViewModel ViewModel { get; }

    /// <summary>
    /// A built-in style wins; otherwise the document style is read from the wrapped view model.
    /// </summary>
    public DimensionStyle Style => m_dimension_style ?? ViewModel?.DimensionStyleGet;

    public void Dispose()
    {
      m_dimension_style?.Dispose();
      m_dimension_style = null;
    }
  }

  internal class NewStylesViewModel : Rhino.UI.ViewModel
  {
    NewStyleViewModel m_current_style_view_model;
    string m_name;

    /// <summary>
    /// Filled by the constructor with document styles first and built-in styles after, which is the
    /// order shown in the list.
    /// </summary>
    public ObservableCollection<NewStyleViewModel> Styles { get; } =
      new ObservableCollection<NewStyleViewModel>();

    public NewStylesViewModel(StylesViewModel styles, IEnumerable<StyleViewModel> matchStyles)
    {
      StylesViewModel = styles;
      // get all in document style view models
      foreach (var style in styles.AnnotationStyles.Where(style => !InMatchList(style, matchStyles)))
      {
        // Document styles that are being matched are left out of the list.
        Styles.Add(new NewStyleViewModel(style));
      }

      // get all built in styles
      var built_in_styles = styles.Document.DimStyles.BuiltInStyles;
      foreach (var dimension_style in built_in_styles)
      {
        Styles.Add(new NewStyleViewModel(dimension_style));
      }

      // Selecting the first entry also sets Name through the CurrentStyle setter, so the dialog
      // opens with a proposed unused name.
      CurrentStyle = Styles[0];
    }

    private static bool InMatchList(StyleViewModel style, IEnumerable<StyleViewModel> matchStyles)
    {
      // Compares each match entry with == against the style; a null match list excludes nothing.
      return matchStyles != null && matchStyles.Where(item => item == style).Count() > 0;
    }

    // gets a new annotation name that doesn't already exist in the document
    private string NewName(string name)
    {
      if (string.IsNullOrWhiteSpace(name))
        name = Localization.LocalizeString("Annotation Style", 1098);

      string candidate = name;
      int i = 1;
      while (StylesViewModel.ContainsStyleNamed(candidate))
      {
        // Appends a two-digit counter starting at 01: if "Default" and "Default 01" exist, the
        // loop returns "Default 02"; past 99 the counter simply grows to three digits.
        candidate = name + " " + i.ToString("D2");
        i++;
      }

      return candidate;
    }

    public NewStyleViewModel CurrentStyle
    {
      get { return m_current_style_view_model; }
      set
      {
        // Reassigning the same entry returns early, so a name the user typed is kept.
        if (value == m_current_style_view_model)
          return;
        m_current_style_view_model = value;
        RaisePropertyChanged("CurrentStyle");

        // A new selection replaces the name with a unique one derived from the selected style's
        // name without the built-in prefix.
        Name = NewName(m_current_style_view_model?.UndecoratedName ?? Localization.LocalizeString("Annotation Style", 1099));
      }
    }

    public string Name
    {
      // An unset name reads as an empty string rather than null.
      get { return m_name ?? string.Empty; }
      set { SetProperty(value, ref m_name); }
    }

    public StylesViewModel StylesViewModel { get; }
  }

    internal class UnitSystemDropDown : EnumDropDown<UnitSystem>
    {
        public UnitSystemDropDown()
        {
            // The data store is built here from UnitSystemNamesDict instead of from the enum
            // values.
            DataStore = CreateUnitSystemDataStore();
        }

        IEnumerable<object> CreateUnitSystemDataStore()
        {
            // add all possible units into our drop down list
            var items = new ListItemCollection();
            var us_dict = new Rhino.UI.Annotations.UnitSystemNamesDict();
            foreach (var kvp in us_dict)
            {
                var args = new AddValueEventArgs<UnitSystem>(kvp.Key, true);
                // Lets AddValue handlers drop a unit before it is listed.
                OnAddValue(args);
                if (!args.ShouldAdd)
                    continue;

                // Skip custom units
                if (args.Value == UnitSystem.CustomUnits)
                    continue;

                // The item text comes from GetText when it is set, otherwise from the dictionary's
                // name. The key is the enum's integer value as an invariant-culture string, for
                // example "2" for a unit whose value is 2.
                var item = new ListItem {
                    Text = GetText != null ? GetText(kvp.Key) : kvp.Value,
                    Key = Convert.ToString((int) kvp.Key, System.Globalization.CultureInfo.InvariantCulture)
                };
                items.Add(item);
            }
            return items;
        }
  }
}
