/*
 * Shows the color panel set to a read-only list built from ColorList, and tracks whether that
 * panel is active. ShowDialog copies the list's colors into a native color list and attaches it.
 * It then switches the panel to list mode and selects the list in the panel's popup button before
 * showing the panel. Deactivate runs when the panel resigns key, when it closes, or when the
 * parent control loses focus. It restores the earlier mode, detaches the list and the parent, and
 * raises the active-changed callback.
 */
using System;
using AppKit;
using Eto.Forms;
using Rhino.UI.Forms;
using Eto;
using Eto.Mac;
using Eto.Mac.Forms;
using Eto.Mac.Forms.Controls;
using ObjCRuntime;
using Foundation;
using CoreGraphics;
using RhinoMacBindings;

namespace RhinoMac.Controls
{
  class ColorListDialogHandler : ColorDialogHandler, ColorListDialog.IHandler
  {
    /// <summary>
    /// A color list whose editability follows CanEdit. It stays editable while ShowDialog inserts
    /// the colors, and is made read-only only after that.
    /// </summary>
    class CanEditColorList : NSColorList
    {
      public bool CanEdit { get; set; } = true;

      public CanEditColorList(string name)
        : base(name)
      {
      }
      public override bool IsEditable
      {
        get
        {
          return CanEdit;
        }
      }
    }
    /// <summary>
    /// Static, so one native list is tracked across all handler instances. DetatchList detaches and
    /// clears it before a new one is built.
    /// </summary>
    static CanEditColorList _nsColorList;

    public bool AutoDetatch { get; set; } = true;

    public ColorList ColorList { get; set; }
    
    ColorListDialog Widget { get { return (ColorListDialog)base.Widget; } }

    ColorListDialog.ICallback Callback { get { return (ColorListDialog.ICallback)base.Callback; } }
    
    Control _parent;
    
    bool _isActive;
    
    public bool IsActive { get { return _isActive; } }
    
    DialogResult ColorListDialog.IHandler.ShowDialog(Control parent)
    {
      // Clears any target, action, saved mode and focus subscription left from an earlier showing
      // before the new parent is wired up.
      DetatchParent();
      if (AutoDetatch && parent != null)
      {
        _parent = parent;
        // Focusing the parent first means that its later LostFocus, when the user moves elsewhere,
        // deactivates the panel.
        parent.Focus();
        parent.LostFocus += Parent_LostFocus;
        
      }
      return ShowDialog(parent != null ? parent.ParentWindow : null);
    }
    
    void Parent_LostFocus(object sender, EventArgs e)
    {
      Deactivate();
    }
    
    public override DialogResult ShowDialog(Eto.Forms.Window parent)
    {
      DetatchList();
      DialogResult result;
      if (ColorList != null)
      {
        _nsColorList = new CanEditColorList(ColorList.Name ?? string.Empty);
        for (int i = 0; i < ColorList.Count; i++)
        {
          var item = ColorList[i];
          // Colors keep their ColorList order: the item at index i is inserted at position i.
          _nsColorList.InsertColor(item.Color.ToNSUI(), item.Name, i);
        }
        _nsColorList.CanEdit = false;
        Control.AttachColorList(_nsColorList);
      }
      if (ColorList != null)
      {
        // The earlier mode is saved so that DetatchParent can restore it when the dialog
        // deactivates.
        _lastMode = Control.Mode;
        Control.Mode = NSColorPanelMode.ColorList;
        // Searches the panel's view tree for a popup button with an item titled with the list
        // name. An unnamed list is looked up by an empty title.
        var popup = GetChild(Control.ContentView, ColorList.Name ?? string.Empty);
        if (popup != null)
        {
          popup.SelectItem(ColorList.Name ?? string.Empty);
          if (popup.Action != null && popup.Target != null)
          {
            // Sending the popup's own action makes the panel switch to the selected list, as if
            // the user had picked it.
            popup.SendAction(popup.Action, popup.Target);
          }
        }
      }
      _isActive = true;
      Callback.OnIsActiveChanged(Widget, EventArgs.Empty);
      result = base.ShowDialog(parent);
      if (_parent == null)
      {
        // With no parent control, the panel is made the key window so that it has focus directly.
        Control.MakeKeyWindow();
      }
      return result;
    }
    
    /// <summary>
    /// Depth-first search that returns the first popup button, at this view or below, holding an
    /// item with the given title, or null if there is none.
    /// </summary>
    private static NSPopUpButton GetChild(NSView view, string containedItem)
    {
      var popup = view as NSPopUpButton;
      if (popup != null && popup.ItemWithTitle(containedItem) != null)
        return popup;
      foreach (var v in view.Subviews)
      {
        var item = GetChild(v, containedItem);
        if (item != null)
          return item;
      }
      return null;
    }

    private void DetatchList()
    {
      if(_nsColorList != null)
      {
        Control.DetachColorList(_nsColorList);
        _nsColorList = null;
      }
    }

    /// <summary>
    /// Null means there is no mode to restore.
    /// </summary>
    NSColorPanelMode? _lastMode;
    
    void DetatchParent()
    {
      Control.SetTarget(null);
      Control.SetAction(null);
      if (_lastMode != null)
      {
        Control.Mode = _lastMode.Value;
        _lastMode = null;
      }
      if (_parent != null)
      {
        _parent.LostFocus -= Parent_LostFocus;
        _parent = null;
      }
    }
    
    protected override void OnWillClose(NSNotification notification)
    {
      base.OnWillClose(notification);
      // Deactivate is queued rather than called directly, so it runs after the close notification
      // has been handled.
      Application.Instance.AsyncInvoke(Deactivate);
    }
    
    protected override void OnDidResignKey(NSNotification notification)
    {
      base.OnDidResignKey(notification);
      Deactivate();
    }

    /// <summary>
    /// Can run several times, from focus loss, resigning key or closing. OnIsActiveChanged is
    /// raised on every call.
    /// </summary>
    public void Deactivate()
    {
      DetatchParent();
      DetatchList();
      _isActive = false;
      Callback.OnIsActiveChanged(Widget, EventArgs.Empty);
    }
  }
}
