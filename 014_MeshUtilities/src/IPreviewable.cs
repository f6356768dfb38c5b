using Rhino.Display;
using Rhino.Geometry;

namespace MeshUtilities
{
  interface IPreviewable
  {
    /// <summary>
    /// Retrieve all lines that are to be visualized with
    /// line color and thickness defined on a per model basis.
    /// </summary>
    /// <seealso cref="OnAfterDrawOverlay"/>
    System.Collections.Generic.List<Line> Lines { get; }

    /// <summary>
    /// Called after drawing routines. Use this section to draw
    /// special attributes using the specified colors and thickness unconditionally
    /// on a per model basis.
    /// </summary>
    /// <seealso cref="Lines"/>
    void OnAfterDrawOverlay();
  }
}
