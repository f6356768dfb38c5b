// Stand-in for more of the host's dimension style table (Rhino.DocObjects.Tables.DimStyleTable): the current style (a
// "Default" style is made when the table is first asked for one), adding, deleting and finding styles, the built-in
// styles, and the table events the host raises for each change.
using System;
using System.Linq;
using Rhino.DocObjects;

namespace Rhino.DocObjects.Tables
{
  /// <summary>
  /// Keeps the current style's index in the table and sends each add, delete, modify or change of
  /// current style through RhinoDoc.DimensionStyleTableEvent, with the table's document or else the
  /// active one as sender. SetCurrent, Delete and Modify ignore their quiet argument: this stub
  /// never shows a message when a change fails, whereas Rhino can show a warning when quiet is
  /// false.
  /// </summary>
  public enum DimStyleTableEventType { Added = 0, Deleted = 1, Undeleted = 2, Modified = 3, Sorted = 4, Current = 5 }

  public class DimStyleTableEventArgs : EventArgs
  {
    internal DimStyleTableEventArgs(RhinoDoc doc, DimStyleTableEventType type, DimensionStyle newState, DimensionStyle oldState)
    {
      Document = doc;
      EventType = type;
      NewState = newState;
      OldState = oldState;
    }
    public RhinoDoc Document { get; }
    public DimStyleTableEventType EventType { get; }
    public DimensionStyle NewState { get; }
    public DimensionStyle OldState { get; }
  }

  public partial class DimStyleTable
  {
    internal RhinoDoc Document { get; set; }
    int m_current;

    void EnsureDefault()
    {
      if (Count == 0) Append(new DimensionStyle { Name = "Default" });
    }

    void Raise(DimStyleTableEventType type, DimensionStyle style, DimensionStyle old = null) =>
      RhinoDoc.RaiseDimensionStyleTableEvent(new DimStyleTableEventArgs(Document ?? RhinoDoc.ActiveDoc, type, style, old));

    public DimensionStyle Current { get { EnsureDefault(); return this[m_current]; } }
    public int CurrentIndex { get { EnsureDefault(); return m_current; } }
    public Guid CurrentId => Current.Id;

    public bool SetCurrent(int index, bool quiet)
    {
      EnsureDefault();
      if (index < 0 || index >= Count || this[index].IsDeleted) return false;
      m_current = index;
      Raise(DimStyleTableEventType.Current, this[index]);
      return true;
    }

    public int Add(string name) => Add(name, false);

    public int Add(string name, bool reference)
    {
      EnsureDefault();
      if (string.IsNullOrEmpty(name) || FindName(name) != null) return -1;
      var style = Current.Duplicate();
      style.Name = name;
      style.IsReference = reference;
      style.IsDeleted = false;
      var index = Append(style);
      Raise(DimStyleTableEventType.Added, style);
      return index;
    }

    public bool Delete(int index, bool quiet)
    {
      if (index < 0 || index >= Count || index == m_current) return false;
      this[index].IsDeleted = true;
      Raise(DimStyleTableEventType.Deleted, this[index]);
      return true;
    }

    /// <summary>Writes the settings of the given style into the table's style with the same id.</summary>
    public bool Modify(DimensionStyle newSettings, Guid dimstyleId, bool quiet)
    {
      var style = FindId(dimstyleId);
      if (style == null || newSettings == null) return false;
      var old = style.Duplicate();
      style.CopyFrom(newSettings);
      style.Name = newSettings.Name;
      Raise(DimStyleTableEventType.Modified, style, old);
      return true;
    }

    public DimensionStyle FindId(Guid id) => this.FirstOrDefault(s => s.Id == id);
    public DimensionStyle FindName(string name) => base.FindName(name);
    public DimensionStyle FindIndex(int index) => index >= 0 && index < Count ? this[index] : null;

    public string GetUnusedStyleName() => UnusedName("Annotation Style");

    /// <summary>The host's standard styles, not in any document.</summary>
    public DimensionStyle[] BuiltInStyles => new[]
    {
      new DimensionStyle { Name = "Default" },
      new DimensionStyle { Name = "Millimeter Small", TextHeight = 2.5, ArrowLength = 2.5 },
      new DimensionStyle { Name = "Millimeter Large", TextHeight = 5, ArrowLength = 5 },
      new DimensionStyle { Name = "Inch Decimal", DimensionLengthDisplay = DimensionStyle.LengthDisplay.InchesDecimal }
    };
  }
}

namespace Rhino
{
  public partial class RhinoDoc
  {
    public static event EventHandler<DocObjects.Tables.DimStyleTableEventArgs> DimensionStyleTableEvent;
    internal static void RaiseDimensionStyleTableEvent(DocObjects.Tables.DimStyleTableEventArgs e) => DimensionStyleTableEvent?.Invoke(e.Document, e);
  }
}
