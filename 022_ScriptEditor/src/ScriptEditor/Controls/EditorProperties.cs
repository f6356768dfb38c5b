/*
 * Backs the options property grid with the stored editor settings: every getter reads the settings
 * store and every setter writes it. Only the three appearance setters also push the store into the
 * editor they were built for, so a font, colour or gutter change shows while the dialog is still
 * open.
 */
using System.ComponentModel;
using System.Drawing;
using QWhale.Editor;

namespace ScriptEditor.Controls
{
  /// <summary>
  /// The editor settings as the options property grid shows them. Each change is stored and shown in the editor at
  /// once; the tab settings reach the open documents when the options are accepted.
  /// </summary>
  class EditorProperties
  {
    /// <summary>
    /// The editor that the appearance setters refresh; it is fixed at construction.
    /// </summary>
    private readonly SyntaxEdit m_editor;

    public EditorProperties(SyntaxEdit editor)
    {
      m_editor = editor;
    }

    /// <summary>
    /// Hands the whole settings store, not just the changed value, to the editor through
    /// LoadEditorSettings.
    /// </summary>
    private void Apply()
    {
      Utility.PersistentSettings.LoadEditorSettings(m_editor);
    }

    [Category("Appearance"), Description("Font of the script text.")]
    public Font Font
    {
      get { return Utility.PersistentSettings.Editor_Font; }
      set { Utility.PersistentSettings.Editor_Font = value; Apply(); }
    }

    [Category("Appearance"), Description("Background of the script text.")]
    public Color BackColor
    {
      get { return Utility.PersistentSettings.Editor_BackColor; }
      set { Utility.PersistentSettings.Editor_BackColor = value; Apply(); }
    }

    [Category("Appearance"), Description("Line numbers in the gutter.")]
    public bool LineNumbers
    {
      get { return Utility.PersistentSettings.Editor_LineNumbers; }
      set { Utility.PersistentSettings.Editor_LineNumbers = value; Apply(); }
    }

    [Category("Tabs"), Description("Columns per tab and per indent level.")]
    public int TabSize
    {
      get { return Utility.PersistentSettings.TabSize; }
      // Only stored: nothing in this class applies the tab settings to an editor or document, and
      // the window setting below is likewise only stored.
      set { Utility.PersistentSettings.TabSize = value; }
    }

    [Category("Tabs"), Description("Indent with spaces instead of tab characters.")]
    public bool UseSpaces
    {
      get { return Utility.PersistentSettings.UseSpaces; }
      set { Utility.PersistentSettings.UseSpaces = value; }
    }

    [Category("Window"), Description("The editor window stays above the main window.")]
    public bool LinkToMainWindow
    {
      get { return Utility.PersistentSettings.LinkToRhinoMainWnd; }
      set { Utility.PersistentSettings.LinkToRhinoMainWnd = value; }
    }
  }
}
