/*
 * Opens the Tutorials panel by its id and always reports Success, doing nothing with the document.
 */
using Rhino;
using Rhino.DocObjects;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.UI;

namespace Commands.Commands
{
  public class Tutorials : Command
  {
    public override string EnglishName => LOC.COMMANDNAME("Tutorials");

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      Rhino.UI.Panels.OpenPanel(Rhino.UI.DialogPanels.TutorialsPanel.Id);
      return Result.Success;
    }
  }
}
