/*
 * Shows and edits user text key and value pairs in an Eto grid, both for the document and for the
 * selected objects. UserStringsGrid has no store of its own. It pulls pairs through its Read
 * delegate into an observable list and pushes each change through Write, passing a null value for
 * a key it drops, then reloads from Read so the rows show what the store holds. Copy and Paste
 * pass detached copies through CommandsPlugIn.UserTextClipboard. The document panel and options
 * page bind Read and Write to the document's strings, looked up by runtime serial number; the
 * object properties page binds them to the attributes of the objects it was last given.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.DocObjects;
using Rhino.UI;

namespace Commands.UI
{
  /// <summary>
  /// One user text key and value, as the user text grids and the user text clipboard hold them.
  /// </summary>
  public class UserStringItem : Rhino.UI.ViewModel
  {
    string m_key;
    string m_value;

    public UserStringItem(string key, string value)
    {
      m_key = key;
      m_value = value;
    }

    public string Key
    {
      get { return m_key; }
      // SetProperty stores the edit and notifies the bound text cell.
      set { SetProperty(value, ref m_key); }
    }

    public string Value
    {
      get { return m_value; }
      set { SetProperty(value, ref m_value); }
    }
  }

  /// <summary>
  /// Grid of user text with Add, Delete, Copy and Paste buttons. The owner says where the strings
  /// come from (Read) and where edits go (Write); Copy and Paste use CommandsPlugIn.UserTextClipboard.
  /// </summary>
  class UserStringsGrid : Panel
  {
    readonly GridView m_grid;
    /// <summary>
    /// This is the grid's DataStore, so clearing and refilling it in Reload is what redraws the
    /// rows.
    /// </summary>
    readonly ObservableCollection<UserStringItem> m_items = new ObservableCollection<UserStringItem>();

    public UserStringsGrid()
    {
      m_grid = new GridView { DataStore = m_items, AllowMultipleSelection = true };
      m_grid.Columns.Add(new GridColumn { HeaderText = Localization.LocalizeString("Key", 1265), Editable = true, DataCell = new TextBoxCell { Binding = Binding.Property((UserStringItem m) => m.Key) } });
      m_grid.Columns.Add(new GridColumn { HeaderText = Localization.LocalizeString("Value", 1266), Editable = true, DataCell = new TextBoxCell { Binding = Binding.Property((UserStringItem m) => m.Value) } });
      // Any finished cell edit writes the whole grid back, not just the changed cell; comparing
      // the rows with a fresh Read is how WriteAll detects a renamed key.
      m_grid.CellEdited += (sender, args) => WriteAll();

      var add = new Button { Text = Localization.LocalizeString("Add", 1267) };
      // A new row gets the first free Key name and an empty value. It is written to the store
      // before it appears, because the rows shown come only from Read.
      add.Click += (sender, args) => Add(UnusedKey(), "");
      var delete = new Button { Text = Localization.LocalizeString("Delete", 1268) };
      delete.Click += (sender, args) => DeleteSelected();
      var copy = new Button { Text = Localization.LocalizeString("Copy", 1269) };
      copy.Click += (sender, args) => CopySelected();
      var paste = new Button { Text = Localization.LocalizeString("Paste", 1270) };
      paste.Click += (sender, args) => Paste();

      Content = new TableLayout
      {
        Padding = new Padding(4),
        Spacing = new Size(4, 4),
        Rows = { new TableRow(m_grid) { ScaleHeight = true }, new StackLayout(add, delete, copy, paste) { Orientation = Orientation.Horizontal, Spacing = 4 } }
      };
    }

    /// <summary>
    /// Read and Write must be set by the owner. With Read unset, every read acts as empty; with
    /// Write unset, Add and WriteAll do nothing, and Delete and Paste only reload.
    /// </summary>
    public Func<NameValuePairs> Read { get; set; }
    public Action<string, string> Write { get; set; }
    public GridView Grid => m_grid;
    public ObservableCollection<UserStringItem> Items => m_items;

    /// <summary>Shows the strings the owner holds now.</summary>
    public void Reload()
    {
      m_items.Clear();
      // A missing Read, or a null result from it, shows an empty grid.
      foreach (var kv in Read?.Invoke() ?? new NameValuePairs())
        m_items.Add(new UserStringItem(kv.Key, kv.Value));
    }

    public void Add(string key, string value)
    {
      // A null or empty key is ignored, as is any call made before Write is set; nothing is
      // reloaded then.
      if (string.IsNullOrEmpty(key) || Write == null)
        return;
      Write(key, value ?? "");
      Reload();
    }

    public void DeleteSelected()
    {
      // Each selected key is written with a null value, the same signal WriteAll uses for a
      // dropped key. The grid is reread once, after all of them.
      foreach (var item in m_grid.SelectedItems.OfType<UserStringItem>().ToList())
        Write?.Invoke(item.Key, null);
      Reload();
    }

    public void CopySelected()
    {
      // The clipboard gets new items, not the grid's own, so later edits or reloads of this grid
      // do not change what is pasted. An empty selection leaves an empty clipboard.
      CommandsPlugIn.UserTextClipboard = m_grid.SelectedItems.OfType<UserStringItem>().Select(i => new UserStringItem(i.Key, i.Value)).ToList();
    }

    public void Paste()
    {
      // Each clipboard pair is written as it stands, so a key already present takes the pasted
      // value.
      foreach (var item in CommandsPlugIn.UserTextClipboard)
        Write?.Invoke(item.Key, item.Value);
      Reload();
    }

    /// <summary>
    /// Keys renamed in the grid are written under their new name and the old one removed.
    /// </summary>
    void WriteAll()
    {
      if (Write == null)
        return;
      var old = Read?.Invoke() ?? new NameValuePairs();
      // Keys the store holds but no row has any more are removed. Example: the store holds A=1 and
      // the user renames row A to B; no row has key A, so A is written with null, and the loop
      // below then writes B=1.
      foreach (var kv in old.Where(kv => m_items.All(i => i.Key != kv.Key)))
        Write(kv.Key, null);
      // Rows with an empty key are skipped, so clearing a key cell drops the pair: its old key was
      // removed above and no new key is written.
      foreach (var item in m_items.Where(i => !string.IsNullOrEmpty(i.Key)))
        Write(item.Key, item.Value ?? "");
    }

    string UnusedKey()
    {
      var keys = (Read?.Invoke() ?? new NameValuePairs()).Select(kv => kv.Key).ToList();
      // Counts up from 1 and returns the first Key name not in use; with Key1 and Key3 taken it
      // returns Key2.
      for (int i = 1; ; i++)
      {
        var key = "Key" + i;
        if (!keys.Contains(key))
          return key;
      }
    }
  }

  /// <summary>
  /// A list rather than a dictionary, so pairs keep the order their source gives them. Add(key,
  /// value) lets it be filled like a dictionary.
  /// </summary>
  class NameValuePairs : System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>
  {
    public void Add(string key, string value) => Add(new System.Collections.Generic.KeyValuePair<string, string>(key, value));
  }

  /// <summary>
  /// The "Document User Text" panel: the document's own user text.
  /// </summary>
  [System.Runtime.InteropServices.Guid("E3C1D6D0-5A3B-4C62-9C0B-6E1F2D4A7B81")]
  public class UserStringsPanelControl : Panel, IPanel
  {
    /// <summary>
    /// Only the serial number is held. Document repeats the lookup on each use, and when the lookup
    /// gives null, ReadDocument returns no pairs and WriteDocument does nothing.
    /// </summary>
    readonly uint m_document_serial_number;

    public UserStringsPanelControl(uint documentSerialNumber)
    {
      m_document_serial_number = documentSerialNumber;
      Strings = new UserStringsGrid { Read = ReadDocument, Write = WriteDocument };
      Content = Strings;
      // Fills the grid at once, so the panel has rows before it is first shown.
      Strings.Reload();
    }

    internal UserStringsGrid Strings { get; }

    RhinoDoc Document => RhinoDoc.FromRuntimeSerialNumber(m_document_serial_number);

    NameValuePairs ReadDocument()
    {
      var rc = new NameValuePairs();
      var strings = Document?.Strings;
      for (int i = 0; strings != null && i < strings.Count; i++)
        rc.Add(strings.GetKey(i), strings.GetValue(i));
      return rc;
    }

    void WriteDocument(string key, string value)
    {
      Document?.Strings.SetString(key, value);
    }

    /// <summary>
    /// Each showing rereads the document, since its strings may have changed while the panel was
    /// hidden.
    /// </summary>
    public void PanelShown(uint documentSerialNumber, ShowPanelReason reason) { Strings.Reload(); }
    public void PanelHidden(uint documentSerialNumber, ShowPanelReason reason) { }
    public void PanelClosing(uint documentSerialNumber, bool onCloseDocument) { }
  }

  /// <summary>
  /// The "Document User Text" page of the document properties.
  /// </summary>
  class UserStringsDocumentOptionsPage : OptionsDialogPage
  {
    readonly UserStringsPanelControl m_panel;

    public UserStringsDocumentOptionsPage(RhinoDoc doc) : base(Localization.LocalizeString("Document User Text", 1264))
    {
      // Reuses the panel control, so this page's grid reads and writes the document's strings
      // exactly as the panel does.
      m_panel = new UserStringsPanelControl(doc.RuntimeSerialNumber);
    }

    public override object PageControl => m_panel;

    public override bool OnActivate(bool active)
    {
      // Only activation rereads; on deactivation the grid is left as it is.
      if (active)
        m_panel.Strings.Reload();
      return true;
    }
  }

  /// <summary>
  /// The "Attribute User Text" object properties page: the user text of the selected objects. A
  /// key shows only when every selected object holds it; its value shows where they agree.
  /// </summary>
  class UserStringsObjectPropertiesPage : ObjectPropertiesPage
  {
    UserStringsGrid m_strings;
    RhinoObject[] m_objects = new RhinoObject[0];

    public override string EnglishPageTitle => "Attribute User Text";

    /// <summary>
    /// The grid is made on first request and then kept. UpdatePage goes through this property, so
    /// it works even before the page has been shown.
    /// </summary>
    public override object PageControl => m_strings ?? (m_strings = new UserStringsGrid { Read = ReadObjects, Write = WriteObjects });

    public override bool ShouldDisplay(ObjectPropertiesPageEventArgs e) => e.ObjectCount > 0;

    public override void UpdatePage(ObjectPropertiesPageEventArgs e)
    {
      // m_objects must be set before Reload, because ReadObjects reads it.
      m_objects = e.Objects;
      (PageControl as UserStringsGrid)?.Reload();
    }

    NameValuePairs ReadObjects()
    {
      var rc = new NameValuePairs();
      if (m_objects.Length == 0)
        return rc;
      // Keys are taken from the first object only; a key that object lacks cannot be held by every
      // object.
      foreach (var key in m_objects[0].Attributes.GetUserStrings().AllKeys)
      {
        var values = m_objects.Select(o => o.Attributes.GetUserString(key)).ToList();
        // A null from GetUserString means the key is absent on that object, so the key is not
        // shown.
        if (values.Any(v => v == null))
          continue;
        // Example: key Mat holding Steel on both objects shows Steel; holding Steel and Oak, it
        // shows an empty value.
        rc.Add(key, values.Distinct().Count() == 1 ? values[0] : "");
      }
      return rc;
    }

    void WriteObjects(string key, string value)
    {
      foreach (var obj in m_objects)
      {
        // Each object's attributes are changed on a duplicate, which ModifyAttributes then applies
        // to the object in its own document.
        var attributes = obj.Attributes.Duplicate();
        attributes.SetUserString(key, value);
        obj.Document.Objects.ModifyAttributes(obj, attributes, true);
      }
    }
  }
}
