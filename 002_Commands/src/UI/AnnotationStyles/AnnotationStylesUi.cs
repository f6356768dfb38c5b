/*
 * Builds the Eto interface for editing annotation styles in the options dialog. A parent page owns
 * a StylesViewModel and, on Windows, adds one child page per style, adding or removing pages as
 * styles are created or deleted. All child pages share one WindowsStylePanel that the parent
 * creates lazily; each child puts it in its own host on activation and detaches it on
 * deactivation. A native hook reports whether an unmanaged page pointer shows a given style, and
 * on macOS it selects that style instead. Expanded states of property sections are kept in a
 * static dictionary keyed by panel type, and a hidden command adds and activates an unused
 * dimension style.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino;
using Rhino.Commands;
using Rhino.Collections;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;
using Rhino.Runtime;

namespace Commands.UI.AnnotationStyles
{
  /// <summary>
  /// Panel whose single stepper edits LengthScale on whatever StyleViewModel is set as its
  /// DataContext.
  /// </summary>
  class ScaleLengthsDlg : Panel
  {
    public ScaleLengthsDlg()
    {
      // MinValue keeps the factor strictly positive, so zero and negative scales can't be entered.
      NumericStepper lengthStepper = new NumericStepper {DecimalPlaces = 1, Increment = 1, MinValue = 0.00001};
      lengthStepper.BindDataContext(s => s.Value, (StyleViewModel m) => m.LengthScale);
      Label lengthLabel = new Label {Text = Localization.LocalizeString("Scale factor: ", 102) };
      TableLayout layout = new TableLayout
      {
        Padding = new Padding(5),
        Spacing = StandardLayout.Spacing
      };

      layout.Rows.Add(new TableRow(lengthLabel, lengthStepper, null));
      // The empty trailing row takes the spare height, so the label and stepper stay at the top.
      layout.Rows.Add(null); // ScaleHeight=true
      Content = layout;
    }
  }

  /// <summary>
  /// Stacks the styles grid above the button column; only the grid row scales, so the buttons keep
  /// their natural height.
  /// </summary>
  class NavigaionPanel : Panel
  {
    public NavigaionPanel()
    {
      StylesGrid = new StylesGridView();
      StylesButtonColumn ButtonColumn =
        new StylesButtonColumn
        {
          HorizontalContentAlignment = HorizontalAlignment.Stretch
        };

      // Only top padding is set, so the grid lines up with the panel edges on the other three
      // sides.
      TableLayout navigationLayout = new TableLayout
      {
        Padding = new Padding(StandardLayout.Padding.Top, 0, 0, 0),
        Spacing = StandardLayout.Spacing,

      };
      navigationLayout.Rows.Add(new TableRow(StylesGrid) { ScaleHeight = true });
      navigationLayout.Rows.Add(ButtonColumn);
      Content = navigationLayout;
    }

    public StylesGridView StylesGrid { get; }
  }

  /// <summary>
  /// Shows the PreviewBitmap of the bound StyleViewModel and asks for a new bitmap whenever the
  /// data context or panel size changes.
  /// </summary>
  class PreviewPanel : StyleBasePanel
  {
    readonly ImageView m_preview_image;

    public PreviewPanel() : base(false)
    {
      m_preview_image = new ImageView();
      m_preview_image.BindDataContext(c => c.Image, (StyleViewModel m) => m.PreviewBitmap);
      Content = m_preview_image;

      DataContextChanged += (object sender, EventArgs args) => { SyncPreviewSize(); };
      SizeChanged += (object sender, EventArgs args) => { SyncPreviewSize(); };
    }

    /// <summary>
    /// Resizes the image view to the panel and regenerates the bitmap in physical pixels only when
    /// the needed width differs from the current preview width.
    /// </summary>
    void SyncPreviewSize()
    {
      try
      {
        // Calls made before the control is loaded do nothing; later size or context changes call
        // this again.
        if (!Loaded)
          return;

        // Rhino 8 was redrawing the panel very slowly, possibly due to a race condition
        // with the image being written to the preview size whilst being drawn based on 
        // the previous size. We can guard against this by making sure the image is always
        // the same size as the panel. If loaded.
        float logical_size = 1;
        // The logical pixel size defaults to 1 when no screen is found at the panel location; e.g.
        // width 300 with LogicalPixelSize 2 gives image_width 600.
        var screen = Screen.FromPoint(PointToScreen(Location));
        if (null != screen)
          logical_size = screen.LogicalPixelSize;

        // Don't judge.
        var image_width = (int) (ClientSize.Width * logical_size);

        // The image view keeps the logical ClientSize while the bitmap itself is rendered at the
        // physical width.
        if (m_preview_image.Size != ClientSize)
          m_preview_image.Size = ClientSize;

        // A zero-width panel gives image_width 0 and skips rendering, as does a missing view
        // model.
        if (null == StyleViewModel || image_width < 1)
          return;

        var existing_width = StyleViewModel.PreviewWidth;
        // Matching widths mean the current bitmap already fits, so nothing is regenerated.
        if (existing_width == image_width)
          return;

        // Note: We need to defer this for new styles until the viewmodel has been
        // well and truly set up. See ModeCreateNewStyle.
        StyleViewModel.CreatePreviewBitmap(image_width);
        // Only when no bitmap existed before (width below 1) is the change event raised explicitly
        // after creation.
        if (existing_width < 1)
          StyleViewModel.RaisePreviewBitmapChangedEvent();
      }
      catch (Exception e)
      {
        // Any exception is swallowed here; the loop only walks the InnerException chain to its
        // end.
        for (; null != e; e = e.InnerException)
        {
        }
      }
    }
  }


  /// <summary>
  /// Child options page for one style; its DataContext is that style's StyleViewModel.
  /// </summary>
  class StyleOptionsDialogPage : BaseOptionsDialogPage
  {
    /// <summary>
    /// Empty StyleBasePanel whose Content is swapped for the shared Windows style panel on
    /// activation.
    /// </summary>
    private class HostPanel : StyleBasePanel
    {
      public HostPanel(bool disableIfNotSafeToModify) : base(disableIfNotSafeToModify) { }
    }

    internal delegate int IsAnnotationStylePageDelegate(IntPtr rhinoPagePointer, Guid annotationStyleId);

    /// <summary>
    /// Single static instance of the hook delegate, created once for the class.
    /// </summary>
    internal static IsAnnotationStylePageDelegate g_is_annotation_style_page =
      new IsAnnotationStylePageDelegate(IsAnnotationStylePageHook);

    /// <summary>
    /// Returns 1 when the unmanaged page maps to a page for the style, else 0. On macOS any
    /// StylesOptionsDialogPage returns 1 after selecting the style.
    /// </summary>
    static int IsAnnotationStylePageHook(IntPtr rhinoPagePointer, Guid annotationStyleId)
    {
      var rhino_page = RhinoPageInterop.StackedDialogPageFromUnmanagedPointer(rhinoPagePointer);
      if (HostUtils.RunningOnOSX)
      {
        var page = rhino_page as StylesOptionsDialogPage;
        if (null == page)
          return 0;

        page.MacPropertiesForStyleId(annotationStyleId);
        return 1;
      }

      // Pages that are not style pages, or that lack a StyleViewModel, get Guid.Empty, which is
      // always rejected even if annotationStyleId is itself empty.
      var id = (rhino_page as StyleOptionsDialogPage)?.DataContext is StyleViewModel model ? model.Id : Guid.Empty;
      if (id == Guid.Empty || id != annotationStyleId)
        return 0;

      return 1;
    }

    public override bool ShowApplyButton
    {
      get { return true; }
    }

    internal static void AddStylePage(StylesOptionsDialogPage parentPage, StylesViewModel stylesViewModel, StyleViewModel styleViewModel)
    {
      parentPage.AddChildPage(new StyleOptionsDialogPage(parentPage, stylesViewModel, styleViewModel));
    }

    /// <summary>
    /// Titles the page with the style name, bolds it when the style is current, and keeps the bold
    /// text and Modified flag in step with the view model's events.
    /// </summary>
    StyleOptionsDialogPage(StylesOptionsDialogPage parentPage, StylesViewModel stylesViewModel, StyleViewModel styleViewModel) : base(styleViewModel.Name)
    {
      ParentPage = parentPage;
      DataContext = styleViewModel;
      StylesViewModel = stylesViewModel;
      NavigationTextIsBold = StylesViewModel.Current == styleViewModel;
      styleViewModel.IsCurrentStyleChanged += (object? sender, EventArgs args) => { NavigationTextIsBold = styleViewModel.IsCurrentStyle; };

      styleViewModel.ModifiedChanged += (object? sender, EventArgs args) => { if (sender is StyleViewModel model) Modified = model.Modified; };
    }


    public StyleViewModel ViewModel => DataContext as StyleViewModel;
    StylesOptionsDialogPage ParentPage { get; }
    StylesViewModel StylesViewModel { get; }

    protected override Panel NewEtoPanel()
    {
      return new HostPanel(false);
    }

    /// <summary>
    /// On Windows, deactivation clears this host's Content so the shared panel can be placed in the
    /// next page's host. Activation rebinds the shared panel to this style and returns false only
    /// if no panel is available.
    /// </summary>
    public sealed override bool OnActivate(bool active)
    {
      if (!active && HostUtils.RunningOnWindows)
      {
        if (EtoPanel is HostPanel host)
          host.Content = null;

        return true;
      }

      // A false active value reaches here only off Windows, so every non-Windows call returns
      // true.
      if (!active || !HostUtils.RunningOnWindows)
        return true;

      // The shared panel is built once with the first caller's ViewModel; the DataContext
      // assignment below rebinds it for every later page.
      var panel = ParentPage?.GetWindowsStylePanel(this);
      if (null != panel)
      {
        panel.DataContext = ViewModel;
        if (PageControl is HostPanel pc)
          pc.Content = panel;

        return true;
      }

      return false;
    }

    /// <summary>
    /// Section expanded states are saved even when the dialog is cancelled.
    /// </summary>
    public override void OnCancel()
    {
      if (HostUtils.RunningOnWindows)
      {
        ParentPage?.GetWindowsStylePanel(this)?.StylePanel?.SaveExpandedStates();
      }
    }

    /// <summary>
    /// Saves expanded states, then applies through the parent page; a missing parent counts as
    /// success. Modified is cleared only when the apply succeeded.
    /// </summary>
    public sealed override bool OnApply()
    {
      if (HostUtils.RunningOnWindows)
      {
        ParentPage?.GetWindowsStylePanel(this)?.StylePanel?.SaveExpandedStates();
      }

      var okay = null == ParentPage || ParentPage.OnApply();

      if (okay && null != ViewModel)
        ViewModel.Modified = false;

      return okay;
    }
  }



  /// <summary>
  /// Full editor for one style: name, scale and preview on top and the property sections below; a
  /// splitter divides them on Windows and a table layout elsewhere.
  /// </summary>
  class StylePanel : StyleBasePanel
  {
    const int MIN_PREVIEW_HEIGHT = 275;

    TableLayout m_main_layout;

    public StylePanel(RhinoDoc rhino_doc) : base(false)
    {
      InitializeComponents(rhino_doc);
    }

    public static int EditWidth => 140;

    void InitializeComponents(RhinoDoc rhino_doc)
    {
      var name_and_scale_panel = new StyleNameAndScalePanel();
      var preview_panel = new PreviewPanel();

      var layout = new TableLayout
      {
        Padding = 0,
        Spacing = StandardLayout.Spacing,
        Rows =
        {
          new TableRow(name_and_scale_panel, preview_panel) { ScaleHeight = true }
        }
      };

      // E.g. with PreviewHeightScale 1 this is 275 plus the vertical padding plus 2, matching the
      // one-pixel border on top and bottom.
      var height = (int)(MIN_PREVIEW_HEIGHT * StyleViewModel.PreviewHeightScale) + StandardLayout.Padding.Vertical + 2;

      var groupped_layout = new PanelWithBorder
      {
        Padding = StandardLayout.Padding,
        BorderThickness = 1,
        Content = layout,
        Height = height
      };

      var style_layout = new Scrollable
      {
        Border = BorderType.Bezel,
        Padding = StandardLayout.Padding,
        Content = CreateStylePanels(rhino_doc)
      };

      if (HostUtils.RunningOnWindows)
      {
        Content = new Splitter
        {
          Orientation = Orientation.Vertical,
          Panel1 = groupped_layout,
          Panel2 = style_layout,
          Panel1MinimumSize = 190
        };
      }
      else
      {
        // Seems like if you try to redraw as the window is initialising, it will
        // crash. Probably to do with thesreads. Fix is to only set the size when
        // the name and scale are created to the right size (I think it's 15 in).
        bool size_set = false;
        // Sizes the preview to the taller of the scaled minimum and the name panel, with width =
        // height / PreviewHeightScale. E.g. scale 0.5 and name panel height 200: 137.5 becomes
        // 200, giving Size(400, 200).
        name_and_scale_panel.SizeChanged += (object? sender, EventArgs args) =>
        {
          if (size_set)
            return;

          var preview_height_in_points = MIN_PREVIEW_HEIGHT * StyleViewModel.PreviewHeightScale;
          var corrected_height_in_points = Math.Max(preview_height_in_points, name_and_scale_panel.Height);
          var corrected_width = corrected_height_in_points / StyleViewModel.PreviewHeightScale;

          var corrected_size = new Size((int)corrected_width, (int)corrected_height_in_points);

          if (preview_panel.Size == corrected_size)
            return;

          // Only macOS stops adjusting after the first change; other non-Windows hosts keep
          // resizing on every name panel size change.
          size_set = HostUtils.RunningOnOSX;
          preview_panel.Size = corrected_size;
        };

        // Reassigning layout does not affect groupped_layout, which keeps the first layout as its
        // content.
        layout = new TableLayout
        {
          Padding = StandardLayout.Padding,
          Spacing = StandardLayout.Spacing,
          Rows =
          {
            new TableRow(groupped_layout),
            new TableRow(style_layout) { ScaleHeight = HostUtils.RunningOnWindows },
          }
        };

        Content = layout;
      }
    }

    /// <summary>
    /// Pairs each localized title with its editor panel. The panels follow this panel's DataContext
    /// and are shown as expanders on Windows and as tabs elsewhere.
    /// </summary>
    Control CreateStylePanels(RhinoDoc rhino_doc)
    {
      object[][] items =
      {
        new object[] { Localization.LocalizeString("Font", this, 177), new FontPanel()},
        new object[] { Localization.LocalizeString("Text", this, 1047), new TextPanel() },
        new object[] { Localization.LocalizeString("Dimensions", this, 1048), new LinePanel() },
        new object[] { Localization.LocalizeString("Arrows", this, 1049), new ArrowPanel() },
        new object[] { Localization.LocalizeString("Length units", 90), new LengthUnitsPanel(rhino_doc) },
        new object[] { Localization.LocalizeString("Angular units", 1050), new AngularUnitsPanel() },
        new object[] { Localization.LocalizeString("Leaders", this, 1052), new LeaderPanel() },
        new object[] { Localization.LocalizeString("Tolerance", this, 1053), new TolerancePanel() }
      };

      // Copies the new DataContext to every editor panel, skipping panels that already have it.
      DataContextChanged += (object? sender, EventArgs args) =>
      {
        foreach (var panel in items.Select(item => item[1]).OfType<Control>())
        {
          if (panel.DataContext != DataContext)
          {
            panel.DataContext = DataContext;
          }
        }
      };

      m_main_layout = new TableLayout
      {
        Padding = 0,
        Spacing = StandardLayout.Spacing
      };

      if (HostUtils.RunningOnWindows)
      {
        foreach (var item in items)
        {
          var exp = new Expander
          {
            Header = item[0] as string,
            Content = item[1] as Control,
            Expanded = ExpandByDefault(item[1])
          };

          m_main_layout.Rows.Add(exp);
        }

        // Expanded states are saved when the panel unloads, as well as on apply and cancel.
        UnLoad += (object? sender, EventArgs args) => SaveExpandedStates();
      }
      else
      {
        var tab = new TabControl();
        foreach (var item in items)
          tab.Pages.Add(new TabPage
          {
            Text = item[0] as string,
            Content = new TableLayout
            {
              Padding = 0,
              Spacing = StandardLayout.Spacing,
              Rows =
              {
                new TableRow(item[1] as Control) { ScaleHeight = true }
              }
            }
          });

        m_main_layout.Rows.Add(tab);
      }

      m_main_layout.Rows.Add(null); // ScaleHeight=true
      return m_main_layout;
    }

    /// <summary>
    /// Static and keyed by editor panel type, so expanded states are shared across every StylePanel
    /// instance for the life of the process.
    /// </summary>
    static readonly Dictionary<Type, bool> g_expanded_states = new Dictionary<Type, bool>();

    static bool ExpandByDefault(object panel)
    {
      return g_expanded_states.TryGetValue(panel.GetType(), out bool result) && result;
    }

    /// <summary>
    /// Only Expander children are recorded, so the tab layout saves nothing; a panel with no layout
    /// yet returns at once.
    /// </summary>
    public void SaveExpandedStates()
    {
      if (null == m_main_layout)
        return;

      foreach (Control child in m_main_layout.Controls)
        if (child is Expander exp && exp.Content?.GetType() is { } type)
          g_expanded_states[type] = exp.Expanded;
    }
  }



  class StylesListBox : ListBox
  {
    /// <summary>
    /// The private constructor means instances come only from NewListBox.
    /// </summary>
    StylesListBox()
    {
    }

    public static StylesListBox NewListBox(StylesViewModel viewModel)
    {
      var list_box = new StylesListBox
      {
        DataStore = viewModel.AnnotationStyles,
        ItemTextBinding = Binding.Delegate((StyleViewModel m) => m.Name)
      };

      list_box.SelectedValueBinding.BindDataContext((StylesViewModel m) => m.Current);
      // The selection is mirrored into SelectedObjects as an empty or one-element array.
      list_box.SelectedValueChanged += (object sender, EventArgs args) => { viewModel.SelectedObjects = list_box.SelectedValue == null ? new object[0] : new[] { list_box.SelectedValue }; };

      return list_box;
    }
  }


  /// <summary>
  /// Top-level Annotation Styles page that owns the StylesViewModel for the document and manages
  /// one child page per style on Windows.
  /// </summary>
  class StylesOptionsDialogPage : BaseOptionsDialogPage
  {
    /// <summary>
    /// Created on the first GetWindowsStylePanel call and then shared by every child page.
    /// </summary>
    WindowsStylePanel m_style_panel = null;


    internal StylesOptionsDialogPage(RhinoDoc doc) : base("Annotation Styles")
    {
      var stylesViewModel = new StylesViewModel(doc.RuntimeSerialNumber);
      DataContext = stylesViewModel;

      // Off Windows no child pages are added; the main panel handles all styles itself.
      if (!HostUtils.RunningOnWindows)
      {
        return;
      }

      foreach (var style_model in stylesViewModel.AnnotationStyles)
      {
        StyleOptionsDialogPage.AddStylePage(this, stylesViewModel, style_model);
      }

      // Each newly created style gets its own child page.
      stylesViewModel.NewStyleCreated += (object? sender, EventArgs args) =>
      {
        if (sender is StyleViewModel styleModel)
          StyleOptionsDialogPage.AddStylePage(this, this.StylesViewModel, styleModel);
      };

      stylesViewModel.NameChanged += (object? sender, EventArgs args) => { PageFromViewModel(sender as StyleViewModel)?.SetEnglishPageTitle((sender as StyleViewModel)?.Name); };
      stylesViewModel.EditPage += (object? sender, EventArgs args) => { PageFromViewModel(sender as StyleViewModel)?.MakeActivePage(); };

      // The sender carries the list of deleted view models; any other sender type is ignored.
      stylesViewModel.StylesViewModelDeleted += (object? sender, EventArgs args) =>
      {
        if (!(sender is List<StyleViewModel> dim_style_view_models))
          return;

        foreach (var style_model in dim_style_view_models)
          PageFromViewModel(style_model)?.RemovePage();
      };
    }


    /// <summary>
    /// Selects the style with a matching Id; with no match the selection stays unchanged.
    /// </summary>
    internal void MacPropertiesForStyleId(Guid id)
    {
      foreach (var model in StylesViewModel.AnnotationStyles)
      {
        if (model.Id != id)
          continue;

        StylesViewModel.SelectedObjects = new[] { model };
        return;
      }
    }

    internal WindowsStylePanel GetWindowsStylePanel(StyleOptionsDialogPage stylePage)
    {
      // Returns null on macOS; on other hosts it creates the panel once and then returns the
      // cached one.
      return !HostUtils.RunningOnOSX ? m_style_panel ?? (m_style_panel = new WindowsStylePanel(this, StylesViewModel, stylePage.ViewModel)) : null;
    }

    StylesViewModel StylesViewModel => DataContext as StylesViewModel;

    /// <summary>
    /// Returns the first child page whose ViewModel is the given instance, or null if none matches.
    /// </summary>
    StyleOptionsDialogPage PageFromViewModel(StyleViewModel style) => 
      Children.Where(child => (child as StyleOptionsDialogPage)?.ViewModel == style).Select(child => child as StyleOptionsDialogPage).FirstOrDefault();

    protected override Panel NewEtoPanel()
    {
      return !HostUtils.RunningOnWindows ? new MacMainPanel(StylesViewModel) : (Panel)new WindowsMainPanel(StylesViewModel);
    }

    public override string LocalPageTitle => Localization.LocalizeString("Annotation Styles", this, 496);

    public override bool OnActivate(bool active)
    {
      StylesViewModel?.OnActivate(active);
      return true;
    }

    public override bool OnApply()
    {
      StylesViewModel?.OnApply();
      return true;
    }
  }


  [CommandStyle(Style.Hidden)]
  public class TestAddDimStyle : Rhino.Commands.Command
  {
    public override string EnglishName => "TestAddDimStyle";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // Add returns the new style's index; a negative index is reported as failure.
      var dim_style_index = doc.DimStyles.Add(doc.DimStyles.GetUnusedStyleName());
      if (dim_style_index < 0)
        return Result.Failure;

      doc.DimStyles.SetCurrent(dim_style_index, false);
      return Result.Success;
    }
  }
}
