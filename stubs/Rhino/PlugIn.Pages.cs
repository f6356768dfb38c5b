// Stand-in for the rest of the host's plug-in base (Rhino.PlugIns.PlugIn): when it loads, the pages it offers and its
// dynamic commands.
using System.Collections.Generic;
using Rhino.UI;

namespace Rhino.PlugIns
{
  public enum PlugInLoadTime
  {
    Disabled = 0,
    AtStartup = 1,
    WhenNeeded = 2,
    WhenNeededIgnoreDockingBars = 6,
    WhenNeededOrOptionsDialog = 10,
    WhenNeededOrTabbedDockBar = 18
  }

  public enum PlugInType
  {
    None = 0,
    Render = 1,
    FileImport = 2,
    FileExport = 4,
    Digitizer = 8,
    Utility = 16,
    DisplayPipeline = 32,
    DisplayEngine = 64,
    Any = 127
  }

  public abstract partial class PlugIn
  {
    public virtual PlugInLoadTime LoadTime => PlugInLoadTime.WhenNeeded;
    public System.Reflection.Assembly Assembly => GetType().Assembly;

    /// <summary>Called by the host once the plug-in's commands are registered; adds the dynamic ones.</summary>
    protected virtual void CreateCommands() { }
    protected virtual void OptionsDialogPages(List<OptionsDialogPage> pages) { }
    protected virtual void DocumentPropertiesDialogPages(RhinoDoc doc, List<OptionsDialogPage> pages) { }
    protected virtual void ObjectPropertiesPages(List<ObjectPropertiesPage> pages) { }

    internal void RunCreateCommands() => CreateCommands();

    /// <summary>Stand-in only: the pages the plug-in adds to the options dialog.</summary>
    public List<OptionsDialogPage> GetOptionsDialogPages()
    {
      var pages = new List<OptionsDialogPage>();
      OptionsDialogPages(pages);
      return pages;
    }

    /// <summary>Stand-in only: the pages the plug-in adds to the document properties dialog.</summary>
    public List<OptionsDialogPage> GetDocumentPropertiesDialogPages(RhinoDoc doc)
    {
      var pages = new List<OptionsDialogPage>();
      DocumentPropertiesDialogPages(doc, pages);
      return pages;
    }

    /// <summary>Stand-in only: the pages the plug-in adds to the object properties panel.</summary>
    public List<ObjectPropertiesPage> GetObjectPropertiesPages()
    {
      var pages = new List<ObjectPropertiesPage>();
      ObjectPropertiesPages(pages);
      return pages;
    }
  }
}
