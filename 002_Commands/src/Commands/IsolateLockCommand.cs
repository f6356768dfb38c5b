/*
 * Locks everything except the user's pick, as the locking counterpart of isolate. Picked objects
 * are selected, the selection is inverted, and the scripted Lock command is run with a fixed name
 * that UnisolateLock passes to Unlock. A count of visible, unlocked objects, taken before the
 * pick, lets the command refuse a pick that covers all of them.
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
  public class IsolateLockCommand : Command
  {
    public override string EnglishName => LOC.COMMANDNAME("IsolateLock");
    public static string LockName => "$$IsolateLock$$";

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
      // Counts normal, active and reference objects that are neither locked nor hidden.
      int total_objects = doc.Objects.FindByFilter(settings).Length;

      GetObject go = new GetObject();
      go.SetCommandPrompt(Localization.LocalizeString("Select objects to isolate lock", 291));
      go.GroupSelect = true;
      go.SubObjectSelect = false;
      go.GetMultiple(1, 0);
      if (go.CommandResult() != Result.Success)
        return go.CommandResult();

      int objects_to_isolate = go.ObjectCount;
      // Equal counts mean Invert would select nothing, so there would be nothing to lock.
      if (objects_to_isolate == total_objects)
      {
        RhinoApp.WriteLine(Localization.LocalizeString("Unable to isolate lock, all objects were selected.", 1266));
        return Result.Nothing;
      }

      // Selecting the picks here is what lets Invert turn the rest into the selection.
      for (int i = 0; i < go.ObjectCount; i++)
      {
        var obj = go.Object(i).Object();
        if (obj != null)
          obj.Select(true);
      }

      // turn off redraw so the view doesn't update
      doc.Views.RedrawEnabled = false;

      // Invert selection and lock
      RhinoApp.RunScript("_-Invert", false);
      RhinoApp.RunScript("_-Lock " + LockName, false);

      // Reselect objects that were preselected
      if (go.ObjectsWerePreselected)
      {
        for (int i = 0; i < go.ObjectCount; i++)
        {
          var obj = go.Object(i).Object();
          if (obj != null)
            obj.Select(true);
        }
      }
      // Turned back on for every path past the pick; the earlier returns happen before redraw was
      // switched off.
      doc.Views.RedrawEnabled = true;
      return Result.Success;
    }
  }

  [CommandStyle(Style.ScriptRunner)]
  public class SampleCsUnisolateLock : Command
  {
    public override string EnglishName => LOC.COMMANDNAME("UnisolateLock");

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // Hands Unlock the same name string that IsolateLock used.
      RhinoApp.RunScript("_-Unlock " + IsolateLockCommand.LockName, false);
      return Result.Success;
    }
  }
}
