/*
 * Defines four Rhino commands. Two open the About dialog and differ only in the flag they pass.
 * Two are hidden test commands that change the document. TestTalveto_UMN makes the faces of a
 * selected mesh face the same way, working on a copy that replaces the original object.
 * TestRhinoCommonMeshPatch builds a mesh patch from a selected polyline curve and adds it. The
 * commands share no state beyond the document they receive.
 */
using System;

using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.UI;
using Rhino.Geometry;
using Rhino.Input.Custom;

namespace Commands.Commands
{
    [CommandStyle(Style.ScriptRunner)]
    public class AboutCommand : Command
    {
        public override string EnglishName => LOC.COMMANDNAME("About");

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            Dialogs.ShowAboutDialog(false);
            return Result.Success;
        }
    }


    [CommandStyle(Style.ScriptRunner)]
    public class AboutRhinoCommand : Command
    {
        public override string EnglishName => LOC.COMMANDNAME("AboutRhino");

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            Dialogs.ShowAboutDialog(true);
            return Result.Success;
        }
    }

    /// <summary>
    /// Each hidden command's constructor stores itself in a static field, so Instance returns the
    /// most recently constructed object, or null before any is constructed.
    /// </summary>
    [CommandStyle(Style.Hidden)]
    public class TestTalveto_UMN : Command
    {
        static TestTalveto_UMN _instance;
        public TestTalveto_UMN()
        {
            _instance = this;
        }

        ///<summary>The only instance of the TestTalveto_UMN command.</summary>
        public static TestTalveto_UMN Instance
        {
            get { return _instance; }
        }

        public override string EnglishName
        {
            get { return "TestTalveto_UMN"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            ObjRef obj_ref;
            // Passing false means empty input is not accepted; a cancel or other non-success
            // result is returned to Rhino unchanged.
            var rc = Rhino.Input.RhinoGet.GetOneObject("Select mesh to unify normals", false, ObjectType.Mesh, out obj_ref);
            if (rc != Result.Success)
                return rc;

            var mesh = obj_ref.Mesh();
            // Mesh() yields null when the referenced object has no mesh geometry, which ends the
            // command as a failure.
            if (null == mesh)
                return Result.Failure;

            // Edits go to a duplicate, so the document object stays unchanged unless Replace below
            // is reached.
            var new_mesh = mesh.DuplicateMesh();
            // The copy is unwelded before its orientation is unified; the true argument lets
            // Unweld modify normals.
            new_mesh.Unweld(180.0, true);
            var num_faces_flipped = new_mesh.UnifyNormals();
            // UnifyNormals returns how many faces it flipped; zero means nothing changed, so the
            // document is left as is and the command still succeeds.
            if (0 == num_faces_flipped)
            {
                RhinoApp.WriteLine("All face normals are already oriented in the same direction.");
                return Result.Success;
            }
            // Normals are recomputed after the flips so stored normals match the new face
            // orientation.
            new_mesh.Normals.ComputeNormals();
            // Replace keeps the original object id, so the object stays the same but with the
            // corrected mesh.
            doc.Objects.Replace(obj_ref.ObjectId, new_mesh);

            doc.Views.Redraw();
            RhinoApp.WriteLine("Reversed the orientation of {0} faces.", num_faces_flipped);
            return Result.Success;
        }
    }

    [CommandStyle(Style.Hidden)]
    public class TestRhinoCommonMeshPatch : Command
    {
        static TestRhinoCommonMeshPatch _instance;
        public TestRhinoCommonMeshPatch()
        {
            _instance = this;
        }

        ///<summary>The only instance of the TestRhinoCommonMeshPatch command.</summary>
        public static TestRhinoCommonMeshPatch Instance
        {
            get { return _instance; }
        }

        public override string EnglishName
        {
            get { return "TestRhinoCommonMeshPatch"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            Rhino.Input.Custom.GetObject go = new Rhino.Input.Custom.GetObject();
            go.SetCommandPrompt("select polyline");
            go.GeometryFilter = Rhino.DocObjects.ObjectType.Curve;
            if (go.Get() != Rhino.Input.GetResult.Object)
                return go.CommandResult();
            // Only PolylineCurve geometry passes this cast; any other curve type gives null and
            // the command ends with Success without adding anything.
            var pl = go.Object(0).Curve() as Rhino.Geometry.PolylineCurve;
            if (pl != null)
            {
                // Run the mesh patch function...
                var mesh = Rhino.Geometry.Mesh.CreatePatch(pl.ToPolyline(), doc.ModelAngleToleranceRadians, null, null, null, null, false, 0);
                if (null != mesh)
                    doc.Objects.AddMesh(mesh);
            }

            return Result.Success;
        }
    }



}
