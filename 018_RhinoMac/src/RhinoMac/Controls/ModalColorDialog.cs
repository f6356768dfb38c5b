/*
 * Shows the color panel as a modal dialog with Cancel and Accept buttons. ShowDialog adds the
 * buttons as an accessory view and opens the panel. It then runs its own event loop, dispatching
 * events until _isActive becomes false. Deactivate ends that loop and is called when the panel
 * closes or resigns key. Each button records whether the user accepted and then closes the panel.
 * Unless Accept was pressed, the color from before the dialog is restored and the result is
 * Cancel.
 */
using Eto.Forms;
using Eto;
using Eto.Mac;
using Eto.Mac.Forms;
using AppKit;
using Foundation;
using RhinoMac.Controls;
using System.Reflection;
using Rhino;
using Rhino.UI;

namespace RhinoMac.Controls
{
  /// <summary>
  /// The Handler attribute ties this widget to IHandler, which adds IsActive and an overload of
  /// ShowDialog that takes a Control parent.
  /// </summary>
  [Handler(typeof(IHandler))]
  class ModalColorDialog : ColorDialog
  {
    new IHandler Handler { get { return (IHandler)base.Handler; } }
    
    public DialogResult ShowDialog(Control parent)
    {
      return Handler.ShowDialog(parent);
    }
    
    public interface IHandler : Eto.Forms.ColorDialog.IHandler
    {
      bool IsActive { get; }
      
      DialogResult ShowDialog(Control parent);
    }
  }
  
  class ModalColorDialogHandler : ColorDialogHandler, ModalColorDialog.IHandler
  {
    ModalColorDialog Widget { get { return (ModalColorDialog)base.Widget; } }
    
    ColorDialog.ICallback Callback { get { return (ColorDialog.ICallback)base.Callback; } }
    
    Control _parent;
    
    bool _isActive;
    
    public bool IsActive { get { return _isActive; } }

    DialogResult ModalColorDialog.IHandler.ShowDialog(Control parent)
    {
      // The panel's target and action are cleared only after the modal loop has returned.
      var result = ShowDialog(parent != null ? parent.ParentWindow : null);
      DetatchParent();
      return result;
    }
    
    public override DialogResult ShowDialog(Eto.Forms.Window parent)
    {
      bool success = false;
      var assembly = GetType().Assembly;
      // Button captions are localized using this assembly.
      var okButton = new Button { Text = LOC.STR("Accept", assembly) };
      okButton.Click += (sender, e) =>
      {
        success = true;
        Control.Close();
      };
      var cancelButton = new Button { Text = LOC.STR("Cancel", assembly) };
      cancelButton.Click += (sender, e) =>
      {
        success = false;
        Control.Close();
      };
      var layout = new TableLayout
      {
        Padding = 6,
        Spacing = new Eto.Drawing.Size(4, 4),
        Rows =
        {
          new TableRow(null, cancelButton, okButton)
        }
      };
      
      // The button row is converted to a native view and shown as the panel's accessory view.
      Control.AccessoryView = layout.ToNative(true);

      // Saved so that a cancel can put it back.
      var oldcolor = Color;

      base.ShowDialog(parent);
      
      _isActive = true;
      _parent = parent;

      // modal emulation
      while (_isActive)
      {
        // Waits for any event in the modal-panel run loop mode, removes it from the queue, and
        // sends it to its window, or to the application when it has no window. Closing the panel
        // or losing key status calls Deactivate, which ends the loop.
        var nsevent = NSApplication.SharedApplication.NextEvent(NSEventMask.AnyEvent, NSDate.DistantFuture, NSRunLoopMode.ModalPanel, true);
        if (nsevent.Window != null)
        {
          nsevent.Window.SendEvent(nsevent);
        }
        else
        {
          NSApplication.SharedApplication.SendEvent(nsevent);
        }
      }

      // Closes the panel again in case the loop ended by resigning key while the panel was still
      // open.
      Control.Close();

      // Removes the buttons so that later showings of the panel do not include them.
      Control.AccessoryView = null;

      if (!success)
      {
        Color = oldcolor;
      }

      return success ? DialogResult.Ok : DialogResult.Cancel;
    }
    
    /// <summary>
    /// Depth-first search returning the first view of type T, at this view or below, whose
    /// Identifier matches, or null.
    /// </summary>
    private static T GetChild<T>(NSView view, string identifier)
      where T : NSView
    {
      var tf = view as T;
      if (tf != null && view.Identifier == identifier)
        return tf;
      foreach (var v in view.Subviews)
      {
        var item = GetChild<T>(v, identifier);
        if (item != null)
          return item;
      }
      return default(T);
    }
    
    void DetatchParent()
    {
      if (_parent != null)
      {
        Control.SetTarget(null);
        Control.SetAction(null);
        _parent = null;
      }
    }
    
    protected override void OnWillClose(NSNotification notification)
    {
      base.OnWillClose(notification);
      Deactivate();
    }
    
    protected override void OnDidResignKey(NSNotification notification)
    {
      base.OnDidResignKey(notification);
      Deactivate();
    }

    /// <summary>
    /// Only clears the flag; the modal loop checks it after each event it dispatches.
    /// </summary>
    public void Deactivate()
    {
      DetatchParent();
      if (_isActive)
      {
        _isActive = false;
      }
    }
  }
}
