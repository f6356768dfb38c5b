/*
 * Builds the settings panel; each control binds through the data context to a
 * ViewCaptureProperties property. The width and height steppers call KeepAspect, which sets the
 * other stepper from a stored height to width ratio. RememberAspect refreshes that ratio when the
 * data context is set and when the model reports a change to any property but Width or Height.
 * Scale is enabled only in pixels and dpi only in other units, matching which one ConvertToPixels
 * uses.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using Rhino.UI.Controls;

namespace Commands.Commands.ViewCaptureCommand
{
  /// <summary>
  /// The "View Capture Settings" dialog content, bound to a ViewCaptureProperties data context:
  /// view, resolution, size and unit, scale or dpi, and what is drawn. With the aspect ratio
  /// locked, a new width or height brings the other along.
  /// </summary>
  class ViewCapturePanel : Panel
  {
    public ViewCapturePanel()
    {
      var views = new DropDown();
      // The list shows ViewNames; picking an entry sets ViewIndex, which can reset the size to
      // that view's viewport.
      views.BindDataContext(c => c.DataStore, (ViewCaptureProperties m) => m.ViewNames);
      views.SelectedIndexBinding.BindDataContext((ViewCaptureProperties m) => m.ViewIndex);

      var resolution = new EnumDropDown<Resolutions>();
      resolution.SelectedValueBinding.BindDataContext((ViewCaptureProperties m) => m.ResolutionSource);
      var unit = new EnumDropDown<SizeUnit>();
      unit.SelectedValueBinding.BindDataContext((ViewCaptureProperties m) => m.Unit);

      var width = new NumericStepper { MinValue = 0.01, DecimalPlaces = 2 };
      width.ValueBinding.BindDataContext((ViewCaptureProperties m) => m.Width);
      var height = new NumericStepper { MinValue = 0.01, DecimalPlaces = 2 };
      height.ValueBinding.BindDataContext((ViewCaptureProperties m) => m.Height);
      // The flag gives the direction: a width change multiplies by the ratio, a height change
      // divides by it.
      width.ValueChanged += (sender, e) => KeepAspect(width, height, true);
      height.ValueChanged += (sender, e) => KeepAspect(height, width, false);
      DataContextChanged += (sender, e) =>
      {
        if (DataContext is ViewCaptureProperties model)
        {
          // Removing before adding leaves a single handler when the same model is set again.
          model.PropertyChanged -= RememberAspect;
          model.PropertyChanged += RememberAspect;
        }
        // A null argument takes the new model's ratio with no property filter.
        RememberAspect(this, null);
      };

      var scale = new NumericStepper { MinValue = 0.01, DecimalPlaces = 2, Increment = 0.5 };
      scale.ValueBinding.BindDataContext((ViewCaptureProperties m) => m.ResolutionScale);
      scale.BindDataContext(c => c.Enabled, Binding.Property((ViewCaptureProperties m) => m.Unit).Convert(u => u == SizeUnit.Pixels));
      var dpi = new NumericStepper { MinValue = 1, DecimalPlaces = 0 };
      dpi.ValueBinding.BindDataContext((ViewCaptureProperties m) => m.Dpi);
      dpi.BindDataContext(c => c.Enabled, Binding.Property((ViewCaptureProperties m) => m.Unit).Convert(u => u != SizeUnit.Pixels));

      var passes = new NumericStepper { MinValue = 1, DecimalPlaces = 0 };
      // The stepper works in doubles, so Passes is widened here and truncated back to an int on
      // the way in.
      passes.ValueBinding.BindDataContext(Binding.Property((ViewCaptureProperties m) => m.Passes).Convert(p => (double)p, v => (int)v));

      Content = new TableLayout
      {
        Padding = new Padding(8),
        Spacing = new Size(6, 6),
        Rows =
        {
          new LabelSeparator { Text = Localization.LocalizeString("View", 1129) },
          new TableRow(views),
          new LabelSeparator { Text = Localization.LocalizeString("Image size", 1130) },
          new TableRow(new Label { Text = Localization.LocalizeString("Resolution", 1131) }, resolution),
          new TableRow(new Label { Text = Localization.LocalizeString("Width", 918) }, width),
          new TableRow(new Label { Text = Localization.LocalizeString("Height", 919) }, height),
          new TableRow(new Label { Text = Localization.LocalizeString("Unit", 1121) }, unit),
          new TableRow(null, Check("Lock aspect ratio", 692, m => m.LockAspectRatio)),
          new TableRow(new Label { Text = Localization.LocalizeString("Scale", 653) }, scale),
          new TableRow(new Label { Text = Localization.LocalizeString("DPI", 654) }, dpi),
          new LabelSeparator { Text = Localization.LocalizeString("Options", 1132) },
          Check("Scale drawing", 920, m => m.ScaleDpi),
          Check("Draw grid", 921, m => m.DrawGrid),
          Check("Draw world axes", 922, m => m.DrawAxes),
          Check("Draw CPlane axes", 923, m => m.DrawGridAxes),
          Check("Transparent background", 925, m => m.Transparent),
          new TableRow(new Label { Text = Localization.LocalizeString("Number of passes", 693) }, passes),
          null
        }
      };
    }

    static CheckBox Check(string text, int id, System.Linq.Expressions.Expression<System.Func<ViewCaptureProperties, bool>> property)
    {
      var check = new CheckBox { Text = Localization.LocalizeString(text, id) };
      // CheckedBinding carries a nullable bool; an indeterminate state is stored as false.
      check.CheckedBinding.BindDataContext(Binding.Property(property).Convert(v => (bool?)v, v => v ?? false));
      return check;
    }

    double m_aspect;
    bool m_keeping_aspect;

    /// <summary>The height to width ratio the lock keeps, taken when the size is set by other means than typing it.</summary>
    void RememberAspect(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      // Typed widths and heights are skipped so the ratio stays fixed while the lock applies it; a
      // width of zero is skipped to avoid dividing by it. For example, 800 by 600 gives 0.75.
      if (DataContext is ViewCaptureProperties model && model.Width > 0 && (e == null || e.PropertyName != "Width" && e.PropertyName != "Height"))
        m_aspect = model.Height / model.Width;
    }

    /// <summary>With the ratio locked, a typed width or height brings the other along.</summary>
    void KeepAspect(NumericStepper changed, NumericStepper other, bool widthChanged)
    {
      // A ratio of zero or less means none has been taken yet, so nothing is adjusted.
      if (m_keeping_aspect || m_aspect <= 0 || !(DataContext is ViewCaptureProperties model) || !model.LockAspectRatio)
        return;
      // Setting the other stepper raises its ValueChanged, which calls back here; the flag stops
      // that call. Otherwise it would recompute the first value and rounding could drift it. For
      // example, with a ratio of 0.75 a width of 1000 gives a height of 750.
      m_keeping_aspect = true;
      other.Value = widthChanged ? changed.Value * m_aspect : changed.Value / m_aspect;
      m_keeping_aspect = false;
    }
  }
}
