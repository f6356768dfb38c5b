// Stand-in for the host's user text (ObjectAttributes user strings, RhinoDoc.Strings): key/value strings kept on an
// object's attributes and on the document.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Rhino.DocObjects
{
  public partial class ObjectAttributes
  {
    // Replaced, never changed in place, so duplicates made by MemberwiseClone stay apart.
    Dictionary<string, string> m_user_strings = new Dictionary<string, string>();

    public int UserStringCount => m_user_strings.Count;

    public string GetUserString(string key) => key != null && m_user_strings.TryGetValue(key, out var value) ? value : null;

    public NameValueCollection GetUserStrings()
    {
      var rc = new NameValueCollection();
      foreach (var kv in m_user_strings) rc.Add(kv.Key, kv.Value);
      return rc;
    }

    /// <summary>Sets the key's value; a null or empty value deletes the key.</summary>
    public bool SetUserString(string key, string value)
    {
      if (string.IsNullOrEmpty(key)) return false;
      var strings = new Dictionary<string, string>(m_user_strings);
      if (string.IsNullOrEmpty(value)) strings.Remove(key); else strings[key] = value;
      m_user_strings = strings;
      return true;
    }

    public void DeleteUserString(string key) => SetUserString(key, null);
    public void DeleteAllUserStrings() { m_user_strings = new Dictionary<string, string>(); }
  }
}

namespace Rhino.DocObjects.Tables
{
  public partial class StringTable
  {
    readonly List<KeyValuePair<string, string>> m_strings = new List<KeyValuePair<string, string>>();

    public int Count => m_strings.Count;
    public int DocumentUserTextCount => Count;
    public string GetKey(int i) => m_strings[i].Key;
    public string GetValue(int i) => m_strings[i].Value;
    public string GetValue(string key) => m_strings.FirstOrDefault(kv => kv.Key == key).Value;

    /// <summary>Sets the key's value, returning the value it had; a null value deletes the key.</summary>
    public string SetString(string key, string value)
    {
      var index = m_strings.FindIndex(kv => kv.Key == key);
      var old = index >= 0 ? m_strings[index].Value : null;
      if (index >= 0) m_strings.RemoveAt(index);
      if (value != null)
        m_strings.Insert(index >= 0 ? index : m_strings.Count, new KeyValuePair<string, string>(key, value));
      return old;
    }

    public void Delete(string key) => SetString(key, null);
  }
}

namespace Rhino
{
  public partial class RhinoDoc
  {
    DocObjects.Tables.StringTable m_strings;
    public DocObjects.Tables.StringTable Strings => m_strings ?? (m_strings = new DocObjects.Tables.StringTable());
  }
}
