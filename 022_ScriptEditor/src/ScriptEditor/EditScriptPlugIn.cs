using System.IO;
using GUI;
using QWhale.Syntax.Parsers;
using ScriptEditor.Forms;

namespace ScriptEditor
{
  /// <summary>
  /// The script editor plug-in: it owns the editor window (shown through a DialogShepard, which keeps the window's
  /// tool windows with it), the debug engine and the settings store.
  /// </summary>
  public class EditScriptPlugIn : Rhino.PlugIns.PlugIn
  {
    private MainWindow m_main_window;
    private DialogShepard m_shepard;

    public EditScriptPlugIn()
    {
      ThePlugIn = this;
    }

    public static EditScriptPlugIn ThePlugIn { get; private set; }

    internal DebugEngine DebugEngine { get; } = new DebugEngine();

    /// <summary>
    /// The object a script gets for this plug-in's id: the breakpoint calls of a debug run.
    /// </summary>
    public override object GetPlugInObject()
    {
      return new BreakPointObject();
    }

    /// <summary>
    /// The editor window, created on first use.
    /// </summary>
    internal MainWindow MainForm
    {
      get
      {
        if (m_main_window == null || m_main_window.IsDisposed)
        {
          m_main_window = new MainWindow();
          m_shepard = new DialogShepard(m_main_window);
        }
        return m_main_window;
      }
    }

    /// <summary>
    /// The folder beside the plug-in that holds its help files.
    /// </summary>
    public static DirectoryInfo ResourceFolder
    {
      get { return new DirectoryInfo(Path.GetDirectoryName(typeof(EditScriptPlugIn).Assembly.Location)); }
    }

    /// <summary>
    /// A parser for the editor. The library of host methods would be added for iIncludeRhinoScriptTree; no
    /// library is loaded (the library browser is left out of the build), so both give a plain VBScript parser.
    /// </summary>
    public static VbScriptParser CreateDefaultVBScriptParser(bool iIncludeRhinoScriptTree)
    {
      return new VbScriptParser();
    }

    /// <summary>
    /// Shows the editor window (creating it on first use) and brings it forward.
    /// </summary>
    internal void ShowEditor()
    {
      MainWindow window = MainForm;
      m_shepard.ShowShepard();
      window.Activate();
    }
  }
}
