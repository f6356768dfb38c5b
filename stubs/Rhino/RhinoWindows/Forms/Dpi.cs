// Stand-in for the host's Windows screen scaling helper (RhinoWindows.Forms.Dpi): the stand-in screen is at 100%.
namespace RhinoWindows.Forms
{
  public static class Dpi
  {
    public static int ScaleInt(int value) => value;
  }
}
