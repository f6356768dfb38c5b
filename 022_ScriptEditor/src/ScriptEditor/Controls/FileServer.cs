/*
 * A Windows Forms user control that hosts a single QWhale syntax editor shared by every open
 * script, together with a file tab strip and a bottom status bar. The constructor publishes the
 * instance in a static property and subscribes to the active-document event; each switch rebinds
 * the editor's Source to the newly active document, reformats it and revalidates its breakpoint
 * line styles. Loading opens the most recent MRU file or a new default script when no document
 * exists yet. Plain runs hand the active text to the host. Debug runs build a copy of the text
 * with breakpoint calls prefixed to permitted lines, append an embedded support script, and run it
 * as a Rhino command macro. Breakpoint validation, structure bracket drawing and the procedure
 * readout all read CurrentParser.SyntaxTree.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

using Rhino;

// Resharper disable once CheckNamespace
// Resharper disable once InconsistentNaming
// Resharper disable once CommentTypo
namespace ScriptEditor.Controls
{
  internal partial class FileServer : UserControl
  {
    // Editor line styles used for breakpoints...
    private const int LineStyleNone = -1;
    /// <summary>
    /// Line style values kept per line in the active source's LineStyles. ComposeBreakPointScript
    /// turns both Active and Invalid lines into user breakpoint calls. Inactive lines are skipped
    /// there unless every line gets an automatic point. LineStyleNone (-1) is what GetLineStyle is
    /// compared against for an unmarked line.
    /// </summary>
    private const int LineStyleActiveBreakPoint = 0;
    private const int LineStyleInactiveBreakPoint = 1;
    private const int LineStyleInvalidBreakPoint = 2;

    // Syntax node type of procedures...
    private const int FunctionNodeType = 18;

    /// <summary>
    /// Set by the constructor, so it refers to the most recently constructed instance; only this
    /// class can assign it.
    /// </summary>
    public  static FileServer ScriptServer { get; private set; }

    /// <summary>
    /// Replaced during Load by the default parser with the Rhino script tree; status bar,
    /// breakpoint checks, bracket drawing and debug composition all read its SyntaxTree.
    /// </summary>
    public QWhale.Syntax.Parsers.VbScriptParser CurrentParser = new QWhale.Syntax.Parsers.VbScriptParser();

    /// <summary>
    /// Supplied through SetMenuStrip and attached to the editor lazily on the first right-click, in
    /// EditorMouseDownEvent.
    /// </summary>
    private ContextMenuStrip m_editmenustrip;

    /// <summary>
    /// Half of one text line's pixel height, recomputed on every paint by DrawStructures; 10 is
    /// only used before the first paint.
    /// </summary>
    private int m_lineheight = 10;
    private Color m_proc_bracket_color;

    /// <summary>
    /// int.MinValue marks "no selection saved". DragEnter stores the caret selection here and
    /// DragLeave restores it and resets both to the sentinel.
    /// </summary>
    private int dragdrop_SelStart       = int.MinValue;
    private int dragdrop_SelLength      = int.MinValue;

    public FileServer()
    {
      // The control's IME mode is set before the designer code runs; the editor's own mode, which
      // the designer sets to On, is overridden after InitializeComponent.
      this.ImeMode = ImeMode.NoControl;

      // This call is required by the Windows Form Designer.
      InitializeComponent();

      m_text_editor.ImeMode = ImeMode.NoControl;
      // Published before subscribing, so handlers reached through the static property see a fully
      // built control.
      ScriptServer = this;

      // Static event subscription; Dispose removes it.
      ScriptEditor.Model.DocumentEvents.OnSetActiveDocument += DocumentEvents_OnScriptSetActive;
    }

    /// <summary>
    /// Skipped in the designer so that design-time loading does not open documents or touch the MRU
    /// list.
    /// </summary>
    void LoadEvent(object sender, EventArgs e)
    {
      if (!DesignMode)
        LoadEventNotDesignMode();
    }

    public QWhale.Editor.SyntaxEdit TextEditor { get { return m_text_editor; } }

    /// <summary>
    /// Order matters: the parser and editor settings must exist before a document is opened,
    /// because opening a document fires the active-document event that binds it to this editor.
    /// </summary>
    private void LoadEventNotDesignMode()
    {
      // Initialize the parser.
      CurrentParser = CreateDefaultVBScriptParser(true);

      // Initialize the backend - must be done before InitPluginControl, so that reset
      // function may use the backend.
      LoadEditorSettings();

      // Initialized images list.
      m_text_editor.Gutter.Images = m_gutter_icons;
      
      // Initialize the script manager / file tabs.  Adding a script will initiate the creation of frames, the editor and all events,
      // so the editor must have been initialized before!
      // only do this if we don't have any, because it might be because we have been loaded twice based on us being a child
      // user control
      if (ScriptEditor.Model.Documents.DocumentCount == 0)
      {
        // Only reached when no document is open yet, so loading the control a second time does not
        // reopen files.
        Utility.MRUFileServer.InitializeMRUFileServer();
        if (Utility.MRUFileServer.MruRecordCount() > 0)
        {
          // The loop start is min(Count, 1) - 1, so only the first MRU record is opened. For
          // example, Count 5 gives (5 < 1 ? 5 : 1) - 1 = 0, and only files[0] is opened.
          List<System.IO.FileInfo> files = Utility.MRUFileServer.GetMRURecords();

          // Load previous script into new editor
          for (int i = (files.Count < 1 ? files.Count : 1) - 1; i >= 0; i--)
            ScriptEditor.Model.Documents.OpenDocument(files[i].FullName);
        }
        else
        {
          // With no MRU history a new default script is created instead.
          ScriptEditor.Model.Documents.NewDefaultRhinoScript(true);
        }
      }

      // Focus goes to the editor before keyboard mappings and the search dialog are attached.
      m_text_editor.Select();
      // Setup custom shortcuts
      SetupEditorKeyboardMappings(m_text_editor);

      // Setup SearchDialog
      m_text_editor.SearchDialog = new Forms.SearchDialog();
    }

    /// <summary>
    /// Stores the strip only; it takes effect on the next right-click in the editor.
    /// </summary>
    public void SetMenuStrip(ContextMenuStrip strip)
    {
      m_editmenustrip = strip;
    }

    #region Parser specifics...
    /// <summary>
    /// Creates a default instance of VBScript parser for internal use.
    /// </summary>
    /// <returns>VBScriptParser</returns>
    public static QWhale.Syntax.Parsers.VbScriptParser CreateDefaultVBScriptParser(bool iIncludeRhinoScriptTree)
    {
      // Delegates to the plug-in's factory; the flag decides whether the Rhino script tree is
      // included.
      return EditScriptPlugIn.CreateDefaultVBScriptParser(iIncludeRhinoScriptTree);
    }
    #endregion

    #region Script run/debug methods
    // Retrieve active scripts code...
    public string ActiveText
    {
      get
      {
        // Retrieve text of current document?
        Model.ScriptDocument doc = Model.Documents.ActiveDocument;
        // With no active document this returns a one-line script that prints a notice. RunScript
        // and RunDebugScript return earlier in that case, so the fallback is mainly seen by other
        // callers such as ComposeUniqueVariableName.
        return doc != null ? doc.m_source.Text : "Call Rhino.Print(\"No active script...\" & vbCrLf)";
      }
    }

    // Add command, RunScript...
    public static string GetCommandLineScript(string content)
    {
      // Wraps the script in a Rhino command macro; for example, "x = 1" becomes "! -_NoEcho
      // -_RunScript ( x = 1 )". Content is inserted as is, without escaping.
      return @"! -_NoEcho -_RunScript ( " + content + " )";
    }

    // Check set of commands in stack to see if any scripts are running...
    protected bool IsCleanCommandStack()
    {
      // Outside the script runner command the stack counts as clean without being inspected.
      if (!Rhino.Commands.Command.InScriptRunnerCommand()) return true;

      Guid[] stack = Rhino.Commands.Command.GetCommandStack();

      // A null or empty stack is clean.
      if (stack == null || stack.Length < 1) return true;

      // Two or more stacked commands mean something else is already running.
      if (stack.Length > 1) return false;

      // The command class's GUID, compared with the single entry on the stack.
      Guid cmd = typeof(Commands.CmdRunActiveScript).GUID;

      // A single-entry stack counts as clean only when that entry is CmdRunActiveScript
      // itself.
      return stack[0] == cmd;
    }

    // Run current rhinoscript...
    public bool RunScript()
    {
      // A null script means "run the active document's text".
      return RunScript(null);
    }

    // Run specific script...
    public bool RunScript(string script)
    {
      // Returns false silently when no document is active, before any dialog is shown.
      if (Model.Documents.ActiveDocument == null) return false;

      if (!IsCleanCommandStack())
      {
        DialogResult r = MessageBox.Show(
            "It appears a script is already active." +
            "\nDo you want to start another one regardless?" +
            "\n\nRunning multiple scripts at the same time" +
            "\ncan lead to unexpected results.",
            "Potential script conflict",
            MessageBoxButtons.YesNo,
            MessageBoxIcon.Question);

        // Any answer other than Yes cancels the run.
        if (r != DialogResult.Yes) return false;
      }

      if (string.IsNullOrEmpty(script))
      {
        // Null or empty input falls back to the active document's full text.
        script = ActiveText;
      }

      // Plain runs go through the host's script runner, not through the command macro used by
      // debug runs.
      return RhinoWindows.Runtime.HostUtils.RunRhinoScript(script);

    }

    #region Debugger code...
    // Run Debug rhinoscript...
    public bool RunDebugScript()
    {
      // Same conflict check as RunScript, but the dialog also offers Cancel; both No and Cancel
      // abort.
      if (Model.Documents.ActiveDocument == null) return false;

      // Bail out now if we have a clash in command history...
      if (!IsCleanCommandStack())
      {
        DialogResult r = MessageBox.Show(
                "It appears a script is already active." +
                "\nDo you want to start another one regardless?" +
                "\n\nRunning multiple scripts at the same time" +
                "\ncan lead to unexpected results.",
                "Potential script conflict",
                MessageBoxButtons.YesNoCancel,
                MessageBoxIcon.Question);

        if (r != DialogResult.Yes) return false;
      }

      // Precompiler will make a copy of the script, insert debug specific
      // code and then run the script.
      string b_script = ComposeBreakPointScript(Utility.PersistentSettings.BreakPoint_PerLine);
      // Null covers no active document, a missing Option Explicit (whose own warning has then
      // already been shown) and a missing embedded resource.
      if (b_script == null)
      {
        MessageBox.Show(
            "Breakpoint code was not successfully added" +
            "\nto the script. Debug mode will not run.",
            "Debug precompiler error",
            MessageBoxButtons.OK,
            MessageBoxIcon.Warning);

        return false;
      }

      // Reset the debug engine and enable it...
      EditScriptPlugIn.ThePlugIn.DebugEngine.BreakOnAutoPoints = false;
      // The debug engine is reset in this order, with auto points off and the cache cleared,
      // before it is enabled, so the new run does not start from a previous session's state.
      EditScriptPlugIn.ThePlugIn.DebugEngine.ClearDebugCache();
      EditScriptPlugIn.ThePlugIn.DebugEngine.EngineEnabled = true;

      // Run debug breakpoint script...
      return Rhino.RhinoApp.RunScript(GetCommandLineScript(b_script), true);
    }


    // Iterate over tree...
    public ArrayList IterateSyntaxNodes(int line)
    {
      // Walks the parser's current tree from its root; the result holds outline-figure nodes in
      // depth-first order.
      QWhale.Syntax.ISyntaxTree tree = CurrentParser.SyntaxTree;
      ArrayList list = new ArrayList();

      IterateNodes(tree.Root, list);
      return list;
    }

    // Iterate through child nodes...
    private void IterateNodes(QWhale.Syntax.ISyntaxNode node, ArrayList list)
    {
      // Filter out all but Procs, Functions, Variables...
      if ((node.Options & QWhale.Syntax.SyntaxNodeOptions.OutlineFigure) != QWhale.Syntax.SyntaxNodeOptions.OutlineFigure)
        return;

      // A parent is added before its children. A node without the OutlineFigure flag is dropped
      // together with its whole subtree, so a root without the flag yields an empty list.
      list.Add(node);

      if (node.HasChildren)
      {
        foreach (QWhale.Syntax.ISyntaxNode n in node.Childs)
          IterateNodes(n, list);
      }
    }

    // Of course, this would be better off being done by recursion and pulling down the tree,
    // but I'm more inclined to just going through the lines, which is what is shown at the start anyway.
    private string ComposeBreakPointScript(bool breakAllLines)
    {
      // Builds the debug copy line by line. Each permitted line may get a breakpoint call
      // prepended, every line is copied with "\n", and the support script is appended at the end.
      if (Model.Documents.ActiveDocument == null) return null;

      // The swinger answers both the Option Explicit check and, later, the per-line variable scope
      // queries.
      Syntax.SyntaxTreeSwinger swinger = new Syntax.SyntaxTreeSwinger(CurrentParser.SyntaxTree, Model.Documents.ActiveDocument.m_source);

      // Check for explicit statement.  We need Option Explicit so that
      // we can determine the set of all variables in scope when we insert
      // breakpoint calls...

      if (!swinger.IsOptionExplicitDefined)
      {
        MessageBox.Show(
                "Only scripts which declare Option Explicit can be debugged." +
                "\nDebugging will be aborted.",
                "RhinoScript Debugger",
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning);

        // Returning null makes RunDebugScript show its own precompiler warning as well.
        return null;
      }

      string result = "";

      // Context/intelligence for breakpoints automatically occurring between lines...
      QWhale.Syntax.ISyntaxTree     tree  = CurrentParser.SyntaxTree;
      // The same line collection as swinger.Source.Lines, passed to the static validity check.
      QWhale.Editor.TextSource.ITextStrings lines = Model.Documents.ActiveDocument.m_source.Lines;

      // Insert breaks...
      for (int i = 0; i < swinger.Source.Lines.Count; i++)
      {
        // Only the NewLinePermits verdict inserts a call; every other verdict copies the line
        // unchanged.
        switch (Syntax.SyntaxTreeSwinger.IsValidBreakPointLine(tree, lines, i))
        {
          case Syntax.SyntaxTreeSwinger.BreakPointObjection.NewLinePermits:
            {
              // Active and Invalid line styles both produce a user breakpoint; Inactive and
              // unmarked lines get an automatic point only when breakAllLines is set.
              int line_type = swinger.Source.LineStyles.GetLineStyle(i);
              if (line_type == LineStyleActiveBreakPoint || line_type == LineStyleInvalidBreakPoint)
              {
                string b = ConstructBreakPointCall(i, ScriptEditor.Forms.BreakPointType.CustomBreakPoint, swinger);
                if (b != null) result += b + " : ";
              }
              else if (breakAllLines == true)
              {
                string b = ConstructBreakPointCall(i, ScriptEditor.Forms.BreakPointType.AutoExecPoint, swinger);
                if (b != null) result += b + " : ";
              }

              break;
            }
        }

        // Lines are joined with "\n" whatever the source's own line endings are.
        result += swinger.Source.Lines[i] + "\n";
      }

      result += "\n";

      #region Debug Entry point + Run check

      // A comment banner separating the user's code from the appended support code.
      result += "\n'"   + new string('-', 100);
      result += "\n'"   + new string('-', 10) + " RhinoScript debugging code... Added at Runtime by the RhinoScript editor";
      result += "\n'"   + new string('-', 100);
      result += "\n\n";

      // The support script is an embedded resource in this assembly; the breakpoint calls above
      // rely on the routines it supplies.
      System.IO.Stream s =
          Assembly.GetExecutingAssembly().GetManifestResourceStream("ScriptEditor.Resources.BreakPoint.source");

      // Without the resource the whole composition fails and returns null.
      if (s == null) return null;

      System.IO.StreamReader reader = new System.IO.StreamReader(s);
      string data = reader.ReadToEnd();

      // Do any dynamic tag changes here...
      data = data.Replace("{{PLUGINUUID}}", ScriptEditor.EditScriptPlugIn.ThePlugIn.Id.ToString());

      // The reader is closed only after the plug-in id has been substituted for its placeholder
      // tag.
      reader.Close();
      result += data;

      #endregion Debug Entry point + Run check

      return result;
    }

    // Construct breakpoint call...
    private string ConstructBreakPointCall(int lineNumber, Forms.BreakPointType breakPointType, Syntax.SyntaxTreeSwinger syntaxTree)
    {
      // Builds one VBScript call whose first argument is the zero-based line number; other
      // breakpoint types return null and are skipped by the caller.
      string result;
      switch (breakPointType)
      {
        case Forms.BreakPointType.CustomBreakPoint:
          {
            result = string.Format("Call RhinoScriptUserBreakPoint({0}, ", lineNumber);
            break;
          }
        case Forms.BreakPointType.AutoExecPoint:
          {
            result = string.Format("Call RhinoScriptAutoBreakPoint({0}, ", lineNumber);
            break;
          }
        // Null tells ComposeBreakPointScript to add nothing to this line.
        default: return null;
      }

      // The swinger must be positioned on this line before the four scope queries run.
      syntaxTree.SetCurrentLine(lineNumber);

      List<string> global_variables   = syntaxTree.FindGlobalVariables();
      List<string> member_variables   = syntaxTree.FindMemberVariables();
      List<string> local_variables    = syntaxTree.FindLocalVariables();
      List<string> param_variables    = syntaxTree.FindParameterVariables();

      // Argument order is global, local, parameter, member, which differs from the fetch order.
      // Each group adds two arguments, so every call has nine: the line number plus four
      // name/value pairs.
      result += ConstructBreakPointParameterCombo(global_variables) + ", ";
      result += ConstructBreakPointParameterCombo(local_variables) + ", ";
      result += ConstructBreakPointParameterCombo(param_variables) + ", ";
      result += ConstructBreakPointParameterCombo(member_variables) + ")";

      return result;
    }

    /// <summary>
    /// Turns a variable list into two VBScript arguments: quoted names, then the bare variables.
    /// For example, ["a", "b"] gives Array("a", "b"), Array(a, b).
    /// </summary>
    private string ConstructBreakPointParameterCombo(List<string> list)
    {
      // An empty or null list still yields two arguments, so the call's argument count never
      // changes.
      if (list == null || list.Count == 0) return "Null, Null";

      List<string> t = new List<string>();
      // Works on a copy so the caller's list is not modified by the quoting below.
      t.AddRange(list);

      // The unquoted values are joined before the loop quotes the copy in place.
      string value_l = string.Join(", ", t.ToArray());

      for (int i = 0; i < list.Count; i++)
        t[i] = string.Format("\"{0}\"", t[i]);

      string name_l = string.Join(", ", t.ToArray());

      return string.Format("Array({0}), Array({1})", name_l, value_l);
    }

    #endregion
    #endregion

    #region Utility functions for script manipulations
    /// <summary>
    /// Case-insensitive whole-word prefix test after leading whitespace is trimmed. "  dim x"
    /// matches "Dim" because the next character is a space; "Dimension" fails on 'E'. "Dim_x"
    /// matches, because an underscore is not a letter or digit.
    /// </summary>
    public static bool CodeStringStartsWith(string iString, string iKeyword)
    {
      iString = iString.ToUpperInvariant();
      iString = iString.TrimStart();

      if (!iString.StartsWith(iKeyword.ToUpperInvariant())) return false;

      // if test string has more, check that next char is not a letter and return
      if (iString.Length <= iKeyword.Length) return true;

      // The character right after the keyword must not be a letter or digit.
      if (Char.IsLetterOrDigit(Convert.ToChar(iString.Substring(iKeyword.Length, 1)))) return false;

      return true;
    }

    /// <summary>
    /// True as soon as any keyword matches; an empty array gives false.
    /// </summary>
    public static bool CodeStringStartsWith(string iString, string[] iKeywords)
    {
      foreach (string s in iKeywords)
      {
        if (CodeStringStartsWith(iString, s)) return true;
      }

      return false;
    }

    #endregion

    #region breakpoints and search keywords
    /// <summary>
    /// Revalidates every line of the active document against the current syntax tree.
    /// </summary>
    public void FixAllBreakPoints()
    {
      if (Model.Documents.ActiveDocument == null) return;
      
      // Must do this linewise, as opposed to using the breakpointcollection
      // because although we may have hundreds of breakpoints, there may only
      // be e.g. 20 functions whose first /actual/ line is a breakpoint
      for (int i = 0; i < Model.Documents.ActiveDocument.m_source.Lines.Count; i++)
        FixBreakPoint(i);
      
    }

    /// <summary>
    /// Only Active and Inactive lines are rechecked; Invalid and unmarked lines are left as they
    /// are.
    /// </summary>
    public void FixBreakPoint(int iLine)
    {
      if (Model.Documents.ActiveDocument == null) return;
      
      // Only bother with this if we actually have a breakpoint...
      switch (Model.Documents.ActiveDocument.m_source.LineStyles.GetLineStyle(iLine))
      {
        case LineStyleActiveBreakPoint:
        case LineStyleInactiveBreakPoint:
          {
            Syntax.SyntaxTreeSwinger.BreakPointObjection verdict =
                Syntax.SyntaxTreeSwinger.IsValidBreakPointLine(
                        CurrentParser.SyntaxTree,
                        Model.Documents.ActiveDocument.m_source.Lines,
                        iLine);

            if (verdict != Syntax.SyntaxTreeSwinger.BreakPointObjection.NewLinePermits)
            {
              // A line the syntax check rejects loses its breakpoint. It gets the Invalid style
              // instead only when the PreventInvalid setting is on; otherwise it is left unmarked.
              Model.Documents.ActiveDocument.m_source.LineStyles.RemoveLineStyle(iLine);

              // Set invalid breakpoint colour...
              if (Utility.PersistentSettings.BreakPoint_PreventInvalid)
              {
                Model.Documents.ActiveDocument.m_source.LineStyles.SetLineStyle(iLine, LineStyleInvalidBreakPoint);
              }
            }
            break;
          }
      }
    }

    /// <summary>
    /// Cycles the caret line: none becomes active, active becomes inactive, and inactive, invalid
    /// or any other style becomes none. Each newly set style is revalidated at once.
    /// </summary>
    public void DefaultBreakPointToggle()
    {
      if (Model.Documents.ActiveDocument == null) return;
      // The document is flagged modified before the style changes, since line styles are part of
      // what gets saved.
      Model.Documents.ActiveDocument.m_source.Modified = true;
      // The caret line; the gutter click handler sets Position to the clicked line before calling
      // this.
      int iLine = Model.Documents.ActiveDocument.m_source.Position.Y;

      switch (Model.Documents.ActiveDocument.m_source.LineStyles.GetLineStyle(iLine))
      {
        case LineStyleNone:
          Model.Documents.ActiveDocument.m_source.LineStyles.SetLineStyle(iLine, LineStyleActiveBreakPoint);
          FixBreakPoint(iLine);
          break;
        case LineStyleActiveBreakPoint:
          Model.Documents.ActiveDocument.m_source.LineStyles.SetLineStyle(iLine, LineStyleInactiveBreakPoint);
          FixBreakPoint(iLine);
          break;
        case LineStyleInactiveBreakPoint:
          Model.Documents.ActiveDocument.m_source.LineStyles.RemoveLineStyle(iLine);
          break;
        default:
          Model.Documents.ActiveDocument.m_source.LineStyles.RemoveLineStyle(iLine);
          break;
      }
    }

    // Remove all 'search' markers in current document...
    public void ClearAllSearchMarkers()
    {
      if (Model.Documents.ActiveDocument == null) return;
      // Search markers are kept as bookmarks, so clearing removes all of the document's bookmarks.
      Model.Documents.ActiveDocument.m_source.BookMarks.ClearAllBookMarks();
    }
    #endregion

    #region General functionality...
    /// <summary>
    /// Returns a name not found as a substring of the active text. For example, with prefix "arr",
    /// if "arr" and "arr_1" occur, the result is "arr_2". After 1000 taken suffixes a GUID suffix
    /// is used.
    /// </summary>
    public string ComposeUniqueVariableName(string iPrefix)
    {
      string source_text = ActiveText;

      if (source_text.IndexOf(iPrefix) == -1) return iPrefix;

      int i = 0;
      while (i < 1000)
      {
        i++;
        string result = iPrefix + "_" + i;

        if (source_text.IndexOf(result) == -1) return result;
      }

      return iPrefix + "_" + Guid.NewGuid();
    }

    public void DisplayFindDialog()
    {
      if (Model.Documents.ActiveDocument != null)
        m_text_editor.DisplaySearchDialog();
    }

    public void DisplayReplaceDialog()
    {
      if (Model.Documents.ActiveDocument != null)
        m_text_editor.DisplayReplaceDialog();
    }

    // Display goto line dialog...
    public void DisplayGotoLineDialog()
    {
      if (Model.Documents.ActiveDocument != null)
      {
        // The editor gets focus before the modal goto dialog opens.
        m_text_editor.Select();
        m_text_editor.DisplayGotoLineDialog();
      }
    }

    // Perform undo, redo and cut,copy,paste operations...
    public void Undo()
    {
      if (Model.Documents.ActiveDocument != null)
        Model.Documents.ActiveDocument.m_source.Undo();
    }

    public void Redo()
    {
      Model.ScriptDocument activeDocument = Model.Documents.ActiveDocument;
      if (activeDocument != null) activeDocument.m_source.Redo();
    }

    // Execute editorrules.findnext() and findprevious() methods...
    public void FindNext()
    {
      m_text_editor.FindNextSelected();
    }

    public void FindPrevious()
    {
      m_text_editor.FindPreviousSelected();
    }

    // Remove the leading whitespace from the selected lines
    public void RemoveLeadingWhiteSpace()
    {
      if (Model.Documents.ActiveDocument == null) return;

      // Only space characters are removed; tabs are kept. Lines are split on "\n" and rejoined
      // with "\n".
      string theSelectedText = m_text_editor.Selection.SelectedText;

      // Do nothing if text is blank
      if (string.IsNullOrEmpty(theSelectedText)) return;

      // splits lines, removes leading whitespace and rejoins the lines
      string[] splittedLine = theSelectedText.Split(new[] { "\n" }, StringSplitOptions.None);
      if (splittedLine == null) return;
      for (int i = 0; i < splittedLine.Length; i++)
      {
        splittedLine[i] = splittedLine[i].TrimStart(" ".ToCharArray()); //removes leading whitespace
      }
      // Assigning SelectedText replaces the selection as one edit.
      theSelectedText = String.Join("\n", splittedLine);

      // set the selection to replace text with the new string
      m_text_editor.Selection.SelectedText = theSelectedText;
    }

    // Remove the trailing whitespace from the selected lines
    public void RemoveTrailingWhiteSpace()
    {
      if (Model.Documents.ActiveDocument == null) return;

      string theSelectedText = m_text_editor.Selection.SelectedText;

      // Do nothing if text is blank
      if (string.IsNullOrEmpty(theSelectedText)) return;

      // splits lines, removes trailing whitespace and rejoins the lines
      string[] splittedLine = theSelectedText.Split(new[] { "\n" }, StringSplitOptions.None);
      if (splittedLine == null) return;
      for (int j = 0; j < splittedLine.Length; j++)
      {
        // As with the leading variant, only spaces are trimmed; other whitespace stays.
        splittedLine[j] = splittedLine[j].TrimEnd(" ".ToCharArray()); //removes trailing whitespace
      }
      theSelectedText = String.Join("\n", splittedLine);

      // set the selection to replace text with the new string
      m_text_editor.Selection.SelectedText = theSelectedText;
    }

    // Format the text...
    public void ReformatActiveFile()
    {
      // Formats the entire document, not just the selection.
      if (Model.Documents.ActiveDocument != null)
        m_text_editor.Selection.SmartFormatDocument();
    }
    #endregion

    #region Editor event handling...
    // Draw structure brackets on the screen...
    void EditorCustomDrawEvent(object sender, QWhale.Editor.CustomDrawEventArgs e)
    {
      // Brackets are drawn once the background has been painted.
      if (e.DrawStage == QWhale.Editor.DrawStage.After &&
        e.DrawState == QWhale.Editor.DrawState.Background)
      {
        DrawStructures(e.Painter);
      }
    }

    #region Structure drawing
    /// <summary>
    /// Recomputes the line height and bracket colour on every paint, then draws brackets for nodes
    /// that overlap the visible lines.
    /// </summary>
    protected void DrawStructures(QWhale.Common.IPainter p)
    {
      if (Model.Documents.ActiveDocument == null) return;

      // Only calculate bounds once per paint, then store in Rects...
      int i0 = m_text_editor.Scrolling.WindowOriginY;
      // i0 to i1 is the visible line span, from the first line on screen to that line plus the
      // number of lines that fit.
      int i1 = i0 + m_text_editor.LinesInHeight;

      // With no visible lines nothing is drawn; this also avoids dividing by zero below. For
      // example, height 400 with 20 lines gives m_lineheight 0.5 * 400 / 20 = 10, half a line.
      if (i1 - i0 < 1) return;

      // Line height in pixels...
      m_lineheight = Convert.ToInt32(0.5 * m_text_editor.Height / (i1 - i0));

      // Set structure bracket color...
      Color bg = m_text_editor.BackColor;
      // The bracket colour contrasts with the background: dark backgrounds are lightened by 40 per
      // channel and light ones darkened. For example, (250, 250, 250) becomes (210, 210, 210).
      int red = bg.R;
      int green = bg.G;
      int blue = bg.B;
      if (bg.GetBrightness() < 0.5)
      {
        red += 40; green += 40; blue += 40;
      }
      else
      {
        red -= 40; green -= 40; blue -= 40;
      }

      // Clamping keeps each channel in 0 to 255 when a channel is already near an end.
      red = Rhino.RhinoMath.Clamp(red, 0, 255);
      green = Rhino.RhinoMath.Clamp(green, 0, 255);
      blue = Rhino.RhinoMath.Clamp(blue, 0, 255);

      m_proc_bracket_color = Color.FromArgb(red, green, blue);

      // for i0 + LinesInHeight result = text begin,
      QWhale.Syntax.ISyntaxTree tree = CurrentParser.SyntaxTree;
      DrawStructuresRecursive(p, tree.Root, i0, i1);
    }

    /// <summary>
    /// Nodes entirely off screen, or spanning zero lines, return at once, which also skips all of
    /// their children.
    /// </summary>
    protected void DrawStructuresRecursive(QWhale.Common.IPainter g, QWhale.Syntax.ISyntaxNode node, int i0, int i1)
    {
      // Don't bother if this node is off screen...
      if (node.Range.EndPoint.Y < i0 || node.Range.StartPoint.Y > i1 || node.Range.Size.Height == 0) return;

      // Draw structural outliners...
      switch (node.NodeType)
      {
        // Only nodes with these type codes get a bracket; children are still visited whatever the
        // parent's type.
        case 76:
        case 81:
        case 82:
        case 84:
        case 88:
        case 137:
          DrawStructuralBracket(g, node.Range.StartPoint, node.Range.EndPoint);
          break;
      }

      if (node.ChildList != null)
      {
        foreach (QWhale.Syntax.ISyntaxNode n in node.ChildList)
          DrawStructuresRecursive(g, n, i0, i1);
      }
    }

    // Draw inward facing screen bracket...
    protected void DrawStructuralBracket(QWhale.Common.IPainter g, Point pos_0, Point pos_1)
    {
      // Text coordinates are converted to client pixels; both ends are then moved down half a
      // line.
      Point p0 = m_text_editor.TextToScreen(pos_0);
      Point p1 = m_text_editor.TextToScreen(pos_1);

      p0.Y += m_lineheight;
      p1.Y += m_lineheight;

      // Both ends share the X three pixels left of the start column, giving one vertical stroke
      // with three-pixel ticks pointing into the text.
      p0.X -= 3; p1.X = p0.X; // Should probably encode this as a margin variable...

      // Draw bracket edges...
      g.DrawLine(p0.X, p0.Y, p0.X + 3, p0.Y, m_proc_bracket_color, 1, DashStyle.Solid);
      g.DrawLine(p0.X, p0.Y, p0.X, p1.Y, m_proc_bracket_color, 1, DashStyle.Solid);
      g.DrawLine(p1.X, p1.Y, p1.X + 3, p1.Y, m_proc_bracket_color, 1, DashStyle.Solid);

    }
    #endregion

    // Update status bar on source change...
    void EditorSourceStateChangedEvent(object sender, QWhale.Editor.NotifyEventArgs e)
    {
      // Only caret moves refresh the status bar; other source notifications are ignored.
      if ((e.State & QWhale.Editor.NotifyState.PositionChanged) ==
                               QWhale.Editor.NotifyState.PositionChanged)
      {
        UpdateStatusBar();
      }
    }

    // Context menu mouse handler - draws editor rulers context menu...
    void EditorMouseDownEvent(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      // The strip is attached on the first right-click only if SetMenuStrip has already supplied
      // it; until then later right-clicks try again.
      if (e.Button == System.Windows.Forms.MouseButtons.Right)
      {
        if (m_text_editor.ContextMenuStrip == null)
          m_text_editor.ContextMenuStrip = m_editmenustrip;
      }
    }

    // Event...
    void EditorDragEnterEvent(object sender, DragEventArgs e)
    {
      // Only a drag that allows exactly Copy saves the selection and collapses it to a caret.
      if (e.AllowedEffect == DragDropEffects.Copy)
      {
        m_text_editor.Select();
        dragdrop_SelStart = m_text_editor.Selection.SelectionStart;
        dragdrop_SelLength = m_text_editor.Selection.SelectionLength;
        m_text_editor.Selection.SelectionLength = 0;
      }
    }

    void EditorDragLeaveEvent(object sender, EventArgs e)
    {
      // Nothing to restore unless DragEnter saved a selection.
      if (dragdrop_SelStart == int.MinValue) return;
      m_text_editor.Selection.SelectionStart = dragdrop_SelStart;
      m_text_editor.Selection.SelectionLength = dragdrop_SelLength;
      dragdrop_SelStart = int.MinValue;
      dragdrop_SelLength = int.MinValue;
    }

    // Handle DocumentModifiedStateChange event...
    void EditorModifiedChangedEvent(object sender, EventArgs e)
    {
      // Forwards the modified flag change as a document event keyed by the active document's id.
      Model.ScriptDocument document = Model.Documents.ActiveDocument;

      if (document != null)
        Model.DocumentEvents.FireDocumentModifiedStateChange(document.Id);
    }

    // Modified click handlers to call gutterclick - stops issue with copy,cut,paste,clear,selectall menu actions...
    void EditorGutterClickEvent(object sender, EventArgs e)
    {
      // Also wired to the editor's Click event, so the pointer position is checked against the
      // gutter width before anything is toggled.
      if (Model.Documents.ActiveDocument == null) return;

      Point spos = Cursor.Position;
      Point cpos = m_text_editor.PointToClient(spos);

      if (cpos.X > m_text_editor.Gutter.Width) return;

      Point tpos = m_text_editor.ScreenToText(cpos);
      // Column 0 so that Position names just the line; DefaultBreakPointToggle reads Position.Y.
      tpos.X = 0;
      Model.Documents.ActiveDocument.m_source.Position = tpos;

      DefaultBreakPointToggle();
    }
    #endregion

    #region Script header
    // Construct user custom script header...
    public static string CustomScriptHeader(bool replaceTags)
    {
      // Takes the stored header; when replaceTags is set, {DATE} and {TIME} become the current
      // local long date and time.
      string result = Utility.PersistentSettings.DefaultHeader;

      // Replace specific tags...
      if (replaceTags)
      {
        result = result.Replace("{DATE}", DateTime.Now.ToLongDateString());
        result = result.Replace("{TIME}", DateTime.Now.ToLongTimeString());
      }

      return result;
    }
    #endregion

    #region Settings and Editor specific functions...
    // Load persistent settings...
    public void LoadEditorSettings()
    {
      // Applies the persisted editor settings to the one shared editor.
      Utility.PersistentSettings.LoadEditorSettings(m_text_editor);
    }

    #region Match editors...
    // Copy editor settings (prettier editing (afterburning/autocorrect)) across into backend...
    public static void MatchEditors(QWhale.Editor.SyntaxEdit Source, QWhale.Editor.SyntaxEdit Destination)
    {
      // Builds QWhale's XML edit-info object from Source, loads it, then resolves its references
      // against Destination.
      QWhale.Editor.Serialization.XmlSyntaxEditInfo xmlStruct = new QWhale.Editor.Serialization.XmlSyntaxEditInfo(Source);
      xmlStruct.Load();
      xmlStruct.FixupReferences(Destination);
    }
    #endregion
    #endregion

    #region Status Bar management...
    // IPointInfo...
    protected int CursorColumn { get { return CursorPoint.X; } }

    /// <summary>
    /// Zero-based line of the caret; CursorColumn is the matching column.
    /// </summary>
    protected int CursorLine { get { return CursorPoint.Y; } }

    protected System.Drawing.Point CursorPoint { get { return m_text_editor.Position; } }

    /// <summary>
    /// Despite the name, this returns absolute start and end offsets. For example, start 10 and
    /// length 5 give (10, 15).
    /// </summary>
    protected System.Drawing.Point SelectionSize
    {
      get
      {
        return new Point(
                m_text_editor.Selection.SelectionStart,
                m_text_editor.Selection.SelectionStart + m_text_editor.Selection.SelectionLength
                );
      }
    }

    // Main consumer function for updating status bar...
    public void UpdateStatusBar()
    {
      // Placeholder text is shown when the editor has no source or is empty.
      if (m_text_editor.Source == null || m_text_editor.Text.Length == 0)
      {
        lblLine.Text = "Line #";
        lblCol.Text = "Column #";
        lblProcBlock.Text = "…";
        return;
      }

      UpdateStatusBarCoordinateFields();
      UpdateStatusBarBlockField();
    }

    // Update coordinates...
    public void UpdateStatusBarCoordinateFields()
    {
      System.Drawing.Point p = CursorPoint;
      lblLine.Text = string.Format("Line {0}", p.Y + 1);
      lblCol.Text = string.Format("Column {0}", p.X + 1);
    }

    // Update code block...
    public void UpdateStatusBarBlockField()
    {
      // Placeholder when the parser, its tree, the editor or its selection is missing.
      if (CurrentParser == null ||
        CurrentParser.SyntaxTree == null ||
        m_text_editor == null ||
        m_text_editor.Selection == null)
      {
        lblProcBlock.Text = "…";
        return;
      }

      QWhale.Syntax.ISyntaxNode root = CurrentParser.SyntaxTree.Root;

      if (root == null)
      {
        lblProcBlock.Text = "…";
        return;
      }

      Point curPos = CursorPoint;

      // Null means the caret is inside no function node, which is shown as global scope.
      string result = FindProcedureBlock(root, curPos);

      if (result == null)
      {
        lblProcBlock.Text = "Global Scope";
        return;
      }

      lblProcBlock.Text = string.Format("Proc: {0}", result);
    }

    protected string FindProcedureBlock(QWhale.Syntax.ISyntaxNode tNode, Point pos)
    {
      // Range is tested by line only, so any position on a function's first or last line counts as
      // inside it. A node out of range prunes its subtree, and the first matching child in tree
      // order wins.
      if (!IsInRange(tNode.Range.StartPoint, tNode.Range.EndPoint, pos)) return null;

      if (tNode.NodeType == FunctionNodeType)
        return tNode.Name;

      if (tNode.ChildCount == 0) return null;

      foreach (QWhale.Syntax.ISyntaxNode childNode in tNode.Childs)
      {
        string b = FindProcedureBlock(childNode, pos);
        if (b != null) return b;
      }

      return null;
    }

    /// <summary>
    /// Inclusive on both lines; columns are ignored.
    /// </summary>
    protected bool IsInRange(Point A, Point B, Point S)
    {
      if (A.Y > S.Y) return false;

      if (B.Y < S.Y) return false;

      return true;
    }

    // Append proc nodes to menu...
    protected void AppendProcedureBlocks(QWhale.Syntax.ISyntaxNode tNode, ToolStripDropDownMenu tMenu)
    {
      if (tNode.NodeType == FunctionNodeType)
      {
        // The node's position is stored in Tag, where RespondToProcBlockMenuClick reads it.
        tMenu.Items.Add(tNode.Name, null, RespondToProcBlockMenuClick).Tag = tNode.Position;
      }

      // Every child is visited, so nested functions are listed too, in tree order.
      foreach (QWhale.Syntax.ISyntaxNode childNode in tNode.Childs)
      {
        AppendProcedureBlocks(childNode, tMenu);
      }
    }

    // Delegated event...
    protected void RespondToProcBlockMenuClick(object sender, EventArgs e)
    {
      try
      {
        // Any failure while jumping, including a bad cast of Tag, is reported on the Rhino command
        // line instead of being thrown.
        Point loc = (Point)((ToolStripItem)sender).Tag;
        // The caret moves first, the line is scrolled into view, and then the selection is cleared
        // and set to the whole line.
        m_text_editor.Selection.SelectionStart = m_text_editor.Source.TextPointToAbsolutePosition(loc);
        m_text_editor.MakeVisible(loc, true);
        m_text_editor.Selection.Clear();
        m_text_editor.Selection.SelectLine();

        m_text_editor.Refresh();
      }
      catch (Exception ex)
      {
        Rhino.RhinoApp.WriteLine("Goto ProcBlock delegate failed.");
        Rhino.RhinoApp.WriteLine("Error " + ex.Message);
      }
    }

    protected void AppendScopeVariables(int iLine, ToolStripDropDownMenu tMenu)
    {
      // Requires an active document; ProcBlockLabelMouseDownEvent checks for one before calling
      // this.
      Syntax.SyntaxTreeSwinger swinger =
        new Syntax.SyntaxTreeSwinger(CurrentParser.SyntaxTree, Model.Documents.ActiveDocument.m_source);

      swinger.SetCurrentLine(iLine);

      List<string> global_variables = swinger.FindGlobalVariables();
      List<string> local_variables = swinger.FindLocalVariables();

      // A submenu is added only for a non-empty group; its items have no click handlers.
      if (global_variables != null && global_variables.Count > 0)
      {
        ToolStripMenuItem g = (ToolStripMenuItem)tMenu.Items.Add("Global variables");

        foreach (string v in global_variables)
          g.DropDownItems.Add(v);
      }

      // Append local variables...
      if (local_variables != null && local_variables.Count > 0)
      {
        ToolStripMenuItem l = (ToolStripMenuItem)tMenu.Items.Add("Local variables");

        foreach (string v in local_variables)
          l.DropDownItems.Add(v);
      }
    }
    #endregion

    #region Event handling...
    // This is where all the active script switching occurs...
    void DocumentEvents_OnScriptSetActive(Guid script_id)
    {
      // Reads the model's active document instead of looking up script_id.
      Model.ScriptDocument script = Model.Documents.ActiveDocument;

      if (script == null)
      {
        // Disable Editor...
        m_text_editor.Enabled = false;
        // With no active document the editor is disabled, made read-only, detached from any source
        // and greyed.
        m_text_editor.ReadOnly = true;
        m_text_editor.Source = null;
        m_text_editor.BackColor = SystemColors.Control;
      }
      else
      {
        // Enable Editor...
        m_text_editor.Enabled = true;
        // GUI specifics are recalled before the new Source is attached. Reformatting, breakpoint
        // revalidation and key mappings follow, because they act on the attached document.
        m_text_editor.ReadOnly = false;

        // Recall VE specifics...
        script.Recall_GUI_Specifics(m_text_editor);

        // Set new source...
        m_text_editor.Source = script.m_source;

        // Set editor background colour...
        m_text_editor.BackColor = Utility.PersistentSettings.Editor_BackColor;

        // Format bad source...
        ReformatActiveFile();

        // Fix breakpoints...
        FixAllBreakPoints();

        // Setup editor keyboard mappings...
        SetupEditorKeyboardMappings(m_text_editor);
      }

      // Update status bar...
      UpdateStatusBar();
    }
    #endregion

    #region Statusbar events for handling scrolling features...
    // StatusBar line clicked for scrolling...
    void LineLabelMouseDownEvent(object sender, MouseEventArgs e)
    {
      // The scroll flag is cleared first, so any early return leaves drag-scrolling off.
      m_IsScrollingStatusBar = false;
      if (e.Button != System.Windows.Forms.MouseButtons.Left) return;
      if (m_text_editor.Source == null || m_text_editor.Source.Text.Length == 0) return;

      // The screen Y and caret line are recorded as the reference for LineLabelMouseMoveEvent.
      m_ScrollStartPixel = Cursor.Position.Y; m_ScrollStartIndex = CursorLine;
      m_IsScrollingStatusBar = true;
      m_text_editor.Selection.SelectLine();

      m_text_editor.MakeVisible(CursorPoint);
    }

    /// <summary>
    /// Drag-scroll state shared by the three line-label mouse handlers.
    /// </summary>
    protected int m_ScrollStartIndex = -1;
    protected int m_ScrollStartPixel = -1;
    protected bool m_IsScrollingStatusBar = false;

    // Scroll editor, whilst still leaving cursor in place by moving cursor and/or mouse...
    private void LineLabelMouseMoveEvent(object sender, MouseEventArgs e)
    {
      // Acts only during a drag started on the line label; releasing the left button ends it.
      if (!m_IsScrollingStatusBar) return;

      if (e.Button != MouseButtons.Left)
      {
        m_IsScrollingStatusBar = false;
        return;
      }

      int x = Cursor.Position.X, y = Cursor.Position.Y;

      // Wrap mouse around boundaries...
      Rectangle rectScreen = Screen.FromPoint(Cursor.Position).Bounds;

      // Near a screen edge the cursor wraps to the opposite edge, and the start pixel shifts by
      // the same amount so that y minus start stays continuous. For example, on a 1080-pixel
      // screen, y = 1 moves the cursor to 1077 and adds 1077 to the start pixel.
      if (y < rectScreen.Top + 2)
      {
        Cursor.Position = new Point(x, rectScreen.Bottom - 3);
        m_ScrollStartPixel += rectScreen.Height - 3;
      }

      if (y > rectScreen.Bottom - 2)
      {
        Cursor.Position = new Point(x, rectScreen.Top + 3);
        m_ScrollStartPixel -= rectScreen.Height - 3;
      }

      // Four pixels per line. For example, a start pixel of 500 and y = 540 give i = 10, so the
      // selection goes to the start line + 10. Integer division truncates toward zero, so moves
      // under 4 pixels do nothing.
      int i = (y - m_ScrollStartPixel) / 4;
      int j = m_text_editor.Source.TextPointToAbsolutePosition(
          new Point(0, m_ScrollStartIndex + i));

      m_text_editor.Selection.Clear();
      m_text_editor.Selection.SelectionStart = j;
      m_text_editor.Selection.SelectLine();

      m_text_editor.MakeVisible(new Point(0, m_ScrollStartIndex + i));
      m_text_editor.Refresh(); lblLine.Refresh();
    }

    // Merely clear the scroll flag...
    private void LineLabelMouseUpEvent(object sender, MouseEventArgs e)
    {
      // Mouse up always ends drag-scrolling.
      m_IsScrollingStatusBar = false;
    }

    // Fire the block of proc/functions found in the active tree...
    void ProcBlockLabelMouseDownEvent(object sender, MouseEventArgs e)
    {
      if (Model.Documents.ActiveDocument == null) return;
      // A new menu is built on every click from the current tree and caret line.
      ToolStripDropDownMenu menu = new ToolStripDropDownMenu();

      QWhale.Syntax.ISyntaxNode tr = CurrentParser.SyntaxTree.Root;

      if (tr == null) return;

      // Procedures are listed first, then the variable submenus for the caret line.
      AppendProcedureBlocks(tr, menu);
      AppendScopeVariables(CursorPoint.Y, menu);

      menu.ShowImageMargin = false;
      menu.ShowCheckMargin = false;

      // An empty menu is not shown.
      if (menu.Items.Count > 0)
      {
        menu.Show(lblProcBlock, new Point(0, 0));
      }
    }
    #endregion

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // The static event would otherwise keep this control referenced and call it after
        // disposal.
        ScriptEditor.Model.DocumentEvents.OnSetActiveDocument -= DocumentEvents_OnScriptSetActive;
        if (components != null) components.Dispose();
      }

      base.Dispose(disposing);
    }

    #region Win Form Designer

    // Gutter icons...
    protected enum BreakPoint
    {
      NoBreakPoint = 0,
      FindMark = 1,
      ActiveBreakPoint = 2,
      InActiveBreakpoint = 3
    }

    /// <summary>
    /// Four gutter images keyed by index; LoadEventNotDesignMode assigns them to the editor's
    /// gutter.
    /// </summary>
    private ImageList m_gutter_icons;
    // NOTE: The following procedure is required by the Windows Form Designer
    // It can be modified using the Windows Form Designer.  
    // Do not modify it using the code editor.
    [System.Diagnostics.DebuggerStepThrough()]
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FileServer));
      this.m_gutter_icons = new System.Windows.Forms.ImageList(this.components);
      this.Panel1 = new System.Windows.Forms.Panel();
      this.lblProcBlock = new System.Windows.Forms.Label();
      this.lblSep2 = new System.Windows.Forms.Label();
      this.lblCol = new System.Windows.Forms.Label();
      this.lblSep1 = new System.Windows.Forms.Label();
      this.lblStatSep1 = new System.Windows.Forms.Label();
      this.lblLine = new System.Windows.Forms.Label();
      this.m_text_editor = new QWhale.Editor.SyntaxEdit(this.components);
      this.FileTab = new ScriptEditor.Controls.FileTabControl();
      this.Panel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // m_gutter_icons
      // 
      this.m_gutter_icons.Images.AddRange(Properties.Resources.BlankImages(4));
      this.m_gutter_icons.TransparentColor = System.Drawing.Color.Magenta;
      this.m_gutter_icons.Images.SetKeyName(0, "Null_Marker.bmp");
      this.m_gutter_icons.Images.SetKeyName(1, "Active_BreakPoint.bmp");
      this.m_gutter_icons.Images.SetKeyName(2, "Inactive_BreakPoint.bmp");
      this.m_gutter_icons.Images.SetKeyName(3, "Invalid_BreakPoint.bmp");
      // 
      // Panel1
      // 
      this.Panel1.Controls.Add(this.lblProcBlock);
      this.Panel1.Controls.Add(this.lblSep2);
      this.Panel1.Controls.Add(this.lblCol);
      this.Panel1.Controls.Add(this.lblSep1);
      this.Panel1.Controls.Add(this.lblStatSep1);
      this.Panel1.Controls.Add(this.lblLine);
      this.Panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.Panel1.Location = new System.Drawing.Point(0, 346);
      this.Panel1.Name = "Panel1";
      this.Panel1.Padding = new System.Windows.Forms.Padding(0, 1, 0, 1);
      this.Panel1.Size = new System.Drawing.Size(478, 22);
      this.Panel1.TabIndex = 8;
      // 
      // lblProcBlock
      // 
      this.lblProcBlock.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lblProcBlock.Location = new System.Drawing.Point(166, 1);
      this.lblProcBlock.Name = "lblProcBlock";
      this.lblProcBlock.Size = new System.Drawing.Size(312, 20);
      this.lblProcBlock.TabIndex = 2;
      this.lblProcBlock.Text = "...";
      this.lblProcBlock.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.lblProcBlock.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ProcBlockLabelMouseDownEvent);
      // 
      // lblSep2
      // 
      this.lblSep2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.lblSep2.Dock = System.Windows.Forms.DockStyle.Left;
      this.lblSep2.Location = new System.Drawing.Point(164, 1);
      this.lblSep2.Name = "lblSep2";
      this.lblSep2.Size = new System.Drawing.Size(2, 20);
      this.lblSep2.TabIndex = 6;
      // 
      // lblCol
      // 
      this.lblCol.Dock = System.Windows.Forms.DockStyle.Left;
      this.lblCol.Location = new System.Drawing.Point(84, 1);
      this.lblCol.Margin = new System.Windows.Forms.Padding(0);
      this.lblCol.Name = "lblCol";
      this.lblCol.Size = new System.Drawing.Size(80, 20);
      this.lblCol.TabIndex = 1;
      this.lblCol.Text = "Column #";
      this.lblCol.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // lblSep1
      // 
      this.lblSep1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.lblSep1.Dock = System.Windows.Forms.DockStyle.Left;
      this.lblSep1.Location = new System.Drawing.Point(82, 1);
      this.lblSep1.Name = "lblSep1";
      this.lblSep1.Size = new System.Drawing.Size(2, 20);
      this.lblSep1.TabIndex = 5;
      // 
      // lblStatSep1
      // 
      this.lblStatSep1.Dock = System.Windows.Forms.DockStyle.Left;
      this.lblStatSep1.Location = new System.Drawing.Point(80, 1);
      this.lblStatSep1.Margin = new System.Windows.Forms.Padding(0);
      this.lblStatSep1.Name = "lblStatSep1";
      this.lblStatSep1.Size = new System.Drawing.Size(2, 20);
      this.lblStatSep1.TabIndex = 3;
      // 
      // lblLine
      // 
      this.lblLine.Dock = System.Windows.Forms.DockStyle.Left;
      this.lblLine.Location = new System.Drawing.Point(0, 1);
      this.lblLine.Margin = new System.Windows.Forms.Padding(0);
      this.lblLine.Name = "lblLine";
      this.lblLine.Size = new System.Drawing.Size(80, 20);
      this.lblLine.TabIndex = 0;
      this.lblLine.Text = "Line #";
      this.lblLine.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      this.lblLine.MouseMove += new System.Windows.Forms.MouseEventHandler(this.LineLabelMouseMoveEvent);
      this.lblLine.MouseDown += new System.Windows.Forms.MouseEventHandler(this.LineLabelMouseDownEvent);
      this.lblLine.MouseUp += new System.Windows.Forms.MouseEventHandler(this.LineLabelMouseUpEvent);
      // 
      // m_text_editor
      // 
      this.m_text_editor.AutoCorrection = true;
      this.m_text_editor.BackColor = System.Drawing.SystemColors.Window;
      this.m_text_editor.BorderStyle = QWhale.Common.EditBorderStyle.None;
      this.m_text_editor.Braces.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(0)))));
      this.m_text_editor.Braces.BracesOptions = QWhale.Editor.TextSource.BracesOptions.EditorClient | QWhale.Editor.TextSource.BracesOptions.ToggleOutline;
      this.m_text_editor.CodeCompletionChars = new char[] {
        '.',
        '(',
        ','};
      this.m_text_editor.Cursor = System.Windows.Forms.Cursors.IBeam;
      this.m_text_editor.Dock = System.Windows.Forms.DockStyle.Fill;
      this.m_text_editor.EditMargin.PenColor = System.Drawing.SystemColors.ControlLight;
      this.m_text_editor.EditMargin.Position = 0;
      this.m_text_editor.Font = new System.Drawing.Font("Courier New", 10F);
      this.m_text_editor.Gutter.BookMarkImageIndex = 0;
      this.m_text_editor.Gutter.LineNumbersAlignment = System.Drawing.StringAlignment.Far;
      this.m_text_editor.Gutter.LineNumbersForeColor = System.Drawing.SystemColors.ControlText;
      this.m_text_editor.Gutter.LineNumbersLeftIndent = 5;
      this.m_text_editor.Gutter.LineNumbersRightIndent = 3;
      this.m_text_editor.Gutter.Options = ((QWhale.Editor.GutterOptions)((QWhale.Editor.GutterOptions.OutliningLines | QWhale.Editor.GutterOptions.Images | QWhale.Editor.GutterOptions.LineNumbers)));
      this.m_text_editor.Gutter.OutliningLeftIndent = 0;
      this.m_text_editor.Gutter.OutliningRightIndent = 0;
      this.m_text_editor.Gutter.UserMarginBackColor = System.Drawing.Color.Transparent;
      this.m_text_editor.Gutter.Width = 20;
      this.m_text_editor.Gutter.WrapImageIndex = -1;
      this.m_text_editor.HyperText.HighlightHyperText = true;
      this.m_text_editor.ImeMode = System.Windows.Forms.ImeMode.On;
      this.m_text_editor.LineSeparator.ContentDividerColor = System.Drawing.SystemColors.ControlDark;
      this.m_text_editor.LineSeparator.HighlightBackColor = System.Drawing.SystemColors.Control;
      this.m_text_editor.LineSeparator.HighlightForeColor = System.Drawing.SystemColors.ControlText;
      this.m_text_editor.LineSeparator.LineColor = System.Drawing.SystemColors.Control;
      this.m_text_editor.LineSeparator.Options = ((QWhale.Editor.SeparatorOptions)((QWhale.Editor.SeparatorOptions.ContentHighlight | QWhale.Editor.SeparatorOptions.Rulers)));
      this.m_text_editor.Location = new System.Drawing.Point(0, 24);
      this.m_text_editor.Name = "m_text_editor";
      this.m_text_editor.NavigateOptions = ((QWhale.Editor.TextSource.NavigateOptions)(((QWhale.Editor.TextSource.NavigateOptions.Hyperlinks | QWhale.Editor.TextSource.NavigateOptions.CrossSearch)
                  | (QWhale.Editor.TextSource.NavigateOptions.Bookmarks | QWhale.Editor.TextSource.NavigateOptions.Sourcelines))));
      this.m_text_editor.Outlining.AllowOutlining = true;
      this.m_text_editor.Outlining.OutlineColor = System.Drawing.SystemColors.ControlDark;
      this.m_text_editor.Scrolling.Options = ((QWhale.Editor.ScrollingOptions)(((QWhale.Editor.ScrollingOptions.Horizontal | QWhale.Editor.ScrollingOptions.Vertical)
                  | QWhale.Editor.ScrollingOptions.MiddleCenter)));
      this.m_text_editor.Scrolling.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.ForcedBoth;
      this.m_text_editor.Selection.Options = ((QWhale.Editor.SelectionOptions)((((((QWhale.Editor.SelectionOptions.ExtendLineSelect | QWhale.Editor.SelectionOptions.WordEndSearch)
                  | QWhale.Editor.SelectionOptions.WordStartSearch)
                  | QWhale.Editor.SelectionOptions.LineStart)
                  | QWhale.Editor.SelectionOptions.LineEnd)
                  | QWhale.Editor.SelectionOptions.Autoword)));
      this.m_text_editor.Size = new System.Drawing.Size(478, 322);
      this.m_text_editor.TabIndex = 6;
      this.m_text_editor.Text = "";
      this.m_text_editor.UseDefaultMenu = false;
      this.m_text_editor.WhiteSpace.EofSymbol = '\u25A0';
      this.m_text_editor.WhiteSpace.SymbolColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
      this.m_text_editor.WhiteSpace.TabSymbol = '\u25CF';
      this.m_text_editor.CustomDraw += new QWhale.Editor.CustomDrawEvent(this.EditorCustomDrawEvent);
      this.m_text_editor.DragLeave += new System.EventHandler(this.EditorDragLeaveEvent);
      this.m_text_editor.ModifiedChanged += new System.EventHandler(this.EditorModifiedChangedEvent);
      this.m_text_editor.MouseDown += new System.Windows.Forms.MouseEventHandler(this.EditorMouseDownEvent);
      this.m_text_editor.SourceStateChanged += new QWhale.Editor.NotifyEvent(this.EditorSourceStateChangedEvent);
      this.m_text_editor.DragEnter += new System.Windows.Forms.DragEventHandler(this.EditorDragEnterEvent);
      this.m_text_editor.GutterClick += new System.EventHandler(this.EditorGutterClickEvent);
      this.m_text_editor.Click += new System.EventHandler(this.EditorGutterClickEvent);
      // 
      // FileTab
      // 
      this.FileTab.AllowDrop = true;
      this.FileTab.BackColor = System.Drawing.SystemColors.Control;
      this.FileTab.Cursor = System.Windows.Forms.Cursors.Default;
      this.FileTab.Dock = System.Windows.Forms.DockStyle.Top;
      this.FileTab.Location = new System.Drawing.Point(0, 0);
      this.FileTab.Name = "FileTab";
      this.FileTab.Size = new System.Drawing.Size(478, 24);
      this.FileTab.TabIndex = 5;
      // 
      // FileServer
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6, 13);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
      this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.Controls.Add(this.m_text_editor);
      this.Controls.Add(this.FileTab);
      this.Controls.Add(this.Panel1);
      this.Margin = new System.Windows.Forms.Padding(0);
      this.Name = "MonkeyFileServer";
      this.Size = new System.Drawing.Size(478, 368);
      this.Load += new System.EventHandler(this.LoadEvent);
      this.Panel1.ResumeLayout(false);
      this.ResumeLayout(false);

    }


    /// <summary>
    /// The single editor shared by all documents; its Source is swapped on each activation.
    /// </summary>
    private QWhale.Editor.SyntaxEdit m_text_editor;

    /// <summary>
    /// Owns the designer-created components and is disposed in Dispose.
    /// </summary>
    private System.ComponentModel.IContainer components;
    private FileTabControl FileTab;
    private Panel Panel1;
    private Label lblCol;
    /// <summary>
    /// Shows the caret line and also serves as a drag handle that scrolls the editor line by line.
    /// </summary>
    private Label lblLine;
    /// <summary>
    /// Shows the enclosing procedure; clicking it opens the procedure and variable menu.
    /// </summary>
    private Label lblProcBlock;
    private Label lblStatSep1;
    private Label lblSep2;
    private Label lblSep1;
    #endregion
  }
}
