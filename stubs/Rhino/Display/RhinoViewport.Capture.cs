// Stand-in for the host's viewport transforms (Rhino.Display.RhinoViewport.GetTransform) as a view capture sets them,
// and the drawing pipeline's viewport (Rhino.Display.DisplayPipeline.Viewport).
using System;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
  public enum CoordinateSystem
  {
    World = 0,
    Camera = 1,
    Clip = 2,
    Screen = 3
  }
}

namespace Rhino.Display
{
  public partial class RhinoViewport
  {
    /// <summary>World to screen pixels (x to the right, y down the screen), set by whoever sizes the viewport.</summary>
    internal Transform WorldToScreen { get; set; } = Transform.Identity;

    public Transform GetTransform(CoordinateSystem sourceSystem, CoordinateSystem destinationSystem)
    {
      if (sourceSystem == destinationSystem)
        return Transform.Identity;
      if (sourceSystem == CoordinateSystem.World && destinationSystem == CoordinateSystem.Screen)
        return WorldToScreen;
      throw new NotSupportedException("The stand-in viewport only maps world to screen coordinates.");
    }
  }

  public partial class DisplayPipeline
  {
    public RhinoViewport Viewport { get; internal set; }
  }
}
