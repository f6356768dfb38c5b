// Stand-in for the host's point getter's click (Rhino.Input.Custom.GetPoint.OnMouseDown, MouseDown): a typed point is
// clicked where it is, after the pointer moved there.
using System;

namespace Rhino.Input.Custom
{
  public partial class GetPoint
  {
    public event EventHandler<GetPointMouseEventArgs> MouseDown;
    protected virtual void OnMouseDown(GetPointMouseEventArgs e) { MouseDown?.Invoke(this, e); }
  }
}
