/*
 * Hidden sub-command that, once the shared checks confirm the editor is waiting for the BasePoint
 * tool, asks the document's editor to pick a new insertion point and returns its result.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Input.Custom;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.UI;

namespace BlockEdit.Commands
{
    [System.Runtime.InteropServices.Guid("5776361d-2eb1-449c-af07-1da8b81d59fe")]
    [CommandStyle (Style.Hidden | Style.DoNotRepeat | Style.NotUndoable)]
    public class PickInsertionPoint : SubCommand
    {
        public PickInsertionPoint()
            : base(CommandToRun.BasePoint)
        {
        }

        public override string EnglishName => LOC.COMMANDNAME("BlockEditPickInsertionPoint");

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Cancels when there is no editor, when in-place editing is not set up, or when the
            // editor expects another tool.
            if (!IsOkayToRunCommand(doc, mode))
                return Result.Cancel;
            return GetEditor(doc).PickInsertionPoint(mode);
        }
    }
}
