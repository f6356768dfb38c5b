// Stand-in for the CoreGraphics size type (CoreGraphics.CGSize).
namespace CoreGraphics
{
  public struct CGSize
  {
    public CGSize(double width, double height) { Width = width; Height = height; }
    public double Width { get; set; }
    public double Height { get; set; }
  }
}
