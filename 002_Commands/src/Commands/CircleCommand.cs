/*
 * Prompts for a circle seeded from persistent settings (size, diameter mode, deformable point
 * count and degree) and adds either an exact circle curve or a NURBS approximation. Options
 * changed during the prompt are read back from the getter. They are saved, and the curve is then
 * added, only when a curve was built.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input.Custom;
using Rhino.DocObjects.Tables;
using Rhino.UI;

namespace Commands.Commands
{
    public class CircleCommand : Command
    {
        public override string EnglishName
        {
            get { return LOC.COMMANDNAME("Circle"); }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            double radius = Settings.GetDouble("DefaultSize", 1.0);
            // A zero or negative stored size falls back to 1.0, so the getter never starts with a
            // degenerate default.
            if (radius <= 0.0)
                radius = 1.0;
            int deformable_point_count = Settings.GetInteger("DeformablePointCount", 10);
            bool diameter = Settings.GetBool("DiameterMode", false);
            // The extra arguments bound the stored degree.
            int degree = Settings.GetInteger("DeformableDegree", 5, 1, 11);

            GetCircle go = new GetCircle();
            go.AllowDeformable = true;
            go.Deformable = false;
            go.DeformablePointCount = deformable_point_count;
            go.DeformableDegree = degree;
            go.DefaultSize = radius;
            go.InDiameterMode = diameter;
            Circle circle;
            Result rc = go.Get(out circle);

            // These are read back even on cancel, but saved only once a curve exists.
            radius = go.DefaultSize;
            diameter = go.InDiameterMode;
            deformable_point_count = go.DeformablePointCount;
            degree = go.DeformableDegree;

            if (rc == Result.Success && circle.IsValid)
            {
                Curve curve;
                // Deformable mode builds a NURBS curve of the chosen degree and point count;
                // otherwise an ArcCurve keeps the exact circle.
                if (go.Deformable)
                    curve = circle.ToNurbsCurve(degree, deformable_point_count);
                else
                    curve = new ArcCurve(circle);

                if (null != curve)
                {
                    Settings.SetDouble("DefaultSize", radius);
                    Settings.SetInteger("DeformablePointCount", deformable_point_count);
                    Settings.SetBool("DiameterMode", diameter);
                    Settings.SetInteger("DeformableDegree", degree);
                    doc.Objects.AddCurve(curve);
                }
            }
            // The views are redrawn on cancel too, and the getter's result is returned as is.
            doc.Views.Redraw();
            return rc;
        }
    }
}
