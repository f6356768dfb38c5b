using System;
using System.Collections.Generic;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.Runtime;
using Rhino.UI;

namespace Commands.UI.DocumentProperties
{
  /// <summary>
  /// Options page for document properties whose Eto content is created lazily by a supplied
  /// factory.
  /// </summary>
  class DocumentPropertiesHost: OptionsDialogPage
  {
    readonly string m_local_page_title;
    readonly string m_image_resource_string;
    readonly string m_help_url;
    readonly Func<DocumentPropertiesHost, IDocumentPropertiesPage> m_new_page_control;

    // Cache a copy of the page control the first time the page is shown
    // This is important to workaround Mac performance issues with
    // Eto.Forms tool constructors caused by reading Eto resource XamlReader.
    protected IDocumentPropertiesPage m_page_control;

    /// <summary>
    /// Returns true if the page named by entry should use new Eto based dialog page content "PageControl"
    /// </summary>
    /// <param name="entry">The Eto entry describing the PageControl</param>
    /// <remarks>
    /// value returned is specific to current rhino application (Rhino) and document properties entry ("DocumentProperties")
    /// also depends upon development platform and rhino version
    /// </remarks>
    private static bool UseEtoPageHelper(string entry)
    {
      // Without a saved setting, the Eto page is used on macOS or when the major version is above
      // 6.
      var isMac = HostUtils.RunningOnOSX;
      var isV6plus = RhinoApp.Version.Major > 6;
      var useEtoDefault = isMac || isV6plus;

      // Each settings level may be missing; any null along the chain falls back to the platform
      // default.
      var settings = PersistentSettings.FromPlugInId(RhinoApp.CurrentRhinoId);
      var props = settings?.AddChild("DocumentProperties");
      var ss = props?.AddChild("Options");
      // A stored value overrides the default in either direction.
      return ss?.GetBool(entry, useEtoDefault) ?? useEtoDefault;
    }

    /// <summary>
    /// Returns true if Hatch Page should use new Eto based dialog page content "PageControl"
    /// </summary>
    /// <remarks>
    /// value returned is specific to current rhino application (Rhino) and document properties entry ("DocumentProperties")
    /// also depends upon development platform and rhino version
    /// </remarks>
    static bool UseEtoHatchPage => UseEtoPageHelper("UseEtoHatchPage");

    /// <summary>
    /// Returns true if Linetype Page should use new Eto based dialog page content "PageControl"
    /// </summary>
    /// <remarks>
    /// value returned is specific to current rhino application (Rhino) and document properties entry ("DocumentProperties")
    /// also depends upon development platform and rhino version
    /// </remarks>
    static bool UseEtoLinetypePage => UseEtoPageHelper("UseEtoLinetypePage");

    /// <summary>
    /// Helper method that encapsulates the work of constructing Eto based Dialog pages dependent
    /// upon the application, platform, and version.  The pages are appended to the provided
    /// pages list according to the rules above.
    /// </summary>
    /// <param name="doc">The document the pages belong to.</param>
    /// <param name="pages">The list of pages to append the pages to.</param>
    public static void AddPages(RhinoDoc doc, List<OptionsDialogPage> pages)
    {
      // Linetype page is added before the hatch page, so it comes first in the list.
      if (UseEtoLinetypePage)
      {
        pages.Add(LinetypesPanel.NewHost(doc));
      }

      if (UseEtoHatchPage)
      {
        pages.Add(HatchPanel.NewHost(doc));
      }
    }

    public DocumentPropertiesHost(RhinoDoc doc, string englishPageTitle, string localPageTitle, string imageResourceString,
      string helpUrl, Func<DocumentPropertiesHost, IDocumentPropertiesPage> newPageControl)
      : base(englishPageTitle)
    {
      Document = doc;
      m_local_page_title = localPageTitle;
      m_image_resource_string = imageResourceString;
      m_help_url = helpUrl;
      m_new_page_control = newPageControl;
    }

    /// <summary>
    /// The document that the specified DocumentPropertiesHost is associated with
    /// </summary>
    public RhinoDoc Document { get; }


    /// <summary>
    /// Localized name of the page. Appears in on the RHYTree
    /// </summary>
    public override string LocalPageTitle
    {
      get { return m_local_page_title; }
    }

    public override System.Drawing.Image PageImage
    {
      get { return CommandsPlugIn.GetImage(m_image_resource_string); }
    }

    public override void OnHelp()
    {
      RhinoHelp.Show(m_help_url);
    }

    public override object PageControl {
      // Built on first access only; later calls return the same instance.
      get { return m_page_control ?? (m_page_control = m_new_page_control(this)); }
    }

    public override bool OnApply()
    {
      // Before the page has been shown there is nothing to apply, so applying succeeds.
      return m_page_control?.OnApply() ?? true;
    }

    public override void OnCancel()
    {
      m_page_control?.OnCancel();
    }

    public override bool OnActivate(bool active)
    {
      return m_page_control?.OnActivate(active) ?? true;
    }

    public override Result RunScript(RhinoDoc doc, RunMode mode)
    {
      // Going through PageControl builds the page if needed, so scripted runs work even when it
      // was never shown.
      return (PageControl as IDocumentPropertiesPage)?.RunScript(doc, mode) ?? Result.Nothing;
    }
  }
}
