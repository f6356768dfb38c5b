/*
 * Holds the tool each BlockEdit sub-command answers to and gates every run against the document's
 * editor state.
 */
using Rhino;
using Rhino.Commands;
using Rhino.UI;

namespace BlockEdit.Commands
{
    /// <summary>
    /// A common base class for BlockEdit tool sub-commands.
    /// </summary>
    [CommandStyle(Style.Hidden | Style.DoNotRepeat | Style.NotUndoable)]
    public abstract class SubCommand : Command
    {
        protected SubCommand(CommandToRun command)
        {
            CommandToRun = command;
        }

        CommandToRun CommandToRun { get; }

        /// <summary>
        /// Returns true only when an editor exists for the document and its current CommandToRun
        /// equals this sub-command's tool.
        /// </summary>
        protected bool IsOkayToRunCommand(RhinoDoc doc, RunMode mode)
        {
            var editor = GetEditor(doc);
            if (editor == null)
                return false;
            // An edit item whose model is not yet prepared blocks the run; the error goes to a
            // dialog when interactive, else to the command line, and uses the same title for every
            // sub-command.
            if ((editor.Collection.EditItem != null) && !editor.Collection.ModelPreparedForEdit)
            {
                var msg = Localization.LocalizeString(
                    "Command only allowed when in InPlaceBlockEdit mode", this, 4);
                if (mode == RunMode.Interactive)
                {
                    Dialogs.ShowMessage(msg, Localization.LocalizeString("Add Objects Error", this, 5),
                        ShowMessageButton.OK, ShowMessageIcon.Error);
                }
                else
                {
                    RhinoApp.WriteLine(msg);
                }
                return false;
            }
            return editor.CommandToRun == CommandToRun;
        }

        internal Editor GetEditor(RhinoDoc doc)
        {
            return Editor.Get(doc.RuntimeSerialNumber);
        }
    }
}
