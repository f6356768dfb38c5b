/*
 * Runs the BlockEdit command and installs a hook so the host's block-edit entry point routes back
 * into this plug-in's editor. Each run goes through RunHook, which asks the document's editor to
 * edit in place. If the editor hands back a linked instance id, the document serial number and
 * mode are saved and the run is deferred to the next idle event. There, RunCommandHelper runs
 * again with linked-block editing forced. Any new run first clears a pending deferred edit.
 */
using System;
using System.Runtime.InteropServices;
using Rhino;
using Rhino.Commands;
using Rhino.UI;
using Rhino.DocObjects;
using Rhino.Runtime;

namespace BlockEdit.Commands
{
    [System.Runtime.InteropServices.Guid("dd171fc6-2b66-468c-870c-687fa0617da5")]
    [Rhino.Commands.CommandStyle(Rhino.Commands.Style.NotUndoable)]
    public class BlockEditCommand : Rhino.Commands.Command
    {
        /// <summary>
        /// Hook object handed to the host's BlockEdit replacement slot; it forwards back into this
        /// command.
        /// </summary>
        CommandHook _hook;
        /// <summary>
        /// Document serial number, run mode and linked instance id saved for the deferred idle run;
        /// all are meaningful only while the idle handler is attached.
        /// </summary>
        uint _runCommandDocSn;
        RunMode _runCommandMode;
        Guid _linkedInstanceToEdit = Guid.Empty;

        public BlockEditCommand()
        {
            // Rhino only creates one instance of each command class defined in a
            // plug-in, so it is safe to store a refence in a static property.
            Instance = this;
            _hook = new CommandHook(this);
            // Installs the hook only when no other replacement has been registered.
            if (Rhino.Commands.BlockEditCommand.Replacement == null)
            {
                _hook = new CommandHook(this);
                Rhino.Commands.BlockEditCommand.ReplaceWith(_hook);
            }
        }

        ///<summary>The only instance of this command.</summary>
        public static BlockEditCommand Instance { get; private set; }

        public static void DoHelp()
        {
            if (Instance != null)
                Rhino.UI.RhinoHelp.Show("commands/blockedit.htm");
        }

        public override string EnglishName => LOC.COMMANDNAME("BlockEdit");

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (doc == null)
                return Result.Failure;

            // Drops any deferred linked-block edit left over from an earlier run, so only the
            // latest request can reach the idle handler.
            ClearIdleHook();

            // When a replacement is registered, it decides how to run; if it is this plug-in's
            // hook, control comes back to RunHook.
            if (Rhino.Commands.BlockEditCommand.Replacement != null)
            {
                return Rhino.Commands.BlockEditCommand.Replacement.RunCommand(doc, mode);
            }

            return RunHook(doc, mode);
        }

        Result RunHook(RhinoDoc doc, RunMode mode)
        {
            Result rc = RunCommandHelper(doc, mode, HostUtils.RunningOnWindows, ref _linkedInstanceToEdit);
            // A non-empty id means the editor wants a linked instance edited after this command
            // ends, so the work is queued for the next idle event.
            if (_linkedInstanceToEdit != Guid.Empty)
            {
                _runCommandDocSn = doc.RuntimeSerialNumber;
                _runCommandMode = mode;
                RhinoApp.Idle += RhinoAppOnIdle;
            }
            return rc;
        }

        Result RunCommandHelper(RhinoDoc doc, RunMode mode, bool forceEditLinkedBlock, ref Guid instanceId)
        {
            // A null document maps to serial number 0; without an editor the run reports Failure.
            Editor editor = Editor.Get(doc?.RuntimeSerialNumber ?? 0);
            if (editor != null)
            {
                return editor.InPlaceEdit(mode, forceEditLinkedBlock, ref instanceId);
            }
            return Result.Failure;
        }

        void ClearIdleHook()
        {
            RhinoApp.Idle -= RhinoAppOnIdle;
            _runCommandDocSn = 0;
            _linkedInstanceToEdit = Guid.Empty;
        }

        void RhinoAppOnIdle (object sender, EventArgs e)
        {
            RhinoDoc doc = RhinoDoc.FromRuntimeSerialNumber(_runCommandDocSn);
            // The id and document must be read before ClearIdleHook, which resets both; the mode
            // field is not reset, so it can still be read afterwards.
            Guid instanceId = _linkedInstanceToEdit;
            ClearIdleHook();
            // The deferred edit is skipped, and not retried, if another command is running when
            // the idle event fires.
            if (!Command.InCommand())
                RunCommandHelper(doc, _runCommandMode, true, ref instanceId);        
        }

        /// <summary>
        /// Subclass of the host's BlockEdit command that reports whether this plug-in's editor is
        /// in-place editing the document and forwards runs to RunHook.
        /// </summary>
        class CommandHook : Rhino.Commands.BlockEditCommand
        {
            BlockEditCommand _command;
            public CommandHook(BlockEditCommand command)
            {
                _command = command;
            }

            /// <summary>
            /// Reports false when the document has no editor.
            /// </summary>
            public override bool IsBlockEditing(RhinoDoc doc)
            {
                return Editor.TryGet(doc)?.InPlaceEditIsRunning ?? false;
            }

            public override Result RunCommand(RhinoDoc doc, RunMode mode)
            {
                return _command.RunHook(doc, mode);
            }
        }
    }
}
