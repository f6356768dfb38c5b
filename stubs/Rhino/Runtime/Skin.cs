// Stand-in for the host's skin base class (Rhino.Runtime.Skin): what a skin assembly overrides. The stand-in host
// calls these in its start order (StandInHost.Skin.cs).
namespace Rhino.Runtime
{
  public abstract class Skin
  {
    protected internal virtual void ShowSplash() { }
    protected internal virtual void ShowHelp() { }
    protected internal virtual void HideSplash() { }
    protected internal virtual void OnLicenseCheckCompleted() { }
    protected internal virtual void OnBeginLoadPlugIn(string description) { }
    protected internal virtual void OnEndLoadAtStartPlugIns() { }
  }
}
