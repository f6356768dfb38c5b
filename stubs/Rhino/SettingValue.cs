// Stand-in for the host's setting values and their text forms (Rhino.SettingValue, PersistentSettingsConverter):
// every value is kept as invariant text; lists and dictionaries as small XML elements.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Rhino.Geometry;

namespace Rhino
{
  public class SettingValue
  {
    internal SettingValue(PersistentSettings parent, string name, Type runtimeType)
    {
      Parent = parent;
      Name = name;
      RuntimeType = runtimeType;
    }

    public static CultureInfo ParseCulture => CultureInfo.InvariantCulture;

    public PersistentSettings Parent { get; }
    public string Name { get; }
    public Type RuntimeType { get; set; }
    public string ValueString { get; set; }

    /// <summary>The stand-in keeps no default values, so no value equals its default.</summary>
    public bool ValueSameAsDefault => false;

    public static string BoolToString(bool value) => value ? "true" : "false";
    public static string IntegerToString(int value) => value.ToString(ParseCulture);
    public static string DoubleToString(double value) => value.ToString("R", ParseCulture);
    public static string ColorToString(Color value) => Join(value.A, value.R, value.G, value.B);
    public static string SizeToString(Size value) => Join(value.Width, value.Height);
    public static string PointToString(System.Drawing.Point value) => Join(value.X, value.Y);
    public static string RectangleToString(Rectangle value) => Join(value.X, value.Y, value.Width, value.Height);
    public static string RectangleToTLRBString(Rectangle value) => Join(value.Top, value.Left, value.Right, value.Bottom);
    public static string Point3dToString(Point3d value) => string.Join(",", new[] { value.X, value.Y, value.Z }.Select(DoubleToString));

    public static bool TryGetBool(string text, out bool value) => bool.TryParse(text, out value);
    public static bool TryGetInteger(string text, out int value) => int.TryParse(text, NumberStyles.Integer, ParseCulture, out value);
    public static bool TryGetDouble(string text, out double value) => double.TryParse(text, NumberStyles.Float, ParseCulture, out value);

    public static bool TryGetRectangle(string text, out Rectangle value)
    {
      var ok = TryGetIntegers(text, 4, out var v);
      value = ok ? new Rectangle(v[0], v[1], v[2], v[3]) : Rectangle.Empty;
      return ok;
    }

    public static bool TryGetRectangleTLRB(string text, out Rectangle value)
    {
      var ok = TryGetIntegers(text, 4, out var v);
      value = ok ? Rectangle.FromLTRB(v[1], v[0], v[2], v[3]) : Rectangle.Empty;
      return ok;
    }

    public static bool TryGetStringList(SettingValue settingValue, string text, string[] defaultValue, out string[] value)
    {
      value = defaultValue;
      var element = Parse(text, "list");
      if (element == null) return false;
      value = element.Elements("value").Select(e => e.Value).ToArray();
      return true;
    }

    public static bool TryGetStringDictionary(string text, out KeyValuePair<string, string>[] value)
    {
      var element = Parse(text, "dictionary");
      value = element?.Elements("entry").Select(e => new KeyValuePair<string, string>((string)e.Attribute("key"), e.Value)).ToArray();
      return value != null;
    }

    static string Join(params int[] values) => string.Join(",", values.Select(IntegerToString));

    static bool TryGetIntegers(string text, int count, out int[] values)
    {
      var parts = (text ?? "").Split(',');
      values = new int[count];
      if (parts.Length != count) return false;
      for (var i = 0; i < count; i++)
        if (!TryGetInteger(parts[i].Trim(), out values[i])) return false;
      return true;
    }

    static XElement Parse(string text, string name)
    {
      try
      {
        var element = XElement.Parse(text ?? "");
        return element.Name == name ? element : null;
      }
      catch (System.Xml.XmlException)
      {
        return null;
      }
    }
  }

  public static class PersistentSettingsConverter
  {
    public static string ToString(string[] values) =>
      new XElement("list", values.Select(v => new XElement("value", v))).ToString(SaveOptions.DisableFormatting);

    public static string ToString(KeyValuePair<string, string>[] values) =>
      new XElement("dictionary", values.Select(p => new XElement("entry", new XAttribute("key", p.Key), p.Value))).ToString(SaveOptions.DisableFormatting);
  }
}
