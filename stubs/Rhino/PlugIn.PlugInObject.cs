// Stand-in for the host's plug-in object hook (Rhino.PlugIns.PlugIn.GetPlugInObject): what a plug-in offers the host
// and other plug-ins.
namespace Rhino.PlugIns
{
  public abstract partial class PlugIn
  {
    public virtual object GetPlugInObject() => null;
  }
}
