/*
 * Two commands that build a mesh from a rectangle or a box the user draws, with face counts along
 * each direction that the user can change during the pick. The counts are loaded from settings and
 * clamped to at least 1. They are handed by reference to the pick so that edits come back, and
 * they are saved again only after the mesh is added.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Render;
using Rhino.Display;
using Rhino.UI;

namespace Commands.Commands
{
  public class MeshPlaneCommand : Rhino.Commands.Command
  {
    public override string EnglishName => LOC.COMMANDNAME("MeshPlane");

    int m_num_x = 10;
    int m_num_y = 10;

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      m_num_x = Settings.GetInteger("XCount", m_num_x, 1, Int32.MaxValue);
      m_num_y = Settings.GetInteger("YCount", m_num_y, 1, Int32.MaxValue);

      Point3d[] pts;
      Rhino.Commands.Result rc = RhinoGet.GetRectangleWithCounts(1, ref m_num_x, 1, ref m_num_y, out pts);

      if (rc == Rhino.Commands.Result.Success)
      {
        // The plane's origin is pts[0], its x axis runs toward pts[1], and pts[3] fixes the y
        // direction, so the rectangle lies in this plane.
        Plane plane = new Plane(pts[0], pts[1], pts[3]);

        double s, t;
        // pts[0] is the origin, so s and t are 0. pts[2] then gives the far corner, for example
        // (5, 3) for a 5 by 3 rectangle, which makes the intervals [0,5] and [0,3].
        plane.ClosestParameter(pts[0], out s, out t);

        double s1, t1;
        plane.ClosestParameter(pts[2], out s1, out t1);

        Interval xinterval = new Interval(s, s1);
        Interval yinterval = new Interval(t, t1);

        Mesh mesh = Mesh.CreateFromPlane(plane, xinterval, yinterval, m_num_x, m_num_y);


        Guid id = doc.Objects.AddMesh(mesh); // returns Guid.Empty on failure
        if (id == Guid.Empty)
          return Result.Failure;
        else
        {
          doc.Views.Redraw();
          Settings.SetInteger("XCount", m_num_x);
          Settings.SetInteger("YCount", m_num_y);
        }
      }

      return rc;
    }
  }

  public class MeshBoxCommand : Rhino.Commands.Command
  {
    public override string EnglishName => LOC.COMMANDNAME("MeshBox");

    private int m_num_x = 10;
    private int m_num_y = 10;
    private int m_num_z = 10;

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      m_num_x = Settings.GetInteger("XCount", m_num_x, 1, Int32.MaxValue);
      m_num_y = Settings.GetInteger("YCount", m_num_y, 1, Int32.MaxValue);
      m_num_z = Settings.GetInteger("ZCount", m_num_z, 1, Int32.MaxValue);

      Point3d[] pts;
      Rhino.Commands.Result rc = RhinoGet.GetBoxWithCounts(1, ref m_num_x, 1, ref m_num_y, 1, ref m_num_z, out pts);
      if (rc == Rhino.Commands.Result.Success)
      {
        // The box's corner points from the pick go straight to the mesh builder, together with the
        // three counts.
        Mesh mesh = Mesh.CreateFromBox(pts, m_num_x, m_num_y, m_num_z);
        Guid id = doc.Objects.AddMesh(mesh); // returns Guid.Empty on failure
        if (id == Guid.Empty)
          return Result.Failure;
        else
        {
          doc.Views.Redraw();
          Settings.SetInteger("XCount", m_num_x);
          Settings.SetInteger("YCount", m_num_y);
          Settings.SetInteger("ZCount", m_num_z);
        }
      }
      return rc;
    }
  }
}
