/*
 * Display conduit that draws the ribbon command's preview from geometry assigned by the caller.
 * PostDrawObjects draws the single curve, the segments and the cross sections in the feedback
 * color, and the breps as wireframes in the display mode's object color. Only DrawCurve feeds the
 * bounding box. Reset clears the stored geometry and disables the conduit, so the caller must set
 * Enabled to true again before anything new is drawn.
 */
using System;
using System.Collections.Generic;
using Rhino.Display;
using Rhino.Geometry;

namespace Commands.UI
{
  /// <summary>
  /// DisplayConduit for creating ribbon command preview.
  /// </summary>
  public class DrawOffsetPreview : DisplayConduit
  {
    private readonly Random m_rnd = new Random();
    public List<TextDot> Dots { get; } = new List<TextDot>();

    /// <summary>
    /// Reset all lists.
    /// </summary>
    public void Reset()
    {
      Dots.Clear();
      DrawSegments = null;
      DrawCurve = null;
      DrawBreps = null;
      DrawCrossSections = null;
      DrawPoints = null;
      // After a reset, newly assigned geometry stays hidden until Enabled is set to true.
      Enabled = false;
    }

    /// <summary>
    /// Draw curve segments.
    /// </summary>
    public Curve[] DrawSegments { private get; set; }

    /// <summary>
    /// Draw single curve.
    /// </summary>
    public Curve DrawCurve { private get; set; }

    /// <summary>
    /// Draw breps.
    /// </summary>
    public Brep[] DrawBreps { private get; set; }

    /// <summary>
    /// Draw cross sections.
    /// </summary>
    public Curve[] DrawCrossSections { private get; set; }

    /// <summary>
    /// Draw points.
    /// </summary>
    private Point3d[] DrawPoints { get; set; }

    /// <summary>
    /// Calculate bounding box for preview curve.
    /// </summary>
    protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
    {
      // Only DrawCurve is added to the box, so the viewport's extents take no account of segments,
      // breps or cross sections that lie outside the curve.
      base.CalculateBoundingBox(e);

      if (DrawCurve == null)
        return;

      var bbox = DrawCurve.GetBoundingBox(true);
      // An invalid box, for example from a degenerate curve, is skipped rather than added.
      if (bbox.IsValid)
        e.IncludeBoundingBox(bbox);
    }

    /// <summary>
    /// Main drawing method.
    /// </summary>
    protected override void PostDrawObjects(DrawEventArgs e)
    {
      // Any exception thrown while drawing is written to the command line, so a failure in one
      // frame does not escape the draw pass.
      try
      {
        base.PostDrawObjects(e);

        // Curves of zero length are skipped here and in the segment and cross section loops.
        if (DrawCurve != null && DrawCurve.GetLength() > 0)
        {
          e.Display.DrawCurve(DrawCurve, Rhino.ApplicationSettings.AppearanceSettings.FeedbackColor);
        }

        if (DrawSegments != null)
        {
          foreach (var segment in DrawSegments)
          {
            if (segment.GetLength() > 0)
              e.Display.DrawCurve(segment, Rhino.ApplicationSettings.AppearanceSettings.FeedbackColor);
          }
        }

        if (DrawBreps != null)
        {
          foreach (var brep in DrawBreps)
          {
            // Breps are drawn as wires only, using the viewport display mode's object color and
            // surface edge thickness.
            e.Display.DrawBrepWires(brep,
              e.Viewport.DisplayMode.DisplayAttributes.ObjectColor,
              e.Viewport.DisplayMode.DisplayAttributes.SurfaceEdgeThickness);
          }
        }

        if (DrawCrossSections != null)
        {
          foreach (var crossSection in DrawCrossSections)
          {
            if (crossSection.GetLength() > 0)
              e.Display.DrawCurve(crossSection, Rhino.ApplicationSettings.AppearanceSettings.FeedbackColor);
          }
        }
      }
      catch (Exception ex)
      {
        Rhino.RhinoApp.WriteLine(ex.Message);
      }
    }
  }
}
