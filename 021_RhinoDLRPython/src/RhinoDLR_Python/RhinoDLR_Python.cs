/*
 * Declares three enums that carry no behavior of their own. ModuleItemType and ModuleState give
 * every member an explicit value starting at zero, while StepResult sets only its first member.
 */
namespace RhinoDLR_Python
{
  using System;

  using IronPython.Runtime;
  using Microsoft.Scripting;
  using Microsoft.Scripting.Hosting;

  using Rhino;
  using Rhino.Geometry;
  using Rhino.Runtime;
  using Rhino.UI;

  using ScriptEditor.Model;

  using ScriptEditor;
  using ScriptEditor.Controls;

  enum ModuleItemType
  {
    Unknown = 0,
    Package = 1,
    Module = 2,
    Property = 3,
    Enum = 4,
    Function = 5,
    Event = 6
  }

  enum ModuleState
  {
    NotBuilt = 0,
    Building = 1,
    Built = 2,
    Dirty = 3
  }
  enum StepResult
  {
    NotDebugging = 0,
    /// <summary>
    /// These members are numbered implicitly from NotDebugging = 0, so StepIn is 1 and Break is 6;
    /// reordering them changes their numeric values.
    /// </summary>
    StepIn,
    StepOut,
    StepOver,
    Continue,
    RunToEnd,
    Break
  }
}
