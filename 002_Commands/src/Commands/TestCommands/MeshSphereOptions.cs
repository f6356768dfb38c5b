/*
 * Holds the settings for a unit mesh sphere in one of three styles: UV, triangles or quads. It
 * links those settings to the command's persistent settings and to the command-line options of a
 * point prompt. A caller loads saved values with GetSetting, then on each prompt round calls
 * AddGetOptions, and after an option is picked calls UpdateGetOptions; it reads Mesh for the
 * sphere and writes values back with SetSetting. The m_* value fields are the shared state, while
 * the option objects and index fields only carry values between them and the prompt.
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
  internal class MeshSphereOptions
  {
    /// <summary>
    /// Chooses both which Mesh factory the Mesh property calls and which options AddGetOptions
    /// shows.
    /// </summary>
    enum MeshSphereStyle
    {
      UV,
      Triangles,
      Quads
    }

    private MeshSphereStyle m_style;
    private int m_vertical_faces;
    private int m_around_faces;
    private int m_tri_subdivisions;
    private int m_quad_subdivisions;

    public MeshSphereOptions()
    {
      SetDefaults();
    }

    /// <summary>
    /// These are the same values GetSetting falls back to when a key is missing.
    /// </summary>
    public void SetDefaults()
    {
      m_style = MeshSphereStyle.UV;
      m_vertical_faces = 10;
      m_around_faces = 10;
      m_tri_subdivisions = 1;
      m_quad_subdivisions = 1;
    }

    public void GetSetting(Command command)
    {
      m_style = command.Settings.GetEnumValue("Style", MeshSphereStyle.UV);
      // Each value is read with the same bounds the option objects use: at least 2 vertical faces
      // and at least 3 around faces; subdivisions run from 0 to 7 for triangles and from 0 to 8
      // for quads.
      m_vertical_faces = command.Settings.GetInteger("VerticalFaces", 10, 2, true);
      m_around_faces = command.Settings.GetInteger("AroundFaces", 10, 3, true);
      m_tri_subdivisions = command.Settings.GetInteger("TriSubdivisions", 1, 0, 7);
      m_quad_subdivisions = command.Settings.GetInteger("QuadSubdivisions", 1, 0, 8);
    }

    public void SetSetting(Command command)
    {
      command.Settings.SetEnumValue("Style", m_style);
      command.Settings.SetInteger("VerticalFaces", m_vertical_faces);
      command.Settings.SetInteger("AroundFaces", m_around_faces);
      command.Settings.SetInteger("TriSubdivisions", m_tri_subdivisions);
      command.Settings.SetInteger("QuadSubdivisions", m_quad_subdivisions);
    }

    /// <summary>
    /// Each option object is created once, on the first AddGetOptions call, and then kept, so a
    /// typed value survives the prompt being cleared and rebuilt each round.
    /// </summary>
    OptionInteger m_opt_vertical_faces;
    OptionInteger m_opt_around_faces;
    OptionInteger m_opt_tri_subdivisions;
    OptionInteger m_opt_quad_subdivisions;
    /// <summary>
    /// Holds the index each option received in the latest AddGetOptions call; -1 marks an option
    /// that was not added.
    /// </summary>
    int m_idx_style = -1;
    int m_idx_vertical_faces = -1;
    int m_idx_around_faces = -1;
    int m_idx_tri_subdivisions = -1;
    int m_idx_quad_subdivisions = -1;

    public void AddGetOptions(GetPoint get)
    {
      // The option objects are seeded from the fields, so GetSetting must run before the first
      // call for saved values to appear.
      if (null == m_opt_vertical_faces)
        m_opt_vertical_faces = new OptionInteger(m_vertical_faces, true, 2);

      if (null == m_opt_around_faces)
        m_opt_around_faces = new OptionInteger(m_around_faces, true, 3);

      if (null == m_opt_tri_subdivisions)
        m_opt_tri_subdivisions = new OptionInteger(m_tri_subdivisions, 0, 7);

      if (null == m_opt_quad_subdivisions)
        m_opt_quad_subdivisions = new OptionInteger(m_quad_subdivisions, 0, 8);

      // Only the current style's options are added, so the indices are cleared first; otherwise an
      // index left from an earlier style could match a newly added option.
      m_idx_vertical_faces = -1;
      m_idx_around_faces = -1;
      m_idx_tri_subdivisions = -1;
      m_idx_quad_subdivisions = -1;

      m_idx_style = get.AddOptionEnumList("Style", m_style);
      switch (m_style)
      {
        case MeshSphereStyle.UV:
          m_idx_vertical_faces = get.AddOptionInteger("VerticalFaces", ref m_opt_vertical_faces);
          m_idx_around_faces = get.AddOptionInteger("AroundFaces", ref m_opt_around_faces);
          break;

        case MeshSphereStyle.Triangles:
          // Both subdivision options share the name Subdivisions, and the style decides which
          // option object and range stand behind it.
          m_idx_tri_subdivisions = get.AddOptionInteger("Subdivisions", ref m_opt_tri_subdivisions);
          break;

        case MeshSphereStyle.Quads:
          m_idx_quad_subdivisions = get.AddOptionInteger("Subdivisions", ref m_opt_quad_subdivisions);
          break;
      }
    }

    /// <summary>
    /// Call this only after a Get on the same prompt that AddGetOptions filled. A Style pick only
    /// sets m_style, so the caller must rebuild the options before the next Get.
    /// </summary>
    public void UpdateGetOptions(GetPoint get)
    {
      if (GetResult.Option == get.Result())
      {
        if (m_idx_style == get.Option().Index)
        {
          m_style = get.GetSelectedEnumValue<MeshSphereStyle>();
          return;
        }

        if (m_idx_vertical_faces == get.Option().Index)
        {
          m_vertical_faces = m_opt_vertical_faces.CurrentValue;
          return;
        }

        if (m_idx_around_faces == get.Option().Index)
        {
          m_around_faces = m_opt_around_faces.CurrentValue;
          return;
        }

        if (m_idx_tri_subdivisions == get.Option().Index)
        {
          m_tri_subdivisions = m_opt_tri_subdivisions.CurrentValue;
          return;
        }

        if (m_idx_quad_subdivisions == get.Option().Index)
        {
          m_quad_subdivisions = m_opt_quad_subdivisions.CurrentValue;
          return;
        }
      }
    }

    /// <summary>
    /// Get the unit sphere that has the current setttings.
    /// </summary>
    public Mesh Mesh
    {
      get
      {
        // The sphere is centered on the world origin; callers place and size it with a transform.
        Plane plane = Plane.WorldXY;
        Sphere sphere = new Sphere(plane, 1.0);
        switch (m_style)
        {
          case MeshSphereStyle.UV:
            // Only the UV style uses the face counts; the other two styles use only their own
            // subdivision level.
            return Mesh.CreateFromSphere(sphere, m_vertical_faces, m_around_faces);

          case MeshSphereStyle.Triangles:
            return Mesh.CreateIcoSphere(sphere, m_tri_subdivisions);

          case MeshSphereStyle.Quads:
            return Mesh.CreateQuadSphere(sphere, m_quad_subdivisions);

          default:
            throw new ArgumentOutOfRangeException();
        }
      }
    }
  }
}
