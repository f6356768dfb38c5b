/*
 * Supplies the Run & Debug options page, creating its DebuggerOptionsPage control on first request
 * and reusing it afterwards.
 */
using System.Windows.Forms;
using static ScriptEditor.Controls.FileServer;

namespace ScriptEditor.Controls
{
    class BreakpointOptions: IScriptEditorOptionPage
    {
        DebuggerOptionsPage iPropObj;
        public override string Name { get { return "Run & Debug"; } }
        public override string Description { get { return "Run & Debug Options"; } }

        public override Control Page { get { return iPropObj ?? (iPropObj = new DebuggerOptionsPage()); } }

        public override void SaveSettings()
        {
            // A page never shown was never built, so there is nothing to save.
            if (iPropObj != null)
                iPropObj.SaveSettings();
        }
    }
}
