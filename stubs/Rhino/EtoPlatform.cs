// Stand-in for an Eto platform (no Eto platform package is served): every Eto handler interface is answered by a
// proxy that keeps the values set on it and returns them when read, so screens can be built, bound and driven from
// code; nothing is drawn, and all clipboards share one handler. ShowModal tells Shown, then ModalShowing, where a test
// or the example may click the dialog's buttons, and returns once the window is closed (EtoPlatform.Closed.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace Rhino.Runtime
{
  public partial class EtoPlatform : Eto.Platform
  {
    static bool g_initialized;

    /// <summary>Raised when a window or dialog is shown modally, before ShowModal returns.</summary>
    public static event Action<Eto.Forms.Window> ModalShowing;

    public override string ID => "StandIn";
    public override bool IsDesktop => true;

    public EtoPlatform()
    {
      foreach (var type in typeof(Eto.Platform).Assembly.GetTypes().Where(t => t.IsInterface && t.IsNested && t.Name == "IHandler"))
      {
        var handler_type = type;
        Add(handler_type, () => new HandlerProxy(handler_type).GetTransparentProxy());
      }
      // There is one system clipboard: every Clipboard shares its handler.
      var clipboard = new HandlerProxy(typeof(Eto.Forms.Clipboard.IHandler)).GetTransparentProxy();
      Add(typeof(Eto.Forms.Clipboard.IHandler), () => clipboard);
    }

    internal static void Initialize()
    {
      if (g_initialized) return;
      g_initialized = true;
      Eto.Platform.Initialize(new EtoPlatform());
      // There is no UI thread: Invoke runs the action on the calling thread (EtoPlatform.Calls.cs).
      new Eto.Forms.Application().UIThreadCheckMode = Eto.Forms.UIThreadCheckMode.None;
    }

    class HandlerProxy : RealProxy, IRemotingTypeInfo
    {
      // Controls start enabled and visible, as on a real platform.
      readonly Dictionary<string, object> m_values = new Dictionary<string, object> { { "Enabled", true }, { "Visible", true } };
      internal Dictionary<string, object> Values => m_values;

      public HandlerProxy(Type type) : base(type) { }

      public string TypeName { get => GetProxiedType().FullName; set { } }
      public bool CanCastTo(Type fromType, object o) => fromType.IsInterface && fromType.IsAssignableFrom(GetProxiedType());

      public override IMessage Invoke(IMessage msg)
      {
        var call = (IMethodCallMessage)msg;
        var method = (System.Reflection.MethodInfo)call.MethodBase;
        var name = method.Name;
        object result = null;
        if (Answer(name, call, m_values, ref result)) { }
        else if (name.StartsWith("set_") && call.ArgCount > 0)
        {
          var key = name.Substring(4) + Index(call, 1);
          var changed = !m_values.TryGetValue(key, out var old) || (old is ValueType || old is string ? !Equals(old, call.Args[call.ArgCount - 1]) : !ReferenceEquals(old, call.Args[call.ArgCount - 1]));
          m_values[key] = call.Args[call.ArgCount - 1];
          if (changed) RaiseChanged(name.Substring(4), m_values);
        }
        else if (name.StartsWith("get_") && m_values.TryGetValue(name.Substring(4) + Index(call, 0), out var value))
          result = value;
        else if (name == "ShowModal" || name == "ShowModalAsync")
        {
          ShowModal(m_values.TryGetValue("Widget", out var widget) ? widget as Eto.Forms.Window : null, m_values);
        }
        if (result == null && method.ReturnType.IsValueType && method.ReturnType != typeof(void))
          result = Activator.CreateInstance(method.ReturnType);
        if (name == "ShowModalAsync")
          result = System.Threading.Tasks.Task.CompletedTask;
        return new ReturnMessage(result, call.Args, call.ArgCount, call.LogicalCallContext, call);
      }

      // An indexed property keeps one value per index.
      static string Index(IMethodCallMessage call, int extra) =>
        call.ArgCount > extra ? "[" + string.Join(",", call.Args.Take(call.ArgCount - extra)) + "]" : "";
    }
  }
}
