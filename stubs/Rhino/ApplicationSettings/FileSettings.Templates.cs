// Stand-in for the host's template and recent-file settings (Rhino.ApplicationSettings.FileSettings): the template
// folder ("Templates" in the data folder unless set), the default template (none unless set), and the recently opened
// files (read from "RecentFiles.txt" in the data folder, one path a line, unless set); kept for the session.
using System.Collections.Generic;
using System.IO;

namespace Rhino.ApplicationSettings
{
  public static partial class FileSettings
  {
    static string g_template_folder;
    static List<string> g_recent_files;

    public static string TemplateFolder
    {
      get => g_template_folder ?? Path.Combine(DataFolder, "Templates");
      set => g_template_folder = value;
    }

    public static string TemplateFile { get; set; }

    /// <summary>Stand-in only: the files the host lists as recently opened, newest first.</summary>
    public static List<string> RecentFiles
    {
      get
      {
        if (g_recent_files == null)
        {
          var path = Path.Combine(DataFolder, "RecentFiles.txt");
          g_recent_files = File.Exists(path) ? new List<string>(File.ReadAllLines(path)) : new List<string>();
        }
        return g_recent_files;
      }
      set => g_recent_files = value;
    }

    public static string[] RecentlyOpenedFiles() => RecentFiles.ToArray();
  }

  public static partial class AppearanceSettings
  {
    /// <summary>The main window's saved place: the stand-in host never shows it, so none is saved.</summary>
    public static bool InitialMainWindowPosition(out System.Drawing.Rectangle bounds)
    {
      bounds = System.Drawing.Rectangle.Empty;
      return false;
    }
  }
}
