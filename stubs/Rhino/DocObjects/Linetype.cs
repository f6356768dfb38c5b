// Stand-in for the host's linetypes (Rhino.DocObjects.Linetype) and the document's linetype table: a linetype is a
// name and a dash pattern (segment lengths, dashes solid and gaps not); the table starts with "Continuous" and keeps
// the linetype scale; the host's default linetypes are a few common patterns in millimetres.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.DocObjects
{
  public partial class Linetype : ModelComponent
  {
    readonly List<(double Length, bool IsSolid)> m_segments = new List<(double, bool)>();

    public int LinetypeIndex => Index;
    public bool IsDeleted { get; internal set; }
    public bool IsReference { get; set; }
    /// <summary>One of the host's built-in linetypes; a new linetype, not yet in a table, is not.</summary>
    public bool IsSystemComponent { get; internal set; }
    public int SegmentCount => m_segments.Count;
    public double PatternLength => m_segments.Sum(s => s.Length);

    public void GetSegment(int index, out double length, out bool isSolid)
    {
      length = m_segments[index].Length;
      isSolid = m_segments[index].IsSolid;
    }

    public int AppendSegment(double length, bool isSolid)
    {
      m_segments.Add((length, isSolid));
      return m_segments.Count - 1;
    }

    /// <summary>Dashes and gaps in turn, starting with a dash; a negative length marks a gap too.</summary>
    public bool SetSegments(IEnumerable<double> segments)
    {
      m_segments.Clear();
      var solid = true;
      foreach (var s in segments)
      {
        m_segments.Add((Math.Abs(s), solid && s >= 0));
        solid = !solid;
      }
      return true;
    }

    public bool CommitChanges() => true;

    public Linetype Duplicate()
    {
      var rc = new Linetype { Name = Name };
      rc.m_segments.AddRange(m_segments);
      return rc;
    }

    internal static Linetype Make(string name, params double[] segments)
    {
      var rc = new Linetype { Name = name };
      rc.SetSegments(segments);
      return rc;
    }
  }
}

namespace Rhino.DocObjects.Tables
{
  public partial class LinetypeTable : RhinoDocCommonTable<Linetype>
  {
    internal LinetypeTable() { Append(Linetype.Make("Continuous")); }

    public double LinetypeScale { get; set; } = 1.0;
    public string ByLayerLinetypeName => "By Layer";
    public string ByParentLinetypeName => "By Parent";

    public int Add(Linetype linetype)
    {
      if (linetype == null || string.IsNullOrEmpty(linetype.Name) || FindName(linetype.Name) != null) return -1;
      return Append(linetype);
    }

    // The two linetypes objects and layers take from elsewhere, outside the table.
    readonly Linetype m_by_layer = new Linetype { Name = "By Layer", Index = -1, IsSystemComponent = true };
    readonly Linetype m_by_parent = new Linetype { Name = "By Parent", Index = -2, IsSystemComponent = true };

    public Linetype FindName(string name) =>
      string.Equals(name, ByLayerLinetypeName, StringComparison.OrdinalIgnoreCase) ? m_by_layer :
      string.Equals(name, ByParentLinetypeName, StringComparison.OrdinalIgnoreCase) ? m_by_parent : base.FindName(name);

    public Linetype FindIndex(int index) => index == -1 ? m_by_layer : index == -2 ? m_by_parent : index >= 0 && index < Count ? this[index] : null;

    public bool Delete(int index, bool quiet)
    {
      var lt = FindIndex(index);
      if (lt == null || index == 0) return false;
      lt.IsDeleted = true;
      return true;
    }

    /// <summary>Adds the host's standard linetypes that the table does not have yet.</summary>
    public void LoadDefaultLinetypes()
    {
      foreach (var lt in new[] { Linetype.Make("Dashed", 3, -1.5), Linetype.Make("Dots", 0, -1), Linetype.Make("Center", 6, -1.5, 1.5, -1.5), Linetype.Make("Hidden", 1.5, -1.5) })
        if (FindName(lt.Name) == null) Append(lt);
    }
  }
}

namespace Rhino
{
  public partial class RhinoDoc
  {
    DocObjects.Tables.LinetypeTable m_linetypes;
    public DocObjects.Tables.LinetypeTable Linetypes => m_linetypes ?? (m_linetypes = new DocObjects.Tables.LinetypeTable());
  }
}
