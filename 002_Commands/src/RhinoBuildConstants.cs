/*
 * Holds compile-time build identifiers: version strings and numbers, build timestamp fields, a
 * pre-release flag, an analytics tracking ID, a registry root derived from the major version, and
 * license GUIDs.
 */
using System;
using Rhino;

namespace Commands
{
  internal static class RhinoBuildConstants
  {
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

    // Google Analytics tracking ID
    public const string GoogleAnalyticsRhinoTrackingID = "UA-XXXXXXX-X";

    /// <summary>
    /// Formats the major version into the key, so MAJOR_VERSION 7 gives a path ending in "7.0".
    /// </summary>
    public static string RegistryRoot { get { return string.Format(@"Software\TelteRa\Rhinoceros\{0}.0", MAJOR_VERSION); } }

    // These are the current commercial licenses
    public static readonly Guid LICENSE_GUID_V6_COMMERCIAL = new Guid("55500D41-3A41-4474-99B3-684032A4F4DF");
    public static readonly Guid LICENSE_GUID_V7_COMMERCIAL = new Guid("59FF75C9-9C71-4EF8-A290-6B590F3FC63A");

    // WIP is a constant license for Rhino evaluations with expiration date checks disabled
    public static readonly Guid LICENSE_GUID_V6_WIP = new Guid("06BB1079-5A56-47A1-AD6D-0B45183D894B");

    /// <summary>
    /// Aliases for the current and previous release's license IDs, pointing at the V7 and V6
    /// commercial GUIDs respectively.
    /// </summary>
    public static readonly Guid LICENSE_GUID_THIS_VERSION = LICENSE_GUID_V7_COMMERCIAL;
    public static readonly Guid LICENSE_GUID_PREV_VERSION = LICENSE_GUID_V6_COMMERCIAL;
  }
}
