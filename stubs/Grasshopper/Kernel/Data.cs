// Stand-in for the node editor's data trees (Grasshopper.Kernel.Data): items in branches, each branch at a path of
// integers; a tree writes its items (type name and the item's own record) to a chunk and reads them back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GH_IO.Serialization;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Data
{
  public class GH_Path : IEquatable<GH_Path>
  {
    public GH_Path(params int[] indices) { Indices = indices.ToArray(); }
    public int[] Indices { get; }
    public bool Equals(GH_Path other) => other != null && Indices.SequenceEqual(other.Indices);
    public override bool Equals(object obj) => Equals(obj as GH_Path);
    public override int GetHashCode() => Indices.Aggregate(17, (h, i) => h * 31 + i);
    public override string ToString() => "{" + string.Join(";", Indices) + "}";
  }

  public interface IGH_Structure
  {
    bool IsEmpty { get; }
    int DataCount { get; }
    IList<GH_Path> Paths { get; }
    IList get_Branch(GH_Path path);
    IEnumerable<IGH_Goo> AllData(bool skipNulls);
  }

  public class GH_Structure<T> : IGH_Structure where T : IGH_Goo
  {
    readonly List<GH_Path> m_paths = new List<GH_Path>();
    readonly List<List<T>> m_branches = new List<List<T>>();

    public IList<GH_Path> Paths => m_paths.AsReadOnly();
    public int DataCount => m_branches.Sum(b => b.Count);
    public bool IsEmpty => DataCount == 0;

    public List<T> EnsurePath(GH_Path path)
    {
      var index = m_paths.IndexOf(path);
      if (index >= 0)
        return m_branches[index];
      // Branches stay in the order their paths were first added, unlike the node editor's tree,
      // which keeps its paths sorted.
      m_paths.Add(path);
      m_branches.Add(new List<T>());
      return m_branches[m_branches.Count - 1];
    }

    public List<T> get_Branch(GH_Path path)
    {
      var index = m_paths.IndexOf(path);
      return index < 0 ? null : m_branches[index];
    }

    IList IGH_Structure.get_Branch(GH_Path path) => get_Branch(path);

    public void Append(T data, GH_Path path) => EnsurePath(path).Add(data);
    public void AppendRange(IEnumerable<T> data, GH_Path path) => EnsurePath(path).AddRange(data);
    public IEnumerable<T> AllData(bool skipNulls) => m_branches.SelectMany(b => b).Where(d => !skipNulls || d != null);
    IEnumerable<IGH_Goo> IGH_Structure.AllData(bool skipNulls) => AllData(skipNulls).Cast<IGH_Goo>();

    public void Clear()
    {
      m_paths.Clear();
      m_branches.Clear();
    }

    /// <summary>False when an item cannot write itself.</summary>
    public bool Write(GH_IWriter writer)
    {
      writer.SetInt32("PathCount", m_paths.Count);
      for (var i = 0; i < m_paths.Count; i++)
      {
        var branch = writer.CreateChunk("Path", i);
        branch.SetString("Path", string.Join(";", m_paths[i].Indices));
        branch.SetInt32("Count", m_branches[i].Count);
        for (var j = 0; j < m_branches[i].Count; j++)
        {
          var item = branch.CreateChunk("Item", j);
          var data = m_branches[i][j];
          item.SetString("Type", data == null ? "" : data.GetType().FullName);
          if (data != null && !data.Write(item))
            return false;
        }
      }
      return true;
    }

    /// <summary>False when a record is missing, or an item's type is not loaded or cannot read itself.</summary>
    public bool Read(GH_IReader reader)
    {
      Clear();
      try
      {
        for (int i = 0, paths = reader.GetInt32("PathCount"); i < paths; i++)
        {
          var branch = reader.FindChunk("Path", i);
          if (branch == null) return false;
          var text = branch.GetString("Path");
          var items = EnsurePath(new GH_Path(text.Length == 0 ? new int[0] : text.Split(';').Select(int.Parse).ToArray()));
          for (int j = 0, count = branch.GetInt32("Count"); j < count; j++)
          {
            var item = branch.FindChunk("Item", j);
            if (item == null) return false;
            var name = item.GetString("Type");
            if (name.Length == 0) { items.Add(default(T)); continue; }
            var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
            if (type == null || !typeof(T).IsAssignableFrom(type))
              return false;
            var data = (T)Activator.CreateInstance(type);
            if (!data.Read(item))
              return false;
            items.Add(data);
          }
        }
        return true;
      }
      catch (Exception e) when (e is KeyNotFoundException || e is FormatException || e is MissingMethodException)
      {
        return false;
      }
    }
  }
}
