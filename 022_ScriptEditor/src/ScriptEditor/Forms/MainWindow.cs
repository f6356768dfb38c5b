/*
 * Builds the script editor window and routes its menu commands: File items act on the active
 * document of the static document list, while editing, search and run items go to the FileServer
 * panel. A debug stop clears and shows the variable list and selects the stopped line. The snippet
 * combo swaps in each snippet's own control, previews its source and inserts it at the caret's
 * line.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using QWhale.Editor;
using ScriptEditor.Controls;
using ScriptEditor.Model;
using Syntax.Snippets;

namespace ScriptEditor.Forms
{
  /// <summary>
  /// The editor window: menus, the script panel (FileServer) and, docked on the left, the snippet panel, where a
  /// snippet is picked, set up in its own panel and inserted at the caret.
  /// </summary>
  class MainWindow : Form
  {
    private MenuStrip m_menu;
    private FileServer m_file_server;
    private DebugVariableList m_debug_list;
    private DockedContent m_snippet_dock;
    private ComboBox cmbSnippets;
    private Panel pnlSnippetFrontEnd;
    private TextBox txtSnippetPreview;
    private Button btnInsertSnippet;
    private SyntaxEdit m_temporary_editor;

    public MainWindow()
    {
      TheMainWindow = this;
      InitializeComponent();
    }

    public static MainWindow TheMainWindow { get; private set; }

    public static int ScaleInt(int value)
    {
      return RhinoWindows.Forms.Dpi.ScaleInt(value);
    }

    /// <summary>
    /// Undo and Redo of the Edit menu act on this editor (an options page's) until it is set back to null.
    /// </summary>
    public void SetTemporaryActiveEditor(SyntaxEdit editor)
    {
      // Pass null to send Undo and Redo back to the script panel; the Options handler does so
      // after its dialog closes.
      m_temporary_editor = editor;
    }

    /// <summary>
    /// A stop of a debug run: the variable list shows under the script, emptied for the stop's values, and the
    /// stop's line is selected.
    /// </summary>
    public DebugVariableList ShowDebugStop(int line)
    {
      // Old nodes are cleared so the caller's Register calls fill an empty tree; the caret then
      // goes to column 0 of the stop's line, which is selected and scrolled into view.
      m_debug_list.tvwVariableList.Nodes.Clear();
      m_debug_list.Visible = true;
      SyntaxEdit editor = m_file_server.TextEditor;
      editor.Source.Position = new Point(0, line);
      editor.Selection.SelectLine();
      editor.MakeVisible(editor.Source.Position);
      return m_debug_list;
    }

    #region Menu handlers
    private void NewClickEvent(object sender, EventArgs e)
    {
      Documents.NewDefaultRhinoScript(true);
    }

    private void OpenClickEvent(object sender, EventArgs e)
    {
      using (OpenFileDialog dlg = new OpenFileDialog())
      {
        dlg.Title = "Open script";
        dlg.Filter = "VBScript files (*.rvb; *.vbs)|*.rvb;*.vbs|All files (*.*)|*.*";
        dlg.Multiselect = true;
        // With several files chosen each is opened in turn, and one already open is only
        // activated.
        if (dlg.ShowDialog(this) != DialogResult.OK) return;
        foreach (string file in dlg.FileNames)
          Documents.OpenDocument(file);
      }
    }

    private void SaveClickEvent(object sender, EventArgs e)
    {
      if (Documents.ActiveDocument != null)
        Documents.SaveDocument(Documents.ActiveDocument.Id, false);
    }

    private void SaveAsClickEvent(object sender, EventArgs e)
    {
      if (Documents.ActiveDocument != null)
        Documents.SaveDocument(Documents.ActiveDocument.Id, true);
    }

    private void SaveAllClickEvent(object sender, EventArgs e)
    {
      Documents.SaveAll(false);
    }

    private void CloseClickEvent(object sender, EventArgs e)
    {
      if (Documents.ActiveDocument != null)
        Documents.ScriptCloseEventHelper(Documents.ActiveDocument.Id);
    }

    private void UndoClickEvent(object sender, EventArgs e)
    {
      if (m_temporary_editor != null) m_temporary_editor.Source.Undo();
      else m_file_server.Undo();
    }

    private void RedoClickEvent(object sender, EventArgs e)
    {
      if (m_temporary_editor != null) m_temporary_editor.Source.Redo();
      else m_file_server.Redo();
    }

    private void RunClickEvent(object sender, EventArgs e)
    {
      m_file_server.RunScript();
    }

    private void DebugClickEvent(object sender, EventArgs e)
    {
      m_file_server.RunDebugScript();
    }

    /// <summary>
    /// The options pages in a dialog; OK has every page store its settings. The editor then shows the active script
    /// again with them.
    /// </summary>
    private void OptionsClickEvent(object sender, EventArgs e)
    {
      // New page objects on every call, so nothing a cancelled dialog held carries over to the
      // next one.
      IScriptEditorOptionPage[] pages = { new EditorOptionsPage(), new BreakpointOptions(), new HeaderOptions(), new HelpOptions() };
      using (OptionsDialog dlg = new OptionsDialog(pages))
      {
        if (dlg.ShowDialog(this) == DialogResult.OK)
          foreach (IScriptEditorOptionPage page in pages)
            page.SaveSettings();
      }
      // Runs on OK and Cancel alike, so an editor a page registered for Undo stops receiving it;
      // re-activating the document announces it again.
      SetTemporaryActiveEditor(null);
      if (Documents.ActiveDocument != null)
        Documents.SetActiveDoc(Documents.ActiveDocument.Id);
    }
    #endregion

    #region Snippets
    private AbstractRhinoSnippet SelectedSnippet
    {
      get { return cmbSnippets.SelectedItem as AbstractRhinoSnippet; }
    }

    private void SnippetSelectedEvent(object sender, EventArgs e)
    {
      // Removing a control from Controls does not dispose it, so the previous front end is
      // disposed explicitly before the panel is emptied.
      foreach (Control old in pnlSnippetFrontEnd.Controls)
        old.Dispose();
      pnlSnippetFrontEnd.Controls.Clear();
      AbstractRhinoSnippet snippet = SelectedSnippet;
      if (snippet == null) return;
      BaseSnippetControl frontEnd = snippet.SnippetFrontend();
      frontEnd.Dock = DockStyle.Fill;
      pnlSnippetFrontEnd.Controls.Add(frontEnd);
      txtSnippetPreview.Text = snippet.VBSSource;
    }

    private void SnippetSourceChangedEvent(object sender, EventArgs e)
    {
      // Every snippet is subscribed, but only a change from the one shown refreshes the preview.
      if (sender == SelectedSnippet)
        txtSnippetPreview.Text = SelectedSnippet.VBSSource;
    }

    /// <summary>
    /// The snippet goes in as whole lines before the caret's line and is indented to its place.
    /// </summary>
    private void InsertSnippetClickEvent(object sender, EventArgs e)
    {
      ScriptDocument document = Documents.ActiveDocument;
      if (document == null || SelectedSnippet == null) return;
      // The caret moves to column 0 so the block goes in front of the current line instead of
      // splitting it.
      document.m_source.Position = new Point(0, document.m_source.Position.Y);
      // The trailing empty element ends the snippet with a line break, which pushes the caret's
      // original line below it.
      document.m_source.InsertBlock(new[] { SelectedSnippet.VBSSource, "" }, true);
      m_file_server.TextEditor.Selection.SmartFormat();
      m_file_server.TextEditor.Select();
    }
    #endregion

    /// <summary>
    /// Closing by the user hides the window; the scripts stay open for the next time it is shown.
    /// </summary>
    protected override void OnFormClosing(FormClosingEventArgs e)
    {
      base.OnFormClosing(e);
      // A close by code or by shutdown is let through; only a user close is turned into a hide.
      if (e.CloseReason != CloseReason.UserClosing) return;
      e.Cancel = true;
      Hide();
      Rhino.RhinoApp.SetFocusToMainWindow();
    }

    /// <summary>
    /// The editor takes the keys it is typed; the menu's shortcut keys are handed on to the menu first.
    /// </summary>
    private void EditorKeyDownEvent(object sender, KeyEventArgs e)
    {
      // A key the menu recognises as one of its shortcuts is marked handled so the editor does not
      // also process it.
      if (GUI.MenuShortcutManager.GenerateShortcutCommand(e.KeyData, m_menu))
        e.Handled = true;
    }

    private static ToolStripMenuItem Item(string text, Keys keys, EventHandler click)
    {
      return new ToolStripMenuItem(text, null, click) { ShortcutKeys = keys };
    }

    /// <summary>
    /// Controls are added fill first and menu last; WinForms docks the last added first, so the
    /// menu takes the top, the snippet dock the left, the debug list the bottom and the script
    /// panel the rest. Selecting the first snippet at the end raises SnippetSelectedEvent, which
    /// fills the front end and preview.
    /// </summary>
    private void InitializeComponent()
    {
      m_menu = new MenuStrip();
      m_file_server = new FileServer();
      m_debug_list = new DebugVariableList();
      m_snippet_dock = new DockedContent();
      cmbSnippets = new ComboBox();
      pnlSnippetFrontEnd = new Panel();
      txtSnippetPreview = new TextBox();
      btnInsertSnippet = new Button();
      Panel pnlSnippets = new Panel();
      SuspendLayout();

      ToolStripMenuItem file = new ToolStripMenuItem("&File");
      file.DropDownItems.AddRange(new ToolStripItem[]
      {
        Item("&New", Keys.Control | Keys.N, NewClickEvent),
        Item("&Open...", Keys.Control | Keys.O, OpenClickEvent),
        Item("&Save", Keys.Control | Keys.S, SaveClickEvent),
        Item("Save &As...", Keys.None, SaveAsClickEvent),
        Item("Save A&ll", Keys.Control | Keys.Shift | Keys.S, SaveAllClickEvent),
        Item("&Close", Keys.Control | Keys.W, CloseClickEvent)
      });
      ToolStripMenuItem edit = new ToolStripMenuItem("&Edit");
      edit.DropDownItems.AddRange(new ToolStripItem[]
      {
        Item("&Undo", Keys.Control | Keys.Z, UndoClickEvent),
        Item("&Redo", Keys.Control | Keys.Y, RedoClickEvent),
        new ToolStripSeparator(),
        Item("&Find...", Keys.Control | Keys.F, (s, e) => m_file_server.DisplayFindDialog()),
        Item("R&eplace...", Keys.Control | Keys.H, (s, e) => m_file_server.DisplayReplaceDialog()),
        Item("Find &next", Keys.F3, (s, e) => m_file_server.FindNext()),
        Item("Find &previous", Keys.Shift | Keys.F3, (s, e) => m_file_server.FindPrevious()),
        Item("&Go to line...", Keys.Control | Keys.G, (s, e) => m_file_server.DisplayGotoLineDialog()),
        new ToolStripSeparator(),
        Item("Remove &leading whitespace", Keys.None, (s, e) => m_file_server.RemoveLeadingWhiteSpace()),
        Item("Remove &trailing whitespace", Keys.None, (s, e) => m_file_server.RemoveTrailingWhiteSpace()),
        Item("F&ormat script", Keys.None, (s, e) => m_file_server.ReformatActiveFile())
      });
      ToolStripMenuItem run = new ToolStripMenuItem("&Run");
      run.DropDownItems.AddRange(new ToolStripItem[]
      {
        Item("&Run script", Keys.F5, RunClickEvent),
        Item("&Debug script", Keys.Control | Keys.F5, DebugClickEvent),
        Item("&Toggle breakpoint", Keys.F9, (s, e) => m_file_server.DefaultBreakPointToggle())
      });
      ToolStripMenuItem tools = new ToolStripMenuItem("&Tools");
      tools.DropDownItems.Add(Item("&Options...", Keys.None, OptionsClickEvent));
      m_menu.Items.AddRange(new ToolStripItem[] { file, edit, run, tools });
      m_menu.Name = "m_menu";

      // Snippet panel
      cmbSnippets.Name = "cmbSnippets";
      cmbSnippets.Dock = DockStyle.Top;
      cmbSnippets.DropDownStyle = ComboBoxStyle.DropDownList;
      AbstractRhinoSnippet[] snippets = { new DoLoopSnippet(), new ForNextSnippet(), new NestedArrayLoopSnippet(), new RhinoGetObjectSnippet() };
      foreach (AbstractRhinoSnippet snippet in snippets)
        snippet.SnippetSourceChanged += SnippetSourceChangedEvent;
      cmbSnippets.Items.AddRange(snippets);
      cmbSnippets.SelectedIndexChanged += SnippetSelectedEvent;
      pnlSnippetFrontEnd.Name = "pnlSnippetFrontEnd";
      pnlSnippetFrontEnd.Dock = DockStyle.Fill;
      txtSnippetPreview.Name = "txtSnippetPreview";
      txtSnippetPreview.Dock = DockStyle.Bottom;
      txtSnippetPreview.Multiline = true;
      txtSnippetPreview.ReadOnly = true;
      txtSnippetPreview.ScrollBars = ScrollBars.Both;
      txtSnippetPreview.WordWrap = false;
      txtSnippetPreview.Height = ScaleInt(110);
      txtSnippetPreview.Font = new Font(FontFamily.GenericMonospace, 8.25F);
      btnInsertSnippet.Name = "btnInsertSnippet";
      btnInsertSnippet.Text = "Insert into script";
      btnInsertSnippet.Dock = DockStyle.Bottom;
      btnInsertSnippet.Click += InsertSnippetClickEvent;
      pnlSnippets.Dock = DockStyle.Fill;
      pnlSnippets.Controls.Add(pnlSnippetFrontEnd);
      pnlSnippets.Controls.Add(cmbSnippets);
      pnlSnippets.Controls.Add(txtSnippetPreview);
      pnlSnippets.Controls.Add(btnInsertSnippet);
      m_snippet_dock.Dock = DockStyle.Left;
      m_snippet_dock.Width = ScaleInt(300);
      m_snippet_dock.MaximumBreadth = ScaleInt(500);
      m_snippet_dock.FrameContent = pnlSnippets;

      m_file_server.Name = "m_file_server";
      m_file_server.Dock = DockStyle.Fill;
      m_file_server.TextEditor.KeyDown += EditorKeyDownEvent;
      m_debug_list.Name = "m_debug_list";
      m_debug_list.Dock = DockStyle.Bottom;
      m_debug_list.Height = ScaleInt(200);
      m_debug_list.Visible = false;

      ClientSize = new Size(ScaleInt(1000), ScaleInt(640));
      Controls.Add(m_file_server);
      Controls.Add(m_debug_list);
      Controls.Add(m_snippet_dock);
      Controls.Add(m_menu);
      MainMenuStrip = m_menu;
      Name = "MainWindow";
      Text = "Script editor";
      ShowInTaskbar = false;
      ResumeLayout(false);
      PerformLayout();
      cmbSnippets.SelectedIndex = 0;
    }
  }
}
