using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using Microsoft.Win32;
using System.Drawing.Imaging;

namespace RhinoSplash
{
  /// <summary>
  /// Orders paths by file creation time, newest first when Descending is true. A path that does not
  /// exist reports the 1601 default time, so it sorts as oldest.
  /// </summary>
  internal class CompareFileByDate : IComparer<string>
  {
    readonly bool bSortDescending;
    public CompareFileByDate(bool Descending)
    {
      bSortDescending = Descending;
    }
    public int Compare(string a, string b)
    {
      FileInfo aInfo = new FileInfo(a);
      FileInfo bInfo = new FileInfo(b);

      DateTime adt = aInfo.CreationTime;
      DateTime bdt = bInfo.CreationTime;

      if (!bSortDescending)
        return DateTime.Compare(adt, bdt);
      else
        return DateTime.Compare(bdt, adt);
    }
  };

  /// <summary>
  /// Keeps track of which templates have been used, so they can be put into 
  /// the MRU list.
  /// </summary>
  class TemplateFileUsageCounter
  {
    readonly SerializableDictionaryStringInt m_usage;

    /// <summary>
    /// Sorted by use count, highest first. Ties have no fixed order. Missing files are removed
    /// before the cap, so up to ten existing files are returned. For example, 12 entries with 3
    /// missing give 9.
    /// </summary>
    public string[] TopTenTemplates
    {
      get
      {
        List<string> templates = new List<string>(m_usage.Keys);
        templates.Sort(
          delegate(string s1, string s2)
          {
            return m_usage[s2].CompareTo(m_usage[s1]);
          }
          );

        // cull non-existant files
        for (int i = templates.Count - 1; i >= 0; i--)
        {
          if (!File.Exists(templates[i]))
            templates.RemoveAt(i);
        }

        if (templates.Count > 10)
          templates.RemoveRange(10, templates.Count - 10);

        return templates.ToArray();
      }
    }

    public void IncrementCounter(string filename)
    {
      // Null or empty names are never counted. A first use stores 1.
      if (string.IsNullOrEmpty(filename))
        return;

      if (m_usage.ContainsKey(filename))
        m_usage[filename]++;
      else
        m_usage.Add(filename, 1);
    }

    public TemplateFileUsageCounter()
    {
      m_usage = new SerializableDictionaryStringInt();
    }

    public void Load()
    {
    }

    public void Save()
    {
    }
  }
  
  /// <summary>
  /// Represents a serializable dictionary that maps Strings to Integers.
  /// The default Dictionary does not implement the IXmlSerializable interface.
  /// </summary>
  class SerializableDictionaryStringInt : Dictionary<string, int>, IXmlSerializable
  {
    #region IXmlSerializable Members

    /// <summary>
    /// Serializes a Dictionary object into an XML document.
    /// </summary>
    /// <param name="dictionary">Dictionary object to serialize.</param>
    /// <param name="stream">The stream to serialize the object to.</param>
    public static void Serialize(System.Collections.IDictionary dictionary, Stream stream)
    {
      SerializableDictionaryStringInt serializable = new SerializableDictionaryStringInt();
      if (dictionary != null)
        foreach (System.Collections.DictionaryEntry entry in dictionary)
          serializable[(string)entry.Key] = (int)entry.Value;
      XmlSerializer serializer = new XmlSerializer(typeof(SerializableDictionaryStringInt));
      serializer.Serialize(stream, serializable);
    }

    /// <summary>
    /// Deserializes a Dictionary from an XML document.
    /// </summary>
    /// <param name="stream">The stream to deserialize the object from.</param>
    public static System.Collections.IDictionary Deserialize(Stream stream)
    {
      XmlSerializer ser = new XmlSerializer(typeof(SerializableDictionaryStringInt));
      return (SerializableDictionaryStringInt)ser.Deserialize(stream);

    }
    
    /// <summary>This method is reserved and should not be used.</summary>
    XmlSchema IXmlSerializable.GetSchema()
    {
      return null;
    }

    void IXmlSerializable.ReadXml(XmlReader reader)
    {
      // Steps past the wrapper element to the <dictionary> element written by WriteXml.
      reader.Read();
      reader.ReadStartElement("dictionary");
      while (reader.NodeType != XmlNodeType.EndElement)
      {
        reader.ReadStartElement("item");
        string key = reader.ReadElementString("key");
        // A non-integer value throws, and so does a repeated key through Add.
        int value = int.Parse(reader.ReadElementString("value"));
        reader.ReadEndElement();
        reader.MoveToContent();
        Add(key, value);
      }
      reader.ReadEndElement();
    }

    void IXmlSerializable.WriteXml(XmlWriter writer)
    {
      writer.WriteStartElement("dictionary");
      // Element names must match the ones ReadXml expects: dictionary/item/key/value.
      foreach (string key in Keys)
      {
        int value = this[key];
        writer.WriteStartElement("item");
        writer.WriteElementString("key", key);
        writer.WriteElementString("value", value.ToString());
        writer.WriteEndElement();
      }
      writer.WriteEndElement();
    }
    #endregion
  }
}
