/*
 * Holds build identification constants: version strings and numbers, build time fields, release
 * and licensing flags, and license GUIDs that link the current and previous versions.
 */
using System;

internal static class RhinoBuildConstants
{
  public const string VERSION_STRING = @"7.0.20126.12326"; // looks like "7.0.20256.17120"
  public const string MAJOR_MINOR_VERSION_STRING = @"7.0";
  public const string MAJOR_VERSION_STRING = @"7";
  /// <summary>
  /// RegistryRoot formats this number into its path as "{major}.0", so changing it moves the
  /// registry key that is read.
  /// </summary>
  public const int MAJOR_VERSION = 7;
  public const int MINOR_VERSION = 0;
  public const int YEAR = 2020;
  public const int MONTH = 5;
  public const int DAY_OF_MONTH = 5;
  public const int HOUR = 12;
  public const int MINUTE = 32;
  public const bool PRE_RELEASE = true; // is "false" for publicly released version

  public const bool USE_COMMERCIAL_LICENSE = false;

  public const string GoogleAnalyticsRhinoTrackingID = "UA-000000-00";

  //Windows registry path
  public static string RegistryRoot => string.Format("Software\\TelteRa\\Rhinoceros\\{0:D}.0", MAJOR_VERSION);

  public static readonly Guid LICENSE_GUID_V6_COMMERCIAL = new Guid("55500D41-3A41-4474-99B3-684032A4F4DF");
  public static readonly Guid LICENSE_GUID_V7_COMMERCIAL = new Guid("59FF75C9-9C71-4EF8-A290-6B590F3FC63A");
  public static readonly Guid LICENSE_GUID_V6_WIP = new Guid("06BB1079-5A56-47A1-AD6D-0B45183D894B");

  /// <summary>
  /// These aliases choose the commercial GUIDs. When the major version changes, both must be moved
  /// forward together.
  /// </summary>
  public static readonly Guid LICENSE_GUID_THIS_VERSION = LICENSE_GUID_V7_COMMERCIAL;
  public static readonly Guid LICENSE_GUID_PREV_VERSION = LICENSE_GUID_V6_COMMERCIAL;
}
