// Stand-in for the host's overlay drawing event, object highlighting and selection by reference
// (DisplayPipeline.DrawOverlay, RhinoObject.Highlight, ObjectTable.Select and Replace with an ObjRef, ObjRef's selection
// method): the stand-in draws no views, so the overlay is never drawn; a highlight is kept; a reference picked at a
// typed point ("<id>@x,y,z") was picked by mouse.
using System;
using Rhino.Geometry;

namespace Rhino.Display
{
  public partial class DisplayPipeline
  {
    public static event EventHandler<DrawEventArgs> DrawOverlay { add { } remove { } }
  }
}

namespace Rhino.DocObjects
{
  public enum SelectionMethod { Other = 0, MousePick = 1, WindowBox = 2, CrossingBox = 3 }

  public partial class RhinoObject
  {
    internal bool Highlighted { get; private set; }
    public bool Highlight(bool enable) { Highlighted = enable; return true; }
  }

  public partial class ObjRef
  {
    public SelectionMethod SelectionMethod() => m_selection_point.IsValid ? DocObjects.SelectionMethod.MousePick : DocObjects.SelectionMethod.Other;
  }
}

namespace Rhino.DocObjects.Tables
{
  public partial class ObjectTable
  {
    public bool Select(ObjRef objref, bool select) => objref != null && Select(objref.ObjectId, select);
    public bool Replace(ObjRef objref, Curve curve) => objref != null && Replace(objref.ObjectId, curve);
  }
}
