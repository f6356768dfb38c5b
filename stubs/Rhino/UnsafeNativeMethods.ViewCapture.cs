// Stand-in for the host's native switch that lets autosave run while a large view capture is rendered in tiles
// (UnsafeNativeMethods.RHC_RegisterAutosaveForTiledCapture): kept; the stand-in neither tiles nor autosaves.
public static partial class UnsafeNativeMethods
{
  internal static bool AutosaveForTiledCapture { get; private set; }

  public static void RHC_RegisterAutosaveForTiledCapture(bool register) { AutosaveForTiledCapture = register; }
}
