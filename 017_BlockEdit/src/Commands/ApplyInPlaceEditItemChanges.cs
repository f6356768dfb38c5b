/*
 * Hidden sub-command that, once the shared checks confirm the editor is waiting for the
 * ApplyInPlaceEditItemChanges tool, asks the document's editor to apply the pending in-place edit
 * changes and returns its result.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Input.Custom;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.UI;

namespace BlockEdit.Commands
{
    [System.Runtime.InteropServices.Guid("adae4b88-4899-4a00-a5fc-542e72663ca0")]
    [CommandStyle (Style.Hidden | Style.DoNotRepeat | Style.NotUndoable)]
    public class ApplyInPlaceEditItemChanges : SubCommand
    {
        public ApplyInPlaceEditItemChanges()
            : base(CommandToRun.ApplyInPlaceEditItemChanges)
        {
        }
        public override string EnglishName => LOC.COMMANDNAME("BlockEditApplyInPlaceEditItemChanges");

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Cancels when there is no editor, when in-place editing is not set up, or when the
            // editor expects another tool.
            if (!IsOkayToRunCommand(doc, mode))
                return Result.Cancel;
            return GetEditor(doc).ApplyInPlaceEditItemChangesCommand(mode);
        }
    }
}
