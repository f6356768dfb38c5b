/*
 * Opens a modal, resizable Eto dialog that holds two stacked 400 by 200 Rhino viewport controls,
 * parented to the Rhino main window.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.UI;
using Rhino.UI.Controls;
using Command = Rhino.Commands.Command;

namespace Commands.Commands.Developer
{
  [CommandStyle(Style.ScriptRunner)]
  public class TestMfcFreedomCommand : Command
  {
    public override string EnglishName => "TestMfcFreedom";

    class MfcFreedomForm : Dialog<Result>
    {
      public MfcFreedomForm()
      {
        Title = "Rhino Viewport in an Eto Control";
        Resizable = true;
        var rhinoViewport = new ViewportControl[]
        {
          new ViewportControl {Size = new Size(400, 200)},
          new ViewportControl {Size = new Size(400, 200)}
        };
        // Only the first viewport is renamed; the second keeps its default name.
        rhinoViewport[0].Viewport.Name = "GH_HACK";

        Content = new StackLayout
        {
          Padding = new Padding(2),
          Spacing = 5,
          HorizontalContentAlignment = HorizontalAlignment.Stretch,
          Items = { rhinoViewport[0], rhinoViewport[1] }
        };
      }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var form = new MfcFreedomForm();
      // ShowModal blocks until the dialog closes. No dialog result is read, so the command reports
      // success whatever the user does.
      form.ShowModal(RhinoEtoApp.MainWindow);
      return Result.Success;
    }
  }
}
