// Stand-in for the host's selection events (RhinoDoc.SelectObjects, DeselectObjects, DeselectAllObjects): plug-ins
// subscribe to them; the stand-in host has no viewport picking and does not raise them.
using System;
using Rhino.DocObjects;

namespace Rhino
{
  public partial class RhinoDoc
  {
    public static event EventHandler<RhinoObjectSelectionEventArgs> SelectObjects;
    public static event EventHandler<RhinoObjectSelectionEventArgs> DeselectObjects;
    public static event EventHandler<RhinoDeselectAllObjectsEventArgs> DeselectAllObjects;
  }
}

namespace Rhino.DocObjects
{
  public partial class RhinoObjectSelectionEventArgs : EventArgs
  {
  }

  public partial class RhinoDeselectAllObjectsEventArgs : EventArgs
  {
  }
}
