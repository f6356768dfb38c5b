/*
 * Build constants for the targeted Rhino version, along with license identifiers and a registry
 * path derived from those constants.
 */
using System;

internal static class RhinoBuildConstants
{
  public const string VERSION_STRING = "7.0.19009.12085";
  public const int MAJOR_VERSION = 7;
  public const int MINOR_VERSION = 0;
  public const string MAJOR_MINOR_VERSION_STRING = "7.0";
  public const string MAJOR_VERSION_STRING = "7";
  public const int YEAR = 2019;
  public const int MONTH = 1;
  public const int DAY_OF_MONTH = 9;
  public const int HOUR = 12;
  public const int MINUTE = 8;
  public const bool PRE_RELEASE = true;
  /// <summary>
  /// Built from MAJOR_MINOR_VERSION_STRING, so the key path changes with that constant.
  /// </summary>
  public static string RegistryRoot { get { return@"Software\TelteRa\Rhinoceros\" + MAJOR_MINOR_VERSION_STRING; } }
  public static readonly Guid LICENSE_GUID_V6_COMMERCIAL = new Guid("55500D41-3A41-4474-99B3-684032A4F4DF");
  public static readonly Guid LICENSE_GUID_V7_COMMERCIAL = new Guid("59FF75C9-9C71-4EF8-A290-6B590F3FC63A");
  public static readonly Guid LICENSE_GUID_V6_WIP = new Guid("06BB1079-5A56-47A1-AD6D-0B45183D894B");

  /// <summary>
  /// The current version maps to the version-7 commercial identifier and the previous one to the
  /// version-6 identifier; changing MAJOR_VERSION does not update these aliases.
  /// </summary>
  public static readonly Guid LICENSE_GUID_THIS_VERSION = LICENSE_GUID_V7_COMMERCIAL;
  public static readonly Guid LICENSE_GUID_PREV_VERSION = LICENSE_GUID_V6_COMMERCIAL;

  public const string GoogleAnalyticsRhinoTrackingID = "YOUR_TRACKING_ID";

}
