/*
 * A view model for one numeric field of a box edit panel that keeps an absolute value, the
 * control's value and a relative delta, and passes matching property changes to the parent's
 * Apply. Set is the main entry point and decides which of these values is shown.
 */
using Rhino.UI;

namespace Commands.Commands.BoxEdit
{
  class BoxEditNumericUpDownViewModel : ViewModel
  {
    readonly BoxEditViewModel m_parent;
    bool m_use_relative_value=false;
    bool m_show_alternate_text=false;
    string m_text;
    string m_alternate_text = VariesString;
    bool m_enabled = true;
    static string VariesString => Localization.LocalizeString("Varies", typeof(BoxEditNumericUpDownViewModel).Assembly, 977);
    const double UnsetValue = Rhino.RhinoMath.UnsetValue;
    public BoxEditNumericUpDownViewModel(BoxEditViewModel parent)
    {
      m_parent = parent;
      // The match ignores case and looks for "value" anywhere in the name, so a UseRelativeValue
      // change also reaches Apply, not just Value.
      PropertyChanged += (sender, e) =>
      {
        if (e.PropertyName.IndexOf("value", System.StringComparison.OrdinalIgnoreCase) >= 0)
          m_parent?.Apply(sender, e);
      };
    }

    public BoxEditViewModel Parent => m_parent;

    /// <summary>
    /// Set runs first because it clears ShowAlternateText; the "Varies" text is shown only after
    /// that.
    /// </summary>
    public void SetVaries(double value)
    {
      Set(value);
      AlternateText = VariesString;
      ShowAlternateText = true;
      PrefixText = "";
    }

    bool SetRelativeValue(double value)
    {
      var applicable = false;
      PrefixText = "";
      // A value inside float range becomes the delta with a "Δ" prefix, and ControlValue goes
      // unset; a value outside that range returns false.
      if (value >= float.MinValue && value <= float.MaxValue)
      {
        RelativeValue = value;
        ControlValue = UnsetValue;
        ShowAlternateText = false;
        PrefixText = "Δ";
        applicable = true;
      }
      return applicable;
    }

    public bool Set(double value)
    {
      ShowAlternateText = false;
      var same = false;
      if (UseRelativeValue)
      {
        same = (RelativeValue == value);
        // In relative mode an unchanged delta returns at once without raising a change.
        if (same) return true;
      }
      else
      {
        same = (ControlValue == value);
        // In absolute mode an unchanged value still raises Value, so the parent applies it again;
        // an unset value is shown as 0.
        if (same)
        {
          if (UnsetValue == value)
            Value = 0;
          RaisePropertyChanged(nameof(Value));
          return true;
        }
      }
      var applicableRelative = false;
      if (value >= float.MinValue && value <= float.MaxValue)
      {
        Value = value;
        ControlValue = value;
        RelativeValue = 0;
        PrefixText = "";
        ShowAlternateText = false;
        applicableRelative = !UseRelativeValue || SetRelativeValue(value);
      }
      else if (value == UnsetValue)
      {
        Value = 0;
        ControlValue = UnsetValue;
        applicableRelative = SetRelativeValue(0);
      }
      RaisePropertyChanged(nameof(Value));
      return applicableRelative;
    }

    public void KeyDown()
    {
      // The flag is only set here; nothing in this class clears it.
      OverrideUseRelative = true;
    }

    public bool OverrideUseRelative { get; set; }
    public double Value { get; set; }
    public double ControlValue { get; set; }
    public double RelativeValue { get; set; }
    public bool UseRelativeValue
    {
      get => m_use_relative_value;
      set => SetProperty(value, ref m_use_relative_value);
    }
    public bool ShowAlternateText
    {
      get => m_show_alternate_text;
      set => SetProperty(value, ref m_show_alternate_text);
    }
    public string Text
    {
      get => m_text;
      set => SetProperty(value, ref m_text);

    }
    public string AlternateText
    {
      get => m_alternate_text;
      set => SetProperty(value, ref m_alternate_text);

    }

    public string PrefixText { get; set; }

    public bool Enabled
    {
      get => m_enabled;
      set => SetProperty(value, ref m_enabled);
    }
  }
}
