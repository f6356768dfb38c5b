/*
 * Prompts for an arc with the interactive arc getter, seeding it with the last radius, deformable
 * point count and degree from the command's persistent settings. It then adds either an exact arc
 * curve or a NURBS approximation to the document. Values changed during the prompt are read back
 * from the getter but saved only after a curve has been built.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input.Custom;
using Rhino.DocObjects.Tables;
using Rhino.DocObjects;
using Rhino.UI;

namespace Commands.Commands
{
    public class ArcCommand : Command
    {
        public override string EnglishName
        {
            get { return LOC.COMMANDNAME("Arc"); }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            double radius = Settings.GetDouble("DefaultRadius", 1.0);
            // Point count and degree matter only when the user switches the arc to deformable
            // mode; the extra arguments bound the stored values.
            int deformable_point_count = Settings.GetInteger("DeformablePointCount", 10, 3, true);
            int degree = Settings.GetInteger("DeformableDegree", 3, 1, 11);

            GetArc go = new GetArc();
            go.AllowDeformable = true;
            go.Deformable = false;
            go.DeformablePointCount = deformable_point_count;
            go.DeformableDegree = degree;
            go.DefaultRadius = radius;
            Arc arc;
            Result rc = go.Get(out arc);

            // These are read back even on cancel, but they are persisted below only once a curve
            // exists.
            radius = go.DefaultRadius;
            deformable_point_count = go.DeformablePointCount;
            degree = go.DeformableDegree;

            if (rc == Result.Success && arc.IsValid)
            {
                Curve curve;
                // Deformable mode rebuilds the arc as a NURBS curve of the chosen degree and
                // control point count; otherwise an ArcCurve keeps the exact circular geometry.
                if (go.Deformable)
                    curve = arc.ToNurbsCurve(degree, deformable_point_count);
                else
                    curve = new ArcCurve(arc);

                if (null != curve)
                {
                    doc.Objects.AddCurve(curve);

                    Settings.SetDouble("DefaultRadius", radius);
                    Settings.SetInteger("DeformablePointCount", deformable_point_count);
                    Settings.SetInteger("DeformableDegree", degree);
                }
            }

            // The views are redrawn on every path, including cancel, and the getter's result is
            // returned unchanged.
            doc.Views.Redraw();
            return rc;
        }
    }
}
