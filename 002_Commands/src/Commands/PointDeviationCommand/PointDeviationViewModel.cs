using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Runtime;
using Rhino.UI;

namespace Commands.Commands.PointDeviationCommand
{
  /// <summary>
  /// One point deviation test per document: the points to test, the curves, surfaces, polysurfaces and
  /// meshes they are tested against, and for each point its distance to the nearest of them and the
  /// angle between that hair and the object's normal (for a curve, the curve's normal plane). A point
  /// whose angle passes the proximity angle found no square-on closest point and is not counted; the
  /// others are sorted by distance into on surface, good (up to the good distance), middle, bad (from
  /// the bad distance) and ignored (from the ignore distance), and the counted ones (all but ignored)
  /// give the statistics. Hairs run from the closest point towards the test point, scaled by the hair
  /// scale.
  /// </summary>
  class PointDeviationViewModel : ViewModel
  {
    readonly uint m_document_serial_number;
    readonly List<Point3d> m_closest_points = new List<Point3d>();
    readonly List<DistAnglePair> m_deviations = new List<DistAnglePair>();
    readonly List<HairColor> m_hair_colors = new List<HairColor>();
    readonly HairConduit m_conduit = new HairConduit();
    bool m_enabled;
    bool m_auto_update = true;
    bool m_show_hair = true;
    bool m_create_lines;
    double m_good_distance = 0.1;
    double m_bad_distance = 1.0;
    double m_ignore_distance = 10.0;
    double m_proximity_angle = 10.0;
    double m_hair_scale = 1.0;
    Color m_on_surface_color = Colors.Blue;
    Color m_good_color = Colors.Green;
    Color m_middle_color = Colors.Yellow;
    Color m_bad_color = Colors.Red;
    Color m_ignore_color = Colors.Gray;
    string m_point_count_string = "";
    string m_mean_distance_string = "";
    string m_median_distance_string = "";
    string m_standard_deviation_string = "";

    public PointDeviationViewModel(uint documentRuntimeSerialNumber)
    {
      m_document_serial_number = documentRuntimeSerialNumber;
    }

    public static PointDeviationViewModel FromDocument(RhinoDoc doc)
    {
      return doc?.RuntimeData.GetValue(typeof(PointDeviationViewModel), rhino_doc => new PointDeviationViewModel(rhino_doc.RuntimeSerialNumber));
    }

    public RhinoDoc Document => RhinoDoc.FromRuntimeSerialNumber(m_document_serial_number);

    /// <summary>The points to test.</summary>
    public List<Point3d> InputPoints { get; } = new List<Point3d>();

    /// <summary>The objects the points are tested against.</summary>
    public List<Guid> Objects { get; } = new List<Guid>();

    /// <summary>The number of points tested.</summary>
    public int PointCount => m_deviations.Count;

    public bool Enabled { get => m_enabled; set => SetProperty(value, ref m_enabled); }
    public bool AutoUpdate { get => m_auto_update; set => SetProperty(value, ref m_auto_update); }
    public bool ShowHair { get => m_show_hair; set => SetProperty(value, ref m_show_hair); }
    public bool CreateLines { get => m_create_lines; set => SetProperty(value, ref m_create_lines); }
    public double GoodDistance { get => m_good_distance; set => SetProperty(value, ref m_good_distance); }
    public double BadDistance { get => m_bad_distance; set => SetProperty(value, ref m_bad_distance); }
    public double IgnoreDistance { get => m_ignore_distance; set => SetProperty(value, ref m_ignore_distance); }
    public double ProximityAngle { get => m_proximity_angle; set => SetProperty(value, ref m_proximity_angle); }
    public double HairScale { get => m_hair_scale; set => SetProperty(value, ref m_hair_scale); }
    public Color OnSurfaceColor { get => m_on_surface_color; set => SetProperty(value, ref m_on_surface_color); }
    public Color GoodColor { get => m_good_color; set => SetProperty(value, ref m_good_color); }
    public Color MiddleColor { get => m_middle_color; set => SetProperty(value, ref m_middle_color); }
    public Color BadColor { get => m_bad_color; set => SetProperty(value, ref m_bad_color); }
    public Color IgnoreColor { get => m_ignore_color; set => SetProperty(value, ref m_ignore_color); }
    public string PointCountString { get => m_point_count_string; private set => SetProperty(value, ref m_point_count_string); }
    public string MeanDistanceString { get => m_mean_distance_string; private set => SetProperty(value, ref m_mean_distance_string); }
    public string MedianDistanceString { get => m_median_distance_string; private set => SetProperty(value, ref m_median_distance_string); }
    public string StandardDeviationString { get => m_standard_deviation_string; private set => SetProperty(value, ref m_standard_deviation_string); }

    /// <summary>Forgets the points, objects and results.</summary>
    public void Reset()
    {
      InputPoints.Clear();
      Objects.Clear();
      m_closest_points.Clear();
      m_deviations.Clear();
      Refresh();
      Apply();
    }

    /// <summary>Finds for each point the closest point on the nearest object.</summary>
    public void TestPoints()
    {
      m_closest_points.Clear();
      m_deviations.Clear();
      var doc = Document;
      var geometry = Objects.Select(id => doc?.Objects.FindId(id)?.Geometry).Where(g => g != null).ToList();
      foreach (var point in InputPoints)
      {
        var closest = Point3d.Unset;
        var deviation = new DistAnglePair { Dist = double.MaxValue };
        foreach (var g in geometry)
        {
          if (!ClosestPoint(g, point, out var on_object, out var normal, out var tangent))
            continue;
          var dist = point.DistanceTo(on_object);
          if (dist >= deviation.Dist)
            continue;
          closest = on_object;
          deviation.Dist = dist;
          var hair = point - on_object;
          // A point on the object has no hair and so no angle.
          if (dist <= RhinoMath.ZeroTolerance)
            deviation.Angle = 0;
          else if (tangent.IsValid)
            deviation.Angle = Math.Abs(90 - RhinoMath.ToDegrees(Vector3d.VectorAngle(hair, tangent)));
          else
          {
            var angle = RhinoMath.ToDegrees(Vector3d.VectorAngle(hair, normal));
            deviation.Angle = Math.Min(angle, 180 - angle);
          }
        }
        m_closest_points.Add(closest);
        m_deviations.Add(deviation);
      }
      Refresh();
    }

    /// <summary>The closest point with the normal there, or for a curve its tangent.</summary>
    static bool ClosestPoint(GeometryBase geometry, Point3d point, out Point3d closest, out Vector3d normal, out Vector3d tangent)
    {
      closest = Point3d.Unset;
      normal = Vector3d.Unset;
      tangent = Vector3d.Unset;
      switch (geometry)
      {
        case Curve curve when curve.ClosestPoint(point, out var t):
          closest = curve.PointAt(t);
          tangent = curve.TangentAt(t);
          return true;
        case Mesh mesh:
          return mesh.ClosestPoint(point, out closest, out normal, 0) >= 0;
        case Brep brep:
          return brep.ClosestPoint(point, out closest, out _, out _, out _, 0, out normal);
        case Surface surface when surface.ClosestPoint(point, out var u, out var v):
          closest = surface.PointAt(u, v);
          normal = surface.NormalAt(u, v);
          return true;
      }
      return false;
    }

    /// <summary>Takes the values shown in the document's panel, then sorts the points again.</summary>
    public void UpdateValues()
    {
      PointDeviationPanel.FromDocument(m_document_serial_number)?.UpdateBindings(BindingUpdateMode.Source);
      Refresh();
      Apply();
    }

    HairColor Classify(int index)
    {
      var deviation = m_deviations[index];
      if (!m_closest_points[index].IsValid || deviation.Angle > ProximityAngle)
        return HairColor.Unknown;
      if (deviation.Dist >= IgnoreDistance)
        return HairColor.Ignore;
      if (deviation.Dist <= (Document?.ModelAbsoluteTolerance ?? RhinoMath.ZeroTolerance))
        return HairColor.OnSurface;
      if (deviation.Dist <= GoodDistance)
        return HairColor.Good;
      return deviation.Dist >= BadDistance ? HairColor.Bad : HairColor.Middle;
    }

    Color ColorOf(HairColor hairColor)
    {
      switch (hairColor)
      {
        case HairColor.OnSurface: return OnSurfaceColor;
        case HairColor.Good: return GoodColor;
        case HairColor.Middle: return MiddleColor;
        case HairColor.Bad: return BadColor;
        default: return IgnoreColor;
      }
    }

    /// <summary>Sorts the points into colours and makes the statistics and hairs.</summary>
    void Refresh()
    {
      m_hair_colors.Clear();
      m_conduit.Points.Clear();
      m_conduit.Hairs.Clear();
      var counted = new List<double>();
      for (var i = 0; i < m_deviations.Count; i++)
      {
        var hair_color = Classify(i);
        m_hair_colors.Add(hair_color);
        if (hair_color == HairColor.Unknown || hair_color == HairColor.Ignore)
          continue;
        counted.Add(m_deviations[i].Dist);
        var color = System.Drawing.Color.FromArgb(ColorOf(hair_color).ToArgb());
        m_conduit.Points.Add(Tuple.Create(InputPoints[i], color));
        var closest = m_closest_points[i];
        m_conduit.Hairs.Add(Tuple.Create(new Line(closest, closest + (InputPoints[i] - closest) * HairScale), color));
      }
      m_conduit.ShowHair = ShowHair;

      if (counted.Count == 0)
      {
        PointCountString = MeanDistanceString = MedianDistanceString = StandardDeviationString = "";
        return;
      }
      counted.Sort();
      var mean = counted.Average();
      var half = counted.Count / 2;
      var median = counted.Count % 2 == 1 ? counted[half] : (counted[half - 1] + counted[half]) / 2;
      var deviation = Math.Sqrt(counted.Sum(d => (d - mean) * (d - mean)) / counted.Count);
      var format = "F" + (Document?.DistanceDisplayPrecision ?? 3);
      PointCountString = counted.Count.ToString(CultureInfo.InvariantCulture);
      MeanDistanceString = mean.ToString(format, CultureInfo.InvariantCulture);
      MedianDistanceString = median.ToString(format, CultureInfo.InvariantCulture);
      StandardDeviationString = deviation.ToString(format, CultureInfo.InvariantCulture);
    }

    /// <summary>Shows the results while there are any.</summary>
    public void Apply()
    {
      m_conduit.Enabled = m_deviations.Count > 0;
      Document?.Views.Redraw();
    }

    /// <summary>
    /// Ends a test: unless the document is closing, the statistics are printed and, with CreateLines,
    /// the hairs become line objects in their colours; the display goes off.
    /// </summary>
    public void Finish(bool onCloseDocument, string caller)
    {
      HostUtils.DebugString("PointDeviation finished by " + caller);
      var doc = Document;
      if (!onCloseDocument && doc != null && m_deviations.Count > 0)
      {
        RhinoApp.WriteLine("{0} {1}, {2} {3}, {4} {5}, {6} {7}",
          Localization.LocalizeString("Point count:", 261), PointCountString,
          Localization.LocalizeString("Mean distance:", 262), MeanDistanceString,
          Localization.LocalizeString("Median distance:", 263), MedianDistanceString,
          Localization.LocalizeString("Standard deviation:", 264), StandardDeviationString);
        if (CreateLines)
        {
          foreach (var hair in m_conduit.Hairs)
          {
            var attributes = doc.CreateDefaultAttributes();
            attributes.ObjectColor = hair.Item2;
            attributes.ColorSource = ObjectColorSource.ColorFromObject;
            doc.Objects.AddLine(hair.Item1, attributes);
          }
        }
      }
      m_conduit.Enabled = false;
      doc?.Views.Redraw();
    }

    /// <summary>Draws the counted points in their colours and, when shown, their hairs.</summary>
    class HairConduit : DisplayConduit
    {
      public readonly List<Tuple<Point3d, System.Drawing.Color>> Points = new List<Tuple<Point3d, System.Drawing.Color>>();
      public readonly List<Tuple<Line, System.Drawing.Color>> Hairs = new List<Tuple<Line, System.Drawing.Color>>();
      public bool ShowHair;

      protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
      {
        foreach (var hair in Hairs)
          e.IncludeBoundingBox(hair.Item1.BoundingBox);
      }

      protected override void PostDrawObjects(DrawEventArgs e)
      {
        foreach (var point in Points)
          e.Display.DrawPoint(point.Item1, point.Item2);
        if (ShowHair)
          foreach (var hair in Hairs)
            e.Display.DrawLine(hair.Item1, hair.Item2);
      }
    }
  }
}
