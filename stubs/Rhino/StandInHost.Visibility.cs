// Stand-in for the host's hide, show, lock, unlock and invert commands, which the project's macros run ("_-Hide name",
// "_-Show name", "_-Lock name", "_-Unlock name", "_-Invert"), and for the objects' visibility and lock state
// (RhinoObject.IsHidden, IsLocked): Hide and Lock act on the selected objects and file them under the typed set name
// (Enter for none); Show and Unlock act on the objects of the named set, or on all without a name; Invert selects the
// visible, unlocked objects that were not selected. The objects' modes are their attributes' (RhinoObject.Modes.cs).
using System.Collections.Generic;
using System.Linq;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;

namespace Rhino.DocObjects
{
  public partial class RhinoObject
  {
    public bool IsNormal => !IsHidden && !IsLocked;
    public bool IsSelectable() => IsNormal && !IsDeleted;
    internal string HiddenSet { get; set; }
    internal string LockedSet { get; set; }
  }
}

namespace Rhino.Runtime
{
  public static partial class StandInHost
  {
    static IEnumerable<Command> VisibilityCommands() => new Command[]
    {
      new VisibilityCommand("Hide", true, false), new VisibilityCommand("Show", false, false),
      new VisibilityCommand("Lock", true, true), new VisibilityCommand("Unlock", false, true), new InvertCommand()
    };

    static string SetName(string prompt)
    {
      var gs = new GetString();
      gs.SetCommandPrompt(prompt);
      gs.AcceptNothing(true);
      var rc = gs.Get();
      return rc == GetResult.String ? gs.StringResult() : rc == GetResult.Nothing ? "" : null;
    }

    class VisibilityCommand : Command
    {
      readonly string m_name;
      readonly bool m_on, m_lock;

      public VisibilityCommand(string name, bool on, bool lockObjects) { m_name = name; m_on = on; m_lock = lockObjects; }
      public override string EnglishName => m_name;

      protected override Result RunCommand(RhinoDoc doc, RunMode mode)
      {
        var set = SetName("Name of the set of objects (Enter for none)");
        if (set == null) return Result.Cancel;
        var count = 0;
        foreach (var obj in doc.Objects.ToList())
        {
          if (m_on && obj.IsSelected(false) > 0 && (m_lock ? doc.Objects.Lock(obj.Id, true) : doc.Objects.Hide(obj.Id, true)))
          {
            if (m_lock) obj.LockedSet = set; else obj.HiddenSet = set;
            count++;
          }
          else if (!m_on && (m_lock ? obj.IsLocked : obj.IsHidden) && (set.Length == 0 || set == (m_lock ? obj.LockedSet : obj.HiddenSet)) &&
                   (m_lock ? doc.Objects.Unlock(obj.Id, true) : doc.Objects.Show(obj.Id, true)))
          {
            if (m_lock) obj.LockedSet = null; else obj.HiddenSet = null;
            count++;
          }
        }
        return count > 0 ? Result.Success : Result.Nothing;
      }
    }

    class InvertCommand : Command
    {
      public override string EnglishName => "Invert";
      protected override Result RunCommand(RhinoDoc doc, RunMode mode)
      {
        foreach (var obj in doc.Objects.Where(o => o.IsSelectable()).ToList())
          obj.Select(obj.IsSelected(false) == 0);
        return Result.Success;
      }
    }
  }
}
