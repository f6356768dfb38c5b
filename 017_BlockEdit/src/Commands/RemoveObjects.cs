/*
 * Hidden sub-command that, once the shared checks confirm the editor is waiting for the
 * RemoveObject tool, asks the document's editor to remove objects from the block and returns its
 * result.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input.Custom;
using Rhino.DocObjects;
using Rhino.UI;

namespace BlockEdit.Commands
{
    [System.Runtime.InteropServices.Guid("c3db1a7b-a18a-44cc-adcc-9f2d5584bca3")]
    [CommandStyle (Style.Hidden | Style.DoNotRepeat | Style.NotUndoable)]
    public class RemoveObjects : SubCommand
    {
        public RemoveObjects()
            : base(CommandToRun.RemoveObject)
        {
        }

        public override string EnglishName => LOC.COMMANDNAME("BlockEditRemoveObjects");

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Cancels when there is no editor, when in-place editing is not set up, or when the
            // editor expects another tool.
            if (!IsOkayToRunCommand(doc, mode))
                return Result.Cancel;
            return GetEditor(doc).RemoveObjects(mode);
        }
    }
}
