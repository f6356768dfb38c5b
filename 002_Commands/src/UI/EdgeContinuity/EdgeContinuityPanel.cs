/*
 * Provides a Rhino side panel for the edge continuity analysis display. Every control is bound
 * two-way to one static view model that all panel instances share. The view model reads its
 * starting values from native getters once, when it is built. Each property setter that sees a
 * real change pushes the new value to the native side and then redraws every open document. The
 * buttons add or remove edge pairs through the same view model, and closing the panel turns the
 * analysis off.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Display;
using Rhino.PlugIns;
using Rhino.UI;
using Rhino.UI.Controls;
using System;
using System.Runtime.InteropServices;

namespace Commands.UI.EdgeContinuity
{
  /// <summary>
  /// The class GUID gives this panel type a fixed identity, which Rhino's panel registration uses
  /// to find it again across sessions.
  /// </summary>
  [Guid("F7CDA9C5-A66C-4AE6-87B5-89C24254E3B3")]
  public class EdgeContinuityPanel : Scrollable, IPanel
  {
    /// <summary>
    /// Set after the first RegisterPanel call, so later calls to Register do nothing and the type
    /// is never registered twice.
    /// </summary>
    static bool g_registered;
    /// <summary>
    /// Static, so every panel instance and every reopen of the panel share one view model. Its
    /// field initializers run when it is first created, which is when it captures the native
    /// settings.
    /// </summary>
    static EdgeContinuityViewmodel vm = new EdgeContinuityViewmodel();

    /// <summary>
    /// Must run before Rhino can show the panel. It registers the type as a system panel with a
    /// localized title and an icon.
    /// </summary>
    public static void Register()
    {
      if (!g_registered)
      {
        Panels.RegisterPanel(
          CommandsPlugIn.Instance,
          typeof(EdgeContinuityPanel),
          LOC.STR("Edge Continuity", typeof(EdgeContinuityPanel).Assembly),
          CommandsPlugIn.GetIcon("BoxEdit.ico"),
          PanelType.System);

        g_registered = true;
      }
    }

    /// <summary>
    /// Showing or hiding the panel leaves the analysis running. Only PanelClosing switches it off.
    /// </summary>
    public void PanelShown(uint documentSerialNumber, ShowPanelReason reason) { }
    public void PanelHidden(uint documentSerialNumber, ShowPanelReason reason) { }

    /// <summary>
    /// Turns the analysis off whenever the panel closes, whether or not a document is closing, and
    /// the view model then redraws all open documents.
    /// </summary>
    public void PanelClosing(uint documentSerialNumber, bool onCloseDocument)
    {
      if (vm != null)
      {
        vm.ModeOff();
      }
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    public EdgeContinuityPanel()
    {
      // The BindDataContext bindings below resolve through this DataContext. The Bind calls name
      // vm directly, so both kinds of binding reach the same object.
      DataContext = vm;

      var stdGap = new Size(5, 5);
      // A 10 by 5 size, used as the spacing between the radio items.
      var gap = new Size(10, stdGap.Width);
      var stdPadding = new Padding(stdGap.Width);
      var assembly = typeof(EdgeContinuityPanel).Assembly;

      var continuityLabel = new Label { Text = LOC.STR("Continuity", assembly) };
      var continuityRadio = new RadioButtonList()
      {
        Spacing = gap,
        Orientation = Orientation.Vertical
      };
      continuityRadio.Items.Add(LOC.STR("Distance", assembly));
      continuityRadio.Items.Add(LOC.STR("Tangency", assembly));
      continuityRadio.Items.Add(LOC.STR("Curvature", assembly));
      // The selected index is cast to VisualAnalysisMode.EdgeContinuityMode, so the order of the
      // items above decides which mode each choice selects. An index outside 0 to 2, such as -1
      // for no selection, is ignored by the Continuity setter.
      continuityRadio.SelectedIndexBinding.BindDataContext((EdgeContinuityViewmodel m) => m.Continuity, DualBindingMode.TwoWay);

      var densityLabel = new Label { Text = LOC.STR("Density", assembly) };
      // Integer steps with a floor of 2.
      var densityStepper = new NumericStepper { MinValue = 2d, MaximumDecimalPlaces = 0 };
      densityStepper.Bind(c => c.Value, vm, m => m.Density, DualBindingMode.TwoWay);

      var scaleLabel = new Label { Text = LOC.STR("Scale", assembly) };
      // Scale cannot go below zero, keeps one decimal place and steps by 1.0.
      var scaleEntry = new NumericUpDownWithUnitParsing(true)
      {
        MinValue = 0d,
        MaximumDecimalPlaces = 1,
        Increment = 1.0
      };
      scaleEntry.Bind(c => c.Value, vm, m => m.Scale, DualBindingMode.TwoWay);

      var crvToleranceLabel = new Label { Text = LOC.STR("Curvature tolerance", assembly) };
      // Each tolerance is typed in directly, with no stepper. It must be zero or more and keeps up
      // to three decimal places.
      var crvToleranceEntry = new NumericUpDownWithUnitParsing(true)
      {
        ShowStepper = false,
        MinValue = 0d,
        MaximumDecimalPlaces = 3
      };
      crvToleranceEntry.Bind(c => c.Value, vm, m => m.CurvatureTolerance, DualBindingMode.TwoWay);

      var tanToleranceLabel = new Label { Text = LOC.STR("Tangent tolerance", assembly) };
      var tanToleranceEntry = new NumericUpDownWithUnitParsing(true)
      {
        ShowStepper = false,
        MinValue = 0d,
        MaximumDecimalPlaces = 3
      };
      tanToleranceEntry.Bind(c => c.Value, vm, m => m.TangentTolerance, DualBindingMode.TwoWay);

      var distToleranceLabel = new Label { Text = LOC.STR("Distance tolerance", assembly) };
      var distToleranceEntry = new NumericUpDownWithUnitParsing(true)
      {
        ShowStepper = false,
        MinValue = 0d,
        MaximumDecimalPlaces = 3
      };
      distToleranceEntry.Bind(c => c.Value, vm, m => m.DistanceTolerance, DualBindingMode.TwoWay);

      var goodColorLabel = new Label { Text = LOC.STR("Good color", assembly) };
      var goodColorPicker = new ColorPicker();
      // The view model turns the chosen color into an ARGB integer before handing it to the native
      // side.
      goodColorPicker.BindDataContext(c => c.Value, (EdgeContinuityViewmodel m) => m.GoodColor, DualBindingMode.TwoWay);

      var badColorLabel = new Label { Text = LOC.STR("Bad color", assembly) };
      var badColorPicker = new ColorPicker();
      badColorPicker.BindDataContext(c => c.Value, (EdgeContinuityViewmodel m) => m.BadColor, DualBindingMode.TwoWay);

      var maxColorLabel = new Label { Text = LOC.STR("Max color", assembly) };
      var maxColorPicker = new ColorPicker();
      maxColorPicker.BindDataContext(c => c.Value, (EdgeContinuityViewmodel m) => m.MaxColor, DualBindingMode.TwoWay);

      // Empty labels fill the first column so the check boxes line up with the input column above
      // them.
      var addSepLbl = new LabelSeparator() { Text = LOC.STR("Labels", assembly) };
      var showDstLabel = new Label { Text = "" };
      var showDstCheck = new CheckBox { Text = LOC.STR("Show distance", assembly) };
      showDstCheck.CheckedBinding.BindDataContext((EdgeContinuityViewmodel m) => m.ShowDistance, DualBindingMode.TwoWay);

      var showTanLabel = new Label { Text = "" };
      var showTanCheck = new CheckBox { Text = LOC.STR("Show tangency", assembly) };
      showTanCheck.CheckedBinding.BindDataContext((EdgeContinuityViewmodel m) => m.ShowTangency, DualBindingMode.TwoWay);

      var showCrvLabel = new Label { Text = "" };
      var showCrvCheck = new CheckBox { Text = LOC.STR("Show curvature", assembly) };
      showCrvCheck.CheckedBinding.BindDataContext((EdgeContinuityViewmodel m) => m.ShowCurvature, DualBindingMode.TwoWay);

      var addPair = new Button { Text = LOC.STR("Add edge pair", assembly) };
      addPair.Click += Add_pair_button_Click;
      var remPair = new Button { Text = LOC.STR("Remove edge pair", assembly) };
      remPair.Click += Rem_pair_button_Click;
      var remPairs = new Button { Text = LOC.STR("Remove all edge pairs", assembly) };
      remPairs.Click += Rem_all_pairs_button_Click;

      // The null entry in the first row adds an empty cell after the radio list. The final null
      // row takes the leftover height, which keeps the rows packed at the top.
      var layout = new TableLayout { Padding = 16, Spacing = stdGap,
        Rows =
        {
          new TableRow(continuityLabel, continuityRadio, null),   // 0
          new TableRow(densityLabel, densityStepper),             // 1
          new TableRow(scaleLabel, scaleEntry),                   // 2
          new TableRow(crvToleranceLabel, crvToleranceEntry),     // 3
          new TableRow(tanToleranceLabel, tanToleranceEntry),     // 4
          new TableRow(distToleranceLabel, distToleranceEntry),   // 5
          new TableRow(goodColorLabel, goodColorPicker),          // 6
          new TableRow(badColorLabel, badColorPicker),            // 7
          new TableRow(maxColorLabel, maxColorPicker),            // 8
          new TableRow(addSepLbl),                                // 9
          new TableRow(showDstLabel, showDstCheck),               // 10
          new TableRow(showTanLabel, showTanCheck),               // 11
          new TableRow(showCrvLabel, showCrvCheck),               // 12
          new TableRow(new Label { Text = "" }),                  // 13
          new TableRow(new Label { Text = "" }, addPair),         // 14
          new TableRow(new Label { Text = "" }, remPair),         // 15
          new TableRow(new Label { Text = "" }, remPairs),        // 16
          null
        }
      };

      Content = layout;
    }

    /// <summary>
    /// Each button handler forwards to the view model, which also redraws the views.
    /// </summary>
    void Add_pair_button_Click(object sender, EventArgs e)
    {
      vm.AddEdgeContinuityPair();
    }

    void Rem_pair_button_Click(object sender, EventArgs e)
    {
      vm.RemoveEdgeContinuityPair();
    }

    void Rem_all_pairs_button_Click(object sender, EventArgs e)
    {
      vm.RemoveAllEdgeContinuityPairs();
    }

    /// <summary>
    /// Multiplies by ten on an up step and divides by ten on a down step. For example, 2 becomes 20
    /// or 0.2.
    /// </summary>
    void ScaleStep(object sender, StepperEventArgs e)
    {
      var stepper = sender as NumericUpDownWithUnitParsing;
      var next = e.Direction == StepperDirection.Up ? stepper.Value * 10d : stepper.Value / 10d;
      stepper.Value = next;
    }
  }

  // View model ******************************************************

  class EdgeContinuityViewmodel : Rhino.UI.ViewModel
  {
    /// <summary>
    /// Like every setter here, it calls the native setter and redraws only when SetProperty reports
    /// that the value changed. Setting the same value again does nothing.
    /// </summary>
    public int Density
    {
      get { return m_density; }
      set
      {
        if (SetProperty(value, ref m_density))
        {
          UnsafeNativeMethods.CRhEdgeContinuity_SetDensity(m_density);
          RedrawViews();
        }
      }
    }

    /// <summary>
    /// The range check runs before SetProperty, so an out-of-range value is neither stored nor
    /// sent. For example, setting 3 returns silently, and the getter still returns the previous
    /// mode.
    /// </summary>
    public int Continuity
    {
      get { return (int)m_continuity; }
      set
      {
        if (value < 0 || value > 2)
          return;

        if (SetProperty((VisualAnalysisMode.EdgeContinuityMode)value, ref m_continuity))
        {
          UnsafeNativeMethods.CRhEdgeContinuity_SetContinuity(m_continuity);
          RedrawViews();
        }
      }
    }

    public double Scale
    {
      get { return m_scale; }
      set
      {
        if (SetProperty(value, ref m_scale))
        {
          UnsafeNativeMethods.CRhEdgeContinuity_SetScale(m_scale);
          RedrawViews();
        }
      }
    }

    public double CurvatureTolerance
    {
      get { return m_crv_tolerance; }
      set
      {
        if (SetProperty(value, ref m_crv_tolerance))
        {
          UnsafeNativeMethods.CRhEdgeContinuity_SetCurvatureTolerance(m_crv_tolerance);
          RedrawViews();
        }
      }
    }

    public double TangentTolerance
    {
      get { return m_tan_tolerance; }
      set
      {
        if (SetProperty(value, ref m_tan_tolerance))
        {
          UnsafeNativeMethods.CRhEdgeContinuity_SetTangentTolerance(m_tan_tolerance);
          RedrawViews();
        }
      }
    }

    public double DistanceTolerance
    {
      get { return m_dist_tolerance; }
      set
      {
        if (SetProperty(value, ref m_dist_tolerance))
        {
          UnsafeNativeMethods.CRhEdgeContinuity_SetDistanceTolerance(m_dist_tolerance);
          RedrawViews();
        }
      }
    }

    /// <summary>
    /// Colors cross to the native side as packed ARGB integers through ToArgb, which mirrors the
    /// FromArgb used when the fields are initialized.
    /// </summary>
    public Eto.Drawing.Color GoodColor
    {
      get { return m_good_color; }
      set
      {
        if (SetProperty(value, ref m_good_color))
        {
          UnsafeNativeMethods.CRhEdgeContinuity_SetGoodHairColor(m_good_color.ToArgb());
          RedrawViews();
        }
      }
    }

    public Eto.Drawing.Color BadColor
    {
      get { return m_bad_color; }
      set
      {
        if (SetProperty(value, ref m_bad_color))
        {
          UnsafeNativeMethods.CRhEdgeContinuity_SetBadHairColor(m_bad_color.ToArgb());
          RedrawViews();
        }
      }
    }

    public Eto.Drawing.Color MaxColor
    {
      get { return m_max_color; }
      set
      {
        if (SetProperty(value, ref m_max_color))
        {
          UnsafeNativeMethods.CRhEdgeContinuity_SetMaxHairColor(m_max_color.ToArgb());
          RedrawViews();
        }
      }
    }

    public bool ShowDistance
    {
      get { return m_show_distance; }
      set
      {
        if (SetProperty(value, ref m_show_distance))
        {
          UnsafeNativeMethods.CRhEdgeContinuity_SetShowDistance(m_show_distance);
          RedrawViews();
        }
      }
    }

    public bool ShowTangency
    {
      get { return m_show_tangency; }
      set
      {
        if (SetProperty(value, ref m_show_tangency))
        {
          UnsafeNativeMethods.CRhEdgeContinuity_SetShowTangency(m_show_tangency);
          RedrawViews();
        }
      }
    }

    public bool ShowCurvature
    {
      get { return m_show_curvature; }
      set
      {
        if (SetProperty(value, ref m_show_curvature))
        {
          UnsafeNativeMethods.CRhEdgeContinuity_SetShowCurvature(m_show_curvature);
          RedrawViews();
        }
      }
    }

    /// <summary>
    /// Every field starts from the native side's current setting when the view model is built, so
    /// the first panel shows what the analysis already uses. Nothing in this class reads these
    /// getters again.
    /// </summary>
    VisualAnalysisMode.EdgeContinuityMode m_continuity = UnsafeNativeMethods.CRhEdgeContinuity_Continuity();
    int m_density = UnsafeNativeMethods.CRhEdgeContinuity_Density();
    double m_scale = UnsafeNativeMethods.CRhEdgeContinuity_Scale();
    double m_crv_tolerance = UnsafeNativeMethods.CRhEdgeContinuity_CurvatureTolerance();
    double m_tan_tolerance = UnsafeNativeMethods.CRhEdgeContinuity_TangentTolerance();
    double m_dist_tolerance = UnsafeNativeMethods.CRhEdgeContinuity_DistanceTolerance();
    Eto.Drawing.Color m_good_color = Eto.Drawing.Color.FromArgb(UnsafeNativeMethods.CRhEdgeContinuity_GoodHairColor());
    Eto.Drawing.Color m_bad_color = Eto.Drawing.Color.FromArgb(UnsafeNativeMethods.CRhEdgeContinuity_BadHairColor());
    Eto.Drawing.Color m_max_color = Eto.Drawing.Color.FromArgb(UnsafeNativeMethods.CRhEdgeContinuity_MaxHairColor());
    bool m_show_distance = UnsafeNativeMethods.CRhEdgeContinuity_ShowDistance();
    bool m_show_tangency = UnsafeNativeMethods.CRhEdgeContinuity_ShowTangency();
    bool m_show_curvature = UnsafeNativeMethods.CRhEdgeContinuity_ShowCurvature();

    /// <summary>
    /// The native call decides which edges form the pair. The redraw afterward makes the new pair
    /// visible in every open document.
    /// </summary>
    public void AddEdgeContinuityPair()
    {
      UnsafeNativeMethods.CRhEdgeContinuity_AddEdgeContinuityPair();
      RedrawViews();
    }

    public void RemoveEdgeContinuityPair()
    {
      UnsafeNativeMethods.CRhEdgeContinuity_RemoveEdgeContinuityPair();
      RedrawViews();
    }

    public void RemoveAllEdgeContinuityPairs()
    {
      UnsafeNativeMethods.CRhEdgeContinuity_RemoveAllEdgeContinuityPairs();
      RedrawViews();
    }

    /// <summary>
    /// Called from PanelClosing. It switches the analysis off and redraws so the overlay
    /// disappears.
    /// </summary>
    public void ModeOff()
    {
      UnsafeNativeMethods.CRhEdgeContinuity_Off();
      RedrawViews();
    }

    /// <summary>
    /// Redraws the views of every open document, not just the active one. The null-conditional
    /// operators skip any document or views collection that is null.
    /// </summary>
    void RedrawViews()
    {
      var docs = RhinoDoc.OpenDocuments();
      foreach (var doc in docs)
      {
        doc?.Views?.Redraw();
      }
    }
  }
}
