// Stand-in for the node editor's object bases (Grasshopper.Kernel): what every component and parameter has (names,
// ids, exposure, runtime messages, expiry, context-menu items), and the library description a component library offers.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GH_IO.Serialization;

namespace Grasshopper.Kernel
{
  [Flags]
  public enum GH_Exposure
  {
    hidden = 1,
    primary = 2,
    secondary = 4,
    tertiary = 8,
    quarternary = 16,
    obscure = 65536
  }

  public enum GH_RuntimeMessageLevel
  {
    Warning = 1,
    Error = 2
  }

  public enum GH_LibraryLicense
  {
    unset = 0
  }

  public abstract class GH_AssemblyInfo
  {
    public virtual string Name => GetType().Assembly.GetName().Name;
    public virtual string Description => "";
    public virtual Bitmap Icon => null;
    public virtual string Version => GetType().Assembly.GetName().Version.ToString();
    public virtual Guid Id => GetType().GUID;
    public virtual string AuthorName => "";
    public virtual string AuthorContact => "";
    public virtual GH_LibraryLicense License => GH_LibraryLicense.unset;
  }

  public abstract class GH_DocumentObject
  {
    internal GH_Document m_document;

    protected GH_DocumentObject(string name, string nickname, string description, string category, string subCategory)
    {
      Name = name;
      NickName = nickname;
      Description = description;
      Category = category;
      SubCategory = subCategory;
    }

    public string Name { get; set; }
    public string NickName { get; set; }
    public string Description { get; set; }
    public string Category { get; set; }
    public string SubCategory { get; set; }
    public Guid InstanceGuid { get; } = Guid.NewGuid();
    public virtual Guid ComponentGuid => GetType().GUID;
    public virtual GH_Exposure Exposure => GH_Exposure.primary;
    protected virtual Bitmap Icon => null;

    /// <summary>The component document this object is in, or null.</summary>
    public GH_Document OnPingDocument() => m_document;

    /// <summary>The stand-in document keeps no undo: the event is named and nothing is recorded.</summary>
    public Guid RecordUndoEvent(string undoName) => Guid.Empty;

    public virtual bool Write(GH_IWriter writer) => true;
    public virtual bool Read(GH_IReader reader) => true;

    public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text) => Menu_AppendItem(menu, text, null, null, true, false);

    public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text, EventHandler click, Image icon, bool enabled, bool @checked)
    {
      var item = new ToolStripMenuItem(text, icon, click) { Enabled = enabled, Checked = @checked };
      menu.Items.Add(item);
      return item;
    }
  }

  /// <summary>An object that is solved: it is expired, then computed in the document's next solution.</summary>
  public abstract class GH_ActiveObject : GH_DocumentObject
  {
    readonly List<KeyValuePair<GH_RuntimeMessageLevel, string>> m_messages = new List<KeyValuePair<GH_RuntimeMessageLevel, string>>();
    internal bool m_expired = true;
    /// <summary>The component a parameter is an input of, which expires with it.</summary>
    internal GH_Component m_owner;

    protected GH_ActiveObject(string name, string nickname, string description, string category, string subCategory)
      : base(name, nickname, description, category, subCategory) { }

    public void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text) =>
      m_messages.Add(new KeyValuePair<GH_RuntimeMessageLevel, string>(level, text));

    public IList<string> RuntimeMessages(GH_RuntimeMessageLevel level) =>
      m_messages.Where(m => m.Key == level).Select(m => m.Value).ToList();

    public void ClearRuntimeMessages() => m_messages.Clear();

    /// <summary>Drops the results and messages (an input expires its component); with recompute, the document solves again at once.</summary>
    public virtual void ExpireSolution(bool recompute)
    {
      m_expired = true;
      ClearRuntimeMessages();
      if (m_owner != null)
        m_owner.ExpireSolution(recompute);
      else if (recompute)
        OnPingDocument()?.NewSolution(false);
    }
  }
}
