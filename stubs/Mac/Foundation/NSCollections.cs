// Stand-in for the Foundation collections (NSArray, NSMutableArray, NSDictionary, NSMutableDictionary): they hold
// objects in order or by key.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Foundation
{
  public class NSArray : NSObject
  {
    protected readonly List<NSObject> m_items = new List<NSObject>();

    public nuint Count => (nuint)m_items.Count;
    public T GetItem<T>(nuint index) where T : NSObject => m_items[(int)index] as T;
    public static NSArray FromStrings(params string[] items)
    {
      var array = new NSArray();
      array.m_items.AddRange(items.Select(s => new NSString(s)));
      return array;
    }
  }

  public class NSMutableArray : NSArray
  {
    public NSMutableArray() { }
    public NSMutableArray(nuint capacity) { m_items.Capacity = (int)capacity; }
    public void Add(NSObject item) => m_items.Add(item);
  }

  public class NSDictionary : NSObject, IEnumerable<KeyValuePair<NSObject, NSObject>>
  {
    protected readonly Dictionary<NSObject, NSObject> m_items = new Dictionary<NSObject, NSObject>();

    public nuint Count => (nuint)m_items.Count;
    public override NSObject ValueForKey(NSString key) => m_items.TryGetValue(key, out var value) ? value : null;

    public static NSDictionary FromObjectsAndKeys(object[] objects, object[] keys)
    {
      var dictionary = new NSDictionary();
      for (var i = 0; i < keys.Length; i++)
        dictionary.m_items[Wrap(keys[i])] = Wrap(objects[i]);
      return dictionary;
    }

    public override NSObject MutableCopy()
    {
      var copy = new NSMutableDictionary();
      foreach (var pair in m_items) copy.Add(pair.Key, pair.Value);
      return copy;
    }

    static NSObject Wrap(object value) => value as NSObject ?? new NSString(value?.ToString());

    public IEnumerator<KeyValuePair<NSObject, NSObject>> GetEnumerator() => m_items.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public class NSMutableDictionary : NSDictionary
  {
    public void Add(NSObject key, NSObject value) => m_items[key] = value;
    public override void SetValueForKey(NSObject value, NSString key) => m_items[key] = value;
  }
}
