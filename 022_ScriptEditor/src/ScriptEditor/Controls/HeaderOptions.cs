/*
 * Supplies the Default Script Header options page, building its HeaderOptionsPage control once on
 * first request and saving through it only if it was built.
 */
using System.Windows.Forms;

namespace ScriptEditor.Controls
{
    class HeaderOptions: IScriptEditorOptionPage
    {
        HeaderOptionsPage iPropObj;
        public override string Name { get { return "Header"; } }
        public override string Description { get { return "Default Script Header"; } }
        public override Control Page { get { return iPropObj ?? (iPropObj = new HeaderOptionsPage()); } }

        public override void SaveSettings()
        {
            if (iPropObj != null)
                iPropObj.SaveSettings();
        }
    }
}
