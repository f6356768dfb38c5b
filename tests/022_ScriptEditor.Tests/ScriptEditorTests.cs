/*
 * These tests drive the script editor plug-in through its real windows, menus and commands, all on
 * one single-threaded apartment thread. UiThread.Run queues each test body to that thread and
 * blocks until it finishes, rethrowing any failure on the calling thread. The class's static
 * constructor loads the plug-in once on that thread, before any test runs. Tests open a temp
 * script with the EditScript command, then reach controls by name, menu items by text and private
 * members by reflection. They assert on editor text, the status bar, stored settings and the
 * console output the script engine writes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Rhino;
using Rhino.Runtime;
using ScriptEditor;
using ScriptEditor.Controls;
using ScriptEditor.Forms;
using ScriptEditor.Model;
using Syntax.Snippets;
using Xunit;

/// <summary>Every window lives on one thread, as on the host's user interface thread.</summary>
static class UiThread
{
  /// <summary>
  /// Unbounded queue of pending test bodies, so Add never blocks; only the thread started below
  /// takes items from it.
  /// </summary>
  static readonly BlockingCollection<Action> g_work = new BlockingCollection<Action>();

  static UiThread()
  {
    // GetConsumingEnumerable waits while the queue is empty and yields actions in the order they
    // were added, so test bodies never overlap; a background thread does not keep the process
    // alive after the tests end.
    var thread = new Thread(() => { foreach (var action in g_work.GetConsumingEnumerable()) action(); }) { IsBackground = true };
    // Windows Forms needs a single-threaded apartment, and the state must be set before Start.
    thread.SetApartmentState(ApartmentState.STA);
    thread.Start();
  }

  /// <summary>
  /// Blocks the caller until the action has run on the UI thread, so it must not be called from an
  /// action already running there, or that thread would wait on itself.
  /// </summary>
  public static void Run(Action action)
  {
    Exception error = null;
    using (var done = new ManualResetEventSlim())
    {
      // Catching inside the wrapper keeps one failing test from ending the consuming loop, and
      // finally releases the waiter on success or failure.
      g_work.Add(() => { try { action(); } catch (Exception e) { error = e; } finally { done.Set(); } });
      done.Wait();
    }
    // Rethrowing through ExceptionDispatchInfo keeps the original stack trace, so xUnit reports
    // the assertion that failed inside the action.
    if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
  }
}

public class ScriptEditorTests
{
  static ScriptEditorTests()
  {
    // Loading on the UI thread makes every window the plug-in creates belong to that thread.
    UiThread.Run(() => StandInHost.LoadPlugIn(typeof(EditScriptPlugIn).Assembly));
  }

  static void Ui(Action action) => UiThread.Run(action);

  /// <summary>Opens a new script file in the editor the way the command line does.</summary>
  static ScriptDocument Open(string text)
  {
    // A fresh GUID name, 32 hex digits in "N" format, gives each test its own new file and
    // document.
    var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".rvb");
    File.WriteAllText(path, text);
    // The path is quoted so spaces in the temp directory survive, and false runs the command
    // without echoing it.
    RhinoApp.RunScript($"_-EditScript \"{path}\"", false);
    return Documents.ActiveDocument;
  }

  /// <summary>
  /// Searches all descendants by control name; Single throws on zero or several matches, so each
  /// name must be unique under the parent.
  /// </summary>
  static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true).Single();

  /// <summary>
  /// Depth-first, pre-order list of every descendant, not including the parent itself.
  /// </summary>
  static IEnumerable<Control> All(Control parent) => parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

  /// <summary>
  /// Looks only one level down, at items inside the top-level menus, and matches the text with its
  /// ampersand mnemonic.
  /// </summary>
  static ToolStripMenuItem Menu(string text) =>
    MainWindow.TheMainWindow.MainMenuStrip.Items.OfType<ToolStripMenuItem>().SelectMany(m => m.DropDownItems.OfType<ToolStripMenuItem>()).Single(i => i.Text == text);

  [Fact]
  public void EditorOpensFileEditsAndSavesIt()
  {
    Ui(() =>
    {
      var doc = Open("Option Explicit\r\nSub Main()\r\nDim a\r\nEnd Sub\r\n");
      Assert.True(MainWindow.TheMainWindow.Visible);
      var editor = FileServer.ScriptServer.TextEditor;
      Assert.Same(doc.m_source, editor.Source);
      // X is the column and Y the zero-based line; int.MaxValue puts the caret at the end of "Dim
      // a", so the insert adds a new line below it.
      doc.m_source.Position = new Point(int.MaxValue, 2);
      editor.Selection.SelectedText = "\r\n  a = 42";
      Assert.True(doc.Modified);
      Menu("&Save").PerformClick();
      Assert.False(doc.Modified);
      // Opening formats the script to its blocks.
      Assert.Equal("Option Explicit\r\nSub Main()\r\n  Dim a\r\n  a = 42\r\nEnd Sub\r\n", File.ReadAllText(doc.FullPath));
    });
  }

  [Fact]
  public void StatusBarListsProceduresAndScopeVariables()
  {
    Ui(() =>
    {
      var doc = Open("Option Explicit\r\nDim g\r\nSub Main()\r\n  Dim a, b(3)\r\nEnd Sub\r\nFunction Twice(x)\r\n  Twice = 2 * x\r\nEnd Function\r\n");
      var server = FileServer.ScriptServer;
      var status = Find<Label>(server, "lblProcBlock");
      doc.m_source.Position = new Point(0, 3);
      Assert.Equal("Proc: Main", status.Text);
      doc.m_source.Position = new Point(0, 1);
      Assert.Equal("Global Scope", status.Text);

      // What a click on the status bar's procedure field lists, for the caret in Main.
      doc.m_source.Position = new Point(0, 3);
      var menu = new ToolStripDropDownMenu();
      var flags = BindingFlags.Instance | BindingFlags.NonPublic;
      typeof(FileServer).GetMethod("AppendProcedureBlocks", flags).Invoke(server, new object[] { server.CurrentParser.SyntaxTree.Root, menu });
      typeof(FileServer).GetMethod("AppendScopeVariables", flags).Invoke(server, new object[] { 3, menu });
      Assert.Equal(new[] { "Main", "Twice", "Global variables", "Local variables" }, menu.Items.Cast<ToolStripItem>().Select(i => i.Text));
      // Array declarations are listed by name alone, so "b(3)" appears as "b".
      Assert.Equal(new[] { "g" }, ((ToolStripMenuItem)menu.Items[2]).DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));
      Assert.Equal(new[] { "a", "b" }, ((ToolStripMenuItem)menu.Items[3]).DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));

      // Clicking a procedure item selects its header line, which also moves the caret and updates
      // the status label.
      menu.Items[1].PerformClick();
      Assert.Equal("Function Twice(x)\r\n", server.TextEditor.Selection.SelectedText);
      Assert.Equal("Proc: Twice", status.Text);
    });
  }

  [Fact]
  public void EachSnippetFrontEndInsertsItsCode()
  {
    Ui(() =>
    {
      var doc = Open("Option Explicit\r\nSub Main()\r\nEnd Sub\r\n");
      var window = MainWindow.TheMainWindow;
      var snippets = Find<ComboBox>(window, "cmbSnippets");
      Control FrontEnd(int index)
      {
        // Choosing a combo entry swaps the snippet's editing panel into pnlSnippetFrontEnd; its
        // first control is that panel.
        snippets.SelectedIndex = index;
        return Find<Panel>(window, "pnlSnippetFrontEnd").Controls[0];
      }
      void Insert()
      {
        // Because the text ends with a line break, the second-to-last line is "End Sub", so each
        // snippet lands just above it and after the one inserted before.
        doc.m_source.Position = new Point(0, doc.m_source.Lines.Count - 2);
        Find<Button>(window, "btnInsertSnippet").PerformClick();
      }

      Find<CheckBox>(FrontEnd(0), "chkEnableFailSafe").Checked = false;
      Insert();
      var forNext = FrontEnd(1);
      Find<TextBox>(forNext, "txtIterationVariable").Text = "k";
      Find<NumericUpDown>(forNext, "numStop").Value = 5;
      Insert();
      var nested = FrontEnd(2);
      Find<CheckBox>(nested, "chkFullIteration").Checked = true;
      Find<TextBox>(nested, "txtArrayVariable").Text = "arrPts";
      Insert();
      var pick = FrontEnd(3);
      Find<CheckBox>(pick, "chkAllObjects").Checked = false;
      // The Curves filter appears as 4 in the generated GetObjects call below.
      Find<ListView>(pick, "lstFilter").Items.Cast<ListViewItem>().Single(i => i.Text == "Curves").Checked = true;
      Find<CheckBox>(pick, "chkSelectMultiple").Checked = true;
      Find<TextBox>(pick, "txtVariable").Text = "arrCrvs";
      Insert();

      // Every inserted block is indented two spaces inside Sub Main, and nested blocks indent two
      // more per level.
      Assert.Equal(string.Join("\r\n",
        "Option Explicit", "Sub Main()",
        "  intCount = 0", "  Do", "    '<Add loop code>", "    intCount = intCount + 1", "  Loop",
        "  For k = 0 To 5", "    '<Add loop code>", "  Next",
        "  For i = 0 To UBound(arrPts)", "    For j = 0 To UBound(arrPts)", "      If i <> j Then",
        "        '<Compare arrPts(i) with arrPts(j)>", "      End If", "    Next", "  Next",
        "  arrCrvs = Rhino.GetObjects(\"Select an object\", 4, True, True, True)", "  If IsNull(arrCrvs) Then",
        "    '<Add exit code>", "  End If",
        "End Sub", ""), doc.m_source.Text);

      // A loaded value outside a control's range still leaves the panel editing its snippet.
      var loop = new DoLoopSnippet { m_FailSafeThreshold = 0 };
      // A zero threshold is below the control's range, yet editing another field must still update
      // VBSSource.
      Find<TextBox>(loop.SnippetFrontend(), "txtIterationVariable").Text = "n";
      Assert.StartsWith("n = 0\r\nDo", loop.VBSSource);
      // 2e10 is beyond the numeric control's range; only the start of the loop header is checked.
      var count = new ForNextSnippet { m_EndValue = 2e10 };
      Find<TextBox>(count.SnippetFrontend(), "txtIterationVariable").Text = "k";
      Assert.StartsWith("For k = 0 To", count.VBSSource);
    });
  }

  [Fact]
  public void PickObjectsPanelKeepsTheLoadedFilter()
  {
    Ui(() =>
    {
      // Two filter flags combine, so the call lists both values: Curve as 4 plus Mesh as 32.
      var snippet = new RhinoGetObjectSnippet { m_Filter = RhinoGetObjectSnippet.ObjectType.Curve | RhinoGetObjectSnippet.ObjectType.Mesh };
      var panel = snippet.SnippetFrontend();
      Find<TextBox>(panel, "txtPrompt").Text = "Pick";
      Assert.Contains("Rhino.GetObject(\"Pick\", 4+32, True, True)", snippet.VBSSource);
    });
  }

  [Fact]
  public void OptionsPagesStoreTheirSettings()
  {
    Ui(() =>
    {
      Open("Option Explicit\r\n");
      EventHandler idle = null;
      // The menu click shows the dialog and blocks in its message loop, so the dialog is driven
      // from Idle; the handler returns until the dialog exists, then unsubscribes so it runs only
      // once.
      idle = (s, e) =>
      {
        var dialog = Application.OpenForms.OfType<OptionsDialog>().SingleOrDefault();
        if (dialog == null) return;
        Application.Idle -= idle;
        var pages = Find<ListBox>(dialog, "lstPages");
        ((EditorProperties)All(dialog).OfType<PropertyGrid>().Single().SelectedObject).TabSize = 4;
        // Each page's controls are looked up after that page is selected.
        pages.SelectedIndex = 3;
        Find<TextBox>(dialog, "txtCustomHelpFile").Text = "/tmp/my.chm";
        pages.SelectedIndex = 2;
        // {DATE} in the header template is replaced when a new script is created.
        Find<QWhale.Editor.SyntaxEdit>(dialog, "HeaderEditor").Text = "Option Explicit\r\n'Written {DATE}";
        pages.SelectedIndex = 1;
        Find<CheckBox>(dialog, "chkBreakPerLine").Checked = true;
        Find<Button>(dialog, "btnOK").PerformClick();
      };
      Application.Idle += idle;
      Menu("&Options...").PerformClick();

      Assert.True(ScriptEditor.Utility.PersistentSettings.BreakPoint_PerLine);
      Assert.Equal("/tmp/my.chm", ScriptEditor.Utility.PersistentSettings.CustomHelpPath);
      Assert.Equal(new[] { 4 }, Documents.ActiveDocument.m_source.Lines.TabStops);
      // Sets the indent back to 2, which the other tests' expected texts use, since these settings
      // are shared across tests.
      ScriptEditor.Utility.PersistentSettings.TabSize = 2;
      Menu("&New").PerformClick();
      // A new document starts from the stored header, with {DATE} replaced by today's long date.
      Assert.Equal("Option Explicit\r\n'Written " + DateTime.Now.ToLongDateString(), Documents.ActiveDocument.m_source.Text);
    });
  }

  [Fact]
  public void RunActiveScriptHandsTheScriptToTheEngine()
  {
    var output = new StringWriter();
    var console = Console.Out;
    // The engine writes what it is handed to the console, so output is captured for the
    // assertions.
    Console.SetOut(output);
    try
    {
      Ui(() =>
      {
        Open("Option Explicit\r\nCall MsgBox(\"hi\")\r\n");
        RhinoApp.RunScript("_RunActiveScript", false);
      });
    }
    finally
    {
      // Restored in finally so a failing run does not leave later tests writing into this buffer.
      Console.SetOut(console);
    }
    Assert.Contains("handed 3 line(s):", output.ToString());
    Assert.Contains("  | Call MsgBox(\"hi\")", output.ToString());
  }

  [Fact]
  public void DebugRunStopsAtTheBreakpointWithItsValues()
  {
    var output = new StringWriter();
    var console = Console.Out;
    Console.SetOut(output);
    object[] shown = null;
    try
    {
      Ui(() =>
      {
        var source = Open("Option Explicit\r\nDim g\r\nSub Main()\r\n  g = 1\r\nEnd Sub\r\n").m_source;
        source.Position = new Point(0, 3);
        Menu("&Toggle breakpoint").PerformClick();
        var window = MainWindow.TheMainWindow;
        // Ctrl+F5 goes through the shortcut manager, the same path as a keypress, and starts a
        // debug run.
        GUI.MenuShortcutManager.GenerateShortcutCommand(Keys.Control | Keys.F5, window.MainMenuStrip);

        // The script's breakpoint call, late-bound on the object the host gives it for the id in the script.
        var id = System.Text.RegularExpressions.Regex.Match(output.ToString(), "GetPlugInObject\\(\"([^\"]+)\"\\)").Groups[1].Value;
        // The script reaches the debugger through the object the host returns for this id.
        var debug = RhinoWindows.Runtime.HostUtils.GetPlugInObject(id);
        var list = Find<DebugVariableList>(window, "m_debug_list");
        // Queued so it runs while BreakPoint below pumps messages with the variable list shown; it
        // records the state and then resumes with Run to End.
        window.BeginInvoke((Action)(() =>
        {
          var node = list.tvwVariableList.Nodes[0];
          shown = new[] { list.Visible, node.Text, node.GetType().GetProperty("Data").GetValue(node), FileServer.ScriptServer.TextEditor.Selection.SelectedText };
          Find<ToolStrip>(list, "DebugToolbar").Items["btnRunToEnd"].PerformClick();
        }));
        var none = DBNull.Value;
        debug.GetType().InvokeMember("BreakPoint", BindingFlags.InvokeMethod, null, debug, new object[] { false, 3, new object[] { "g" }, new object[] { 1 }, none, none, none, none, none, none });
        Assert.False(list.Visible);
      });
    }
    finally
    {
      Console.SetOut(console);
    }
    Assert.Contains("  | Call RhinoScriptUserBreakPoint(3, Array(\"g\"), Array(g), Null, Null, Null, Null, Null, Null) :   g = 1", output.ToString());
    // The variable's data is shown as the string "1", and the breakpoint line is selected.
    Assert.Equal(new object[] { true, "g", "1", "  g = 1\r\n" }, shown);
  }

  [Fact]
  public void BreakpointToggleCyclesAndMarksLinesThatCannotBreak()
  {
    Ui(() =>
    {
      var source = Open("Option Explicit\r\nDim g\r\nSub Main()\r\n  g = 1\r\nEnd Sub\r\n").m_source;
      var toggle = Menu("&Toggle breakpoint");
      source.Position = new Point(0, 3);
      var styles = new List<int>();
      // Three clicks on the same line give styles 0, 1 and -1 in turn.
      for (var i = 0; i < 3; i++)
      {
        toggle.PerformClick();
        styles.Add(source.LineStyles.GetLineStyle(3));
      }
      Assert.Equal(new[] { 0, 1, -1 }, styles);
      source.Position = new Point(0, 1);
      toggle.PerformClick();
      // The declaration line gets style 2 instead of a breakpoint.
      Assert.Equal(2, source.LineStyles.GetLineStyle(1));
    });
  }

  [Fact]
  public void VariableListShowsGlobalAndLocalIcons()
  {
    Ui(() =>
    {
      var list = new DebugVariableList();
      // Starting from an empty tree makes node indices 0 to 3 the four registered variables.
      list.tvwVariableList.Nodes.Clear();
      list.RegisterGlobals(new List<string> { "g" }, new List<object> { 1 });
      list.RegisterLocals(new List<string> { "l" }, new List<object> { "x" });
      var keys = list.tvwVariableList.ImageList.Images.Keys;
      Assert.Equal("GlobalVariable.png", keys[list.tvwVariableList.Nodes[0].ImageIndex]);
      Assert.Equal("LocalVariable.png", keys[list.tvwVariableList.Nodes[1].ImageIndex]);

      // Arrays with a lower bound of 1, so element names start at 1.
      var row = Array.CreateInstance(typeof(object), new[] { 2 }, new[] { 1 });
      var grid = Array.CreateInstance(typeof(object), new[] { 2, 2 }, new[] { 1, 1 });
      list.RegisterLocals(new List<string> { "r", "m" }, new List<object> { row, grid });
      Assert.Equal(new[] { "r(1)", "r(2)" }, list.tvwVariableList.Nodes[2].Nodes.Cast<TreeNode>().Select(n => n.Text));
      // The first index varies fastest: (1,1), (2,1), (1,2), (2,2).
      Assert.Equal(new[] { "m(1, 1)", "m(2, 1)", "m(1, 2)", "m(2, 2)" }, list.tvwVariableList.Nodes[3].Nodes.Cast<TreeNode>().Select(n => n.Text));
    });
  }
}
