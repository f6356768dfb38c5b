// Stand-in for the host's panel windows (Rhino.UI.Panels, IPanel): a registered panel type is opened by its id as one
// instance (made with its document serial number, or its document, where it takes one), told when it is shown, hidden and closed, and
// found again by id or type. Nothing is drawn and there are no dock bars.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.PlugIns;

namespace Rhino.UI
{
  public enum PanelType { PerDoc = 0, System = 1 }

  public enum ShowPanelReason { Show = 0, ShowOnDeactivate = 1, ShowOnActivate = 2, Hide = 3 }

  public interface IPanel
  {
    void PanelShown(uint documentSerialNumber, ShowPanelReason reason);
    void PanelHidden(uint documentSerialNumber, ShowPanelReason reason);
    void PanelClosing(uint documentSerialNumber, bool onCloseDocument);
  }

  public interface IHelp
  {
    string HelpUrl { get; }
  }

  public static partial class Panels
  {
    public enum FloatPanelMode { Show = 0, Hide = 1, Toggle = 2 }

    static readonly Dictionary<Guid, object> g_open = new Dictionary<Guid, object>();
    static readonly Dictionary<Type, System.Drawing.Icon> g_icons = new Dictionary<Type, System.Drawing.Icon>();

    public static void RegisterPanel(PlugIn plugin, Type panelType, string caption, System.Drawing.Icon icon, PanelType panelType2)
    {
      RegisterPanel(plugin, panelType, caption, icon);
      g_icons[panelType] = icon;
    }

    static Type Registered(Guid panelId) => g_panel_types.Concat(g_host_panel_types).FirstOrDefault(t => t.GUID == panelId);

    /// <summary>Opens (making it once) the registered panel with the id; false for an id nobody registered.</summary>
    public static bool OpenPanel(Guid panelId) => OpenPanel(panelId, true);

    public static bool OpenPanel(Guid panelId, bool makeSelectedPanel)
    {
      var type = Registered(panelId);
      if (type == null) return false;
      var serial = RhinoDoc.ActiveDoc.RuntimeSerialNumber;
      if (!g_open.TryGetValue(panelId, out var panel))
      {
        panel = type.GetConstructor(new[] { typeof(uint) }) != null ? Activator.CreateInstance(type, serial) :
          type.GetConstructor(new[] { typeof(RhinoDoc) }) != null ? Activator.CreateInstance(type, RhinoDoc.ActiveDoc) : Activator.CreateInstance(type);
        g_open[panelId] = panel;
      }
      (panel as IPanel)?.PanelShown(serial, ShowPanelReason.Show);
      return true;
    }

    public static bool OpenPanel(Guid dockBarId, Guid panelId, bool makeSelectedPanel) => OpenPanel(panelId, makeSelectedPanel);

    public static void ClosePanel(Guid panelId)
    {
      if (!g_open.TryGetValue(panelId, out var panel)) return;
      g_open.Remove(panelId);
      (panel as IPanel)?.PanelClosing(RhinoDoc.ActiveDoc.RuntimeSerialNumber, false);
    }

    public static bool IsPanelVisible(Guid panelId) => g_open.ContainsKey(panelId);
    public static bool IsPanelVisible(Guid panelId, bool isSelectedTab) => g_open.ContainsKey(panelId);

    public static Guid[] GetOpenPanelIds() => g_open.Keys.ToArray();

    public static T GetPanel<T>(uint documentSerialNumber) where T : class =>
      g_open.TryGetValue(typeof(T).GUID, out var panel) ? panel as T : null;

    public static object GetPanel(Guid panelId) => g_open.TryGetValue(panelId, out var panel) ? panel : null;

    /// <summary>The stand-in host has no dock bars.</summary>
    public static Guid PanelDockBar(Guid panelId) => Guid.Empty;
    public static Guid PanelDockBar(Type panelType) => Guid.Empty;

    public static void FloatPanel(Guid panelId, FloatPanelMode mode)
    {
      if (mode == FloatPanelMode.Hide || (mode == FloatPanelMode.Toggle && IsPanelVisible(panelId))) ClosePanel(panelId);
      else OpenPanel(panelId);
    }

    public static void ChangePanelIcon(Type panelType, System.Drawing.Icon icon) { g_icons[panelType] = icon; }
  }
}
