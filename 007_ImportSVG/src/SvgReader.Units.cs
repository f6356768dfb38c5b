using System;
using System.Globalization;
using Rhino;

namespace Import_SVG
{
  internal partial class SvgReader
  {
    /// <summary>
    /// Reads an SVG length such as "12", "1.5e2", "210mm" or "8.5in". The number is returned as
    /// written; the unit after it is returned in units (mm, cm, in, pt, pc; "px", "%" and no unit
    /// leave units alone). False when the text does not start with a number.
    /// </summary>
    private bool ConvertStringToNumber(string str, out double d, ref UnitSystem units)
    {
      d = 0;
      if (String.IsNullOrEmpty(str))
        return false;

      str = str.Trim();
      int end = 0;
      while (end < str.Length && (Char.IsDigit(str[end]) || 0 <= "+-.eE".IndexOf(str[end])))
      {
        // An 'e' that no digit follows starts a unit such as "em", not an exponent.
        if (('e' == str[end] || 'E' == str[end]) && (end + 1 >= str.Length || !(Char.IsDigit(str[end + 1]) || '-' == str[end + 1] || '+' == str[end + 1])))
          break;
        end++;
      }
      if (!Double.TryParse(str.Substring(0, end), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
        return false;

      switch (str.Substring(end).Trim().ToLowerInvariant())
      {
        case "mm": units = UnitSystem.Millimeters; break;
        case "cm": units = UnitSystem.Centimeters; break;
        case "in": units = UnitSystem.Inches; break;
        case "pt": units = UnitSystem.PrinterPoints; break;
        case "pc": units = UnitSystem.PrinterPicas; break;
      }
      return true;
    }
  }
}
