/*
 * Prompts for a cone with the cone getter and adds it as a Brep, capped if the user left capping
 * on. Radius, diameter mode, base and apex angles, height and cap are kept in persistent settings,
 * while the direction constraint lives in a field on the command object. All of these are updated
 * only after a valid cone is returned.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input.Custom;
using Rhino.DocObjects.Tables;
using Rhino.UI;

namespace Commands.Commands
{
    public class ConeCommand : Command
    {
        public override string EnglishName
        {
            get { return LOC.COMMANDNAME("Cone"); }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            double radius = Settings.GetDouble("DefaultRadius", 0.0);
            // A negative stored radius is clamped to zero.
            if (radius < 0.0)
                radius = 0.0;

            bool diameter = Settings.GetBool("DiameterMode", false);
            double base_angle = Settings.GetDouble("BaseAngle", 60.0);
            // Angles outside -90 to 90 degrees reset to 60; for example, a stored 120 becomes 60.
            if (base_angle < -90.0 || base_angle > 90.0)
                base_angle = 60.0;

            double apex_angle = Settings.GetDouble("ApexAngle", 60.0);
            if (apex_angle < -90.0 || apex_angle > 90.0)
                apex_angle = 60.0;

            double height = Settings.GetDouble("Height", 10);
            bool capped = Settings.GetBool("Cap", true);

            GetCone gc = new GetCone();
            gc.ConeConstraint = m_dir;
            gc.DefaultSize = radius;
            gc.InDiameterMode = diameter;
            gc.BaseAngleDegrees = base_angle;
            gc.ApexAngleDegrees = apex_angle;
            gc.Cap = capped;
            gc.Height = height;
            // Only scripted runs let the angles be typed as input.
            if (mode == RunMode.Scripted)
                gc.AllowInputAngle = true;

            Cone cone;
            Result rc = gc.Get(out cone);
            if (rc == Result.Success && cone.IsValid)
            {
                // The cap flag is taken from the getter, so a cap choice changed during the prompt
                // is honoured.
                Brep brep = cone.ToBrep(gc.Cap);
                if (null != brep)
                {
                    doc.Objects.AddBrep(brep);
                    doc.Views.Redraw();
                }

                // Settings are saved even if the Brep could not be built, as long as the cone was
                // valid.
                m_dir = gc.ConeConstraint;
                Settings.SetDouble("DefaultRadius", gc.DefaultSize);
                Settings.SetBool("DiameterMode", gc.InDiameterMode);
                Settings.SetDouble("BaseAngle", gc.BaseAngleDegrees);
                Settings.SetDouble("ApexAngle", gc.ApexAngleDegrees);
                Settings.SetDouble("Height", gc.Height);
                Settings.SetBool("Cap", gc.Cap);
            }
            return rc;
        }

        /// <summary>
        /// The constraint is kept on the command instance between runs, starting vertical; it is
        /// not written to persistent settings.
        /// </summary>
        ConeConstraint m_dir = ConeConstraint.Vertical;
    }
}
