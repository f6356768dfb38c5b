/*
 * Four internal layout choices, and an unset value means ViewProjection.
 */
namespace Commands.Commands.Make2DCommand
{
  enum LayoutStyle
  {
    ViewProjection,
    CPlane,
    Us4View,
    Eu4View
  }
}
