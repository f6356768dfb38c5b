using System.Drawing;
using System.Windows.Forms;

namespace ScriptEditor.Properties
{
  /// <summary>
  /// The editor's images. The image files are not in the project, so each is a blank placeholder of its size.
  /// </summary>
  static class Resources
  {
    public static Bitmap StepIntoNextStatement { get { return new Bitmap(24, 24); } }
    public static Bitmap StepToNextBreakPoint { get { return new Bitmap(24, 24); } }
    public static Bitmap RunToEndOfFile { get { return new Bitmap(24, 24); } }
    public static Bitmap Dock_Grip { get { return new Bitmap(5, 32); } }
    public static Bitmap Dock_Grip2 { get { return new Bitmap(32, 5); } }

    /// <summary>
    /// Blank 16 by 16 images for an image list whose pictures are missing.
    /// </summary>
    public static Image[] BlankImages(int count)
    {
      Image[] images = new Image[count];
      for (int i = 0; i < count; i++)
        images[i] = new Bitmap(16, 16);
      return images;
    }
  }
}
