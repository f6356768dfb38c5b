// Stand-in for the code-editor control (Eto.CodeEditor.CodeEditor) and its Mac handler: a control with nothing of
// its own, since the code only registers the handler.
using AppKit;
using Eto.Forms;
using Eto.Mac.Forms;

namespace Eto.CodeEditor
{
  [Eto.Handler(typeof(IHandler))]
  public class CodeEditor : Control
  {
    public new interface IHandler : Control.IHandler
    {
    }
  }

  public class CodeEditorHandler : MacView<NSView, CodeEditor, Control.ICallback>, CodeEditor.IHandler
  {
    public CodeEditorHandler() { Control = new NSView(); }
  }
}
