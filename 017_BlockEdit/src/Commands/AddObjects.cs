/*
 * Hidden sub-command that, once the shared checks confirm the editor is waiting for the AddObject
 * tool, hands the add-objects step to the document's editor and returns that editor's result.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;

namespace BlockEdit.Commands
{
    [System.Runtime.InteropServices.Guid("F033A332-9C51-4219-B882-E00E4E092D92")]
    [CommandStyle(Style.Hidden | Style.DoNotRepeat | Style.NotUndoable)]
    public class AddObjects : SubCommand
    {
        public AddObjects()
            : base(CommandToRun.AddObject)
        {
        }

        public override string EnglishName => LOC.COMMANDNAME("BlockEditAddObjects");

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Cancels when there is no editor, when in-place editing is not set up, or when the
            // editor is waiting for a different tool.
            if (!IsOkayToRunCommand(doc, mode))
                return Result.Cancel;
            return GetEditor(doc).AddObjects(mode);
        }
    }
}
