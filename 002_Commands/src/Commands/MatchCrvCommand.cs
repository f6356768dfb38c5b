/*
 * Adjusts the end of one open curve to meet another curve, or averages both ends, while showing a
 * live preview. RunCommand picks two curves, builds a view model with the stored options and hooks
 * two handlers: a property change on the model recomputes the result curves into m_curve_out_0 and
 * m_curve_out_1, and the overlay draw event paints them in the feedback color. After the scripted
 * or interactive run, both curves are deselected, the results replace the originals on success,
 * and the handlers are removed. The two output fields are the state shared by all these steps.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Drawing;
using Commands.ViewModels;
using Commands.UI;
using Rhino;
using Rhino.ApplicationSettings;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.UI;
using Rhino.DocObjects;
using Rhino.Display;
using Rhino.Input.Custom;
using Rhino.Input;

namespace Commands.Commands
{
    [CommandStyle(Style.Hidden)]
    public class MatchCrvCommand : Command
    {

        public override string EnglishName => "MatchCrv";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            ObjRef curveRef0, curveRef1;
            Result rc = SelectInput(doc, out curveRef0, out curveRef1);
            if (rc != Result.Success)
                return rc;
            // Previews from an earlier run are cleared so nothing stale is drawn or committed.
            m_curve_out_0 = m_curve_out_1 = null;
            
            MatchCurveViewModel model = new MatchCurveViewModel(doc, curveRef0, curveRef1, m_continuity, m_preserve, m_average, m_join, m_merge, m_perpendicular);
            model.PropertyChanged += model_PropertyChanged;
            // The handlers are attached before the run and removed before returning on every path
            // past selection, so the overlay stops drawing when the command ends.
            DisplayPipeline.DrawOverlay += DisplayPipeline_DrawOverlay;

            rc = (mode == RunMode.Scripted) ? RunScripted(model) : RunInteractive(doc, model);

            doc.Objects.Select(curveRef0, false);
            doc.Objects.Select(curveRef1, false);
            if (rc==Result.Success)
            {
                if (null != m_curve_out_0) doc.Objects.Replace(curveRef0, m_curve_out_0);
                // The second curve is replaced only in average mode, the only case that computes a
                // second result.
                if (model.Average && null != m_curve_out_1) doc.Objects.Replace(curveRef1, m_curve_out_1);
            }

            DisplayPipeline.DrawOverlay -= DisplayPipeline_DrawOverlay;
            model.PropertyChanged -= model_PropertyChanged;
            return rc;
        }

        /// <summary>
        /// Draws each result curve that exists; before the first model change both are null and
        /// nothing is drawn.
        /// </summary>
        private void DisplayPipeline_DrawOverlay(object sender, DrawEventArgs e)
        {
            DisplayPipeline displayPipeline = e.Display;
            Color color = AppearanceSettings.FeedbackColor;
            if (null != m_curve_out_0)
                displayPipeline.DrawCurve(m_curve_out_0, color);
            if (null != m_curve_out_1)
                displayPipeline.DrawCurve(m_curve_out_1, color);
        }

        /// <summary>
        /// Recomputes on any property change, whichever property fired, then redraws so the overlay
        /// shows the new result.
        /// </summary>
        void model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var model = sender as MatchCurveViewModel;
            if (null != model)
            {
                MatchCurves(model.Curve(0), model.Rev(0), model.Curve(1), model.Rev(1), model.Continuous,model.Preserve, model.Average, out m_curve_out_0, out m_curve_out_1);
                model.Document.Views.Redraw();
            }
        }

        NurbsCurve.NurbsCurveEndConditionType m_continuity = NurbsCurve.NurbsCurveEndConditionType.Position;

        /// <summary>
        /// Fills in the point, tangent and curvature at one end: end true takes the domain maximum,
        /// false the minimum. It returns false for a null curve, leaving the refs as they were
        /// passed.
        /// </summary>
        bool GetEndConditions(NurbsCurve curve, bool end, ref Point3d p, ref Vector3d t, ref Vector3d k)
        {
            if( null != curve )
            {
                double t0 = end ? curve.Domain.Max : curve.Domain.Min;
                p = curve.PointAt(t0);
                t = curve.TangentAt(t0);
                k = curve.CurvatureAt(t0);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The two condition types are cast to their enum values and summed; if the sum exceeds the
        /// control point count, the degree is raised to the sum minus one. Example: a sum of 4 on a
        /// 3-point curve raises the degree to 3.
        /// </summary>
        void AddControl( ref NurbsCurve curve, NurbsCurve.NurbsCurveEndConditionType continuity, NurbsCurve.NurbsCurveEndConditionType preserve )
        {
            int nc = (int)continuity;
            int np = (int)preserve;
            int newDegree = nc+np;
            if( newDegree > curve.Points.Count )
                curve.IncreaseDegree(newDegree-1);
        }

        /// <summary>
        /// Throws on null inputs, and rev0 and rev1 pick which end of each curve is matched. In
        /// average mode both curves are duplicated and moved to a common end; otherwise only
        /// curve0's duplicate changes to match curve1, and curveOut1 stays null.
        /// </summary>
        void MatchCurves(NurbsCurve curve0, bool rev0, NurbsCurve curve1, bool rev1, NurbsCurve.NurbsCurveEndConditionType continuity, NurbsCurve.NurbsCurveEndConditionType preserve,  bool average, out NurbsCurve curveOut0, out NurbsCurve curveOut1)
        {
            if (curve0 == null)
                throw new ArgumentNullException(nameof(curve0), @"CmdMatchCrv::MatchCurves");
            if (curve1 == null)
                throw new ArgumentNullException(nameof(curve1), @"CmdMatchCrv::MatchCurves");

            Point3d p0, p1;
            Vector3d t0, t1, k0, k1;
            p0 = p1 = Point3d.Origin;
            t0 = t1 = k0 = k1 = Vector3d.Zero;

            curveOut0 = curveOut1 = null;

            if (GetEndConditions(curve0, rev0, ref p0, ref t0, ref k0 ) && GetEndConditions(curve1, rev1, ref p1, ref t1, ref k1))
            {
                if (average)
                {
                    curveOut0 = curve0.Duplicate() as NurbsCurve;
                    curveOut1 = curve1.Duplicate() as NurbsCurve;
                    // Example: ends at (0,0,0) and (2,0,0) meet at (1,0,0); tangent and curvature
                    // are averaged the same way.
                    Point3d p = (p0 + p1) / 2.0;
                    // When both matched ends are starts, or both are ends, their tangents run
                    // opposite relative to the shared point. So t1 is flipped before averaging and
                    // the average is negated for curve1, keeping each tangent oriented along its
                    // own curve.
                    if (rev0 == rev1) 
                        t1.Reverse();
                    Vector3d t = (t0 + t1) / 2.0;
                    Vector3d k = (k0 + k1) / 2.0;
                    curveOut0.SetEndCondition(rev0, continuity, p, t, k);
                    curveOut1.SetEndCondition(rev1, continuity, p, rev0 == rev1 ? -t : t, k);
                }
                else
                {
                    curveOut0 = curve0.Duplicate() as NurbsCurve;
                    AddControl(ref curveOut0, continuity, preserve);

                    // The same flip as above gives curve0 the direction of curve1 continued
                    // through the joint rather than reversed.
                    if (rev0 == rev1) 
                        t1.Reverse();
                    curveOut0.SetEndCondition(rev0, continuity, p1, t1, k1);
                }
            }
        }

        /// <summary>
        /// Runs two picks of open curves. The first pick is deselected but left highlighted, and
        /// the second pick keeps the existing selection and may also take reference objects. A
        /// cancel or failure returns the getter's result, and a pick that yields no curve clears
        /// both refs.
        /// </summary>
        Result SelectInput(RhinoDoc doc, out ObjRef curveRef0, out ObjRef curveRef1)
        {
            curveRef0=null;
            curveRef1 = null;

            for (int i = 0; i < 2; i++)
            {
                GetObject go = new GetObject();
                go.EnablePreSelect(false, true);
                go.SubObjectSelect = true;
                if (i > 0)
                {
                    go.DeselectAllBeforePostSelect = false;
                    go.ReferenceObjectSelect = true;
                }
                else
                {
                    go.ReferenceObjectSelect = false;
                }
                go.SetCommandPrompt(i > 0 ? "Pick second curve" : "Pick first curve");
                go.GeometryFilter = ObjectType.Curve;
                go.GeometryAttributeFilter = GeometryAttributeFilter.OpenCurve;
                go.Get();

                if (go.CommandResult() != Result.Success)
                    return go.CommandResult();

                Curve curve = null;
                if (i == 0)
                {
                    curveRef0 = go.Object(0);
                    curveRef0.Object().Select(false);
                    curveRef0.Object().Highlight(true);
                    curve = curveRef0.Curve();
                }
                else
                {
                    curveRef1 = go.Object(0);
                    curve = curveRef1.Curve();
                }
                if (null == curve)
                {
                    curveRef0 = null;
                    curveRef1 = null;
                    return go.CommandResult();
                }
            }
            return Result.Success;
        }

        Result RunInteractive(RhinoDoc doc, MatchCurveViewModel model)
        {
            Result rc = Result.Success;
            InitBlend(model);
            // Assigning Curvature first makes the Tangency assignment a change of value even if
            // the model already held Tangency.
            model.Continuous = NurbsCurve.NurbsCurveEndConditionType.Curvature;
            model.Continuous = NurbsCurve.NurbsCurveEndConditionType.Tangency;

            // The dialog gets the model as its DataContext and is shown modelessly, so the command
            // keeps running while it is open.
            var dlg = new MatchCurveDialog();
            dlg.DataContext = model;
            dlg.Owner = RhinoEtoApp.MainWindow;
            dlg.Title = Localization.LocalizeString("Match", 117);
            dlg.Show();

            // The increment sets bDone, so the body runs at most once; the breaks inside leave it
            // early.
            for (bool bDone = false; false == bDone; bDone=true)
            {
                var ch = new ChooseHandlePoint();
                {
                    // One handle is taken per continuity level, from the end being matched: with
                    // Rev0 the index counts back from the last control point, so 5 points and i =
                    // 0 give j = 4.
                    int numHandles = (int)model.Continuous;
                    for (int i = 0; i < numHandles; i++)
                    {
                        int j = i;
                        if (model.Rev0)
                            j = model.Curve0.Points.Count - 1 - i;
                        var crv = m_curve_out_0;
                        // Without a computed preview there are no points to offer, so handle
                        // gathering stops.
                        if (null == crv) { bDone = true;  break; }
                        ControlPoint cp = crv.Points[j];
                        Point3d pt = cp.Location;
                        ch.m_handles.Add(pt);
                    }
                }

                if (ch.m_handles.Count < 1) break;

                ch.SetCommandPrompt( "Choose point to edit" );
                GetResult get_rc = ch.Get();
                // The index of a picked handle is only shown in the prompt.
                if (get_rc == GetResult.Point)
                {
                    var id = ch.m_point_index;
                    RhinoApp.CommandPrompt = "Index: " + id;
                }
            }
            // The dialog is closed and the views redrawn on every exit from the loop.
            dlg.Close();
            model.Document.Views.Redraw();
            
            return rc;
        }


        private bool InitBlend(MatchCurveViewModel model)
        {
            return true;
        }

        /// <summary>
        /// These result curves are shared by the property handler, the overlay drawing,
        /// RunInteractive and RunCommand.
        /// </summary>
        NurbsCurve m_curve_out_0;
        NurbsCurve m_curve_out_1;
        Result RunScripted(MatchCurveViewModel model)
        {
            return Result.Success;
        }

        /// <summary>
        /// These options are passed to the view model at the start of each run.
        /// </summary>
        NurbsCurve.NurbsCurveEndConditionType m_preserve = NurbsCurve.NurbsCurveEndConditionType.None;
        bool m_average = false;
        bool m_join = false;
        bool m_merge = false;
        bool m_perpendicular = false;
    }
}
