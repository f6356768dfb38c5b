/*
 * Tests the IronPython plug-in's commands: running scripts from files, modules and inline code,
 * the interactive prompt, the script editor's find, replace and save, and its debugger. Scripts
 * are written under g_dir, a per-run temp folder. XDG_CONFIG_HOME is pointed into it before the
 * plug-in loads, so its settings land there too. Run captures console output and feeds
 * command-line input. The debugger tests pass a Stops reader that answers each stop and notes the
 * line the editor shows. UserSearchPaths is plug-in state shared by all tests, so each test that
 * depends on it sets it first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FindReplace;
using Rhino;
using Rhino.Runtime;
using RhinoDLR_Python;
using Ripe.SharpDev;
using ScriptEditor.Model;
using Xunit;

public class PythonTests
{
  static readonly string g_dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
  static readonly IronPythonPlugIn g_plugin;

  static PythonTests()
  {
    // Set before LoadPlugIn, so the plug-in resolves its configuration folder inside g_dir.
    Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(g_dir, "config"));
    g_plugin = (IronPythonPlugIn)StandInHost.LoadPlugIn(typeof(IronPythonPlugIn).Assembly);
  }

  static string Write(string name, string text)
  {
    var path = Path.Combine(g_dir, name);
    Directory.CreateDirectory(Path.GetDirectoryName(path));
    File.WriteAllText(path, text);
    return path;
  }

  // Runs a script on the host's command line; a prompt with no words left reads the next line of input.
  static string Run(string script, TextReader input = null)
  {
    var output = new StringWriter();
    var console = Console.Out;
    Console.SetOut(output);
    // Reset in the finally block, so a later run never reads a used-up reader.
    RhinoApp.CommandLineInput = input;
    try { RhinoApp.RunScript(script, false); }
    finally { Console.SetOut(console); RhinoApp.CommandLineInput = null; }
    return output.ToString();
  }

  // Answers each debug stop in turn and notes the line (from 1) the editor shows at the stop.
  class Stops : TextReader
  {
    /// <summary>
    /// Answers given in turn; once they run out, ReadLine returns null.
    /// </summary>
    readonly Queue<string> m_answers;
    readonly EditorTabPage m_tab;
    public readonly List<int> Lines = new List<int>();
    public Stops(EditorTabPage tab, params string[] answers) { m_tab = tab; m_answers = new Queue<string>(answers); }
    public override string ReadLine()
    {
      // Each ReadLine is one debug stop. The caret line is 0-based, hence the +1.
      Lines.Add(m_tab.ActiveTextAreaControl.Caret.Line + 1);
      return m_answers.Count > 0 ? m_answers.Dequeue() : null;
    }
  }

  /// <summary>
  /// Lists every descendant control, depth first, each before its own children.
  /// </summary>
  static IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));

  // The editor window (opened by the command) with the file in a tab, breakpoints on the given lines (from 1).
  static EditorTabPage OpenInEditor(string path, params int[] breakpoints)
  {
    Run("_EditPythonScript");
    var id = Documents.OpenDocument(path, true);
    var tab = All(ScriptForm.Instance).OfType<EditorTabPage>().Single(t => t.DocumentId == id);
    // Toggling flips a breakpoint, so clearing first leaves exactly the lines given, whatever the
    // tab held before.
    tab.ClearAllBreakPoints();
    foreach (var line in breakpoints)
    {
      // Moves the caret to the 0-based line, where ToggleBreakPoint sets the mark.
      tab.ActiveTextAreaControl.Caret.Line = line - 1;
      tab.ToggleBreakPoint();
    }
    return tab;
  }

  const string Steps = "def g(v):\n    return v * 10\n\ndef f(x):\n    y = g(x)\n    return y + 1\n\na = 1\nb = f(a)\nc = b * 2\nprint('c =', c)\n";

  [Fact]
  public void RunPythonScriptRunsAFileThatAddsGeometryAndPrints()
  {
    var path = Write("points.py", "import scriptcontext\nfrom Rhino.Geometry import Point3d, Line\nfor i in range(3):\n    scriptcontext.doc.Objects.AddPoint(Point3d(i, 0, 0))\n" +
      "scriptcontext.doc.Objects.AddLine(Line(Point3d(0, 0, 0), Point3d(2, 0, 0)), None)\nif __name__ == '__main__':\n    print('added', 4)\n");
    var before = RhinoDoc.ActiveDoc.Objects.Count;
    var output = Run($"_-RunPythonScript \"{path}\"");
    Assert.Contains("added 4", output);
    // Three points and one line make four new objects. `__name__` is '__main__' when the file is
    // run, so the print runs.
    Assert.Equal(before + 4, RhinoDoc.ActiveDoc.Objects.Count);
    // Run interactively, the script is the file named in the file dialog.
    Assert.Contains("added 4", Run($"_RunPythonScript \"{path}\""));
  }

  [Fact]
  public void RunPythonScriptRunsDottedModulesAndInlineCodeAndResetsTheEngine()
  {
    Write("lib/pkg/sub/tool.py", "print('tool ran')\n");
    g_plugin.UserSearchPaths = new[] { Path.Combine(g_dir, "lib") };
    // lib is on the search path, so pkg.sub.tool resolves to lib/pkg/sub/tool.py.
    Assert.Contains("tool ran", Run("_-RunPythonScript pkg.sub.tool"));
    // A quoted, parenthesised argument runs as inline code. Its variables stay in the engine for
    // later runs until ResetEngine clears them.
    Assert.Contains("42", Run("_-RunPythonScript \"(kept = 6; print(kept * 7))\""));
    Assert.Contains("True", Run("_-RunPythonScript \"print('kept' in dir())\""));
    Assert.Contains("False", Run("_-RunPythonScript ResetEngine \"print('kept' in dir())\""));
  }

  [Fact]
  public void AScriptThatRaisesIsReportedWithItsFrames()
  {
    var path = Write("raises.py", "def inner(x):\n    return 1 / x\n\ninner(0)\n");
    var output = Run($"_-RunPythonScript \"{path}\"");
    Assert.Contains("Message: Attempted to divide by zero.", output);
    // The frame names the line, the function and the file of the division.
    Assert.Contains($"line 2, in inner, \"{path}\"", output);
  }

  [Fact]
  public void EditPythonScriptRunsAFileOrInlineCode()
  {
    var path = Write("hello.py", "greeting = 'hello'\nprint(greeting)\n");
    Assert.Contains("hello", Run($"_-EditPythonScript \"{path}\""));
    // The inline code sees greeting from the previous run, since the engine is shared.
    Assert.Contains("HELLO", Run("_-EditPythonScript \"(print(greeting.upper()))\""));
  }

  [Fact]
  public void TestInteractivePythonTakesLinesUntilExit()
  {
    // Lines are read until "exit", so the line after it never runs.
    var output = Run("_TestInteractivePython", new StringReader("x = 6\nprint(x * 7)\nexit\nprint('after')\n"));
    Assert.Contains("42", output);
    Assert.Contains("[END Python Interactive]", output);
    Assert.DoesNotContain("after", output);
  }

  [Fact]
  public void TheEditorOpensAFileFindsReplacesAndSaves()
  {
    var path = Write("edit.py", "old = 1\nprint(old)\n");
    var tab = OpenInEditor(path);
    Assert.True(ScriptForm.Instance.Visible);
    Assert.Equal("old = 1\nprint(old)\n", tab.Text);

    tab.SearchProvider.Show("old", 0);
    var find = Application.OpenForms.OfType<FindReplaceForm>().Single().findReplaceControl;
    find.findButton.PerformClick();
    // Find selects the first "old".
    Assert.Equal("old", tab.ActiveTextAreaControl.SelectionManager.SelectedText);
    tab.ActiveTextAreaControl.SelectionManager.ClearSelection();
    find.Controls.Find("replaceText", true).Single().Text = "renamed";
    ((CheckBox)find.Controls.Find("replaceAll", true).Single()).Checked = true;
    ((Button)find.Controls.Find("replaceButton", true).Single()).PerformClick();
    Assert.True(Documents.ActiveDocument.Modified);

    // Saving writes the new text and clears the Modified flag.
    Documents.SaveDocument(tab.DocumentId, false);
    Assert.Equal("renamed = 1\nprint(renamed)\n", File.ReadAllText(path));
    Assert.False(Documents.ActiveDocument.Modified);
  }

  [Fact]
  public void TheDebuggerStopsAtABreakpointAndSteps()
  {
    var path = Write("steps.py", Steps);
    // Stops: 8 at the breakpoint; StepOver goes to 9; StepInto goes to 5, inside f; StepOut goes
    // to 10; Continue runs to the end, printing c = 22.
    var tab = OpenInEditor(path, 8);
    var stops = new Stops(tab, "StepOver", "StepInto", "StepOut", "Continue");
    Assert.Contains("c = 22", Run($"_-EditPythonScript Debugging=On \"{path}\"", stops));
    // Step out of f, which calls g before it returns, comes back to the caller's next line.
    Assert.Equal(new[] { 8, 9, 5, 10 }, stops.Lines);

    stops = new Stops(tab, "Stop");
    Assert.DoesNotContain("c =", Run($"_-EditPythonScript Debugging=On \"{path}\"", stops));
    Assert.Equal(new[] { 8 }, stops.Lines);
  }

  [Fact]
  public void StepOverRunsACallWithoutStoppingInIt()
  {
    var path = Write("over.py", Steps);
    var tab = OpenInEditor(path, 9);
    var stops = new Stops(tab, "StepOver", "Continue");
    Run($"_-EditPythonScript Debugging=On \"{path}\"", stops);
    // StepOver at 9 runs f and g without stopping, and the next stop is 10.
    Assert.Equal(new[] { 9, 10 }, stops.Lines);
  }

  [Fact]
  public void AfterADebugRunThatRaisesLaterRunsAreNotTraced()
  {
    var path = Write("traced.py", Steps);
    var tab = OpenInEditor(path, 8);
    Run($"_-EditPythonScript Debugging=On \"{Write("fails.py", "1 / 0\n")}\"");
    var stops = new Stops(tab);
    Assert.Contains("c = 22", Run($"_-EditPythonScript Debugging=Off \"{path}\"", stops));
    Assert.Empty(stops.Lines);
  }

  [Fact]
  public void ScriptNamesAreFoundOnTheSearchPathsInOrder()
  {
    Write("first/mod.py", "print('first')\n");
    Write("second/mod.py", "print('second')\n");
    Write("second/Upper.PY", "print('upper')\n");
    g_plugin.UserSearchPaths = new[] { Path.Combine(g_dir, "first"), Path.Combine(g_dir, "second") };
    // Both folders hold mod.py; the first folder in the list wins.
    Assert.Contains("first", Run("_-RunPythonScript mod"));
    // A name given with its extension, in whatever case, is found as well.
    Assert.Contains("upper", Run("_-RunPythonScript Upper.PY"));
  }

  [Fact]
  public void AScriptImportsFromItsOwnFolderFirst()
  {
    Write("elsewhere/helper.py", "where = 'search path'\n");
    var path = Write("beside/main.py", "import helper\nprint(helper.where)\n");
    Write("beside/helper.py", "where = 'beside'\n");
    g_plugin.UserSearchPaths = new[] { Path.Combine(g_dir, "elsewhere") };
    // The script's own folder is searched before the user search paths.
    Assert.Contains("beside", Run($"_-RunPythonScript \"{path}\""));
  }
}
