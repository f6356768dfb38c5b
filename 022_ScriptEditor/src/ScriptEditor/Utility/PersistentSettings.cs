using System;
using System.Drawing;
using System.IO;
using System.Linq;
using QWhale.Editor;

namespace ScriptEditor.Utility
{
  /// <summary>
  /// The editor's settings, kept in the plug-in's settings store under their own names.
  /// </summary>
  static class PersistentSettings
  {
    private static Rhino.PersistentSettings Store { get { return EditScriptPlugIn.ThePlugIn.Settings; } }

    public static double VariableListColumn1_Width
    {
      get { return Store.GetDouble("VariableListColumn1_Width", 30); }
      set { Store.SetDouble("VariableListColumn1_Width", value); }
    }

    public static double VariableListColumn2_Width
    {
      get { return Store.GetDouble("VariableListColumn2_Width", 45); }
      set { Store.SetDouble("VariableListColumn2_Width", value); }
    }

    public static double VariableListColumn3_Width
    {
      get { return Store.GetDouble("VariableListColumn3_Width", 25); }
      set { Store.SetDouble("VariableListColumn3_Width", value); }
    }

    /// <summary>
    /// The editor window is owned by the application's main window.
    /// </summary>
    public static bool LinkToRhinoMainWnd
    {
      get { return Store.GetBool("LinkToRhinoMainWnd", true); }
      set { Store.SetBool("LinkToRhinoMainWnd", value); }
    }

    /// <summary>
    /// Debug runs stop on every line, not only on breakpoints.
    /// </summary>
    public static bool BreakPoint_PerLine
    {
      get { return Store.GetBool("BreakPoint_PerLine", false); }
      set { Store.SetBool("BreakPoint_PerLine", value); }
    }

    /// <summary>
    /// A breakpoint on a line that cannot break stays, marked invalid, instead of being dropped.
    /// </summary>
    public static bool BreakPoint_PreventInvalid
    {
      get { return Store.GetBool("BreakPoint_PreventInvalid", true); }
      set { Store.SetBool("BreakPoint_PreventInvalid", value); }
    }

    public static string DefaultHeader
    {
      get
      {
        return Store.GetString("DefaultHeader",
          "Option Explicit\r\n'Script written by <insert name>\r\n'Script copyrighted by <insert company name>\r\n" +
          "'Script version {DATE} {TIME}\r\n\r\nCall Main()\r\nSub Main()\r\n\r\nEnd Sub");
      }
      set { Store.SetString("DefaultHeader", value); }
    }

    public static Color Editor_BackColor
    {
      get { return Color.FromArgb(Store.GetInteger("Editor_BackColor", SystemColors.Window.ToArgb())); }
      set { Store.SetInteger("Editor_BackColor", value.ToArgb()); }
    }

    public static Font Editor_Font
    {
      get
      {
        return new Font(Store.GetString("Editor_FontName", "Courier New"),
          (float)Store.GetDouble("Editor_FontSize", 10));
      }
      set
      {
        Store.SetString("Editor_FontName", value.FontFamily.Name);
        Store.SetDouble("Editor_FontSize", value.SizeInPoints);
      }
    }

    public static bool Editor_LineNumbers
    {
      get { return Store.GetBool("Editor_LineNumbers", true); }
      set { Store.SetBool("Editor_LineNumbers", value); }
    }

    public static int TabSize
    {
      get { return Store.GetInteger("TabSize", 2); }
      set { Store.SetInteger("TabSize", Math.Max(1, value)); }
    }

    public static bool UseSpaces
    {
      get { return Store.GetBool("UseSpaces", true); }
      set { Store.SetBool("UseSpaces", value); }
    }

    public static string RhinoScriptHelpPath
    {
      get { return Store.GetString("RhinoScriptHelpPath", FindDefaultRhinoScriptHelpFile()); }
      set { Store.SetString("RhinoScriptHelpPath", value); }
    }

    public static string MSDNHelpUrl
    {
      get { return Store.GetString("MSDNHelpUrl", ""); }
      set { Store.SetString("MSDNHelpUrl", value); }
    }

    public static string CustomHelpPath
    {
      get { return Store.GetString("CustomHelpPath", ""); }
      set { Store.SetString("CustomHelpPath", value); }
    }

    public static string CustomHelpTag
    {
      get { return Store.GetString("CustomHelpTag", ""); }
      set { Store.SetString("CustomHelpTag", value); }
    }

    /// <summary>
    /// The first compiled help file in the plug-in's resource folder, or an empty string when there is none.
    /// </summary>
    public static string FindDefaultRhinoScriptHelpFile()
    {
      DirectoryInfo folder = EditScriptPlugIn.ResourceFolder;
      if (!folder.Exists) return "";
      FileInfo help = folder.GetFiles("*.chm").OrderBy(f => f.Name).FirstOrDefault();
      return help == null ? "" : help.FullName;
    }

    /// <summary>
    /// Gives the editor the stored look, and the line styles the breakpoint markers use (active, inactive,
    /// invalid, drawn with gutter images 1, 2 and 3).
    /// </summary>
    public static void LoadEditorSettings(SyntaxEdit editor)
    {
      editor.Font = Editor_Font;
      editor.BackColor = Editor_BackColor;
      if (Editor_LineNumbers)
        editor.Gutter.Options |= GutterOptions.LineNumbers;
      else
        editor.Gutter.Options &= ~GutterOptions.LineNumbers;

      editor.LineStyles.Clear();
      editor.LineStyles.Add(new LineStyle { Name = "Active breakpoint", BackColor = Color.FromArgb(255, 200, 200), ImageIndex = 1 });
      editor.LineStyles.Add(new LineStyle { Name = "Inactive breakpoint", BackColor = Color.FromArgb(240, 230, 230), ImageIndex = 2 });
      editor.LineStyles.Add(new LineStyle { Name = "Invalid breakpoint", BackColor = Color.FromArgb(220, 220, 220), ImageIndex = 3 });
    }
  }
}
