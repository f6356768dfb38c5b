/*
 * Prompts for a cylinder and adds it either as an extrusion, when the application's extrusion
 * setting is on, or as a Brep. The Brep path also serves as a fallback when the extrusion cannot
 * be made, and the command fails only if neither object is built. Options are stored back to
 * persistent settings, and the direction constraint to a field, after every run, including a
 * cancelled one.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input.Custom;
using Rhino.DocObjects.Tables;
using Rhino.DocObjects;
using Rhino.UI;
using Rhino.ApplicationSettings;

namespace Commands.Commands
{
    public class CylinderCommand : Command
    {
        public override string EnglishName
        {
            get { return LOC.COMMANDNAME("Cylinder"); }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            double radius = Settings.GetDouble("DefaultRadius", 5.0);
            // A negative stored radius resets to 5.0; zero is kept.
            if (radius < 0.0)
                radius = 5.0;

            double height = Settings.GetDouble("Height", 5.0);
            bool diameter = Settings.GetBool("DiameterMode", false);
            bool capped = Settings.GetBool("Cap", true);
            bool bothsides = Settings.GetBool("BothSides", false);

            GetCylinder gc = new GetCylinder();
            gc.CylinderConstraint = m_dir;
            gc.DefaultSize = radius;
            gc.InDiameterMode = diameter;
            gc.Cap = capped;
            gc.BothSidesOption = bothsides;
            gc.Height = height;
            Cylinder cylinder;
            Result rc = gc.Get(out cylinder);
            if (rc == Result.Success)
            {
                // The cap flag is read after the prompt so a changed choice applies; the same flag
                // caps both ends.
                capped = gc.Cap;
                bool rhinoobject_added = false;
                if (Rhino.ApplicationSettings.GeneralSettings.UseExtrusions)
                {
                    Extrusion extrusion = Extrusion.CreateCylinderExtrusion(cylinder, capped, capped);
                    if( null != extrusion )
                    {
                        doc.Objects.AddExtrusion(extrusion);
                        rhinoobject_added = true;
                    }    
                }

                // This branch is reached when extrusions are off or creating one returned null.
                if (!rhinoobject_added)
                {
                    Brep brep_cylinder = Brep.CreateFromCylinder(cylinder, capped, capped);
                    if( null != brep_cylinder)
                    {
                        doc.Objects.AddBrep(brep_cylinder);
                        rhinoobject_added = true;
                    }
                }

                // Failure here means the prompt succeeded but no geometry could be made from the
                // cylinder.
                if (!rhinoobject_added)
                    rc = Result.Failure;
            }
            doc.Views.Redraw();

            // State is saved regardless of rc, so changes made before a cancel are remembered.
            m_dir = gc.CylinderConstraint;
            Settings.SetDouble("DefaultRadius", gc.DefaultSize);
            Settings.SetDouble("Height", gc.Height);
            Settings.SetBool("DiameterMode", gc.InDiameterMode);
            Settings.SetBool("Cap", gc.Cap);
            Settings.SetBool("BothSides", gc.BothSidesOption);

            return rc;
        }

        /// <summary>
        /// The direction constraint survives between runs on this command instance, starting
        /// vertical.
        /// </summary>
        CylinderConstraint m_dir = CylinderConstraint.Vertical;
    }
}
