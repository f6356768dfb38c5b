// Stand-in for the host's own panels (Rhino.UI.DialogPanels, Rhino.UI.ObjectProperties.PropertiesEditorPanel): the
// plot width, linetype and tutorials panels are plain empty panels; the properties editor shows the object
// properties pages of the loaded plug-ins for the selected objects, as the host's Properties panel does.
using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Forms;
using Rhino.Runtime;

namespace Rhino.UI.DialogPanels
{
  [System.Runtime.InteropServices.Guid("9E1F5B0A-3C27-4C55-8B0C-1A2C6E3D4F01")]
  public class PlotWidth : Panel { }

  [System.Runtime.InteropServices.Guid("9E1F5B0A-3C27-4C55-8B0C-1A2C6E3D4F02")]
  public class Linetype : Panel { }

  [System.Runtime.InteropServices.Guid("9E1F5B0A-3C27-4C55-8B0C-1A2C6E3D4F03")]
  public class TutorialsPanel : Panel
  {
    public static Guid Id => typeof(TutorialsPanel).GUID;
  }
}

namespace Rhino.UI.ObjectProperties
{
  [System.Runtime.InteropServices.Guid("9E1F5B0A-3C27-4C55-8B0C-1A2C6E3D4F04")]
  public class PropertiesEditorPanel : Panel, IPanel
  {
    public static void Register() => Panels.RegisterPanel(null, typeof(PropertiesEditorPanel), "Properties", null);

    /// <summary>Stand-in only: the pages shown for the current selection.</summary>
    public List<ObjectPropertiesPage> Pages { get; } = new List<ObjectPropertiesPage>();

    /// <summary>Asks every loaded plug-in's pages whether they show for the selection and updates those that do.</summary>
    public void UpdatePages()
    {
      var doc = RhinoDoc.ActiveDoc;
      var args = new ObjectPropertiesPageEventArgs(doc, doc.Objects.GetSelectedObjects(false, false), doc.Views.ActiveView.ActiveViewport);
      Pages.Clear();
      foreach (var page in StandInHost.PlugIns.SelectMany(p => p.GetObjectPropertiesPages()))
      {
        if (!page.ShouldDisplay(args)) continue;
        Pages.Add(page);
        _ = page.PageControl;
        page.UpdatePage(args);
      }
    }

    public void PanelShown(uint documentSerialNumber, ShowPanelReason reason) => UpdatePages();
    public void PanelHidden(uint documentSerialNumber, ShowPanelReason reason) { }
    public void PanelClosing(uint documentSerialNumber, bool onCloseDocument) { }
  }
}

namespace Rhino.UI
{
  public static partial class Panels
  {
    static readonly Type[] g_host_panel_types = { typeof(DialogPanels.PlotWidth), typeof(DialogPanels.Linetype), typeof(DialogPanels.TutorialsPanel) };
  }
}
