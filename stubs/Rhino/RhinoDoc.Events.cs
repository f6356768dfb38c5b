// Stand-in for more of the host's document events (RhinoDoc.ModifyObjectAttributes, DocumentPropertiesChanged,
// DeleteRhinoObject) and the selection events' arguments: plug-ins subscribe; the stand-in host does not raise them
// (its selection and edits are not reported).
using System;
using System.Collections.Generic;
using Rhino.DocObjects;

namespace Rhino
{
  public partial class RhinoDoc
  {
    public static event EventHandler<RhinoModifyObjectAttributesEventArgs> ModifyObjectAttributes { add { } remove { } }
    public static event EventHandler<DocumentEventArgs> DocumentPropertiesChanged { add { } remove { } }
    public static event EventHandler<RhinoObjectEventArgs> DeleteRhinoObject { add { } remove { } }
  }
}

namespace Rhino.DocObjects
{
  public class RhinoObjectEventArgs : EventArgs
  {
    public RhinoObjectEventArgs(RhinoObject rhinoObject) { TheObject = rhinoObject; }
    public RhinoObject TheObject { get; }
    public Guid ObjectId => TheObject.Id;
  }

  public class RhinoModifyObjectAttributesEventArgs : EventArgs
  {
    public RhinoModifyObjectAttributesEventArgs(RhinoObject rhinoObject) { RhinoObject = rhinoObject; }
    public RhinoObject RhinoObject { get; }
    public RhinoDoc Document => RhinoObject.Document;
  }

  public partial class RhinoObjectSelectionEventArgs
  {
    public RhinoDoc Document { get; set; }
    public IEnumerable<RhinoObject> RhinoObjects { get; set; } = new RhinoObject[0];
  }

  public partial class RhinoDeselectAllObjectsEventArgs
  {
    public RhinoDoc Document { get; set; }
  }
}
