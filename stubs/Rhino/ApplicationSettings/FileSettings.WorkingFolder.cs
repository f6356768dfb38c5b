// Stand-in for the host's working folder (Rhino.ApplicationSettings.FileSettings.WorkingFolder), where file dialogs
// start and unplaced files go: the process's current directory.
using System;

namespace Rhino.ApplicationSettings
{
  public static partial class FileSettings
  {
    public static string WorkingFolder
    {
      get => Environment.CurrentDirectory;
      set => Environment.CurrentDirectory = value;
    }
  }
}
