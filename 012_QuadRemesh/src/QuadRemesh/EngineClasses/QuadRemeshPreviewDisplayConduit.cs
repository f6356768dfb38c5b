using System;
using System.Drawing;
using Rhino.Display;
using Rhino.Geometry;

namespace QuadRemesh.EngineClasses
{
  /// <summary>Draws the preview of one object's remesh: its quad mesh, or the SubD made from it.</summary>
  public class QuadRemeshPreviewDisplayConduit : DisplayConduit
  {
    /// <summary>The id of the object the preview belongs to.</summary>
    public Guid Id { get; set; }
    public Mesh DisplayMesh { get; set; }
    public SubD DisplaySubD { get; set; }
    public bool DrawSubD { get; set; }

    protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
    {
      if (DisplayMesh != null)
        e.IncludeBoundingBox(DisplayMesh.GetBoundingBox(false));
    }

    protected override void PostDrawObjects(DrawEventArgs e)
    {
      if (DrawSubD && DisplaySubD != null)
        e.Display.DrawSubDWires(DisplaySubD, Color.Black, 1);
      else if (DisplayMesh != null)
        e.Display.DrawMeshWires(DisplayMesh, Color.Black);
    }
  }
}
