/// <summary>
/// Holds fixed build identity: version numbers and strings, build time fields, release and
/// licensing flags, license GUIDs, and a per-major-version registry path.
/// </summary>
internal static class RhinoBuildConstants
{
  /// <summary>
  /// The version strings and numeric fields are set separately, so a version change means editing
  /// each one.
  /// </summary>
  public const string VERSION_STRING = "7.0.20126.12326";
  public const string MAJOR_MINOR_VERSION_STRING = "7.0";
  public const string MAJOR_VERSION_STRING = "7";
  public const int MAJOR_VERSION = 7;
  public const int MINOR_VERSION = 0;
  public const int YEAR = 2020;
  public const int MONTH = 5;
  public const int DAY_OF_MONTH = 5;
  public const int HOUR = 12;
  public const int MINUTE = 32;
  public const bool PRE_RELEASE = true;
  public const bool USE_COMMERCIAL_LICENSE = false;
  public const string GoogleAnalyticsRhinoTrackingID = "<GOOGLE_ANALYTICS_TRACKING_ID>";
  /// <summary>
  /// Guid cannot be const, so these are static readonly fields set when the class is initialized.
  /// </summary>
  public static readonly System.Guid LICENSE_GUID_V6_COMMERCIAL = new System.Guid("55500D41-3A41-4474-99B3-684032A4F4DF");
  public static readonly System.Guid LICENSE_GUID_V7_COMMERCIAL = new System.Guid("59FF75C9-9C71-4EF8-A290-6B590F3FC63A");
  public static readonly System.Guid LICENSE_GUID_V6_WIP = new System.Guid("06BB1079-5A56-47A1-AD6D-0B45183D894B");
  /// <summary>
  /// These copy the entries above, so switching versions means repointing these two lines.
  /// </summary>
  public static readonly System.Guid LICENSE_GUID_THIS_VERSION = LICENSE_GUID_V7_COMMERCIAL;
  public static readonly System.Guid LICENSE_GUID_PREV_VERSION = LICENSE_GUID_V6_COMMERCIAL;

  public static string RegistryRoot
  {
    get
    {
      // Built from MAJOR_VERSION, so settings stay per major version; with MAJOR_VERSION 7 this
      // yields Software\TelteRa\Rhinoceros\7.0 under whichever hive the caller opens.
      return string.Format(@"Software\TelteRa\Rhinoceros\{0}.0", RhinoBuildConstants.MAJOR_VERSION);
    }
  }
}
