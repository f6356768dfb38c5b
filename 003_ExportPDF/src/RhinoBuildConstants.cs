using System;
using Rhino.Runtime;

//////////////////////////////////////////////////////////////////////////////////
//
//  DO NOT EDIT BY HAND
//  version-header-vs.tmpl
//  CREATED 01/09/2019  15:08
//
//////////////////////////////////////////////////////////////////////////////////
internal static class RhinoBuildConstants
{
  // version - YYYYMMDDhh[min/10]
  public const string VERSION_STRING = "7.0.19009.12085";
  // version - major.minor
  public const string MAJOR_MINOR_VERSION_STRING = "7.0";
  // version - major
  public const string MAJOR_VERSION_STRING = "7";
  // Base Standard License ID for this build of Rhino
   public static readonly Guid LICENSE_GUID_V6_COMMERCIAL = new Guid("55500D41-3A41-4474-99B3-684032A4F4DF");
   public static readonly Guid LICENSE_GUID_V7_COMMERCIAL = new Guid("59FF75C9-9C71-4EF8-A290-6B590F3FC63A");
   public static readonly Guid LICENSE_GUID_THIS_VERSION = LICENSE_GUID_V7_COMMERCIAL;

   public static readonly Guid LICENSE_GUID_V6_WIP = new Guid("06BB1079-5A56-47A1-AD6D-0B45183D894B");
   public static readonly Guid LICENSE_GUID_PREV_VERSION = LICENSE_GUID_V6_COMMERCIAL;

  // user/google analytics tracking
  public const string GoogleAnalyticsRhinoTrackingID = "YOUR_GOOGLE_ANALYTICS_TRACKING_ID";

  // starting version, minor, and day of month
  public const int MAJOR_VERSION = 7;
  public const int MINOR_VERSION = 0;
  public const int YEAR = 2019;
  public const int MONTH = 1;
  public const int DAY_OF_MONTH = 9;
  public const int HOUR = 12;
  public const int MINUTE = 8;
  public const bool PRE_RELEASE = true;

  public static String RegistryRoot
  {
    get { return String.Format("Software\\TelteRa\\Rhinoceros\\{0}.0", MAJOR_VERSION);  }
  }
}
