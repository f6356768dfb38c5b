// The folder's icons, which are missing: blank placeholders made in code.
using System.Drawing;

namespace IOComponents.Properties
{
  internal static class Resources
  {
    static Bitmap Blank() => new Bitmap(24, 24);

    internal static Bitmap ImportPDB_24x24 => Blank();
    internal static Bitmap InputData_24x24 => Blank();
    internal static Bitmap OutputData_24x24 => Blank();
  }
}
