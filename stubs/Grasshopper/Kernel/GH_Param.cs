// Stand-in for the node editor's parameters (Grasshopper.Kernel): a parameter holds the data a component reads or
// writes as a tree of goo of its type, casting plain values into that type; a persistent parameter also keeps values
// of its own (defaults, or values the host sets), which become its data when the component is solved.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel
{
  public enum GH_ParamAccess
  {
    item = 0,
    list = 1,
    tree = 2
  }

  public enum GH_GetterResult
  {
    success = 0,
    cancel = 1
  }

  public interface IGH_Param
  {
    string Name { get; set; }
    string NickName { get; set; }
    string Description { get; set; }
    GH_ParamAccess Access { get; set; }
    bool Optional { get; set; }
    bool MutableNickName { get; set; }
    /// <summary>The goo type of the data.</summary>
    Type Type { get; }
    IGH_Structure VolatileData { get; }
    void AddVolatileData(GH_Path path, int index, object data);
    void AddVolatileDataList(GH_Path path, IEnumerable list);
    void AddVolatileDataTree(IGH_Structure tree);
    void CollectData();
    void ClearData();
  }

  /// <summary>Stand-in only: how the host gives a persistent parameter its values.</summary>
  public interface IGH_PersistentParam : IGH_Param
  {
    IGH_Structure PersistentData { get; }
    /// <summary>Replaces the values; those that do not cast to the parameter's type are left out.</summary>
    void SetPersistentData(params object[] values);
  }

  public abstract class GH_Param<T> : GH_ActiveObject, IGH_Param where T : class, IGH_Goo
  {
    readonly GH_Structure<T> m_data = new GH_Structure<T>();

    protected GH_Param(string name, string nickname, string description, string category, string subcategory, GH_ParamAccess access)
      : base(name, nickname, description, category, subcategory)
    {
      Access = access;
    }

    public GH_ParamAccess Access { get; set; }
    public bool Optional { get; set; }
    public bool MutableNickName { get; set; } = true;
    public Type Type => typeof(T);
    public IGH_Structure VolatileData => m_data;

    protected virtual T InstantiateT() => (T)Activator.CreateInstance(typeof(T));
    protected virtual T PreferredCast(object data) => null;

    /// <summary>The value as it is when it has the type, else through PreferredCast, else cast into a new item.</summary>
    internal T Cast(object data)
    {
      if (data == null || data is T)
        return (T)data;
      var preferred = PreferredCast(data);
      if (preferred != null)
        return preferred;
      var goo = InstantiateT();
      return goo.CastFrom(data) ? goo : null;
    }

    public void AddVolatileData(GH_Path path, int index, object data)
    {
      var branch = m_data.EnsurePath(path);
      while (branch.Count <= index) branch.Add(null);
      branch[index] = Cast(data);
    }

    public void AddVolatileDataList(GH_Path path, IEnumerable list) =>
      m_data.AppendRange(list.Cast<object>().Select(Cast), path);

    public void AddVolatileDataTree(IGH_Structure tree)
    {
      foreach (var path in tree.Paths)
        AddVolatileDataList(path, tree.get_Branch(path));
    }

    public virtual void CollectData() { }
    public void ClearData() => m_data.Clear();

    public override void ExpireSolution(bool recompute)
    {
      ClearData();
      base.ExpireSolution(recompute);
    }
  }

  public abstract class GH_PersistentParam<T> : GH_Param<T>, IGH_PersistentParam where T : class, IGH_Goo
  {
    readonly GH_Structure<T> m_persistent = new GH_Structure<T>();

    protected GH_PersistentParam(string name, string nickname, string description, string category, string subcategory)
      : base(name, nickname, description, category, subcategory, GH_ParamAccess.item) { }

    public GH_Structure<T> PersistentData => m_persistent;
    IGH_Structure IGH_PersistentParam.PersistentData => m_persistent;

    public void SetPersistentData(params object[] values)
    {
      m_persistent.Clear();
      m_persistent.AppendRange(values.Select(Cast).Where(v => v != null), new GH_Path(0));
    }

    /// <summary>Without wires, the persistent values are the data.</summary>
    public override void CollectData()
    {
      ClearData();
      AddVolatileDataTree(m_persistent);
    }

    protected virtual GH_GetterResult Prompt_Singular(ref T value) => GH_GetterResult.cancel;
    protected virtual GH_GetterResult Prompt_Plural(ref List<T> values) => GH_GetterResult.cancel;
  }
}
