/*
 * Holds compile-time constants describing the Rhino build the plug-in targets: version strings and
 * numbers, build timestamp parts, release and licensing flags, a registry path and license
 * identifiers. Nothing here holds state; other code reads these values directly.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.PlugIns;
using Rhino.UI;

using Eto.Drawing;
using Eto.Forms;

#pragma warning disable 1591

internal static class RhinoBuildConstants
{
	/// <summary>
	/// Const values are copied into each caller at compile time, so changing one takes effect only
	/// after the code that uses it is rebuilt.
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
	public const string GoogleAnalyticsRhinoTrackingID = "YOUR_TRACKING_ID";

	/// <summary>
	/// The path is rebuilt on each read from MAJOR_VERSION, so a value of 7 yields a path ending in
	/// Rhinoceros\7.0.
	/// </summary>
	public static string RegistryRoot { get { return $@"Software\TelteRa\Rhinoceros\{MAJOR_VERSION}.0"; } }

	public static readonly Guid LICENSE_GUID_V6_COMMERCIAL = new Guid("55500D41-3A41-4474-99B3-684032A4F4DF");
	public static readonly Guid LICENSE_GUID_V7_COMMERCIAL = new Guid("59FF75C9-9C71-4EF8-A290-6B590F3FC63A");
	public static readonly Guid LICENSE_GUID_V6_WIP = new Guid("06BB1079-5A56-47A1-AD6D-0B45183D894B");
	/// <summary>
	/// These two aliases pick the current and previous commercial identifiers; moving to a new
	/// major version means pointing both at different fields.
	/// </summary>
	public static readonly Guid LICENSE_GUID_THIS_VERSION = LICENSE_GUID_V7_COMMERCIAL;
	public static readonly Guid LICENSE_GUID_PREV_VERSION = LICENSE_GUID_V6_COMMERCIAL;
}
