// Stand-in for the host's document components and their tables (Rhino.DocObjects.ModelComponent,
// Rhino.DocObjects.Tables.RhinoDocCommonTable): layers, materials, groups and the like, kept in a list by index.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.DocObjects
{
  public abstract partial class ModelComponent
  {
    public Guid Id { get; internal set; }
    public int Index { get; internal set; } = -1;
    public string Name { get; set; }
  }
}

namespace Rhino.DocObjects.Tables
{
  public abstract partial class RhinoDocCommonTable<T> : IEnumerable<T> where T : ModelComponent
  {
    readonly List<T> m_items = new List<T>();

    public int Count => m_items.Count;
    public T this[int index] => m_items[index];

    /// <summary>Adds the component with the next index, keeping its id unless it has none or the id is taken; returns the index.</summary>
    internal int Append(T item)
    {
      item.Index = m_items.Count;
      if (item.Id == Guid.Empty || m_items.Any(c => c.Id == item.Id))
        item.Id = Guid.NewGuid();
      m_items.Add(item);
      return item.Index;
    }

    internal T FindName(string name) => m_items.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));

    public IEnumerator<T> GetEnumerator() => m_items.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
