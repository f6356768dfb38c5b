// Stand-in for the host's identity and document events (RhinoApp.Version and ids, RhinoDoc serial numbers and
// CloseDocument, PlugIn.Find).
using System;
using System.Linq;
using System.Reflection;

namespace Rhino
{
  public static partial class RhinoApp
  {
    public static Version Version => typeof(RhinoApp).Assembly.GetName().Version;
    public static Guid Rhino5Id { get; } = new Guid("0b4a33c1-8e2f-4f6d-a5b7-1c2d3e4f5a6b");
  }

  public class DocumentEventArgs : EventArgs
  {
    public DocumentEventArgs(RhinoDoc document) { Document = document; }
    public RhinoDoc Document { get; }
  }

  public partial class RhinoDoc
  {
    static uint g_next_serial_number;

    public static event EventHandler<DocumentEventArgs> CloseDocument;
    public uint RuntimeSerialNumber { get; } = ++g_next_serial_number;
  }
}

namespace Rhino.PlugIns
{
  public abstract partial class PlugIn
  {
    public static PlugIn Find(Assembly pluginAssembly) => Runtime.StandInHost.PlugIns.FirstOrDefault(p => p.GetType().Assembly == pluginAssembly);
  }
}
