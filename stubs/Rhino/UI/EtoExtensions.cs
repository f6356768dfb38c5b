// Stand-in for the host's Eto window helpers (Rhino.UI.EtoExtensions): a window's position is kept for the session
// under its type's name.
using System.Collections.Generic;

namespace Rhino.UI
{
  public static partial class EtoExtensions
  {
    static readonly Dictionary<string, Eto.Drawing.Point> g_positions = new Dictionary<string, Eto.Drawing.Point>();

    public static bool RestorePosition(this Eto.Forms.Window window)
    {
      if (!g_positions.TryGetValue(window.GetType().FullName, out var location)) return false;
      window.Location = location;
      return true;
    }

    public static void SavePosition(this Eto.Forms.Window window)
    {
      g_positions[window.GetType().FullName] = window.Location;
    }
  }
}
