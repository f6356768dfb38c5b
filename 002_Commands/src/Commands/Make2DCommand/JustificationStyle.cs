/*
 * Two internal justification choices, and an unset value means LeftJustified.
 */
namespace Commands.Commands.Make2DCommand
{
  enum JustificationStyle
  {
    LeftJustified,
    Centered
  }
}
