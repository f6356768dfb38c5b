using System.Drawing;
using System.Linq;

namespace RhinoDLR_Python.Properties
{
  /// <summary>The plug-in's art is not part of this tree: every image is a blank placeholder.</summary>
  static class Resources
  {
    public static Bitmap Image => new Bitmap(16, 16);

    public static Image[] BlankImages(int count)
    {
      return Enumerable.Range(0, count).Select(i => (Image)new Bitmap(16, 16)).ToArray();
    }
  }
}
