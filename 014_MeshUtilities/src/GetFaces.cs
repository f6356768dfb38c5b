/*
 * Sets up a sub-object pick limited to mesh faces, with the given prompt.
 */
using Rhino;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Geometry;
using Rhino.DocObjects;

namespace MeshUtilities
{
  class GetFaces : GetObject
  {
    public GetFaces(string prompt)
    {
      SetCommandPrompt(prompt);
      GeometryFilter = Rhino.DocObjects.ObjectType.MeshFace;
      SubObjectSelect = true;
    }
  }
}
