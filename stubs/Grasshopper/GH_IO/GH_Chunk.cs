// Stand-in for the node editor's serialization library (GH_IO.Serialization): chunks of named items and named,
// indexed child chunks, written to and read from bytes in this stand-in's own binary layout.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace GH_IO.Serialization
{
  public interface GH_IWriter
  {
    string ArchiveLocation { get; }
    void SetBoolean(string itemName, bool itemValue);
    void SetInt32(string itemName, int itemValue);
    void SetInt64(string itemName, long itemValue);
    void SetDouble(string itemName, double itemValue);
    void SetString(string itemName, string itemValue);
    void SetGuid(string itemName, Guid itemValue);
    /// <summary>Keeps the absolute path and, where the archive has a location, the path relative to it.</summary>
    void SetPath(string itemName, string absolutePath, string archiveLocation);
    GH_IWriter CreateChunk(string chunkName);
    GH_IWriter CreateChunk(string chunkName, int chunkIndex);
  }

  public interface GH_IReader
  {
    string ArchiveLocation { get; }
    int ItemCount { get; }
    bool ItemExists(string itemName);
    bool GetBoolean(string itemName);
    int GetInt32(string itemName);
    long GetInt64(string itemName);
    double GetDouble(string itemName);
    string GetString(string itemName);
    Guid GetGuid(string itemName);
    /// <summary>The stored absolute path, then (when both are known) the relative one resolved against the archive.</summary>
    string[] GetPath(string itemName, string archiveLocation);
    GH_IReader FindChunk(string chunkName);
    GH_IReader FindChunk(string chunkName, int chunkIndex);
  }

  public class GH_Chunk : GH_IWriter, GH_IReader
  {
    const int NoIndex = -1;
    readonly List<KeyValuePair<string, object>> m_items = new List<KeyValuePair<string, object>>();
    readonly List<GH_Chunk> m_chunks = new List<GH_Chunk>();
    GH_Chunk m_parent;
    string m_archive_location;

    public GH_Chunk(string name) : this(name, NoIndex) { }
    public GH_Chunk(string name, int index) { Name = name; Index = index; }

    public string Name { get; private set; }
    public int Index { get; private set; }
    public string ArchiveLocation { get => m_archive_location ?? m_parent?.ArchiveLocation; set => m_archive_location = value; }
    public int ItemCount => m_items.Count;
    public bool ItemExists(string itemName) => m_items.Any(i => i.Key == itemName);

    void Set(string name, object value)
    {
      m_items.RemoveAll(i => i.Key == name);
      m_items.Add(new KeyValuePair<string, object>(name, value));
    }

    T Get<T>(string name)
    {
      var item = m_items.FirstOrDefault(i => i.Key == name);
      if (item.Key == null)
        throw new KeyNotFoundException($"Chunk {Name} holds no item {name}.");
      return (T)item.Value;
    }

    public void SetBoolean(string itemName, bool itemValue) => Set(itemName, itemValue);
    public void SetInt32(string itemName, int itemValue) => Set(itemName, itemValue);
    public void SetInt64(string itemName, long itemValue) => Set(itemName, itemValue);
    public void SetDouble(string itemName, double itemValue) => Set(itemName, itemValue);
    public void SetString(string itemName, string itemValue) => Set(itemName, itemValue ?? "");
    public void SetGuid(string itemName, Guid itemValue) => Set(itemName, itemValue);
    public bool GetBoolean(string itemName) => Get<bool>(itemName);
    public int GetInt32(string itemName) => Get<int>(itemName);
    public long GetInt64(string itemName) => Get<long>(itemName);
    public double GetDouble(string itemName) => Get<double>(itemName);
    public string GetString(string itemName) => Get<string>(itemName);
    public Guid GetGuid(string itemName) => Get<Guid>(itemName);

    public void SetPath(string itemName, string absolutePath, string archiveLocation)
    {
      var full = Path.GetFullPath(absolutePath);
      if (string.IsNullOrEmpty(archiveLocation))
        Set(itemName, new[] { full });
      else
      {
        var from = new Uri(Path.GetFullPath(archiveLocation));
        Set(itemName, new[] { full, Uri.UnescapeDataString(from.MakeRelativeUri(new Uri(full)).ToString()) });
      }
    }

    public string[] GetPath(string itemName, string archiveLocation)
    {
      var stored = Get<string[]>(itemName);
      if (stored.Length < 2 || string.IsNullOrEmpty(archiveLocation))
        return new[] { stored[0] };
      var folder = Path.GetDirectoryName(Path.GetFullPath(archiveLocation));
      return new[] { stored[0], Path.GetFullPath(Path.Combine(folder, stored[1])) };
    }

    public GH_IWriter CreateChunk(string chunkName) => CreateChunk(chunkName, NoIndex);
    public GH_IWriter CreateChunk(string chunkName, int chunkIndex)
    {
      var chunk = new GH_Chunk(chunkName, chunkIndex) { m_parent = this };
      m_chunks.Add(chunk);
      return chunk;
    }

    public GH_IReader FindChunk(string chunkName) => FindChunk(chunkName, NoIndex);
    public GH_IReader FindChunk(string chunkName, int chunkIndex) =>
      m_chunks.FirstOrDefault(c => c.Name == chunkName && c.Index == chunkIndex);

    // Items are tagged by type: bool, int, long, double, string, Guid, string[].
    static readonly Type[] g_types = { typeof(bool), typeof(int), typeof(long), typeof(double), typeof(string), typeof(Guid), typeof(string[]) };

    internal void Write(BinaryWriter w)
    {
      w.Write(Name);
      w.Write(Index);
      w.Write(m_items.Count);
      foreach (var item in m_items)
      {
        w.Write(item.Key);
        var tag = Array.IndexOf(g_types, item.Value.GetType());
        w.Write((byte)tag);
        switch (item.Value)
        {
          case bool b: w.Write(b); break;
          case int i: w.Write(i); break;
          case long l: w.Write(l); break;
          case double d: w.Write(d); break;
          case string s: w.Write(s); break;
          case Guid g: w.Write(g.ToByteArray()); break;
          case string[] a: w.Write(a.Length); foreach (var s in a) w.Write(s); break;
        }
      }
      w.Write(m_chunks.Count);
      foreach (var c in m_chunks) c.Write(w);
    }

    internal void Read(BinaryReader r)
    {
      Name = r.ReadString();
      Index = r.ReadInt32();
      for (int i = 0, n = r.ReadInt32(); i < n; i++)
      {
        var key = r.ReadString();
        object value;
        switch (r.ReadByte())
        {
          case 0: value = r.ReadBoolean(); break;
          case 1: value = r.ReadInt32(); break;
          case 2: value = r.ReadInt64(); break;
          case 3: value = r.ReadDouble(); break;
          case 4: value = r.ReadString(); break;
          case 5: value = new Guid(r.ReadBytes(16)); break;
          case 6: value = Enumerable.Range(0, r.ReadInt32()).Select(k => r.ReadString()).ToArray(); break;
          default: throw new InvalidDataException("Unknown item type.");
        }
        Set(key, value);
      }
      for (int i = 0, n = r.ReadInt32(); i < n; i++)
      {
        var chunk = new GH_Chunk("") { m_parent = this };
        chunk.Read(r);
        m_chunks.Add(chunk);
      }
    }

    internal void Clear()
    {
      m_items.Clear();
      m_chunks.Clear();
    }
  }

  /// <summary>A chunk that is an archive of its own: it turns into bytes and back.</summary>
  public class GH_LooseChunk : GH_Chunk
  {
    static readonly byte[] g_magic = Encoding.ASCII.GetBytes("CHUNKS1\n");

    public GH_LooseChunk(string name) : base(name) { }

    public byte[] Serialize_Binary()
    {
      using (var stream = new MemoryStream())
      using (var writer = new BinaryWriter(stream, Encoding.UTF8))
      {
        writer.Write(g_magic);
        Write(writer);
        writer.Flush();
        return stream.ToArray();
      }
    }

    /// <summary>Bytes in any other form leave the chunk empty.</summary>
    public bool Deserialize_Binary(byte[] data)
    {
      Clear();
      try
      {
        using (var reader = new BinaryReader(new MemoryStream(data), Encoding.UTF8))
        {
          if (!reader.ReadBytes(g_magic.Length).SequenceEqual(g_magic))
            return false;
          Read(reader);
          return true;
        }
      }
      catch (Exception e) when (e is IOException || e is InvalidDataException || e is ArgumentException)
      {
        Clear();
        return false;
      }
    }
  }
}
