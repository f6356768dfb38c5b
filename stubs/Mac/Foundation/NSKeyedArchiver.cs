// Stand-in for keyed archiving (Foundation.NSKeyedArchiver, NSKeyedUnarchiver) of the one kind of object stored as
// data in user defaults, a colour: its components are kept as invariant text.
using System.Globalization;
using System.Linq;
using System.Text;
using AppKit;

namespace Foundation
{
  public static class NSKeyedArchiver
  {
    public static NSData ArchivedDataWithRootObject(NSColor color) => new NSData(Encoding.UTF8.GetBytes("NSColor " + string.Join(" ",
      new[] { color.RedComponent, color.GreenComponent, color.BlueComponent, color.AlphaComponent }.Select(c => c.ToString("R", CultureInfo.InvariantCulture)))));
  }

  public static class NSKeyedUnarchiver
  {
    /// <summary>The archived object, or null when the data holds none.</summary>
    public static NSObject UnarchiveObject(NSData data)
    {
      var parts = Encoding.UTF8.GetString(data.Bytes).Split(' ');
      if (parts.Length != 5 || parts[0] != "NSColor") return null;
      var c = parts.Skip(1).Select(p => double.TryParse(p, NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : double.NaN).ToArray();
      return c.Any(double.IsNaN) ? null : NSColor.FromRgba(c[0], c[1], c[2], c[3]);
    }
  }
}
