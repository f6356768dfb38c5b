/*
 * Runs the point-picking loop for a leader curve. Each pass makes a new GetCurvePoint from the
 * current point list, so the preview always matches the picks, undos and style changes so far.
 * Results can be a point, an undo, a dimension style change, Enter or cancel. The loop ends on
 * Enter or cancel, and the plane and first object reference are returned through ref arguments.
 * After success, ViewportType holds the type of the viewport where Enter was pressed.
 */
using System;
using System.Drawing;
using System.Linq;
using Commands.UI;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.UI.Forms;
using Rhino.UI.ViewModels;
using System.Collections.Generic;

namespace Commands.Commands
{
    class GetNC
    {
        // returns result
        public Result GetCurve(ref Plane plane, ref List<Point3d> pts, ref ObjRef first_point_ref, RhinoDoc doc, RunMode mode)
        {
            Result rc = Result.Nothing;
            GetResult gr = GetResult.NoResult;

            // Stays Unset until the first pick. Later picks are constrained to it, and it is
            // returned only on success.
            Plane default_plane = new Plane(Plane.Unset);
            // The curve style is read once, so the degree (1 for polyline, 2 otherwise) does not
            // follow style changes made inside the loop.
            DimensionStyle.LeaderCurveStyle curvestyle = doc.DimStyles.Current.LeaderCurveType;

            // Get_NC Loop
            while (GetResult.Cancel != gr && GetResult.Nothing != gr)
            {
                // Prepare GetCurvePoint
                GetCurvePoint gp = new GetCurvePoint(doc, doc.DimStyles.Current, DimensionStyle.LeaderCurveStyle.Polyline == curvestyle ? 1 : 2, ref pts); // m_nc changes throughout

                gp.DynamicDrawColor = doc.Layers.CurrentLayer.Color;

                // The first point can't be undone or skipped with Enter. Later points allow both,
                // and Enter accepts the curve.
                if (pts.Count == 0)
                {
                    gp.SetCommandPrompt(Localization.LocalizeString("First curve point", 533));
                    gp.AcceptUndo(false);
                    gp.AcceptNothing(false);
                }
                else
                {
                    if (1 == pts.Count)
                        gp.SetCommandPrompt(Localization.LocalizeString("Next curve point", 534));
                    else
                        gp.SetCommandPrompt(Localization.LocalizeString("Next curve point. Press Enter when done", 535));

                    if (Plane.Unset != default_plane)
                        gp.Constrain(default_plane, false);
                    // The last picked point is the base point for the rubber-band feedback.
                    gp.SetBasePoint(pts[pts.Count - 1], false);
                    gp.AcceptUndo(true);
                    gp.AcceptNothing(true);
                }

                // Interactive runs show the current style name and open a dialog. Scripted runs
                // offer a list of all style names, which the scripted branch below maps back from
                // the chosen index.
                int style_option_id;
                if (mode == RunMode.Interactive)
                    style_option_id = gp.AddOption(Localization.LocalizeString("Style", 611), doc.DimStyles.Current.Name);
                else
                    style_option_id = gp.AddOptionList(Localization.LocalizeString("Style", 612), doc.DimStyles.Select(ds => ds.Name), doc.DimStyles.Current.Index);

                //get next point
                gr = gp.Get();

                if (GetResult.Option == gr)
                {
                    if (style_option_id == gp.OptionIndex()) // dimstyle
                    {
                        string styleName = null;
                        // If the dialog is dismissed, styleName stays null and the current style
                        // is left as it is.
                        if (mode == RunMode.Interactive)
                        {
                            var dlg = new DimstyleSelectorDialog(doc.DimStyles.Select(ds => ds.Name), doc.DimStyles.Current.Name);
                            if (dlg.ShowModal(RhinoEtoApp.MainWindow))
                                styleName = dlg.SelectedDimstyleName;
                        }
                        else
                            styleName = doc.DimStyles.Select((ds, i) => new { name = ds.Name, idx = i }).Single(o => o.idx == gp.Option().CurrentListOptionIndex).name;

                        if (styleName != null)
                        {
                            var ds = doc.DimStyles.FindName(styleName);
                            if (ds != null)
                                doc.DimStyles.SetCurrent(ds.Index, false);
                        }
                    }
                }

                else if (GetResult.Point == gr)
                {
                    // Only the first pick's object reference is kept, for the leader's history
                    // record.
                    if (pts.Count == 0)
                        first_point_ref = gp.PointOnObject();

                    Point3d p0 = gp.Point();
                    pts.Add(p0);

                    // make a default curve plane
                    if (Plane.Unset == default_plane)
                    {
                        // The plane is the active view's construction plane moved to the first
                        // point. It stays Unset if no view is reported.
                        var active_viewport = gp.View();
                        if (active_viewport != null)
                            default_plane = new Plane(active_viewport.ActiveViewport.ConstructionPlane())
                            { Origin = pts[0] };
                    }
                }

                else if (GetResult.Undo == gr)
                {
                    if (0 < pts.Count())
                        pts.RemoveAt(pts.Count() - 1);
                    // Undoing every point clears the plane, so the next first pick sets it again.
                    if (0 == pts.Count())
                        default_plane = new Plane(Plane.Unset);
                }

                else if (GetResult.Nothing == gr)
                {
                    // Enter succeeds only with two or more points; with fewer the loop still ends,
                    // returning Failure.
                    if (1 < pts.Count())
                    {
                        rc = Result.Success;
                        m_viewporttype = gp.View().ActiveViewport.ViewportType;
                    }
                    else
                    {
                        rc = Result.Failure;
                    }
                }
                else if (GetResult.Cancel == gr)
                    rc = Result.Cancel;
            }

            // The caller's plane is left untouched unless a default plane was set and the pick
            // succeeded.
            if (Result.Success == rc && Plane.Unset != default_plane)
                plane = default_plane;

            return rc;
        }

        /// <summary>
        /// Set only on success and read by the leader command to pick page or model space.
        /// </summary>
        ViewportType m_viewporttype; // for leader
        public ViewportType ViewportType { get { return m_viewporttype; } }
    }
}
