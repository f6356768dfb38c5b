/*
 * Command that offsets a closed curve into a ribbon. The user picks a closed curve, then picks a
 * side point on a plane: the curve's own plane if it is planar, otherwise a plane through the
 * curve's start. While the cursor moves, a feedback line runs to the nearest point on the curve. A
 * semi-modal dialog and its view model do the offset and preview. Afterwards the command adds the
 * offset curve, cross sections, joined sweep breps and segments the view model holds, then turns
 * the preview off.
 */
using Commands.UI;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using System.Linq;

namespace Commands.Commands
{
    public class RibbonOffset : Command
    {
        static RibbonOffset _instance;

        /// <summary>
        /// Shared with Gp_DynamicDraw, which reads it while the side point is being picked.
        /// </summary>
        private NurbsCurve m_offset_ncurve;

        public RibbonOffset()
        {
            _instance = this;
        }

        public static RibbonOffset Instance { get { return _instance; } }

        public override string EnglishName { get { return "RibbonOffset"; } }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Step 1: Select closed curve
            // Unselect everything if a selected object is not a closed curve
            var selected = doc.Objects.GetSelectedObjects(true, true);
            // Preselection is kept only if every selected object is a closed curve. The first open
            // curve or non-curve clears it, so GetObject prompts afresh.
            foreach (var o in selected)
            {
                if (o.Geometry is Curve c)
                {
                    if (!c.IsClosed)
                    {
                        doc.Objects.UnselectAll();
                        doc.Views.Redraw();
                        break;
                    }
                }
                else
                {
                    doc.Objects.UnselectAll(true);
                    doc.Views.Redraw();
                    break;
                }
            }

            var go = new GetObject();
            go.SetCommandPrompt(LOC.STR("Select closed curve to offset"));
            go.GeometryFilter = ObjectType.Curve;
            // Restricts picking to closed curves, matching the preselection check above.
            go.GeometryAttributeFilter = GeometryAttributeFilter.ClosedCurve;
            go.Get();
            if (go.Result() != GetResult.Object) return Result.Cancel;

            var obj = go.Objects().FirstOrDefault();
            var curve = obj?.Geometry() as Curve;
            if (curve == null) return Result.Cancel;
            // The NURBS copy gives TryGetPlane and the closest-point feedback a single curve form.
            m_offset_ncurve = curve.ToNurbsCurve();

            // Step 2: Input offset target point
            var constrain_success = m_offset_ncurve.TryGetPlane(out var constrain_plane);
            var gp = new GetPoint();
            gp.SetCommandPrompt(LOC.STR("Side to offset"));
            // Get Point constraint
            if (constrain_success)
                gp.Constrain(constrain_plane, false);
            else
            {
                // Create a plane if curve is not planar
                var plane_normal = gp.View().ActiveViewport.ConstructionPlane().Normal;
                // For a non-planar curve, the side point is constrained to a plane through its
                // start point, using the active construction plane's normal.
                var start_point = m_offset_ncurve.PointAtStart;
                var plane = new Plane(start_point, plane_normal);
                gp.Constrain(plane, false);
            }
            // Add event handler for drawing dynamically
            gp.DynamicDraw += Gp_DynamicDraw;
            // Escape or any non-point result ends the command with Cancel before the dialog opens.
            gp.Get();
            if (gp.Result() != GetResult.Point) return Result.Cancel;

            var offsetSideLocation = gp.Point();
            var eventView = gp.View();
            // Stop drawing
            gp.SetCommandPrompt(string.Empty);
            gp.SetCommandPrompt(LOC.STR("Calculating offset..."));
            gp = null;
            doc.Views.Redraw();

            // Get view's construction plane if point is not retrieved from planar curve
            if (!constrain_success)
                constrain_plane = eventView.ActiveViewport.ConstructionPlane();
            // The dialog gets the picked curve, the side point and a normal. The normal is the
            // curve's plane normal, or the construction plane normal when the curve is not planar.
            var dlg = new RibbonOffsetCommandDialog(doc, curve, Settings, offsetSideLocation, constrain_plane.Normal);

            // Without a RibbonOffsetViewModel as data context there is nothing to read results
            // from, so the command cancels.
            if (!(dlg.DataContext is RibbonOffsetViewModel viewModel)) return Result.Cancel;

            // Initialize DrawOffsetPreview Conduit to clear display after dialog closed
            viewModel.DrawOffsetPreviewConduit = new DrawOffsetPreview { Enabled = false };
            // Semi-modal, so the viewports stay usable while the preview conduit draws.
            var rc = dlg.ShowSemiModal(doc, RhinoEtoApp.MainWindow);

            // Clear preview conduit
            if (rc != Result.Success)
            {
                // On any non-success result, the preview is switched off and a disabled conduit
                // replaces the active one, clearing the display before returning Cancel.
                if (viewModel.DrawOffsetPreviewConduit != null)
                {
                    viewModel.ShowPreview = false;
                    viewModel.DrawOffsetPreviewConduit = new DrawOffsetPreview { Enabled = false };
                }
                return Result.Cancel;
            }

            // If the preview was off while a generation index above zero is set, the ribbon is
            // built now so its results exist before they are added.
            if (viewModel.ShowPreview == false && viewModel.RibbonGenerationIndex > 0)
            {
                RhinoApp.CommandPrompt = LOC.STR("Creating ribbon offset..");
                viewModel.ShowPreview = true;
                viewModel.CreateRibbonOffset();
                viewModel.DrawOffsetPreviewConduit = new DrawOffsetPreview { Enabled = false };
            }

            if (viewModel.OffsetCurve != null)
                doc.Objects.AddCurve(viewModel.OffsetCurve);

            if (viewModel.CrossSectionCurves != null && viewModel.ExportCrossSections)
                foreach (var crossSection in viewModel.CrossSectionCurves)
                    doc.Objects.AddCurve(crossSection);

            // Sweep breps are joined at the model's absolute tolerance, and each joined piece is
            // added as its own object.
            if (viewModel.SweepBreps.Any())
            {
                var joinedBrep = Brep.JoinBreps(viewModel.SweepBreps, doc.ModelAbsoluteTolerance);
                foreach (var brep in joinedBrep) doc.Objects.AddBrep(brep);
            }

            if (viewModel.ExportSegments)
            {
                // An empty segment list is rebuilt from generation index 0 before export.
                if (viewModel.CurveSegments.Count == 0)
                {
                    // Re-calculate and store new CurveSegments
                    viewModel.RibbonGenerationIndex = 0;
                    viewModel.SplitRibbonSections2();
                }
                foreach (var segment in viewModel.CurveSegments)
                    doc.Objects.AddCurve(segment);
            }

            // Cleanup is the same as on cancel: preview off, disabled conduit, redraw.
            viewModel.ShowPreview = false;
            viewModel.DrawOffsetPreviewConduit = new DrawOffsetPreview { Enabled = false };
            doc.Views.Redraw();
            return Result.Success;
        }

        /// <summary>
        /// Draws a feedback line from the cursor to its closest point on the curve, showing which
        /// side will be offset.
        /// </summary>
        private void Gp_DynamicDraw(object sender, GetPointDrawEventArgs e)
        {
            if (m_offset_ncurve == null)
                return;

            m_offset_ncurve.ClosestPoint(e.CurrentPoint, out var param);
            var pointA = m_offset_ncurve.PointAt(param);
            var line = new Line(e.CurrentPoint, pointA);

            // A zero-length line, with the cursor on the curve, is not drawn.
            if (line.Length > 0) e.Display.DrawLine(line, Rhino.ApplicationSettings.AppearanceSettings.FeedbackColor);
        }
    }
}
