using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace MeshUtilities
{
  class GroupTool
  {
    Dictionary<int, List<int>> _elemGroupMap;
    List<List<int>> _groups;

    public GroupTool()
    {
      _elemGroupMap = new Dictionary<int,List<int>>();
      _groups = new List<List<int>>();
    }

    /// <summary>
    /// Updates group that contains both items. Creates a new group with two elements
    /// or updates existing groups containing the items
    /// </summary>
    public void AddConnection(int a, int b)
    {
      var aGroup = FindGroup(a);
      var bGroup = FindGroup(b);

      if (aGroup==null)
      {
        if (bGroup == null)
        {
          // Neither in any group
          var newGroup = new List<int>();
          newGroup.Add(a);
          _elemGroupMap[a] = newGroup;
          if (a != b)  // if a==b then we are dealing with self-connected element
          {
            newGroup.Add(b);
            _elemGroupMap[b] = newGroup;
          }
          _groups.Add(newGroup);
          return;
        }
        else
        {
          // a was not is any group but b is. Just add a to b's group
          bGroup.Add(a);
          _elemGroupMap[a] = bGroup;
          return;
        }
      }
      else
      {
        if ( bGroup == null)
        {
          // a is in a group and b isn't. Just add b to a's group
          aGroup.Add(b);
          _elemGroupMap[b] = aGroup;
          return;
        }
        else if( aGroup != bGroup)
        {
          // Both a and b are in different groups. Add b's group's elements to a's group and remove b's group
          foreach (var bb in bGroup)
          {
            _elemGroupMap[bb] = aGroup;
            aGroup.Add(bb);
          }
          _groups.Remove(bGroup);
        }
        else
        {
          // both a and b are in same group, nothing to do
          return;
        }
      }
    }

    public List<int> FindGroup(int a)
    {
      List<int> g;
      if (_elemGroupMap.TryGetValue(a, out g))
        return g;
      return null;
    }

    public int Count { get { return _groups.Count; } }

    public bool BelongToSameGroup(int a, int b)
    {
      var aGroup = FindGroup(a);
      if (aGroup == null)
        return false;
      if (aGroup.Contains(b))
        return true;
      return false;
    }

    public List<int> this[int index]
    {
      get { return _groups[index]; }
    }

  }
}
