// Stand-in for the node editor's parameter types (Grasshopper.Kernel.Parameters): one persistent parameter per goo type.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
  public class Param_Integer : GH_PersistentParam<GH_Integer>
  {
    public Param_Integer() : base("Integer", "Int", "Whole numbers", "Params", "Primitive") { }
    /// <summary>Names for values, as the editor offers them to pick from.</summary>
    public List<KeyValuePair<string, int>> NamedValues { get; } = new List<KeyValuePair<string, int>>();
    public void AddNamedValue(string name, int value) => NamedValues.Add(new KeyValuePair<string, int>(name, value));
  }

  public class Param_Boolean : GH_PersistentParam<GH_Boolean>
  {
    public Param_Boolean() : base("Boolean", "Bool", "True or false values", "Params", "Primitive") { }
  }

  public class Param_String : GH_PersistentParam<GH_String>
  {
    public Param_String() : base("Text", "Txt", "Text", "Params", "Primitive") { }
  }

  public class Param_FilePath : GH_PersistentParam<GH_String>
  {
    GH_FileWatcher m_watcher;
    string m_watched;

    public Param_FilePath() : base("File Path", "File", "File paths", "Params", "Primitive") { }
    public string FileFilter { get; set; }
    public bool ExpireOnFileEvent { get; set; }

    /// <summary>With ExpireOnFileEvent, watches the file it names and expires (with its component) when it changes.</summary>
    public override void CollectData()
    {
      base.CollectData();
      var path = VolatileData.AllData(true).FirstOrDefault()?.ToString();
      if (!ExpireOnFileEvent || path == m_watched || !File.Exists(path))
        return;
      m_watcher?.Dispose();
      m_watched = path;
      m_watcher = GH_FileWatcher.CreateFileWatcher(path, GH_FileWatcherEvents.All, (w, f, c) => ExpireSolution(true));
      m_watcher.Active = true;
    }
  }

  public class Param_Point : GH_PersistentParam<GH_Point>
  {
    public Param_Point() : base("Point", "Pt", "Points", "Params", "Geometry") { }
  }

  public class Param_Line : GH_PersistentParam<GH_Line>
  {
    public Param_Line() : base("Line", "Ln", "Line segments", "Params", "Geometry") { }
  }

  public class Param_Box : GH_PersistentParam<GH_Box>
  {
    public Param_Box() : base("Box", "Box", "Boxes", "Params", "Geometry") { }
  }

  public class Param_Curve : GH_PersistentParam<GH_Curve>
  {
    public Param_Curve() : base("Curve", "Crv", "Curves", "Params", "Geometry") { }
  }

  public class Param_Mesh : GH_PersistentParam<GH_Mesh>
  {
    public Param_Mesh() : base("Mesh", "Mesh", "Meshes", "Params", "Geometry") { }
  }

  public class Param_SubD : GH_PersistentParam<GH_SubD>
  {
    public Param_SubD() : base("SubD", "SubD", "Subdivision surfaces", "Params", "Geometry") { }
  }

  /// <summary>Any data: plain values become the goo of their type.</summary>
  public class Param_GenericObject : GH_PersistentParam<IGH_Goo>
  {
    public Param_GenericObject() : base("Data", "Data", "Any data", "Params", "Primitive") { }
    protected override IGH_Goo InstantiateT() => new GH_ObjectWrapper();
    protected override IGH_Goo PreferredCast(object data) => GH_Convert.ToGoo(data);
  }
}
