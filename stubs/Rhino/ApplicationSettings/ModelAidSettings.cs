// Stand-in for the host's modelling aids (Rhino.ApplicationSettings.ModelAidSettings): the object snap switch and
// modes, kept for the session (the stand-in host does not snap).
using System;

namespace Rhino.ApplicationSettings
{
  [Flags]
  public enum OsnapModes
  {
    None = 0,
    Near = 2,
    Focus = 8,
    Center = 0x20,
    Vertex = 0x40,
    Knot = 0x80,
    Quadrant = 0x200,
    Midpoint = 0x800,
    Intersection = 0x2000,
    End = 0x20000,
    Perpendicular = 0x80000,
    Tangent = 0x200000,
    Point = 0x8000000
  }

  public static partial class ModelAidSettings
  {
    public static bool Osnap { get; set; }
    public static OsnapModes OsnapModes { get; set; } = OsnapModes.End | OsnapModes.Near | OsnapModes.Point;
  }
}
