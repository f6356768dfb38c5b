/*
 * Holds the Make2D options as a bindable view model that loads from and saves to persistent
 * settings. FromSettings builds the model from stored values and the views passed in, the dialog
 * edits it through change-notifying properties, and SaveToSettings writes it back under the same
 * keys. Registration rectangle corners live in one dictionary keyed by setting name. Forty Point3d
 * properties read and write that dictionary by their own names, which are also the setting keys.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.UI;

namespace Commands.Commands.Make2DCommand
{
  /// <summary>
  /// The Make2D and Elevation options, kept in the command's settings between runs: layout,
  /// output properties, what is drawn, the output layer name, the view (ViewIndex into the views
  /// given, the active view first) and, per kind of view, the last registration rectangle's corners
  /// (00, 10, 11, 01 counter-clockwise from the first), so later drawings of that view line up.
  /// </summary>
  class Make2DProperties : ViewModel
  {
    /// <summary>
    /// Keyed by names such as TopRect00. A key is present only after it is loaded from settings or
    /// set through its property, and only present keys are saved.
    /// </summary>
    readonly Dictionary<string, Point3d> m_corners = new Dictionary<string, Point3d>();
    /// <summary>
    /// Kept in the order given so that ViewNames and ViewIndex index the same list. It is never
    /// null.
    /// </summary>
    RhinoView[] m_views = new RhinoView[0];
    int m_view_index;
    LayoutStyle m_layout_style = LayoutStyle.ViewProjection;
    OutputProperties m_output_properties = OutputProperties.FromInputObjects;
    bool m_create_hidden;
    bool m_show_tangents;
    bool m_create_scene_silhouette;
    bool m_create_clipping_plane_intersections;
    bool m_show_view_rectangle;
    bool m_create_group;
    bool m_register_with_previous;
    string m_layer_name = Localization.LocalizeString("Make2D", typeof(Make2DProperties).Assembly, 1323);
    Eto.Drawing.Bitmap m_preview_bitmap;

    /// <summary>The names of the rectangle corners kept in the settings.</summary>
    static readonly string[] g_corner_names = new[] { "TopRect", "FrontRect", "SideRect", "PersRect", "Pers2Rect", "NE", "NW", "SE", "SW", "OddRect" }
      .SelectMany(slot => new[] { "00", "10", "11", "01" }.Select(corner => slot + corner)).ToArray();

    /// <summary>
    /// Missing keys fall back to the field defaults, and a null views array becomes empty, so
    /// ViewNames is then empty too.
    /// </summary>
    public static Make2DProperties FromSettings(PersistentSettings settings, RhinoView[] views)
    {
      var model = new Make2DProperties
      {
        m_views = views ?? new RhinoView[0],
        m_layout_style = settings.GetEnumValue("LayoutStyle", LayoutStyle.ViewProjection),
        m_output_properties = settings.GetEnumValue("OutputProperties", OutputProperties.FromInputObjects),
        m_create_hidden = settings.GetBool("CreateHidden", false),
        m_show_tangents = settings.GetBool("ShowTangents", false),
        m_create_scene_silhouette = settings.GetBool("CreateSceneSilhouette", false),
        m_create_clipping_plane_intersections = settings.GetBool("CreateClippingPlaneIntersections", false),
        m_show_view_rectangle = settings.GetBool("ShowViewRectangle", false),
        m_create_group = settings.GetBool("CreateGroup", false),
        m_register_with_previous = settings.GetBool("RegisterWithPrevious", false),
        PersIndex = settings.GetInteger("PersIndex", 0)
      };
      // Read after the initializer so that the localized default set on the field is the fallback
      // when no name was stored.
      model.m_layer_name = settings.GetString("LayerName", model.m_layer_name);
      foreach (var name in g_corner_names)
      {
        // A missing key gives an empty string, which splits into one piece and is skipped, leaving
        // that corner absent.
        var xyz = settings.GetString(name, "").Split(',');
        // Only text of exactly three parts that each parse as invariant-culture numbers is kept,
        // so "1.5,0,-2" becomes (1.5, 0, -2). A malformed entry leaves the corner absent rather
        // than failing.
        if (xyz.Length == 3 && double.TryParse(xyz[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var x) &&
            double.TryParse(xyz[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var y) &&
            double.TryParse(xyz[2], NumberStyles.Float, CultureInfo.InvariantCulture, out var z))
          model.m_corners[name] = new Point3d(x, y, z);
      }
      return model;
    }

    /// <summary>
    /// Writes every option under the keys FromSettings reads. ViewIndex is not stored, so each new
    /// model starts at index 0, the first view given.
    /// </summary>
    public void SaveToSettings(PersistentSettings settings)
    {
      settings.SetEnumValue("LayoutStyle", LayoutStyle);
      settings.SetEnumValue("OutputProperties", OutputProperties);
      settings.SetBool("CreateHidden", CreateHidden);
      settings.SetBool("ShowTangents", ShowTangents);
      settings.SetBool("CreateSceneSilhouette", CreateSceneSilhouette);
      settings.SetBool("CreateClippingPlaneIntersections", CreateClippingPlaneIntersections);
      settings.SetBool("ShowViewRectangle", ShowViewRectangle);
      settings.SetBool("CreateGroup", CreateGroup);
      settings.SetBool("RegisterWithPrevious", RegisterWithPrevious);
      settings.SetInteger("PersIndex", PersIndex);
      settings.SetString("LayerName", LayerName);
      // Only corners present in the dictionary are written, so keys never loaded or set are left
      // untouched in the settings.
      foreach (var corner in m_corners)
        settings.SetString(corner.Key, corner.Value.ToString());
    }

    /// <summary>
    /// Built fresh on each read from the views' active viewport names, in the same order as the
    /// views.
    /// </summary>
    public string[] ViewNames => Array.ConvertAll(m_views, v => v.ActiveViewport.Name);

    public int ViewIndex
    {
      get => m_view_index;
      // There is no range check here, and the value is taken as a position in ViewNames.
      set => SetProperty(value, ref m_view_index);
    }

    public LayoutStyle LayoutStyle
    {
      get => m_layout_style;
      set
      {
        // SetProperty returns true only when the value changed, so the preview is re-announced
        // only on a real change, letting the bound image refresh.
        if (SetProperty(value, ref m_layout_style))
          RaisePropertyChanged(nameof(PreviewBitmap));
      }
    }

    public OutputProperties OutputProperties
    {
      get => m_output_properties;
      set => SetProperty(value, ref m_output_properties);
    }

    public bool CreateHidden
    {
      get => m_create_hidden;
      set => SetProperty(value, ref m_create_hidden);
    }

    public bool ShowTangents
    {
      get => m_show_tangents;
      set => SetProperty(value, ref m_show_tangents);
    }

    public bool CreateSceneSilhouette
    {
      get => m_create_scene_silhouette;
      set => SetProperty(value, ref m_create_scene_silhouette);
    }

    public bool CreateClippingPlaneIntersections
    {
      get => m_create_clipping_plane_intersections;
      set => SetProperty(value, ref m_create_clipping_plane_intersections);
    }

    public bool ShowViewRectangle
    {
      get => m_show_view_rectangle;
      set => SetProperty(value, ref m_show_view_rectangle);
    }

    public bool CreateGroup
    {
      get => m_create_group;
      set => SetProperty(value, ref m_create_group);
    }

    /// <summary>Fit the drawing to the rectangle kept from an earlier drawing of the same kind of view.</summary>
    public bool RegisterWithPrevious
    {
      get => m_register_with_previous;
      set => SetProperty(value, ref m_register_with_previous);
    }

    public string LayerName
    {
      get => m_layer_name;
      set => SetProperty(value, ref m_layer_name);
    }

    /// <summary>Which of the two perspective rectangles the next unmatched perspective takes.</summary>
    public int PersIndex { get; set; }

    /// <summary>A picture of the layout; the art is missing, so it is a blank image.</summary>
    public Eto.Drawing.Image PreviewBitmap => m_preview_bitmap ?? (m_preview_bitmap = new Eto.Drawing.Bitmap(70, 80, Eto.Drawing.PixelFormat.Format32bppRgba));

    /// <summary>
    /// CallerMemberName passes the calling property's name, so TopRect10's getter looks up the key
    /// "TopRect10". A corner never set reads as the origin without adding a key.
    /// </summary>
    Point3d Corner([CallerMemberName] string name = null) => m_corners.TryGetValue(name, out var p) ? p : Point3d.Origin;
    /// <summary>
    /// Adds or overwrites the key named for the calling property, which also marks that corner to
    /// be saved.
    /// </summary>
    void SetCorner(Point3d value, [CallerMemberName] string name = null) => m_corners[name] = value;

    /// <summary>
    /// These property names must match the entries of g_corner_names exactly, since the same string
    /// is both the dictionary key and the settings key. A renamed property would be saved under a
    /// name FromSettings never reads.
    /// </summary>
    public Point3d TopRect00 { get => Corner(); set => SetCorner(value); }
    public Point3d TopRect10 { get => Corner(); set => SetCorner(value); }
    public Point3d TopRect11 { get => Corner(); set => SetCorner(value); }
    public Point3d TopRect01 { get => Corner(); set => SetCorner(value); }
    public Point3d FrontRect00 { get => Corner(); set => SetCorner(value); }
    public Point3d FrontRect10 { get => Corner(); set => SetCorner(value); }
    public Point3d FrontRect11 { get => Corner(); set => SetCorner(value); }
    public Point3d FrontRect01 { get => Corner(); set => SetCorner(value); }
    public Point3d SideRect00 { get => Corner(); set => SetCorner(value); }
    public Point3d SideRect10 { get => Corner(); set => SetCorner(value); }
    public Point3d SideRect11 { get => Corner(); set => SetCorner(value); }
    public Point3d SideRect01 { get => Corner(); set => SetCorner(value); }
    /// <summary>
    /// The perspective corners are held in two slots, PersRect and Pers2Rect, and PersIndex chooses
    /// between them.
    /// </summary>
    public Point3d PersRect00 { get => Corner(); set => SetCorner(value); }
    public Point3d PersRect10 { get => Corner(); set => SetCorner(value); }
    public Point3d PersRect11 { get => Corner(); set => SetCorner(value); }
    public Point3d PersRect01 { get => Corner(); set => SetCorner(value); }
    public Point3d Pers2Rect00 { get => Corner(); set => SetCorner(value); }
    public Point3d Pers2Rect10 { get => Corner(); set => SetCorner(value); }
    public Point3d Pers2Rect11 { get => Corner(); set => SetCorner(value); }
    public Point3d Pers2Rect01 { get => Corner(); set => SetCorner(value); }
    public Point3d NE00 { get => Corner(); set => SetCorner(value); }
    public Point3d NE10 { get => Corner(); set => SetCorner(value); }
    public Point3d NE11 { get => Corner(); set => SetCorner(value); }
    public Point3d NE01 { get => Corner(); set => SetCorner(value); }
    public Point3d NW00 { get => Corner(); set => SetCorner(value); }
    public Point3d NW10 { get => Corner(); set => SetCorner(value); }
    public Point3d NW11 { get => Corner(); set => SetCorner(value); }
    public Point3d NW01 { get => Corner(); set => SetCorner(value); }
    public Point3d SE00 { get => Corner(); set => SetCorner(value); }
    public Point3d SE10 { get => Corner(); set => SetCorner(value); }
    public Point3d SE11 { get => Corner(); set => SetCorner(value); }
    public Point3d SE01 { get => Corner(); set => SetCorner(value); }
    public Point3d SW00 { get => Corner(); set => SetCorner(value); }
    public Point3d SW10 { get => Corner(); set => SetCorner(value); }
    public Point3d SW11 { get => Corner(); set => SetCorner(value); }
    public Point3d SW01 { get => Corner(); set => SetCorner(value); }
    /// <summary>
    /// The tenth slot completes the forty corner properties, ten slots of four, one for each
    /// generated name.
    /// </summary>
    public Point3d OddRect00 { get => Corner(); set => SetCorner(value); }
    public Point3d OddRect10 { get => Corner(); set => SetCorner(value); }
    public Point3d OddRect11 { get => Corner(); set => SetCorner(value); }
    public Point3d OddRect01 { get => Corner(); set => SetCorner(value); }
  }
}
