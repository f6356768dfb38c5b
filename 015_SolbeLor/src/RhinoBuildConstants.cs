/*
 * Holds the build's version text and numbers, its release flags, the registry path built from the
 * major version, and fixed license Guids. Every member is a const or static readonly, so nothing
 * here changes at run time.
 */
using System;

static class RhinoBuildConstants
{
    /// <summary>
    /// The dotted string is kept separately from the numeric constants, so a version bump must
    /// update both.
    /// </summary>
    public const string VERSION_STRING = "7.0.19239.11525";
    public const string MAJOR_MINOR_VERSION_STRING = "7.0";
    public const string MAJOR_VERSION_STRING = "7";

    public const int MAJOR_VERSION = 7;
    public const int MINOR_VERSION = 0;
    public const int YEAR = 2019;
    public const int MONTH = 8;
    public const int DAY_OF_MONTH = 27;
    public const int HOUR = 11;
    public const int MINUTE = 52;
    public const bool PRE_RELEASE = true;
    public const bool USE_COMMERCIAL_LICENSE = false;
    public const string GoogleAnalyticsRhinoTrackingID = "UA-XXXXXX-XX";

    /// <summary>
    /// Built from MAJOR_VERSION, so for version 7 this gives "Software\TelteRa\Rhinoceros\7.0".
    /// </summary>
    public static string RegistryRoot { get { return String.Format("Software\\TelteRa\\Rhinoceros\\{0}.0", MAJOR_VERSION); } }
    /// <summary>
    /// static readonly fields start in declaration order. The two aliases below must stay after the
    /// Guids they copy, or they would read Guid.Empty.
    /// </summary>
    public static readonly Guid LICENSE_GUID_V6_COMMERCIAL = new Guid("55500D41-3A41-4474-99B3-684032A4F4DF");
    public static readonly Guid LICENSE_GUID_V7_COMMERCIAL = new Guid("59FF75C9-9C71-4EF8-A290-6B590F3FC63A");
    public static readonly Guid LICENSE_GUID_V6_WIP = new Guid("06BB1079-5A56-47A1-AD6D-0B45183D894B");
    public static readonly Guid LICENSE_GUID_THIS_VERSION = LICENSE_GUID_V7_COMMERCIAL;
    public static readonly Guid LICENSE_GUID_PREV_VERSION = LICENSE_GUID_V6_COMMERCIAL;
}
