// Stand-in for the host's command style attribute (Rhino.Commands.CommandStyleAttribute): a transparent command may
// run while another command waits for input.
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

  public abstract partial class Command
  {
    internal bool IsTransparent =>
      Attribute.GetCustomAttribute(GetType(), typeof(CommandStyleAttribute)) is CommandStyleAttribute a && (a.Styles & Style.Transparent) != 0;
  }
}
