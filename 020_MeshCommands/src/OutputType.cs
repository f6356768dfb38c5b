/*
 * Names the output kinds; Unset is first, so it is the default value.
 */
namespace MeshCommands
{
  enum OutputType
  {
    Unset,
    SubD,
    LimitSurfaceMesh,
    NurbsSurfaces
  }
}
