// Stand-in for the host's command style attribute (Rhino.Commands.CommandStyleAttribute): read by nothing here, the
// stand-in host runs every command the same way.
using System;

namespace Rhino.Commands
{
  [Flags]
  public enum Style
  {
    None = 0,
    Hidden = 1,
    ScriptRunner = 2,
    Transparent = 4,
    DoNotRepeat = 8,
    NotUndoable = 16
  }

  [AttributeUsage(AttributeTargets.Class)]
  public sealed class CommandStyleAttribute : Attribute
  {
    public CommandStyleAttribute(Style styles) { Styles = styles; }
    public Style Styles { get; }
  }
}
