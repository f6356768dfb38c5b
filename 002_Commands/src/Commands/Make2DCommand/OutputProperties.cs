/*
 * Three internal output choices, and an unset value means FromInputObjects.
 */
namespace Commands.Commands.Make2DCommand
{
  enum OutputProperties
  {
    FromInputObjects,
    ByOutputLayers,
    MaintainSourceLayers
  }
}
