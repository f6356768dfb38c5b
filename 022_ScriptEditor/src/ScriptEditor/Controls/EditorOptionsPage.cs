/*
 * Supplies the Editor options page as a property grid over the script server's text editor
 * settings; saving pushes those settings out to every open document's source. Unlike the cached
 * pages, each read of Page builds a new grid and a new EditorProperties wrapper.
 */
using System.Windows.Forms;
using Syntax;
using ScriptEditor.Model;
using static ScriptEditor.Controls.FileServer;

namespace ScriptEditor.Controls
{
    class EditorOptionsPage : IScriptEditorOptionPage
    {
        public override string Name { get { return "Editor"; } }
        public override string Description { get { return "Text Editor Options"; } }
        public override Control Page {
            get {
                PropertyGrid propObj = CreateStandardPropertyGrid();
                propObj.SelectedObject = new EditorProperties(ScriptServer.TextEditor);
                propObj.CollapseAllGridItems();
                return propObj;
            }
        }

        public override void SaveSettings()
        {
            Documents.UpdateAllFileSourceSettings();
        }
    }
}
