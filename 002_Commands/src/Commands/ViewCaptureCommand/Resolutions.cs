namespace Commands.Commands.ViewCaptureCommand
{
  enum Resolutions
  {
    /// <summary>
    /// ViewportSize and Custom carry no fixed size; the other member names state width and height.
    /// </summary>
    ViewportSize,
    Custom,
    R640X480,
    R800X600,
    R1024X768,
    R1280X960,
    R1600X1200,
    R2048X1536,
    R2560X1920,
    R3200X2400,
    R852X480,
    R1280X720,
    R1366X768,
    R1920X1080
  }
}
