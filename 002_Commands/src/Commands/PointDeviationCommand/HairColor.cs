/*
 * Six internal categories, and an unset value is OnSurface, not Unknown.
 */
namespace Commands.Commands.PointDeviationCommand
{
  enum HairColor
  {
    OnSurface,
    Good,
    Middle,
    Bad,
    Ignore,
    Unknown
  }
}
