/*
 * Runs a Rhino command that turns the selected objects into flat 2-D drawings of their visible
 * and, optionally, hidden edges. RunCommand gathers the objects and the document's views, loads
 * Make2DProperties from the saved settings, and lets the user change them in a dialog or, when
 * scripted, through command-line options. It then picks the chosen view and matches that view's
 * near-plane rectangle against rectangles stored in the properties, so that repeated drawings of a
 * similar view can line up. Each drawing is made by calling Make2DHelper.ComputeHld and then
 * Draw2D on the same helper. The layout is one projection (view or construction plane) or four
 * views in third- or first-angle order. The static helpers pick viewports, fit cameras, compare
 * rectangles and read a layer name, and the final options are saved back to Settings for the next
 * run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Reflection;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI.Forms;
using Eto.Forms;
using Commands.Commands.Make2DCommand;
using Rhino.UI;
using Rhino.Runtime;

namespace Commands.Commands.Make2DCommand
{
#pragma warning disable 1591
  /// <summary>
  /// Rhino command that reads and writes its options through the command's Settings, so one run's
  /// choices become the next run's defaults.
  /// </summary>
  public class Make2DCommand : Rhino.Commands.Command
  {
    public override string EnglishName => LOC.COMMANDNAME("Make2D");

    /// <summary>
    /// Returns Failure when there is no active viewport. It returns the selection or option result
    /// when either is not Success, and Cancel when a hidden-line computation fails in the CPlane or
    /// four-view layouts. A failed view-projection computation draws nothing but still reaches the
    /// end and returns Success.
    /// </summary>
    protected override Rhino.Commands.Result RunCommand(RhinoDoc doc, Rhino.Commands.RunMode mode)
    {
      Analytics.Send("command: Make2D", "start");
      using (GetObject go = new GetObject())
      {
        // The active view decides the starting projection and the near-plane rectangle, and it is
        // the fallback when the chosen view has no viewport.
        RhinoView view = doc.Views.ActiveView;
        if (view?.ActiveViewport == null)
          return Rhino.Commands.Result.Failure;
        // The active view goes in at index 0 and all other views follow in list order, so a
        // ViewIndex of 0 always means the active view; views without a viewport are left out.
        var views = new List<RhinoView>();
        // The two true arguments include both standard model views and page views.
        foreach (RhinoView v in doc.Views.GetViewList(true, true))
        {
          if (v.ActiveViewport != null)
          {
            if (v.Equals(view))
              views.Insert(0, v);
            else
              views.Add(v);
          }
        }
        go.SetCommandPrompt(Localization.LocalizeString("Select objects to draw", g_assembly, 758));
        // Accepts points, point clouds, curves, surfaces, polysurfaces, meshes, annotations, block
        // instances and text dots.
        go.GeometryFilter = Rhino.DocObjects.ObjectType.Point | Rhino.DocObjects.ObjectType.PointSet | Rhino.DocObjects.ObjectType.Curve
                          | Rhino.DocObjects.ObjectType.Surface | Rhino.DocObjects.ObjectType.Mesh | Rhino.DocObjects.ObjectType.Annotation
                          | Rhino.DocObjects.ObjectType.InstanceReference | Rhino.DocObjects.ObjectType.TextDot | Rhino.DocObjects.ObjectType.PolysrfFilter;
        // Picking one member of a group selects the whole group.
        go.GroupSelect = true;
        // At least one object and no upper limit.
        go.GetMultiple(1, 0);
        if (go.CommandResult() != Rhino.Commands.Result.Success)
          return go.CommandResult();

        Rhino.DocObjects.ObjRef[] objrefs = go.Objects();
        // Both values are taken from the active view here and are taken again later if a different
        // view is chosen.
        bool isParallel = view.ActiveViewport.IsParallelProjection;
        // GetNearRect returns the corners in the order left-bottom, right-bottom, left-top,
        // right-top.
        var nearPlane = view.ActiveViewport.GetNearRect();

        // Stays null when the viewport does not report exactly four corners.
        Polyline originalRect = null;
        if (nearPlane.Length == 4)
        {
          // Corners 0,1,3,2 walk around the rectangle instead of crossing a diagonal, and
          // repeating corner 0 closes it. Each consecutive pair of points is therefore one edge,
          // which ParallelPolylines relies on.
          originalRect = new Polyline();
          originalRect.Add(nearPlane[0]);
          originalRect.Add(nearPlane[1]);
          originalRect.Add(nearPlane[3]);
          originalRect.Add(nearPlane[2]);
          originalRect.Add(nearPlane[0]);
        }

        // ViewIndex in the returned properties indexes this same array, which is read again below.
        var makeModel = Make2DProperties.FromSettings(Settings, views.ToArray());
        // Hidden and locked clipping planes are counted as well, and the search covers every
        // clipping plane in the document, not only the selected objects.
        var objectEnumeratorSettings = new Rhino.DocObjects.ObjectEnumeratorSettings
        { ActiveObjects = true, HiddenObjects = true, LockedObjects = true };
        var planes = doc.Objects.GetObjectsByType<Rhino.DocObjects.ClippingPlaneObject>(objectEnumeratorSettings).ToArray();
        // The helper is built before the user changes any options; UpdateProperties below hands it
        // the final options and rectangle.
        var helper = new Make2DHelper(doc, objrefs, planes, makeModel, originalRect, isParallel);
        bool isClippingPlanes = planes.Length != 0;

        // makeModel is passed by ref to both paths, so the options the user sets are the ones used
        // below and saved at the end.
        var rc = (mode == Rhino.Commands.RunMode.Scripted) ? RunScript(ref makeModel) : RunInteractive(ref makeModel, isClippingPlanes);
        if (rc != Rhino.Commands.Result.Success)
          return rc;

        // If the chosen view has no viewport, the active view is used instead.
        RhinoView whichView = views[makeModel.ViewIndex];
        if (whichView?.ActiveViewport == null)
          whichView = view;
        // When another view was chosen, its projection type and rectangle replace the active
        // view's. The polyline is cleared and refilled in the same corner order.
        if (!whichView.Equals(view))
        {
          isParallel = whichView.ActiveViewport.IsParallelProjection;
          nearPlane = whichView.ActiveViewport.GetNearRect();
          if (nearPlane.Length == 4)
          {
            if (originalRect != null)
              originalRect.Clear();
            else
            {
              originalRect = new Polyline();
            }
            originalRect.Add(nearPlane[0]);
            originalRect.Add(nearPlane[1]);
            originalRect.Add(nearPlane[3]);
            originalRect.Add(nearPlane[2]);
            originalRect.Add(nearPlane[0]);
          }
        }
        // Without registration the current rectangle is only stored, in the slot for the camera
        // direction, so a later registered run can match it. IsParallelTo returns a nonzero value
        // for both same and opposite directions, so a Bottom view also writes the Top slot. A
        // parallel view on none of the three axes stores nothing here.
        if (!makeModel.RegisterWithPrevious)
        {
          if (isParallel)
          {
            if (whichView.ActiveViewport.CameraZ.IsParallelTo(Vector3d.ZAxis) != 0)
            {
              makeModel.TopRect00 = originalRect[0];
              makeModel.TopRect10 = originalRect[1];
              makeModel.TopRect11 = originalRect[2];
              makeModel.TopRect01 = originalRect[3];
            }
            else if (whichView.ActiveViewport.CameraZ.IsParallelTo(Vector3d.YAxis) != 0)
            {
              makeModel.FrontRect00 = originalRect[0];
              makeModel.FrontRect10 = originalRect[1];
              makeModel.FrontRect11 = originalRect[2];
              makeModel.FrontRect01 = originalRect[3];
            }
            else if (whichView.ActiveViewport.CameraZ.IsParallelTo(Vector3d.XAxis) != 0)
            {
              makeModel.SideRect00 = originalRect[0];
              makeModel.SideRect10 = originalRect[1];
              makeModel.SideRect11 = originalRect[2];
              makeModel.SideRect01 = originalRect[3];
            }
          }
          else
          {
            makeModel.PersRect00 = originalRect[0];
            makeModel.PersRect10 = originalRect[1];
            makeModel.PersRect11 = originalRect[2];
            makeModel.PersRect01 = originalRect[3];
          }
        }
        else
        {
          // With registration, a named view whose name equals the viewport's name is tried first;
          // if its edges run parallel to the current rectangle, its rectangle replaces the current
          // one.
          int index = EqualsNamedView(doc, whichView);
          bool bFitName = false;
          if (index >= 0)
          {
            Point3d[] corners = doc.NamedViews[index].Viewport.GetNearPlaneCorners();

            var pline = new Polyline();
            pline.Add(corners[0]);
            pline.Add(corners[1]);
            pline.Add(corners[3]);
            pline.Add(corners[2]);
            pline.Add(corners[0]);

            if (ParallelPolylines(pline, originalRect))
            {
              bFitName = true;
              originalRect = pline;
            }
          }

          // Gotta search for a registered parallel plane
          if (!bFitName)
          {
            // Each branch below rebuilds the stored rectangle for the camera direction. If its
            // edges are parallel to the current ones, the stored rectangle is used so the new
            // drawing lines up with earlier ones; otherwise the current rectangle overwrites that
            // slot.
            var pline1 = new Polyline();
            if (isParallel)
            {
              if (whichView.ActiveViewport.CameraZ.IsParallelTo(Vector3d.ZAxis) != 0)
              {
                pline1.Add(makeModel.TopRect00);
                pline1.Add(makeModel.TopRect10);
                pline1.Add(makeModel.TopRect11);
                pline1.Add(makeModel.TopRect01);
                pline1.Add(makeModel.TopRect00);
                if (ParallelPolylines(pline1, originalRect))
                  originalRect = pline1;
                else
                {
                  makeModel.TopRect00 = originalRect[0];
                  makeModel.TopRect10 = originalRect[1];
                  makeModel.TopRect11 = originalRect[2];
                  makeModel.TopRect01 = originalRect[3];
                }
              }
              else if (whichView.ActiveViewport.CameraZ.IsParallelTo(Vector3d.YAxis) != 0)
              {
                pline1.Add(makeModel.FrontRect00);
                pline1.Add(makeModel.FrontRect10);
                pline1.Add(makeModel.FrontRect11);
                pline1.Add(makeModel.FrontRect01);
                pline1.Add(makeModel.FrontRect00);
                if (ParallelPolylines(pline1, originalRect))
                  originalRect = pline1;
                else
                {
                  makeModel.FrontRect00 = originalRect[0];
                  makeModel.FrontRect10 = originalRect[1];
                  makeModel.FrontRect11 = originalRect[2];
                  makeModel.FrontRect01 = originalRect[3];
                }
              }
              else if (whichView.ActiveViewport.CameraZ.IsParallelTo(Vector3d.XAxis) != 0)
              {
                pline1.Add(makeModel.SideRect00);
                pline1.Add(makeModel.SideRect10);
                pline1.Add(makeModel.SideRect11);
                pline1.Add(makeModel.SideRect01);
                pline1.Add(makeModel.SideRect00);
                if (ParallelPolylines(pline1, originalRect))
                  originalRect = pline1;
                else
                {
                  makeModel.SideRect00 = originalRect[0];
                  makeModel.SideRect10 = originalRect[1];
                  makeModel.SideRect11 = originalRect[2];
                  makeModel.SideRect01 = originalRect[3];
                }
              }
              else if (whichView.ActiveViewport.CameraZ.IsParallelTo(new Vector3d(-1, -1, -1)) != 0)
              {
                pline1.Add(makeModel.NE00);
                pline1.Add(makeModel.NE10);
                pline1.Add(makeModel.NE11);
                pline1.Add(makeModel.NE01);
                pline1.Add(makeModel.NE00);
                if (ParallelPolylines(pline1, originalRect))
                  originalRect = pline1;
                else
                {
                  makeModel.NE00 = originalRect[0];
                  makeModel.NE10 = originalRect[1];
                  makeModel.NE11 = originalRect[2];
                  makeModel.NE01 = originalRect[3];
                }
              }
              else if (whichView.ActiveViewport.CameraZ.IsParallelTo(new Vector3d(1, -1, -1)) != 0)
              {
                pline1.Add(makeModel.NW00);
                pline1.Add(makeModel.NW10);
                pline1.Add(makeModel.NW11);
                pline1.Add(makeModel.NW01);
                pline1.Add(makeModel.NW00);
                if (ParallelPolylines(pline1, originalRect))
                  originalRect = pline1;
                else
                {
                  makeModel.NW00 = originalRect[0];
                  makeModel.NW10 = originalRect[1];
                  makeModel.NW11 = originalRect[2];
                  makeModel.NW01 = originalRect[3];
                }
              }
              else if (whichView.ActiveViewport.CameraZ.IsParallelTo(new Vector3d(-1, 1, -1)) != 0)
              {
                pline1.Add(makeModel.SE00);
                pline1.Add(makeModel.SE10);
                pline1.Add(makeModel.SE11);
                pline1.Add(makeModel.SE01);
                pline1.Add(makeModel.SE00);
                if (ParallelPolylines(pline1, originalRect))
                  originalRect = pline1;
                else
                {
                  makeModel.SE00 = originalRect[0];
                  makeModel.SE10 = originalRect[1];
                  makeModel.SE11 = originalRect[2];
                  makeModel.SE01 = originalRect[3];
                }
              }
              else if (whichView.ActiveViewport.CameraZ.IsParallelTo(new Vector3d(1, 1, -1)) != 0)
              {
                pline1.Add(makeModel.SW00);
                pline1.Add(makeModel.SW10);
                pline1.Add(makeModel.SW11);
                pline1.Add(makeModel.SW01);
                pline1.Add(makeModel.SW00);
                if (ParallelPolylines(pline1, originalRect))
                  originalRect = pline1;
                else
                {
                  makeModel.SW00 = originalRect[0];
                  makeModel.SW10 = originalRect[1];
                  makeModel.SW11 = originalRect[2];
                  makeModel.SW01 = originalRect[3];
                }
              }
              else
              {
                pline1.Add(makeModel.OddRect00);
                pline1.Add(makeModel.OddRect10);
                pline1.Add(makeModel.OddRect11);
                pline1.Add(makeModel.OddRect01);
                pline1.Add(makeModel.OddRect00);
                if (ParallelPolylines(pline1, originalRect))
                  originalRect = pline1;
                else
                {
                  makeModel.OddRect00 = originalRect[0];
                  makeModel.OddRect10 = originalRect[1];
                  makeModel.OddRect11 = originalRect[2];
                  makeModel.OddRect01 = originalRect[3];
                }
              }
            }
            else  // perspective
            {
              // Perspective views have two stored slots, PersRect and Pers2Rect, and the current
              // rectangle is tried against each in turn.
              pline1.Clear();
              pline1.Add(makeModel.PersRect00);
              pline1.Add(makeModel.PersRect10);
              pline1.Add(makeModel.PersRect11);
              pline1.Add(makeModel.PersRect01);
              pline1.Add(makeModel.PersRect00);
              if (ParallelPolylines(pline1, originalRect))
                originalRect = pline1;
              else
              {
                pline1.Clear();
                pline1.Add(makeModel.Pers2Rect00);
                pline1.Add(makeModel.Pers2Rect10);
                pline1.Add(makeModel.Pers2Rect11);
                pline1.Add(makeModel.Pers2Rect01);
                pline1.Add(makeModel.Pers2Rect00);
                // When neither slot matches, PersIndex picks the slot to overwrite and then flips.
                // Example: PersIndex 0 writes PersRect and sets it to 1, so the next unmatched
                // perspective writes Pers2Rect and sets it back to 0, keeping the last two
                // unmatched perspectives.
                if (ParallelPolylines(pline1, originalRect))
                  originalRect = pline1;
                // not parallel pick other pers rect
                else if (makeModel.PersIndex == 0)
                {
                  makeModel.PersRect00 = originalRect[0];
                  makeModel.PersRect10 = originalRect[1];
                  makeModel.PersRect11 = originalRect[2];
                  makeModel.PersRect01 = originalRect[3];
                  makeModel.PersIndex = 1;
                }
                else
                {
                  makeModel.Pers2Rect00 = originalRect[0];
                  makeModel.Pers2Rect10 = originalRect[1];
                  makeModel.Pers2Rect11 = originalRect[2];
                  makeModel.Pers2Rect01 = originalRect[3];
                  makeModel.PersIndex = 0;
                }
              }
            }
          }
        }
        // An empty layer name falls back to the localized default "Make2D".
        if (makeModel.LayerName.Length < 1)
          makeModel.LayerName = Localization.LocalizeString("Make2D", g_assembly, 1323);
        // Must run before any ComputeHld call so the helper uses the final options, projection
        // type and registered rectangle.
        helper.UpdateProperties(makeModel, isParallel, originalRect);

        // Timing starts after selection and options, so the reported time covers only computing
        // and drawing.
        var stopWatch = Stopwatch.StartNew();
        // Used to place cameras and frustums, so a loose fit is enough.
        var BBox = RoughBoundingBox(objrefs);
        if (makeModel.LayoutStyle == LayoutStyle.CPlane)
        {
          // CPlane layout: projects onto the chosen view's construction plane.
          Plane plane = whichView.ActiveViewport.ConstructionPlane();
          ViewportInfo info = Make2DHelper.GetPlanView(whichView.ActiveViewport, plane, BBox);
          bool success = helper.ComputeHld(info, Localization.LocalizeString("CPlane projection... ", g_assembly, 760));
          if (success)
          {
            // The drawing is centered on the point of the plane nearest the objects' box center,
            // so it sits over the objects rather than at the plane's origin.
            plane.Origin = plane.ClosestPoint(BBox.Center);
            helper.Draw2D(new Point2d(0, 0), plane, JustificationStyle.Centered, 1, false);
          }

          if (!success) return Rhino.Commands.Result.Cancel;
        }
        else if (makeModel.LayoutStyle == LayoutStyle.ViewProjection)
        {
          // View-projection layout: a perspective view is used as it is, while a parallel view
          // gets its camera refitted to the objects.
          var info = new ViewportInfo(whichView.ActiveViewport);
          if (info.IsParallelProjection)
          {
            // The box corners are moved into camera coordinates, so dims.X and dims.Y are its
            // width and height on screen and dims.Z is its depth along the view.
            var xform = info.GetXform(Rhino.DocObjects.CoordinateSystem.World, Rhino.DocObjects.CoordinateSystem.Camera);
            var corners = BBox.GetCorners();
            var center = BBox.Center;
            var bbox = new BoundingBox(corners, xform);
            // A nearly flat box, for example from planar curves seen edge-on, is grown by 1% of
            // its diagonal so the depth and frustum are not zero.
            if (bbox.Volume < doc.ModelAbsoluteTolerance)
              bbox.Inflate(0.01 * bbox.Diagonal.Length);
            var dims = bbox.Diagonal;
            // Example: with dims (10,4,6) the camera sits 6 units back from the center, and the
            // frustum spans ±5.5 by ±2.2 with near 2.7 and far 9.9. This holds the depth range 3
            // to 9 with 10% to spare.
            info.SetCameraLocation(center + dims.Z * info.CameraZ);
            info.SetFrustum(-1.1 * dims.X / 2, 1.1 * dims.X / 2, -1.1 * dims.Y / 2, 1.1 * dims.Y / 2, 0.9 * dims.Z / 2, 1.1 * dims.Z * 3 / 2);
          }
          var success = helper.ComputeHld(info, Localization.LocalizeString("View projection ", g_assembly, 761));
          if (success)
            helper.Draw2D(new Point2d(0, 0), Plane.WorldXY, JustificationStyle.LeftJustified, 1, true);
        }
        else /// Four Views
        {
          bool success = false;

#region ThirdAngle
          // Third-angle layout: front at the origin, right view to its right, top view above, and
          // perspective in the upper-right quadrant.
          if (makeModel.LayoutStyle == LayoutStyle.Us4View)
          {
            var XZ_Plane = new Plane(Point3d.Origin, Vector3d.XAxis, Vector3d.ZAxis);
            var XY_Plane = Plane.WorldXY;
            var YZ_Plane = Plane.WorldYZ;

            // Compute what the Box would be
            var annotationBox = helper.AnnotationBoxWorldAxisViews();

            // Make this box the global bounding box for everything
            helper.SetWorldAnnotationBoundingBox(annotationBox);

            // A default front camera is fitted to the box, but a parallel viewport looking the
            // same way replaces it.
            var infoFront = Make2DHelper.GetPlanView(XZ_Plane, BBox);
            var frontViewport = GetParallelViewport(doc, infoFront.CameraDirection, Localization.LocalizeString("Front", 1809), BBox);
            // if it exists, use existing camera
            if (frontViewport != null)
              infoFront = new ViewportInfo(frontViewport);
            if (helper.ComputeHld(infoFront, Localization.LocalizeString("Front view ", g_assembly, 762)))
            {
              helper.Draw2D(new Point2d(0, 0), Plane.WorldXY, JustificationStyle.LeftJustified, 1, false);
            }
            else
              return Rhino.Commands.Result.Cancel;

            // Read after the front view is drawn; it gives the front drawing's size, which sets
            // the offsets of the other three views.
            var bboxTemp = helper.Make2DBoundingBox();
            var shiftRight = bboxTemp.Diagonal;
            // Example: a front diagonal of (30,40) has length 50, so the gap is 10 and the right,
            // top and perspective views go to x=40, y=50 and (40,50).
            var deltaPageUnits = shiftRight.Length / 5; // shift right based on length of the front (1/5 page)
            shiftRight.Z = 0;
            shiftRight.X += deltaPageUnits; shiftRight.Y += deltaPageUnits;

            var infoRight = Make2DHelper.GetPlanView(YZ_Plane, BBox);
            var rightViewport = GetParallelViewport(doc, infoRight.CameraDirection, Localization.LocalizeString("Right", 1810), BBox);
            // if it exists, use existing camera
            if (rightViewport != null)
              infoRight = rightViewport;
            if (helper.ComputeHld(infoRight, Localization.LocalizeString("Right view ", g_assembly, 763)))
            {
              helper.Draw2D(new Point2d(shiftRight.X, 0), Plane.WorldXY, JustificationStyle.LeftJustified, 1, false);
            }
            else
              return Rhino.Commands.Result.Cancel;
            // Read after the right view is drawn; its X extent and the Y extent after the top view
            // is drawn form the vector passed to Draw2D for a perspective view.
            bboxTemp = helper.Make2DBoundingBox();
            var annoOnlyBox = bboxTemp.Diagonal; annoOnlyBox.Z = 0;

            var infoTop = Make2DHelper.GetPlanView(XY_Plane, BBox);
            var topViewport = GetParallelViewport(doc, infoTop.CameraDirection, Localization.LocalizeString("Top", 1817), BBox);
            // if it exists, use existing camera
            if (topViewport != null)
              infoTop = topViewport;
            if (helper.ComputeHld(infoTop, Localization.LocalizeString("Top view ", g_assembly, 764)))
            {
              helper.Draw2D(new Point2d(0, shiftRight.Y), Plane.WorldXY, JustificationStyle.LeftJustified, 1, false);
            }
            else
              return Rhino.Commands.Result.Cancel;

            bboxTemp = helper.Make2DBoundingBox();
            var perspectiveXYShift = bboxTemp.Diagonal; perspectiveXYShift.Z = 0;

            // Compute where to place perspective
            var pageCenterModelUnits = new Vector2d(annoOnlyBox.X, perspectiveXYShift.Y);

            // Returns null when no perspective viewport can be chosen, and then a default
            // perspective fitted to the box is used.
            var perspectiveViewport = GetPerspectiveViewport(doc, whichView, Localization.LocalizeString("Perspective", 1818));
            if (perspectiveViewport != null)
            {
              var info = new ViewportInfo(perspectiveViewport);
              success = helper.ComputeHld(info, Localization.LocalizeString("Perspective view ", g_assembly, 765));
              if (success)
              {
                // A viewport found by name may use a parallel projection; that one is drawn at
                // scale 1, and a true perspective gets the page-size vector.
                if (perspectiveViewport.IsParallelProjection)
                  helper.Draw2D(new Point2d(shiftRight.X, shiftRight.Y), Plane.WorldXY, JustificationStyle.LeftJustified, 1, false);
                else
                  helper.Draw2D(new Point2d(shiftRight.X, shiftRight.Y), Plane.WorldXY, JustificationStyle.LeftJustified, pageCenterModelUnits, false);
              }
              else
                return Rhino.Commands.Result.Cancel;
            }
            else
            {
              var infoPerspective = Make2DHelper.GetPerspectiveView(BBox);
              success = helper.ComputeHld(infoPerspective, Localization.LocalizeString("Perspective view ", g_assembly, 766));
              if (success)
                helper.Draw2D(new Point2d(shiftRight.X, shiftRight.Y), Plane.WorldXY, JustificationStyle.LeftJustified, pageCenterModelUnits, false);
              else
                return Rhino.Commands.Result.Cancel;
            }
          }
#endregion
#region FirstAngle
          else if (makeModel.LayoutStyle == LayoutStyle.Eu4View)
          {
            // First-angle layout: right view at the lower left, top view at the lower right, front
            // above the top view, and perspective above the right view.
            var XZ_Plane = new Plane(Point3d.Origin, Vector3d.XAxis, Vector3d.ZAxis);
            var XY_Plane = Plane.WorldXY;
            var YZ_Plane = Plane.WorldYZ;
            var annotationBox = helper.AnnotationBoxWorldAxisViews();
            helper.SetWorldAnnotationBoundingBox(annotationBox);

            // Unset marks that no offset exists yet; only a parallel-projection perspective drawn
            // first sets it here.
            var deltaBottom = Vector3d.Unset; // offset from origin for parallel views

            var perspectiveViewport = GetPerspectiveViewport(doc, whichView, Localization.LocalizeString("Perspective", 1856));
            // The inner if has no braces of its own, so the block runs only when the perspective
            // viewport exists and is parallel, and then it is drawn at the origin.
            if (perspectiveViewport != null)
            if (perspectiveViewport.IsParallelProjection)
            {
              var infoPerspective = new ViewportInfo(perspectiveViewport);
              if (helper.ComputeHld(infoPerspective, Localization.LocalizeString("Perspective view ", g_assembly, 770)))
              {
                helper.Draw2D(Point2d.Origin, Plane.WorldXY, JustificationStyle.LeftJustified, 1, false);
                var bboxTemp1 = helper.Make2DBoundingBox();
                deltaBottom = bboxTemp1.Diagonal;
                var deltaPageUnits = deltaBottom.Length / 5;  // shift based on 1/5 of the diagonal
                deltaBottom.Z = 0;
                deltaBottom.X += deltaPageUnits; deltaBottom.Y += deltaPageUnits;
              }
              else
                return Rhino.Commands.Result.Cancel;
            }
            // A second helper keeps the right view's result while the main helper goes on to
            // compute the top view, since both are placed only after the top view's size is known.
            var rightHelper = new Make2DHelper(doc, objrefs, planes, makeModel, originalRect, isParallel);
            var infoRight = Make2DHelper.GetPlanView(YZ_Plane, BBox);
            var rightViewport = GetParallelViewport(doc, infoRight.CameraDirection, Localization.LocalizeString("Right", 1819), BBox);
            if (rightViewport != null)
            {
              infoRight = rightViewport;
            }
            if (!rightHelper.ComputeHld(infoRight, Localization.LocalizeString("Right view ", g_assembly, 767)))
              return Rhino.Commands.Result.Cancel;
            var annotationBBox = rightHelper.Make2DBoundingBox();
            var rectBox = annotationBBox.Diagonal;
            // The right view's width becomes the x offset for the top and front views when no
            // parallel perspective set it first.
            var rightWidth = rectBox.X;
            var infoTop = Make2DHelper.GetPlanView(XY_Plane, BBox);
            var topViewport = GetParallelViewport(doc, infoTop.CameraDirection, Localization.LocalizeString("Top", 1830), BBox);
            // if it exists, use existing camera
            if (topViewport != null)
              infoTop = topViewport;
            if (!helper.ComputeHld(infoTop, Localization.LocalizeString("Top view ", g_assembly, 768)))
              return Rhino.Commands.Result.Cancel;
            // Example: a top diagonal (20,10) has length about 22.36 and a gap of about 4.47; with
            // a right width of 8 the offset becomes about (12.47, 14.47).
            if (deltaBottom == Vector3d.Unset)
            {
              var bboxTemp1 = helper.Make2DBoundingBox();
              deltaBottom = bboxTemp1.Diagonal;
              var deltaPageUnits = deltaBottom.Length / 5;  // shift based on 1/5 of the diagonal
              deltaBottom.X = rightWidth + deltaPageUnits; deltaBottom.Y += deltaPageUnits; deltaBottom.Z = 0;
            }
            // Draw2D follows the matching ComputeHld on each helper: the top view on the main
            // helper, the right view on the second.
            helper.Draw2D(new Point2d(deltaBottom.X, 0), Plane.WorldXY, JustificationStyle.LeftJustified, 1, false);
            rightHelper.Draw2D(new Point2d(0, deltaBottom.Y), Plane.WorldXY, JustificationStyle.LeftJustified, 1, false);
            var infoFront = Make2DHelper.GetPlanView(XZ_Plane, BBox);
            var frontViewport = GetParallelViewport(doc, infoFront.CameraDirection, Localization.LocalizeString("Front", 1854), BBox);
            // if it exists, use existing camera
            if (frontViewport != null)
              infoFront = frontViewport;
            if (!helper.ComputeHld(infoFront, Localization.LocalizeString("Front view ", g_assembly, 769)))
              return Rhino.Commands.Result.Cancel;

            // Right-view width and offset height, passed to Draw2D for the perspective above the
            // right view.
            var pageCenterModelUnits = new Vector2d(rightWidth, deltaBottom.Y);

            helper.Draw2D(new Point2d(deltaBottom.X, deltaBottom.Y), Plane.WorldXY, JustificationStyle.LeftJustified, 1, false);

            // A parallel perspective was drawn at the start, so only a true perspective is
            // computed and drawn here; a missing one falls through to the default camera below.
            if (perspectiveViewport != null)
            {
              if (!perspectiveViewport.IsParallelProjection)
              {
                var info = new ViewportInfo(perspectiveViewport);
                if (helper.ComputeHld(info, Localization.LocalizeString("Perspective view ", g_assembly, 770)))
                {
                  helper.Draw2D(Point2d.Origin, Plane.WorldXY, JustificationStyle.LeftJustified, pageCenterModelUnits, false);
                }
                else
                  return Rhino.Commands.Result.Cancel;
              }
            }
            if (perspectiveViewport == null)
            {
              var infoPerspective = Make2DHelper.GetPerspectiveView(BBox);
              if (helper.ComputeHld(infoPerspective, Localization.LocalizeString("Perspective view ", g_assembly, 771)))
              {
                helper.Draw2D(Point2d.Origin, Plane.WorldXY, JustificationStyle.LeftJustified, pageCenterModelUnits, false);
              }
              else
                return Rhino.Commands.Result.Cancel;
            }
          }
#endregion
        }
        // save the properties as the user set them for the defaults
        makeModel.SaveToSettings(Settings);
        // Deselects the input objects so the user is not left with the source objects selected.
        foreach (Rhino.DocObjects.ObjRef objref in objrefs)
        { if (objref != null) objref.Object().Select(false); }
        doc.Views.Redraw();
        stopWatch.Stop();
        // Get the elapsed time as a TimeSpan value.
        TimeSpan ts = stopWatch.Elapsed;
        double milliseconds = ts.TotalMilliseconds;
        // Example: 1234 ms prints as 1.23 seconds.
        RhinoApp.WriteLine(String.Format(Localization.LocalizeString("Time to Make2D was {0:0.00} seconds", g_assembly, 805), (milliseconds / 1000)));
      }

      return Rhino.Commands.Result.Success;
    }
    /// <summary>
    /// Assembly passed to the localized-string lookups in this class.
    /// </summary>
    private static readonly Assembly g_assembly = typeof(Make2DCommand).Assembly;

    /// <summary>
    /// The dialog edits the model in place through DataContext, and the result of ShowModal decides
    /// whether the command goes on. The Result is set to Nothing before the dialog opens.
    /// </summary>
    private static Rhino.Commands.Result RunInteractive(ref Make2DProperties model, bool isClippingPlanes)
    {
      var dialog = new CommandDialog
      {
        Title = Localization.LocalizeString("2-D Drawing Options", g_assembly, 772),
        DataContext = model,
        Content = new Make2DPanel(isClippingPlanes)
      };
      dialog.Result = Rhino.Commands.Result.Nothing;
      dialog.ShowHelpButton = true;
      dialog.HelpButtonClick += WinOnHelpButtonClick;

      return dialog.ShowModal(RhinoEtoApp.MainWindow);
    }

    /// <summary>
    /// Compares the polylines edge by edge and fails at the first pair that is not parallel.
    /// Opposite directions count as parallel, while size and position are ignored, so a moved or
    /// scaled rectangle of the same orientation still matches. Only as many edges as the shorter
    /// polyline has are checked; a polyline with fewer than two points matches anything.
    /// </summary>
    private static bool ParallelPolylines(Polyline register_pline, Polyline rect_pline)
    {
      for (var i = 1; i < register_pline.Count && i < rect_pline.Count; i++)
      {
        var v0 = register_pline[i] - register_pline[i - 1];
        var v1 = rect_pline[i] - rect_pline[i - 1];
        if (v0.IsParallelTo(v1) == 0)
          return false;
      }
      return true;
    }

    private static void WinOnHelpButtonClick(object sender, EventArgs eventArgs)
    {
      RhinoHelp.Show("commands/make2d.htm");
    }

    /// <summary>
    /// Offers the same options as the dialog on the command line. Each change loops back to show
    /// the options again, and Enter returns Success with the model updated. Escape makes
    /// CommandResult not Success, which ends the loop and returns that result.
    /// </summary>
    private static Rhino.Commands.Result RunScript(ref Make2DProperties model)
    {
      var rc = Rhino.Commands.Result.Success;
      var layoutStyle = model.LayoutStyle;
      // The order must match the LayoutStyle values, because the chosen list index is cast
      // straight to LayoutStyle below.
      string[] layoutOptionNames = { Localization.LocalizeString("View", g_assembly, 536),
                                     Localization.LocalizeString("CPlane", g_assembly, 537),
                                     Localization.LocalizeString("ThirdAngleProjection", g_assembly, 538),
                                     Localization.LocalizeString("FirstAngleProjection", g_assembly, 794) };

      var outputProperties = model.OutputProperties;
      // The order must match the OutputProperties values, for the same cast.
      string[] outputOptionNames = { Localization.LocalizeString("FromInputObjects", g_assembly, 106),
                                     Localization.LocalizeString("ByOutputLayers", g_assembly, 107),
                                     Localization.LocalizeString("MaintainSourceLayers", g_assembly, 108) };


      var go = new GetOption();
      go.SetCommandPrompt(Localization.LocalizeString("Change option or press Enter to accept", g_assembly, 773));
      go.AcceptNothing(true);

      while (rc == Rhino.Commands.Result.Success)
      {
        // Options are rebuilt on every pass so the list and toggle defaults show the model's
        // current values.
        go.ClearCommandOptions();
        int layoutStyleIndex = go.AddOptionList(Localization.LocalizeCommandOptionName("Layout", 787), layoutOptionNames, (int)layoutStyle);
        int outputPropertyIndex = go.AddOptionList(Localization.LocalizeCommandOptionName("Properties", 808), outputOptionNames, (int)outputProperties);
        var hidden = new OptionToggle(model.CreateHidden, Localization.LocalizeCommandOptionValue("No", 797), Localization.LocalizeCommandOptionValue("Yes", 798));
        int hiddenIndex = go.AddOptionToggle(Localization.LocalizeCommandOptionName("CreateHiddenLines", 784), ref hidden);
        var tangents = new OptionToggle(model.ShowTangents, Localization.LocalizeCommandOptionValue("No", 795), Localization.LocalizeCommandOptionValue("Yes", 796));
        int tangentsIndex = go.AddOptionToggle(Localization.LocalizeCommandOptionName("ShowTangents", 783), ref tangents);
        var silhouette = new OptionToggle(model.CreateSceneSilhouette, Localization.LocalizeCommandOptionValue("No", 828), Localization.LocalizeCommandOptionValue("Yes", 829));
        int silhouetteIndex = go.AddOptionToggle(Localization.LocalizeCommandOptionName("CreateSceneSilhouette", 825), ref silhouette);
        var clippingPlanes = new OptionToggle(model.CreateClippingPlaneIntersections, Localization.LocalizeCommandOptionValue("No", 830), Localization.LocalizeCommandOptionValue("Yes", 831));
        int clippingPlanesIndex = go.AddOptionToggle(Localization.LocalizeCommandOptionName("CreateClippingPlaneIntersections", 809), ref clippingPlanes);
        var viewIndicator = new OptionToggle(model.ShowViewRectangle, Localization.LocalizeCommandOptionValue("No", 799), Localization.LocalizeCommandOptionValue("Yes", 800));
        int viewIndicatorIndex = go.AddOptionToggle(Localization.LocalizeCommandOptionName("ShowViewRectangle", 785), ref viewIndicator);
        var groupOutput = new OptionToggle(model.CreateGroup, Localization.LocalizeCommandOptionValue("No", 400), Localization.LocalizeCommandOptionValue("Yes", 401));
        int groupOutputIndex = go.AddOptionToggle(Localization.LocalizeCommandOptionName("GroupOutput", 396), ref groupOutput);

        int layerNameIndex = go.AddOption(Localization.LocalizeCommandOptionName("LayerName", 827), model.LayerName);

        var get_rc = go.Get();
        rc = go.CommandResult();
        if (rc == Rhino.Commands.Result.Success)
        {
          // Each Add call returned an option index, and the chosen option is matched against those
          // indices to find which model property to update.
          if (GetResult.Option == get_rc && go.Option() != null)
          {
            if (layoutStyleIndex == go.Option().Index)
            {
              model.LayoutStyle = (LayoutStyle)go.Option().CurrentListOptionIndex;
              layoutStyle = model.LayoutStyle;
            }
            else if (outputPropertyIndex == go.Option().Index)
            {
              model.OutputProperties = (OutputProperties)go.Option().CurrentListOptionIndex;
              outputProperties = model.OutputProperties;
            }
            else if (tangentsIndex == go.Option().Index)
            {
              model.ShowTangents = tangents.CurrentValue;
            }
            else if (hiddenIndex == go.Option().Index)
            {
              model.CreateHidden = hidden.CurrentValue;
            }
            else if (viewIndicatorIndex == go.Option().Index)
            {
              model.ShowViewRectangle = viewIndicator.CurrentValue;
            }
            else if (silhouetteIndex == go.Option().Index)
            {
              model.CreateSceneSilhouette = silhouette.CurrentValue;
            }
            else if (clippingPlanesIndex == go.Option().Index)
            {
              model.CreateClippingPlaneIntersections = clippingPlanes.CurrentValue;
            }
            else if (groupOutputIndex == go.Option().Index)
            {
              model.CreateGroup = groupOutput.CurrentValue;
            }
            else if (layerNameIndex == go.Option().Index)
            {
              // A null or blank result from GetLayerName leaves the current name in place.
              var newName = GetLayerName(Localization.LocalizeString("Layer", g_assembly, 824), model.LayerName);
              if (!string.IsNullOrWhiteSpace(newName))
              {
                model.LayerName = newName;
              }
            }
          }
          else if (GetResult.Nothing == get_rc || GetResult.Cancel == get_rc)
            break;
        }
      }

      return rc;
    }
    /// <summary>
    /// Returns the position in doc.NamedViews of the first named view whose name equals the
    /// viewport's name, for use with doc.NamedViews[index]. Returns -1 when none matches or the
    /// view has no viewport.
    /// </summary>
    private static int EqualsNamedView(Rhino.RhinoDoc doc, RhinoView view)
    {

      int index = -1;
      foreach (Rhino.DocObjects.ViewInfo nv in doc.NamedViews)
      {
        index++;
        if (view.ActiveViewport != null)
        {
          if (nv.Name == view.ActiveViewport.Name)
            return index;
        }
      }
      return -1;
    }

    /// <summary>
    /// Keeps asking until the entry is a valid layer name. Pressing Enter without typing returns
    /// oldName, and cancelling returns null. Each retry starts from oldName, and the name is
    /// trimmed before it is checked.
    /// </summary>
    private static string GetLayerName(string prompt, string oldName)
    {
      string name;
      while (true)
      {
        name = oldName;
        var rc = Rhino.Input.RhinoGet.GetString(prompt, true, ref name);
        if (rc == Rhino.Commands.Result.Nothing)
          return oldName;
        if (rc != Rhino.Commands.Result.Success)
          return null;

        name = name.Trim();
        if (string.IsNullOrWhiteSpace(name))
        {
          RhinoApp.SetCommandPrompt(Localization.LocalizeString("Layer name cannot be blank.", 781));
          continue;
        }
        if (Rhino.DocObjects.Layer.IsValidName(name))
          break;
        RhinoApp.SetCommandPrompt(Localization.LocalizeString("Layer name is invalid", 782));
      }
      return name;
    }

    /// <summary>
    /// Unites the fast, possibly loose bounding boxes of every selected object that has geometry.
    /// Returns an empty, invalid box if none has any.
    /// </summary>
    public static BoundingBox RoughBoundingBox(Rhino.DocObjects.ObjRef[] objrefs)
    {
      var bboxRough = BoundingBox.Empty;
      foreach (var objref in objrefs)
      {
        var geo = objref.Geometry();
        if (geo != null)
          bboxRough.Union(geo.GetBoundingBox(false));

      }
      return bboxRough;
    }

    /// <summary>
    /// Picks a viewport to draw the perspective quadrant from. The first viewport with the given
    /// name is returned at once, even if it uses a parallel projection, which is why callers check.
    /// Without a name match, a single perspective viewport is returned; with several, the active
    /// view's viewport is returned if it is one of them, and otherwise null. Example: two
    /// perspective views and an active Top view give null.
    /// </summary>
    public static RhinoViewport GetPerspectiveViewport(Rhino.RhinoDoc doc, RhinoView activeView, string name)
    {
      var viewports = new List<RhinoViewport>();
      foreach (var _view in doc.Views)
      {
        var viewport = _view.ActiveViewport;
        if (viewport != null)
        {
          if (viewport.Name == name){
            return viewport;
          }
          if (!viewport.IsParallelProjection)
          {
            viewports.Add(_view.ActiveViewport);
          }
        }
      }
      if (viewports.Count == 1){
          return viewports[0];
      }
      // must be none or more than one.
      foreach(var _view in viewports){
        if(_view == activeView.ActiveViewport){
          return _view;
        }
      }
      return null;
    }

    /// <summary>
    /// Returns a camera copied from a parallel viewport that looks exactly along inDir, since a
    /// result of 1 excludes the opposite direction. One such viewport is taken as it is; among
    /// several, the last one with the given name wins, and otherwise null is returned.
    /// </summary>
    public static ViewportInfo GetParallelViewport(Rhino.RhinoDoc doc, Vector3d inDir, string name, BoundingBox bbox)
    {
      var inDirViewports = new List<RhinoViewport>();
      RhinoViewport bestViewport = null;

      foreach (var _view in doc.Views)
      {
        var viewport = _view.ActiveViewport;
        if (viewport != null && viewport.IsParallelProjection)
        {
          if (viewport.CameraDirection.IsParallelTo(inDir) == 1)
          {
            inDirViewports.Add(viewport);
          }
        }
      }
      if (inDirViewports.Count == 1){
          bestViewport = inDirViewports[0];
      }
      foreach (var _view in inDirViewports)
      {
        if (_view.Name == name){
          bestViewport = _view;
        }	 
      }
      // The copied camera is moved and its frustum refitted to bbox exactly as in the
      // view-projection layout, so the viewport's own zoom and pan do not crop the drawing.
      if (bestViewport != null){
        ViewportInfo info =new ViewportInfo(bestViewport);
        var xform = info.GetXform(Rhino.DocObjects.CoordinateSystem.World, Rhino.DocObjects.CoordinateSystem.Camera);
        var corners = bbox.GetCorners();
        var center = bbox.Center;
        var bbox1 = new BoundingBox(corners, xform);
        if (bbox1.Volume < doc.ModelAbsoluteTolerance)
          bbox1.Inflate(0.01 * bbox1.Diagonal.Length);
        var dims = bbox1.Diagonal;
        info.SetCameraLocation(center + dims.Z * info.CameraZ);
        info.SetFrustum(-1.1 * dims.X / 2, 1.1 * dims.X / 2, -1.1 * dims.Y / 2, 1.1 * dims.Y / 2, 0.9 * dims.Z / 2, 1.1 * dims.Z * 3 / 2);
        return info;
      }
      return null;
    }
  }
#pragma warning restore 1591
}
