// Stand-in for the host's observable set (Rhino.Runtime.Notifications.TrulyObservableOrderedSet): an ordered list
// holding each item once, which reports a change of any item's properties as a change of the list, and sorts in place.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Rhino.Runtime.Notifications
{
  public class TrulyObservableOrderedSet<T> : ObservableCollection<T> where T : INotifyPropertyChanged
  {
    protected override void InsertItem(int index, T item)
    {
      if (Contains(item)) return;
      item.PropertyChanged += Item_PropertyChanged;
      base.InsertItem(index, item);
    }

    protected override void RemoveItem(int index)
    {
      this[index].PropertyChanged -= Item_PropertyChanged;
      base.RemoveItem(index);
    }

    protected override void ClearItems()
    {
      foreach (var item in this) item.PropertyChanged -= Item_PropertyChanged;
      base.ClearItems();
    }

    void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      var index = IndexOf((T)sender);
      if (index >= 0)
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, sender, sender, index));
    }

    public void Sort<TKey>(Func<T, TKey> keySelector, bool descending)
    {
      var sorted = (descending ? this.OrderByDescending(keySelector) : this.OrderBy(keySelector)).ToList();
      for (var i = 0; i < sorted.Count; i++)
      {
        var from = IndexOf(sorted[i]);
        if (from != i) Move(from, i);
      }
    }
  }
}
