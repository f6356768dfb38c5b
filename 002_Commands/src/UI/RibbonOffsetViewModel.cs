/*
 * Keeps the settings of a ribbon-offset tool and rebuilds its viewport preview whenever one of
 * them changes. Most setters store the value through SetProperty and, when it actually changed,
 * rerun CreateRibbonOffset. That method offsets InputCurve with Curve.RibbonOffset and derives
 * cross-section curves from the returned parameter pairs. It can then rebuild or refit the offset
 * and re-project the sections, and, by RibbonGenerationIndex, build loft, sweep or per-strip
 * surfaces. Results are shared through OffsetCurve, CrossSectionCurves, CurveSegments and
 * SweepBreps, then handed to the DrawOffsetPreview conduit before the views redraw. Document and
 * InputCurve must be assigned before any recompute, and the conduit must be assigned for the later
 * steps.
 */
using System.Collections.Generic;
using System.Linq;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Runtime;
using Rhino.UI;

namespace Commands.UI
{
  /// <summary>
  /// Each recompute reads every current setting at once, so any property may change between runs
  /// without ordering concerns beyond Document and InputCurve being present.
  /// </summary>
  public class RibbonOffsetViewModel : ViewModel
  {
    private bool m_rebuild_curve;
    private bool m_refit_curve;
    private int m_ribbon_generation_index;

    // dialog values
    private double m_blend_radius = 1.0;
    /// <summary>
    /// Held as a double but truncated by the int cast when the offset is rebuilt, so 5.7 yields 5
    /// control points.
    /// </summary>
    private double m_control_point_count = 5;
    private bool m_do_not_rebuild = true;
    private double m_offset_distance = 1.0;
    private double m_refit_value = 0.01;
    /// <summary>
    /// Both nullable flags count as on only when exactly true; null behaves like false in
    /// CreateRibbonOffset and CreateCrossSections.
    /// </summary>
    private bool? m_show_preview = false;
    private bool? m_simple_cross_sections = true;

    /// <summary>
    /// Filled only by the split-section modes; loft and sweep clear it, and CreateRibbonOffset
    /// copies it to the conduit after a mode runs.
    /// </summary>
    public List<Curve> CurveSegments { get; set; } = new List<Curve>();
    public List<Brep> SweepBreps { get; set; } = new List<Brep>();

    public bool DoNotRebuild
    {
      get => m_do_not_rebuild;
      set
      {
        if (SetProperty(value, ref m_do_not_rebuild))
        {
          // Switching the flag off only stores it; a recompute happens only when it becomes true.
          if (!value) return;
          // Rebuild and show only one offset curve
          CreateRibbonOffset();
        }
      }
    }

    public bool RebuildCurve
    {
      get => m_rebuild_curve;
      set
      {
        if (SetProperty(value, ref m_rebuild_curve))
        {
          // Turning rebuilding off does not recompute, so the preview keeps the rebuilt curve
          // until another setting changes.
          if (!value) return;
          CreateRibbonOffset();
        }
      }
    }

    public bool RefitCurve
    {
      get => m_refit_curve;
      set
      {
        if (SetProperty(value, ref m_refit_curve))
        {
          if (!value) return;
          CreateRibbonOffset();
        }
      }
    }

    public double RefitValue
    {
      get => m_refit_value;
      // Used as the fitting tolerance of Curve.Fit, so it matters only while RefitCurve is true,
      // though each change still triggers a full recompute.
      set { if (SetProperty(value, ref m_refit_value)) CreateRibbonOffset(); }
    }

    public double ControlPointCount
    {
      get => m_control_point_count;
      set { if (SetProperty(value, ref m_control_point_count)) CreateRibbonOffset(); }
    }

    public bool ExportSegments { get; set; }

    public bool ExportCrossSections { get; set; }

    public double BlendRadius
    {
      get => m_blend_radius;
      set
      {
        if (SetProperty(value, ref m_blend_radius))
          CreateRibbonOffset();
      }
    }

    public double OffsetDistance
    {
      get => m_offset_distance;
      set
      {
        if (SetProperty(value, ref m_offset_distance))
          CreateRibbonOffset();
      }
    }

    public bool? ShowPreview
    {
      get => m_show_preview;
      set
      {
        if (SetProperty(value, ref m_show_preview))
        {
          // Turning the preview off drops surfaces without recomputing; the conduit is created if
          // missing so the clear can be applied. Curve segments and the drawn curve stay as they
          // are.
          if (value == false)
          {
            if (DrawOffsetPreviewConduit == null) DrawOffsetPreviewConduit = new DrawOffsetPreview();
            DrawOffsetPreviewConduit.DrawBreps = null;
            SweepBreps.Clear();
            Document.Views.Redraw();
            return;
          }

          // True or null recomputes; with null the curve and sections update but no surfaces are
          // built, since the mode branches require exactly true.
          CreateRibbonOffset();
        }
      }
    }

    public bool? SimpleCrossSections
    {
      get => m_simple_cross_sections;
      set { if (SetProperty(value, ref m_simple_cross_sections)) CreateRibbonOffset(); }
    }

    /// <summary>
    /// Chooses what CreateRibbonOffset builds: 0 curve and sections only, 1 loft, 2 two-rail sweep,
    /// 3 per-strip surfaces; any other value draws whatever CurveSegments and SweepBreps already
    /// hold.
    /// </summary>
    public int RibbonGenerationIndex
    {
      get => m_ribbon_generation_index;
      set
      {
        if (SetProperty(value, ref m_ribbon_generation_index))
          CreateRibbonOffset();
      }
    }

    public RhinoDoc Document { get; set; }

    /// <summary>
    /// Passed to RibbonOffset to choose the side of InputCurve the offset lies on.
    /// </summary>
    public Point3d OffsetSideLocation { private get; set; }

    public Curve InputCurve { private get; set; }

    public PersistentSettings Settings { get; set; }

    public Curve OffsetCurve { get; private set; }

    public Curve[] CrossSectionCurves { get; private set; }

    /// <summary>
    /// A zero or unset value is replaced with the world Z axis on the next recompute, and that
    /// replacement stays in the property.
    /// </summary>
    public Vector3d DirectionVector3D { private get; set; }

    public DrawOffsetPreview DrawOffsetPreviewConduit { get; set; }

    // do all the calculations to update the curve shown in the preview
    public void CreateRibbonOffset()
    {
      // Clearing first means an early return leaves an empty preview rather than the last result;
      // the two guard returns below do not redraw the views.
      if (DrawOffsetPreviewConduit != null)
        DrawOffsetPreviewConduit.Reset();

      if (InputCurve == null || !InputCurve.IsValid) return;
      // Negative distance or radius stops here without touching OffsetCurve or CrossSectionCurves,
      // so readers still see the previous values.
      if (BlendRadius < 0.0 || OffsetDistance < 0.0) return;
      if (DirectionVector3D == Vector3d.Zero || DirectionVector3D == Vector3d.Unset)
        DirectionVector3D = Vector3d.ZAxis;

      // Offset
      OffsetCurve = InputCurve.RibbonOffset(OffsetDistance, BlendRadius, OffsetSideLocation,
        DirectionVector3D, Document.ModelAbsoluteTolerance, out var offsetCurveParameters,
        out var inputCurveParameters);

      // RibbonOffset also returns parallel parameter arrays pairing positions on the offset with
      // positions on the input; sections are built from those pairs. A null offset clears surfaces
      // and sections.
      if (OffsetCurve == null)
      {
        SweepBreps.Clear();
        CrossSectionCurves = null;
        DrawOffsetPreviewConduit?.Reset();
        Document.Views.Redraw();
        return;
      }

      if (DrawOffsetPreviewConduit != null)
        DrawOffsetPreviewConduit.Enabled = true;

      if (DrawOffsetPreviewConduit != null)
        DrawOffsetPreviewConduit.DrawCrossSections = null;

      if (!OffsetCurve.IsValid)
      {
        SweepBreps.Clear();
        CrossSectionCurves = null;
        DrawOffsetPreviewConduit?.Reset();
        Document.Views.Redraw();
        return;
      }

      // Must run before rebuild or refit, because the returned parameters belong to the unmodified
      // offset curve that CreateCrossSections reads through OffsetCurve.
      var crosssectioncurves = CreateCrossSections(offsetCurveParameters, inputCurveParameters, SimpleCrossSections);

      // An empty or null result keeps the previous CrossSectionCurves.
      if (crosssectioncurves != null && crosssectioncurves.Any())
        CrossSectionCurves = crosssectioncurves;

      // Rebuild
      if (RebuildCurve)
        OffsetCurve = OffsetCurve.Rebuild((int) ControlPointCount, 3, true);

      // Refit
      if (RefitCurve)
        OffsetCurve = OffsetCurve.Fit(3, RefitValue, Document.ModelAngleToleranceRadians);

      // Rebuild and Fit can return null; the preview is then cleared and OffsetCurve is left null
      // for readers.
      if (OffsetCurve == null)
      {
        DrawOffsetPreviewConduit?.Reset();
        Document.Views.Redraw();
        return;
      }

      // This return is taken only when both curves are at once invalid and open.
      if (!OffsetCurve.IsValid && !OffsetCurve.IsClosed && !InputCurve.IsValid && !InputCurve.IsClosed)
        return;

      // Recalculate cross sections after refit and/or rebuild
      if (RefitCurve || RebuildCurve)
        CrossSectionCurves = RecalculateCrossSections();

      // Cross sections are drawn in every mode, including mode 0.
      DrawOffsetPreviewConduit.DrawCrossSections = CrossSectionCurves;

      DrawOffsetPreviewConduit.DrawCurve = OffsetCurve;

      // Mode 0 shows the curve and sections and drops surfaces left from a previous mode.
      if (RibbonGenerationIndex == 0)
      {
        SweepBreps.Clear();
        DrawOffsetPreviewConduit.DrawBreps = null;
        Document.Views.Redraw();
        return;
      }

      // Surfaces are rebuilt only while ShowPreview is exactly true; otherwise the lists keep what
      // the last run left.
      if (RibbonGenerationIndex == 1)
      {
        if (ShowPreview == true)
          SimpleLoftSurfaces();
      }
      else if (RibbonGenerationIndex == 2)
      {
        if (ShowPreview == true)
          SimpleSweep2Surfaces();
      }
      else if (RibbonGenerationIndex == 3)
      {
        if (ShowPreview == true)
        {
          // Simple sections go to the splitter that sweeps each strip; tween sections go to the
          // one that lofts them.
          if (SimpleCrossSections == true) SplitRibbonSections2();
          else SplitRibbonSections();
        }
      }

      DrawOffsetPreviewConduit.DrawSegments = CurveSegments.ToArray();
      DrawOffsetPreviewConduit.DrawBreps = SweepBreps.ToArray();
      Document.Views.Redraw();
    }

    /// <summary>
    /// Builds straight two-point curves that start on the offset and end on the input;
    /// GetSplitLocation and RecalculateCrossSections rely on that direction. Both arrays are
    /// indexed by the offset array's length, so they must be equally long.
    /// </summary>
    private Curve[] CreateCrossSections
      (double[] offsetCrvParameters, double[] inputCurveParameters, bool? tweencrvs)
    {
      var simpleCrossSections = tweencrvs == true;

      List<Curve> crosssectioncurves = new List<Curve>();

      // One section per parameter pair, so n pairs give n sections.
      if (simpleCrossSections)
      {
        for (var i = 0; i < offsetCrvParameters.Length; i++)
        {
          var crvpara1 = offsetCrvParameters[i];
          var crvpara2 = inputCurveParameters[i];

          var p1 = OffsetCurve.PointAt(crvpara1);
          var p2 = InputCurve.PointAt(crvpara2);

          Curve crosscurve = Curve.CreateControlPointCurve(new[] {p1, p2});

          crosssectioncurves.Add(crosscurve);
        }

        return crosssectioncurves.ToArray();
      }

      // Tween Curves
      DrawOffsetPreviewConduit.Dots.Clear();

      Curve lnstart = Curve.CreateControlPointCurve(
        new[] {OffsetCurve.PointAt(offsetCrvParameters[0]), InputCurve.PointAt(inputCurveParameters[0])});

      crosssectioncurves.Add(lnstart);

      // Fix Closed Curve Domains
      if (System.Math.Abs(offsetCrvParameters[offsetCrvParameters.Length - 1]) < RhinoMath.ZeroTolerance)
        offsetCrvParameters[offsetCrvParameters.Length - 1] = OffsetCurve.Domain.Max;

      // On a closed curve the last parameter can wrap to zero; replacing it with Domain.Max keeps
      // the last midpoint between the final positions, e.g. on domain 0 to 10, averaging 8 and 0
      // gives 4 but 8 and 10 gives 9. Both caller arrays are edited in place.
      if (System.Math.Abs(inputCurveParameters[inputCurveParameters.Length - 1]) < RhinoMath.ZeroTolerance)
        inputCurveParameters[inputCurveParameters.Length - 1] = InputCurve.Domain.Max;

      for (var i = 1; i < offsetCrvParameters.Length - 1; i++)
      {
        var crvPara1 = (offsetCrvParameters[i] + offsetCrvParameters[i + 1]) / 2;
        var crvPara2 = (inputCurveParameters[i] + inputCurveParameters[i + 1]) / 2;

        var p1 = OffsetCurve.PointAt(crvPara1);
        var p2 = InputCurve.PointAt(crvPara2);

        Curve crosscurve = Curve.CreateControlPointCurve(new[] {p1, p2});

        crosssectioncurves.Add(crosscurve);
      }

      return crosssectioncurves.ToArray();
    }

    /// <summary>
    /// Returns the input-curve parameter of the section's end point, then the offset-curve
    /// parameter of its start point, matching the offset-to-input direction of the sections.
    /// </summary>
    private double[] GetSplitLocation(int crosssectionIndex)
    {
      var crosssectioncurve = CrossSectionCurves[crosssectionIndex];

      InputCurve.ClosestPoint(crosssectioncurve.PointAtEnd, out var t1);

      OffsetCurve.ClosestPoint(crosssectioncurve.PointAtStart, out var t2);

      return new[] {t1, t2};
    }

    /// <summary>
    /// Cuts both curves at each pair of neighbouring section positions and builds a surface for the
    /// strip between them; a final step pairs the last section with the first, which assumes closed
    /// curves. The conduit must be set, since its segments are cleared in the loop.
    /// </summary>
    public void SplitRibbonSections2()
    {
      CurveSegments.Clear();
      SweepBreps.Clear();

      if (CrossSectionCurves == null) return;
      var length = CrossSectionCurves.Length - 1;

      for (var i = 0; i < length; i++)
      {
        var currentSeg = GetSplitLocation(i);

        var nextSeg = GetSplitLocation(i + 1);

        DrawOffsetPreviewConduit.DrawSegments = null;

        // split the input curve at the previous and current cross-section parameters
        var splitInputCrvs = InputCurve.Split(new[] {currentSeg[0], nextSeg[0]});

        // split the offset curve at the previous and current cross-section parameters
        var splitOffsetCrvs = OffsetCurve.Split(new[] {currentSeg[1], nextSeg[1]});

        Curve longestInputCrv = null;
        // Two cuts give a closed curve two pieces: the first is kept when shorter than the last,
        // else the piece at index 1, so the shorter span wins. An open curve cut in three yields
        // its middle piece unless the first is shorter than the last.
        var check1 = splitInputCrvs.FirstOrDefault()?.GetLength();
        var check2 = splitInputCrvs.LastOrDefault()?.GetLength();

        // split curves are in an unknown order
        // check if the 1st half of the curve is shorter than the 2nd half
        if (check1 < check2 && check1.HasValue && check2.HasValue)
          longestInputCrv = splitInputCrvs[0];
        else if (splitInputCrvs.Length > 1) longestInputCrv = splitInputCrvs[1];

        // same for the offset_curve curve
        Curve longestOffsetCrv = null;
        // The variables are swapped here, but the first piece is still kept only when it is
        // shorter than the last.
        check2 = splitOffsetCrvs.FirstOrDefault()?.GetLength();
        check1 = splitOffsetCrvs.LastOrDefault()?.GetLength();

        if (check2 < check1 && check1.HasValue && check2.HasValue)
          longestOffsetCrv = splitOffsetCrvs[0];
        else if (splitOffsetCrvs.Length > 1) longestOffsetCrv = splitOffsetCrvs[1];

        // One piece means a cut did not split that curve, leaving its chosen piece null; a network
        // surface from the two bounding sections and the remaining piece replaces the sweep.
        if (splitInputCrvs.Length == 1 || splitOffsetCrvs.Length == 1)
        {
          // generate first segment curves
          if (longestOffsetCrv != null)
          {
            CurveSegments.Add(longestOffsetCrv);
            // This check passes on the mode-3 path in CreateRibbonOffset; a lower mode would only
            // collect segments.
            if (RibbonGenerationIndex > 1)
            {
              var netsrf = NurbsSurface.CreateNetworkSurface(new[]
                { CrossSectionCurves[i], CrossSectionCurves[i + 1], longestOffsetCrv }, 3, 0.001, 0.001, 0.001, out _);
              if (netsrf != null)
                SweepBreps.Add(netsrf.ToBrep());
            }
          }

          // generate second segment curves
          if (longestInputCrv != null)
          {
            CurveSegments.Add(longestInputCrv);
            if (RibbonGenerationIndex > 1)
            {
              var netsrf = NurbsSurface.CreateNetworkSurface(new[]
                { CrossSectionCurves[i], CrossSectionCurves[i + 1], longestInputCrv }, 3, 0.001, 0.001, 0.001,
                out _);
              if (netsrf != null)
                SweepBreps.Add(netsrf.ToBrep());
            }
          }
        }
        else
        {
          CurveSegments.Add(longestInputCrv);
          CurveSegments.Add(longestOffsetCrv);
          if (RibbonGenerationIndex > 1)
          {
            var profurves = new[] { CrossSectionCurves[i], CrossSectionCurves[i + 1] };

            // Two-rail sweep along the input and offset pieces, using the two bounding sections as
            // shapes, open, with tolerance 0.001.
            var sweepbreps = Brep.CreateFromSweep(longestInputCrv, longestOffsetCrv, profurves, false, 0.001);
            if (sweepbreps.Any())
              SweepBreps.AddRange(sweepbreps);
          }
        }
      }

      // Work on the final cross section
      var currentseg2 = GetSplitLocation(CrossSectionCurves.Length - 1);

      // The closing strip runs from the last section back to the first.
      var nextseg2 = GetSplitLocation(0);

      // Here pieces are sorted by length and the shortest is taken directly, unlike the
      // first-versus-last rule in the loop.
      var splitInputCrvs2 = InputCurve.Split(new[] {currentseg2[0], nextseg2[0]}).OrderBy(c => c.GetLength());

      var longestInputCrv2 = splitInputCrvs2.FirstOrDefault();

      var splitOffsetCrvs2 = OffsetCurve.Split(new[] {currentseg2[1], nextseg2[1]}).OrderBy(c => c.GetLength());
      var longestOffsetCrv2 = splitOffsetCrvs2.FirstOrDefault();

      // If either curve yields no piece, network surfaces are built from whichever exists and the
      // method returns before the sweep.
      if (longestInputCrv2 == null || longestOffsetCrv2 == null)
      {
        if (longestOffsetCrv2 != null)
        {
          CurveSegments.Add(longestOffsetCrv2);
          if (RibbonGenerationIndex > 1)
          {
            var netsrf = NurbsSurface.CreateNetworkSurface(new Curve[]
                { CrossSectionCurves[CrossSectionCurves.Length - 1], CrossSectionCurves[0], longestOffsetCrv2 }, 3,
              0.001, 0.001, 0.001, out _);
            if (netsrf != null)
              SweepBreps.Add(netsrf.ToBrep());
          }
        }

        if (longestInputCrv2 != null)
        {
          CurveSegments.Add(longestInputCrv2);
          if (RibbonGenerationIndex > 1)
          {
            var netsrf = NurbsSurface.CreateNetworkSurface(new Curve[]
                { CrossSectionCurves[CrossSectionCurves.Length - 1], CrossSectionCurves[0], longestInputCrv2 }, 3,
              0.001, 0.001, 0.001, out _);
            if (netsrf != null)
              SweepBreps.Add(netsrf.ToBrep());
          }
        }

        return;
      }

      CurveSegments.Add(longestInputCrv2);
      CurveSegments.Add(longestOffsetCrv2);
      if (RibbonGenerationIndex > 1)
      {
        var profurves2 = new[]
          {CrossSectionCurves[CrossSectionCurves.Length - 1], CrossSectionCurves[0]};

        var sweepbreps2 = Brep.CreateFromSweep(longestInputCrv2, longestOffsetCrv2, profurves2, false, 0.001);
        if (sweepbreps2.Any())
          SweepBreps.AddRange(sweepbreps2);
      }
    }

    /// <summary>
    /// Each iteration pairs section i with i+1 and the last pairs the final section with the first,
    /// so n sections give n strips; rail pieces are lofted together rather than swept.
    /// </summary>
    private void SplitRibbonSections()
    {
      SweepBreps.Clear();
      CurveSegments.Clear();

      var length = CrossSectionCurves.Length - 1;

      var splitp2 = Point3d.Unset;
      var splitp3 = Point3d.Unset;
      Curve profilecurve = null;

      for (var i = 0; i <= length; i++)
      {
        var splitp1 = CrossSectionCurves[i].PointAtEnd;
        var profc1 = CrossSectionCurves[i];
        var splitp4 = CrossSectionCurves[i].PointAtStart;

        if (i < length)
        {
          profilecurve = CrossSectionCurves[i + 1];
          splitp2 = CrossSectionCurves[i + 1].PointAtEnd;
          splitp3 = CrossSectionCurves[i + 1].PointAtStart;
        }
        else if (i == length)
        {
          profc1 = CrossSectionCurves[length];
          splitp1 = CrossSectionCurves[length].PointAtEnd;
          splitp4 = CrossSectionCurves[length].PointAtStart;

          profilecurve = CrossSectionCurves[0];
          splitp2 = CrossSectionCurves[0].PointAtEnd;
          splitp3 = CrossSectionCurves[0].PointAtStart;
        }

        // Section ends lie on the input curve and starts on the offset, so t1 and t2 cut the input
        // and t3 and t4 cut the offset.
        InputCurve.ClosestPoint(splitp1, out var t1);
        InputCurve.ClosestPoint(splitp2, out var t2);
        OffsetCurve.ClosestPoint(splitp4, out var t3);
        OffsetCurve.ClosestPoint(splitp3, out var t4);

        // split the input curve at the two cross-section parameters
        var splitInputCrvs = InputCurve.Split(new[] {t1, t2});

        Curve longestInputCrv = null;
        var check1 = splitInputCrvs.FirstOrDefault()?.GetLength();
        var check2 = splitInputCrvs.LastOrDefault()?.GetLength();
        if (check1 < check2 && check1.HasValue && check2.HasValue)
          longestInputCrv = splitInputCrvs[0];
        else if (splitInputCrvs.Length > 1) longestInputCrv = splitInputCrvs[1];

        // split the offset curve at the two cross-section parameters
        var splitOffsetCrvs = OffsetCurve.Split(new[] {t3, t4});

        Curve longestOffsetCrv = null;
        check2 = splitOffsetCrvs.FirstOrDefault()?.GetLength();
        check1 = splitOffsetCrvs.LastOrDefault()?.GetLength();
        if (check2 < check1 && check1.HasValue && check2.HasValue)
          longestOffsetCrv = splitOffsetCrvs[0];
        else if (splitOffsetCrvs.Length > 1) longestOffsetCrv = splitOffsetCrvs[1];

        // A missing piece on either curve falls back to network surfaces bounded by the two
        // sections.
        if (longestInputCrv == null || longestOffsetCrv == null)
        {
          if (longestOffsetCrv != null)
          {
            CurveSegments.Add(longestOffsetCrv);
            if (RibbonGenerationIndex > 1)
            {
              var netsrf = NurbsSurface.CreateNetworkSurface(
                new[] {profc1, profilecurve, longestOffsetCrv}, 3, 0.001, 0.001, 0.001, out _);
              if (netsrf != null)
                SweepBreps.Add(netsrf.ToBrep());
            }
          }

          if (longestInputCrv != null)
          {
            CurveSegments.Add(longestInputCrv);
            if (RibbonGenerationIndex > 1)
            {
              var netsrf = NurbsSurface.CreateNetworkSurface(
                new[] {profc1, profilecurve, longestInputCrv}, 3, 0.001, 0.001, 0.001, out _);
              if (netsrf != null)
                SweepBreps.Add(netsrf.ToBrep());
            }
          }
        }
        else
        {
          CurveSegments.Add(longestOffsetCrv);
          CurveSegments.Add(longestInputCrv);
          if (RibbonGenerationIndex > 1)
          {
            var profileCurves = new[] {longestInputCrv.ToNurbsCurve(), longestOffsetCrv};

            var sweepbreps = Brep.CreateFromLoft(profileCurves, Point3d.Unset, Point3d.Unset, LoftType.Normal, false);
            if (sweepbreps.Any())
              SweepBreps.AddRange(sweepbreps);
          }
        }
      }
    }

    /// <summary>
    /// Lofts directly between the full input and offset curves, ignoring cross sections.
    /// </summary>
    private void SimpleLoftSurfaces()
    {
      SweepBreps.Clear();
      CurveSegments.Clear();
      DrawOffsetPreviewConduit.DrawBreps = null;
      DrawOffsetPreviewConduit.DrawSegments = null;

      var sweepbreps = Brep.CreateFromLoft(new[] {InputCurve, OffsetCurve}, Point3d.Unset, Point3d.Unset,
        LoftType.Normal, false);
      if (sweepbreps.Any())
        SweepBreps.AddRange(sweepbreps);
    }

    /// <summary>
    /// Sweeps closed along both full curves; with more than three sections all act as shapes,
    /// otherwise only the first. Returns early when there are no sections.
    /// </summary>
    private void SimpleSweep2Surfaces()
    {
      SweepBreps.Clear();
      CurveSegments.Clear();
      DrawOffsetPreviewConduit.DrawBreps = null;
      DrawOffsetPreviewConduit.DrawSegments = null;

      if (!CrossSectionCurves.Any()) return;
      Brep[] sweepbreps;

      if (CrossSectionCurves.Length > 3)
        sweepbreps = Brep.CreateFromSweep(InputCurve, OffsetCurve, CrossSectionCurves, true, 0.0001);
      else
        sweepbreps = Brep.CreateFromSweep(InputCurve, OffsetCurve, CrossSectionCurves[0], true, 0.0001);

      if (sweepbreps.Any())
        SweepBreps.AddRange(sweepbreps);
    }


    /// <summary>
    /// Rebuild or refit moves the offset, so each old section's start is pulled to its closest
    /// point on the new offset and its end to the input, giving straight sections in the same order
    /// and direction. A null offset yields an empty array.
    /// </summary>
    private Curve[] RecalculateCrossSections()
    {
      // Recalculate cross sections after refit and/or rebuild
      var crosssectioncurves = new List<Curve>();

      if (OffsetCurve == null)
        return crosssectioncurves.ToArray();
      foreach (var crossSectionCurve in CrossSectionCurves)
      {
        OffsetCurve.ClosestPoint(crossSectionCurve.PointAtStart, out var para1);
        InputCurve.ClosestPoint(crossSectionCurve.PointAtEnd, out var para2);

        var crvpoints = new[] {OffsetCurve.PointAt(para1), InputCurve.PointAt(para2)};

        var crvline = new LineCurve(crvpoints[0], crvpoints[1]);

        crosssectioncurves.Add(crvline);
      }

      return crosssectioncurves.ToArray();
    }
  }
}
