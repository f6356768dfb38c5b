/*
 * Isolates the user's pick by selecting it, inverting the selection and hiding everything else
 * through scripted commands. The hide uses a fixed name, and the companion command passes the same
 * name to Show to bring those objects back. Visible, unlocked objects are counted first, so the
 * command can refuse a pick that would leave nothing to hide.
 */
using System;
using Rhino;
using Rhino.Collections;
using Rhino.Geometry;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Display;
using Rhino.UI;

namespace Commands.Commands
{
  [CommandStyle(Style.ScriptRunner)]
  public class IsolateCommand : Rhino.Commands.Command
  {
    public override string EnglishName => LOC.COMMANDNAME("Isolate");

    public static string HideName => "$$Isolate$$";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var settings = new ObjectEnumeratorSettings
      {
        NormalObjects = true,
        LockedObjects = false,
        HiddenObjects = false,
        ActiveObjects = true,
        ReferenceObjects = true
      };
      // Example: with 12 visible unlocked objects, picking all 12 is refused below, while picking
      // 4 leaves 8 to be inverted into the selection and hidden.
      int total_objects = doc.Objects.FindByFilter(settings).Length;

      // Get the objects to isolate
      GetObject go = new GetObject();
      go.SetCommandPrompt(Localization.LocalizeString("Select objects to isolate", 248));
      go.GroupSelect = true;
      go.SubObjectSelect = false;
      go.GetMultiple(1, 0);
      if (go.CommandResult() != Result.Success)
        return go.CommandResult();

      int objects_to_isolate = go.ObjectCount;
      if (objects_to_isolate == total_objects)
      {
        RhinoApp.WriteLine(Localization.LocalizeString("Unable to isolate, all objects were selected.", 273));
        return Result.Nothing;
      }

      // The picks must be selected before Invert runs, since Invert works on the current
      // selection.
      for (int i = 0; i < go.ObjectCount; i++)
      {
        RhinoObject obj = go.Object(i).Object();
        if (obj != null)
          obj.Select(true);
      }

      // turn off redraw so the view doesn't update
      doc.Views.RedrawEnabled = false;

      // Invert selection and hide
      RhinoApp.RunScript("_-Invert", false);
      RhinoApp.RunScript("_-Hide " + HideName, false);

      // Reselect objects that were preselected
      if (go.ObjectsWerePreselected)
      {
        // Invert deselected the picks, so preselected objects are selected again to leave the
        // selection as the user had it.
        for (int i = 0; i < go.ObjectCount; i++)
        {
          RhinoObject obj = go.Object(i).Object();
          if (obj != null)
            obj.Select(true);
        }
      }
      doc.Views.RedrawEnabled = true;
      return Result.Success;
    }
  }

  [CommandStyle(Style.ScriptRunner)]
  public class SampleCsUnisolate : Command
  {
    public override string EnglishName => LOC.COMMANDNAME("Unisolate");

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // Passes the same name that Isolate's hide step used.
      RhinoApp.RunScript("_-Show " + IsolateCommand.HideName, false);
      return Result.Success;
    }
  }
}
