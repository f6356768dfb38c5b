using System.Collections.ObjectModel;
using System.Linq;
using Eto.Forms;
using Rhino;
using Rhino.DocObjects;

namespace Commands.Commands.TestCommands
{
  /// <summary>
  /// A linetype picker: one row per linetype of the document, name and dash pattern; more rows
  /// (such as By Layer and By Parent) are put at the top with AddLineTypeItem.
  /// </summary>
  class LineTypeGridView : GridView
  {
    public class LineTypeGridItem
    {
      public LineTypeGridItem(Linetype linetype, string name)
      {
        Linetype = linetype;
        Name = name;
      }

      public Linetype Linetype { get; }
      public string Name { get; }

      /// <summary>Dashes and gaps as lengths, gaps negative; empty for a continuous line.</summary>
      public string Pattern
      {
        get
        {
          if (Linetype == null)
            return "";
          return string.Join(" ", Enumerable.Range(0, Linetype.SegmentCount).Select(i =>
          {
            Linetype.GetSegment(i, out double length, out bool solid);
            return (solid ? length : -length).ToString("0.###", System.Globalization.CultureInfo.InvariantCulture);
          }));
        }
      }
    }

    int m_added_count;

    public LineTypeGridView(RhinoDoc doc)
    {
      Columns.Add(new GridColumn { HeaderText = "Name", DataCell = new TextBoxCell { Binding = Binding.Property((LineTypeGridItem i) => i.Name) } });
      Columns.Add(new GridColumn { HeaderText = "Pattern", DataCell = new TextBoxCell { Binding = Binding.Property((LineTypeGridItem i) => i.Pattern) } });
      foreach (var linetype in doc.Linetypes.Where(l => !l.IsDeleted))
        Items.Add(new LineTypeGridItem(linetype, linetype.Name));
      DataStore = Items;
    }

    public ObservableCollection<LineTypeGridItem> Items { get; } = new ObservableCollection<LineTypeGridItem>();

    /// <summary>Puts a row for the linetype under the given name after the rows added before it, above the document's.</summary>
    public void AddLineTypeItem(Linetype linetype, string name)
    {
      Items.Insert(m_added_count++, new LineTypeGridItem(linetype, name));
    }
  }
}
