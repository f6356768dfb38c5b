// Stand-in for the host's user data (Rhino.DocObjects.Custom.UserData, ClassIdAttribute, UserDataList) and the user
// strings of object attributes: data a plug-in attaches to an object's attributes, copied with them.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.FileIO;
using Rhino.Geometry;

namespace Rhino.DocObjects.Custom
{
  [AttributeUsage(AttributeTargets.Class)]
  public sealed class ClassIdAttribute : Attribute
  {
    public ClassIdAttribute(string id) { Id = new Guid(id); }
    public Guid Id { get; }
  }

  public abstract class UserData : IDisposable
  {
    public Transform Transform { get; set; } = Transform.Identity;
    public virtual string Description => GetType().Name;
    public virtual bool ShouldWrite => false;

    protected virtual void OnDuplicate(UserData source) { Transform = source.Transform; }
    protected virtual bool Write(BinaryArchiveWriter archive) => true;
    protected virtual bool Read(BinaryArchiveReader archive) => true;

    /// <summary>A new data of the same class made from this one, as the host does when attributes are copied.</summary>
    internal UserData Copy()
    {
      var rc = (UserData)Activator.CreateInstance(GetType());
      rc.OnDuplicate(this);
      return rc;
    }

    public void Dispose() { }
  }

  public class UserDataList
  {
    readonly List<UserData> m_items = new List<UserData>();

    public int Count => m_items.Count;
    public bool Add(UserData userdata)
    {
      if (userdata == null || m_items.Contains(userdata)) return false;
      m_items.Add(userdata);
      return true;
    }
    public UserData Find(Type userdataType) => m_items.FirstOrDefault(userdataType.IsInstanceOfType);
    public bool Remove(UserData userdata) => m_items.Remove(userdata);

    internal void CopyFrom(UserDataList source)
    {
      m_items.Clear();
      m_items.AddRange(source.m_items.Select(u => u.Copy()));
    }
  }
}

namespace Rhino.DocObjects
{
  public partial class ObjectAttributes
  {
    Custom.UserDataList m_user_data = new Custom.UserDataList();

    public Custom.UserDataList UserData => m_user_data;

    /// <summary>A copy's own user data, made from the source's (user strings are replaced, never changed in place).</summary>
    void CopyUserData()
    {
      var source = m_user_data;
      m_user_data = new Custom.UserDataList();
      m_user_data.CopyFrom(source);
    }
  }
}
