using System.Drawing;
using System.Resources;

namespace RhinoSplash.Properties
{
  /// <summary>
  /// The splash's images. Their art is not in the tree: each is a blank placeholder of its size, and the resource set
  /// holds no images (so no DPI-specific logo is found).
  /// </summary>
  internal static class Resources
  {
    static ResourceManager m_resource_manager;

    internal static ResourceManager ResourceManager
    {
      get { return m_resource_manager ?? (m_resource_manager = new ResourceManager("RhinoSplash.Properties.Resources", typeof(Resources).Assembly)); }
    }

    internal static Bitmap RhinoLogo { get { return new Bitmap(48, 48); } }
    internal static Bitmap Rhino_Title_Block { get { return new Bitmap(260, 40); } }
    internal static Bitmap LicenseExpired { get { return new Bitmap(64, 64); } }
    internal static Bitmap ValidationComplete { get { return new Bitmap(64, 64); } }
    internal static Bitmap Heart3 { get { return new Bitmap(16, 16); } }
    internal static Bitmap Key { get { return new Bitmap(16, 16); } }
    internal static Bitmap GreenCheckForButton { get { return new Bitmap(16, 16); } }
  }
}
