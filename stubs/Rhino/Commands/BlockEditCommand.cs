// Stand-in for the host's BlockEdit hook (Rhino.Commands.BlockEditCommand): a plug-in replaces the built-in BlockEdit
// command with its own; the built-in command then hands every run to the replacement.
namespace Rhino.Commands
{
  public abstract class BlockEditCommand
  {
    public static BlockEditCommand Replacement { get; private set; }

    public static void ReplaceWith(BlockEditCommand replacement) { Replacement = replacement; }

    /// <summary>Whether a block is being edited in the document.</summary>
    public abstract bool IsBlockEditing(RhinoDoc doc);

    public abstract Result RunCommand(RhinoDoc doc, RunMode mode);
  }
}

namespace Rhino.Runtime
{
  public static partial class StandInHost
  {
    /// <summary>The built-in BlockEdit: without a replacement the stand-in has no block editor of its own.</summary>
    class BuiltInBlockEditCommand : Commands.Command
    {
      public override string EnglishName => "BlockEdit";
      protected override Commands.Result RunCommand(RhinoDoc doc, Commands.RunMode mode)
      {
        if (Commands.BlockEditCommand.Replacement != null)
          return Commands.BlockEditCommand.Replacement.RunCommand(doc, mode);
        RhinoApp.WriteLine("No block editor is loaded.");
        return Commands.Result.Nothing;
      }
    }
  }
}
