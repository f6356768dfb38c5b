namespace RhinoMac.Localization
{
  /// <summary>
  /// The localization service the locator hands out. Strings are English here; nothing in the project asks it for
  /// more than its existence.
  /// </summary>
  class LocalizationUtils
  {
  }
}
