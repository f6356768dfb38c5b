using System;
using System.Drawing;
using Rhino;
using Rhino.Display;
using Rhino.UI;

namespace Commands.Commands.ViewCaptureCommand
{
  /// <summary>
  /// The view capture settings: which view, the size in the chosen unit (pixels, or inches,
  /// millimetres or centimetres at the dpi), what is drawn and the file extension. Width and
  /// Height are in the model's unit; changing the unit converts them, so the pixel size stays.
  /// </summary>
  class ViewCaptureProperties : ViewModel
  {
    public static readonly string[] localized_units =
    {
      Localization.LocalizeCommandOptionValue("Pixels", 1125),
      Localization.LocalizeCommandOptionValue("Inches", 1126),
      Localization.LocalizeCommandOptionValue("Millimeters", 1127),
      Localization.LocalizeCommandOptionValue("Centimeters", 1128)
    };

    RhinoView[] m_views = new RhinoView[0];
    int m_view_index;
    Resolutions m_resolution_source = Resolutions.ViewportSize;
    SizeUnit m_unit = SizeUnit.Pixels;
    double m_width = 800;
    double m_height = 600;
    double m_dpi = 300;
    double m_resolution_scale = 1;
    bool m_lock_aspect_ratio = true;
    bool m_draw_grid;
    bool m_draw_axes;
    bool m_draw_grid_axes;
    bool m_scale_dpi;
    bool m_transparent;
    int m_passes = 1;

    /// <summary>
    /// The stored settings, over the views to capture (the active view first, which is where
    /// ViewIndex starts).
    /// </summary>
    public static ViewCaptureProperties FromSettings(PersistentSettings settings, RhinoView[] views)
    {
      return new ViewCaptureProperties
      {
        m_views = views ?? new RhinoView[0],
        m_resolution_source = settings.GetEnumValue("ResolutionSource", Resolutions.ViewportSize),
        m_unit = settings.GetEnumValue("Unit", SizeUnit.Pixels),
        m_width = settings.GetDouble("Width", 800),
        m_height = settings.GetDouble("Height", 600),
        m_dpi = settings.GetDouble("Dpi", 300),
        m_resolution_scale = settings.GetDouble("ResolutionScale", 1),
        m_lock_aspect_ratio = settings.GetBool("LockAspectRatio", true),
        m_draw_grid = settings.GetBool("DrawGrid", false),
        m_draw_axes = settings.GetBool("DrawAxes", false),
        m_draw_grid_axes = settings.GetBool("DrawGridAxes", false),
        m_scale_dpi = settings.GetBool("ScaleDpi", false),
        m_transparent = settings.GetBool("Transparent", false),
        m_passes = settings.GetInteger("Passes", 1),
        Extension = settings.GetString("Extension", "png")
      };
    }

    public void SaveToSettings(PersistentSettings settings)
    {
      settings.SetEnumValue("ResolutionSource", ResolutionSource);
      settings.SetEnumValue("Unit", Unit);
      settings.SetDouble("Width", Width);
      settings.SetDouble("Height", Height);
      settings.SetDouble("Dpi", Dpi);
      settings.SetDouble("ResolutionScale", ResolutionScale);
      settings.SetBool("LockAspectRatio", LockAspectRatio);
      settings.SetBool("DrawGrid", DrawGrid);
      settings.SetBool("DrawAxes", DrawAxes);
      settings.SetBool("DrawGridAxes", DrawGridAxes);
      settings.SetBool("ScaleDpi", ScaleDpi);
      settings.SetBool("Transparent", Transparent);
      settings.SetInteger("Passes", Passes);
      settings.SetString("Extension", Extension);
    }

    /// <summary>Set while the dialog shows: a new view then gives its size when the size follows the viewport.</summary>
    public bool Update { get; set; }

    public string Extension { get; set; }

    public string[] ViewNames => Array.ConvertAll(m_views, v => v.ActiveViewport.Name);

    public int ViewIndex
    {
      get => m_view_index;
      set
      {
        if (SetProperty(value, ref m_view_index) && Update && ResolutionSource == Resolutions.ViewportSize)
          SetPixelSize(m_views[value].ActiveViewport.Size);
      }
    }

    /// <summary>
    /// Viewport takes the chosen view's size, a named resolution (R640X480…) its pixels, Custom
    /// keeps the size.
    /// </summary>
    public Resolutions ResolutionSource
    {
      get => m_resolution_source;
      set
      {
        if (m_resolution_source == value)
          return;
        m_resolution_source = value;
        if (value == Resolutions.ViewportSize && m_view_index < m_views.Length)
          SetPixelSize(m_views[m_view_index].ActiveViewport.Size);
        else if (value != Resolutions.Custom)
        {
          var wh = value.ToString().Substring(1).Split('X');
          SetPixelSize(new Size(int.Parse(wh[0]), int.Parse(wh[1])));
        }
        RaisePropertyChanged();
      }
    }

    public SizeUnit Unit
    {
      get => m_unit;
      set
      {
        var pixels = ConvertToPixels();
        if (SetProperty(value, ref m_unit))
          SetPixelSize(pixels);
      }
    }

    public double Width
    {
      get => m_width;
      set => SetProperty(value, ref m_width);
    }

    public double Height
    {
      get => m_height;
      set => SetProperty(value, ref m_height);
    }

    public double Dpi
    {
      get => m_dpi;
      set => SetProperty(value, ref m_dpi);
    }

    /// <summary>Pixel captures are this many times the size.</summary>
    public double ResolutionScale
    {
      get => m_resolution_scale;
      set => SetProperty(value, ref m_resolution_scale);
    }

    public bool LockAspectRatio
    {
      get => m_lock_aspect_ratio;
      set => SetProperty(value, ref m_lock_aspect_ratio);
    }

    public bool DrawGrid
    {
      get => m_draw_grid;
      set => SetProperty(value, ref m_draw_grid);
    }

    public bool DrawAxes
    {
      get => m_draw_axes;
      set => SetProperty(value, ref m_draw_axes);
    }

    public bool DrawGridAxes
    {
      get => m_draw_grid_axes;
      set => SetProperty(value, ref m_draw_grid_axes);
    }

    public bool ScaleDpi
    {
      get => m_scale_dpi;
      set => SetProperty(value, ref m_scale_dpi);
    }

    public bool Transparent
    {
      get => m_transparent;
      set => SetProperty(value, ref m_transparent);
    }

    public int Passes
    {
      get => m_passes;
      set => SetProperty(value, ref m_passes);
    }

    /// <summary>Inches per unit of the size; pixels have none.</summary>
    double InchesPerUnit
    {
      get
      {
        switch (Unit)
        {
          case SizeUnit.Inches: return 1.0;
          case SizeUnit.Millimeters: return 1.0 / 25.4;
          case SizeUnit.Centimeters: return 1.0 / 2.54;
          default: return 0.0;
        }
      }
    }

    /// <summary>
    /// The capture's size in pixels: the size times the scale for pixels, else the size in
    /// inches times the dpi. For example 254 mm at 100 dpi gives 1000 pixels.
    /// </summary>
    public Size ConvertToPixels()
    {
      var factor = Unit == SizeUnit.Pixels ? ResolutionScale : InchesPerUnit * Dpi;
      return new Size((int)Math.Round(Width * factor), (int)Math.Round(Height * factor));
    }

    /// <summary>Width and height in the model's unit for a size in pixels (at scale 1 or the dpi).</summary>
    void SetPixelSize(Size pixels)
    {
      var factor = Unit == SizeUnit.Pixels || Dpi <= 0 ? 1.0 : 1.0 / (InchesPerUnit * Dpi);
      Width = pixels.Width * factor;
      Height = pixels.Height * factor;
    }
  }
}
