/*
 * An options page named Help whose control is built on demand; saving is passed on only when that
 * control was ever created, so a page never opened stores nothing.
 */
using System.Windows.Forms;

namespace ScriptEditor.Controls
{
  class HelpOptions : IScriptEditorOptionPage
  {
    HelpOptionsPage iPropObj;
    public override string Name { get { return "Help"; } }
    public override string Description { get { return "Help Files"; } }
    /// <summary>
    /// Created on first read, then reused.
    /// </summary>
    public override Control Page { get { return iPropObj ?? (iPropObj = new HelpOptionsPage()); } }

    public override void SaveSettings()
    {
      if (iPropObj != null)
        iPropObj.SaveSettings();
    }
  }
}
