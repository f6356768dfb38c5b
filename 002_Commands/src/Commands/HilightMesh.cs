using System.Collections.Generic;
using System.Drawing;
using Rhino.Display;
using Rhino.Geometry;

namespace Commands.Commands
{
  /// <summary>
  /// Preview of meshes a command is about to make: the positive set is drawn in one colour, the
  /// negative set in another, while Enabled.
  /// </summary>
  class HilightMesh : DisplayConduit
  {
    readonly List<Mesh> m_positive = new List<Mesh>();
    readonly List<Mesh> m_negative = new List<Mesh>();

    /// <summary>Replaces the meshes of one set with copies of the given ones.</summary>
    public void SetHiLightMeshes(List<Mesh> meshes, bool positive)
    {
      var set = positive ? m_positive : m_negative;
      set.Clear();
      foreach (var mesh in meshes)
        set.Add(mesh.DuplicateMesh());
    }

    protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
    {
      foreach (var mesh in m_positive)
        e.IncludeBoundingBox(mesh.GetBoundingBox(false));
      foreach (var mesh in m_negative)
        e.IncludeBoundingBox(mesh.GetBoundingBox(false));
    }

    protected override void PostDrawObjects(DrawEventArgs e)
    {
      foreach (var mesh in m_positive)
        e.Display.DrawMeshWires(mesh, Color.Red);
      foreach (var mesh in m_negative)
        e.Display.DrawMeshWires(mesh, Color.Blue);
    }
  }
}
