/*
 * Builds the cache, temp and version-info paths under the machine-wide application data folder, in
 * a fixed vendor subfolder. Each getter recombines its path on every call, so DownloadCacheTemp
 * always nests inside DownloadCache. Nothing here creates the directories.
 */
using System;
using System.IO;

namespace DorriMex
{
  static class Directories
  {
    public static string VersionInfo
    {
      get
      {
        return Path.Combine(ServiceDataRoot, "VersionInfo");
      }
    }

    // Directory where to cache downloading and downloaded files
    public static string DownloadCache
    {
      get
      {
        return Path.Combine(ServiceDataRoot, "DownloadCache");
      }
    }

    public static string DownloadCacheTemp
    {
      get
      {
        return Path.Combine(DownloadCache, "Temp");
      }
    }

    private static string ServiceDataRoot
    {
      get
      {
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "TelteRa\\TelteRaUpdate");
      }
    }
  }
}
