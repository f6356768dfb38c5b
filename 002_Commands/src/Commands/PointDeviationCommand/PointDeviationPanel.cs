/*
 * Builds a docked Rhino panel for the point-deviation tool. It holds a column of color swatches
 * with distance edits, hair and update options, an Apply button and read-only statistics, all
 * bound one way to a PointDeviationViewModel stored in the document's runtime data. Edits reach
 * the view model only through UpdateValues, either on each finished edit while auto update is
 * checked or when Apply is clicked. A Start/End button switches between running the
 * _PointDeviation command and finishing it. SetMode keeps the caption, the view model's Enabled
 * flag and its reset state in step.
 */
using System;
using System.Runtime.InteropServices;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.UI;
using Rhino.UI.Controls;

namespace Commands.Commands.PointDeviationCommand
{
  [Guid("717D8D14-8A49-4720-A71C-986BA8224671")]
  public class PointDeviationPanel : Panel, IPanel, IHelp
  {
    /// <summary>
    /// Reads the Guid attribute above, so changing that attribute changes the id Rhino uses for
    /// this panel.
    /// </summary>
    public static Guid PanelId => typeof(PointDeviationPanel).GUID;
    /// <summary>
    /// Set true at the top of every OnPushButton call, so by the time the End branch passes
    /// !m_button_pushed to Finish, that argument is false.
    /// </summary>
    bool m_button_pushed;
    private readonly Button m_button;

    /// <summary>
    /// Looks up the panel instance Rhino holds for the given document rather than creating a new
    /// one.
    /// </summary>
    public static PointDeviationPanel FromDocument(uint documentSerialNumber)
    {
      return Panels.GetPanel<PointDeviationPanel>(documentSerialNumber);
    }

    private RhinoLayout.SpacingType SpacingType => RhinoLayout.SpacingType.Default;
    private Size LayoutSpacing => RhinoLayout.Spacing(SpacingType);
    Button m_apply_button;
    CheckBox m_auto_update;
    /// <summary>
    /// True while the main button reads Start; SetButtonText is the one place that writes it, and
    /// OnPushButton branches on it.
    /// </summary>
    bool m_start_button = true;

    public PointDeviationPanel(uint documentRuntimeSerialNumber)
    {
      RhinoDoc doc = RhinoDoc.FromRuntimeSerialNumber(documentRuntimeSerialNumber);
      // The factory runs only when the document has no stored value for this type, so reopening
      // the panel reuses the same view model; an unknown serial number leaves view_model null and
      // the bindings without a context.
      var view_model = doc?.RuntimeData.GetValue(typeof(PointDeviationViewModel),
        rhino_doc => new PointDeviationViewModel(rhino_doc.RuntimeSerialNumber));
      DataContext = view_model;

      m_button_pushed = false;

      var distances = new TableLayout();
      // Zero vertical spacing lets the swatches in successive rows touch and read as one
      // continuous color bar, with the drawn lines marking the band edges.
      distances.Spacing = new Size(LayoutSpacing.Width, 0);
      distances.Rows.Add(IgnoreRow());
      distances.Rows.Add(BadRow());
      distances.Rows.Add(MiddleRow());
      distances.Rows.Add(GoodRow());
      distances.Rows.Add(OnSurfaceRow());
      distances.Rows.Add(DrawbleSeparatorRow());
      distances.Rows.Add(ProximityAngle());
      distances.Rows.Add(DrawbleSeparatorRow());
      distances.Rows.Add(HairScale());

      var miscTable = new RhinoNestedTableLayout(SpacingType)
      {
        Rows =
        {
          new Label {Text = ""},
          DisplayHair(),
          MakePermanentHairs(),
          AutoUpdate(),
          new Label { Text = "" },
          new RhinoNestedTableLayout(SpacingType)
          {
            Rows =
            {
              new TableRow(null, ApplyButton())
            }
          }
        }
      };

      var panel_table_layout = new RhinoNestedStackLayout(SpacingType)
      {
        Items =
        {
          new RhinoNestedTableLayout(SpacingType)
          {
            Rows =
            {
              distances,
              miscTable
            }
          },
          RhinoLayout.NewLabelSeparator(Localization.LocalizeString("Statistics", 260)),
          Statistics(),
          null
        }
      };

      // Everything above the main button is enabled only while the view model's Enabled is true,
      // which SetMode sets to !start.
      panel_table_layout.BindDataContext(c => c.Enabled, (PointDeviationViewModel m) => m.Enabled, DualBindingMode.OneWay);

      // With no points yet the settings start disabled and the button reads Start; for example
      // PointCount 0 gives Enabled false and SetButtonText(true), while PointCount 5 gives Enabled
      // true and End.
      var point_count = view_model?.PointCount ?? 0;
      if (null != view_model)
        view_model.Enabled = point_count > 0;
      m_button = new Button();

      SetButtonText(point_count < 1);
      m_button.Click += delegate
      {
        OnPushButton();
      };

      var column = new RhinoScrollableDialogPanel(RhinoLayout.PaddingType.Default)
      {
        Content = panel_table_layout
      };

      var button_table_layout = new RhinoNestedTableLayout(SpacingType)
      {
        Rows =
        {
          new TableRow(null, m_button)
        }
      };

      var panel = new RhinoPanelTableLayout()
      {
        Rows =
        {
          new Label
          {
            Text = Localization.LocalizeString("All measurements are in file units", 270),
            TextAlignment = TextAlignment.Left
          },
          new TableRow(column) { ScaleHeight = true },
          button_table_layout
        }
      };

      Content = panel;
    }

    void SetButtonText(bool start)
    {
      // Keeps the caption and m_start_button together so the next click takes the matching branch
      // in OnPushButton.
      m_button.Text = start ? Localization.LocalizeString("Start", 254) : Localization.LocalizeString("End", 269);
      m_start_button = start;
    }

    public void PanelShown(uint documentSerialNumber, ShowPanelReason reason)
    {
    }

    public void PanelHidden(uint documentSerialNumber, ShowPanelReason reason)
    {
    }

    /// <summary>
    /// Closing the panel finishes the session and then returns to start mode, which also disables
    /// the settings and resets the view model.
    /// </summary>
    public void PanelClosing(uint documentSerialNumber, bool onCloseDocument)
    {
      if (!(DataContext is PointDeviationViewModel view_model)) return;
      view_model.Finish(onCloseDocument, "PanelClosing");
      SetMode(true, true);
    }

    private TableRow DrawbleSeparatorRow()
    {
      // Three empty labels give a blank spacer row that still lines up with the swatch, label and
      // editor columns.
      return NewDrawbleTableRow(new Label(), new Label(), new Label());
    }

    private TableRow NewDrawbleTableRow(Control drawable, string text, Control control)
    {
      return NewDrawbleTableRow(drawable, new Label { Text = text }, control);
    }

    private TableRow NewDrawbleTableRow(Control drawable, Control control1, Control control2)
    {
      // The null fills the second column as an empty cell between the swatch and its label.
      return new TableRow(drawable, null, control1, control2);
    }

    /// <summary>
    /// Swatch that paints its left half in FillColor and can draw lines on its right half; clicking
    /// the left half opens a color dialog that writes, by reflection, to the view model property
    /// named in the constructor.
    /// </summary>
    sealed class ColorDrawable : Drawable, System.ComponentModel.INotifyPropertyChanged
    {
      static int ColorBarHeight => 30;
      static int ColorBarWidth => 20;

      readonly string m_property_name;
      ColorDialog m_color_dialog;
      public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

      void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
      {
        PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
      }

      Color m_fill_color;
      bool m_top_line;
      bool m_bottom_line;
      public ColorDrawable(string propertyName)
      {
        m_property_name = propertyName;
        Size = new Size(ColorBarWidth, ColorBarHeight);
        ToolTip = Localization.LocalizeString("Click to change the color", 540);
      }

      protected override void OnPaint(PaintEventArgs e)
      {
        base.OnPaint(e);
        // With the default 20 by 30 size the fill covers x 0 to 10, lines run from x 12 to 19, and
        // the bottom line sits at y 29.
        var x_center = (float)(Width / 2d);
        e.Graphics.FillRectangle(FillColor, 0, 0, x_center, Height);

        int height_pos = Height - 1;

        x_center += 2f;
        if (DrawTopLine)
          e.Graphics.DrawLine(Pens.Black, x_center, 0, Width-1, 0);
        if (DrawBottomLine)
          e.Graphics.DrawLine(Pens.Black, x_center, height_pos, Width-1, height_pos);
      }

      protected override void OnMouseDown(MouseEventArgs e)
      {
        // Only a primary click on the left half (x at most 10 for width 20) with a property name
        // opens the dialog; other clicks go to the base handler.
        if (e.Buttons == MouseButtons.Primary
            && (e.Location.X <= Width*.5 && !string.IsNullOrEmpty(m_property_name)))
        {
          System.Reflection.PropertyInfo property = typeof(PointDeviationViewModel).GetProperty(m_property_name);
          // A name that is not a PointDeviationViewModel property leaves the click unhandled.
          if (property == null)
          {
            base.OnMouseDown(e);
            return;
          }

          e.Handled = true;
          System.Reflection.MethodInfo getMethod = property.GetGetMethod();
          System.Reflection.MethodInfo setMethod = property.GetSetMethod();
          // The dialog opens with the view model's current color, and each ColorChanged writes
          // straight back, so the swatch updates through its FillColor binding while the dialog is
          // still open.
          m_color_dialog = new ColorDialog { Color = (Color)getMethod.Invoke(DataContext, null) };
          m_color_dialog.ColorChanged += (_, __) =>
          {
            setMethod.Invoke(DataContext, new object[] {m_color_dialog.Color});
          };
          m_color_dialog.ShowDialog(null);
        }
        else
          base.OnMouseDown(e);
      }

      public Color FillColor
      {
        get { return m_fill_color; }
        set
        {
          // Equal values return early, so re-binding the same color neither repaints nor raises
          // PropertyChanged.
          if (m_fill_color == value) return;
          m_fill_color = value;
          Invalidate();
          OnPropertyChanged();
        }
      }

      public bool DrawTopLine
      {
        private get { return m_top_line; }
        set
        {
          if (m_top_line == value) return;
          m_top_line = value;
          Invalidate();
          OnPropertyChanged();
        }
      }

      public bool DrawBottomLine
      {
        private get { return m_bottom_line; }
        set
        {
          if (m_bottom_line == value) return;
          m_bottom_line = value;
          Invalidate();
          OnPropertyChanged();
        }
      }
    }

    ColorDrawable NewColorDrawable(string propertyName, bool topLine, bool bottomLine)
    {
      var drawable = new ColorDrawable(propertyName)
      {
        DrawTopLine = topLine,
        DrawBottomLine = bottomLine
      };
      // The same property name drives both this one-way display binding and the reflection write
      // in OnMouseDown.
      drawable.BindDataContext(Binding.Property<Color>("FillColor"), Binding.Property<Color>(propertyName), DualBindingMode.OneWay);
      return drawable;
    }

    private TableRow OnSurfaceRow()
    {
      return NewDrawbleTableRow(NewColorDrawable("OnSurfaceColor", false, true),
        Localization.LocalizeString("On Surface  ", 268),
        new Label());
    }

    private TableRow GoodRow()
    {
      return NewDrawbleTableRow(NewColorDrawable("GoodColor", false, true), //GoodColor
        Localization.LocalizeString("Good point: ", 267), //Good point: 
        PointDeviationNumericEditWithUnitParsing("GoodDistance"));
    }

    private TableRow MiddleRow()
    {
      return NewDrawbleTableRow(NewColorDrawable("MiddleColor", false, true), //MiddleColor
        "",
        new Label());
    }

    private TableRow BadRow()
    {
      return NewDrawbleTableRow(NewColorDrawable("BadColor", false, true), //BadColor
        Localization.LocalizeString("Bad point: ", 266), //Bad point: 
        PointDeviationNumericEditWithUnitParsing("BadDistance")); //BadDistance
    }

    private TableRow IgnoreRow()
    {
      // The Ignore row is the only one with a top line, closing the top of the stacked bar; every
      // other swatch draws only its bottom line.
      return NewDrawbleTableRow(NewColorDrawable("IgnoreColor", true, true), //IgnoreColor
        Localization.LocalizeString("Ignore: ", 265), //Ignore:
        PointDeviationNumericEditWithUnitParsing("IgnoreDistance")); //IgnoreDistance
    }

    private NumericUpDownWithUnitParsing PointDeviationNumericEditWithUnitParsing(string propertyName)
    {
      // Plain entry with no stepper; its value is shown from the bound property, and a finished
      // text edit triggers UpdateViewModel, which applies values only when auto update is checked.
      var num_edit = new NumericUpDownWithUnitParsing(true)
      {
        ShowStepper = false,
        Width = RhinoLayout.FixedWidth(RhinoLayout.WidthControlType.Default),
        MaximumDecimalPlaces = 10
      };
      num_edit.TextChangingDone += (sender, e) =>
      {
        UpdateViewModel();
      };
      num_edit.BindDataContext(Binding.Property<double>("Value"), Binding.Property<double>(propertyName), DualBindingMode.OneWay);
      return num_edit;
    }

    /// <summary>
    /// Stepper variant with step 1; it has no binding of its own, so callers bind ValueBinding, and
    /// typing, stepping and value changes all route through UpdateViewModel.
    /// </summary>
    private NumericUpDownWithUnitParsing PointDeviationNumericUpDownWithUnitParsing()
    {
      var num_edit = new NumericUpDownWithUnitParsing(true)
      {
        Increment = 1,
        Width = RhinoLayout.FixedWidth(RhinoLayout.WidthControlType.Default),
        MaximumDecimalPlaces = 10
      };
      num_edit.TextChangingDone += (sender, args) =>
      {
        UpdateViewModel();
      };
      num_edit.ValueChanged += (sender, args) =>
      {
        UpdateViewModel();
      };
      num_edit.SteppingDone += (sender, args) =>
      {
        UpdateViewModel();
      };
      return num_edit;
    }

    private Label NewStatValueLabel(string propertyName)
    {
      var label = RhinoLayout.NewLabel("");
      label.TextAlignment = TextAlignment.Left;
      // Statistic values come as ready-formatted strings from the view model and are only
      // displayed here.
      label.BindDataContext(Binding.Property<string>("Text"), Binding.Property<string>(propertyName), DualBindingMode.OneWay);
      return label;
    }

    private static TableRow NewStatisticsRow(string labelText, Label label)
    {
      // The trailing null leaves an empty last cell beside the value.
      return new TableRow(RhinoLayout.NewLabel(labelText), label, null);
    }

    private TableLayout Statistics()
    {
      return new RhinoIndentedTableLayout(SpacingType)
      {
        Rows =
        {
          NewStatisticsRow(Localization.LocalizeString("Point count:", 261), NewStatValueLabel("PointCountString")),
          NewStatisticsRow(Localization.LocalizeString("Mean distance:", 262), NewStatValueLabel("MeanDistanceString")),
          NewStatisticsRow(Localization.LocalizeString("Median distance:", 263), NewStatValueLabel("MedianDistanceString")),
          NewStatisticsRow(Localization.LocalizeString("Standard deviation:", 264), NewStatValueLabel("StandardDeviationString")),
        }
      };
    }

    private TableRow ProximityAngle()
    {
      var num_edit = PointDeviationNumericUpDownWithUnitParsing();
      num_edit.ValueBinding.BindDataContext((PointDeviationViewModel m) => m.ProximityAngle, DualBindingMode.OneWay);
      return NewDrawbleTableRow(new Label(), Localization.LocalizeString("Proximity angle:", 258), //Proximity angle: 
        num_edit);
    }

    private TableRow HairScale()
    {
      var num_edit = PointDeviationNumericUpDownWithUnitParsing();
      num_edit.ValueBinding.BindDataContext((PointDeviationViewModel m) => m.HairScale, DualBindingMode.OneWay);
      return NewDrawbleTableRow(new Label(), Localization.LocalizeString("Hair scale:", 259), num_edit);
    }

    private CheckBox DisplayHair()
    {
      var display_hair = new CheckBox {Text = Localization.LocalizeString("Display hair", 255)}; 
      display_hair.CheckedBinding.BindDataContext((PointDeviationViewModel m) => m.ShowHair, DualBindingMode.OneWay);
      return display_hair;
    }

    private CheckBox MakePermanentHairs()
    {
      var permanent_hairs = new CheckBox {Text = Localization.LocalizeString("Make hair permanent", 256)}; 
      permanent_hairs.CheckedBinding.BindDataContext((PointDeviationViewModel m) => m.CreateLines, DualBindingMode.OneWay);
      return permanent_hairs;
    }

    private CheckBox AutoUpdate()
    {
      // Kept in a field so UpdateViewModel and OnAutoUpdate can read its state after construction.
      m_auto_update = new CheckBox{Text = Localization.LocalizeString("Automatically apply changes", 1553)};
      m_auto_update.CheckedBinding.BindDataContext((PointDeviationViewModel m) => m.AutoUpdate, DualBindingMode.OneWay);
      m_auto_update.CheckedChanged += (sender, e) =>
      {
        OnAutoUpdate();
      };
      return m_auto_update;
    }

    private Button ApplyButton()
    {
      m_apply_button = new Button{Text = Localization.LocalizeString("Apply", 1554)};
      m_apply_button.Click += (sender, e) =>
      {
        OnApply();
      };
      return m_apply_button;
    }

    /// <summary>
    /// start true shows Start, disables the settings and resets the view model; start false shows
    /// End and enables them. The repaint happens only when asked for and when the panel is visible.
    /// </summary>
    public void SetMode(bool start, bool shouldInvalidate)
    {
      SetButtonText(start);

      var view_model = DataContext as PointDeviationViewModel;
      if (null != view_model)
        view_model.Enabled = !start;

      if (start)
        view_model?.Reset();

      if (shouldInvalidate && Visible)
        Invalidate();
    }

    void OnAutoUpdate()
    {
      // The constructor builds the checkbox before the Apply button, so a CheckedChanged raised
      // between the two finds no Apply button and returns here.
      if (m_apply_button == null || m_auto_update == null)
        return;
      // Apply is usable only while auto update is off; an indeterminate (null) state leaves the
      // button as it is.
      if (m_auto_update.Checked.HasValue)
        m_apply_button.Enabled = !m_auto_update.Checked.Value;
    }

    void PrivateUpdateViewModel()
    {
      var view_model = DataContext as PointDeviationViewModel;
      view_model?.UpdateValues();
    }

    void UpdateViewModel()
    {
      // A missing checkbox or an indeterminate state applies nothing; only an explicit check
      // applies each edit immediately.
      if (m_auto_update?.Checked == null)
        return;
      if (m_auto_update.Checked.Value)
        PrivateUpdateViewModel();
    }

    void OnApply()
    {
      // Apply always pushes the current values, regardless of the auto update setting.
      PrivateUpdateViewModel();
    }

    public void OnPushButton()
    {
      m_button_pushed = true;
      var view_model = DataContext as PointDeviationViewModel;
      if (null == view_model)
        return;

      if (m_start_button)
      {
        // Switches to End mode before running the command and goes back to Start if the command
        // does not return Success.
        SetMode(false, true);

        if (RhinoApp.ExecuteCommand(view_model.Document, "_PointDeviation") != Rhino.Commands.Result.Success)
        {
          SetMode(true, true);
        }
      }
      else
      {
        view_model.Finish(!m_button_pushed, "OnPushButton");
        // Sends Rhino's "!" cancel macro so a running command stops after the session has been
        // finished.
        RhinoApp.RunScript("!", false);
        SetMode(true, true);
      }
    }

    /// <summary>
    /// Relative help page path that Rhino resolves for this panel through IHelp.
    /// </summary>
    public string HelpUrl => "commands/pointdeviation.htm";
  }

  /// <summary>
  /// Holds a distance together with an angle as two public fields with no checks.
  /// </summary>
  class DistAnglePair
  {
    public double Dist;
    public double Angle;
  }
}
