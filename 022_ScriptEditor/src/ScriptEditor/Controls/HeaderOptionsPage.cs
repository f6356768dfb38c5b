using System;
using System.Windows.Forms;
using ScriptEditor.Forms;
namespace ScriptEditor.Controls
{
    //*********************************************************************************************
    /// <summary>
    /// A user control that builds the custom header option page in the options dialog
    /// </summary>
    //*********************************************************************************************
    public partial class HeaderOptionsPage : UserControl
    {

        /// <summary>
        /// Fires each time the control is loaded to match editor settings and editor content
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        //*****************************************************************************************
        private void LoadEvent(object sender, EventArgs e)
        {
            // Runs on every Load, so the header editor picks up the script editor's current
            // settings each time the page is shown.
            FileServer.MatchEditors(FileServer.ScriptServer.TextEditor, HeaderEditor);
            MainWindow.TheMainWindow.SetTemporaryActiveEditor(HeaderEditor);
            HeaderEditor.UseDefaultMenu = true;
            HeaderEditor.Selection.Options |= QWhale.Editor.SelectionOptions.VirtualWhitespace;
            // The lexer and text are set after MatchEditors, so these values are the ones in
            // effect whatever MatchEditors assigned.
            HeaderEditor.Lexer = FileServer.ScriptServer.CurrentParser;
            HeaderEditor.Text = FileServer.CustomScriptHeader(false);
        }

        /// <summary>
        /// Ensures persistent settings are correct when OK is clicked
        /// </summary>
        //*****************************************************************************************
        public void SaveSettings()
        {
            // Stores the editor text exactly as typed, so {DATE} and {TIME} stay as literal tags;
            // nothing here expands them.
            Utility.PersistentSettings.DefaultHeader = HeaderEditor.Text;
        }

        /// <summary>
        /// Simple clicked event; inserts the date tag in the header
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        //*****************************************************************************************
        private void DateTagClickEvent(object sender, EventArgs e)
        {
            // HeaderSource is the text source behind HeaderEditor, so inserting into it changes
            // the text the editor shows. The tag spelling must match the tags in the default
            // header below.
            HeaderSource.Insert("{DATE}");
        }

        /// <summary>
        /// Simple clicked event; inserts the time tag in the header
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        //*****************************************************************************************
        private void TimeTagClickEvent(object sender, EventArgs e)
        {
            HeaderSource.Insert("{TIME}");
        }

        /// <summary>
        /// Simple clicked event; inserts the copyright symbol in the header
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        //*****************************************************************************************
        private void CopyrightSymbolClickEvent(object sender, EventArgs e)
        {
            // This and the other symbol literals are non-ASCII, so the source file must be saved
            // in an encoding that keeps them.
            HeaderSource.Insert("©");
        }

        /// <summary>
        /// Simple clicked event; inserts the ellipsis character in the header
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        //*****************************************************************************************
        private void EllipsisClickEvent(object sender, EventArgs e)
        {
            HeaderSource.Insert("…");
        }

        /// <summary>
        /// Simple clicked event; inserts the trademark symbol in the header
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        //*****************************************************************************************
        private void TrademargSymbolClickEvent(object sender, EventArgs e)
        {
            HeaderSource.Insert("™");
        }

        /// <summary>
        /// Simple clicked event; inserts the registered symbol in the header
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        //*****************************************************************************************
        private void RegisteredClickEvent(object sender, EventArgs e)
        {
            HeaderSource.Insert("®");
        }

        /// <summary>
        /// Simple clicked event; inserts the bullet symbol in the header
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        //*****************************************************************************************
        private void BulletSymbolClickEvent(object sender, EventArgs e)
        {
            HeaderSource.Insert("•");
        }

        /// <summary>
        /// Simple clicked event; inserts the numero sign in the header
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        //*****************************************************************************************
        private void NumeroSignClickEvent(object sender, EventArgs e)
        {
            HeaderSource.Insert("№");
        }

        /// <summary>
        /// Simple clicked event; replaces the header with the built-in default header
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        //*****************************************************************************************
        private void DefaultHeaderClickEvent(object sender, EventArgs e)
        {
            // Replaces the whole header, discarding any edits, and is only kept if SaveSettings
            // runs afterwards. Lines are joined with CRLF, and the same {DATE} and {TIME} tags the
            // toolbar buttons insert are used here.
            HeaderEditor.Text = "Option Explicit" + "\r\n" + "'Script written by <insert name>" + "\r\n" + "'Script copyrighted by <insert company name>" + "\r\n" + "'Script version {DATE} {TIME}" + "\r\n" + "\r\n" + "Call Main()" + "\r\n" + "Sub Main()" + "\r\n" + "\r\n" + "End Sub";
        }
    }
}
