// Stand-in for the host's dockable panels (Rhino.UI.Panels): a panel type is registered once the platform's panels
// service accepts it; a type it refuses is an error, with the service's message.
using System;
using System.Collections.Generic;
using Rhino.PlugIns;
using Rhino.Runtime;

namespace Rhino.UI
{
  public static partial class Panels
  {
    static readonly List<Type> g_panel_types = new List<Type>();

    public const string EtoPanelStyleName = "rhino-panel";

    /// <summary>Stand-in only: the panel types registered so far, in order.</summary>
    public static IReadOnlyList<Type> RegisteredPanelTypes => g_panel_types;

    public static void RegisterPanel(PlugIn plugin, Type panelType, string caption, System.Drawing.Icon icon)
    {
      var service = HostUtils.GetPlatformService<IPanelsService>();
      if (service != null && !service.SupportedType(panelType, out var message))
        throw new ArgumentException(message, nameof(panelType));
      if (!g_panel_types.Contains(panelType))
        g_panel_types.Add(panelType);
    }
  }
}
