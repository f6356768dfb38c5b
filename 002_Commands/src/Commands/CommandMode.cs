/*
 * Lists seven command modes as a public enum, and an unset CommandMode value defaults to Extract,
 * the member numbered zero.
 */
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

namespace Commands.Commands
{
  public enum CommandMode
  {
    Extract,
    Collapse,
    SelectFaces,
    SelectEdges,
    Border,
    CopyFaces,
    CopyEdges
  }
}
