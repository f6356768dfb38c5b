// Stand-in for the host's application settings (Rhino.ApplicationSettings): the user data folder (a temporary folder
// unless a test or the example sets DataFolder) and the appearance language (English).
using System.IO;

namespace Rhino.ApplicationSettings
{
  public static partial class FileSettings
  {
    static string g_data_folder;

    /// <summary>Stand-in only: where the host keeps its per-user data.</summary>
    public static string DataFolder
    {
      get => g_data_folder ?? (g_data_folder = Path.Combine(Path.GetTempPath(), "standin-host", "data"));
      set => g_data_folder = value;
    }

    public static string GetDataFolder(bool currentUser)
    {
      Directory.CreateDirectory(DataFolder);
      return DataFolder;
    }
  }

  public static partial class AppearanceSettings
  {
    public static int LanguageIdentifier { get; set; } = 1033;
  }
}
