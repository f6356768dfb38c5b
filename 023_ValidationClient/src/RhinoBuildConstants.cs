/// <summary>
/// Holds fixed build identity values: version text and numbers, build time parts, a pre-release
/// flag, a registry path and license GUIDs. The current and previous license GUIDs point to the
/// version 7 and version 6 commercial GUIDs.
/// </summary>
internal static class RhinoBuildConstants
{
  /// <summary>
  /// None of the version strings are built from MAJOR_VERSION or MINOR_VERSION, so a version change
  /// must edit them together.
  /// </summary>
  public const string VERSION_STRING = "7.0.19009.12085";
  public const string MAJOR_MINOR_VERSION_STRING = "7.0";
  public const string MAJOR_VERSION_STRING = "7";

  public const int MAJOR_VERSION = 7;
  public const int MINOR_VERSION = 0;
  public const int YEAR = 2019;
  public const int MONTH = 1;
  public const int DAY_OF_MONTH = 9;
  public const int HOUR = 12;
  public const int MINUTE = 8;
  public const bool PRE_RELEASE = true;

  public const string GoogleAnalyticsRhinoTrackingID = "UA-000000-00";

  /// <summary>
  /// Recomputed on each read; with MAJOR_VERSION 7 the key ends in \7.0.
  /// </summary>
  public static string RegistryRoot => $@"Software\TelteRa\Rhinoceros\{MAJOR_VERSION}.0";


  public static readonly System.Guid LICENSE_GUID_V6_COMMERCIAL = new System.Guid("55500D41-3A41-4474-99B3-684032A4F4DF");
  public static readonly System.Guid LICENSE_GUID_V7_COMMERCIAL = new System.Guid("59FF75C9-9C71-4EF8-A290-6B590F3FC63A");
  public static readonly System.Guid LICENSE_GUID_V6_WIP = new System.Guid("06BB1079-5A56-47A1-AD6D-0B45183D894B");


  public static readonly System.Guid LICENSE_GUID_THIS_VERSION = LICENSE_GUID_V7_COMMERCIAL;
  public static readonly System.Guid LICENSE_GUID_PREV_VERSION = LICENSE_GUID_V6_COMMERCIAL;
}
