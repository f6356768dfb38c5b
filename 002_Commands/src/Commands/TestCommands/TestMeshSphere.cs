/*
 * A hidden command that builds a mesh sphere in two prompts: first a center point, then a radius
 * given as a typed number or a picked rim point. The style options from MeshSphereOptions are
 * offered at both prompts. Options are loaded from the command settings at the start and saved
 * only after a mesh has been added. The last radius is kept on the command instance and offered as
 * the default number on the next run.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

namespace Commands.Commands.TestCommands
{
  [CommandStyle(Style.Hidden)]
  public class TestMeshSphere : Command
  {
    public override string EnglishName
    {
      get { return "TestMeshSphere"; }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var options = new MeshSphereOptions();
      options.GetSetting(this);

      GetPoint get_center = new GetPoint();
      get_center.SetCommandPrompt("Center of mesh sphere");
      GetResult rc;
      // Options are cleared and added again every round because a Style change alters which
      // options exist; the loop ends on any result that is not an option pick.
      for (; ; )
      {
        get_center.ClearCommandOptions();
        options.AddGetOptions(get_center);

        rc = get_center.Get();

        if (GetResult.Option != rc)
          break;

        options.UpdateGetOptions(get_center);
      }
      if (rc != GetResult.Point)
        return Result.Cancel;
      Point3d sphere_center = get_center.Point();
      
      GetMeshSpherePoint get_m;
      Point3d base_point = sphere_center;
      
      get_m = new GetMeshSpherePoint(base_point);

      get_m.SetCommandPrompt("Radius of mesh sphere");

      get_m.SetDefaultNumber(m_radius);

      get_m.AcceptNumber(true, false);
      for (; ;)
      {
        get_m.ClearCommandOptions();
        options.AddGetOptions(get_m);
        // The mesh is refreshed every round so the prompt works with a unit sphere that matches
        // the current options.
        get_m.Mesh = options.Mesh;

        rc = get_m.Get();

        if (GetResult.Option != rc)
          break;

        options.UpdateGetOptions(get_m);
      }

      if (rc == GetResult.Number)
      {
        // Math.Abs turns a typed -2 into a radius of 2.
        double sphere_radius = Math.Abs(get_m.Number());
        Transform xform = Transform.Identity;
        if (get_m.CalculateTransform(get_m.View().ActiveViewport,sphere_radius,ref xform))
        {
          Mesh mesh = get_m.Mesh;
          if (null != mesh)
          {
            mesh.Transform(xform);
            doc.Objects.AddMesh(get_m.Mesh);

            m_radius = sphere_radius;
          }
        }
      }
      else if (rc == GetResult.Point)
      {
        Point3d sphere_rim = get_m.Point();
        Transform xform = Transform.Identity;
        if (get_m.CalculateTransform(get_m.View().ActiveViewport, sphere_rim, ref xform))
        {
          Mesh mesh = get_m.Mesh;
          if (null != mesh)
          {
            mesh.Transform(xform);
            doc.Objects.AddMesh(get_m.Mesh);

            // For a rim pick, the stored radius is the distance from the center to that point.
            m_radius = sphere_center.DistanceTo(sphere_rim);
          }
        }
      }
      else
        return Result.Cancel;
      options.SetSetting(this);
      doc.Views.Redraw();
      return Result.Success;
    }

    double m_radius = 1.0;
  }
}
