// Stand-in for the Eto platform's fonts (Eto.Drawing.Fonts.AvailableFontFamilies, FontFamily, FontTypeface): the
// families are the machine's installed fonts (System.Drawing), each with the regular, bold, italic and bold italic
// faces the family has.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using Eto.Drawing;

namespace Rhino.Runtime
{
  public partial class EtoPlatform
  {
    static bool FontCall(string name, IMethodCallMessage call, Dictionary<string, object> values, ref object result)
    {
      var type = call.MethodBase.DeclaringType;
      if (type == typeof(Fonts.IHandler) && name == "get_AvailableFontFamilies")
      {
        result = System.Drawing.FontFamily.Families.Select(f => Family(f.Name)).ToList();
        return true;
      }
      if (type == typeof(Fonts.IHandler) && name == "FontFamilyAvailable")
      {
        result = System.Drawing.FontFamily.Families.Any(f => string.Equals(f.Name, call.Args[0] as string, StringComparison.OrdinalIgnoreCase));
        return true;
      }
      if (type == typeof(FontFamily.IHandler) && name == "Create" && call.Args[0] is string familyName)
      {
        values["Name"] = familyName;
        return true;
      }
      if (type == typeof(FontFamily.IHandler) && name == "get_Typefaces" && !values.ContainsKey("Typefaces") && values.TryGetValue("Name", out var n) &&
          values.TryGetValue("Widget", out var widget) && widget is FontFamily family)
      {
        // Only these four faces are offered, each kept only where the installed family has that
        // style, and all four for a family that is not installed; a real Eto platform lists the
        // family's own typefaces, which can include others such as light or condensed faces.
        var styles = new[] { (System.Drawing.FontStyle.Regular, FontStyle.None, "Regular"), (System.Drawing.FontStyle.Bold, FontStyle.Bold, "Bold"),
                             (System.Drawing.FontStyle.Italic, FontStyle.Italic, "Italic"), (System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic, FontStyle.Bold | FontStyle.Italic, "Bold Italic") };
        var drawing = System.Drawing.FontFamily.Families.FirstOrDefault(f => f.Name == (string)n);
        values["Typefaces"] = result = styles.Where(s => drawing == null || drawing.IsStyleAvailable(s.Item1)).Select(s =>
        {
          var handler = new HandlerProxy(typeof(FontTypeface.IHandler));
          handler.Values["Name"] = s.Item3;
          handler.Values["FontStyle"] = s.Item2;
          handler.Values["Family"] = family;
          return new FontTypeface(family, (FontTypeface.IHandler)handler.GetTransparentProxy());
        }).ToList();
        return true;
      }
      return false;
    }

    static FontFamily Family(string name) => new FontFamily(name);
  }
}
