// Stand-in for the host's command dialog (Rhino.UI.Forms.CommandDialog): an Eto dialog with OK and Cancel buttons
// whose result is the command's result, Success for OK and Cancel otherwise. Shown semi-modally it is shown modally.
using Eto.Forms;
using Rhino.Commands;

namespace Rhino.UI.Forms
{
  public class CommandDialog : Dialog<Result>
  {
    public CommandDialog()
    {
      Result = Result.Cancel;
      DefaultButton = new Button { Text = Localization.LocalizeString("OK", 1) };
      DefaultButton.Click += (sender, e) => Close(Result.Success);
      AbortButton = new Button { Text = Localization.LocalizeString("Cancel", 2) };
      AbortButton.Click += (sender, e) => Close(Result.Cancel);
      PositiveButtons.Add(DefaultButton);
      NegativeButtons.Add(AbortButton);
    }

    public Result ShowSemiModal(RhinoDoc doc, Window parent) => ShowModal(parent);
  }
}
