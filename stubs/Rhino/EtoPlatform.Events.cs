// Stand-in for the Eto platform's change events (see EtoPlatform.cs): as a platform does when a control's value is set,
// a changed Text, Checked, SelectedIndex, Value… raises the control's matching event (TextChanged, CheckedChanged…), so
// bindings and handlers see values set from code; selecting grid rows raises SelectionChanged.
using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Forms;

namespace Rhino.Runtime
{
  public partial class EtoPlatform
  {
    static void RaiseChanged(string property, Dictionary<string, object> values)
    {
      if (!values.TryGetValue("Widget", out var widget) || !(((Eto.ICallbackSource)widget).Callback is object callback))
        return;
      var method = callback.GetType().GetInterfaces()
        .Select(t => t.GetMethod("On" + property + "Changed"))
        .FirstOrDefault(m => m != null && m.GetParameters().Length == 2);
      method?.Invoke(callback, new[] { widget, EventArgs.Empty });
    }

    /// <summary>
    /// A grid's row selection: SelectRow (replacing the selection unless several rows may be selected), UnselectRow and
    /// UnselectAll change SelectedRows; the selected items are the
    /// data store's items at those rows.
    /// </summary>
    static bool Selection(string name, System.Runtime.Remoting.Messaging.IMethodCallMessage call, Dictionary<string, object> values, ref object result)
    {
      var rows = values.TryGetValue("SelectedRows", out var r) ? ((IEnumerable<int>)r).ToList() : new List<int>();
      switch (name)
      {
        case "get_SelectedRows":
          result = rows;
          return true;
        case "get_SelectedItems":
          var items = values.TryGetValue("DataStore", out var store) ? ((System.Collections.IEnumerable)store).Cast<object>().ToList() : new List<object>();
          result = rows.Where(i => i >= 0 && i < items.Count).Select(i => items[i]).ToList();
          return true;
        case "SelectRow":
          // Without multiple selection, a selected row replaces the selection.
          if (!(values.TryGetValue("AllowMultipleSelection", out var multiple) && (bool)multiple)) rows.Clear();
          if (!rows.Contains((int)call.Args[0])) rows.Add((int)call.Args[0]);
          break;
        case "UnselectRow": rows.Remove((int)call.Args[0]); break;
        case "UnselectAll": rows.Clear(); break;
        default: return false;
      }
      values["SelectedRows"] = rows;
      RaiseChanged("Selection", values);
      return true;
    }
  }
}
