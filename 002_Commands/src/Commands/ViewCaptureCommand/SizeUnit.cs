/*
 * Four internal size units, and an unset value means Pixels.
 */
namespace Commands.Commands.ViewCaptureCommand
{
  enum SizeUnit
  {
    Pixels,
    Inches,
    Millimeters,
    Centimeters
  }
}
