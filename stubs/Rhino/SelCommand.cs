// Stand-in for the host's selection command base (Rhino.Commands.SelCommand): selects every visible, unlocked object
// the command's filter accepts and tells how many were added to the selection.
using System.Linq;
using Rhino.DocObjects;

namespace Rhino.Commands
{
  public abstract class SelCommand : Command
  {
    protected abstract bool SelFilter(RhinoObject rhObj);

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var count = 0;
      foreach (var obj in doc.Objects.Where(o => o.IsSelectable() && o.IsSelected(false) == 0).ToList())
      {
        if (!SelFilter(obj)) continue;
        obj.Select(true);
        count++;
      }
      RhinoApp.WriteLine(count == 1 ? "1 object added to selection." : "{0} objects added to selection.", count);
      return count > 0 ? Result.Success : Result.Nothing;
    }
  }
}
