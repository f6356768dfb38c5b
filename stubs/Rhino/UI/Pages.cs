// Stand-in for the host's option, document-property and object-property pages (Rhino.UI.OptionsDialogPage with its
// stacked child pages, ObjectPropertiesPage, RhinoPageInterop): pages are plain objects the host asks for their
// control and tells when they are shown, applied or cancelled; the stand-in host shows no options dialog.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Commands;
using Rhino.DocObjects;

namespace Rhino.UI
{
  public enum PropertyPageType
  {
    Custom = 0,
    Material = 1,
    Texture = 2,
    Light = 3,
    Object = 4,
    View = 5,
    Display = 6,
    Dimension = 7,
    Hatch = 8,
    Text = 9,
    Leader = 10,
    Dot = 11,
    Name = 12,
    Curvature = 13,
    Draft = 14,
    EdgeContinuity = 15,
    Emap = 16,
    Zebra = 17,
    Thickness = 18
  }

  public abstract partial class OptionsDialogPage
  {
    readonly List<OptionsDialogPage> m_children = new List<OptionsDialogPage>();

    protected OptionsDialogPage(string englishPageTitle) { EnglishPageTitle = englishPageTitle; }

    public string EnglishPageTitle { get; private set; }
    public virtual string LocalPageTitle => EnglishPageTitle;
    public virtual System.Drawing.Image PageImage => null;
    public virtual bool ShowApplyButton => false;
    public virtual bool ShowDefaultsButton => false;
    public bool NavigationTextIsBold { get; set; }
    public bool Modified { get; set; }
    public OptionsDialogPage ParentPage { get; private set; }
    public IList<OptionsDialogPage> Children => m_children;

    public virtual bool OnActivate(bool active) => true;
    public virtual bool OnApply() => true;
    public virtual void OnCancel() { }
    public virtual void OnDefaults() { }
    public virtual void OnHelp() { }
    public virtual void OnCreateParent(IntPtr hwndParent) { }
    public virtual void OnSizeParent(int width, int height) { }
    public virtual Result RunScript(RhinoDoc doc, RunMode mode) => Result.Nothing;

    public void SetEnglishPageTitle(string englishPageTitle) { EnglishPageTitle = englishPageTitle; }

    public void AddChildPage(OptionsDialogPage page)
    {
      page.ParentPage = this;
      m_children.Add(page);
    }

    public bool RemovePage()
    {
      if (ParentPage == null) return false;
      ParentPage.m_children.Remove(this);
      ParentPage = null;
      return true;
    }

    /// <summary>The stand-in host has no options dialog showing; the page is told it is active.</summary>
    public bool MakeActivePage() => OnActivate(true);
  }

  public class ObjectPropertiesPageEventArgs : EventArgs
  {
    readonly RhinoObject[] m_objects;

    public ObjectPropertiesPageEventArgs(RhinoDoc doc, IEnumerable<RhinoObject> objects, Display.RhinoViewport viewport)
    {
      Document = doc;
      m_objects = objects?.ToArray() ?? new RhinoObject[0];
      Viewport = viewport;
    }

    public RhinoDoc Document { get; }
    public uint DocRuntimeSerialNumber => Document?.RuntimeSerialNumber ?? 0;
    public RhinoObject[] Objects => m_objects;
    public int ObjectCount => m_objects.Length;
    public Display.RhinoViewport Viewport { get; }
    public View View => null;
    public T[] GetObjects<T>() where T : RhinoObject => m_objects.OfType<T>().ToArray();
    public bool IncludesObjectsType(ObjectType filter) => m_objects.Any(o => (o.ObjectType & filter) != 0);
  }

  public abstract partial class ObjectPropertiesPage
  {
    public virtual string EnglishPageTitle => GetType().Name;
    public virtual string LocalPageTitle => EnglishPageTitle;
    public virtual PropertyPageType PageType => PropertyPageType.Custom;
    public virtual ObjectType SupportedTypes => ObjectType.AnyObject;
    public virtual string PageIconEmbeddedResourceString => null;
    public virtual System.Drawing.Icon PageIcon(System.Drawing.Size sizeInPixels) => null;
    public virtual bool ShouldDisplay(ObjectPropertiesPageEventArgs e) => e.IncludesObjectsType(SupportedTypes);
    public virtual void UpdatePage(ObjectPropertiesPageEventArgs e) { }
    public virtual bool OnActivate(bool active) => true;
    public virtual Result RunScript(ObjectPropertiesPageEventArgs e) => Result.Nothing;
    public virtual void OnHelp() { }

    /// <summary>Runs the callback with the current selection, as the host does when a page edits the objects.</summary>
    public void ModifyPage(Action<ObjectPropertiesPageEventArgs> callbackAction)
    {
      var doc = RhinoDoc.ActiveDoc;
      callbackAction?.Invoke(new ObjectPropertiesPageEventArgs(doc, doc.Objects.GetSelectedObjects(false, false), doc.Views.ActiveView.ActiveViewport));
    }
  }

  /// <summary>The page views the host keeps; the stand-in host has none.</summary>
  public class View
  {
  }

  public static class RhinoPageInterop
  {
    /// <summary>The host's native page hands back its managed page; the stand-in host's page pointers are handles to them.</summary>
    public static OptionsDialogPage StackedDialogPageFromUnmanagedPointer(IntPtr pointer) =>
      pointer == IntPtr.Zero ? null : System.Runtime.InteropServices.GCHandle.FromIntPtr(pointer).Target as OptionsDialogPage;
  }
}
