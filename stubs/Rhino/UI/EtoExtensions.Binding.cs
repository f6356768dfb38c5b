// Stand-in for the host's chained Eto binding (Rhino.UI.EtoExtensions.BindDataContext): binds a control property to a
// data-context property, as Eto does, and hands back the control so calls can be chained.
using System;
using System.Linq.Expressions;
using Eto.Forms;

namespace Rhino.UI
{
  public static partial class EtoExtensions
  {
    public static TWidget BindDataContext<TWidget, TContext, TValue>(this TWidget control, Expression<Func<TWidget, TValue>> controlProperty, Expression<Func<TContext, TValue>> dataContextProperty)
      where TWidget : IBindable
    {
      BindableExtensions.BindDataContext(control, controlProperty, dataContextProperty, DualBindingMode.TwoWay);
      return control;
    }
  }
}
