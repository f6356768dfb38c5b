/*
 * Holds build-time constants for the plug-in: license GUIDs, version strings and numbers, a build
 * timestamp split into separate fields, a pre-release flag, an analytics tracking ID, and a
 * registry root path built from the major version.
 */
using System;
using System.Linq;

using Rhino;
using Rhino.Runtime;

internal static class RhinoBuildConstants
{
  public static readonly Guid LICENSE_GUID_V6_COMMERCIAL = new Guid("55500D41-3A41-4474-99B3-684032A4F4DF");
  public static readonly Guid LICENSE_GUID_V7_COMMERCIAL = new Guid("59FF75C9-9C71-4EF8-A290-6B590F3FC63A");
  public static readonly Guid LICENSE_GUID_V6_WIP = new Guid("06BB1079-5A56-47A1-AD6D-0B45183D894B");

  /// <summary>
  /// These two fields alias the version-specific commercial IDs, so code reading the current or
  /// previous license picks up any change made to these assignments.
  /// </summary>
  public static readonly Guid LICENSE_GUID_THIS_VERSION = LICENSE_GUID_V7_COMMERCIAL;
  public static readonly Guid LICENSE_GUID_PREV_VERSION = LICENSE_GUID_V6_COMMERCIAL;
  #region build info

  // Set these values from the build engine
  public const string VERSION_STRING = "7.0.19009.12085";
  public const string MAJOR_MINOR_VERSION_STRING = "7.0";
  public const string MAJOR_VERSION_STRING = "7";
  public const int MAJOR_VERSION = 7;
  public const int MINOR_VERSION = 0;

  static string GetRegistryRoot(uint version)
  {
    return string.Format("Software\\TelteRa\\Rhinoceros\\{0}.0", version);
  }
  /// <summary>
  /// This is recomputed on each access. GetRegistryRoot appends the version followed by ".0", so
  /// MAJOR_VERSION 7 gives a path whose last segment is 7.0.
  /// </summary>
  public static string RegistryRoot => GetRegistryRoot(MAJOR_VERSION);

  public const int YEAR = 2019;
  public const int MONTH = 1;
  public const int DAY_OF_MONTH = 9;
  public const int HOUR = 12;
  public const int MINUTE = 08;
  public const bool PRE_RELEASE = true;
  #endregion build info
  #region google analytics
  public const string GoogleAnalyticsRhinoTrackingID = "UA-000000-0";
  #endregion google analytics
}
