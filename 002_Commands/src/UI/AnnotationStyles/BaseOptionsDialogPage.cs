/*
 * Abstract base for annotation-style pages in the Rhino options dialog. Subclasses supply the Eto
 * panel, and this base connects a view model to the host window. The panel is created on the first
 * read of PageControl. Setting DataContext gives the view model the document-properties window as
 * its Eto parent, OnCreateParent hands it the native handle, and RunScript forwards to it.
 */
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.UI;
using System;
using System.Drawing;

namespace Commands.UI.AnnotationStyles
{
  internal abstract class BaseOptionsDialogPage : OptionsDialogPage
  {
    protected BaseOptionsDialogPage(string englishPageTitle) : base(englishPageTitle)
    {
    }

    Panel m_panel;
    Panel Panel => m_panel ?? (m_panel = NewEtoPanel());
    /// <summary>
    /// This reads the field directly rather than the lazy property, so it stays null until
    /// PageControl has been read.
    /// </summary>
    protected Panel EtoPanel => m_panel;
    protected abstract Panel NewEtoPanel();

    BaseViewModel m_data_context;
    protected BaseViewModel DataContext
    {
      get { return m_data_context; }
      set
      {
        m_data_context = value;
        if (m_data_context != null)
          m_data_context.EtoParentWindow = Rhino.UI.Runtime.PlatformServiceProvider.Service.GetRhinoDocumentPropertiesWindow(this);
      }
    }

    public override string LocalPageTitle => EnglishPageTitle;
    public sealed override object PageControl => Panel;
    public sealed override void OnCreateParent(IntPtr hwndParent)
    {
      if (DataContext != null)
        DataContext.WindowHandle = hwndParent;
    }
    public sealed override void OnHelp()
    {
      RhinoHelp.Show("documentproperties/annotation.htm");
    }

    static Image g_page_image;
    /// <summary>
    /// The image lives in a static field, so all pages share one copy that is loaded on first use.
    /// </summary>
    public sealed override Image PageImage => g_page_image ?? (g_page_image = CommandsPlugIn.GetImage("doc_props_dimension.png"));

    public override Result RunScript(RhinoDoc doc, RunMode mode)
    {
      // With no data context set, the call returns Failure rather than Nothing.
      return DataContext?.RunScript(doc, mode) ?? Result.Failure;
    }
  }
}
